/*
 * Describes a block's connection points: nodeType gives a point's direction, and Sensor holds its
 * rectangle in block client coordinates, colour and number. It also holds the blocks it is wired
 * to in ConnectedWith, the line marks attached to it in connections, and blocks it may not join in
 * RestrictedBlocks. block reads these lists to validate, run, draw and delete the diagram.
 * Serialisation writes every field under a key, and the deserialising constructor reads the same
 * keys.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Runtime.Serialization;

namespace Prediktor1
{
    public enum nodeType{ 
    input, output, connected
    }

	  [Serializable()]
	  public class Sensor:ISerializable
    {
        private nodeType _Type;
        private Size _size;
        private Point _Location;
        private Rectangle _Sensor;

        /// <summary>
        /// Stores the list passed to the constructor, so the caller and this sensor share one list.
        /// </summary>
        private ArrayList _ConnectedWith;

        /// <summary>
        /// Holds MarkControl line ends; block.clearMarks removes them and block.destroy loops until
        /// it is empty.
        /// </summary>
        public ArrayList connections;

        private ArrayList _restrictedBlocks;

        private int senzorNumber = 0;

        private Color _color = Color.Red;

        /// <summary>
        /// Leaves all three lists null, so isConnectedWith would throw until ConnectedWith is
        /// assigned.
        /// </summary>
        public Sensor()
        {

        }

        public Sensor(Rectangle sensor, nodeType type, ArrayList connectedWith, ArrayList restricted, int number)
        {
            this.Location = sensor.Location;
            this.Type = type;
    
            this._Sensor = sensor;
            this.ConnectedWith = connectedWith;
            this.connections = new System.Collections.ArrayList();
            this._restrictedBlocks = restricted;
            senzorNumber = number;
        }
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Type", this.Type);
            info.AddValue("Color", this._color);
            info.AddValue("Location", this.Location);
            info.AddValue("SensorArea", this._Sensor);
            // The key spelling must match the one read in the deserialising constructor.
            info.AddValue("ConectedWith", this._ConnectedWith);
            info.AddValue("Connections", this.connections);
            info.AddValue("Restricted", this._restrictedBlocks);
            info.AddValue("nr", this.senzorNumber);
        }

        /// <summary>
        /// block.pushData reads 1 and 2 to tell which input of a neural net this sensor is.
        /// </summary>
        public int Number
        {
            set { this.senzorNumber = value; }
            get { return this.senzorNumber; }


        }
        public Sensor(SerializationInfo info, StreamingContext ctxt)
        {
            this.Location = (Point)info.GetValue("Location", typeof(Point));
            this.Type = (nodeType)info.GetValue("Type", typeof(nodeType));
            this._Sensor = (Rectangle)info.GetValue("SensorArea", typeof(Rectangle));
            this._ConnectedWith = (ArrayList)info.GetValue("ConectedWith", typeof(ArrayList));
            this.connections = (ArrayList)info.GetValue("Connections", typeof(ArrayList));
            this._color = (Color)info.GetValue("Color", typeof(Color));
            this.senzorNumber = (int)info.GetValue("nr", typeof(int));
            this._restrictedBlocks = (ArrayList)info.GetValue("Restricted", typeof(ArrayList));
        }
        public Point Location 
        {
            
            get { return this._Location; }
            set { this._Location = value; }
        }
        public nodeType Type
        {

            get { return this._Type; }
            set { this._Type = value; }
        }
        public Size size
        {

            get { return this._Sensor.Size; }
        }
        public Color color
        {

            get { return this._color; }
            set { this._color = value; }
        }

        public Rectangle SensorArea
        {
            set { this._Sensor = value; }
            get { return this._Sensor; }

        }

        public ArrayList ConnectedWith
        {
            set { this._ConnectedWith = value; }
            get { return this._ConnectedWith; }
        }

        public ArrayList RestrictedBlocks
        {
            set { this._restrictedBlocks = value; }
            get { return this._restrictedBlocks; }
        }
        /// <summary>
        /// Uses ArrayList.Contains on the connected blocks.
        /// </summary>
        public bool isConnectedWith(block b)
        {
            if (this._ConnectedWith.Contains(b)) return true;
            else return false;
        }

        /// <summary>
        /// Expects a point in the block's client coordinates, as pb_MouseDown passes e.Location.
        /// </summary>
        public bool isInside(Point p)
        {
            if (this._Sensor.Contains(p)) return true;
            else return false;
        }


    }
}
