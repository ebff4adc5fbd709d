/*
 * Wraps one database table for reading and writing a row at a time. The constructor loads the
 * table's column list with a query that returns no rows. The string indexer then maps column
 * names, ignoring case, onto DataColumn keys in FieldValues. The Select methods copy the fetched
 * row into FieldValues. Insert, Update and SelectById clear FieldValues first and pass it, with
 * TableName and KeyName, to the Db helper. FieldValues is instance state that each call reads or
 * rewrites, so a call that doesn't clear it works on whatever earlier calls left there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using BraroVan.Common.AdoNet;

namespace BraroVan.Common
{
    public class BaseTableInfo
    {
        public string TableName = null;

        /// <summary>
        /// Holds the schema columns loaded by the constructor. When the schema query failed this is
        /// empty, and every indexer set then creates its own column.
        /// </summary>
        private DataColumnCollection m_columns = null;
        private string m_keyname = null;
        /// <summary>
        /// Keys are DataColumn objects, not names, so two distinct columns with the same name would
        /// be separate entries. The indexer setter avoids that by reusing any existing key that has
        /// the same name.
        /// </summary>
        public Dictionary<DataColumn, object> FieldValues = new Dictionary<DataColumn, object>();
        public BaseTableInfo(string m_name)
        {
            TableName = m_name;
            DataTable m_table = null;
            try
            {
                // The where 1=0 clause returns no rows but still yields the full column list. Any
                // exception here is swallowed and replaced by an empty table below, so a missing
                // table or an unreachable database only shows up later as columns created on the
                // fly.
                m_table = Db.GetDataTable("select * from " + m_name + " where 1=0");
            }
            catch
            {
            }
            if (m_table == null)
            {
                m_table = new DataTable(m_name);
            }
            m_columns = m_table.Columns;

        }
        private DataColumn GetColumn(string m_name)
        {
            // Does a linear scan that ignores case and returns null when the schema has no such
            // column.
            foreach (DataColumn m_col in m_columns)
            {
                if (string.Compare(m_col.ColumnName, m_name, true) == 0)
                {
                    return m_col;
                }
            }
            return null;
        }
        public void ClearParameters()
        {
            FieldValues.Clear();
        }
        public object this[string m_name]
        {
            get
            {
                DataColumn m_col = GetColumn(m_name);
                // A schema column is tried first. The scan below covers columns the setter created
                // outside the schema. Null comes back both for an absent name and for a stored
                // null.
                if (m_col != null && FieldValues.ContainsKey(m_col))
                {
                    return FieldValues[m_col];
                }

                // 如果直接 Key 沒命中，走 O(n) 的大小寫不敏感搜尋。
                foreach (KeyValuePair<DataColumn, object> m_var in FieldValues)
                {
                    if (string.Equals(m_var.Key.ColumnName, m_name, StringComparison.OrdinalIgnoreCase))
                    {
                        return m_var.Value;
                    }
                }

                return null;
            }
            set
            {
                DataColumn m_col = GetColumn(m_name);
                // With no schema column, an existing key of the same name is reused. For example,
                // setting "Foo" and then "foo" replaces one entry instead of adding two.
                if (m_col == null)
                {
                    foreach (DataColumn existingCol in FieldValues.Keys)
                    {
                        if (string.Equals(existingCol.ColumnName, m_name, StringComparison.OrdinalIgnoreCase))
                        {
                            m_col = existingCol;
                            break;
                        }
                    }

                    if (m_col == null)
                    {
                        // A new column takes the runtime type of its first value, or string for
                        // null. For example, this["Count"] = 5 makes an Int32 column, and a later
                        // string value is still stored unconverted because FieldValues holds
                        // object.
                        Type m_type = value == null ? typeof(string) : value.GetType();
                        m_col = new DataColumn(m_name, m_type);
                    }
                }

                FieldValues[m_col] = value;

            }
        }
        public System.Data.Common.DbDataAdapter GetDataSetUsingAdapterBySql(string m_sql, DataSet m_set)
        {
            return Db.GetDataSetUsingAdapterBySql(m_sql, m_set);
        }

        #region 欄位屬性

        #region KeyName
        public string KeyName
        {
            get
            {
                return m_keyname;
            }
            set
            {
                m_keyname = value;
            }
        }
        #endregion

        #endregion

        #region 公用方法
        /// <summary>
        /// 依據資料的key來得到單一筆資料
        /// </summary>
        /// <param name="m_filter">The filter.</param>
        /// <returns></returns>
        public DataRow SelectByFilter(string m_filter)
        {
            // FieldValues is not cleared here. Entries from earlier calls stay for any column this
            // row lacks, and only the names present in the row are overwritten.
            DataRow m_row = Db.GetDataRow("select * from " + TableName + " where "+ m_filter);
            if (m_row == null)
            {
                return null;
            }
            foreach (DataColumn m_col in m_row.Table.Columns)
            {
                this[m_col.ColumnName] = m_row[m_col.ColumnName];
            }

            return m_row;
        }
        /// <summary>
        /// 依據資料的key來得到單一筆資料
        /// </summary>
        /// <param name="m_id">The id.</param>
        /// <returns></returns>
        public DataRow SelectById(string m_id)
        {
            // Clearing first means the dictionary handed to Db.SelectById holds only the key
            // entry.
            ClearParameters();
            this[KeyName] = m_id;
            DataRow m_row = Db.SelectById(TableName, FieldValues, KeyName);
            if (m_row == null)
            {
                return null;
            }

            // The fetched row then overwrites FieldValues column by column, including the key
            // entry.
            foreach (DataColumn m_col in m_row.Table.Columns)
            {
                this[m_col.ColumnName] = m_row[m_col.ColumnName];
            }

            return m_row;
        }
        /// <summary>
        /// 用SQL語法 得到 dataset
        /// </summary>
        /// <param name="m_sql"></param>
        /// <returns></returns>
        public System.Data.DataSet GetDataSet(string m_sql)
        {
            return Db.GetDataSet(m_sql);
        }
        public System.Data.DataTable GetDataTable(string m_sql)
        {
            return Db.GetDataTable(m_sql);
        }
        public DataRow SelectBySql(string m_sql)
        {
            // Like SelectByFilter, this keeps earlier FieldValues entries and overwrites only the
            // names present in the returned row.
            DataRow m_row = Db.GetDataRow(m_sql);
            if (m_row == null)
            {
                return null;
            }

            foreach (DataColumn m_col in m_row.Table.Columns)
            {
                this[m_col.ColumnName] = m_row[m_col.ColumnName];
            }
            return m_row;
        }
        public object GetScalar(string m_sql)
        {
            return Db.GetScalar(m_sql);
        }
        #endregion

        /// <summary>
        /// Returns the single shared MessageInfo, the same object for every table instance.
        /// </summary>
        public MessageInfo MessageRowInfo
        {
            get { return MessageInfo.Instance; }
        }



        public int Insert(Dictionary<string, object> m_fieldvalues, bool m_getid)
        {
            // 將目前fields 清除
            ClearParameters();
            // Each name goes through the indexer. Names that match a schema column ignoring case
            // use that column, and unknown names get columns typed from their values.
            foreach (KeyValuePair<string, object> pair in m_fieldvalues)
            {
                this[pair.Key] = pair.Value;
            }
            return Db.Insert(TableName, FieldValues, m_getid);
        }
        public int Update(string m_sql)
        {
            return Db.Update(m_sql);
        }
        public int Update(Dictionary<string, object> m_fieldvalues)
        {
            // 將目前fields 清除
            ClearParameters();
            foreach (KeyValuePair<string, object> pair in m_fieldvalues)
            {
                this[pair.Key] = pair.Value;
            }
            // FieldValues now holds only the caller's entries, and KeyName is passed separately.
            return Db.Update(TableName, FieldValues, KeyName);
        }

        public System.Data.DataTable GetDataTable(string m_sql, Dictionary<DataColumn, object> m_fieldvalues)
        {
            return Db.GetDataTable(m_sql, m_fieldvalues);
        }
        public int Delete(string m_filter)
        {
            // Runs the DELETE through Db.Update and returns its result.
            return Db.Update("DELETE FROM " + TableName + " WHERE "+ m_filter);
        }
        public int CopyDataRow(int m_id)
        {
            //取得該筆資料
            DataTable m_table = Db.GetDataTable("select * from " + TableName + " where " + KeyName + "=" + m_id.ToString());
            // Returns 0 when the query yields no table or no rows; otherwise only the first row is
            // copied.
            if (m_table == null || m_table.Rows.Count < 1)
            {
                return 0;
            }
            ClearParameters();
            foreach (DataColumn m_col in m_table.Columns)
            {
                // The key column is skipped, so every other column is copied. This comparison is
                // case-sensitive, so KeyName must match the schema's casing for the key to be left
                // out.
                if (m_col.ColumnName != KeyName)
                {
                    this[m_col.ColumnName] = m_table.Rows[0][m_col];
                }
            }
            // Returns whatever Db.Insert gives back with its id flag set to true.
            return Db.Insert(TableName, FieldValues, true);
        }
    }
}
