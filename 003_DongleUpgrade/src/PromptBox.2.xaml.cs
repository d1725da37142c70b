using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DongleUpgrade
{
    /// <summary>
    /// PromptBox.xaml 的交互逻辑
    /// </summary>
    public partial class PromptBox : Window
    {
        public PromptBox()
        {
            InitializeComponent();
        }

        public String Message
        {
            get { return this.lblMsg.Text; }
            set { this.lblMsg.Text = value; }
        }

        public String Text
        {
            get { return this.lblText.Text; }
            set { this.lblText.Text = value; }
        }

        public double FontSize
        {
            get { return this.lblMsg.FontSize; }
            set { this.lblMsg.FontSize = value; }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 显示非阻塞式窗口
        /// </summary>
        public static void Show(String title, String msg,double fontsize,int flag)
        {
            PromptBox prompt = new PromptBox();
            prompt.Title = title;
            string[] sArray = msg.Split(new string[] { "!" }, StringSplitOptions.None);
            prompt.Message = sArray[0] + "!";
            prompt.Text = sArray[1];
            prompt.FontSize = fontsize;
            switch (flag)
            {
                case 1:
                    prompt.green.Visibility = Visibility.Visible;
                    break;
                case 2:
                    prompt.warn.Visibility = Visibility.Visible;
                    break;
                case 3:
                    prompt.faild.Visibility = Visibility.Visible;
                    break;
            }
            prompt.Show();
        }

        public void ShowDialog(String title, String msg,double fontsize,int flag)
        {
            this.Title = title;
            string[] sArray = msg.Split(new string[] { "!" },StringSplitOptions.None);
            this.Message = sArray[0] + "!";
            this.Text= sArray[1];
            this.FontSize = fontsize;
            switch (flag)
            {
                case 1:
                    this.green.Visibility = Visibility.Visible;
                    break;
                case 2:
                    this.warn.Visibility = Visibility.Visible;
                    break;
                case 3:
                    this.faild.Visibility = Visibility.Visible;
                    break;
            }
            this.ShowDialog();
        }

        private void Root_Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

    }
}
