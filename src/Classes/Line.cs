using System;

namespace Prediktor1.Classes {
    /// <summary>
    /// A connection drawn from the output sensor of outputBlock (mark1) to an input sensor of
    /// inputBlock (mark2).
    /// </summary>
    [Serializable]
    public class Line {
        public MarkControl mark1;
        public MarkControl mark2;
        public block inputBlock;
        public block outputBlock;
        public int Width;
    }
}
