/*
 * Names a layer by display text, variable name and ordinal, and orders layers by display text
 * alone.
 */
using System;

namespace MW3
{
    public class Layer : IComparable
    {
        private string _DisplayName = "";
        private string _VarName = "";
        /// <summary>
        /// -1 is what the parameterless constructor leaves when no ordinal is given.
        /// </summary>
        private int _OrdinalNumber = -1;

    #region Properties

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value;}
        }
        public string VarName
        {
            get { return _VarName; }
            set { _VarName = value; }
        }
        public int OrdinalNumber
        {
            get { return _OrdinalNumber; }
            set { _OrdinalNumber = value; }
        }

    #endregion

        public Layer(string DisplayName, string VarName, int OrdinalNumber)
        {
            _DisplayName = DisplayName;
            _VarName = VarName;
            _OrdinalNumber = OrdinalNumber;
        }

        public Layer() { }
        
        /// <summary>
        /// Copies the three values into a new, separate Layer.
        /// </summary>
        public Layer(Layer l)
        {
            _DisplayName = l.DisplayName;
            _VarName = l.VarName;
            _OrdinalNumber = l.OrdinalNumber;
        }

        
        public int CompareTo(object obj)
        {
            if (obj is Layer)
            {
                Layer l2 = (Layer)obj;
                // VarName and OrdinalNumber play no part, so layers with equal display text but
                // different ordinals compare equal. A null DisplayName here throws
                // NullReferenceException.
                return _DisplayName.CompareTo(l2.DisplayName);
            }
            else
                throw new ArgumentException("Object is not a Layer");
        }

    }
}
