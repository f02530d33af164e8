using System.Drawing;
using System.Resources;

namespace MW3.Properties
{
    /// <summary>
    /// The pictures of Properties/Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("MW3.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap refresh_icon
        {
            get { return (Bitmap)ResourceManager.GetObject("refresh_icon"); }
        }

        internal static Bitmap arrow_upp
        {
            get { return (Bitmap)ResourceManager.GetObject("arrow_upp"); }
        }

        internal static Bitmap arrow_down
        {
            get { return (Bitmap)ResourceManager.GetObject("arrow_down"); }
        }
    }
}
