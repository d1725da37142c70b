/*
 * WPF user control that builds its XAML layout, then creates a DongleUpgradeViewMode bound to
 * itself and initializes it, leaving the upgrade behavior to that object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using System.Management;
using System.Web;
using System.Windows.Threading;
using ICSharpCode.SharpZipLib;
using System.Windows.Forms;

namespace DongleUpgrade
{
    /// <summary>
    /// onlineupgrade.xaml 的交互逻辑
    /// </summary>
    public partial class Onlineupgrade : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Public field, assigned once in the constructor.
        /// </summary>
        public DongleUpgradeViewMode mView;

        public Onlineupgrade()
        {
            InitializeComponent();
            // InitializeComponent runs first so the control's named elements already exist when
            // the view model receives this control and is initialized.
            this.mView = new DongleUpgradeViewMode(this);
            this.mView.Initialize();
        }
    }

 
}
