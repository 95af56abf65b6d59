/*
 * Holds a payment that is not a transfer (such as a fine). Its scalar fields map through
 * attributes to stored procedures for load, save and delete, and it owns a lazily created
 * collection of parameter values. Saving follows a fixed order. First, the stored parameters are
 * deleted if the template ID differs from the one recorded at load or last commit. Then the
 * payment itself is saved. Finally the parameters, re-pointed at this payment when it is new, are
 * saved. Warnings from both saves are held and rethrown together at the end, while any other error
 * is rethrown at once.
 */
using System;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Legal;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.SysOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Data.QueryPath;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Базовый класс для бизнес-объектов, представляющих
    /// неперечислимые платежи (например штрафы)
    /// </summary>
    [RLoadProcedure("PROVIDER_PAYMENT.LegalPayment_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("LEGAL_PAYMENT.LegalPaymentExtension_Save", CallLoad = false)]
    [RDeleteProcedure("LEGAL_PAYMENT.LegalPaymentExtension_Delete")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("j18aidt", "p_sAIDT", "Name")]
    [RSavedClassProperty("j18stat", "p_nSTAT", "ApplicationStateID")]
    public class RBaseProviderLegalPayment : RBusinessObject
    {
        public RBaseProviderLegalPayment() : base(false) { Initialization(); }
        public RBaseProviderLegalPayment(Boolean isNew) : base(isNew) { Initialization(); }

        private void Initialization()
        {
        }
        /// <summary>
        /// Also reports a pending save when only the parameters changed. It reads the field rather
        /// than Parameters, so a collection that was never read is not created and loaded just to
        /// answer this.
        /// </summary>
        public override Boolean NeedToSave
        {
            get
            {
                if (base.NeedToSave) return true;
                if ((objParameters != null) && objParameters.Changed) return true;
                return false;
            }
        }

        /// <summary>
        /// When a loaded payment is switched to new, every parameter gets the same New flag so it
        /// is saved alongside it. Reading Parameters here creates and loads the collection if it
        /// does not exist yet. Switching New to false leaves the parameters unchanged.
        /// </summary>
        protected override void OnNewChanged()
        {
            base.OnNewChanged();

            if (IsLoad && (Parameters != null))
                if (New)
                    foreach (var o in Parameters)
                        o.New = New;
        }

        #region Свойства

        #region Поля

        Decimal nRecipientAgentID;
        Decimal nRecipientPointID;
        DateTime? dtRegisterInProvider;
        String sExternalNumber;
        String sMessageForClient;
        String sErrorMessage;
        Decimal? nHistoricalPayerID;
        Decimal? nPayerID;
        Decimal nKindOfPaymentID;
        RProviderLegalPaymentParameterCollection objParameters;
        String sAssignment;
        String sNumber;
        Decimal? nTemplateID;
        RTypicalLegalPaymentTemplate objTemplate;
        /// <summary>
        /// Template ID as it stood after the last load or commit. It is null on a fresh object, and
        /// in that case DeleteLoadedChangesParameters never deletes anything.
        /// </summary>
        Decimal? nTemplateIDOnLoad = null;
        #endregion

        /// <summary>
        /// Virtual so that a subclass can derive the saved ID from a related object instead of this
        /// field.
        /// </summary>
        [RSavedProperty("j18agnt", "p_nAGNT")]
        internal virtual Decimal RecipientAgentID
        {
            get
            {
                CheckLoad();
                return nRecipientAgentID;
            }
            set
            {
                nRecipientAgentID = value;
                NotifyPropertyChanged("RecipientAgentID");
            }
        }
        [RSavedProperty("j18apnt", "p_nAPNT")]
        internal virtual Decimal RecipientPointID
        {
            get
            {
                CheckLoad();
                return nRecipientPointID;
            }
            set
            {
                nRecipientPointID = value;
                NotifyPropertyChanged("RecipientPointID");
            }
        }
        [RSavedProperty("j18dact", "p_dtDACT")]
        public DateTime? RegisterInProviderDate
        {
            get
            {
                CheckLoad();
                return dtRegisterInProvider;
            }
            set
            {
                dtRegisterInProvider = value;
                NotifyPropertyChanged("RegisterInProviderDate");
            }
        }
        [RSavedProperty("j18pidt", "p_sPIDT")]
        public String ExternalNumber
        {
            get
            {
                CheckLoad();
                // A null value is replaced by an empty string and stored back, so readers never
                // get null. The other string properties follow the same pattern.
                if (sExternalNumber == null)
                    sExternalNumber = String.Empty;
                return sExternalNumber;
            }
            set
            {
                sExternalNumber = value;
                NotifyPropertyChanged("ExternalNumber");
            }
        }
        [RSavedProperty("j18cmsg", "p_sCMSG")]
        public String MessageForClient
        {
            get
            {
                CheckLoad();
                if (sMessageForClient == null)
                    sMessageForClient = String.Empty;
                return sMessageForClient;
            }
            set
            {
                sMessageForClient = value;
                NotifyPropertyChanged("MessageForClient");
            }
        }
        [RSavedProperty("j18emsg", "p_sEMSG")]
        public String ErrorMessage
        {
            get
            {
                CheckLoad();
                if (sErrorMessage == null)
                    sErrorMessage = String.Empty;
                return sErrorMessage;
            }
            set
            {
                sErrorMessage = value;
                NotifyPropertyChanged("ErrorMessage");
            }
        }
        [RSavedProperty("j18htid", "p_nHTID")]
        internal virtual Decimal? HistoricalPayerID
        {
            get
            {
                CheckLoad();
                return nHistoricalPayerID;
            }
            set
            {
                nHistoricalPayerID = value;
                NotifyPropertyChanged("HistoricalPayerID");
            }
        }
        [RSavedProperty("j18clid", "p_nCLID")]
        internal virtual Decimal? PayerID
        {
            get
            {
                CheckLoad();
                return nPayerID;
            }
            set
            {
                nPayerID = value;
                NotifyPropertyChanged("PayerID");
            }
        }
        [RSavedProperty("j18ptyp", "p_nPTYP")]
        internal Decimal KindOfPaymentID
        {
            get
            {
                CheckLoad();
                return nKindOfPaymentID;
            }
            set
            {
                nKindOfPaymentID = value;
                NotifyPropertyChanged("KindOfPaymentID");
            }
        }
        public IStandardCollectionItem KindOfPayment
        {
            get
            {
                CheckLoad();
                // The decimal ID goes through Convert.ToInt32, which rounds a fractional value and
                // throws OverflowException outside the Int32 range.
                return RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList().FindByID(Convert.ToInt32(nKindOfPaymentID));
            }
            set
            {
                // Writes the ID field directly and reads value.ID unconditionally, so value must
                // not be null.
                nKindOfPaymentID = Convert.ToDecimal(value.ID);
                NotifyPropertyChanged("KindOfPayment");
            }
        }
        public RProviderLegalPaymentParameterCollection Parameters
        {
            get
            {
                // Created on the first read. It copies DeleteEmptyParametres as it is at that
                // moment and loads at once, so later changes to this object's flag do not reach an
                // existing collection.
                if (objParameters == null)
                {
                    objParameters = new RProviderLegalPaymentParameterCollection(this);
                    objParameters.DeleteEmptyParametres = this.DeleteEmptyParametres;
                    objParameters.Load();
                }
                return objParameters;
            }
            // Replaces the collection as given, without binding it to this payment or copying
            // DeleteEmptyParametres.
            set
            {
                objParameters = value;
            }
        }

        [RSavedProperty("j18dest", "p_sDEST")]
        public String Assignment
        {
            get
            {
                CheckLoad();
                if (sAssignment == null)
                    sAssignment = String.Empty;
                return sAssignment;
            }
            set
            {
                sAssignment = value;
                NotifyPropertyChanged("Assignment");
            }
        }
        [RSavedProperty("j18dnum", "p_sDNUM")]
        public String Number
        {
            get
            {
                CheckLoad();
                if (sNumber == null)
                    sNumber = String.Empty;
                return sNumber;
            }
            set
            {
                sNumber = value;
                NotifyPropertyChanged("Number");
            }
        }
        /// <summary>
        /// Private but mapped for load and save. Setting it drops the cached template, so the next
        /// read of Template fetches it by the new ID.
        /// </summary>
        [RSavedProperty("j18temp", "p_nTEMP")]
        private Decimal? TemplateID
        {
            get
            {
                CheckLoad();
                return nTemplateID;
            }
            set
            {
                nTemplateID = value;
                objTemplate = null;
                NotifyPropertyChanged("Template");
            }
        }

        public RTypicalLegalPaymentTemplate Template
        {
            get
            {
                // Fetched once through the factory and then cached; a null TemplateID gives null.
                if (objTemplate == null && TemplateID != null)
                    objTemplate = RBusinessObjectFactory.Current.GetObject(TemplateID.Value, typeof(RTypicalLegalPaymentTemplate)) as RTypicalLegalPaymentTemplate;
                return objTemplate;
            }
            set
            {
                objTemplate = value;
                // Keeps the ID field in step with the object, so the next save writes the new
                // template's ID, or null when the template is cleared.
                nTemplateID = objTemplate == null ? (Decimal?)null : objTemplate.ID;
                NotifyPropertyChanged("Template");
            }
        }

        /// <summary>
        /// Для выполнения переходов.
        /// </summary>
        public Int32 ApplicationStateIDValue
        {
            // Read-only view of the inherited ApplicationStateID, which is mapped to the j18stat
            // column.
            get { return ApplicationStateID; }
        }
        #endregion

        /// <summary>
        /// Copied into the parameter collection when that collection is created; it controls how
        /// FindByCode and IsChanged treat empty parameters there.
        /// </summary>
        public Boolean DeleteEmptyParametres { get; set; }

        /// <summary>
        /// Runs the parameter delete service for this payment's ID only when a template was
        /// recorded at load and the current one differs. For example, loaded with 5 and now 7 or
        /// null, it deletes. A payment loaded with no template never deletes.
        /// </summary>
        private void DeleteLoadedChangesParameters(IRSaveProvider pConnection)
        {
            if (nTemplateIDOnLoad != null && (nTemplateIDOnLoad != nTemplateID || (nTemplateIDOnLoad == null ^ nTemplateID == null)))
            {
                var p = new RProviderLegalPaymentParameterDeleteService(ID);
                p.Execute(pConnection);
            }
        }

        #region override VirtSave
        /// <summary>
        /// Сохранение.
        /// </summary>
        /// <param name="pConnection"></param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection errors = new RErrorCollection();
            // Runs before the payment is saved, so parameters tied to the old template are removed
            // before the current ones are written.
            DeleteLoadedChangesParameters(pConnection);
            try
            {
                base.VirtSave(pConnection);
            }
            catch (RGeneralException ex)
            {
                // A warnings-only error is held so that the parameters still get saved; anything
                // else stops the save here.
                if (ex.ErrorCollection.ContainsOnlyWarnings)
                    errors.AddRange(ex.ErrorCollection);
                else
                    throw ex;
            }

            // Only a collection that was already created is saved, so a payment whose parameters
            // were never read does not load them just to save them.
            if (objParameters != null)
            {
                // Reassigning LegalPayment copies this payment's current ID into each parameter,
                // so they carry the ID the payment holds after the base save.
                if (New)
                    foreach (var p in objParameters)
                        p.LegalPayment = this;

                try
                {
                    objParameters.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        errors.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }

            // Warnings from both steps are raised together, only after everything has been
            // written.
            if (errors.Count > 0)
                throw new RGeneralException(errors);

        }
        #endregion

        #region override VirtLoad
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
            // Taken after the base load, so a later template change can be detected on save.
            nTemplateIDOnLoad = TemplateID;
        }
        #endregion

        protected override void VirtOnCommit()
        {
            base.VirtOnCommit();
            // After commit the database matches the object, so the next save deletes parameters
            // only if the template changes again.
            nTemplateIDOnLoad = nTemplateID;
        }

        /// <summary>
        /// Удаляем платеж и его параметры.
        /// </summary>
        /// <param name="provider"></param>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The payment is deleted first, then parameters tied to a changed template, then each
            // parameter in the collection. Reading Parameters here loads them if they were never
            // read.
            base.VirtDelete(provider);
            DeleteLoadedChangesParameters(provider);
            foreach (var p in Parameters)
            {
                p.Delete(provider);
            }
        }


        /// <summary>
        /// Clears the virtual payment table and the virtual parameter table, then writes this
        /// payment and each of its parameters into them, in that order. The parameters are loaded
        /// if they were not read yet.
        /// </summary>
        public virtual void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            RBaseProviderLegalPaymentClearVirtualService virtSave = new RBaseProviderLegalPaymentClearVirtualService();
            virtSave.Execute(pConnection);

            RProviderLegalPaymentParameterClearVirtualService virtParSave = new RProviderLegalPaymentParameterClearVirtualService();
            virtParSave.Execute(pConnection);

            RBaseProviderLegalPaymentSaveVirtualService serviceVirt = new RBaseProviderLegalPaymentSaveVirtualService(this);
            serviceVirt.Execute(pConnection);

            foreach (RProviderLegalPaymentParameter parameter in Parameters)
            {
                RProviderLegalPaymentParameterSaveVirtualService virtParserviceParSave = new RProviderLegalPaymentParameterSaveVirtualService(parameter);
                virtParserviceParSave.Execute(pConnection);
            }
        }

        /// <summary>
        /// Sets the value of the parameter with this code, or creates one when only the template
        /// defines the code, using the template parameter's Code as Name. Returns false when
        /// neither exists, for example when there is no template and no matching parameter.
        /// </summary>
        public Boolean SetParameterValue(String code, String value)
        {
            var par = Parameters.FindByCode(code);
            // FindByCode skips parameters marked deleted unless DeleteEmptyParametres is set, so
            // such a code is treated as missing and may be added again from the template.
            if (par == null && Template != null && Template.Parameters != null)
            {
                var tPar = Template.Parameters.FindByCode(code);
                if (tPar != null)
                {
                    par = new RProviderLegalPaymentParameter(true);
                    par.LegalPayment = this;
                    par.Value = value;
                    par.Name = tPar.Code;
                    Parameters.Add(par);
                }
            }
            else if (par != null)
            {
                par.Value = value;
            }
            return par != null;
        }
    }
}
