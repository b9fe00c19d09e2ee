/*
 * Confirmation window. The constructor clears Service.IsExit and only the OK button sets it, so
 * closing the window any other way leaves it false for the caller to read afterwards.
 */
using System.Windows;

namespace StudyDaYuWen
{
    /// <summary>
    /// 退出确认,答案记在 Service.IsExit
    /// </summary>
    public partial class FrmExit : Window
    {
        public FrmExit()
        {
            InitializeComponent();
            Common.Service.IsExit = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            Common.Service.IsExit = true;
            this.Close();
        }
    }
}
