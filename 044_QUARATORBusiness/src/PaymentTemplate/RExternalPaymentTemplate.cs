/*
 * Holds an external payment template whose bank details are stored as flat fields on the base
 * template, such as BankRecipientName and BankIntermediaryID. On first read after loading, the
 * RecipientBank and IntermediaryBank getters build bank objects from those fields and cache them.
 * Callers then edit those objects rather than the flat fields. VirtSave copies the objects' values
 * back into the flat fields and then hands over to the base save. The class attributes bind Name,
 * the state, ID and New to parameters of the template save procedure. Two further methods clear
 * and save rows of the N54 virtual table through services that use this template.
 */
using System;

using QUARATOR.Business.Address;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate.Service;
using QUARATOR.BusinessFactory;

using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.External_System;
using QUARATOR.Financial;
using QUARATOR.Legal;

using QUARATOR.TypeManager;


namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Шаблон внешнего платежа
    /// </summary>
    [RSavedClassProperty("n54name", "p_sNAME", "Name")]
    [RSavedClassProperty("n54stat", "p_nSTAT", "ApplicationStateID")] 
    [RSavedClassProperty("p_nHPID", "p_nHPID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedProcedure("PAY_TEMPLATE.ExternalPaymentTemplateSave", CallLoad = false, ThisOnly = true)]
    public class RExternalPaymentTemplate : RBasePaymentTemplate, IExternalPaymentTemplate
    {
        #region Конструкторы

        /// <summary>
        /// Конструктор объекта
        /// </summary>
        /// <param name="id">идентификатор объекта</param>
        public RExternalPaymentTemplate(decimal id)
            : base(id)
        { }
        /// <summary>
        /// Конструктор объекта
        /// </summary>
        public RExternalPaymentTemplate()
            : base(false)
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="bNew">true - новый объект</param>
        public RExternalPaymentTemplate(bool bNew)
            : base(bNew)
        { }

        /// <summary>
        /// Конструктор объекта
        /// </summary>
        /// <param name="owner">владелец</param>
        public RExternalPaymentTemplate(RObject owner)
            : base(owner)
        { }
        #endregion

        #region Поддерживающие свойства

        /// <summary>
        /// Cached bank objects. Each stays null until its getter first runs, then is reused until a
        /// setter replaces it. Setting one to null makes the next read build it again from the
        /// stored fields.
        /// </summary>
        private IBank recipientBank = null;
        private RIntermediaryBank intermediaryBank = null;

        #endregion

        #region Свойства шаблона платежа

        /// <summary>
        /// Код призначения транзакции
        /// </summary>
        public IStandardCollectionItem NTOCCode
        {
            get
            {
                // Loads the template first so that NTOC holds its stored value before the lookup.
                CheckLoad();

                // An empty or null NTOC gives null without touching the directory. Any other value
                // is looked up by its string ID in the KindOfDirectory user collection.
                return string.IsNullOrEmpty(NTOC) ? null : RUserCollectionPull.GetUserCollection(RUserCollectionTypes.KindOfDirectory).FindByID(this.NTOC);
            }
            set
            {
                // A null item stores an empty string, which the getter turns back into null.
                if (value != null)
                    NTOC = value.StringID;
                else
                    NTOC = string.Empty;
                RaisePropertyChanged("NTOCCode");
            }
        }

        /// <summary>
        /// Банк получателя
        /// </summary>
        public IBank RecipientBank
        {
            get
            {
                CheckLoad();

                // Built only once. Later changes to the BankRecipient* fields do not reach the
                // cached object until the setter replaces it.
                if (recipientBank == null)
                {
                    // The department ID becomes the bank ID, or 0 when RecipientBankDepartmentID
                    // has no value.
                    recipientBank = new RBank(true);
                    recipientBank.ID = RecipientBankDepartmentID != null ? RecipientBankDepartmentID.Value : 0;
                    recipientBank.Name = BankRecipientName;
                    recipientBank.EnglishName = BankRecipientName;          //Повторяет наименование при вводе
                    recipientBank.BIK = BankRecipientBIC;
                    recipientBank.LoroAccount = BankRecipientLoroAccount;
                    recipientBank.Country = BankRecipientCountry;
                    recipientBank.SWIFT = BankRecipientSWIFT;
                    recipientBank.BankJurAddress.Name = BankRecipientAddress;
                }

                return recipientBank;
            }
            set
            {
                recipientBank = value;
                RaisePropertyChanged("RecipientBank");
            }
        }

        /// <summary>
        /// Корреспондентский банк
        /// </summary>
        public RIntermediaryBank IntermediaryBank
        {
            get
            {
                CheckLoad();

                if (intermediaryBank == null)
                {
                    intermediaryBank = new RIntermediaryBank(true);

                    // The stored ID is copied only when present, and New is then set to true
                    // whether or not an ID was copied.
                    if (BankIntermediaryID.HasValue == true)
                        intermediaryBank.Intermediary.ID = BankIntermediaryID.Value; 
                    
                    intermediaryBank.Intermediary.New = true;
                    
                    RBank _bank = null;
                    // A full bank is fetched only for a stored, nonzero ID. For example, an ID of
                    // 0 skips the lookup, which leaves BIK and loro account empty and Country
                    // null.
                    if (BankIntermediaryID.HasValue == true && (BankIntermediaryID.Value != default(decimal) || BankIntermediaryID.Value == null))
                    {
                        try
                        {
                            // The factory returns the bank, and it is loaded if needed. A missing
                            // bank raises RBankNotFoundException, which leaves _bank null so the
                            // template still opens with empty bank details.
                            _bank = RBusinessObjectFactory.Current.GetObject(BankIntermediaryID as Decimal?, typeof(RBank)) as RBank;

                            if (_bank.IsLoad == false)
                                _bank.Load();
                        }
                        catch (RBankNotFoundException)
                        {
                            _bank = null;
                        }
                    }

                    // The intermediary takes the template's currency, or null if Currency is not
                    // an RCurrency.
                    intermediaryBank.Currency = Currency as RCurrency;
                    
                    intermediaryBank.Intermediary.Name = BankIntermediaryName;
                    intermediaryBank.Intermediary.EnglishName = BankIntermediaryName;   //Повторяет наименование при вводе
                    // BIK, loro account and country come from the fetched bank. Name, SWIFT and
                    // address come from the template's own fields.
                    intermediaryBank.Intermediary.BIK = _bank != null ? _bank.BIK : string.Empty;
                    intermediaryBank.Intermediary.LoroAccount = _bank != null ? _bank.LoroAccount : string.Empty ;
                    intermediaryBank.Intermediary.Country = _bank != null ? _bank.Country : null;
                    intermediaryBank.Intermediary.SWIFT = BankIntermediarySWIFT;
                    intermediaryBank.Intermediary.BankJurAddress.Name = BankIntermediaryAddress;
                    // AccountNumber carries the recipient bank's loro account held at the
                    // intermediary.
                    intermediaryBank.AccountNumber = BankRecipientLoroAccountInBankIntermediary;
                }

                return intermediaryBank;
            }
            set
            {
                intermediaryBank = value;
                RaisePropertyChanged("IntermediaryBank");
            }
        }
        #endregion


        /// <summary>
        /// Действия перед сохранением
        /// </summary>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
           
            // Sets the state to the application state with ID 1 on every save.
            State = MetadataObject.ApplicationStates.FindByApplicationStateID(1);


            // Reading RecipientBank builds it from the stored fields if it was never touched, so
            // an untouched template writes back the values it loaded.
            if (RecipientBank != null)
            {
                this.RecipientBankDepartmentID = this.RecipientBank.ID;
                this.BankRecipientName = RecipientBank.Name;
                this.BankRecipientBIC = RecipientBank.BIK;
                this.BankRecipientLoroAccount = this.RecipientBank.LoroAccount;
                this.BankRecipientCountry = this.RecipientBank.Country as RCountry;
                this.BankRecipientSWIFT = this.RecipientBank.SWIFT;

                // The address name is stored when it is set; otherwise the address's ToString text
                // is stored.
                if (String.IsNullOrEmpty(RecipientBank.BankJurAddress.Name) == true)
                {
                        this.BankRecipientAddress = RecipientBank.BankJurAddress.ToString;
                }
                else
                    this.BankRecipientAddress = RecipientBank.BankJurAddress.Name;       
            }

            // The intermediary is kept only when it has a name. A blank name clears every
            // intermediary field, which removes the intermediary from the saved template.
            if (IntermediaryBank != null && String.IsNullOrEmpty(IntermediaryBank.Intermediary.Name) == false)
            {
                this.BankIntermediaryName = IntermediaryBank.Intermediary.Name;
                this.BankIntermediaryID = IntermediaryBank.Intermediary.ID;
                this.BankIntermediarySWIFT = IntermediaryBank.Intermediary.SWIFT;
                this.BankRecipientLoroAccountInBankIntermediary = IntermediaryBank.AccountNumber;

                if (String.IsNullOrEmpty(IntermediaryBank.Intermediary.BankJurAddress.Name) == true)
                    this.BankIntermediaryAddress = IntermediaryBank.Intermediary.BankJurAddress.ToString;
                else
                    this.BankIntermediaryAddress = IntermediaryBank.Intermediary.BankJurAddress.Name;    
            }
            else
            {
                this.BankIntermediaryName = string.Empty;
                this.BankIntermediaryID = null;
                this.BankIntermediarySWIFT = string.Empty;
                this.BankIntermediaryAddress = String.Empty;

                this.BankRecipientLoroAccountInBankIntermediary = String.Empty;
            }


            // The base save runs last so that it writes the values flattened above.
            base.VirtSave(pConnection);

        }


        /// <summary>
        /// Очистка записей виртуальной таблицы
        /// </summary>
        public void ClearVirtualTableN54() {
            // Runs the clear service keyed by this template's ID. RDBNotFoundException is
            // swallowed, so finding nothing to clear is not an error.
            try
            {
                N54ClearByHPIDVirtualService n54ClearService = new N54ClearByHPIDVirtualService(this.ID);
                n54ClearService.Execute();
            }
            catch (RDBNotFoundException)
            {
            }
        }

        /// <summary>
        /// Сохранение записей виртуальной таблицы
        /// </summary>
        public void SaveVirtualTableN54()
        {
            // The save service receives the whole template rather than just its ID.
            N54SaveVirtualService n54SaveService = new N54SaveVirtualService(this);
            n54SaveService.Execute();
        }



        /// <summary>
        /// Explicit interface member that reads and writes the base Name.
        /// </summary>
        string IExternalPaymentTemplate.Name 
        {
            get { return base.Name; }
            set { base.Name = value; }
        }


    }
}
