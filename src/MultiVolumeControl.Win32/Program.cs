/*
 * Entry point that runs the tray app's message loop on an STA thread until Quit.
 */
using System;
using System.Windows.Forms;
using MultiVolumeControl.Core;

namespace MultiVolumeControl.Win32
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(new MvcTrayApp());
        }
    }
}
