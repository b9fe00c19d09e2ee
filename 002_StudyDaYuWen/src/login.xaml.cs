/*
 * Runs the login window. The constructor places every image and input box at fixed coordinates
 * through Common.Position, then clears the fields. The login image or Enter in the password box
 * calls LoginIn, which checks the input, posts the credentials and unpacks the JSON reply into
 * static Service fields. It also saves the account to pswd.ini, and on success the caller opens
 * StudentStudy and closes this window. The remember-password choice lives in m_rember and is shown
 * by image_rember; pswBox_GotFocus reloads a saved password whenever the account name has changed.
 */
using System;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices;
using Common;
using System.Windows.Shapes;

namespace StudyDaYuWen
{
    /// <summary>
    /// login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Backing field for m_Rember; setting this field directly changes the flag without
        /// swapping the image_rember picture.
        /// </summary>
        public bool m_rember = false;
        /// <summary>
        /// Setting this property stores the flag and shows the checked or unchecked picture, so the
        /// image always follows the value; saveNamePsw reads it to decide whether to store the
        /// password.
        /// </summary>
        public bool m_Rember
        {
            set
            {
                m_rember = value;
                if (m_rember)
                    this.image_rember.Source = ComMethod.getImageSourceByString("img/记住密码.png");
                else
                    this.image_rember.Source = ComMethod.getImageSourceByString("img/不记住密码.png");
            }
            get
            {
                return m_rember;
            }
        }
        string username = string.Empty, password = string.Empty;
        /// <summary>
        /// Holds the result of LoginIn when the login runs through bgMeet_DoWork instead of a click
        /// handler.
        /// </summary>
        bool g_login = false;

