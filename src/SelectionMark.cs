/*
 * Holds the rectangle and colour of the small handle that a block paints while selected;
 * block.pb_Paint reads color and SelectionMarkArea. It serialises its fields under fixed keys, and
 * the deserialising constructor reads the same keys back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Runtime.Serialization;

namespace Prediktor1
{
	  [Serializable()]
	  public class SelectionMark :ISerializable
    {

        /// <summary>
        /// Never set by the first constructor; the size property reads the rectangle's size
        /// instead.
        /// </summary>
        private Size _size;
        private Point _Location;

        private Rectangle _SelectionMark;
        private Color _color = Color.Red;

        public SelectionMark(Rectangle r, Color c)
        {
            
            // Copied from the rectangle; setting Location later does not move SelectionMarkArea.
            this._Location = r.Location;
            this._color = c;
      
            this._SelectionMark = r;

        }
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Size", this._size);
            info.AddValue("Location", this._Location);
            info.AddValue("SelectionMark", this._SelectionMark);
            info.AddValue("Color", this._color);
        }


        public SelectionMark(SerializationInfo info, StreamingContext ctxt)
        {
            this._Location = (Point)info.GetValue("Location", typeof(Point));
            this._size = (Size)info.GetValue("Size", typeof(Size));
            this._SelectionMark = (Rectangle)info.GetValue("SelectionMark", typeof(Rectangle));
            this._color = (Color)info.GetValue("Color", typeof(Color));
        }
        public Point Location 
        {
            
            get { return this._Location; }
            set { this._Location = value; }
        }
        public Size size
        {

            get { return this._SelectionMark.Size; }
        }
        public Color color
        {

            get { return this._color; }
            set { this._color = value; }
        }

        public Rectangle SelectionMarkArea
        {
            set { this._SelectionMark = value; }
            get { return this._SelectionMark; }

        }

        /// <summary>
        /// Rectangle.Contains excludes the right and bottom edges.
        /// </summary>
        public bool isInside(Point p)
        {
            if (this._SelectionMark.Contains(p)) return true;
            else return false;
        }


    }
}
