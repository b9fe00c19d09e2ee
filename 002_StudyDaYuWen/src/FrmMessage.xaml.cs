using System.Windows;

namespace StudyDaYuWen
{
    /// <summary>
    /// 提示框, type 为 1 时是提示, 2 时是错误
    /// </summary>
    public partial class FrmMessage : Window
    {
        public FrmMessage(int type, string msg)
        {
            InitializeComponent();
            this.Title = type == 2 ? "错误" : "提示";
            this.txt_msg.Text = msg;
        }
    }
}
