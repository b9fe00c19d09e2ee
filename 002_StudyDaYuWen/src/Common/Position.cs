/*
 * Sets a fixed size and Canvas position, plus a font size for text inputs, on WPF controls. The
 * three public methods differ only in control type and font size, and each ends in Place.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common
{
    /// <summary>
    /// 按设计坐标在 Canvas 上摆放控件,不缩放
    /// </summary>
    public static class Position
    {
        public static void ImageNoZoom(double width, double height, double left, double top, Image image)
        {
            Place(width, height, left, top, image);
        }

        public static void TextBoxNoZoom(double fontSize, double width, double height, double left, double top, TextBox textBox)
        {
            textBox.FontSize = fontSize;
            Place(width, height, left, top, textBox);
        }

        public static void PasswordBoxNoZoom(double fontSize, double width, double height, double left, double top, PasswordBox passwordBox)
        {
            passwordBox.FontSize = fontSize;
            Place(width, height, left, top, passwordBox);
        }

        private static void Place(double width, double height, double left, double top, FrameworkElement element)
        {
            element.Width = width;
            element.Height = height;
            // These attached properties only position the element when its parent is a Canvas.
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
        }
    }
}
