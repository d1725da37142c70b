/*
 * Code-behind for a user control that only loads its XAML; its Loaded handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace DongleUpgrade
{
    public partial class Upgrede_WheelProgressBar : UserControl
    {

        public Upgrede_WheelProgressBar()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
