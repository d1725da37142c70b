/*
 * WPF user control code-behind whose constructor only builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security.Policy;
using System.Management;
using log4net;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Threading;
using System.Windows.Forms;

namespace DongleUpgrade
{
    /// <summary>
    /// OnLineGradeupHome.xaml 的交互逻辑
    /// </summary>
    public partial class OnLineGradeupHome : System.Windows.Controls.UserControl
    {

        public OnLineGradeupHome()
        {

            // InitializeComponent loads the XAML markup and connects its named elements; nothing
            // else runs on construction.
            InitializeComponent();

        }
       
    }
}
