/*
 * Turns rows that pair a role with a caret-delimited string of owner identifiers into a lookup
 * from role to owners. Each RRoleWithOwnersStringCollectionObject keeps the raw string. It parses
 * that string into a list of decimals the first time the list is requested. The collection is
 * bound through RReadCollection to REGSUBJ.GetAllRolesOwnersIDs. Each read of
 * RolesWithOwnersDictionary walks the items and builds a new dictionary from RoleID to each item's
 * parsed list.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Объект с ролью, которая предоставлена пользователям
    /// </summary>
	[RLoadProcedure("EMPTY")]
    public class RRoleWithOwnersStringCollectionObject : RBaseObject 
    {
        public RRoleWithOwnersStringCollectionObject()
        {
        }

		/// <summary>
		/// Builds a row in memory from a role identifier and its raw owners string, for code that
		/// does not read the row from the procedure.
		/// </summary>
		public RRoleWithOwnersStringCollectionObject(decimal roleID, string ownersIDsString)
		{
			m_RoleID = roleID;
			m_OwnersIDsString = ownersIDsString;
		}

        private decimal m_RoleID;

        /// <summary>
        /// Идентификатор роли
        /// </summary>
		[RSavedProperty("p_RoleID")]
        public decimal RoleID
        {
            get { return m_RoleID; }
            set { m_RoleID = value; }
        }

        private string m_OwnersIDsString;

        /// <summary>
        /// Строка с идентификаторами владельцев
        /// </summary>
		[RSavedProperty("p_OWNERS_IDS")]
        public string OwnersIDsString
        {
            get { return m_OwnersIDsString; }
            set { m_OwnersIDsString = value; }
        }

        private List<decimal> m_OwnersIDsList;

        /// <summary>
        /// Список идентификаторов владельцев
        /// </summary>
        public List<decimal> OwnersIDsList
        {
            get
            {
                // The list is parsed once and then cached, so changing OwnersIDsString after the
                // first read does not refresh it. OwnersIDsString must be non-null at that point.
                // Every non-empty part must be a number that decimal.Parse accepts, or the parse
                // throws. For example, "^12^^40^" splits into "12" and "40" because empty parts
                // are dropped, giving [12, 40].
                if (m_OwnersIDsList == null)
                {
                    m_OwnersIDsList = new List<decimal>();
                    var ownerIDsStrings = m_OwnersIDsString.Split(new char[] { '^' },
                        System.StringSplitOptions.RemoveEmptyEntries).ToList();
                    foreach (var ownerIDsString in ownerIDsStrings)
                    {
                        m_OwnersIDsList.Add(decimal.Parse(ownerIDsString));
                    }
                }
                return m_OwnersIDsList;
            }
        }
    }

    /// <summary>
    /// Коллекция доступных ролей для предоставления прав объекту
    /// </summary>
    [RReadCollection("REGSUBJ.GetAllRolesOwnersIDs", ThisOnly = true)]
    public class RRoleWithOwnersStringCollectionObjectsCollection :
        RBaseObjectCollection<RRoleWithOwnersStringCollectionObject>
    {
        public RRoleWithOwnersStringCollectionObjectsCollection()
        {
        }

        /// <summary>
        /// Словарь с ролями и ихнимим пользователями
        /// </summary>
        public Dictionary<decimal, List<decimal>> RolesWithOwnersDictionary
        {
            get
            {
                // The dictionary is rebuilt on each read, and its values are the items' own cached
                // lists, so changing one of those lists changes the item. Dictionary.Add throws
                // ArgumentException if two items share a RoleID. An empty collection gives an
                // empty dictionary.
                var rolesWithOwnersDictionary = new Dictionary<decimal, List<decimal>>();
                foreach (var roleWithOwnersStringCollectionObject in this)
                {
                    rolesWithOwnersDictionary.Add(roleWithOwnersStringCollectionObject.RoleID,
                        roleWithOwnersStringCollectionObject.OwnersIDsList);
                }
                return rolesWithOwnersDictionary;
            }
        }
    }
}
