/*
 * Holds a copy of a client's person data that is loaded, saved and deleted through the H_PERSON
 * stored procedures named in the class attributes, with identity documents, contact details and
 * addresses kept in lazily loaded child collections. GetHistoricalClient builds a copy by running
 * a clone service inside a transaction that is always rolled back, then marks the result New so
 * that the next save inserts it. VirtSave writes the person row first so its ID can be stamped as
 * CutOfHistory on new children, then saves each child collection and gathers warning-only errors
 * into one exception thrown at the end. SaveInVirtualTables writes the same data into a separate
 * set of virtual tables under an ID kept in VirtualSaveHTID between calls. The cached list of
 * active identity documents is reset whenever the document collection or an item's Deleted flag
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;

using QUARATOR.Business.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Services;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// The attributes bind properties to stored procedure parameters: New goes in as p_bNew and
    /// TypeID as p_nType, while ID goes in as P_nHTID on load but as the InputOutput p_nHTID on
    /// save, so the save procedure can hand an ID back into the object that VirtSave then uses for
    /// CutOfHistory.
    /// </summary>
    [RLoadProcedure("H_PERSON.getPersonCRS", ThisOnly = true)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.OraInteger)]
    [RDeleteProcedure("H_PERSON.deletePerson", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("P_nHTID", "p_nHTID", "ID",
                         LoadOraType = DbParameterType.OraInteger, LoadDirection = System.Data.ParameterDirection.Input,
                         SavedOraType = DbParameterType.OraInteger, SavedDirection = System.Data.ParameterDirection.InputOutput
    )]
    [RSavedClassProperty("", "p_nType", "TypeID", SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.OraInteger)]
    [RSavedProcedure("H_PERSON.savePerson", CallLoad=false, ThisOnly=true)]
    public class RHistoricalClient : RBaseClient, INatural
    {
        #region VirtualSaveHTID
        /// <summary>
        /// ID under which SaveInVirtualTables writes rows; zero means none has been chosen yet, and
        /// the value is kept across calls so repeated virtual saves reuse it.
        /// </summary>
        private decimal VirtualSaveHTID = 0;
        #endregion
        #region clearH_ClientSRV
        /// <summary>
        /// Static, so one clear service is created lazily and then reused by every instance through
        /// ClearVirtualTables.
        /// </summary>
        private static ClearVirtualH_ClientService clearH_ClientSRV = null;
        #endregion

        public RHistoricalClient()
        {
            // Each constructor runs Initialization so the default type, load-failure mode and
            // citizenship are set however the object is built.
            Initialization();
        }

        public RHistoricalClient(bool bNew)
            : base(bNew)
        {
            Initialization();
        }

        public RHistoricalClient(decimal p_nID, long p_nTypeID)
            : base(p_nID, p_nTypeID)
        {
            Initialization();
        }

        /// <summary>
        /// Sets defaults before the base initialization runs: TypeID becomes 613 only when it is
        /// still zero, so a type passed to the constructor is kept.
        /// </summary>
        protected override void Initialization()
        {
            if (TypeID == 0)
            {
                TypeID = 613L;
            }
            // With false here, VirtLoad rethrows any load failure unless a caller sets the flag to
            // true afterwards.
            IsCreateNewIfLoadFail = false;

            // Citizenship is reset to the resident country on every initialization, including when
            // an existing ID is given.
            Citizenship = RCountry.ResidentCountry;

            base.Initialization();
        }

        #region GetClient

        /// <summary>
        /// Runs the clone service for the given client ID and reads the result back inside the same
        /// transaction, so the cloned rows are visible only until the rollback.
        /// </summary>
        public static RHistoricalClient GetHistoricalClient(decimal p_nCLID)
        {
            RHistoricalClient retClient = null;
            using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RClonePersonService serv = new RClonePersonService(p_nCLID);
                connection.BeginTransaction();
                try
                {
                    // The service writes the clone on this connection; HistoricalClient is the
                    // object it produces from those rows.
                    serv.Execute(connection);
                    retClient = serv.HistoricalClient;
                    retClient.Load();
                    // Count() on each collection forces its lazy getter to load now, while the
                    // uncommitted clone rows still exist; after the rollback they could no longer
                    // be read.
                    retClient.IdentDocs.Count();
                    retClient.Addresses.Count();
                    retClient.ContactInfoCollection.Count();
                }
                finally
                {
                    // Rolled back in every case, success or exception, so the clone never stays in
                    // the database; an exception still propagates out of the method.
                    connection.Rollback();
                }
            }
            // Marking the loaded copy New makes OnNewChanged flag its children as New as well, so
            // a later save inserts all of them.
            retClient.New = true;
            return retClient;
        }

        /// <summary>
        /// Loads the person row and then touches each child collection so all three are loaded up
        /// front rather than on first access.
        /// </summary>
        public virtual void LoadAll()
        {
            base.Load();
            Addresses.Count();
            IdentDocs.Count();
            ContactInfoCollection.Count();
        }

        #endregion

        #region Переопределения процедур


        #region OnNewChanged

        /// <summary>
        /// When New changes on a loaded object, the flag is copied onto child items, but only when
        /// New is true; setting it back to false leaves the children as they are.
        /// </summary>
        protected override void OnNewChanged()
        {
            base.OnNewChanged();
            if (IsLoad)
            {
                // Reading IdentDocs through the property creates and loads the collection if it
                // was not built yet, so the loop below then walks that loaded field.
                if (IdentDocs != null && New)
                {
                    foreach (RHistoricalClientIdentDoc item in objHistoricalClientIdentDocs)
                    {
                        item.New = this.New;
                    }
                }
                if (ContactInfoCollection != null && New)
                {
                    foreach (RHistoricalContactInfo item in objHistoricalContactInfoCollection)
                    {
                        // Only contact items that already have a positive ID are flagged; items
                        // without an ID are left alone.
                        if (item.ID > 0) item.New = this.New;
                    }
                }
                if (Addresses != null && New)
                {
                    foreach (RHistoricalAddress item in objHistoricalAddresses)
                    {
                        item.New = this.New;
                    }
                }
            }
        }

        #endregion

        #region IdentDocs_CollectionChanged

        /// <summary>
        /// Keeps a PropertyChanged handler attached to each document in the collection: added items
        /// are subscribed and removed items unsubscribed, so Deleted flags on current items keep
        /// resetting the cache.
        /// </summary>
        void IdentDocs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RHistoricalClientIdentDoc item in e.NewItems)
                {
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IdentDoc_PropertyChanged);
                }
            }
            if (e.OldItems != null)
            {
                foreach (RHistoricalClientIdentDoc item in e.OldItems)
                {
                    item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(IdentDoc_PropertyChanged);
                }
            }

            // Dropping the cached list makes the next read of ActiveIdentDocs rebuild it from the
            // current documents.
            objActiveIdentDocList = null;
            RaisePropertyChanged(() => this.ActiveIdentDocs);
        }


        /// <summary>
        /// Only a change of the Deleted property resets the active-documents cache; other property
        /// changes on a document leave it as it is.
        /// </summary>
        void IdentDoc_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == RObject.PropertyName.Deleted)
            {
                objActiveIdentDocList = null;
                RaisePropertyChanged(() => this.ActiveIdentDocs);
            }
        }

        #endregion


        #region VirtLoad
        /// <summary>
        /// When loading fails and IsCreateNewIfLoadFail is true, the exception is swallowed and the
        /// object is turned into a new one; otherwise the original exception is rethrown unchanged.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            try
            {
                base.VirtLoad(pConnection);
            }
            catch
            {
                if (IsCreateNewIfLoadFail)
                    this.New = true; //create new!!!
                else
                    throw;
            }

        }
        #endregion

        #region VirtSave

        /// <summary>
        /// Saves the person row and then each child collection on the same connection, continuing
        /// past warning-only errors and throwing them all together at the end.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection retErrors = new RErrorCollection();

            // The person row is written only if it is new or changed; an unchanged person still
            // has its child collections saved below.
            if (New || Changed)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    // Warnings are collected so the remaining saves still run; any real error
                    // stops the save at once.
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        retErrors.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }

            #region IdentDocs

            // The fields are checked rather than the properties, so collections that were never
            // accessed are not loaded just to be saved.
            if (objHistoricalClientIdentDocs != null)
            {
                if (New)
                {
                    foreach (RHistoricalClientIdentDoc item in objHistoricalClientIdentDocs)
                    {
                        // Runs after the base save, so ID holds the value returned by the save
                        // procedure for a new row; each document is then tied to that row.
                        item.CutOfHistory = this.ID;
                    }
                }
                try
                {
                    objHistoricalClientIdentDocs.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        retErrors.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }

            #endregion

            #region ContactInfos
            if (objHistoricalContactInfoCollection != null)
            {
                if (New)
                {
                    foreach (RHistoricalContactInfo item in objHistoricalContactInfoCollection)
                    { if (item.Changed || item.New) item.CutOfHistory = this.ID; }
                }
                try
                {
                    objHistoricalContactInfoCollection.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        retErrors.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }
            #endregion

            #region Addreses

            if (objHistoricalAddresses != null)
            {
                if (New)
                {
                    foreach (RHistoricalAddress item in objHistoricalAddresses)
                    {
                        item.CutOfHistory = this.ID;
                    }
                }
                try
                {
                    objHistoricalAddresses.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        retErrors.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }
            #endregion

            // For example, if the person row and the address save each raise only warnings, both
            // sets are merged here into one exception thrown after all saves have finished.
            if (!retErrors.IsEmpty)
                throw new RGeneralException(retErrors);


        }

        #endregion
        #region Validate

        /// <summary>
        /// Проверяет корректность свойств объекта.
        /// Если объект содержит некорректные данные
        /// - генерируется исключение RGeneralException, с деталями ошибки.
        /// </summary>
        /// <remarks>
        /// Не должно изменять свойства объекта!!!
        /// </remarks>
        new public void Validate()
        {
            // Every missing required contact type adds its own error, so with two required types
            // and neither filled in, the single exception thrown at the end carries two errors.
            RErrorCollection ret = new RErrorCollection();
            if (ContactInfoTypes.Count > 0)
            {//Если должны быть контактные данные
                RHistoricalContactInfo contactInfo = null;
                foreach (RContactInfoType item in ContactInfoTypes)
                {//Проверяем все обязательные
                    if (item.IsRequired)
                    {//Если контактная информация обязательна - проверяем.
                        contactInfo = ContactInfoCollection.FindByContactInfoType(item);
                        //Если контактной информации нет, или задано пустое значение
                        if (contactInfo == null || (contactInfo != null && (contactInfo.Value == null || contactInfo.Value == String.Empty)))
                            ret.Add(new RGeneralException(@"Не задано значение контактной информации типа '" + item.Name + @"'"));
                    }

                }
            }

            if (!ret.IsEmpty)
                throw new RGeneralException(ret);
        }
        #endregion

        #region GetRClientFullAddress

        /// <summary>
        /// Builds the address from the linked client ID rather than from this object's own
        /// addresses; with ClientId zero it returns an empty string without calling the service.
        /// </summary>
        public string GetRClientFullAddress()
        {
            string ret = String.Empty;
            if (ClientId != 0)
            {
                RClient objNewClient = new RClient(ClientId, 8L);
                RGetPersonFullAddressService objGetFullAddress = new RGetPersonFullAddressService(objNewClient);
                objGetFullAddress.Execute();
                ret = objGetFullAddress.ResultAddress;
            }
            return ret;
        }

        #endregion
        #region GetFullAddress
        /// <summary>
        /// Picks the first address type present in the order Registration, Fact, Postal and formats
        /// that address with the AddressLine1 template; for example, with only Fact and Postal
        /// addresses the Fact one is used, and with none of the three the result is empty.
        /// </summary>
        public override string GetFullAddress()
        {
            string ret = String.Empty;
            decimal addressType = 0;

            // Reading Addresses here loads the collection if it has not been loaded yet.
            if (addressType == 0 && Addresses.FindByAddressType((decimal)AddressType.AddressTypeID.Registration) != null)
            {
                addressType = (decimal)AddressType.AddressTypeID.Registration;
            }
            if (addressType == 0 && Addresses.FindByAddressType((decimal)AddressType.AddressTypeID.Fact) != null)
            {
                addressType = (decimal)AddressType.AddressTypeID.Fact;
            }
            if (addressType == 0 && Addresses.FindByAddressType((decimal)AddressType.AddressTypeID.Postal) != null)
            {
                addressType = (decimal)AddressType.AddressTypeID.Postal;
            }

            if (addressType != 0)
            {
                RHistoricalAddress address = Addresses.FindByAddressType(addressType);
                ret = address.GetNonSavedAddressByTemplate((decimal)QUARATOR.Business.Address.AddressTemplate.AddressTemplateID.AddressLine1);
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Writes this person and its children into the virtual tables under one ID and returns
        /// that ID. Passing a list saves exactly those items, while null saves every non-deleted
        /// item of the object's own collection; an empty list saves none of that kind.
        /// </summary>
        public decimal SaveInVirtualTables(IRSaveProvider provider, bool doClear = true, List<RHistoricalClientIdentDoc> documents = null, List<RHistoricalAddress> addresses = null, List<RHistoricalContactInfo> contacts = null)
        {
            // Clearing first empties the virtual tables, so by default only the rows written by
            // this call remain.
            if (doClear)
                ClearVirtualTables(provider);

            // Once the object has a real ID, it replaces any ID kept from an earlier call; for
            // example, a kept value of 57 gives way to an ID of 100 after the object is saved.
            if (VirtualSaveHTID != 0 && ID != 0)
            {
                VirtualSaveHTID = ID;
            }
            if (VirtualSaveHTID == 0)
            {
                // An object without an ID gets a fresh ID from GetH_ClientHTIDService; because the
                // value is kept, later calls reuse it as long as ID stays zero.
                if (ID == 0)
                {
                    GetH_ClientHTIDService serv = new GetH_ClientHTIDService();
                    serv.Execute();
                    VirtualSaveHTID = serv.Result;
                }
                else
                    VirtualSaveHTID = ID;
            }

            // The person row is written before the children, each of which is saved under the same
            // ID.
            SaveVirtualH_N31Service procH_N31 = new SaveVirtualH_N31Service(this, VirtualSaveHTID);
            procH_N31.Execute(provider);

            if ((documents != null))
            {
                foreach (RHistoricalClientIdentDoc item in documents)
                {
                    item.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            else
            {
                foreach (RHistoricalClientIdentDoc item in IdentDocs.Where(p => !p.Deleted))
                {
                    item.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }

            if ((addresses != null))
            {
                foreach (RHistoricalAddress item in addresses)
                {
                    item.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            else
            {
                foreach (RHistoricalAddress item in Addresses.Where(p => !p.Deleted))
                {
                    item.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }

            if ((contacts != null))
            {
                foreach (RHistoricalContactInfo item in contacts)
                {
                    item.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }
            else
            {
                foreach (RHistoricalContactInfo item in ContactInfoCollection.Where(p => !p.Deleted))
                {
                    item.SaveInVirtualTables(provider, VirtualSaveHTID);
                }
            }

            return VirtualSaveHTID;
        }

        /// <summary>
        /// Runs the shared clear service on the given provider, creating it on first use.
        /// </summary>
        public static void ClearVirtualTables(IRSaveProvider provider)
        {
            if (clearH_ClientSRV == null)
            {
                clearH_ClientSRV = new ClearVirtualH_ClientService();
            }
            clearH_ClientSRV.Execute(provider);
        }

        #endregion

        #region Properties

        #region ClientId
        /// <summary>
        /// The attribute binds this property to column n31clid and parameter p_nCLID; the getter
        /// calls CheckLoad before returning the value.
        /// </summary>
        [RSavedProperty("n31clid", "p_nCLID")]
        public decimal ClientId
        {
            get
            {
                CheckLoad();
                return nClientId;
            }
            private set
            {
                nClientId = value;
                RaisePropertyChanged(() => this.ClientId as object);
            }
        }
        #endregion

        #region Client

        RClient objClient = null;
        /// <summary>
        /// Fetched on first read through the business object factory using ClientId and cached
        /// afterwards; with ClientId zero it stays null unless a value is set directly.
        /// </summary>
        public RClient Client
        {
            get
            {
                CheckLoad();
                if (objClient == null && ClientId != 0)
                {
                    objClient = RBusinessObjectFactory.Current.GetObject(ClientId, typeof(RClient)) as RClient;
                }
                return objClient;
            }
            set
            {
                objClient = value;
                RaisePropertyChanged(() => this.Client);
            }
        }

        #endregion

        #region IdentDocs

        private RHistoricalClientIdentDocCollection objHistoricalClientIdentDocs = null;

        /// <summary>
        /// Built on first access: the field is assigned before the handler is attached, so reading
        /// IdentDocs again inside this block returns that field instead of building a second
        /// collection, and the documents are loaded after the handler is in place.
        /// </summary>
        public RHistoricalClientIdentDocCollection IdentDocs
        {
            get
            {
                if (objHistoricalClientIdentDocs == null)
                {
                    objHistoricalClientIdentDocs = new RHistoricalClientIdentDocCollection(this);
                    IdentDocs.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(IdentDocs_CollectionChanged);

                    objHistoricalClientIdentDocs.Load();

                }
                return objHistoricalClientIdentDocs;
            }
        }
        #endregion

        #region ContactInfoCollection

        private RHistoricalContactInfoCollection objHistoricalContactInfoCollection = null;
        /// <summary>
        /// Built on first access from ClientId, TypeID and this object's ID as they stand at that
        /// moment; later changes to those values do not rebuild it, and the setter replaces it as
        /// given.
        /// </summary>
        public RHistoricalContactInfoCollection ContactInfoCollection
        {
            get
            {
                if (objHistoricalContactInfoCollection == null)
                {
                    objHistoricalContactInfoCollection = new RHistoricalContactInfoCollection(new RObject(ClientId, TypeID, string.Empty), this.ID, false); 
                    objHistoricalContactInfoCollection.Load();
                }
                return objHistoricalContactInfoCollection;
            }
            set
            {
                objHistoricalContactInfoCollection = value;
            }
        }
        private decimal nClientId = 0;

        #endregion

        #region Addresses

        private RHistoricalAddressCollection objHistoricalAddresses = null;
        /// <summary>
        /// Same lazy pattern as the contact collection: the key values are taken at first access
        /// and the setter replaces the collection as given.
        /// </summary>
        public RHistoricalAddressCollection Addresses
        {
            get
            {
                if (objHistoricalAddresses == null)
                {
                    objHistoricalAddresses = new RHistoricalAddressCollection(new RObject(ClientId, TypeID, string.Empty), this.ID);
                    objHistoricalAddresses.Load();
                }
                return objHistoricalAddresses;
            }
            set
            {
                objHistoricalAddresses = value;
            }
        }

        #endregion

        #region ActiveIdentDocs

        RHistoricalClientIdentDocCollection objActiveIdentDocList = null;

        /// <summary>
        /// Cached filter over IdentDocs that keeps active, non-deleted documents whose type is not
        /// an internal service document; the cache is reset only by the two change handlers above.
        /// </summary>
        public RHistoricalClientIdentDocCollection ActiveIdentDocs
        {
            get
            {
                if (objActiveIdentDocList == null)
                {
                    var filter = from entry in IdentDocs
                                 where entry.IsActive == true && entry.Deleted == false && entry.Type.IsInternalServiceDocument == false
                                 select entry;
                    objActiveIdentDocList = new RHistoricalClientIdentDocCollection(filter);
                }
                return objActiveIdentDocList;
            }
        }

        #endregion

        #region ClientIdentifyActiveIdentDocs

        RHistoricalClientIdentDocCollection objActiveForClientIdentDocList = null;

        /// <summary>
        /// Rebuilt on every read from ActiveIdentDocs, keeping documents whose type is marked for
        /// client identification; the field only holds the last list returned.
        /// </summary>
        public RHistoricalClientIdentDocCollection ClientIdentifyActiveIdentDocs
        {
            get
            {
                var filter = from entry in ActiveIdentDocs
                             where entry.Type.ForClientIdent == true
                             select entry;
                objActiveForClientIdentDocList = new RHistoricalClientIdentDocCollection(filter);
                return objActiveForClientIdentDocList;
            }
        }

        #endregion

        #region MakeAgreeActiveIdentDocs

        RHistoricalClientIdentDocCollection objActiveForMakeAgreeIdentDocList = null;

        /// <summary>
        /// Rebuilt on every read from ActiveIdentDocs, keeping documents whose type has
        /// ForMakeAgree set.
        /// </summary>
        public RHistoricalClientIdentDocCollection MakeAgreeActiveIdentDocs
        {
            get
            {
                var filter = from entry in ActiveIdentDocs
                             where entry.Type.ForMakeAgree == true
                             select entry;
                objActiveForMakeAgreeIdentDocList = new RHistoricalClientIdentDocCollection(filter);
                return objActiveForMakeAgreeIdentDocList;
            }
        }

        #endregion


        #region IsCreateNewIfLoadFail
        private bool bCreateNewIfLoadFail;
        public bool IsCreateNewIfLoadFail
        {
            get
            {
                return bCreateNewIfLoadFail;
            }
            set
            {
                bCreateNewIfLoadFail = value;
            }
        }
        #endregion

        #region ScheduleCollection

        /// <summary>
        /// Always null for this class.
        /// </summary>
        public QUARATOR.Business.Schedule.IObjectScheduleCollection ScheduleCollection
        {
            get { return null; }
        }

        #endregion

        #region NeedToSave
        /// <summary>
        /// If the base reports no need to save, checks only the child collections that have already
        /// been built, so reading this property never triggers their lazy loading.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool ret = base.NeedToSave;
                if (!ret)
                {
                    if ((objHistoricalClientIdentDocs != null) && ((RHistoricalClientIdentDocCollection)IdentDocs).Changed)
                        return true;

                    if ((objHistoricalContactInfoCollection != null) && (ContactInfoCollection).Changed)
                        return true;

                    if ((objHistoricalAddresses != null) && (Addresses).Changed)
                        return true;
                }
                return ret;
            }
        }

        #endregion

        #region Snils

        public string Snils
        {
            get
            {
                // Takes the first identity document whose type is SNILS. Returns an empty string
                // when there is none.
                var doc = (from d in IdentDocs
                           where d.Type.ID == (decimal)WellKnownClientIdentDocTypes.Snils
                           select d).FirstOrDefault();
                if (doc != null)
                {
                    // The number is read through the INaturalIdentDoc interface of the found
                    // document.
                    return (doc as INaturalIdentDoc).Number;
                }
                return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Interface implementations

        #region QUARATOR.Business.Address.IObjectWithAddresses Members

        /// <summary>
        /// Returns a new list each time, so adding to or removing from it does not change the
        /// address collection.
        /// </summary>
        ICollection<IAddress> IObjectWithAddresses.Addresses
        {
            get { return new List<IAddress>(Addresses); }
        }

        #endregion

        #region INatural Members

        /// <summary>
        /// Each INatural collection view below is a fresh List copied from the matching property,
        /// so changes to the returned list do not reach this object.
        /// </summary>
        ICollection<INaturalIdentDoc> INatural.IdentDocs
        {
            get
            {
                return new List<INaturalIdentDoc>(IdentDocs);
            }
        }
        ICollection<INaturalIdentDoc> INatural.ActiveIdentDocs
        {
            get
            {
                return new List<INaturalIdentDoc>(ActiveIdentDocs);
            }
        }

        ICollection<INaturalIdentDoc> INatural.MakeAgreeActiveIdentDocs
        {
            get
            {
                return new List<INaturalIdentDoc>(MakeAgreeActiveIdentDocs);
            }
        }

        ICollection<INaturalIdentDoc> INatural.ClientIdentifyActiveIdentDocs
        {
            get
            {
                return new List<INaturalIdentDoc>(ClientIdentifyActiveIdentDocs);
            }
        }

        IContactInfoCollection IObjectWithContactInfo.ContactInfoCollection
        {
            get
            {
                // Builds a new contact collection for this object and fills it with the current
                // historical contact items.
                RContactInfoCollection ret = new RContactInfoCollection(this, false);
                foreach (RHistoricalContactInfo item in ContactInfoCollection)
                {
                    ret.Add(item);
                }
                return ret;
            }
        }

        ICountry INatural.Citizenship
        {
            get
            {
                return Citizenship as ICountry;
            }
        }

        /// <summary>
        /// Creates the document from the given type, which must be an RClientIdentDocType or the
        /// cast throws, then adds it through IdentDocs, loading that collection first if needed.
        /// </summary>
        INaturalIdentDoc INatural.AddNewIdentDoc(INaturalIdentDocType p_objTypicalIdentDoc, bool p_bIsActive)
        {
            var ret = new RHistoricalClientIdentDoc();
            ret.Create((RClientIdentDocType)p_objTypicalIdentDoc, p_bIsActive, this);

            IdentDocs.Add(ret);

            return ret;
        }

        #endregion

        #region Finmon

        /// <summary>
        /// Always null; the two lists below are new and empty on every read.
        /// </summary>
        public global::QUARATOR.FinancialMonitoring.IStoplistMatchesList StoplistMatches
        {
            get { return null; }
        }

        public System.Collections.Generic.IList<global::QUARATOR.FinancialMonitoring.IStoplist> Stoplists
        {
            get { return new List<global::QUARATOR.FinancialMonitoring.IStoplist>(); }
        }

        public System.Collections.Generic.IList<global::QUARATOR.FinancialMonitoring.IStoplistEntry> StoplistEntries
        {
            get { return new List<global::QUARATOR.FinancialMonitoring.IStoplistEntry>(); }
        }

        #endregion

        #endregion

    }
}
