/*
 * Supplies the payment-rating indicators of one correspondent account and of its settlement bank
 * for editing. ValueIndikatorCollection, given an account ID, lazily loads the account, then the
 * bank, then each object's INDICATORS_BD structure and its attribute values. LoadValue turns those
 * values into ValueIndikator items, each holding an edited NewValue, the last accepted OldValue, a
 * weight share and display flags that raise change notifications. SaveValue writes the edits back
 * and saves both objects in one transaction. CopyData makes the edits the new baseline, and
 * CopyDataBack discards them.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Views;
using QUARATOR.Financial;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BankTopology;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    public class ValueIndikator : ObservableObject
    {
        // Kof=W/S
        private decimal m_MassKof;
        private QUARATOR.Business.Core.AdditionalInfo.IAttributeValue m_Attr;
        private String m_OldValue;
        private String m_NewValue;
        /// <summary>
        /// Display state bytes. The collection's CopyData and CopyDataBack reset both to 0, and no
        /// other value is assigned to them in this file.
        /// </summary>
        private byte m_ForeGround;
        private byte m_BorderBrush;
        private Boolean m_IsExitstCorrAccount;
        private Boolean m_IsReadOnly;

        /// <summary>
        /// attr must not be null, because its Value is read directly below.
        /// </summary>
        public ValueIndikator(decimal sum, decimal weight, QUARATOR.Business.Core.AdditionalInfo.IAttributeValue attr, Boolean isExitstCorAccount, Boolean isReadOnly)
        {
            m_IsExitstCorrAccount = isExitstCorAccount;
            // присваиваем индикатору признак доступа к ReadOnly
            m_IsReadOnly = isReadOnly;
            try
            {
                // The weight share is rounded to two decimals with the default to-even midpoint
                // rule: weight 3 over sum 12 gives 0.25, and 1 over 3 gives 0.33. A zero sum makes
                // decimal division throw, and the catch turns that into 0.
                MassKof = Math.Round(weight / sum,2);
            }
            catch (Exception e)
            {
                MassKof = 0;
            }
            Attr = attr;
            // A null value becomes an empty string, and SaveValue maps an empty string back to
            // null, so an untouched empty field is saved as null again.
            if (attr.Value != null)
            {
                NewValue= attr.Value.ToString();
                // Both strings start equal, so CopyDataBack can later restore this starting text.
                OldValue = NewValue;
            }
            else
            {
                NewValue = "";
                OldValue = "";
            }
        }

        public decimal MassKof
        {
            get { return m_MassKof; }
            set
            {
                m_MassKof = value;
                RaisePropertyChanged("MassKof");
            }

        }

        public QUARATOR.Business.Core.AdditionalInfo.IAttributeValue Attr
        {
            get { return m_Attr; }
            set
            {
                m_Attr = value;
                RaisePropertyChanged("Attr");
            }

        }



        public string OldValue
        {
            get { return m_OldValue; }
            set
            {
                m_OldValue = value;
                RaisePropertyChanged("OldValue");
            }

        }

        public string NewValue
        {
            get { return m_NewValue; }
            set
            {
                m_NewValue = value;
                RaisePropertyChanged("NewValue");
            }

        }

        public byte ForeGround
        {
            get { return m_ForeGround; }
            set
            {
                m_ForeGround = value;
                RaisePropertyChanged("ForeGround");
            }

        }

        public byte BorderBrush
        {
            get { return m_BorderBrush; }
            set
            {
                m_BorderBrush = value;
                RaisePropertyChanged("BorderBrush");
            }

        }

        public Boolean IsExitstCorrAccount
        {
            get { return m_IsExitstCorrAccount; }
            set
            {
                m_IsExitstCorrAccount = value;
                RaisePropertyChanged("IsExitstCorrAccount");
            }

        }
        /// <summary>
        /// Copied from the collection when the item is built, so later changes to the collection's
        /// IsReadOnly do not reach existing items.
        /// </summary>
        public Boolean IsReadOnly
        {
            get { return m_IsReadOnly; }
            set
            {
                m_IsReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }

        }


    }

    // коллекция значений для индикаторов платежного рейтинга корр. счета
    public class ValueIndikatorCollection: System.Collections.ObjectModel.ObservableCollection<ValueIndikator>
    {
        decimal m_id;
        private Boolean m_isReadOnly; // признак ReadOnly
        /// <summary>
        /// Acc and Bank are loaded and cached by their getters on first read. A setter can replace
        /// either one beforehand.
        /// </summary>
        private QUARATOR.Business.Financial.RCorrespondentAccount m_acc;
        private string m_Rating;
        private QUARATOR.Business.BankTopology.RBankСoresspondent m_bank;
        
        private QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue m_StructValueCorrAccount;
        private QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue m_StructValueBankCorr;
        
        /// <summary>
        /// These are cached attribute-value lists taken from the INDICATORS_BD structures; null
        /// means they have not been fetched yet.
        /// </summary>
        private ICollection<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> m_ValuesCorrAccount = null;
        private ICollection<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> m_ValuesBankCorr = null;

        /// <summary>
        /// Only stores the ID and the flag. Nothing is loaded until LoadValue or a getter first
        /// reads Acc.
        /// </summary>
        public ValueIndikatorCollection(decimal acc, Boolean isReadOnly)
        {
            Id = acc;
            IsReadOnly = isReadOnly;
        }
     
        // корр. счет
        /// <summary>
        /// Идентификатор корр.счета для формирования коллекции его индикаторов платежного рейтинга
        /// </summary>
        public decimal Id
        {
            get { return m_id; }
            set
            {
                m_id = value;
            }
        }

        public Boolean IsReadOnly
        { 
            get {return m_isReadOnly;} 
            set 
            {
                m_isReadOnly = value;
            }

        }

        /// <summary>
        /// Объект Корресп. счет
        /// </summary>
        public QUARATOR.Business.Financial.RCorrespondentAccount Acc
        {
            get
            {
                // The account is created from Id and loaded. A load exception is swallowed and the
                // object is cached anyway, so later reads never retry the load.
                if (m_acc == null)
                {
                    m_acc = new QUARATOR.Business.Financial.RCorrespondentAccount(Id);
                    try
                    {
                        m_acc.Load();
                    }
                    catch { }
                }
                return m_acc;
            }
            set
            {
                m_acc = value;

            }

        }
        /// <summary>
        /// Строка с рейтингом для отображения
        /// </summary>
        public string Rating
        {
            get { return m_Rating; }
            set
            {
                m_Rating = value;
            }
        }

        /// <summary>
        /// Объект Банк наших корристов
        /// </summary>
        public QUARATOR.Business.BankTopology.RBankСoresspondent Bank
        {
            get
            {
                if (m_bank == null)
                {
                    // The bank ID comes from the account's SettlementBank, so reading Bank first
                    // loads Acc. As with Acc, a failed Load is swallowed and the object is kept.
                    m_bank = new QUARATOR.Business.BankTopology.RBankСoresspondent(Acc.SettlementBank.ID);
                    try
                    {
                        m_bank.Load();
                    }
                    catch { }
                }
                return m_bank;
            }
            set
            {
                m_bank = value;
            }
        }

        //********* Структура корр. счета
        /// <summary>
        /// Класса-обертка для коллекции значений показателей платежного рейтинга корр. счета
        /// </summary>
        public QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue StructValueCorrAccount
        {
            get
            {
                if (m_StructValueCorrAccount == null)
                {
                  // If the attribute is not a structure value, the as-cast gives null and the
                  // field stays null, so the next read looks it up again.
                  m_StructValueCorrAccount = Acc[QUARATOR.Business.TypeManager.AttributeSystemName.INDICATORS_BD] as QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue;
                }
                return m_StructValueCorrAccount;
            }
            set
            {
                m_StructValueCorrAccount = value;
            }
        }

        /// <summary>
        /// Класса-обертка для коллекции значений показателей платежного рейтинга банка
        /// </summary>
        public QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue StructValueBankCorr
        {
            get
            {
                if (m_StructValueBankCorr == null)
                {
                    m_StructValueBankCorr = Bank[QUARATOR.Business.TypeManager.AttributeSystemName.INDICATORS_BD] as QUARATOR.Business.Core.AdditionalInfo.IAttributeStructureValue;
                }
                return m_StructValueBankCorr;
            }
            set
            {
                m_StructValueBankCorr = value;
            }
        }

        /// <summary>
        /// Коллекция значений показателей платежного рейтинга корр. счета
        /// </summary>
        public ICollection<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> ValuesCorrAccount
        {
            get
            {
                if (m_ValuesCorrAccount == null)
                {
                    // Reads the structure's AttributeValues once and keeps that collection
                    // reference for later calls.
                    m_ValuesCorrAccount = StructValueCorrAccount.AttributeValues;
                }
                return m_ValuesCorrAccount;
            }
            set
            {
                m_ValuesCorrAccount = value;
            }
        }

        /// <summary>
        /// Коллекция значений показателей платежного рейтинга банка
        /// </summary>
        public ICollection<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> ValuesBankCorr
        {
            get
            {
                if (m_ValuesBankCorr == null)
                {
                    m_ValuesBankCorr = StructValueBankCorr.AttributeValues;
                }
                return m_ValuesBankCorr;
            }
            set
            {
                m_ValuesBankCorr = value;
            }
        }
        /// <summary>
        /// Загрузка значений в коллекции значений индикаторов платежного рейтинга корр. счета
        /// </summary>
        public void LoadValue()
        {
            // The total covers every Indikator-typed value in both lists, without the category
            // check used further down. For example, account weights 2 and 3 plus bank weight 5
            // give sum 10, so the weight-3 item gets MassKof 0.3.
            decimal sum=0;

            foreach (QUARATOR.Business.Core.AdditionalInfo.IAttributeValue iValueCorrAccount in this.ValuesCorrAccount)
            {
                if (iValueCorrAccount.Attribute as QUARATOR.Core.Metadata.Indikator != null)
                {
                    sum += (iValueCorrAccount.Attribute as QUARATOR.Core.Metadata.Indikator).Weight;
                }
            }
            foreach (QUARATOR.Business.Core.AdditionalInfo.IAttributeValue iValueBankCorr in this.ValuesBankCorr)
            {
                if (iValueBankCorr.Attribute as QUARATOR.Core.Metadata.Indikator != null)
                {
                    sum += (iValueBankCorr.Attribute as QUARATOR.Core.Metadata.Indikator).Weight;
                }
            }
            // Если корр. счет есть, то считаем признак
            Boolean isExistsCorrAccount = Acc == null ? false: true;

            // Items are appended without clearing the collection, so calling LoadValue again adds
            // a second set of items.
            foreach (QUARATOR.Business.Core.AdditionalInfo.IAttributeValue iValue in this.ValuesCorrAccount)
            {
                    // Category-1 values do not become items; their value becomes the Rating text,
                    // so 85 gives "85%" and null gives "0%". If there are several, the last one in
                    // the list wins.
                    if (iValue.Attribute.DopInfoRealization.CategoryID != 1)
                    {
                        QUARATOR.Core.Metadata.Indikator ind = iValue.Attribute as QUARATOR.Core.Metadata.Indikator;
                        if (ind != null)
                        {
                            ValueIndikator valueIndikator = new ValueIndikator(sum, ind.Weight, iValue, isExistsCorrAccount, this.IsReadOnly);
                            this.Add(valueIndikator);
                        }
                    }
                    else if (iValue.Attribute.DopInfoRealization.CategoryID == 1)
                    {
                        Rating = iValue.Value != null ? iValue.Value.ToString() + "%" : "0%";
                    }
            }

            // Bank values skip the category check, so every Indikator-typed value becomes an item,
            // placed after all the account items.
            foreach (QUARATOR.Business.Core.AdditionalInfo.IAttributeValue iValue in this.ValuesBankCorr)
            {
                QUARATOR.Core.Metadata.Indikator ind = iValue.Attribute as QUARATOR.Core.Metadata.Indikator;
                if (ind != null)
                {
                    ValueIndikator valueIndikator = new ValueIndikator(sum, ind.Weight, iValue, isExistsCorrAccount, this.IsReadOnly);
                    this.Add(valueIndikator);
                }
            }
        }

        /// <summary>
        /// Сохраняет значения показателей платежного рейтинга корр. счетов
        /// </summary>
        public void SaveValue(IScriptState objIscript)
        {
            // Empty text is written back as null. Each Attr was taken from the account or bank
            // value lists, so the edits are placed on those objects before they are saved.
            foreach (ValueIndikator iValue in this)
            {
                iValue.Attr.Value = iValue.NewValue == "" ? null : iValue.NewValue;
            }
            {
                // Открываем транзакцию
                QUARATOR.Common.IRSaveProvider SaveProvider = null;
                try
                {
                    SaveProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
                    // Both objects are saved in one transaction. Commit runs only if both saves
                    // succeed; otherwise the transaction is rolled back and the error is rethrown,
                    // wrapped with the original as the inner exception.
                    SaveProvider.BeginTransaction(objIscript);
                    Acc.Save(SaveProvider);
                    Bank.Save(SaveProvider);

                    SaveProvider.Commit();
                }
                catch (Exception ex)
                {
                    SaveProvider.Rollback();
                    throw new QUARATOR.Common.RGeneralException("Ошибка сохранения коллекции значений показателей платежного рейтинга", ex);
                }
            }
        }

        /// <summary>
        /// Accepts the current edits as the new baseline and clears both display bytes. It saves
        /// nothing itself, so the stored data matches this baseline only when SaveValue has already
        /// completed without error.
        /// </summary>
        public void CopyData()
        {
            foreach (ValueIndikator iValue in this)
            {
                iValue.OldValue = iValue.NewValue;
                iValue.BorderBrush = 0;
                iValue.ForeGround = 0;
            }
        }

        /// <summary>
        /// Discards edits by restoring each NewValue from OldValue and clears both display bytes.
        /// Attribute values already written by SaveValue are not reverted.
        /// </summary>
        public void CopyDataBack()
        {
            foreach (ValueIndikator iValue in this)
            {
                iValue.NewValue = iValue.OldValue;
                iValue.BorderBrush = 0;
                iValue.ForeGround = 0;
            }
        }

    }

}
