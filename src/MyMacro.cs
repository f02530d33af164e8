/*
 * Holds one macro entry as five strings: the macro text, keyed by button, layer, app and state.
 */
using System;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// [Serializable] lets runtime serialization copy the five private fields. The only constructor
    /// requires all five values.
    /// </summary>
    [Serializable]
    public class MyMacro
    {
        private string _button = "";
        private string _layer = "";
        private string _app = "";
        private string _state = "";
        private string _macro = "";

        public MyMacro(string button, string layer, string app, string state, string macro)
        {
            _button = button;
            _layer = layer;
            _app = app;
            _state = state;
            _macro = macro;
        }

        #region Properties

        public string Button
        {
            get { return _button; }
            set { _button = value;}
        }

        /// <summary>
        /// Layer and App here are plain strings, not the Layer and App classes of this namespace.
        /// </summary>
        public string Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public string App
        {
            get { return _app; }
            set { _app = value; }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string Macro
        {
            get { return _macro; }
            set { _macro = value; }
        }
        #endregion
    }
}
