/*
 * Holds the state of a dongle upgrade screen as properties a bound view can observe. Each setter
 * stores its value in a backing field, then raises PropertyChanged with the property's own name,
 * except ImgPath, which raises nothing; UpGradeStatu is a bare field. DataRecovery resets the
 * sizes and upgrade state through those same setters, so listeners see the reset as separate
 * change notifications.
 */
using System.ComponentModel;
using static DgUpgradeApi.DgUpgradeApi;

namespace DongleUpgrade
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand; the string passed in each setter must match the
    /// property name exactly, or bindings on that property stop refreshing.
    /// </summary>
    public class DongleUpGradeData : INotifyPropertyChanged
    {
        private HomePage mHomePage;
        public HomePage HomePage
        {
            set
            {
                mHomePage = value;
                // The null check skips raising when nobody has subscribed; each setter repeats
                // this pattern and raises even when the new value equals the old one.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("HomePage"));
                }
            }
            get
            {
                return mHomePage;
            }
        }

        private DgUpgradePage mControlTabPage;
        /// <summary>
        /// ControlTabPage, OnlinePage and LocalPage share one page type and notify independently,
        /// so assigning one page object to several of them raises one event per property.
        /// </summary>
        public DgUpgradePage ControlTabPage
        {
            set
            {
                mControlTabPage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ControlTabPage"));
                }
            }
            get
            {
                return mControlTabPage;
            }
        }

        private string mDongleMsgPage;
        public string DongleMsgPage
        {
            set
            {
                mDongleMsgPage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DongleMsgPage"));
                }
            }
            get
            {
                return mDongleMsgPage;
            }
        }
        private DgUpgradePage mOnlinePage;
        public DgUpgradePage OnlinePage
        {
            set
            {
                mOnlinePage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("OnlinePage"));
                }
            }
            get
            {
                return mOnlinePage;
            }
        }
        private DgUpgradePage mLocalPage;
        public DgUpgradePage LocalPage
        {
            set
            {
                mLocalPage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LocalPage"));
                }
            }
            get
            {
                return mLocalPage;
            }
        }

        /// <summary>
        /// Dongle状态
        /// </summary>
        public WARN_INFO m_nDeviceState;
        /// <summary>
        /// The backing field m_nDeviceState is public, so writing it directly changes the value
        /// without notification; only assignments through this property reach bound views.
        /// </summary>
        public WARN_INFO DeviceState
        {
            set
            {
                m_nDeviceState = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DeviceState"));
                }
            }
            get
            {
                return m_nDeviceState;
            }
        }

        /// <summary>
        /// Dongle状态
        /// </summary>
        private long mDownloadState = 1000;
        /// <summary>
        /// Starts at 1000 rather than zero, and DataRecovery leaves it untouched, so it keeps its
        /// last assigned value across a reset.
        /// </summary>
        public long DownloadState
        {
            set
            {
                mDownloadState = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DownloadState"));
                }
            }
            get
            {
                return mDownloadState;
            }
        }

        /// <summary>
        /// Dongle状态
        /// </summary>
        private string mUpGradeStateText;
        public string UpGradeStateText
        {
            set
            {
                mUpGradeStateText = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UpGradeStateText"));
                }
            }
            get
            {
                return mUpGradeStateText;
            }
        }

        /// <summary>
        /// Dongle状态
        /// </summary>
        private long mUpGradeState;
        public long UpGradeState
        {
            set
            {
                mUpGradeState = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UpGradeState"));
                }
            }
            get
            {
                return mUpGradeState;
            }
        }

        /// <summary>
        /// 文件Data尺寸
        /// </summary>
        private long mFileSize;
        /// <summary>
        /// Starts at zero on construction but becomes 100000 after DataRecovery, so a fresh
        /// instance and a reset one differ here.
        /// </summary>
        public long FileSize
        {
            set
            {
                mFileSize = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("FileSize"));
                }
            }
            get
            {
                return mFileSize;
            }
        }
        /// <summary>
        /// 文件Img尺寸
        /// </summary>
        private long mImgSize = 100000;
        /// <summary>
        /// Defaults to 100000, the same value DataRecovery writes back, so a new instance and a
        /// reset one agree.
        /// </summary>
        public long ImgSize
        {
            set
            {
                mImgSize = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImgSize"));
                }
            }
            get
            {
                return mImgSize;
            }
        }
        /// <summary>
        /// A plain public field created with the instance; changes to it or its members raise no
        /// PropertyChanged event.
        /// </summary>
        public DGUPGRADE_INFO UpGradeStatu = new DGUPGRADE_INFO();

        private string mDongleVersion;
        public string DongleVersion
        {
            set
            {
                mDongleVersion = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DongleVersion"));
                }
            }
            get
            {
                return mDongleVersion;
            }
        }

        private string mDongleMsg;
        public string DongleMsg
        {
            set
            {
                mDongleMsg = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DongleMsg"));
                }
            }
            get
            {
                return mDongleMsg;
            }
        }

        private string mImgPath;
        /// <summary>
        /// Unlike the other properties this setter raises no event, so a view bound to ImgPath will
        /// not refresh when it is reassigned.
        /// </summary>
        public string ImgPath
        {
            set
            {
                mImgPath = value;
            }
            get
            {
                return mImgPath;
            }
        }

        /// <summary>
        /// 数据恢复
        /// </summary>
        public void DataRecovery()
        {
            // Assigns through the properties rather than the fields, so one call raises FileSize,
            // ImgSize, UpGradeState and UpGradeStateText in that order, even when a value already
            // equals its reset value. DownloadState, DeviceState, the version and message strings
            // and the page references are left as they are.
            FileSize = 100000;
            ImgSize = 100000;
            UpGradeState = 0;
            UpGradeStateText = "";
        }

        /// <summary>
        /// 属性值改变 通知界面
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
