/*
 * Describes one collection read call. The class attribute names the routine, and each public
 * property maps through its RServiceProperty attribute to one input parameter: the three numbers
 * go as Number and the two strings as NVarchar. The constructor fills every parameter, so a caller
 * supplies only the owner id, the flag and the two rights strings. Each setter can still change a
 * value before the call runs.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("REGSUBJ.GetAccessRightsForSave", AutoAddErrorParam = false)]
    public class RGetAccessRightsForSaveAdapter : RBaseCollectionServiceAdapter
    {
        private decimal m_OwnerID;
        private decimal m_OwnerTypeID;
        private string m_RolesAccessRights;
        private string m_NotRolesAccessRights;
        private decimal m_FlagForDeleteForInsert;

        /// <summary>
        /// userRoleID becomes the owner id parameter. The two strings are passed through unchanged,
        /// so their format is whatever the caller builds.
        /// </summary>
        public RGetAccessRightsForSaveAdapter(decimal userRoleID, decimal flagForDeleteForInsert, string rolesAccessRightsForSaveDictionary, string notRolesAccessRightsForSaveDictionary)
            : base()
        {
            m_OwnerID = userRoleID;
            // The owner type is always 110 here and is not taken from the caller. Set OwnerTypeID
            // afterwards to send a different type.
            m_OwnerTypeID = 110;
            m_FlagForDeleteForInsert = flagForDeleteForInsert;
            m_RolesAccessRights = rolesAccessRightsForSaveDictionary;
            m_NotRolesAccessRights = notRolesAccessRightsForSaveDictionary;
        }

        [RServiceProperty("p_OwnerID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal OwnerID
        {
            get { return m_OwnerID; }
            set { m_OwnerID = value; }
        }

        [RServiceProperty("p_OwnerTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal OwnerTypeID
        {
            get { return m_OwnerTypeID; }
            set { m_OwnerTypeID = value; }
        }

        /// <summary>
        /// This property is sent under the shorter parameter name p_Flag, not under its own name.
        /// </summary>
        [RServiceProperty("p_Flag", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal FlagForDeleteForInsert
        {
            get { return m_FlagForDeleteForInsert; }
            set { m_FlagForDeleteForInsert = value; }
        }

        [RServiceProperty("p_RolesAccessRights", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarchar)]
        public string RolesAccessRights
        {
            get { return m_RolesAccessRights ; }
            set { m_RolesAccessRights = value; }
        }

        [RServiceProperty("p_NotRolesAccessRights", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarchar)]
        public string NotRolesAccessRights
        {
            get { return m_NotRolesAccessRights; }
            set { m_NotRolesAccessRights = value; }
        }
    }
}
