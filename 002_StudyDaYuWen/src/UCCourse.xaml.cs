/*
 * User control that loads its XAML and carries an integer course type, zero by default.
 */
using System.Windows.Controls;

namespace StudyDaYuWen
{
    /// <summary>
    /// 课程
    /// </summary>
    public partial class UCCourse : UserControl
    {
        /// <summary>
        /// 课程类别
        /// </summary>
        public int m_Type = 0;

        public UCCourse()
        {
            InitializeComponent();
        }
    }
}
