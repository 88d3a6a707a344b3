using System;
using System.Windows.Forms;

namespace QuaraTia.Example
{
    static class Program
    {
        /// <summary>
        /// Starts the window; the arguments are those a calling program passes, e.g.
        /// SERVER:local DB:talletra AUTHENTICATION:WINDOWS DKEY:1
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm(args));
        }
    }
}
