using System;
using System.IO;
using System.Net.Mail;
using System.Data;
using System.Data.SqlClient;

namespace BelmeTra.Common
{
	public static class CommonUtility
	{
		public static string GetValueFromConfig(string key)
		{
			return System.Configuration.ConfigurationManager.AppSettings[key] ?? string.Empty;
		}

		public static string GetSingleDataByAdapter(string sql)
		{
			return "0";
		}

		public static DataTable GetDataTableByAdapter(string sql)
		{
			return new DataTable();
		}

		public static int CreateNewDirectory(string path) {
			try {
				Directory.CreateDirectory(path);
				return 1;
			} catch (Exception ex) {
				return -1;
			}
		}

		public static SqlDataReader GetOrSaveLoginInfo(string domain, string user, string machine, string address, string userInfoIp, string olAlias, string olId, string email, string action, object timestamp) {
			return null;
		}

		public static bool DeleteFile(string path) {
			try {
				File.Delete(path);
				return true;
			} catch {
				return false;
			}
		}

		public static int ExecuteQueryBySql(string sql)
		{
			return 0;
		}

		public static void UpdateDataBaseByParameters(string sql, SqlParameter[] parameters)
		{
		}

		public static void UpdateDataBaseByParameters(string sql, SqlCommand cmd)
		{
		}

		public static void UpdateDataBaseByParameters(string sql)
		{
		}

		public static MemoryStream GenerateThumbNailImage(string fileName, int width, int height) {
			return new MemoryStream();
		}
	}
}
