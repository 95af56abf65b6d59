/*
 * Holds a mapping header that links a first and a second object, each given by a type id and an
 * object id, together with its collection of mapping items. Property getters call CheckLoad, so a
 * mapping built from an ID is read from table R13 on first use. Saving goes header first, through
 * SaveRMappingBaseAdapter, which returns the ID, and then the items. Deletion is a save with
 * Deleted set, and OnDeletedChanged passes that flag to every item so the item saves remove them
 * too.
 */
using System;
using System.Linq;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.Language;
using QUARATOR.Business.TypeManager.Report;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Mapping
{
    [RSavedClassProperty("R13NAME", "Name")]
    public class RMappingBase : RBaseViewObject
    {
        private decimal _firstObjectTypeId;
        [RSavedProperty(null, "FirstObjectTypeId")]
        public decimal FirstObjectTypeId
        {
            get
            {
                CheckLoad();
                return _firstObjectTypeId;
            }
            set { _firstObjectTypeId = value; RaisePropertyChanged(() => FirstObjectTypeId); }
        }
        private string _FirstObjectID;
        [RSavedProperty(null, "FirstObjectID")]
        public string FirstObjectID
        {
            get
            {
                CheckLoad();
                return _FirstObjectID;
            }
            set { _FirstObjectID = value; RaisePropertyChanged(() => FirstObjectID); }
        }
        private decimal _secondObjectTypeId;
        [RSavedProperty(null, "SecondObjectTypeId")]
        public decimal SecondObjectTypeId
        {
            get
            {
                CheckLoad();
                return _secondObjectTypeId;
            }
            set { _secondObjectTypeId = value; RaisePropertyChanged(() => SecondObjectTypeId); }
        }
        private string _secondObjectId;
        [RSavedProperty(null, "SecondObjectID")]
        public string SecondObjectId
        {
            get
            {
                CheckLoad();
                return _secondObjectId;
            }
            set { _secondObjectId = value; RaisePropertyChanged(() => SecondObjectId); }
        }
        private string _description;
        [RSavedProperty(null, "Description")]
        public string Description
        {
            get
            {
                CheckLoad();
                return _description;
            }
            set { _description = value; RaisePropertyChanged(() => Description); }
        }

        /// <summary>
        /// Created lazily on first access and cached. A mapping that is still New, or whose ID is
        /// not positive, gets an empty collection and no database read.
        /// </summary>
        private RMappingItemCollection _mappingItems;
        public RMappingItemCollection MappingItems
        {
            get
            {
                if (_mappingItems == null)
                {
                    CheckLoad();
                    _mappingItems = new RMappingItemCollection(this);
                    if (!New && this.ID>0)
                    {
                        _mappingItems.Load();
                    } 
                }
                return _mappingItems;
            }
        }
        public int Flag { get; set; }
        /// <summary>
        /// Kept at index 0 of Flag through BitUtility. It has no column or service parameter of its
        /// own and is saved and loaded as part of Flag.
        /// </summary>
        public bool IsStandart
        {
            get
            {
                CheckLoad();
                return BitUtility.BitGet(Flag, 0);
            }
            set
            {
                Flag = BitUtility.SetFlag(Flag, 0, value);

                NotifyPropertyChanged(() => IsStandart);
            }
        }

        public RMappingBase() { New = true; }
        public RMappingBase(decimal id) { ID = id; New = false; }

		/// <summary>
		/// True when the header itself needs saving or any of its items does. The items are checked
		/// only when the header reports false, and that check creates the item collection if it
		/// does not exist yet.
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				var value = base.NeedToSave;
				if (!value)
				{
					value = MappingItems.NeedToSave;
				}
				return value;
			}
		}
        /// <summary>
        /// Reads the single R13 row whose R13MPID matches ID and passes it to Load. If there is no
        /// such row, RReportNotFoundException is thrown with the ID.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {

            RBaseCommand cmd = new RBaseCommand("Select * from R13 where R13MPID=:ID");
            cmd.Parameters.Add("ID", ID);
            using (IDataReader dr = pConnection.ExecuteReader(cmd.SQL,cmd.Parameters))
            {
                if (dr.Read())
                {
                    Load(dr);
                }
                else
                {
                    throw new RReportNotFoundException(ID);
                }
            }
        }

        /// <summary>
        /// There is no separate delete call. Deleted is set first, so the save sends Deleted = true
        /// for the header and, through OnDeletedChanged, for every item.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            Deleted = true;
            VirtSave(provider);
        }

        protected override void OnDeletedChanged()
        {
            // Every item follows the mapping's deleted flag so the item saves that follow also remove them.
            foreach (var item in MappingItems)
            {
                item.Deleted = Deleted;
            }
        }
        #region save
        /// <summary>
        /// The order matters. The header save returns the ID into the adapter, and it is copied to
        /// ID before the items are saved, because each item's adapter reads its mapping's ID as
        /// MapID. For a new mapping, this is how its items get the ID that was just assigned.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            SaveRMappingBaseAdapter adap = new SaveRMappingBaseAdapter(this);
            adap.Execute(pConnection);
            ID = adap.ID;
            MappingItems.Save(pConnection);
        }
        /// <summary>
        /// Copies the header's values once, in the constructor, as parameters for the save service.
        /// ID is an input/output parameter, so after Execute it holds the ID the service returned.
        /// </summary>
        [RServiceName("Report_manager_XML.Save_Mapping_header", AutoAddErrorParam = true)]
        internal class SaveRMappingBaseAdapter : RExecServiceAdapter
        {
            public SaveRMappingBaseAdapter(RMappingBase mappingBase)
            {
                ID = mappingBase.ID;
                Name = mappingBase.Name;
                FirstObjectId = mappingBase.FirstObjectID;
                FirstObjectTypeId = mappingBase.FirstObjectTypeId;
                SecondObject = mappingBase.SecondObjectId;
                SecondObjectTypeId = mappingBase.SecondObjectTypeId;
                // TypeID is sent as MappingType. Subclasses such as RReportStructMapping fix it in
                // their constructors.
                MappingType = mappingBase.TypeID;
                Description = mappingBase.Description;
                Flag = mappingBase.Flag;
                New = mappingBase.New;
                Deleted = mappingBase.Deleted;
            }
            [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            public decimal ID { get; private set;}
            [RServiceProperty("Name")]
            public string Name { get; private set; }
            [RServiceProperty("FirstObjectId")]
            public string FirstObjectId { get; private set; }
            [RServiceProperty("FirstObjectTypeId")]
            public decimal FirstObjectTypeId { get; private set; }
            [RServiceProperty("SecondObject")]
            public string SecondObject { get; private set; }
            [RServiceProperty("SecondObjectTypeId")]
            public decimal SecondObjectTypeId { get; private set; }
            [RServiceProperty("MappingType")]
            public decimal MappingType { get; private set; }
            [RServiceProperty("Description")]
            public string Description { get; set; }
            [RServiceProperty("Flag")]
            public int Flag { get; set; }
            [RServiceProperty("New")]
            public bool New { get; private set; }
            [RServiceProperty("Deleted")]
            public bool Deleted { get; private set; }
        }
        #endregion
        /// <summary>
        /// Copies each R13 column into its property only when the column is not DBNull. A null
        /// column leaves the current value as it is. Going through the setters raises a property
        /// change for each value.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            var value = row["R13MPID"];
            if (value != DBNull.Value)
            {
                ID = Convert.ToDecimal(value);
            }
            value = row["R13NAME"];
            if (value != DBNull.Value)
            {
                Name = value.ToString();
            }
            value = row["R13FOID"];
            if (value != DBNull.Value)
            {
                FirstObjectID = value.ToString();
            }
            value = row["R13FTYP"];
            if (value != DBNull.Value)
            {
                FirstObjectTypeId = Convert.ToDecimal(value);
            }
            value = row["R13SOID"];
            if (value != DBNull.Value)
            {
                SecondObjectId = value.ToString();
            }
            value = row["R13STYP"];
            if (value != DBNull.Value)
            {
                SecondObjectTypeId = Convert.ToDecimal(value);
            }
            value = row["R13OBTP"];
            if (value != DBNull.Value)
            {
                TypeID = Convert.ToInt64(value);
            }
            value = row["R13DESC"];
            if (value != DBNull.Value)
            {
                Description = value.ToString();
            }
            value = row["R13Flag"];
            if (value != DBNull.Value)
            {
                // Flag is read with Convert.ToInt16, so the stored value has to fit into 16 bits.
                Flag = Convert.ToInt16(value);
            }
            if (ForEdit)
            {
                SavedPropColl.SetDinProp(this);
            }
            // This is set last, after all the values are copied, so the object counts as existing
            // from now on. One effect is that MappingItems will load from the database.
            New = false;
        }
    }
}
