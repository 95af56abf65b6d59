/*
 * Describes a role of a typical link, with its name, its owning link held as an object or an ID,
 * and a standard flag limited by that link. Saving goes through a stored procedure adapter. For
 * imported or merged roles, it first finds the ID through the GUID mapping and checks table C07 to
 * decide between insert and update. Roles compare equal by name, and their XML carries the GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Xml;
using QUARATOR.Core;
using QUARATOR.Business.TInformation;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// ID is passed as the OBID input of the load procedure, and Name maps to the column and
    /// parameter named here.
    /// </summary>
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.TypicalObject, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("c07name", "p_sName", "Name")]
    [RLoadProcedure("OBJECT_LINK.TypicalLinkMemberRole_GetCRS")]
    public class RTypicalLinkRole : RTypicalObject, ITypicalLinkRole
    {
       
        #region свойства
        /// <summary>
        /// Prefers the attached link's ID, so a role reports its link's new ID after that link is
        /// saved; otherwise it falls back to the loaded field.
        /// </summary>
        private decimal TypicalLinkID
        {
            get
            {
                CheckLoad();
                if (_typicalLink != null)
                    return _typicalLink.ID;
                return _typicalLinkID;
            }
        }
        private decimal _typicalLinkID;

        public ITypicalLink TypicalLink
        {
            get
            {
                // Without an attached link, the link is fetched through the factory by the stored
                // ID.
                if (_typicalLink == null)
                    _typicalLink = RTypicalLink.GetTypicalLink(TypicalLinkID);
                return _typicalLink;
            }

            set
            {
                // Acts only on a change; a null link resets the stored ID to 0.
                if (_typicalLink != value)
                {
                    _typicalLink = value;
                    if (_typicalLink != null)
                        _typicalLinkID = _typicalLink.ID;
                    else
                        _typicalLinkID = 0;
                    NotifyPropertyChanged("TypicalLink");
                }
            }
        }
        
        private ITypicalLink _typicalLink;
               
        private bool? _isStandard;
        public override bool IsStandard
        {
            get
            {
                // A role can be standard only when its link is; beyond that the explicit value
                // wins, and without one the base value is used.
                if (!TypicalLink.IsStandard)
                {
                    return false;
                }
                else
                {
                    return _isStandard ?? base.IsStandard;
                }
            }
            set
            {
                _isStandard = value;
            }
        }
        #endregion

        #region инициализация

        public RTypicalLinkRole() 
        {
            // The type ID is set in the constructor, not in Initialize.
            TypeID = (long)RObjectStandardTypes.TypicalLinkRole;

        }
        protected override void Initialize()
        {
            base.Initialize();                      
        }
        #endregion


        #region работа со стором

        [RServiceName("OBJECT_LINK.Save_TypicalLinkRole", AutoAddErrorParam = true)]
        internal class SaveRTypicalLinkRoleAdapter : RExecServiceAdapter
        {
            /// <summary>
            /// InputOutput: the procedure may return a new ID, which VirtSave copies back.
            /// </summary>
            [RServiceProperty("ID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.TypicalObject)]
            public decimal ID { get; private set; }

            [RServiceProperty("LinkType")]
            public decimal LinkType { get; private set; }

            [RServiceProperty("Name")]
            public string Name { get; private set; }
           

            [RServiceProperty("New")]
            public bool New { get; private set; }
            
            [RServiceProperty("Deleted")]
            public bool Deleted { get; private set; }

            public SaveRTypicalLinkRoleAdapter(RTypicalLinkRole typicalLinkRole)
            {
                this.ID = typicalLinkRole.ID;
                // The owning link's ID is sent as LinkType.
                this.LinkType = typicalLinkRole.TypicalLinkID;
                this.Name = typicalLinkRole.Name;
                this.New = typicalLinkRole.New;
                this.Deleted = typicalLinkRole.Deleted;
            }
        }
        #endregion

        #region быстрое сравнение
        public override string ToString()
        {
            return "RTypicalLinkRole id=" + ID.ToString() + " LinkID=" + this.TypicalLinkID.ToString() + " Name=" + Name;
        }

        #endregion

        #region сохранение

        protected override void VirtDelete(IRSaveProvider provider)
        {
            this.Deleted = true;
            VirtSave(provider);
        }
        
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Saves when the role changed or when it came from XML or a merge.
            if (NeedToSave || IsLoadedFromXml || IsMerged)
            {
                if (IsLoadedFromXml || IsMerged)
                {
                    // When the GUID is already mapped, the mapped ID is used; the role stays new
                    // unless exactly one C07 row has that ID, in which case it is updated.
                    long? id = ObjectHelper.GuidServ.GetIdByGuid(Guid, TypeID);
                    if (id != null)
                    {
                        New = true;
                        ID = id.Value;
                        Boolean haveID = (SqlHelper.ExecuteSelectSimpleLong("Select count(*) from C07 where C07obid=:ID", new NamedValue(ID, "ID")) == 1);
                        if (haveID)
                            New = false;
                    }
                    else
                    {
                        // When the GUID is not mapped and the current ID already exists in C07,
                        // the role gets a new ID from GetNextID. The GUID is then mapped to the
                        // final ID.
                        Boolean haveID = (SqlHelper.ExecuteSelectSimpleLong("Select count(*) from C07 where C07obid=:ID", new NamedValue(ID, "ID")) == 1);
                        if (haveID)
                        {
                            New = true;
                            ID = GetNextID(IsStandard);
                        }

                        ObjectHelper.GuidServ.SaveGuid(Guid, ID, TypeID, pConnection);
                    }
                }


                SaveRTypicalLinkRoleAdapter adapter = new SaveRTypicalLinkRoleAdapter(this);
                adapter.Execute(pConnection);
                // A database-assigned ID for a new row is copied back here.
                ID = adapter.ID;
            }
        }
        public override bool SimpleEquals(object obj)
        {
            RTypicalLinkRole typicalLinkRole = obj as RTypicalLinkRole;

            // Only names are compared: IDs and owning links are ignored, and a non-role or null
            // argument gives false.
            return typicalLinkRole != null &&
                this.Name == typicalLinkRole.Name;
        }
        #endregion

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
          
            // New is kept out of the merge so the target keeps its own insert or update state.
            List<string> ExceptionalProperties = new List<string>() { "New" };
            this.SimpleMerge(source, ExceptionalProperties, mode);
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode node = base.VirtAppendToXML(parent);
            // A missing GUID is taken from the mapping service before it is written to XML.
            if (Guid == null)
            {
                Guid = ObjectHelper.GuidServ.GetGuid(ID, TypeID);
            }
            XMLHelper.SetText(node, "Guid", Guid);
            return node;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);
            // Restores the GUID written by VirtAppendToXML, which VirtSave then uses to find the
            // ID.
            Guid = XMLHelper.GetValueSafety(node, "Guid");
        }
    }
}
