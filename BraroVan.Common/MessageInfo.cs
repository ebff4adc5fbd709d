/*
 * Defines plain data holders for messages, space messages and customers. MessageInfo is a single
 * shared instance whose Data setter copies a DataRow's columns into its public fields. Every
 * reader, including BaseTableInfo.MessageRowInfo, therefore sees the last row assigned. The other
 * classes only carry fields or are empty.
 */
using System.Data;

namespace BraroVan.Common
{
    public class MessageInfo
    {
        public int MessageId;
        public string MsgType;
        public string MsgTitle;
        public string MsgBody;
        public string MsgStatus;
        public int MsgOrder;
        public System.DateTime CreateDate;
        private DataRow row;

        public static MessageInfo Instance
        {
            get { return m_message; }
        }
        private static readonly MessageInfo m_message = new MessageInfo();
        private MessageInfo()
        {
        }
        public DataRow Data
        {
            get { return row; }
            set
            {
                row = value;
                // A null row throws here after row has already been stored. DBNull in an int
                // column makes Convert.ToInt32 throw InvalidCastException.
                MessageId = System.Convert.ToInt32(row["MessageId"]);
                MsgType = row["MsgType"].ToString();
                // DataRow name lookup falls back to a match that ignores case, so "Msgtitle" and
                // "Msgbody" reach columns named MsgTitle and MsgBody.
                MsgTitle = row["Msgtitle"].ToString();
                MsgBody = row["Msgbody"].ToString();
                MsgStatus = row["MsgStatus"].ToString();
                MsgOrder = System.Convert.ToInt32(row["MsgOrder"]);
                // The date is turned into a string and parsed back with the current culture.
                CreateDate = System.DateTime.Parse(row["CreateDate"].ToString());

            }
        }
    }
    public class SpaceMsgInfo
    {
        public int SpaceMsgId;
        public string SpaceId;
        public int MessageId;
        public string Description;
        public System.DateTime CreateDate;
    }
    public class CustomerInfo
    {

        public int CustomerId;
        public string SpaceId;
        public string CustomerName;
        public string QQ;
        public string Email;
        public string SpaceUrl;
        public System.DateTime AccessDate;
        /// <summary>
        /// 當傳回message id > 0 要觀察是否有已經有通知
        /// </summary>
        public int MessageId;
        // 當 Followup id 大於 0 要觀察是否有相關的followup
        public int FollowupId;
    }
    class CustomerClass
    {
    }
    class FollowupClass
    {

    }
}
