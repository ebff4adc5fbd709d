/*
 * Static helpers for one SQL Server database named in the config file, plus file, directory and
 * thumbnail helpers. Every database helper opens its own connection through OpenConnection and,
 * except GetOrSaveLoginInfo, closes it before returning, so calls share no connection state. The
 * directory and delete helpers turn failures into return codes. Database errors propagate, except
 * in GetOrSaveLoginInfo, which returns null.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Data;
using System.Data.SqlClient;

namespace BelmeTra.Common
{
	public static class CommonUtility
	{
		/// <summary>The legacy BelmeTra SQL Server, from App.config connectionStrings "BelmeTra".</summary>
		private static SqlConnection OpenConnection()
		{
			var conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["BelmeTra"]?.ConnectionString);
			conn.Open();
			return conn;
		}

		public static string GetValueFromConfig(string key)
		{
			// A missing key yields the empty string, so callers cannot tell it from a key set to
			// empty.
			return System.Configuration.ConfigurationManager.AppSettings[key] ?? string.Empty;
		}

		public static string GetSingleDataByAdapter(string sql)
		{
			using (SqlConnection conn = OpenConnection())
			using (var cmd = new SqlCommand(sql, conn))
			{
				object o = cmd.ExecuteScalar();
				// Both no row (null) and a database NULL become "0"; for example, SELECT MAX(x)
				// over an empty table returns DBNull and so gives "0".
				return o == null || o is DBNull ? "0" : o.ToString();
			}
		}

		public static DataTable GetDataTableByAdapter(string sql)
		{
			using (SqlConnection conn = OpenConnection())
			using (var adapter = new SqlDataAdapter(sql, conn))
			{
				var table = new DataTable();
				adapter.Fill(table);
				return table;
			}
		}

		public static int CreateNewDirectory(string path) {
			try {
				Directory.CreateDirectory(path);
				// CreateDirectory also succeeds when the directory already exists, so 1 does not
				// prove a new one was made; any exception gives -1.
				return 1;
			} catch (Exception ex) {
				return -1;
			}
		}

		/// <summary>
		/// Runs the GetOrSaveLoginInfo procedure ("check" reads, other actions save) and returns
		/// its reader on the first row; the connection closes with the reader. Null when the server
		/// can't be reached.
		/// </summary>
		public static SqlDataReader GetOrSaveLoginInfo(string domain, string user, string machine, string address, string userInfoIp, string olAlias, string olId, string email, string action, object timestamp) {
			// Declared outside the try so the catch can close a connection that opened before the
			// command failed. On success the caller owns the reader, and closing the reader closes
			// the connection.
			SqlConnection conn = null;
			try {
				conn = OpenConnection();
				var cmd = new SqlCommand("GetOrSaveLoginInfo", conn) { CommandType = CommandType.StoredProcedure };
				cmd.Parameters.AddWithValue("@domain", domain ?? "");
				cmd.Parameters.AddWithValue("@user", user ?? "");
				cmd.Parameters.AddWithValue("@machine", machine ?? "");
				cmd.Parameters.AddWithValue("@address", address ?? "");
				cmd.Parameters.AddWithValue("@userinfoip", userInfoIp ?? "");
				cmd.Parameters.AddWithValue("@alias", olAlias ?? "");
				cmd.Parameters.AddWithValue("@olid", olId ?? "");
				cmd.Parameters.AddWithValue("@email", email ?? "");
				cmd.Parameters.AddWithValue("@action", action ?? "");
				cmd.Parameters.AddWithValue("@timestamp", timestamp ?? DBNull.Value);
				SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
				// The result of Read is dropped, so the caller must check HasRows before reading
				// the first row.
				dr.Read();
				return dr;
			} catch {
				conn?.Dispose();
				return null;
			}
		}

		public static bool DeleteFile(string path) {
			try {
				// File.Delete does not throw when the file is absent, so true also covers a file
				// that never existed.
				File.Delete(path);
				return true;
			} catch {
				return false;
			}
		}

		public static int ExecuteQueryBySql(string sql)
		{
			using (SqlConnection conn = OpenConnection())
			using (var cmd = new SqlCommand(sql, conn))
				return cmd.ExecuteNonQuery();
		}

		public static void UpdateDataBaseByParameters(string sql, SqlParameter[] parameters)
		{
			using (var cmd = new SqlCommand())
			{
				if (parameters != null) cmd.Parameters.AddRange(parameters);
				UpdateDataBaseByParameters(sql, cmd);
			}
		}

		public static void UpdateDataBaseByParameters(string sql, SqlCommand cmd)
		{
			using (SqlConnection conn = OpenConnection())
			{
				cmd.Connection = conn;
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}

		public static void UpdateDataBaseByParameters(string sql)
		{
			ExecuteQueryBySql(sql);
		}

		/// <summary>A JPEG of the image scaled to fit width x height, keeping its proportions.</summary>
		public static MemoryStream GenerateThumbNailImage(string fileName, int width, int height) {
			using (var src = System.Drawing.Image.FromFile(fileName))
			{
				// The smaller ratio makes both sides fit: 800x600 into 200x200 gives min(0.25,
				// 0.333) = 0.25 and a 200x150 thumbnail.
				double scale = Math.Min((double)width / src.Width, (double)height / src.Height);
				int w = Math.Max(1, (int)(src.Width * scale)), h = Math.Max(1, (int)(src.Height * scale));
				using (var thumb = new System.Drawing.Bitmap(w, h))
				{
					using (var g = System.Drawing.Graphics.FromImage(thumb))
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						g.DrawImage(src, 0, 0, w, h);
					}
					var ms = new MemoryStream();
					thumb.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
					// Rewound so the caller reads from the start; the caller owns the stream and
					// must dispose it.
					ms.Position = 0;
					return ms;
				}
			}
		}
	}
}
