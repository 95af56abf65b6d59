/*
 * Object classes for structure base objects, the system instance and user objects, built on the
 * shared RObject model. RStructureBaseObject keeps only dynamic attributes in XML and runs both
 * validation stages before saving. RSystemInstanceObject loads by querying table D00 for the MBID
 * row equal to its ID and takes its name from its type metadata. RUserObject names itself from its
 * metadata's name attribute, falling back to ID and type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Common
{
	[Serializable()]
    public class RStructureBaseObject : RObjectReference, IStructureBaseObject
	{
		public RStructureBaseObject(long typeID) : this(typeID, ObjectUsingMode.Edit)
		{
		}

		public RStructureBaseObject(long typeID, ObjectUsingMode usingMode) : base(0, typeID, usingMode)
		{
		}

		/// <summary>
		/// Adds the errors from VirtValidateAfterSaving to the base errors, so both sets are
		/// reported before the save runs.
		/// </summary>
		protected override QUARATOR.Core.IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pProvider)
		{
			QUARATOR.Core.IErrorCollection errCol = base.VirtValidateBeforeSaving(pProvider);

		    errCol.AddRange(VirtValidateAfterSaving(pProvider));

		    return errCol;
		}

		/// <summary>
		/// Reads from a child "root" element when present, otherwise from the node itself, so
		/// wrapped and unwrapped XML both load.
		/// </summary>
		protected override void VirtLoadFromXML(XmlNode pNode)
        {
            XmlNode rootNode = pNode;

            XmlNode node = pNode.SelectSingleNode("root");

            if (node != null) rootNode = node;
            
            LoadFromXMLDynamicsAttributes(rootNode);
        }

		protected override XmlNode VirtAppendToXML(XmlNode pNode)
		{
            AppendToXMLDynamicsAttributes(pNode);

            return pNode;
        }

        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }
    }

    public class RSystemInstanceObject : RObject
    {
        public RSystemInstanceObject() 
        { 
        }

        /// <summary>
        /// The type ID is set after base initialization, so every instance uses the SystemInstanceX
        /// metadata.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.SystemInstanceX);
        }

        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }

        protected override void VirtLoad(IRSaveProvider pProvider)
        {
            // The ID is truncated to a whole number and bound as text; to_number in the query
            // converts it back for the comparison with D00PVAL.
            String id = Convert.ToInt64(this.ID).ToString();
            String sql = "select * from D00 where D00PNAM = 'MBID' and D00PVAL = to_number(:id)";

            RBaseCommand com = new RBaseCommand(sql);
            com.Parameters.Add("id", id);
            IDataReader reader = pProvider.ExecuteReader(com.SQL, com.Parameters);

            try
            {
                // Only the first row is used; no row raises RDBNotFoundException naming the type
                // and ID.
                if (reader.Read())
                {
                    Load(reader);
                }
                else
                {
                    throw new RDBNotFoundException(String.Format("Не найден объект типа '{0}' с идентификатором '{1}'", MetadataObject.Name, id));
                }
            }
            finally 
            {
                if (reader != null) reader.Dispose();
            }
        }

        /// <summary>
        /// The row's columns are not read; the name comes from the type metadata.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            this.Name = MetadataObject.Name;
        }
    }

	[Serializable()]
	public class RUserObject : RObject
	{
		public RUserObject() { }

		public RUserObject(decimal id, long typeID)
			: base(id, typeID) { }

		public RUserObject(decimal id, long typeID, bool useSimpleMetadata)
			: base(id, typeID)
		{
			this.IsSimpleMetadata = useSimpleMetadata;
		}

		/// <summary>
		/// A missing name attribute, missing value or blank text yields "ID, type name", e.g. ID 42
		/// of type Contract gives "42, Contract".
		/// </summary>
		protected override string VirtGetName()
		{
			String result = null;
			QUARATOR.Business.TypeManager.IAttribute attrName = this.MetadataObject.ObjectNameAttribute;
			if (attrName != null)
			{
				QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value = null;
				if (this.TryGetValue(attrName, out value))
				{
					result = Convert.ToString(value.Value);
				}
			}

			if (String.IsNullOrWhiteSpace(result))
				result = String.Format("{0}, {1}", Convert.ToInt64(this.ID), this.MetadataObject.Name);

			return result;
		}

		protected override void VirtLoad(IRSaveProvider pDataSaverProvider)
        {
        }
	}
}
