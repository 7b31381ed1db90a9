/*
 * Builds a login token by joining the current time, truncated to the minute, with the user id and
 * private password. The string is hashed with MD5 and returned as 32 lowercase hex characters.
 */
using OkuLink.Dto;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace OkuLink.Utility
{
    internal class SecurityLogic
    {
        /*
         * Okulink接続用トークンを発行
         */
        public static string CreateOkuLinkToken(LoginDto loginDto )
        {
            long unixTime = UnixTime.Now() * 1000;
            // 1分単位で濁す
            unixTime = unixTime - unixTime % (60 * 1000);

            // Now() is in seconds, so 125 s becomes 125000 ms and loses 125000 % 60000 = 5000 to
            // give 120000; every call within one UTC minute builds the same string.
            string work = unixTime + "/" + loginDto.loginUserId + "/" + loginDto.privatePassword;

            byte[] workBytes = System.Text.Encoding.UTF8.GetBytes(work);
            MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
            byte[] hash = md.ComputeHash(workBytes);
            md.Clear();

            StringBuilder result = new StringBuilder();
            foreach (byte b in hash)
            {
                result.Append(b.ToString("x2"));
            }

            return result.ToString();
        }
    }
}
