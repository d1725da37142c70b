/*
 * Keeps the upgrade panel in step with a DongleUpGradeData object. Every property change is queued
 * on the panel's dispatcher and routed by name through Show, which copies the current value into
 * the matching controls. The constructor subscribes to the data before building the controller
 * around it, so changes raised from then on reach the panel. Most buttons pass ViewControl's
 * checks on the panel texts and upgrade status before the controller starts a download or local
 * upgrade. Dispose changes nothing; it only reports whether the window may close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using static DgUpgradeApi.DgUpgradeApi;

namespace DongleUpgrade
{
    /// <summary>
    /// Joins the upgrade panel to the controller: shows DongleUpGradeData on the panel's named
    /// elements as it changes, and hands the panel's buttons to ViewControl's checks and then to
    /// DongleUpgradeControl.
    /// </summary>
    public class DongleUpgradeViewMode
    {
        /// <summary>
        /// Indexed by RkdevConnectState. ViewControl compares the first one to tell that no device
        /// is connected.
        /// </summary>
        private static readonly string[] DeviceStateText = { "未发现影棒", "已发现影棒", "影棒处于升级模式" };

        private Onlineupgrade mPanel;
        private DongleUpGradeData mData;
        private DongleUpgradeControl mControl;
        /// <summary>
        /// ViewControl only decides whether a click may go ahead; it never touches the data.
        /// </summary>
        private ViewControl mViewControl = new ViewControl();

        public DongleUpgradeViewMode(Onlineupgrade panel)
        {
            mPanel = panel;
            mData = new DongleUpGradeData();
            mData.PropertyChanged += Data_PropertyChanged;
            // The controller gets the data by ref and the panel's dispatcher, so both work on the
            // same object.
            mControl = new DongleUpgradeControl(ref mData, panel.Dispatcher);
            // Draws the starting page at once, since no change event has fired yet.
            Show("OnlinePage");

            mPanel.OnlineUpGradeHome.OnlineUpGrade.Click += OnlineUpGrade_Click;
            mPanel.Cancel.Click += (sender, e) => mControl.DownloadThreadInterrupt();
            mPanel.SearchImg.Click += (sender, e) => mViewControl.SearchImage(mPanel.imagepath, mData.UpGradeStatu.status);
            mPanel.LocalUpGrade.Click += LocalUpGrade_Click;
            // The loader button bypasses ViewControl and always passes false.
            mPanel.LoaderUpGrade.UpGrade.Click += (sender, e) => mControl.LoaderUpGrade(false);
        }

        public void Initialize()
        {
            mControl.SearchDevice();
        }

        /// <summary>
        /// Returns false while an upgrade is running, so the window is not closed under it.
        /// </summary>
        public bool Dispose()
        {
            // The status is read once, so both comparisons see the same value even if a worker
            // changes it in between.
            ENUM_UPGRADE_STAUE status = mData.UpGradeStatu.status;
            return status != ENUM_UPGRADE_STAUE.THREAD_RUNNING && status != ENUM_UPGRADE_STAUE.THREAD_SWITCHRUNNING;
        }

        private void OnlineUpGrade_Click(object sender, RoutedEventArgs e)
        {
            // The check reads the panel's texts, so it sees what Show last wrote rather than the
            // data itself.
            if (mViewControl.Dgupgrade_Online(mPanel.deviceState.Text, mPanel.OnlineUpGradeHome.DongleVersion.Text, mData.UpGradeStatu.status))
            {
                mControl.DowloadUpGradeImg();
            }
        }

        private void LocalUpGrade_Click(object sender, RoutedEventArgs e)
        {
            if (mViewControl.Dgupgrade_Local(mPanel.imagepath.Text, mPanel.deviceSState.Text, mData.UpGradeStatu.status))
            {
                mControl.LoCal_DongleUpgrade(mPanel.imagepath.Text);
            }
        }

        /// <summary>
        /// The controller changes the data from its worker threads, so the panel is updated on its
        /// own thread.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues Show without blocking the worker; Show reads the data when it
            // runs, so a bar shows the latest value, not the one current when the event was
            // raised.
            mPanel.Dispatcher.BeginInvoke((Action)(() => Show(e.PropertyName)));
        }

        private void Show(string property)
        {
            switch (property)
            {
                case "DeviceState":
                    // Both device-state labels get the same text.
                    mPanel.deviceState.Text = mPanel.deviceSState.Text = DeviceStateText[(int)mData.DeviceState.rkdevconnectstate];
                    break;
                case "DongleVersion":
                    mPanel.OnlineUpGradeHome.DongleVersion.Text = mData.DongleVersion;
                    break;
                case "FileSize":
                // Either change redraws the bar from both current values, so the order in which
                // they change does not matter.
                case "DownloadState":
                    mPanel.dowloadProgress.Maximum = mData.FileSize;
                    mPanel.dowloadProgress.Value = mData.DownloadState;
                    break;
                case "ImgSize":
                case "UpGradeState":
                    // The online and local upgrade bars always show the same values.
                    mPanel.upgradeProgress.Maximum = mPanel.lupgradeProgress.Maximum = mData.ImgSize;
                    mPanel.upgradeProgress.Value = mPanel.lupgradeProgress.Value = mData.UpGradeState;
                    break;
                // At most one of the four online panels is visible; for postermain_page,
                // upgrademain_page or upgrade_local_page all four collapse.
                case "OnlinePage":
                    mPanel.OnlineUpGradeHome.Visibility = Visible(mData.OnlinePage == DgUpgradePage.main_page);
                    mPanel.downloadgrid.Visibility = Visible(mData.OnlinePage == DgUpgradePage.download_ing_page);
                    mPanel.upgrade_running.Visibility = Visible(mData.OnlinePage == DgUpgradePage.upgrade_ing_page);
                    mPanel.LoaderUpGrade.Visibility = Visible(mData.OnlinePage == DgUpgradePage.upgrade_loader_page);
                    break;
                // The local tab only toggles its running panel; everything else on it stays as
                // laid out.
                case "LocalPage":
                    mPanel.lupgrade_running.Visibility = Visible(mData.LocalPage == DgUpgradePage.upgrade_ing_page);
                    break;
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so a hidden panel also gives up its layout space.
        /// </summary>
        private static Visibility Visible(bool shown)
        {
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
