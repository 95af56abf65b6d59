/*
 * Represents one menu entry loaded from a database row. VirtLoad reads the N13 columns into
 * private fields, and the read-only properties expose them. The item owns its list of children,
 * and its root and leaf status come from the parent ID and that list. GetTagObject turns the entry
 * into the value handed out as TagObject and ParamObject. For operational menus that value is the
 * operation ID. Otherwise it is a transition parameter built from the tooltip, the name, the flags
 * and the operation ID.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Data;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.TypeManager
{
    public class RMenuItem : RObject, IMenuItem
    {
		string m_sImageName;
        string m_sHotKey;
        int m_nOrdinalNumber;
        decimal m_nParentItemID;
        decimal m_nOperationID;
        decimal m_nMenuID;
        int m_nMenuType;
        int m_nPictureIndex;
        string m_sParameters;
        string m_sToolTip;
        RMenuItemFlags m_nFlags;
        RMenuItems m_ChildrenItems;
        bool m_Enabled;

        /// <summary>
        /// Only code inside the assembly can create an item. Fields start as empty strings, zeros,
        /// NoBits and -1 for the picture index. m_Enabled is left false until VirtLoad reads
        /// N13ENAB.
        /// </summary>
        internal RMenuItem()
        {
            m_sHotKey = string.Empty;
            m_nOrdinalNumber = 0;
            m_nParentItemID = 0;
            m_nOperationID = 0;
            m_nMenuID = 0;
            m_nMenuType = 0;
            m_nPictureIndex = -1;
            m_sParameters = string.Empty;
            m_sToolTip = string.Empty;
            m_nFlags = RMenuItemFlags.NoBits;
            m_ChildrenItems = new RMenuItems();
            m_sImageName = string.Empty;
        }
        public string ImageName
        {
            get { return m_sImageName; }
            set
            {
                m_sImageName = value;
            }
        }

        public string Header
        {
            get { return Name; }
        }
        public bool Enabled
        {
            get { return m_Enabled; }
            private set
            {
                m_Enabled = value;
            }
        }
        public decimal ParentItemID
        {
            get { return m_nParentItemID; }
        }
        internal int MenuType
        {
            get { return m_nMenuType; }
        }
        public string HotKey
        {
            get { return m_sHotKey; }
            set { m_sHotKey = value; }
        }
        public decimal OperationID
        {
            get { return m_nOperationID; }
        }
        public string ToolTip
        {
            get { return m_sToolTip; }
        }
        /// <summary>
        /// Returns the item's own child list rather than a copy, so anything a caller adds or
        /// removes changes IsLeaf.
        /// </summary>
        public List<IMenuItem> ChildrenItems
        {
            get { return m_ChildrenItems; }
        }
        public bool Separator
        {
            // An item is a separator only when Name is exactly two hyphens; no other dash string
            // counts.
            get { return Name == @"--"; }
        }
        public bool IsRoot
        {
            // An item counts as root when its parent ID is 0. VirtLoad also stores 0 when N13PRID
            // is DBNull.
            get { return m_nParentItemID == 0; }
        }
        public bool IsLeaf
        {
            get { return m_ChildrenItems.Count == 0; }
        }
        /// <summary>
        /// GetTagObject recomputes the value on every read, so a non-operational item returns a new
        /// RExecuteTransitionParameter each time.
        /// </summary>
        public object ParamObject
        {
            get
            {
                return TagObject;
            }
        }
        public object TagObject
        {
            get { return GetTagObject(); }
        }

        public bool IsConfirmStart
        {
            get
            {
                return BitUtility.BitGet(m_nFlags, RMenuItemFlags.ConfirmStart);
            }
        }

        /// <summary>
        /// For non-operational menus, TransitionName takes the tooltip, or Name when the tooltip is
        /// null or blank. It is replaced by a system name ID when OperationID maps to a defined
        /// TransitionSystemName.
        /// </summary>
        object GetTagObject()
        {
            object tag = null;
            if (m_nMenuType == (int)RMenuType.Operational)
            {
                tag = OperationID;
            }
            else
            {
                var obj = new RExecuteTransitionParameter();
                obj.TransitionName = ToolTip;
                if (string.IsNullOrWhiteSpace(obj.TransitionName))
                {
                    obj.TransitionName = Name;
                }
                obj.IsConfirmStart = this.IsConfirmStart;
                if (OperationID != 0)
                {
                    // Convert.ToInt32 rounds the decimal to the nearest integer and throws
                    // OverflowException outside the int range. An ID that is not defined in the
                    // enum leaves the name-based TransitionName in place. If the ID is defined,
                    // the ID is set and TransitionName becomes null.
                    var id = (TransitionSystemName)Convert.ToInt32(OperationID);
                    if (Enum.IsDefined(typeof(TransitionSystemName), id))
                    {
                        obj.TransitionSystemNameID = id;
                        obj.TransitionName = null;
                    }
                }
                tag = obj;
            }
            return tag;
        }

		/// <summary>
		/// Convert.ToInt32 throws if N13ORDN, N13PICT, N13MNMD or N13ENAB is DBNull.
		/// Convert.ToString and ToString turn DBNull into an empty string.
		/// </summary>
		protected override void VirtLoad(IDataRecord reader)
		{
			object value = null;
			this.SetID(Convert.ToDecimal(reader["N13ITID"]));
			m_nOrdinalNumber = Convert.ToInt32(reader["N13ORDN"]);
			Name = reader["N13NAME"].ToString();
			m_sHotKey = Convert.ToString(reader["N13HKEY"]);
			value = reader["N13PRID"];
			m_nParentItemID = ((value == DBNull.Value) ? 0 : Convert.ToDecimal(value));
			m_nOperationID = RParamConverter.Nvl<decimal>(reader["N13OPTP"]);
			m_nMenuID = Convert.ToDecimal(reader["N13MNTP"]);
			m_nPictureIndex = Convert.ToInt32(reader["N13PICT"]);
			m_sToolTip = Convert.ToString(reader["N13TIPS"]);
			m_sParameters = Convert.ToString(reader["N13PARM"]);
			m_nFlags = (RMenuItemFlags)RParamConverter.Nvl<int>(reader["N13FLAG"]);
			m_nMenuType = Convert.ToInt32(reader["N13MNMD"]);
			m_sImageName = Convert.ToString(reader["N13NIMG"]);
			// Any nonzero value enables the item, so 2 behaves like 1.
			int enabled = Convert.ToInt32(reader["N13ENAB"]);
			Enabled = enabled != 0;
		}
    }
}
