/*
 * Prompt window that shows a title, a two-part message split at exclamation marks, and one of
 * three status icons. The static Show opens a new one modelessly, the instance ShowDialog opens
 * this one modally, and pressing the left mouse button on it drags it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DongleUpgrade
{
    /// <summary>
    /// PromptBox.xaml 的交互逻辑
    /// </summary>
    public partial class PromptBox : System.Windows.Window
    {
        public PromptBox()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return lblMsg.Text; }
            set { lblMsg.Text = value; }
        }

        public string Text
        {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        /// <summary>
        /// Sets the size of the message line only, not the whole window's font.
        /// </summary>
        public double FontSize
        {
            get { return lblMsg.FontSize; }
            set { lblMsg.FontSize = value; }
        }

        /// <summary>
        /// 弹出界面的关闭事件
        /// </summary>
        private void Button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public static void Show(string title, string msg, double fontsize,int flag)
        {
            PromptBox dialog = new PromptBox();
            dialog.Title = title;
            // msg must hold at least one "!", or reading msgtext[1] throws; for "Done!Restart now"
            // Message becomes "Done!" and Text "Restart now", and any part after a second "!" is
            // dropped.
            string[] msgtext = msg.Split(new string[] { "!" }, StringSplitOptions.None);
            dialog.Message = msgtext[0]+"!";
            dialog.Text = msgtext[1];
            dialog.FontSize = fontsize;
            // Flag 1, 2 or 3 reveals the green, warn or faild element; any other value leaves all
            // three as the markup sets them.
            switch (flag)
            {
                case 1:
                    dialog.green.Visibility = Visibility.Visible;
                    break;
                case 2:
                    dialog.warn.Visibility = Visibility.Visible;
                    break;
                case 3:
                    dialog.faild.Visibility = Visibility.Visible;
                    break;
            }
            dialog.Show();
        }
        /// <summary>
        /// Same setup as Show but on this instance, and base.ShowDialog blocks until the window
        /// closes.
        /// </summary>
        public void ShowDialog(string title, string msg, double fontsize, int flag)
        {
            this.Title = title;
            string[] msgtext = msg.Split(new string[] { "!" }, StringSplitOptions.None);
            this.Message = msgtext[0] + "!";
            this.Text = msgtext[1];
            this.FontSize = fontsize;
            switch (flag)
            {
                case 1:
                    green.Visibility = Visibility.Visible;
                    break;
                case 2:
                    warn.Visibility = Visibility.Visible;
                    break;
                case 3:
                    faild.Visibility = Visibility.Visible;
                    break;
            }
            base.ShowDialog();
        }

        private void Root_Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
