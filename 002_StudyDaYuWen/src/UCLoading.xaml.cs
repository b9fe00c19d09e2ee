/*
 * User control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace StudyDaYuWen
{
    /// <summary>
    /// 加载中
    /// </summary>
    public partial class UCLoading : UserControl
    {
        public UCLoading()
        {
            InitializeComponent();
        }
    }
}
