/*
 * User control whose button click opens a fixed web address through the shell, so the system's
 * default handler for it takes over.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace DongleUpgrade
{
    /// <summary>
    /// PosterDongle.xaml 的交互逻辑
    /// </summary>
    public partial class PosterDongle : UserControl
    {
        public PosterDongle()
        {
            InitializeComponent();
        }
        private void bydongle_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://portal.example/");
        }
    }
}
