/*
 * Hooks into the install and uninstall process: after install it reads a folder path from a
 * registry key under HKEY_CLASSES_ROOT and starts a batch file in that folder, and after uninstall
 * it deletes that folder. Both handlers depend on the key and its Path value existing when they
 * run. If the key is missing, nothing happens.
 */
namespace InstallComponent
{
    using System.Configuration.Install;
    using System.ComponentModel;

    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class MyInstaller : Installer
    {
        private IContainer components = null;

        public MyInstaller()
        {
            InitializeComponent();
            // The handlers are attached here, so they run after the base install and uninstall
            // steps finish.
            AfterInstall += MyInstaller_AfterInstall;
            AfterUninstall += MyInstaller_AfterUninstall;
        }
     

        /// <summary>
        /// 安装后
        /// </summary>
        protected void MyInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("QuariRa", true);
            if (reg != null)
            {
                string path = reg.GetValue("Path").ToString();
                reg.Close();
                // The file name is appended with no separator, so the stored Path must already end
                // with a directory separator.
                path += "控件注册.bat";
                System.Diagnostics.Process.Start(path);
            }
        }

        /// <summary>
        /// 删除后
        /// </summary>
        protected void MyInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("QuariRa", true);
            if (reg != null)
            {
                string path = reg.GetValue("Path").ToString();
                reg.Close();
                // Uninstall reuses the same stored path, so the registry key must still exist at
                // this point.
                DeleteFolder(path);
            }

        }

        /// <summary>
        /// 删除指定文件夹及其所有内容
        /// </summary>
        /// <param name="dir">文件夹绝对路径</param>
        protected void DeleteFolder(string dir)
        {
            if (System.IO.Directory.Exists(dir)) //如果存在这个文件夹删除之 
            {
                // Any entry that is not an existing file is treated as a subfolder and cleared
                // recursively.
                foreach (string d in System.IO.Directory.GetFileSystemEntries(dir))
                {
                    if (System.IO.File.Exists(d))
                    {
                        // Errors on single files are ignored, so the loop still processes the
                        // remaining entries.
                        try
                        {
                            System.IO.File.Delete(d); //直接删除其中的文件     
                        }
                        catch { }

                    }
                    else
                    {
                        DeleteFolder(d); //递归删除子文件夹  
                    }
                }
                try
                {
                    System.IO.Directory.Delete(dir, true); //删除已空文件夹  
                }
                catch { }
            }
        }


        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not during finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

    }
}
