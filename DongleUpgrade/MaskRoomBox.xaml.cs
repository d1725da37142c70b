/*
 * WPF window code-behind that builds its layout, closes from a button handler, and moves with the
 * mouse when the user drags it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Drawing.Imaging;
namespace DongleUpgrade
{
    /// <summary>
    /// MaskRoomBox.xaml 的交互逻辑
    /// </summary>
    public partial class MaskRoomBox : System.Windows.Window
    {
        public MaskRoomBox()
        {
            InitializeComponent();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Root_Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, and this handler only runs on a
            // left-button press.
            DragMove();
        }
    }
}
