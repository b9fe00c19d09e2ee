/*
 * Window sized by the caller that shows a caption and a support phone number. Its two write-only
 * properties fill the text blocks, and the phone number gets a label prefix.
 */
using System.Windows;

namespace StudyDaYuWen
{
    /// <summary>
    /// 忘记或须修改密码时,显示客服电话;盖住登录窗口
    /// </summary>
    public partial class LostPsword : Window
    {
        public string m_TelPhone
        {
            set { this.txt_tel.Text = "客服电话: " + value; }
        }

        public string m_Caption
        {
            set { this.txt_caption.Text = value; }
        }

        public LostPsword(double width, double height)
        {
            InitializeComponent();
            this.Width = width;
            this.Height = height;
        }
    }
}
