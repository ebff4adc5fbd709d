/*
 * Encrypts and decrypts text with RC2, using one static key and IV for every call. Text becomes
 * UTF-16 bytes and passes through a CryptoStream over a MemoryStream. The result comes back as
 * ciphertext bytes, or as those bytes read as a UTF-16 string. Decoding runs the same steps in
 * reverse.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace BelmeTra.Common
{
	public class ClassCrypt
	{
		/// <summary>
		/// Sixteen bytes make a 128-bit RC2 key, and the eight-byte IV below matches RC2's 64-bit
		/// block size.
		/// </summary>
		protected static byte[] RC2Key = {0x00,0x00,0x00,0x00,
			                                0x00,0x00,0x00,0x00,
			                                0x00,0x00,0x00,0x00,
			                                0x00,0x00,0x00,0x00}; // placeholder key
		protected static byte[] RC2IV = {0x00,0x00,0x00,0x00,
			                               0x00,0x00,0x00,0x00}; // placeholder IV
		
		private ClassCrypt()
		{
			
		}
		
		/// <summary>
		/// DecodeString(string) turns such a string back into bytes with the same encoding before
		/// it decrypts them.
		/// </summary>
		public static string EncodeStringReturnString(string original) {
			byte[] B_rst=EncodeString(original);
			UnicodeEncoding Lunicode=new UnicodeEncoding();
			string result=Lunicode.GetString(B_rst);
			return result;
		}
		public static byte[] EncodeString(string original) {
			RC2 RC2c=new RC2CryptoServiceProvider();
			UnicodeEncoding encoding=new UnicodeEncoding();

			ICryptoTransform encryptor=RC2c.CreateEncryptor(RC2Key,RC2IV);
			MemoryStream MStr=new MemoryStream();
			CryptoStream cryptStrEn=new CryptoStream(MStr,encryptor,CryptoStreamMode.Write);

			byte[] bytes=encoding.GetBytes(original);

			cryptStrEn.Write(bytes,0,bytes.Length);
			// This writes the padded last block; without it, ToArray would miss the final block of
			// up to eight bytes.
			cryptStrEn.FlushFinalBlock();

			return MStr.ToArray();
		}

		public static string DecodeString(string encryptedstr) {
			UnicodeEncoding Lunicode=new UnicodeEncoding();
			byte[] B_data=Lunicode.GetBytes(encryptedstr);
			return DecodeString(B_data);
		}
		public static string DecodeString(byte[] encrypted) {
			RC2 RC2c=new RC2CryptoServiceProvider();
			UnicodeEncoding encoding=new UnicodeEncoding();

			ICryptoTransform decryptor=RC2c.CreateDecryptor(RC2Key,RC2IV);
			MemoryStream MStr=new MemoryStream(encrypted);
			CryptoStream cryptStrDe=new CryptoStream(MStr,decryptor,CryptoStreamMode.Read);

			// The ciphertext is never shorter than the plaintext, so this buffer is large enough
			// for the result.
			byte[] original=new byte[encrypted.Length];
			cryptStrDe.Read(original,0,original.Length);

			return encoding.GetString(original);
		}
	}
}
