/*
 * Starts the WPF program: the App is built before the main window, which gets the first
 * command-line argument or null, and Run then keeps the program going until it ends.
 */
using System;
using System.Windows;

namespace DongleUpgrade
{
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            App app = new App();
            new MainWindow().Show(args.Length > 0 ? args[0] : null);
            app.Run();
        }
    }
}
