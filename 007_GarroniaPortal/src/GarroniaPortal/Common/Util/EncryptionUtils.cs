using System.Security.Cryptography;
using System.Text;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// 暗号化ユーティリティ
    /// </summary>
    public class EncryptionUtils
    {
        /// <summary>
        /// MD5ハッシュ値（16進小文字）を返す
        /// </summary>
        public static string getMd5Hash(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(value)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
