/*
 * Builds, once per process, one BaseTableInfo for each table listed in Init, pairing each table
 * name with its key column name. The objects are stored under lowercased table names and returned
 * by the indexer, which also lowercases its argument. Each BaseTableInfo constructor queries its
 * table's schema, so creating the singleton runs one such query per listed table.
 */
using System.Collections.Generic;
namespace BraroVan.Common
{
    public class Entity
    {
        /// <summary>
        /// Keys are lowercased table names, so "t_member" and "T_Member" reach the same object.
        /// </summary>
        Dictionary<string, BaseTableInfo> m_entityinfo = new Dictionary<string, BaseTableInfo>();
        public Dictionary<string, string> TableName = new Dictionary<string, string>();
        public static Entity Instance
        {
            get { return m_instance; }
        }
        private static readonly Entity m_instance = new Entity();
        private Entity()
        {
            // constructor
            Init();
        }
        private void Init()
        {
            TableName.Clear();
            TableName.Add("T_Candidate", "CandidateId");
            TableName.Add("T_FollowUp", "FollowupId");
            TableName.Add("T_Member", "MemberId");
            TableName.Add("T_SpaceMsg", "SpaceMsgId");
            TableName.Add("T_Space", "SpaceId");
            TableName.Add("T_Message", "MessageId");
            TableName.Add("T_Project", "ProjectId");
            TableName.Add("T_Folder", "FolderId");
            TableName.Add("T_File", "FileId");
            TableName.Add("T_Player", "PlayerId");
            TableName.Add("T_FileContent", "ConteentId");
            TableName.Add("T_Event", "EventId");
            TableName.Add("T_Time", "TimeId");
            TableName.Add("T_WebTag", "TagId");
            TableName.Add("T_WebPage", "PageId");
            TableName.Add("T_PageTag", "PageTagId");

            // create class
            foreach (KeyValuePair<string, string> pair in TableName)
            {
                BaseTableInfo m_class = new BaseTableInfo(pair.Key);
                m_class.KeyName = pair.Value;
                // The ToLower here and the one in the indexer must stay paired. A name that isn't
                // registered throws KeyNotFoundException, and a null one throws
                // NullReferenceException.
                m_entityinfo.Add(pair.Key.ToLower(),m_class);
            }


        }
        public BaseTableInfo this[string m_tablename]
        {
            get { return m_entityinfo[m_tablename.ToLower()]; }
        }



    }
}
