/*
 * Fixed prompt texts keyed by number: the 1xxx entries ask for missing input, and the 9xxx entries
 * report service or data problems.
 */
namespace Common
{
    /// <summary>
    /// 提示信息
    /// </summary>
    public static class MessageInfo
    {
        public const string msg1001 = "请输入账号";
        public const string msg1002 = "请输入密码";
        /// <summary>
        /// This is meant for when the login service cannot be reached at all.
        /// </summary>
        public const string msg9001 = "连接服务失败,请检查网络后重试";
        public const string msg9003 = "该账号没有可学习的科目";
        public const string msg9004 = "该科目还没有课程库";
    }
}
