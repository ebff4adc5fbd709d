/*
 * Gives one access point, shared across the process, to the per-table BaseTableInfo objects held
 * by Entity. Each property passes a fixed table name to Entity's indexer, and TableEntity passes
 * any name. All callers therefore share the same instance for a given table, along with its
 * FieldValues. Entity lowercases the lookup key, so name casing does not matter. A name Entity was
 * not set up with throws KeyNotFoundException.
 */
namespace BraroVan.Common
{
    public class BusinessClass
    {
        /// <summary>
        /// This field is set when _instance is constructed, so the first use of BusinessClass also
        /// builds Entity and runs its per-table schema queries.
        /// </summary>
        private Entity entity = Entity.Instance;
        public static BusinessClass Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Created by the type initializer; the private constructor keeps it the only instance.
        /// </summary>
        private static readonly BusinessClass _instance = new BusinessClass();
        private BusinessClass()
        {
        }

        public BaseTableInfo TableSpace
        {
            get
            {
 
                return entity["T_Space"];
            }
        }
        /// <summary>
        /// Accepts any table name registered in Entity. Any other name throws KeyNotFoundException
        /// from the dictionary lookup.
        /// </summary>
        public BaseTableInfo TableEntity(string m_name)
        {

            return entity[m_name];
        }
        public BaseTableInfo TableMessage
        {
            get
            {
 
                return entity["T_Message"];
            }
        }
        public BaseTableInfo TableSpaceMsg
        {
            get
            {
 
                return entity["T_SpaceMsg"];
            }
        }
        public BaseTableInfo TableCandidate
        {
            get
            {
 
                return entity["T_Candidate"];
            }
        }
        public BaseTableInfo TableEcosway
        {
            get
            {
 
                return entity["T_Ecosway"];
            }
        }
        public BaseTableInfo TableFollowUp
        {
            get
            {
 
                return entity["T_FollowUp"];
            }
        }
        public BaseTableInfo TableMember
        {
            get
            {
 
                return entity["T_Member"];
            }
        }
        public BaseTableInfo TableProject
        {
            get
            {
 
                return entity["T_Project"];
            }
        }
        public BaseTableInfo TableFolder
        {
            get
            {
 
                return entity["T_Folder"];
            }
        }
        public BaseTableInfo TableFile
        {
            get
            {
 
                return entity["T_File"];
            }
        }
        public BaseTableInfo TablePlayer
        {
            get
            {
 
                return entity["T_Player"];
            }
        }
        public BaseTableInfo TableFileContent
        {
            get
            {
 
                return entity["T_FileContent"];
            }
        }
        public BaseTableInfo TableEvent
        {
            get
            {
 
                return entity["T_Event"];
            }
        }
        public BaseTableInfo TableTime
        {
            get
            {
 
                return entity["T_Time"];
            }
        }
        public BaseTableInfo TableWebTag
        {
            get
            {
 
                return entity["T_WebTag"];
            }
        }
        public BaseTableInfo TableWebPage
        {
            get
            {
 
                return entity["T_WebPage"];
            }
        }
        public BaseTableInfo TablePageTag
        {
            get
            {
 
                return entity["T_PageTag"];
            }
        }
    }
}
