/*
 * Runs InstallerForm on a single-threaded apartment thread as the installer's entry point.
 */
using System;
using System.Windows.Forms;

namespace DradaVio
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new InstallerForm());
        }
    }
}
