using System;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace BraroVan.Common
{
    /// <summary>
    /// Shared helpers: opening documents and URLs with the desktop's program, fetching a page,
    /// reversible encryption of stored credentials and MD5 hashes for legacy passwords.
    /// </summary>
    public class Utility
    {
        public static readonly Utility Instance = new Utility();

        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static readonly byte[] _key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("BraroVan.Common.Utility"));

        /// <summary>Opens a document, folder or URL with the program the desktop associates with it.</summary>
        public void ExecuteOrOpenDocument(string path, bool showError = true)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                if (showError) MessageBox.Show(ex.Message);
            }
        }

        /// <summary>The body of an HTTP GET, or "" when the request fails.</summary>
        public string GetInfoFromWeb(string url)
        {
            try
            {
                return _http.GetStringAsync(url).GetAwaiter().GetResult() ?? "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>Encrypts <paramref name="text"/> in place (AES, Base64) and returns it.</summary>
        public static string Encrypt(ref string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
                text = Convert.ToBase64String(all);
            }
            return text;
        }

        /// <summary>
        /// Decrypts text made by <see cref="Encrypt"/> in place. Text that is not encrypted throws,
        /// or stays as it is when <paramref name="throwOnError"/> is false.
        /// </summary>
        public static string Decrypt(ref string text, bool throwOnError = true)
        {
            try
            {
                byte[] all = Convert.FromBase64String(text ?? "");
                using (var aes = Aes.Create())
                {
                    aes.Key = _key;
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(all, 0, iv, 0, 16);
                    aes.IV = iv;
                    byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16);
                    text = Encoding.UTF8.GetString(plain);
                }
            }
            catch when (!throwOnError)
            {
            }
            return text;
        }

        public static string MD5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
