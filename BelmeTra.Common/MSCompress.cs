/*
 * GZip-compresses a byte array, a file, or several files joined end to end, and decompresses GZip
 * data back to bytes. The multi-file form reports each file's end offset in the joined data, so
 * the decompressed bytes can be split apart again.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace BelmeTra.Common
{
	public class MSCompress
	{

		public static byte[] Compress(byte[] Byts)
		{
			using (var Mstr = new MemoryStream(Byts))
			{
				using (var Mstr2 = new MemoryStream())
				{
					using (var Defla = new GZipStream(Mstr2, CompressionMode.Compress))
					{
						Mstr.CopyTo(Defla);
						Defla.Flush();
					}
					// ToArray runs after the GZipStream is disposed, which writes the GZip
					// trailer; MemoryStream.ToArray still works once the stream is closed.
					return Mstr2.ToArray();
				}
			}
		}

		public static byte[] Compress(string FileName)
		{
			return Compress(File.ReadAllBytes(FileName));
		}
		public static byte[] Compress(string[] _files, ref string _pos)
		{
			MemoryStream lm_rtn = new MemoryStream();
			// Any value passed in through _pos is discarded.
			_pos = "";
			//讀取全部檔案的二位陣列
			foreach (string _fn in _files)
			{
				//讀檔的 二進位縮暫存
				var Byts = File.ReadAllBytes(_fn);
				//加到 記憶體 陣列流
				lm_rtn.Write(Byts, 0, Byts.Length);
				//紀錄 檔案索引位置
				if (_pos != "") { _pos += ","; }
				// Offsets are cumulative: files of 10 and 25 bytes give "10,35".
				_pos += lm_rtn.Length;

			}

			byte[] ret_data;
			//文件以 GZip 壓縮
			using (var Stream2 = new MemoryStream())
			{
				using (var Gzip = new GZipStream(Stream2, CompressionMode.Compress))
				{
					//多資料串連起來 壓縮
					lm_rtn.Position = 0;
					lm_rtn.CopyTo(Gzip);
					Gzip.Flush();
				}
				ret_data = Stream2.ToArray();	//轉位元陣列
			}
			return ret_data;
		}

		public static byte[] UnCompress(byte[] Byts)
		{
			using (var msCmpr = new MemoryStream(Byts))
			{
				using (var msOrgn = new MemoryStream())
				{
					using (var UnGzip = new GZipStream(msCmpr, CompressionMode.Decompress))
					{
						UnGzip.CopyTo(msOrgn);
						msOrgn.Flush();
						msOrgn.Position = 0;
					}
					return msOrgn.ToArray();
				}
			}
		}

		public static byte[] UnCompress(string FileName)
		{
			return UnCompress(File.ReadAllBytes(FileName));
		}

	}
}
