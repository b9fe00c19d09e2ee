/*
 * Static helpers that build WPF images from paths under the program directory, read and write
 * key=value lines inside [section] blocks of an ini-style text file, protect strings with the
 * current user's DPAPI key as base64, and download a course library's images. IniReadValue and
 * IniWriteValue both load the whole file through ReadLines and locate the key through FindKey. A
 * write therefore rewrites the entire file, and the section end reported by FindKey is where a new
 * key goes. DecryptBase64 can only open values that EncryptBase64 wrote for the same Windows user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common
{
    /// <summary>
    /// 公用方法
    /// </summary>
    public static class ComMethod
    {
        /// <summary>
        /// 程序所在目录,以分隔符结尾
        /// </summary>
        public static string basePath = AppDomain.CurrentDomain.BaseDirectory;

        public static ImageSource getImageSourceByString(string pathName)
        {
            // Because basePath is absolute, the concatenated string resolves to an absolute file
            // URI even though a relative one is allowed.
            return new BitmapImage(new Uri(basePath + pathName, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// 读 ini 文件某节下某键的值,没有时为空串
        /// </summary>
        public static string IniReadValue(string section, string key, string path)
        {
            List<string> lines = ReadLines(path);
            int end;
            int i = FindKey(lines, section, key, out end);
            // The value is everything after "key=". For the line "13800000001=abc" and key
            // "13800000001", Substring(12) gives "abc". Any further '=' stays in the value.
            return i < 0 ? string.Empty : lines[i].Substring(key.Length + 1);
        }

        /// <summary>
        /// 写 ini 文件某节下某键的值,节或键没有时添上
        /// </summary>
        public static void IniWriteValue(string section, string key, string value, string path)
        {
            List<string> lines = ReadLines(path);
            int end;
            int i = FindKey(lines, section, key, out end);
            // There are three cases. An existing line is replaced in place. If the section exists,
            // the key is inserted at its end, which is before the next header or at the end of the
            // file. Otherwise a new header and key are appended to the file.
            if (i >= 0)
                lines[i] = key + "=" + value;
            else if (end >= 0)
                lines.Insert(end, key + "=" + value);
            else
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            // Every other line is written back unchanged and in the order it was read.
            File.WriteAllLines(path, lines);
        }

        private static List<string> ReadLines(string path)
        {
            // A missing file reads as empty, so a read returns an empty string and the first write
            // creates the file with a new section.
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        /// <summary>
        /// 键所在的行,没有时为 -1; end 为该节末尾的下一行,没有该节时为 -1
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int end)
        {
            // The header must equal a whole line exactly, spaces included, and only the first such
            // header is searched.
            end = lines.IndexOf("[" + section + "]");
            if (end < 0)
                return -1;
            // The scan stops at the next line starting with '['. When no key matches, end is that
            // header's index or lines.Count, which is the insertion point. Matching on key plus
            // "=" keeps key "1380000000" from matching "13800000001=...", because its 11th
            // character is '1', not '='.
            for (end++; end < lines.Count && !lines[end].StartsWith("["); end++)
                if (lines[end].StartsWith(key + "="))
                    return end;
            return -1;
        }

        /// <summary>
        /// 用当前 Windows 用户的密钥 (DPAPI) 加密, 存为 base64: 别的用户读了文件也解不开
        /// </summary>
        public static string EncryptBase64(string text)
        {
            // The text is converted to UTF-8 and protected with no extra entropy. The caller
            // stores the base64 form.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// 解开 EncryptBase64 的值; 解不开 (如旧版只编码不加密的值) 时为空串
        /// </summary>
        public static string DecryptBase64(string text)
        {
            try
            {
                // A value that is valid base64 but was never protected, such as "YWJj" in the
                // tests, is rejected by Unprotect and reaches the catch below.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 把课程库的图片从图片服务存到程序目录下的同名路径
        /// </summary>
        public static void saveImgToLocal(string ossUrl, LibInfo lib)
        {
            WebClient client = new WebClient();
            // Each image path is relative to both ossUrl and basePath, so the local copy mirrors
            // the server layout. CreateDirectory makes any missing subfolders and does nothing
            // when they exist. DownloadFile overwrites an existing file.
            foreach (string img in lib.Img_Arr)
            {
                string file = Path.Combine(basePath, img);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                client.DownloadFile(ossUrl + img, file);
            }
        }
    }
}
