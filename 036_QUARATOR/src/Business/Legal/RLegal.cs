/*
 * Models a live legal entity whose addresses, contacts, post persons and payment templates are
 * saved together with it. Child collections are created on first access and loaded only when the
 * entity is not new, and NeedToSave looks only at collections that already exist. VirtSave assigns
 * a missing ID, writes the children, then records or removes the entity as a bank department
 * through SaveLegalAsDepartment or DeleteLegalAsDepartment. It then writes the entity itself and
 * adds it to the provider's HistoryObjects. Stoplist matches come from a manager resolved through
 * the service locator and are cached after the first read.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.Logging;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Data.Attributes;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Globalization;
using QUARATOR.Unity.Core;

#endregion

namespace QUARATOR.Business.Legal
{
    public class RLegal: RBaseLegal, ILegal, IClientInStoplist
    {
        #region Virt Members
        RAddressCollection _mAddresses;

        RContactInfoCollection _mContacts;

        /// <summary>
        /// Unlike the other children, this collection is a public field that nothing here creates,
        /// so it is checked and saved only when something has assigned it.
        /// </summary>
        public RLegalPostPersonCollection PostPersons;

        RCollection<IRetailPaymentTemplate> _mPaymentTemplates;

        IClientStoplistInfo _mClientStoplistInfo;

        IClientStoplistInfoManager _mClientStoplistInfoManager;

        /// <summary>
        /// Caches the matches; the field is null until StoplistMatches is first read.
        /// </summary>
        IStoplistMatchesList _mStoplistMatches;
        #endregion
        #region Properties
        public RAddressCollection Addresses
        {
            get
            {
                if (_mAddresses == null)
                {
                    // The collection is bound to this entity and loaded from storage only when the
                    // entity is not new.
                    _mAddresses = new RAddressCollection(this);
                    if (!New)
                    {
                        _mAddresses.Load();
                    }
                   
                }
                return _mAddresses;
            }
        }

        public RContactInfoCollection Contacts
        {
            get
            {
                if (_mContacts == null)
                {
                    _mContacts = new RContactInfoCollection(this, false);
                    if (!New)
                    {
                        _mContacts.Load();
                    }
                   
                }
                return _mContacts;
            }
        }

        public RCollection<IRetailPaymentTemplate> PaymentTemplates
        {
            get
            {
                if (_mPaymentTemplates == null)
                {
                    // CheckLoad runs before the collection is built. If the factory returns null
                    // or an object that is not an IPaymentTemplateCollection, the field stays
                    // null, the property returns null, and creation is tried again on the next
                    // read.
                    CheckLoad();
                    IPaymentTemplateCollection paymentTemplates = RBusinessObjectFactory.Current.CreateObject(typeof(IPaymentTemplateCollection)) as IPaymentTemplateCollection;

                    if (paymentTemplates!=null)
                    {
                        
                        paymentTemplates.Owner = this;
                        // The cast throws if the factory's object is not an RCollection of
                        // IRetailPaymentTemplate.
                        _mPaymentTemplates = (RCollection<IRetailPaymentTemplate>)paymentTemplates;
                        
                    }
                    if (!New && _mPaymentTemplates != null)
                    {
                        _mPaymentTemplates.Load();
                    }
                   
                }
                return _mPaymentTemplates;
            }
        }
        #endregion
        #region Constructors
        public RLegal()
            : base()
        {
        }

        public RLegal(bool bNew) :
            base(bNew)
        {
        }


        public RLegal(decimal p_nID, long p_nTypeID) :
            base(p_nID, p_nTypeID)
        {
        }

        public RLegal(RObject p_obj) :
            base(p_obj)
        {
        }

        #endregion
        #region NeedToSave
        public override bool NeedToSave
        {
            get
            {
                // Collections that were never read are null and so count as unchanged.
                if (base.NeedToSave) return true;
                if (_mAddresses != null && _mAddresses.Changed) return true;
                if (_mContacts != null && _mContacts.Changed) return true;
                if (PostPersons != null && PostPersons.Changed) return true;
                if (_mPaymentTemplates != null && _mPaymentTemplates.Changed) return true;
                return false;
            }
        }
        #endregion
        #region Virt Save

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection allwarnings = new RErrorCollection();

            // Bank is kept only when IsCategoryFin is true and Client only when IsCategoryInd is
            // true; otherwise they are cleared before anything is written.
            if (!IsCategoryFin)
            {
              Bank = null;
            }

            if (!IsCategoryInd)
            {
                Client = null;
            }
            // A new entity gets its ID from GetLegalObjectIdAdapter, which sends EmptyID and reads
            // the assigned value back, before any child is saved.
            if (this.ID == RObject.EmptyID)
            {
                GetLegalObjectIdAdapter service= new GetLegalObjectIdAdapter();
                service.Execute();
                this.ID = service.Ident;
            }
            // Each non-empty child collection is saved before the entity. Errors holding only
            // warnings go to allwarnings and saving continues, while any other RGeneralException
            // is rethrown.
            if (_mAddresses != null && (_mAddresses.Count) > 0)
            {
                try
                {
                    _mAddresses.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            if (_mContacts != null && (_mContacts.Count) > 0)
            {
                try
                {
                    _mContacts.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            if (PostPersons != null && (PostPersons.Count) > 0)
            {
                try
                {
                    PostPersons.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            if (_mPaymentTemplates != null && (_mPaymentTemplates.Count) > 0)
            {
                try
                {
                    _mPaymentTemplates.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // A calculation agent is recorded as a department built from BankDepartment. With no
            // Bank, the bank code is EmptyID; with no parent department, its own ID is sent as the
            // parent, so department 7 without a parent sends 7 for both.
            if (IsCalculationAgent)
            {
                SaveLegalAsDepartment s = new SaveLegalAsDepartment(ID);
                s.Owid = BankDepartment.ID;
                s.BankCode = Bank == null ? EmptyID : Bank.ID;
                s.OwnerState = (decimal)BankDepartment.Status;
                s.OwnerName = Name;
                s.ParentOwner = BankDepartment.Parent == null ? BankDepartment.ID : BankDepartment.Parent.ID;
                s.OperDate = REnvironment.Current.OperDate;
                s.New = BankDepartment.New;
                s.Execute();
            }
            else
            {
                // Otherwise an existing entity has its department record removed, and a new entity
                // skips the call.
                if (!New)
                {
                    DeleteLegalAsDepartment d = new DeleteLegalAsDepartment(ID);
                    d.Execute();
                }
            }
            // The entity record is written only when its own fields changed.
            if (base.NeedToSave)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        allwarnings.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // Every save that gets this far adds the entity to the provider's HistoryObjects, even
            // when only children changed.
            pConnection.HistoryObjects.Add(this);

        }
        #endregion

        #region Explicitly implemented interface members

        string IClient.FullName
        {
            get
            {
                return Name;
            }
        }
        ICollection<IAddress> ILegal.Addresses
        {
            get
            {
                // Returns a new list on each read, so changes to the result do not reach
                // Addresses; Contacts below works the same way.
                return new List<IAddress>(Addresses);
            }
        }

        ICollection<IContactInfo> ILegal.Contacts
        {
            get
            {
                return new List<IContactInfo>(Contacts);
            }
        }

        INatural ILegal.Client
        {
            get
            {
                return Client;
            }
        }

        Money.ISum ILegal.StatutoryFund
        {
            get
            {
                return StatutoryFund;
            }
        }

        Money.ISum ILegal.DeclaredStatutoryFund
        {
            get
            {
                return DeclaredStatutoryFund;
            }
        }


        Address.ICountry ILegal.Country
        {
            get { return Country; }
        }

        BankTopology.IBank ILegal.Bank
        {
            get { return Bank; }
        }

        #endregion

        #region Stoplist

        private IClientStoplistInfoManager ClientStoplistInfoManager
        {
            // Resolved from the service locator on first use and reused afterwards.
            get { return _mClientStoplistInfoManager ?? (_mClientStoplistInfoManager = ServiceLocator.Instance.Resolve<IClientStoplistInfoManager>()); }
        }

        /// <summary>
        /// Возвращает совпадения клиента по стоп листам с признанком "Актуализирован клиент ли нет"
        /// </summary>
        public IStoplistMatchesList StoplistMatches
        {
            get
            {
                if (_mStoplistMatches == null)
                {
                    // Entries are loaded for this client before GetClientStoplistInfo is called.
                    // The current entries are then cached, and later reads return the same list.
                    ClientStoplistInfoManager.LoadClientStoplistEntries(this);
                    _mClientStoplistInfo = ClientStoplistInfoManager.GetClientStoplistInfo();

                    _mStoplistMatches = _mClientStoplistInfo.CurrentStoplistEntries;
                }

                return _mStoplistMatches;
            }
        }

        public IList<IStoplist> Stoplists
        {
            get { return StoplistMatches.Stoplists; }
        }

        public IList<IStoplistEntry> StoplistEntries
        {
            // Builds a new list of the entries behind each match on every read.
            get { return StoplistMatches.Select(sle => sle.StoplistEntry).ToList(); }
        }

        #endregion
    }
}
