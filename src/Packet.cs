/*
 * Pairs a DataTable with an int array of transformation codes. Reading and writing go through
 * separate get-only and set-only properties. The parameterless constructor starts with an empty
 * table and an empty array, so neither getter returns null unless null is passed or set.
 */
namespace Prediktor1
{
    using System.Data;

    public class Packet
    {
        private DataTable storedData;
        private int[] transforms;

        public Packet()
        {
            this.storedData = new DataTable();
            this.transforms = new int[0];
        }

        /// <summary>
        /// Stores the references given; the table and array are not copied.
        /// </summary>
        public Packet(DataTable data, int[] transformations)
        {
            this.storedData = data;
            this.transforms = transformations;
        }

        public DataTable getData
        {
            get
            {
                return this.storedData;
            }
        }

        public DataTable setData
        {
            set
            {
                this.storedData = value;
            }
        }

        public int[] getTransformations
        {
            get
            {
                return this.transforms;
            }
        }

        public int[] setTransformations
        {
            set
            {
                this.transforms = value;
            }
        }
    }
}
