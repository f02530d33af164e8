/*
 * Pairs a Layer with an App and orders scopes by layer first, then by app.
 */
using System;

namespace MW3
{
    public class Scope : IComparable
    {
        private Layer _layer = new Layer();
        private App _app = new App();

        public Layer layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public App app
        {
            get { return _app; }
            set { _app = value; }
        }

        public Scope(Layer Layer, App App)
        {
            _layer = Layer;
            _app = App;
        }
        
        /// <summary>
        /// Shares the source's Layer and App objects rather than copying them, so changing one
        /// scope's layer changes the other's.
        /// </summary>
        public Scope(Scope s)
        {
            _layer = s.layer;
            _app = s.app;
        }
        
        public Scope() { }

        public int CompareTo(object obj)
        {
            if (obj is Scope)
            {
                Scope s2 = (Scope)obj;
                // Equal layer text falls through to process names, e.g. layer "Base" with process
                // "b" sorts after layer "Base" with process "a".
                int c = (_layer).CompareTo(s2.layer);
                if (c == 0)
                {
                    c = (_app).CompareTo(s2.app);
                }
                return c;
            }
            else
                throw new ArgumentException("Object is not a Scope");
        }

    }
}
