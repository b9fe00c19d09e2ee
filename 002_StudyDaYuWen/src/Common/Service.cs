/*
 * Calls the login HTTP service and holds the app-wide data after login in static fields. Both
 * public calls go through Request, which does a GET when there is no body and a POST of JSON
 * otherwise. Request folds three outcomes into one baseinfo: null when nothing answered, the
 * service's own error object on an HTTP error status, or Status "1" with the raw reply in Msg for
 * the caller to deserialize.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Common
{
    /// <summary>
    /// 登录服务的调用与登录后的全局数据
    /// </summary>
    public static class Service
    {
        public static string ProjectName = "大语文学习";
        /// <summary>
        /// FrmExit resets this and sets it.
        /// </summary>
        public static bool IsExit = false;
        /// <summary>
        /// 登录服务的地址与本项目的编号,见 App.config
        /// </summary>
        public static string ServiceUrl = ConfigurationManager.AppSettings["ServiceUrl"];
        public static string G_Sub_Id = ConfigurationManager.AppSettings["Sub_Id"];
        public static string G_UserName, G_token, G_QrCodeUrl, G_Oss_Url, G_TabType;
        public static SubInfo G_DataALL;
        public static List<Subject> G_Subjects;

        /// <summary>
        /// 登录
        /// </summary>
        public static baseinfo Post_LoginIn(string phone, string psw, string sub_id)
        {
            // The anonymous object serializes to {"Phone":...,"Psw":...,"Sub_Id":...}.
            return Request("login", new JavaScriptSerializer().Serialize(new { Phone = phone, Psw = psw, Sub_Id = sub_id }));
        }

        /// <summary>
        /// 取项目的客服电话
        /// </summary>
        public static baseinfo get_ProjectPhone(string sub_id)
        {
            // Escaping keeps characters such as '&' or spaces in the id from changing the query.
            return Request("phone?sub_id=" + Uri.EscapeDataString(sub_id), null);
        }

        /// <summary>
        /// 请求服务: 连不上为 null; 服务拒绝时 Status 为 "0", 带 Msg 与 Error_Code; 否则 Status 为 "1", Msg 为应答的 JSON
        /// </summary>
        private static baseinfo Request(string path, string data)
        {
            WebClient client = new WebClient { Encoding = Encoding.UTF8 };
            try
            {
                // ServiceUrl is joined to path directly, so it has to end with "/". UploadString
                // sends a POST.
                string reply = data == null ? client.DownloadString(ServiceUrl + path) : client.UploadString(ServiceUrl + path, data);
                // "1" only means the HTTP call succeeded. The reply's own Status can still be "0",
                // as for a wrong password in the tests.
                return new baseinfo { Status = "1", Msg = reply };
            }
            catch (WebException ex)
            {
                // No response means no server answered, for example when the connection was
                // refused.
                if (ex.Response == null)
                    return null;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                    return new JavaScriptSerializer().Deserialize<baseinfo>(reader.ReadToEnd());
            }
        }
    }
}
