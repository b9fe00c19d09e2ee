/*
 * Window shell that loads its XAML and carries a new-message count starting at zero.
 */
using System.Windows;

namespace StudyDaYuWen
{
    /// <summary>
    /// 登录后的学习窗口
    /// </summary>
    public partial class StudentStudy : Window
    {
        /// <summary>
        /// 新消息数
        /// </summary>
        public int m_NewMessage = 0;

        public StudentStudy()
        {
            InitializeComponent();
        }
    }
}
