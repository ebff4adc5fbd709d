/*
 * Runs login, logout, password and ad-tracking calls against SQL Server, mostly through stored
 * procedures. DbConnectStringList holds candidate connection strings, and CurrentDbIndex picks the
 * one most methods use. The four-argument VerifyUsername tries the connections in order and sets
 * CurrentDbIndex to the first one that answers, so calling it first points the other methods at
 * that database. Each method builds a fresh SqlConnection through GetAdapter, then opens it,
 * executes and closes it. Failures are caught, usually recorded in m_error for GetlastErrorInfo,
 * and returned as false, 0, "" or a partial result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using BraroVan.Common.AdoNet;


namespace BraroVan.Common
{
    public class GoWebDbAccessClass
    {
        /// <summary>
        /// Index into m_connectList used by every method except the VerifyUsername overloads, which
        /// take or probe an index themselves.
        /// </summary>
        public int CurrentDbIndex { get; set; }
        List<string> m_connectList = new List<string>();
        /// <summary>
        /// Only AddSpaceInfo, UpdateSpaceInfo, ClickSponsorLinkInfo, AdRunInfo, AddLinkInfo and
        /// UpdateUserPassword reset this to "" on success. After the other calls it may still hold
        /// an earlier failure, and the verify methods never set it on a SqlException.
        /// </summary>
        string m_error = "";

        public string GetlastErrorInfo()
        {
            return m_error;
        }
        public List<string> DbConnectStringList
        {
            get { return m_connectList; }
            // Replacing the list leaves CurrentDbIndex as it was, so the index must still be valid
            // for the new list.
            set { m_connectList = value; }
        }
        private SqlConnection GetConnection()
        {
            return this.GetConnection(0);
        }
        private SqlConnection GetConnection(int d)
        {
            // An index outside m_connectList throws ArgumentOutOfRangeException, which the public
            // methods catch along with their other errors.
            return new SqlConnection() { ConnectionString = m_connectList[d] };
        }
        private SqlDataAdapter GetAdapter()
        {
            return this.GetAdapter(0);
        }
        private SqlDataAdapter GetAdapter(int d)
        {
            // The adapter never fills a DataSet. It only carries a SelectCommand bound to a new,
            // closed connection, which each caller opens and closes.
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = new SqlCommand();
            adapter.SelectCommand.Connection = this.GetConnection(d);

            return adapter;
        }
        #region  space 相關
        /// <summary>
        /// 加入一筆有關space底下是否有提供相關的ad
        /// </summary>
        /// <param name="m_userid">使用者帳號</param>
        /// <param name="m_spaceid">空間的id</param>
        /// <param name="m_spaceurl">空間的funldir url</param>
        /// <param name="m_spacename">funldir中的folder 名稱</param>
        /// <returns></returns>
        public bool AddSpaceInfo(int m_userid, string m_spaceid, string m_spaceurl, string m_spacename)
        {
            // Returns true once sp_AdSpaceInfo runs without an exception. Neither a row count nor
            // a result from the procedure is checked.
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_AdSpaceInfo";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.Add("@Userid", SqlDbType.Int).Value = m_userid;
                adapter.SelectCommand.Parameters.Add("@spaceid", SqlDbType.NVarChar, 20).Value = m_spaceid;
                adapter.SelectCommand.Parameters.Add("@spaceurl", SqlDbType.NVarChar, 128).Value = m_spaceurl;
                adapter.SelectCommand.Parameters.Add("@spacename", SqlDbType.NVarChar, 50).Value = m_spacename;
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                adapter.SelectCommand.ExecuteNonQuery();
                m_error = "";
                adapter.SelectCommand.Connection.Close();
                return true;
            }
            catch (Exception ex)
            {
                // ex.ToString() keeps the exception type, message and stack trace for
                // GetlastErrorInfo.
                m_error = ex.ToString();
                return false;
            }
        }
        /// <summary>
        /// 每次有上西空間且accessnum 都會存值, 只有明確有host name者才會存
        /// </summary>
        /// <param name="m_userid"></param>
        /// <param name="m_spaceid"></param>
        /// <param name="m_accessnum"></param>
        /// <returns></returns>
        public bool UpdateSpaceInfo(int m_userid, string m_spaceid, int m_accessnum)
        {
            // Uses the same open, execute, close pattern as AddSpaceInfo; true means only that no
            // exception occurred.
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_UpdateSpaceInfo";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.Add("@Userid", SqlDbType.Int).Value = m_userid;
                adapter.SelectCommand.Parameters.Add("@spaceid", SqlDbType.NVarChar, 20).Value = m_spaceid;
                adapter.SelectCommand.Parameters.Add("@accessnum", SqlDbType.Int).Value = m_accessnum;

                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                adapter.SelectCommand.ExecuteNonQuery();
                m_error = "";
                adapter.SelectCommand.Connection.Close();
                return true;
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return false;
            }
        }


        /// <summary>
        /// Records a sponsor link click through sp_ClickSponsorLinkInfo with the user and link ids;
        /// true again means only that no exception occurred.
        /// </summary>
        public bool ClickSponsorLinkInfo(int m_userid, int m_linkid)
        {
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_ClickSponsorLinkInfo";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.Add("@Userid", SqlDbType.Int).Value = m_userid;
                adapter.SelectCommand.Parameters.Add("@AdsLinkid", SqlDbType.Int).Value = m_linkid;

                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                adapter.SelectCommand.ExecuteNonQuery();
                m_error = "";
                adapter.SelectCommand.Connection.Close();
                return true;
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return false;
            }
        }

        #endregion
        #region ad 相關
        public int AdRunInfo(int m_rid, int m_userid, string m_spaceid)
        {
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_AdRunInfo";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                // A zero or negative m_rid leaves @Rid out, so the procedure falls back on its own
                // default. For example, AdRunInfo(0, 7, "") sends only @Userid.
                if (m_rid > 0)
                {
                    adapter.SelectCommand.Parameters.Add("@Rid", SqlDbType.Int).Value = m_rid;
                }
                adapter.SelectCommand.Parameters.Add("@Userid", SqlDbType.Int).Value = m_userid;
                // Only an exactly empty string leaves @spaceid out; null passes this check and is
                // added as a parameter.
                if (m_spaceid != "")
                {
                    adapter.SelectCommand.Parameters.Add("@spaceid", SqlDbType.NVarChar, 20).Value = m_spaceid;
                }
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                // ExecuteScalar gives the first column of the first row, or null when there are no
                // rows, which becomes 0. A non-null value that is not a boxed int, such as DBNull,
                // fails the cast and is caught, so 0 means either no id or an error.
                object dd = adapter.SelectCommand.ExecuteScalar();
                m_rid = 0;
                if (dd != null)
                {
                    m_rid = (int)dd;
                }

                m_error = "";
                adapter.SelectCommand.Connection.Close();
                return m_rid;
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return 0;
            }
        }
        /// <summary>
        /// Every argument is always sent to sp_AdLinkInfo, unlike AdRunInfo; true means the call
        /// raised no exception.
        /// </summary>
        public bool AddLinkInfo(int m_runid, string m_siteurl, string m_keyword, string m_ads, string m_linkurl)
        {
            try
            {

                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_AdLinkInfo";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.Add("@runid", SqlDbType.Int).Value = m_runid;
                adapter.SelectCommand.Parameters.Add("@siteurl", SqlDbType.NVarChar, 20).Value = m_siteurl;
                adapter.SelectCommand.Parameters.Add("@keyword", SqlDbType.NVarChar, 20).Value = m_keyword;
                adapter.SelectCommand.Parameters.Add("@ads", SqlDbType.NVarChar, 10).Value = m_ads;
                adapter.SelectCommand.Parameters.Add("@linkurl", SqlDbType.NVarChar, 50).Value = m_linkurl;
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                adapter.SelectCommand.ExecuteNonQuery();
                m_error = "";
                adapter.SelectCommand.Connection.Close();
                return true;
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return false;
            }
        }
        #endregion
        public string VerifyUsername(string m_username, string m_email, string m_password, ref string m_role)
        {
            string m_item = "";
            // Probes connections in list order, and the first result other than "X" ends the loop
            // and fixes CurrentDbIndex. Example: with three strings, if index 0 raises a
            // SqlException ("X") and index 1 returns "17", CurrentDbIndex becomes 1 and "17" is
            // returned.
            for (int m_i = 0; m_i < m_connectList.Count; m_i++)
            {
                // Calls the stored-procedure variant, not the overload below. A "" from that
                // variant's general error path also stops the loop at that index.
                m_item = this.VerifyUsername_procedure(m_username, m_email, m_password, ref m_role, m_i);
                if (m_item != "X")
                {
                    this.CurrentDbIndex = m_i;
                    return m_item;
                }
            }
            // Reached when the list is empty or every connection answered "X"; CurrentDbIndex is
            // then left unchanged.
            return "";
        }
        /// <summary>
        /// The hashed password is always required. Username and email add AND clauses only when
        /// non-empty, so with both empty any user with that password matches.
        /// </summary>
        public string VerifyUsername(string m_username, string m_email, string m_password, ref string m_role, int m_connectIndex)
        {
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(m_connectIndex);
                string m_sql = "select * from T_RegisteredUser where [password]=@password";
                if (!string.IsNullOrEmpty(m_username))
                {
                    m_sql += " and username=@username";
                }
                if (!string.IsNullOrEmpty(m_email))
                {
                    m_sql += " and email=@email";
                }
                adapter.SelectCommand.CommandText = m_sql;
                // The stored password is compared against the lowercased Utility.MD5Hash of the
                // plain text, declared as NVarChar(32).
                string m_password2 = Utility.MD5Hash(m_password).ToLower();
                if (!string.IsNullOrEmpty(m_username))
                {
                    adapter.SelectCommand.Parameters.Add("@username", SqlDbType.NVarChar, 20).Value = m_username;
                }
                if (!string.IsNullOrEmpty(m_email))
                {
                    adapter.SelectCommand.Parameters.Add("@email", SqlDbType.NVarChar, 64).Value = m_email;
                }
                adapter.SelectCommand.Parameters.Add("@password", SqlDbType.NVarChar, 32).Value = m_password2;
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                SqlDataReader sdr = adapter.SelectCommand.ExecuteReader();
                // Only the first row is read. Columns 0 and 1 are taken by position as strings, so
                // they depend on T_RegisteredUser's column order and must hold non-null strings,
                // or GetString throws into the general catch.
                sdr.Read();
                // With no matching row the result stays "X", the same value a SqlException gives.
                // m_role is left unchanged, but CurrentDbIndex still moves to this connection.
                string m_id = "X";
                if (sdr.HasRows)
                {
                    m_id = sdr.GetString(0);
                    m_role = sdr.GetString(1);
                }
                adapter.SelectCommand.Connection.Close();
                this.CurrentDbIndex = m_connectIndex;
                return m_id;
            }
            catch (SqlException)
            {
                // A SqlException maps to "X" without recording m_error, so "X" stands for both a
                // failed query and no match.
                return "X";
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                // Other failures return "" with role "S" and record the error.
                m_role = "S";
                return "";
            }
        }
        public string VerifyUsername_procedure(string m_username, string m_email, string m_password, ref string m_role, int m_connectIndex)
        {
            SqlDataAdapter adapter = null;
            try
            {
                adapter = this.GetAdapter(m_connectIndex);
                // Follows the same return contract as the overload above, but sp_VerifyUserLogin
                // does the matching. The password parameter is left out when the plain text is
                // empty.
                adapter.SelectCommand.CommandText = "sp_VerifyUserLogin";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                string m_password2 = Utility.MD5Hash(m_password).ToLower();
                if (!string.IsNullOrEmpty(m_username))
                {
                    adapter.SelectCommand.Parameters.Add("@username", SqlDbType.NVarChar, 20).Value = m_username;
                }
                if (!string.IsNullOrEmpty(m_email))
                {
                    adapter.SelectCommand.Parameters.Add("@email", SqlDbType.NVarChar, 64).Value = m_email;
                }
                if (!string.IsNullOrEmpty(m_password))
                {
                    adapter.SelectCommand.Parameters.Add("@password", SqlDbType.NVarChar, 32).Value = m_password2;
                }
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                SqlDataReader sdr = adapter.SelectCommand.ExecuteReader();
                sdr.Read();
                // The first row's columns 0 and 1 become the id and the role by position.
                string m_id = sdr.GetString(0);
                m_role = sdr.GetString(1);
                adapter.SelectCommand.Connection.Close();
                this.CurrentDbIndex = m_connectIndex;
                return m_id;
            }
            catch (SqlException)
            {
                // Only a SqlException yields "X", the value that makes the four-argument
                // VerifyUsername try the next connection.
                return "X";
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                m_role = "S";
                return "";
            }
            finally
            {
                // The finally block runs on every path. Closing a SqlConnection that is already
                // closed has no effect, so this does not conflict with the earlier Close.
                if (adapter != null)
                {
                    adapter.SelectCommand.Connection.Close();
                }
            }
        }
        public bool UpdateLogout(string m_loginid)
        {
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "UPDATE T_LoginInfo set LogoutDate=getdate() WHERE LoginId=@loginid";
                // m_loginid is a string bound to an Int parameter and is converted when the
                // command runs. A non-numeric value fails there and the method returns false.
                adapter.SelectCommand.Parameters.Add("@loginid", SqlDbType.Int).Value = m_loginid;
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                adapter.SelectCommand.ExecuteNonQuery();
                // The affected row count is ignored, so true comes back even if no T_LoginInfo row
                // matched. m_error is not reset on success.
                adapter.SelectCommand.Connection.Close();
                return true;
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return false;
            }
        }
        /// <summary>
        /// 會將登入時候的訊息全部登錄進去
        /// </summary>
        /// <param name="m_username">使用者的帳號</param>
        /// <param name="m_localIP">使用者的電腦區網 ip</param>
        /// <param name="m_OuterIP">使用者經過 nat後所對應的 ip 位置, 可做為域名解析使用</param>
        /// <returns></returns>
        public Dictionary<string, string> UserLogin(string m_registerid, string m_username, string m_machinename, string m_localIP, string m_OuterIP)
        {
            // Created outside the try so the catch can return whatever was added before the
            // failure.
            Dictionary<string, string> m_dictionary = new Dictionary<string, string>();
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_AdUserLoginEntry";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.Add("@RegisterUserID", SqlDbType.NVarChar, 16).Value = m_registerid;
                adapter.SelectCommand.Parameters.Add("@username", SqlDbType.NVarChar, 20).Value = m_username;
                adapter.SelectCommand.Parameters.Add("@machinename", SqlDbType.NVarChar, 50).Value = m_machinename;
                adapter.SelectCommand.Parameters.Add("@localIP", SqlDbType.NVarChar, 32).Value = m_localIP;
                adapter.SelectCommand.Parameters.Add("@OuterIP", SqlDbType.NVarChar, 32).Value = m_OuterIP;
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                SqlDataReader sdr = adapter.SelectCommand.ExecuteReader();

                sdr.Read();
                // Columns are read by position: 0 is the int user id, 1 the optional role and 2
                // the int login id. With no row the dictionary comes back empty. If reading column
                // 2 fails, it holds "userid" and perhaps "role" but no "loginid", so callers must
                // check keys.
                m_dictionary.Add("userid", sdr.GetInt32(0).ToString());
                if (sdr.GetValue(1) != System.DBNull.Value)
                {
                    // A DBNull role leaves the "role" key out altogether.
                    m_dictionary.Add("role", sdr.GetString(1));
                }
                m_dictionary.Add("loginid", sdr.GetInt32(2).ToString());
                adapter.SelectCommand.Connection.Close();
                return m_dictionary;
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return m_dictionary;
            }
        }
        /// <param name="m_password">name="m_password"要是明碼</param>
        public bool UpdateUserPassword(int m_userid, string m_email, string m_password)
        {
            try
            {
                SqlDataAdapter adapter = this.GetAdapter(CurrentDbIndex);
                adapter.SelectCommand.CommandText = "sp_UpdateUserPassword";
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.Parameters.Add("@userid", SqlDbType.Int).Value = m_userid;
                adapter.SelectCommand.Parameters.Add("@email", SqlDbType.NVarChar, 64).Value = m_email;
                // The password is sent to the procedure as given, unlike the verify methods, which
                // hash it first; NVarChar(20) is its declared length.
                adapter.SelectCommand.Parameters.Add("@password", SqlDbType.NVarChar, 20).Value = m_password;
                if (adapter.SelectCommand.Connection.State != ConnectionState.Open)
                {
                    adapter.SelectCommand.Connection.Open();
                }
                object returncode = adapter.SelectCommand.ExecuteScalar();
                m_error = "";
                adapter.SelectCommand.Connection.Close();
                // True only when the scalar is 1. A null or non-int result fails the cast and is
                // reported as false with m_error set.
                return ((int)returncode == 1);
            }
            catch (Exception ex)
            {
                m_error = ex.ToString();
                return false;
            }
        }

    }
}
