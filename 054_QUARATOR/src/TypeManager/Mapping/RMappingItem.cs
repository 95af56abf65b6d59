/*
 * Holds the items of a mapping, each pairing a parameter name on the first object with one on the
 * second, and the collection that loads and saves them. The collection reads its items through
 * Get_Mapping_Collection, with the owning mapping's ID as input, and sets that mapping as owner on
 * each item added. Each item saves through SaveRMappingItemAdapter, which takes its MapID from the
 * owner, so an item needs an owner with a valid ID before it is saved.
 */
using System;
using System.Collections.Specialized;
using QUARATOR.Collection;
using System.Data;
using QUARATOR.Core;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Mapping
{
    [RReadCollection("Report_manager_XML.Get_Mapping_Collection", AutoAddErrorParam=false, ThisOnly=true, Method=RReadMethod.ByDatabaseCell, ColID = "R14OBID")]
    public class RMappingItemCollection : RBaseObjectCollection<RMappingItem>
    {
        private RMappingBase _mapping;
        /// <summary>
        /// Input parameter for the read service. It is read from the owning mapping when the
        /// collection loads, so it follows any ID the header got from an earlier save.
        /// </summary>
        [RServiceProperty("MappingId", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal MappingId {get {return _mapping.ID;}}

        public RMappingItemCollection(RMappingBase mapping)
        {
            _mapping = mapping;
        }

        /// <summary>
        /// Every added item is bound to this collection's mapping, including items built with the
        /// parameterless constructor, as AddMapping does. Without this binding the item adapter has
        /// no mapping to read MapID from.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            if (e.NewItems != null)
            {
                foreach (RMappingItem item in e.NewItems)
                {
                    item.mapping = _mapping;
                }
            }
        }

        /// <summary>
        /// Stops at the first item that needs saving. An empty collection returns false.
        /// </summary>
        public bool NeedToSave
        {
            get
            {
                foreach (var item in this)
                {
                    if (item.NeedToSave)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The view shows only items that are not deleted. Deleted items stay in the collection
        /// itself, so the collection save can still send their Deleted flag.
        /// </summary>
        protected override System.ComponentModel.ICollectionView VirtCreateView()
        {
            return new RBaseObjectNonDeletedCollectionView(this);
        }
    }
    /// <summary>
    /// Copies the item's values once, when it is built. MapID comes from the owning mapping's ID at
    /// that moment, so the header has to be saved first for a new mapping. ID is input/output and
    /// returns the ID the service assigned.
    /// </summary>
    [RServiceName("Report_manager_XML.Save_Mapping_Item", AutoAddErrorParam = true)]
    internal class SaveRMappingItemAdapter : RExecServiceAdapter
    {
        public SaveRMappingItemAdapter(RMappingItem mappingItem)
        {
            ID = mappingItem.ID;
            MapID = mappingItem.mapping.ID;
            FirstObjectParamName = mappingItem.FirstObjectParamName;
            SecondObjectParamName = mappingItem.SecondObjectParamName;
            New = mappingItem.New;
            Deleted = mappingItem.Deleted;
        }
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ID { get; private set;}
        [RServiceProperty("MapID")]
        public decimal MapID { get; private set; }
        [RServiceProperty("FirstObjectParamName")]
        public string FirstObjectParamName { get; private set; }
        [RServiceProperty("SecondObjectParamName")]
        public string SecondObjectParamName { get; private set; }
        [RServiceProperty("New")]
        public bool New { get; private set; }
        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }
    }

    public class RMappingItem : RBaseViewObject
    {
        /// <summary>
        /// The owning mapping. It is set by the constructor or when the item is added to a
        /// mapping's collection, and it is read for MapID when saving and for ForEdit.
        /// </summary>
        internal RMappingBase mapping { get; set; }
        private decimal _mapName;
        [RSavedProperty(null, "MapName")]
        public decimal MapName
        {
            get
            {
                CheckLoad();
                return _mapName;
            }
            // Each setter raises a change for its own property and also a change named "Changed",
            // which lets listeners react to any edit of an item in one place.
            set { _mapName = value; NotifyPropertyChanged(() => MapName); NotifyPropertyChanged("Changed"); }
        }
        private string _firstObjectParamName;
        [RSavedProperty(null, "FirstObjectParamName")]
        public string FirstObjectParamName
        {
            get
            {
                CheckLoad();
                return _firstObjectParamName;
            }
            set { _firstObjectParamName = value; NotifyPropertyChanged(() => FirstObjectParamName); NotifyPropertyChanged("Changed"); }
        }
        private string _secondObjectParamName;
        [RSavedProperty(null, "SecondObjectParamName")]
        public string SecondObjectParamName
        {
            get
            {
                CheckLoad();
                return _secondObjectParamName;
            }
            set { _secondObjectParamName = value; NotifyPropertyChanged(() => SecondObjectParamName); NotifyPropertyChanged("Changed"); }
        }

        public RMappingItem(RMappingBase mapping)
        {
            this.mapping = mapping;
            New = true;
        }

        public RMappingItem()
        {
            New = true;
        }
        /// <summary>
        /// Deletion reuses the save service with Deleted = true and does not call a separate delete
        /// service.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            Deleted = true;
            VirtSave(provider);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            SaveRMappingItemAdapter adap = new SaveRMappingItemAdapter(this);
            // The returned ID is copied back to the item, so a new item gets its database ID.
            adap.Execute(pConnection);
            ID = adap.ID;
        }

        /// <summary>
        /// Copies the R14 columns that are not DBNull. R14MPID, the owning mapping's ID, goes into
        /// MapName. The item's own ID comes from R14OBID, the same column the collection uses as
        /// ColID.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            var value = row["R14OBID"];
            if (value != DBNull.Value)
            {
                ID = Convert.ToDecimal(value);
            }
            value = row["R14MPID"];
            if (value != DBNull.Value)
            {
                MapName = Convert.ToDecimal(value);
            }
            value = row["R14FPRN"];
            if (value != DBNull.Value)
            {
                FirstObjectParamName = value.ToString();
            }
            value = row["R14SPRN"];
            if (value != DBNull.Value)
            {
                SecondObjectParamName = value.ToString();
            }
            if (ForEdit)
            {
                SavedPropColl.SetDinProp(this);
            }
            New = false;
        }

		/// <summary>
		/// An item with no owner counts as editable. Otherwise it follows its mapping, so loading
		/// it for editing depends on the owner's ForEdit.
		/// </summary>
		public override bool ForEdit
		{
			get
			{
				return mapping == null || mapping.ForEdit;
			}
		}
    }
}
