/*
 * Tests that run installutil under mono on InstallComponent.dll against a temporary folder whose
 * path is stored as the Path value under ClassesRoot\QuariRa. Installing is expected to run the
 * folder's 控件注册.bat, which here is a shell script that writes ran.txt, and uninstalling is
 * expected to delete the folder. Without the key, neither should happen.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

public class InstallerTests
{
    // 安装目录: 注册脚本写下 ran.txt, 子目录里放一个文件
    static string MakeFolder()
    {
        // The trailing "/" lets the paths below be built by plain concatenation.
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
        Directory.CreateDirectory(dir + "sub");
        File.WriteAllText(dir + "sub/a.txt", "a");
        File.WriteAllText(dir + "控件注册.bat", "#!/bin/sh\necho ran > \"$(dirname \"$0\")/ran.txt\"\n");
        // The script has to be executable to run on Unix.
        Process.Start("chmod", "+x \"" + dir + "控件注册.bat\"").WaitForExit();
        return dir;
    }

    // 由宿主 installutil 装上或卸下 InstallComponent.dll
    static void Host(string option)
    {
        // option is "" or "/u ", and its trailing space separates it from the dll name. The
        // working directory is the test output folder that holds the dll.
        var p = Process.Start(new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + option + "InstallComponent.dll") { UseShellExecute = false, WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory });
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
    }

    [Fact]
    public void InstallRunsScriptAndUninstallDeletesFolder()
    {
        string dir = MakeFolder();
        using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("QuariRa")) key.SetValue("Path", dir); // 关闭才写到盘上, installutil 才读得到
        try
        {
            Host("");
            // The script may finish after installutil exits, so this polls up to 50 × 100 ms = 5
            // s.
            for (int i = 0; i < 50 && !File.Exists(dir + "ran.txt"); i++) Thread.Sleep(100);
            Assert.True(File.Exists(dir + "ran.txt"));

            Host("/u ");
            Assert.False(Directory.Exists(dir));
        }
        finally { Registry.ClassesRoot.DeleteSubKeyTree("QuariRa", false); }
    }

    [Fact]
    public void WithoutKeyNothingRunsOrIsDeleted()
    {
        string dir = MakeFolder();
        // Passing false means no exception is thrown when the key is already absent.
        Registry.ClassesRoot.DeleteSubKeyTree("QuariRa", false);
        Host("");
        Host("/u ");
        // This gives a late script time to write ran.txt before the check.
        Thread.Sleep(500);
        Assert.False(File.Exists(dir + "ran.txt"));
        // The file still being there shows that uninstall deleted nothing.
        Assert.True(File.Exists(dir + "sub/a.txt"));
        Directory.Delete(dir, true);
    }
}
