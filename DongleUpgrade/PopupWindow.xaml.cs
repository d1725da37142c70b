/*
 * Small window that shows itself near the right edge of the work area and binds its prompt text to
 * itself. Its two buttons change which panels are visible and then raise the download or install
 * event.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DongleUpgrade
{
    /// <summary>
    /// PopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PopupWindow : Window, INotifyPropertyChanged
    {
        public delegate void DowloadDriver();
        public delegate void InstallDriver();
        private string mPromptStr = string.Empty;
        public PopupWindow()
        {
            InitializeComponent();
            // Places the window's left edge 316 pixels in from the right of the work area, at a
            // fixed top of 530.
            this.Left = SystemParameters.WorkArea.Width - 316;
            this.Top = 530;
            // Bindings in the markup resolve against this window, so setting PromptStr raises
            // PropertyChanged and refreshes them.
            this.DataContext = this;
            // The window shows itself on construction, so callers need not call Show.
            this.Show();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
        }

        public string PromptStr
        {

            get { return mPromptStr; }
            set
            {
                mPromptStr = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PromptStr"));

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscriber the click does nothing; otherwise the panels change before the
        /// handler runs.
        /// </summary>
        private void Btn_Download(object sender, RoutedEventArgs e)
        {
            if (Dowload_Driver != null)
            {
                NetException.Visibility = Visibility.Hidden;
                NetNormal.Visibility = Visibility.Visible;
                Dowload_Driver();
            }

        }
        public event DowloadDriver Dowload_Driver;

        public event InstallDriver Install_Driever;
        private void Btn_install(object sender,RoutedEventArgs e)
        {
            if (Install_Driever != null)
            {
                Install.Visibility = Visibility.Hidden;
                PromptStr = "正在安装驱动，请稍等!";
                Install_Driever();
            }
        }
    }
}
