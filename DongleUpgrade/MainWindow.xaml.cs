/*
 * Hosts a single Onlineupgrade control in a window with its own close, minimize and drag handlers.
 * On first load it adds the control to UpgradeGrid and hooks the window's message loop, so that a
 * system restore command shows the main window again through Win32. Closing the window calls the
 * hosted control's mView.Dispose and then ends the whole process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;


namespace DongleUpgrade
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
         [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        private const int SW_SHOWMIN = 2;
        private const int SC_RESTORE = 61728;
        private const int WM_SYSCOMMAND = 274;
        private const int SW_SHOWNORMAL = 1;

        private Onlineupgrade upgradItem;

        public MainWindow()
        {
            InitializeComponent();

        }


        private void Root_Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Loaded can fire more than once, and the empty-grid check keeps a second control and
            // a second message hook from being added.
            if (UpgradeGrid.Children.Count == 0 ) {
                
                upgradItem = new Onlineupgrade();

 
                UpgradeGrid.Children.Add(upgradItem);
                
                HwndSource hd = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                if (hd != null)
                {
                    hd.AddHook(WndProc);
                }

            }
        }


        private void XButton_Click(object sender, RoutedEventArgs e)
        {
            bool bOver = false;

            if (upgradItem != null) {
                // The process exits only when Dispose returns true; on false, or with no hosted
                // control, the click leaves the window open.
                bOver = upgradItem.mView.Dispose();
            }
             
            if (bOver)
            {
                System.Environment.Exit(0);
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            if (upgradItem != null)
            {
                upgradItem.mView.Dispose();
            }
            // Exit stops the process even if other threads are still running, so closing this
            // window always ends the application.
            System.Environment.Exit(0);
        }

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {

            // Minimizes the process's main window through Win32 rather than through WindowState.
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            if(current != null)
                ShowWindowAsync(current.MainWindowHandle, SW_SHOWMIN);//窗体最小化
        }

        private void Root_Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.DragMove();
        }

        private string Cmd;
        /// <summary>
        /// Hides Window.Show; a null or empty cmd keeps any earlier stored value, and the window is
        /// shown either way.
        /// </summary>
        public void Show(string cmd)
        {
            if (!string.IsNullOrEmpty(cmd))
            {
                Cmd = cmd;
            }

            base.Show();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Through long, so a parameter wider than 32 bits is cut, not an overflow; the low four
            // bits of a system command are the system's own.
            int type = (int)(long)wParam;

            // The mask drops the low four bits, so a restore command matches whatever the system
            // put in those bits.
            if (msg == WM_SYSCOMMAND && (type & 0xFFF0) == SC_RESTORE)
            {
                System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
                if (current != null)
                    ShowWindowAsync(current.MainWindowHandle, SW_SHOWNORMAL);
            }
            // Returning zero with handled left false lets WPF go on processing every message, the
            // restore included.
            return IntPtr.Zero;
        }

        private void MessageString_Click(object sender, RoutedEventArgs e)
        {
            MaskRoomBox maskBox = new MaskRoomBox();
            // ShowDialog blocks until the box is closed.
            maskBox.ShowDialog();
        }
    }
}
