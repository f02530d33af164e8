/*
 * Describes an application by process and window name plus a display label built from the two, and
 * orders applications by process name alone. Only the two constructors that take values fill in
 * the label.
 */
using System;

namespace MW3
{
    public class App : IComparable
    {
        private string _ProcessName = "";
        private string _WindowName = "";
        private string _DisplayName = "";

    #region Properties

        public string ProcessName
        {
            get { return _ProcessName; }   
            set { _ProcessName = value; }
        }
        
        public string WindowName
        {
            get { return _WindowName; }
            set { _WindowName = value; }
        }
       
        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

    #endregion

        public App(string processName, string windowName)
        {
            _ProcessName = processName;
            _WindowName  = windowName;

            // The label is "process | window" only when both names are non-empty, e.g. ("proc",
            // "win") gives "proc | win". If either name is empty, the label is "<Global>". The
            // setters never rebuild it.
            if (_ProcessName != "" && _WindowName != "")
                _DisplayName = _ProcessName + " | " + _WindowName;
            else _DisplayName = "<Global>";


        }

        /// <summary>
        /// Rebuilds the label from the source's names instead of copying its DisplayName, so a
        /// label set through the property is not carried over.
        /// </summary>
        public App(App app)
        {
            _ProcessName = app.ProcessName;
            _WindowName = app.WindowName;

            if (_ProcessName != "" && _WindowName != "")
                _DisplayName = app.ProcessName + " | " + app.WindowName;
            else _DisplayName = "<Global>";
        }

        /// <summary>
        /// Leaves all three strings empty, so DisplayName is empty rather than "&lt;Global&gt;".
        /// </summary>
        public App() { }
        
        public int CompareTo(object obj)
        {
            if (obj is App)
            {
                App app2 = (App)obj;
                // Apps with the same process but different windows compare equal. A null or
                // non-App argument throws ArgumentException.
                return _ProcessName.CompareTo(app2.ProcessName);
            }
            else
                throw new ArgumentException("Object is not an Application");
        }

    }
}
