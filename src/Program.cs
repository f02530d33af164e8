using System;
using System.Windows.Forms;

namespace MW3
{
    static class Program
    {
        /// <summary>
        /// The program's start. A second start only asks the running copy to show its window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (!SingleInstance.Start())
            {
                SingleInstance.ShowFirstInstance();
                return;
            }
            Application.EnableVisualStyles();
            FormMain form = new FormMain(args);
            SingleInstance.Listen(form);
            Application.Run(form);
        }
    }
}
