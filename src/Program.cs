/*
 * Starts the application with visual styles enabled and runs the converter window until it closes.
 */
using System;
using System.Windows.Forms;

namespace TiledConverter
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
