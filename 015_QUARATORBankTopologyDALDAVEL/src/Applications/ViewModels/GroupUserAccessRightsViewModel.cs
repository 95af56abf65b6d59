/*
 * Drives a dialog that grants or revokes, in one batch, a chosen set of access rights for every
 * user or role attached to the current operation's documents. The constructor reads the work mode
 * from the activity and builds the owner list. It then assigns EARightFlag, whose setter runs the
 * first filtering pass, so the lazy AllAccessRights list is loaded by that point. Ticks on the
 * list feed m_AccessRightsForSave through checkUncheck and chooseAll, and the filter properties
 * rebuild VisualRightsCollection from AllAccessRights. On save, each owner gets its own provider
 * transaction that loads the matching right records, writes an audit entry and saves the owner.
 * After that, rights-changed and role-inclusion services and modify events run for all owners.
 */
using System;
using System.Linq;
using System.Windows.Input;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Business.Framework;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.CoreActivities.KindControlsEditActivities;
using System.Collections.ObjectModel;
using QUARATOR.XamlControls.Enums;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class GroupUserAccessRightsViewModel : ContextMenuViewModel
    {
        private RUserAccessRightTypesCollection m_AccessRightsTypes;
        private RUserAccessRightType m_CurrentType;
        /// <summary>
        /// One business object per operation document, filled once in the constructor; every save
        /// step loops over this list.
        /// </summary>
        private List<IObject> m_Owners = new List<IObject>();
        private EnableAccessRight m_EARightFlag;
        private RVisualPotentialAccessRight m_SelectedVisualRight;
        /// <summary>
        /// The value that chooseAll writes into every visible tick; its setter also switches the
        /// button caption.
        /// </summary>
        private bool m_EthalonUserAccessFlag = true;
        private GroupUserAccessRightsModes m_Mode;
        private ObservableCollection<RVisualPotentialAccessRight> m_VisualRightsCollection;
        private RVisualAllUserAccessRightsCollection m_AllAccessRights;
        private string m_ChooseUnchooseAllButtonCaption;
        /// <summary>
        /// Rights whose tick matches the work mode, collected across filter changes; the same list
        /// is applied to every owner on save.
        /// </summary>
        private List<RVisualPotentialAccessRight> m_AccessRightsForSave = new List<RVisualPotentialAccessRight>();

        public GroupUserAccessRightsViewModel( QUARATOR.Activity.Core.IActivity activity ) : base( activity )
        {
            var activit = (GroupUserAccessRightsActivity) Activity;
            // A missing work mode, or one without a value, falls back to the enum's zero value;
            // any other number is cast to the enum as is.
            this.m_Mode = ( ( activit.WorkMode == null || !activit.WorkMode.Value.HasValue ) 
                ? 0 
                : (GroupUserAccessRightsModes) activit.WorkMode.Value.Value );
            // Owners must exist before the EARightFlag assignment below, because its setter goes
            // through AllAccessRights, which strips the owners from the loaded rights only when it
            // is first created.
            this.InitializeOwners();
            // resetEthalonFlag, run by the EARightFlag setter on the next line, recomputes this
            // value from the filtered list.
            EthalonUserAccessFlag = IsWorkModeAccessRightOn;
            // The setter runs reformAccRightsCollection, so this assignment performs the first
            // filtering pass.
            EARightFlag = ( IsWorkModeAccessRightOn ? EnableAccessRight.Yes : EnableAccessRight.No );
            Title = ( ( (IName) ScriptState.BankOperation.TypicalOperation ).Name + " " );
        }

        private void InitializeOwners()
        {
            foreach (IOperationDocument draft in this.ScriptState.OperationDocuments)
            {
                // The draft interface supplies the primary object's ID; the document itself
                // supplies its type.
                IObject item = RBusinessObjectFactory.Current.CreateObject( ((IDraftOperationDocument) draft).PrimaryObjectID, draft.PrimaryObjectTypeID );
                this.m_Owners.Add( item );
            }
        }

        public RUserAccessRightTypesCollection AccessRightsTypes
        {
            get
            {
                if ( this.m_AccessRightsTypes == null )
                {
                    this.m_AccessRightsTypes = new RUserAccessRightTypesCollection();
                    this.m_AccessRightsTypes.Load();
                    // The loaded entry with ID 110 is removed and re-inserted at index 1 under a
                    // fixed caption, after a new ID 0 entry at index 0; reformAccRightsCollection
                    // treats ID 0 as no type filter.
                    this.m_AccessRightsTypes.Remove( this.m_AccessRightsTypes.FirstOrDefault( ( RUserAccessRightType cur ) => cur.ID == 110M ) );
                    this.m_AccessRightsTypes.Insert( 0, new RUserAccessRightType( 0M, "Все типы" ) );
                    this.m_AccessRightsTypes.Insert( 1, new RUserAccessRightType( 110M, "Роль (набор прав доступа)" ) );
                }
                return this.m_AccessRightsTypes;
            }
            set
            {
                this.m_AccessRightsTypes = value;
                base.RaisePropertyChanged( () => AccessRightsTypes );
            }
        }

        public RUserAccessRightType CurrentType
        {
            get
            {
                if ( this.m_CurrentType == null )
                {
                    // Defaults to the ID 0 entry, so the first filtering pass shows rights of all
                    // types.
                    this.m_CurrentType = this.AccessRightsTypes[0];
                }
                return this.m_CurrentType;
            }
            set
            {
                this.m_CurrentType = value;
                base.RaisePropertyChanged( () => CurrentType );
            }
        }

        public RVisualAllUserAccessRightsCollection AllAccessRights
        {
            get
            {
                if (this.m_AllAccessRights == null)
                {
                    // Every right starts ticked in revoke mode and unticked in grant mode; the
                    // command instance read here is the one every list item keeps.
                    this.m_AllAccessRights = new RVisualAllUserAccessRightsCollection( CheckUncheckCommand, !IsWorkModeAccessRightOn );
                    foreach ( IObject current in this.m_Owners )
                    {
                        // For each owner, the first right that is the owner itself is dropped:
                        // same ID and either the same type, or right type 110 against owner type
                        // 220, the pairing that
                        // PrepareAllCollectionForProcedureSaveBySavedCollection also uses for
                        // OwnerTypeID.
                        RVisualPotentialAccessRight rVisualPotentialAccessRight = this.m_AllAccessRights.ObservableCollection.FirstOrDefault( ( RVisualPotentialAccessRight visualRight ) => visualRight.AccessRight.ID == current.ID && ( visualRight.AccessRight.TypeID == current.TypeID || visualRight.AccessRight.TypeID == 110M && current.TypeID == 220M ) );
                        if( rVisualPotentialAccessRight != null )
                        {
                            this.m_AllAccessRights.ObservableCollection.Remove( rVisualPotentialAccessRight );
                        }
                    }
                }
                return this.m_AllAccessRights;
            }
            set
            {
                this.m_AllAccessRights = value;
                base.RaisePropertyChanged( () => AllAccessRights );
            }
        }

        public ObservableCollection<RVisualPotentialAccessRight> VisualRightsCollection
        {
            get
            {
                if ( this.m_VisualRightsCollection == null )
                {
                    // Until the first rebuild this is the very instance held by AllAccessRights;
                    // reformAccRightsCollection later replaces it with filtered copies holding the
                    // same item objects, so ticks are shared between both lists.
                    m_VisualRightsCollection = AllAccessRights.ObservableCollection;
                }
                return this.m_VisualRightsCollection;
            }
            set
            {
                this.m_VisualRightsCollection = value;
                base.RaisePropertyChanged( () => VisualRightsCollection );
            }
        }

        public EnableAccessRight EARightFlag
        {
            get
            {
                return this.m_EARightFlag;
            }
            set
            {
                this.m_EARightFlag = value;
                // Rebuilds before notifying, so bindings see the new filter result together with
                // the flag.
                this.reformAccRightsCollection();
                base.RaisePropertyChanged( () => EARightFlag );
            }
        }

        public RVisualPotentialAccessRight SelectedVisualRight
        {
            get
            {
                return this.m_SelectedVisualRight;
            }
            set
            {
                this.m_SelectedVisualRight = value;
                base.RaisePropertyChanged( () => SelectedVisualRight );
            }
        }

        public string ChooseUnchooseAllButtonCaption
        {
            get
            {
                return this.m_ChooseUnchooseAllButtonCaption;
            }
            set
            {
                this.m_ChooseUnchooseAllButtonCaption = value;
                base.RaisePropertyChanged( () => ChooseUnchooseAllButtonCaption );
            }
        }

        public bool EthalonUserAccessFlag
        {
            get
            {
                return this.m_EthalonUserAccessFlag;
            }
            set
            {
                this.m_EthalonUserAccessFlag = value;
                // True selects the tick-all caption and false the clear-all caption, so the button
                // text follows what chooseAll will do next.
                ChooseUnchooseAllButtonCaption = this.m_EthalonUserAccessFlag ? "Отметить всё" : "Снять всё";
                base.RaisePropertyChanged( () => EthalonUserAccessFlag );
            }
        }

        public bool IsWorkModeAccessRightOn
        {
            get
            {
                return this.m_Mode == GroupUserAccessRightsModes.AccessRightOn;
            }
        }

        public ICommand ReformAccRightsCollectionCommand
        {
            get
            {
                // A new command object is built on each read; it only forwards to the private
                // method.
                return new RDelegateCommand( delegate ()
                {
                    this.reformAccRightsCollection();
                } );
            }
        }

        public ICommand ChooseAllCommand
        {
            get
            {
                return new RDelegateCommand( delegate ()
                {
                    this.chooseAll();
                } );
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand( delegate ()
                {
                    this.OnOkCommand();
                } );
            }
        }

        public ICommand CheckUncheckCommand
        {
            get
            {
                // AllAccessRights captures the instance returned at its creation, so every list
                // item calls checkUncheck through that one object.
                return new RDelegateCommand( delegate ()
                {
                    this.checkUncheck();
                } );
            }
        }

        /// <summary>
        /// Picks the next bulk action from the visible ticks: clear when more are ticked than
        /// unticked, otherwise tick. For example, ticks true, false, false give 1 ticked against 2
        /// unticked, so the flag becomes true and chooseAll would tick all three; an empty list
        /// also yields true.
        /// </summary>
        private void resetEthalonFlag()
        {
            bool query = false;
            if ( VisualRightsCollection.Count > 0 )
            {
                query = VisualRightsCollection[0].IsAccessEnabled;
            }
            // query ends as the first item's value when all items agree, or as the first differing
            // value when they do not; with true, false, false it becomes false.
            foreach ( RVisualPotentialAccessRight visualRightItem in VisualRightsCollection )
            {
                bool isAccessEnabled = visualRightItem.IsAccessEnabled;
                if ( query != isAccessEnabled )
                {
                    query = isAccessEnabled;
                    break;
                }
            }

            int cnt = VisualRightsCollection.Where(cur => cur.IsAccessEnabled).Count();
            if (cnt > VisualRightsCollection.Count - cnt)
            {
                EthalonUserAccessFlag = false;
            }
            else
            {
                EthalonUserAccessFlag = true;
            }
            // When every item agrees, the flag is the opposite of that shared value; for mixed
            // lists query differs from the first item and the majority result stands.
            if (VisualRightsCollection.Count>0 && query == VisualRightsCollection[0].IsAccessEnabled)
            {
                EthalonUserAccessFlag = !query;
            }
        }

        /// <summary>
        /// Keeps items whose enabled state equals the EARightFlag value, or all of them for All,
        /// and, when a type other than ID 0 is selected, only items of that type; the result goes
        /// through the setter and the bulk flag is recomputed.
        /// </summary>
        private void reformAccRightsCollection()
        {
            var vrc = new ObservableCollection<RVisualPotentialAccessRight>();
            IEnumerable<RVisualPotentialAccessRight> col = null;
            if (CurrentType == null || CurrentType.ID == 0)
            {
                col = AllAccessRights.ObservableCollection.Where(cur => cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All);
            }
            else
            {
                if (CurrentType != null)
                {
                    col = AllAccessRights.ObservableCollection.Where(cur => cur.TypeID == CurrentType.ID && (cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All));
                }
            }
            foreach (var vr in col)
            {
                vrc.Add(vr);
            }
            VisualRightsCollection = vrc;
            resetEthalonFlag();
        }

        private void reloadVisualRightsCollection()
        {
            // The selected type's ID is switched for a moment (0 to 110, anything else to 0) and
            // the list is rebuilt, then the ID is restored and the list rebuilt again, so the view
            // receives two fresh instances and ends on the real filter. The switch writes into the
            // shared entry of AccessRightsTypes, so the restore must run.
            decimal curId = CurrentType.ID;
            CurrentType.ID = CurrentType.ID == 0 ? 110 : 0;
            reformAccRightsCollection();
            CurrentType.ID = curId;
            reformAccRightsCollection();
        }
 
        private void checkUncheck()
        {
            if (SelectedVisualRight != null)
            {
                // A right is queued for saving when its tick matches the mode, and dropped from
                // the queue when it does not.
                if (SelectedVisualRight.IsAccessEnabled == IsWorkModeAccessRightOn)
                {
                    m_AccessRightsForSave.Add(SelectedVisualRight);
                }
                else
                {
                    m_AccessRightsForSave.Remove(SelectedVisualRight);
                }
            }
        }

        private void chooseAll()
        {
            // The flag is read once before the loop, so every visible item gets the same value.
            bool flag = m_EthalonUserAccessFlag;
            foreach (RVisualPotentialAccessRight visualRightItem in VisualRightsCollection)
            {
                visualRightItem.IsAccessEnabled = flag;
                // Same queuing rule as checkUncheck, but the Contains check keeps a right from
                // being queued twice.
                if (visualRightItem.IsAccessEnabled == IsWorkModeAccessRightOn)
                {
                    if (!m_AccessRightsForSave.Contains(visualRightItem))
                    {
                        m_AccessRightsForSave.Add(visualRightItem);
                    }
                }
                else
                {
                    m_AccessRightsForSave.Remove(visualRightItem);
                }
            }
            reloadVisualRightsCollection();
            resetEthalonFlag();
        }

        protected override void OnOkCommand()
        {
            save();
        }

        private void save()
        {
            // Each owner is saved with its own provider: loading the right records, auditing and
            // saving share one transaction that is committed or rolled back for that owner alone.
            // A failure only shows an error naming the owner, and the loop goes on.
            foreach (IObject owner in m_Owners)
            {
                var prov = REnvironment.Current.SaveProviderPool.GetProvider();
                try
                {
                    var visualSavedCollection = new List<RVisualPotentialAccessRight>();
                    var saveCollection = new List<RObjectAccessRight>();

                    PrepareAllCollectionForProcedureSaveBySavedCollection(visualSavedCollection, saveCollection, owner, prov);
                    SaveAccessRigths(saveCollection, visualSavedCollection, owner, prov);
                    prov.Commit();
                }
                catch(Exception ex)
                {
                    prov.Rollback();
                    ShowErrors(new RGeneralException("Ошибка сохранения прав доступа. Субъект прав доступа: " + ((IName)owner).Name, ex).ErrorCollection);
                }
            }
            // The rights-changed and inclusion-table services run for every owner, including any
            // whose save failed above, followed by one batch of modify events and the base OK
            // handling.
            foreach(IObject owner in m_Owners)
            {
                ReloadNewAccessRights(owner);
            }
            ReloadRoleAndUsersObjectsInBusinessFactory();
            base.OnOkCommand();
        }

        private void ReloadRoleAndUsersObjectsInBusinessFactory()
        {
            // All owners share one transaction here; a failure rolls it back without showing an
            // error.
            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                prov.BeginTransaction(ScriptState);
                foreach (IObject owner in m_Owners)
                {
                    // Any owner that is not an RUser is treated as an RUserRole.
                    if (owner is RUser)
                    {
                        (owner as RUser).RaiseModifyEvent(prov);
                    }
                    else
                    {
                        (owner as RUserRole).RaiseModifyEvent(prov);
                    }
                }
                prov.Commit();
            }
            catch (Exception)
            {
                prov.Rollback();
            }
        }

        /// <summary>
        /// Encodes the queued rights as ID|TypeID pairs joined by semicolons, type 110 entries in
        /// one string and all others in the other. It then loads through the adapter the right
        /// records for this owner and mode, 1 for grant and 0 for revoke. For example, whole-number
        /// items (5, 110), (7, 40) and (9, 40) give "5|110" and "7|40;9|40".
        /// </summary>
        private RUserAccessRights prepareAccessRightsSavedCollection(IObject owner, IRSaveProvider prov)
        {
            var roles = new List<string>();
            var right = new List<string>();
            // The same queue feeds every owner, so all owners receive the same set of rights.
            foreach (RVisualPotentialAccessRight visualRightItem in m_AccessRightsForSave)
            {
                if (visualRightItem.TypeID == 110M)
                {
                    roles.Add(visualRightItem.ID.ToString() + "|" + (110M).ToString());
                }
                else
                {
                    right.Add(visualRightItem.ID.ToString() + "|" + visualRightItem.TypeID.ToString());
                }
            }

            var adapter = new RGetAccessRightsForSaveAdapter(owner.ID, (decimal)(this.IsWorkModeAccessRightOn ? 1 : 0),
                                                             string.Join(";", roles), string.Join(";", right));
            var saveRights = new RUserAccessRights(owner) { Adapter = adapter };
            // Loading runs on the owner's provider before auditAccessRights begins its
            // transaction.
            saveRights.Load(prov);
            return saveRights;
        }

        private void PrepareAllCollectionForProcedureSaveBySavedCollection(List<RVisualPotentialAccessRight> visColl, List<RObjectAccessRight> savedColl, IObject owner, IRSaveProvider prov)
        {
            var saveRightsCollection = prepareAccessRightsSavedCollection(owner, prov);
            foreach (RObjectAccessRight saveRight in saveRightsCollection)
            {
                // Owner fields are overwritten from the owner; owner type 220 is stored as 110,
                // and any other type as is.
                saveRight.OwnerID = owner.ID;
                saveRight.OwnerTypeID = ( owner.TypeID != 220 ? owner.TypeID : 110 );
                // Grant mode marks each record new, revoke mode marks it deleted.
                if (m_Mode == GroupUserAccessRightsModes.AccessRightOn)
                    saveRight.New = true;
                else
                    saveRight.Deleted = true;
                // The first visual item with the same linked ID and type supplies the names for
                // the audit; a record with no match adds nothing to visColl.
                foreach (var allTypeItem in AllAccessRights.ObservableCollection)
                {
                    if (allTypeItem.ID == saveRight.LinkedObjectID && allTypeItem.TypeID == saveRight.LinkedObjectTypeID)
                    {
                        visColl.Add(allTypeItem);
                        break;
                    }
                }
                savedColl.Add(saveRight);
            }
        }

        private void SaveAccessRigths(List<RObjectAccessRight> saveCollection, List<RVisualPotentialAccessRight> visualSavedCollection, IObject owner, IRSaveProvider prov)
        {
            var usr = owner as RUser;
            var role = owner as RUserRole;
            // Auditing comes first because it begins the transaction and adds the records to the
            // owner's Rights, so they are on the owner before Save runs.
            auditAccessRights(prov, saveCollection, visualSavedCollection, owner);
            // An owner that is not an RUser is saved as an RUserRole.
            if (usr != null)
            {
                usr.Save(prov);
            }
            else
            {
                role.Save(prov);
            }
            prov.HistoryObjects.Add(owner);
        }

        private void auditAccessRights(IRSaveProvider prov, List<RObjectAccessRight> saveCollection, List<RVisualPotentialAccessRight> visualSavedCollection, IObject owner)
        {
            RUser usr = owner as RUser;
            RUserRole role = owner as RUserRole;

            // The transaction begun here is the one save commits or rolls back after
            // SaveAccessRigths returns.
            prov.BeginTransaction(ScriptState);
            var doc = new XmlDocument();
            // The audit text is an XML document: a UsersAccessRights root with Description, Owner
            // and Header texts and an Objects element that gets one Object, with TypeName and
            // Name, per saved record.
            XmlElement rootAccessRights = doc.CreateElement("UsersAccessRights");
            doc.AppendChild(rootAccessRights);
            XmlElement description = doc.CreateElement("Description");
            description.InnerText = "Аудит смены прав доступа.";
            XmlElement ownerElement = doc.CreateElement("Owner");
            ownerElement.InnerText = "Пользователь - " + ((IName)owner).Name;
            XmlElement header = doc.CreateElement("Header");
            header.InnerText = " Объекты:";
            XmlElement objects = doc.CreateElement("Objects");
            rootAccessRights.AppendChild(description);
            rootAccessRights.AppendChild(ownerElement);
            rootAccessRights.AppendChild(header);
            rootAccessRights.AppendChild(objects);

            foreach (RObjectAccessRight saveRight in saveCollection)
            {
                if (usr != null)
                {
                    usr.Rights.Add(saveRight);
                }
                else
                {
                    role.Rights.Add(saveRight);
                }

                // The visual item is found by linked type and ID, the same pair used when
                // visualSavedCollection was filled.
                RVisualPotentialAccessRight rightObj = visualSavedCollection.FirstOrDefault(cur => cur.TypeID == saveRight.LinkedObjectTypeID && cur.ID == saveRight.LinkedObjectID);
                XmlElement currentObj = doc.CreateElement("Object");
                XmlElement currentObjType = doc.CreateElement("TypeName");
                currentObjType.InnerText = rightObj.TypeName;
                currentObj.AppendChild(currentObjType);
                XmlElement currentObjName = doc.CreateElement("Name");
                currentObjName.InnerText = rightObj.Name;
                currentObj.AppendChild(currentObjName);
                objects.AppendChild(currentObj);
            }

            var mgr = new RAuditManager();
            // The whole XML string becomes the audit comment, and the audit is written through
            // ScriptState without attached objects.
            mgr.SetAuditComment(doc.InnerXml);
            mgr.AuditWithoutObjects(ScriptState);
        }

        /// <summary>
        /// Runs two services for the owner, each on its own provider and transaction; a failure in
        /// the first is rolled back and shown, and the second still runs.
        /// </summary>
        private void ReloadNewAccessRights(IObject owner)
        {
            RUser usr = owner as RUser;
            RUserRole role = owner as RUserRole;
            var prov = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                prov.BeginTransaction(ScriptState);
                var exUserRightsChanged = usr != null ? new UserRightsChangedService((IUser)usr) : new UserRightsChangedService((IUserRole)role);
                exUserRightsChanged.Execute(prov);
                prov.Commit();
            }
            catch (Exception ex)
            {
                prov.Rollback();
                ShowErrors(ex);
            }

            IRSaveProvider inclusionProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                inclusionProvider.BeginTransaction(ScriptState);
                var inclusionTableService = usr != null ? new InitRolesInclusionTableService((IUser)usr) : new InitRolesInclusionTableService((IUserRole)role);
                inclusionTableService.Execute(inclusionProvider);
                inclusionProvider.Commit();
            }
            catch (Exception ex)
            {
                inclusionProvider.Rollback();
                ShowErrors(ex);
            }
        }
    }
}