        public Login()
        {
            InitializeComponent();
            this.Title = Common.Service.ProjectName;
            // The background picture is stretched to fill the whole window, whatever its aspect
            // ratio.
            System.Windows.Media.ImageBrush imgBrush = new System.Windows.Media.ImageBrush();
            imgBrush.ImageSource = ComMethod.getImageSourceByString("img/背景.png");
            imgBrush.Stretch = System.Windows.Media.Stretch.Fill;
            this.Background = imgBrush;
            Common.Position.ImageNoZoom(241, 78, 842, 708, this.btn_login);
            btn_login.Source = ComMethod.getImageSourceByString("img/登录按钮.png");
            Common.Position.ImageNoZoom(212, 77, 857, 63, this.image_name);
            image_name.Source = ComMethod.getImageSourceByString("img/项目名称.png");
            Common.Position.ImageNoZoom(119, 29, 1044, 631, this.image_psw);
            image_psw.Source = ComMethod.getImageSourceByString("img/忘记密码按钮.png");
            Common.Position.ImageNoZoom(119, 29, 800, 631, this.image_check);
            image_check.Source = ComMethod.getImageSourceByString("img/记住密码d.png");
            Common.Position.ImageNoZoom(52, 52, 740, 624, this.image_rember);
            Common.Position.ImageNoZoom(89, 88, 1793, 50, this.img_exit);
            img_exit.Source = ComMethod.getImageSourceByString("img/登录退出按钮.png");
            // txt_note and pswBox get the same placement values, so the hint text box sits exactly
            // over the password box.
            Common.Position.TextBoxNoZoom(36, 320, 58, 815, 405, this.txt_name);
            Common.Position.TextBoxNoZoom(36, 320, 58, 815, 529, this.txt_note);
            Common.Position.PasswordBoxNoZoom(36, 320, 58, 815, 529, this.pswBox);
            this.txt_name.Focus();

            // Starts with empty fields and remembering off; a saved password is only loaded later,
            // when pswBox gets focus.
            showNamePsw();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the main window only when LoginIn returns true; on failure LoginIn has already
        /// shown its own message and this window stays open.
        /// </summary>
        private void btn_login_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LoginIn())
            {

                StudentStudy f = new StudentStudy();
                // Both values are set on the new window before Show.
                f.uCCourse1.m_Type = 0;
                f.m_NewMessage = 1;
                f.Show();
                // The main window is shown before this one closes.
                this.Close();
            }
        }

        private void pswBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key starts a login; every other key goes on to the password box
            // unchanged.
            if (e.Key == Key.Return)
            {
                if (LoginIn())
                {
                    StudentStudy f = new StudentStudy();
                    f.uCCourse1.m_Type = 0;
                    f.m_NewMessage = 1;
                    f.Show();
                    this.Close();
                }
            }
        }
        private void bgMeet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Hides the loading overlay that bgMeet_DoWork made visible once the background work
            // ends.
            this.uCLoading1.Visibility = Visibility.Collapsed;
        }

        private void bgMeet_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void bgMeet_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a worker thread, so the overlay is shown through the window's
            // Dispatcher, which owns the controls.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.uCLoading1.Visibility = Visibility.Visible;
            }), null);

            g_login = LoginIn();
        }
        /// <summary>
        /// Returns true only when the server reply passes every check and the session data has been
        /// stored; each failure shows a modal FrmMessage and returns false.
        /// </summary>
        private bool LoginIn()
        {
            string phone = txt_name.Text.Trim();
            string psw = pswBox.Password.Trim();

            // "请输入账号" is the placeholder that txt_name_LostFocus puts back into an empty box, so
            // it counts as no input.
            if (String.IsNullOrEmpty(phone) || phone == "请输入账号")
            {
                FrmMessage frm = new FrmMessage(1, MessageInfo.msg1001);
                frm.ShowDialog();
                return false;
            }

            if (String.IsNullOrEmpty(psw) || psw == "请输入密码")
            {
                FrmMessage frm = new FrmMessage(1, MessageInfo.msg1002);
                frm.ShowDialog();
                return false;
            }

            // A null reply is treated as a failed request and shows the generic message msg9001.
            baseinfo loginfo = Service.Post_LoginIn(phone, psw, Service.G_Sub_Id);
            if (loginfo == null)
            {
                FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                frm.ShowDialog();
                return false;
            }
            // When the outer status is "0", the project phone is fetched first, because the reset
            // dialog needs it. If Msg is empty and the code is not "1007", the method falls
            // through and parses Msg like a normal reply.
            if (loginfo.Status == "0")  //修改密码
            {
                baseinfo phoneinfo = Service.get_ProjectPhone(Service.G_Sub_Id);
                if (phoneinfo == null || phoneinfo.Status != "1")
                {
                    FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                    frm.ShowDialog();
                    return false;
                }

                // With error code "1007", the password-reset dialog opens with the project phone
                // and the server message as its caption; the login still returns false.
                if (loginfo.Error_Code == "1007")
                {
                    JavaScriptSerializer jsr = new JavaScriptSerializer();
                    projectPhone projPhone = jsr.Deserialize<projectPhone>(phoneinfo.Msg);
                    if (projPhone == null || projPhone.Data == null)
                    {
                        // An unreadable phone reply ends the login without any message.
                        return false;
                    }
                    LostPsword setpsw = new LostPsword(this.ActualWidth, this.ActualHeight);
                    setpsw.m_TelPhone = projPhone.Data.Sub_Tel;
                    setpsw.m_Caption = loginfo.Msg;
                    setpsw.ShowDialog();
                    return false;
                }

                if (!String.IsNullOrEmpty(loginfo.Msg))
                {
                    FrmMessage frm = new FrmMessage(1, loginfo.Msg);
                    frm.ShowDialog();
                    return false;
                }
            }
            // The outer reply's Msg is itself JSON. It is read first as baseinfo to check its
            // Status, then again as LoginInfo to reach Data.
            JavaScriptSerializer js = new JavaScriptSerializer();
            baseinfo _loginfo = js.Deserialize<baseinfo>(loginfo.Msg);
            if (_loginfo == null)
            {
                FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                frm.ShowDialog();
                return false;
            }
            else if (_loginfo.Status == "0")
            {
                FrmMessage frm = new FrmMessage(2, _loginfo.Msg);
                frm.ShowDialog();
                return false;
            }
            else if (_loginfo.Status == "1")
            {
                // This parses the same Msg string a second time, now into the richer LoginInfo
                // shape.
                LoginInfo info = js.Deserialize<LoginInfo>(loginfo.Msg);
                if (info == null)
                {
                    FrmMessage frm = new FrmMessage(2, MessageInfo.msg9001);
                    frm.ShowDialog();
                    return false;
                }
                else if (info.Status == "0")
                {
                    FrmMessage frm = new FrmMessage(2, info.Msg);
                    frm.ShowDialog();
                    return false;
                }
                else if (info.Data != null)
                {
                    // The user name, token and QR code URL are stored globally before the subject
                    // checks below, so they stay set even if those checks return false.
                    Service.G_UserName = phone;
                    Service.G_token = info.Data.Token;
                    Service.G_QrCodeUrl = info.Data.QrCodeUrl;
                    // The account is written to pswd.ini at this point, so it is saved even when
                    // the subject list later turns out to be empty.
                    saveNamePsw();

                    if (info.Data.SubInfo != null)
                    {
                        Service.G_DataALL = info.Data.SubInfo;
                        if (Service.G_DataALL.Sub_Info != null)
                        {

                            Service.G_Oss_Url = Service.G_DataALL.Oss_Url;
                            Service.G_Subjects = Service.G_DataALL.Sub_Info;
                            // The first subject's ID becomes the default tab; an empty list leaves
                            // G_TabType unchanged and is reported just below.
                            if (Service.G_Subjects.Count > 0)
                                Service.G_TabType = Service.G_Subjects[0].ID;
                            if (Service.G_Subjects.Count <= 0)
                            {
                                FrmMessage frm = new FrmMessage(1, MessageInfo.msg9003);
                                frm.ShowDialog();
                                return false;
                            }
                            // Only the first subject's library list is checked; later subjects may
                            // have empty lists.
                            if (Service.G_Subjects[0].Lib_Arr.Count <= 0)
                            {
                                FrmMessage frm = new FrmMessage(1, MessageInfo.msg9004);
                                frm.ShowDialog();
                                return false;
                            }
                            // Only the first library entry of the first subject is passed,
                            // together with the OSS URL.
                            ComMethod.saveImgToLocal(Service.G_DataALL.Oss_Url, Service.G_Subjects[0].Lib_Arr[0]);
                        }
                        else
                        {
                            FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                            frm.ShowDialog();
                            return false;
                        }

                    }
                    else
                    {
                        FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                        frm.ShowDialog();
                        return false;
                    }


                }
                else
                {
                    FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                    frm.ShowDialog();
                    return false;
                }


            }
            else
            {
                FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                frm.ShowDialog();
                return false;
            }

            // Reached only through the outer Status "1" path with non-null Data, SubInfo and
            // Sub_Info, and at least one subject with at least one library entry.
            return true;
        }

        public struct POINT
        {
            public int X;
            public int Y;
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        /// <summary>
        /// Imports the Win32 SetCursorPos function, which moves the mouse pointer to the given
        /// screen coordinates.
        /// </summary>
        [DllImport("User32", EntryPoint = "SetCursorPos")]
        public static extern void SetCursorPos(int x, int y);

        #region login

        private void btn_login_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover image ends in "s"; MouseLeave puts the normal image back.
            btn_login.Source = new BitmapImage(new Uri(ComMethod.basePath + "img/登录按钮s.png", UriKind.RelativeOrAbsolute));
        }

        private void btn_login_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_login.Source = new BitmapImage(new Uri(ComMethod.basePath + "img/登录按钮.png", UriKind.RelativeOrAbsolute));
        }

        private void image_psw_MouseEnter(object sender, MouseEventArgs e)
        {
            // The forgot-password image uses the same hover swap as the login button.
            image_psw.Source = new BitmapImage(new Uri(ComMethod.basePath + "img/忘记密码按钮s.png", UriKind.RelativeOrAbsolute));
        }

        private void image_psw_MouseLeave(object sender, MouseEventArgs e)
        {
            image_psw.Source = new BitmapImage(new Uri(ComMethod.basePath + "img/忘记密码按钮.png", UriKind.RelativeOrAbsolute));
        }

        private void txt_name_GotFocus(object sender, RoutedEventArgs e)
        {
            // Removes the placeholder when the box gets focus so the user types into an empty
            // field.
            if (txt_name.Text == "请输入账号")
                txt_name.Text = String.Empty;
        }

        private void txt_name_LostFocus(object sender, RoutedEventArgs e)
        {
            // Puts the placeholder back only when the box is left completely empty; whitespace
            // counts as input.
            if (txt_name.Text == String.Empty)
                txt_name.Text = "请输入账号";
        }

        private void txt_note_GotFocus(object sender, RoutedEventArgs e)
        {
            // txt_note is only a hint over the password box, so focusing it hides it and passes
            // focus on to pswBox.
            txt_note.Visibility = Visibility.Collapsed;
            pswBox.Focus();


        }

        private void pswBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Shows the hint again only when no password was typed.
            if (pswBox.Password == String.Empty)
            {
                txt_note.Visibility = Visibility.Visible;
                txt_note.Text = "请输入密码";
            }
        }

        private void pswBox_GotFocus(object sender, RoutedEventArgs e)
        {
            txt_note.Visibility = Visibility.Collapsed;
            // For example, if "abc" was already loaded and the user comes back to the box without
            // editing the name, the typed password and the remember state are kept. Changing the
            // name to "abd" reloads from the file.
            if (loadedName == txt_name.Text.Trim())  //账号没变时不覆盖已输入的密码与记住密码
                return;
            loadedName = txt_name.Text.Trim();
            // The ini file holds section "info" with one key per trimmed account name. An empty
            // value means no remembered password, because saveNamePsw writes an empty string when
            // remembering is off.
            savedPsw = ComMethod.IniReadValue("info", loadedName, System.IO.Path.Combine(ComMethod.basePath, "pswd.ini"));
            if (!String.IsNullOrEmpty(savedPsw))
            {
                pswBox.Password = ComMethod.DecryptBase64(savedPsw);
                m_Rember = true;

            }
            else
            {
                // savedPsw is empty here, so this clears any password typed for the previous
                // account.
                pswBox.Password = savedPsw;
                m_Rember = false;
            }
        }
        /// <summary>
        /// loadedName is the account whose saved password was last read; savedPsw is the raw
        /// encoded value from the file.
        /// </summary>
        string loadedName = string.Empty, savedPsw = string.Empty;
        #endregion

        private void image_psw_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Uses the same project-phone lookup as LoginIn's reset path, but opens LostPsword
            // without a caption.
            baseinfo phoneinfo = Service.get_ProjectPhone(Service.G_Sub_Id);
            if (phoneinfo == null || phoneinfo.Status != "1")
            {
                FrmMessage frm = new FrmMessage(1, MessageInfo.msg9001);
                frm.ShowDialog();
                return;
            }

            JavaScriptSerializer jsr = new JavaScriptSerializer();
            projectPhone projPhone = jsr.Deserialize<projectPhone>(phoneinfo.Msg);
            if (projPhone == null || projPhone.Data == null)
            {
                // An unreadable reply closes nothing and shows no message.
                return;
            }

            LostPsword setpsw = new LostPsword(this.ActualWidth,this.ActualHeight);
            setpsw.m_TelPhone = projPhone.Data.Sub_Tel;
            setpsw.ShowDialog();

        }

        private System.Windows.Media.ImageSource getImageSourceByName(string pathName)
        {
            // Builds a bitmap from ComMethod.basePath plus the given relative path, the same way
            // the hover handlers build theirs.
            return new BitmapImage(new Uri(ComMethod.basePath + pathName, UriKind.RelativeOrAbsolute));
        }

        private void img_exit_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Shows the pressed image while the exit dialog is open.
            img_exit.Source = ComMethod.getImageSourceByString("img/登录退出按钮d.png");

            FrmExit f = new FrmExit();
            f.ShowDialog();
            // Common.Service.IsExit is read after the modal FrmExit closes; when it is false, the
            // normal image comes back and the window stays open.
            if (Common.Service.IsExit)
                this.Close();
            else
            {
                img_exit.Source = ComMethod.getImageSourceByString("img/登录退出按钮.png");
            }


        }
        /// <summary>
        /// 置顶
        /// </summary>
        /// <param name="element"></param>
        public static void BringToFront(System.Windows.Controls.Image element)
        {
            // Does nothing unless the element exists and sits directly inside a Canvas.
            if (element == null) return;

            var canvas = element.Parent as Canvas;
            if (canvas == null) return;

            // Takes the highest Z-index among the other children. With siblings at 0 and 3, the
            // element gets 4. With no other children, Max has no values and throws
            // InvalidOperationException.
            var maxZ =
              canvas.Children.OfType<UIElement>()
                .Where(x => x != element)
                .Select(x => System.Windows.Controls.Panel.GetZIndex(x))
                .Max();
            System.Windows.Controls.Panel.SetZIndex(element, maxZ + 1);
        }

        private void image_check_MouseEnter(object sender, MouseEventArgs e)
        {
            this.image_check.Source = ComMethod.getImageSourceByString("img/记住密码s.png");
        }

        private void image_check_MouseLeave(object sender, MouseEventArgs e)
        {
            this.image_check.Source = ComMethod.getImageSourceByString("img/记住密码d.png");
        }

        private void image_check_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The label image and the box image both flip the same m_Rember flag, so clicking
            // either one toggles it.
            if (m_Rember)
                m_Rember = false;
            else
                m_Rember = true;
        }

        private void image_rember_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This does the same as image_check_MouseDown.
            if (m_Rember)
                m_Rember = false;
            else
                m_Rember = true;
        }

        private void showNamePsw()
        {
            // Resets the flag through the property, so the box shows as unchecked.
            m_Rember = false;
            txt_name.Text = string.Empty;
            pswBox.Password = string.Empty;
        }
        /// <summary>
        /// 保存账号和记住的密码
        /// </summary>
        private void saveNamePsw()
        {
            // The key is the trimmed account name, the same form pswBox_GotFocus uses to read it
            // back.
            string phone = txt_name.Text.Trim();
            string psw = m_Rember ? ComMethod.EncryptBase64(pswBox.Password.Trim()) : string.Empty;  //记住密码; 不记住时清掉以前存的
            // Writing an empty value replaces any earlier saved password, so the next focus of
            // pswBox finds none and turns remembering off.
            ComMethod.IniWriteValue("info", phone, psw, System.IO.Path.Combine(ComMethod.basePath, "pswd.ini"));
        }
    }
}
