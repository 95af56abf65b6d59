/*
 * Keeps a remittance's extra provider parameters in a separate legal payment object linked by
 * LegalPaymentID, and ties that object's life to the remittance. The object is created lazily from
 * the stored ID, saved before the remittance so its new ID is written into the link, deleted
 * together with the remittance, and loaded in LoadAll. When the remittance becomes New, the object
 * is detached so it is stored as a new record. RefreshChangedParameters copies the stored
 * parameter values back into the cached object after provider calls.
 */
namespace QUARATOR.Business.Payment
{
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core.OperationEngine;
    using System;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Money;
    using QUARATOR.Collection;
    using QUARATOR.Localization;

    public class RBaseOnlineExtendParametersRemittance : RBaseOnlineRemittance, IExtendParametersRemittance
    {
        /// <summary>
        /// Cached parameters object; stays null until it is read while LegalPaymentID has a value,
        /// or until it is set through the setter.
        /// </summary>
        private RBaseProviderLegalPayment extendParameters;
       
        /// <summary>
        /// Дополнительные параметры перевода
        /// </summary>
        public RBaseProviderLegalPayment ExtendParameters
        {
            get 
            {
                CheckLoad();
                // With no LegalPaymentID and nothing assigned, the getter returns null, so every
                // caller in this class checks for null first.
                if (extendParameters == null && this.LegalPaymentID != null)
                {
                    extendParameters = BusinessFactory.RBusinessObjectFactory.Current.CreateObject((decimal)this.LegalPaymentID, typeof(RBaseProviderLegalPayment)) as RBaseProviderLegalPayment;
                    // This flag is set only on objects the getter creates; an object passed to the
                    // setter keeps its own setting.
                    extendParameters.DeleteEmptyParametres = true;
                }
                return extendParameters; 
            }
            set
            {
                this.extendParameters = value;
                RaisePropertyChanged(() => ExtendParameters);
            }
        }


        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The parameters are saved first because saving gives them their ID, which must be
            // copied into LegalPaymentID before the base saves the remittance; in the reverse
            // order the stored link would be stale or empty.
            if (this.ExtendParameters != null)
            {
                this.ExtendParameters.Save(pConnection);
                this.LegalPaymentID = this.ExtendParameters.ID;
            }
           
            base.VirtSave(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            if (this.ExtendParameters != null)
            {
                this.ExtendParameters.Delete(pConnection);
            }
            
            base.VirtDelete(pConnection);
        }

        public override bool NeedToSave
        {
            get
            {
                // Reading ExtendParameters here may create the object from LegalPaymentID, so a
                // remittance with unchanged own fields still reports a save when its parameters
                // changed.
                return (this.ExtendParameters != null && this.ExtendParameters.NeedToSave) || base.NeedToSave;
            }
        }

	    public override void LoadAll()
	    {
	        base.LoadAll();
            // Runs after base.LoadAll so that LegalPaymentID is already loaded when the getter
            // builds the parameters object.
            if (this.ExtendParameters != null)
            {
                this.ExtendParameters.Load();
                this.ExtendParameters.Parameters.Load();
            }
	    }


        protected override void OnNewChanged()
        {
            base.OnNewChanged();
            if (this.New)
            {
                // The object is taken before LegalPaymentID is cleared; the getter then keeps
                // returning the same cached object.
                RBaseProviderLegalPayment parameters = this.ExtendParameters;
                this.LegalPaymentID = null;
                if (parameters != null)
                {
                    // Stored parameters never read are loaded first, so the copy carries their
                    // values.
                    if (!parameters.New && !parameters.IsLoad)
                        parameters.Load();
                    // Marking it New with ID 0 makes the next VirtSave store it as a new record
                    // and write the new ID into LegalPaymentID.
                    this.ExtendParameters.New = true;
                    this.ExtendParameters.ID = 0;
                }
            }
            
        }

        /// <summary>
        /// Loads a fresh copy of the stored record by LegalPaymentID and writes each of its
        /// parameter values into the cached ExtendParameters; nothing happens when there is no ID.
        /// </summary>
        protected void RefreshChangedParameters()
        {
            if (this.LegalPaymentID != null)
            {
                RBaseProviderLegalPayment objChangedPayment = new RBaseProviderLegalPayment();
                objChangedPayment.ID = (decimal)this.LegalPaymentID;
                objChangedPayment.Load();
                if (objChangedPayment.Parameters != null)
                {
                    foreach (RProviderLegalPaymentParameter repParam in objChangedPayment.Parameters)
                    {
                        // "@ExternalId" is skipped, so its in-memory value is kept.
                        if (!repParam.Name.Equals("@ExternalId"))
                        {
                            ExtendParameters.SetParameterValue(repParam.Name, repParam.Value);
                        }
                    }
                }
            }
        }

    }
}
