/*
 * Busy indicator that alternates between two images every 400 milliseconds while the control is
 * loaded, driven by a timer whose ticks are handed to the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Timers;
namespace DongleUpgrade
{
    /// <summary>
    /// RunningProgressbar.xaml 的交互逻辑
    /// </summary>
    public partial class RunningProgressbar : UserControl
    {
        private Timer mTimer;
        private BitmapImage running_1;
        private BitmapImage running_2;
        /// <summary>
        /// Starts false, so the first tick shows the second image, then each tick flips.
        /// </summary>
        private bool mShowFirst = false;
        public RunningProgressbar()
        {
            InitializeComponent();
        }

        private void running_Loaded(object sender, RoutedEventArgs e)
        {
            running_1 = new BitmapImage(new Uri(@"images/running_progressbar_1.png", UriKind.RelativeOrAbsolute));
            running_2 = new BitmapImage(new Uri(@"images/running_progressbar_2.png", UriKind.RelativeOrAbsolute));
           mTimer = new Timer();
           mTimer.Interval = 400;
           mTimer.Elapsed += new ElapsedEventHandler(mTimer_Elapsed);
           mTimer.Start();
        }

        private void running_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded starts a new timer each time, so this one ends here.
            mTimer.Dispose();
        }

        private void mTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a pool thread, so the image swap and flag flip
            // are queued onto the control's dispatcher, which also keeps them from running
            // concurrently.
            Dispatcher.BeginInvoke(new Action(() => {
                if (mShowFirst)
                {
                    running.Source = running_1;
                }
                else
                {
                    running.Source = running_2;
                }
                mShowFirst = !mShowFirst;
            }));
        }
    }
}
