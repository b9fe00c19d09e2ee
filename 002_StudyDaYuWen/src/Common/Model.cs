/*
 * Field-only classes that JavaScriptSerializer fills from the login service's JSON, with fields
 * named as in the JSON. A login reply nests LoginInfo, LoginData, SubInfo, Subject and LibInfo.
 * The last holds image paths that ComMethod.saveImgToLocal downloads from Oss_Url.
 */
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 服务应答
    /// </summary>
    public class baseinfo
    {
        /// <summary>
        /// Service.Request sets Status to "1" and puts the raw reply JSON in Msg on HTTP success.
        /// On an HTTP error it holds the service's own refusal instead.
        /// </summary>
        public string Status, Msg, Error_Code;
    }

    public class projectPhone
    {
        public PhoneInfo Data;
    }

    public class PhoneInfo
    {
        public string Sub_Tel;
    }

    public class LoginInfo
    {
        public string Status, Msg;
        public LoginData Data;
    }

    public class LoginData
    {
        public string Token, QrCodeUrl;
        public SubInfo SubInfo;
    }

    /// <summary>
    /// 图片服务地址与科目
    /// </summary>
    public class SubInfo
    {
        public string Oss_Url;
        public List<Subject> Sub_Info;
    }

    /// <summary>
    /// 科目与其课程库
    /// </summary>
    public class Subject
    {
        public string ID;
        public List<LibInfo> Lib_Arr;
    }

    /// <summary>
    /// 课程库的图片,相对 Oss_Url 的路径
    /// </summary>
    public class LibInfo
    {
        public List<string> Img_Arr;
    }
}
