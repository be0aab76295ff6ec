/*
 * Entry point that only constructs MainWindow on a single-threaded apartment thread.
 */
using System;

namespace LaunchUWPService
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            new MainWindow();
        }
    }
}
