/*
 * Integration tests for Service and ComMethod against a Python stub of the login service, which
 * the LoginService fixture starts once for the class and kills afterwards. They check that the
 * outer Status separates HTTP success from the service's own refusals, that the first library's
 * images are saved byte for byte, that an unreachable host gives null, and that the ini helpers
 * keep protected passwords per account.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Script.Serialization;
using Common;
using Xunit;

/// <summary>
/// 在 App.config 所指的端口上启动 stubs/ 里的登录服务替身
/// </summary>
public class LoginService : IDisposable
{
    readonly Process process;

    public LoginService()
    {
        // The port is taken from ServiceUrl so the stub listens where Service sends its requests.
        int port = new Uri(ConfigurationManager.AppSettings["ServiceUrl"]).Port;
        process = Process.Start(new ProcessStartInfo("python3", "stubs/login_service.py " + port) { UseShellExecute = false, WorkingDirectory = "../../../.." }); // 仓库根, 从 tests/bin/Debug/net48 起
        // This tries up to 100 times, with the Sleep running only after a failed connect. If the
        // stub never comes up, the constructor returns anyway and the tests fail on their calls.
        for (int i = 0; i < 100; i++, Thread.Sleep(100))
            try { new TcpClient("127.0.0.1", port).Close(); return; } catch (SocketException) { }
    }

    public void Dispose() { process.Kill(); }
}

public class LoginTests : IClassFixture<LoginService>
{
    readonly JavaScriptSerializer js = new JavaScriptSerializer();

    [Fact]
    public void LoginGivesSubjectsAndSavesFirstLibraryImages()
    {
        baseinfo loginfo = Service.Post_LoginIn("13800000001", "123456", Service.G_Sub_Id);
        Assert.Equal("1", loginfo.Status);
        LoginInfo info = js.Deserialize<LoginInfo>(loginfo.Msg);
        Assert.Equal("1", info.Status);
        Assert.False(string.IsNullOrEmpty(info.Data.Token));
        // Only the first subject's first library is used.
        LibInfo lib = info.Data.SubInfo.Sub_Info[0].Lib_Arr[0];

        ComMethod.saveImgToLocal(info.Data.SubInfo.Oss_Url, lib);
        foreach (string img in lib.Img_Arr)
            Assert.Equal(new WebClient().DownloadData(info.Data.SubInfo.Oss_Url + img), File.ReadAllBytes(Path.Combine(ComMethod.basePath, img)));
    }

    [Fact]
    public void RefusalsCarryStatusZero()
    {
        // 密码错: 应答里 Status 为 "0"
        baseinfo wrong = Service.Post_LoginIn("13800000001", "654321", Service.G_Sub_Id);
        // The stub answers a wrong password with HTTP success, so the refusal is visible only
        // inside Msg.
        Assert.Equal("1", wrong.Status);
        Assert.Equal("0", js.Deserialize<baseinfo>(wrong.Msg).Status);
        // 须修改密码: 服务拒绝, Error_Code 1007
        baseinfo change = Service.Post_LoginIn("13800000002", "123456", Service.G_Sub_Id);
        // Here the stub uses an HTTP error status, so Request deserializes the error body.
        Assert.Equal("0", change.Status);
        Assert.Equal("1007", change.Error_Code);
        Assert.False(string.IsNullOrEmpty(change.Msg));
        // 没有的账号: 别的拒绝
        baseinfo unknown = Service.Post_LoginIn("13900000000", "123456", Service.G_Sub_Id);
        Assert.Equal("0", unknown.Status);
        Assert.NotEqual("1007", unknown.Error_Code);
    }

    [Fact]
    public void ProjectPhoneIsReadFromService()
    {
        baseinfo phoneinfo = Service.get_ProjectPhone(Service.G_Sub_Id);
        Assert.Equal("1", phoneinfo.Status);
        Assert.Equal("400-820-1001", js.Deserialize<projectPhone>(phoneinfo.Msg).Data.Sub_Tel);
        // An unknown project id gets an HTTP error status from the stub.
        Assert.Equal("0", Service.get_ProjectPhone("9999").Status);
    }

    [Fact]
    public void UnreachableServiceGivesNull()
    {
        string url = Service.ServiceUrl;
        // Nothing listens on port 1, so the connection fails with no response. ServiceUrl is
        // static and shared, which is why the finally block restores it.
        Service.ServiceUrl = "http://127.0.0.1:1/";
        try
        {
            Assert.Null(Service.Post_LoginIn("13800000001", "123456", Service.G_Sub_Id));
            Assert.Null(Service.get_ProjectPhone(Service.G_Sub_Id));
        }
        finally { Service.ServiceUrl = url; }
    }
}

public class PasswordIniTests
{
    [Fact]
    public void RememberedPasswordIsReadBackByAccount()
    {
        // A random folder per run keeps separate runs from sharing the file.
        string ini = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "pswd.ini");
        Directory.CreateDirectory(Path.GetDirectoryName(ini));
        ComMethod.IniWriteValue("info", "13800000001", ComMethod.EncryptBase64("密码123"), ini);
        ComMethod.IniWriteValue("info", "13800000002", ComMethod.EncryptBase64("abc"), ini);
        // Writing the first account again exercises the in-place replace path.
        ComMethod.IniWriteValue("info", "13800000001", ComMethod.EncryptBase64("new"), ini);

        Assert.Equal("new", ComMethod.DecryptBase64(ComMethod.IniReadValue("info", "13800000001", ini)));
        Assert.Equal("abc", ComMethod.DecryptBase64(ComMethod.IniReadValue("info", "13800000002", ini)));
        // A key that is a prefix of an existing key must not match.
        Assert.Equal("", ComMethod.IniReadValue("info", "1380000000", ini));
        // Three lines, the header and two keys, show that the second write to the first account
        // replaced its line instead of adding one.
        Assert.Equal(3, File.ReadAllLines(ini).Length);
        // 文件里不可有密码本身或其 base64
        Assert.DoesNotContain("YWJj", File.ReadAllText(ini));
        // 旧版只编码的值解不开, 当作没存
        Assert.Equal("", ComMethod.DecryptBase64("YWJj"));
        Directory.Delete(Path.GetDirectoryName(ini), true);
    }
}
