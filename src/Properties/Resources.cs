/*
 * The program's images. The original pictures are missing, so every one is a blank placeholder
 * of the block size.
 */
using System.Drawing;

namespace Prediktor1.Properties {
    public static class Resources {
        /// <summary>
        /// Builds a new 60 by 40 pixel bitmap on every call, so each property read below hands back
        /// its own instance. The caller owns it, and disposing it leaves later reads untouched.
        /// </summary>
        private static Bitmap Blank() { return new Bitmap(60, 40); }

        /// <summary>
        /// Every getter calls Blank afresh, so two reads of the same property give two distinct
        /// Bitmap objects that never compare equal by reference. A caller that needs one image
        /// across several uses should keep the instance it got.
        /// </summary>
        public static Bitmap raster { get { return Blank(); } }
        public static Bitmap input { get { return Blank(); } }
        public static Bitmap input1 { get { return Blank(); } }
        public static Bitmap scope { get { return Blank(); } }
        public static Bitmap scope1 { get { return Blank(); } }
        public static Bitmap textFile { get { return Blank(); } }
        public static Bitmap textFile1 { get { return Blank(); } }
        public static Bitmap alt1 { get { return Blank(); } }
        public static Bitmap alt11 { get { return Blank(); } }
        public static Bitmap avr1 { get { return Blank(); } }
        public static Bitmap avr11 { get { return Blank(); } }
        public static Bitmap split { get { return Blank(); } }
        public static Bitmap split1 { get { return Blank(); } }
        public static Bitmap delCol { get { return Blank(); } }
        public static Bitmap delCol1 { get { return Blank(); } }
        public static Bitmap normalize { get { return Blank(); } }
        public static Bitmap normalize1 { get { return Blank(); } }
        public static Bitmap remFirst { get { return Blank(); } }
        public static Bitmap remFirst1 { get { return Blank(); } }
        public static Bitmap remLast { get { return Blank(); } }
        public static Bitmap remLast1 { get { return Blank(); } }
        public static Bitmap nn { get { return Blank(); } }
        public static Bitmap nn1 { get { return Blank(); } }
        public static Bitmap inputLayer { get { return Blank(); } }
        public static Bitmap inputLayer1 { get { return Blank(); } }
        public static Bitmap hiddenLayer { get { return Blank(); } }
        public static Bitmap hiddenLayer1 { get { return Blank(); } }
        public static Bitmap outputLayer { get { return Blank(); } }
        public static Bitmap outputLayer1 { get { return Blank(); } }
        /// <summary>
        /// The expected-data block puts expected in slot 0 and expected1 in slot 1 of its image
        /// array before calling setImage. Most other names come in the same plain and 1-suffixed
        /// pairs.
        /// </summary>
        public static Bitmap expected { get { return Blank(); } }
        public static Bitmap expected1 { get { return Blank(); } }
        public static Bitmap ea { get { return Blank(); } }
        public static Bitmap ea1 { get { return Blank(); } }
    }
}
