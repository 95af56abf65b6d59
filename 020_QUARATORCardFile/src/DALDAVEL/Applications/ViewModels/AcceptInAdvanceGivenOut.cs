/*
 * Holds bindable data for a conformity check of accepts given in advance: recipient descriptions
 * plus rules on the accepted sum and on the number of documents. Every setter stores its value and
 * raises a property-change notification, so a bound view refreshes. The check block keeps one sum
 * mode (exact or range) and one count mode (exact or unlimited). Pairs of boolean properties give
 * opposite views of each mode. Setting a positive exact document count switches the count mode to
 * exact, and zero or less switches it back to unlimited.
 */
using System;
using System.Collections.ObjectModel;
using QUARATOR.Client;
using QUARATOR.Core;
using QUARATOR.ExternalSystem;
using QUARATOR.Business.Money;
namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Describes one recipient (counterparty) in the check: name, tax number, bank details,
    /// account, agreement number and agreement start date.
    /// </summary>
    public class AcceptInAdvanceGivenOutRecipient : QUARATOR.Core.ObservableObject
    {
        #region fields
        private String m_Name;
        private Decimal m_INN;
        private String m_BIC;
        private String m_BankName;
        private String m_CorrespondentAccount;
        private String m_AgreeNumber;
        private DateTime m_AgreeBeginDate;
        private String m_AccountNumber;
        #endregion
        #region ctor()
        /// <summary>
        /// Every string starts empty rather than null and the date starts at DateTime's default
        /// value. INN is not set and stays 0.
        /// </summary>
        public AcceptInAdvanceGivenOutRecipient()
        {
            m_Name = String.Empty;
            m_BIC = String.Empty;
            m_BankName = String.Empty;
            m_CorrespondentAccount = String.Empty;
            m_AgreeNumber = String.Empty;
            m_AgreeBeginDate = new DateTime();
            m_AccountNumber = String.Empty;
        }
        #endregion
        #region BankClientName/Имя получателя (контрагента)
        public String Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        #endregion
        #region BIC/БИК
        public String BIC
        {
            get { return m_BIC; }
            set
            {
                m_BIC = value;
                RaisePropertyChanged(() => BIC);
            }
        }
        #endregion
        #region BankClientBank/Наименование банка получателя
        public String BankName
        {
            get { return m_BankName; }
            set
            {
                m_BankName = value;
                RaisePropertyChanged(() => BankName);
            }
        }
        #endregion
        #region CorrespondentAccount/Корр счет 
        public String CorrespondentAccount
        {
            get { return m_CorrespondentAccount; }
            set
            {
                m_CorrespondentAccount = value;
                RaisePropertyChanged(() => CorrespondentAccount);
            }
        }
        #endregion
        #region AgreeNumber/Акцепт
        public String AgreeNumber
        {
            get { return m_AgreeNumber; }
            set
            {
                m_AgreeNumber = value;
                RaisePropertyChanged(() => AgreeNumber);
            }
        }
        #endregion
        #region БИН
        public Decimal INN
        {
            get { return m_INN; }
            set
            {
                m_INN = value;
                RaisePropertyChanged(() => INN);
            }
        }
        #endregion
        #region DateBegin
        public DateTime AgreeBeginDate
        {
            get { return m_AgreeBeginDate; }
            set
            {
                m_AgreeBeginDate = value;
                RaisePropertyChanged(() => AgreeBeginDate);
            }
        }
        #endregion
        #region AccountNumber/Счет получателя
        public String AccountNumber
        {
            get { return m_AccountNumber; }
            set
            {
                m_AccountNumber = value;
                RaisePropertyChanged(() => AccountNumber);
            }
        }
        #endregion
    }

   /// <summary>
   /// Holds the check's settings and recipient list. Sum rules use
   /// IsExactlyAcceptSumm/IsNotExactlyAcceptSumm and count rules use
   /// IsExactlyDocumentsCount/IsNotExactlyDocumentsCount.
   /// </summary>
   public class AcceptInAdvanceGivenOutConformityCheckBlock : ObservableObject
    {
        #region fields
        private ObservableCollection<AcceptInAdvanceGivenOutRecipient> m_RecipientDescriptionsCollection;
        private RDocumentsSumForAcceptInAdvanceGivenOut m_SummMode;
        private RDocumentsCountForAcceptInAdvanceGivenOut m_DocumentsCountMode;
        private RSum m_ExactlyAcceptSumm;
        private RSum m_LowAcceptSumm;
        private RSum m_HighAcceptSumm;
        private Decimal m_ExactlyDocumentsForAcceptCount;
        private RSum m_WholeAcceptSumm;
        #endregion
        #region ctor()
        public AcceptInAdvanceGivenOutConformityCheckBlock()
            : base()
        {
            // The count mode is first set to ExactlyCount and then overwritten below. A new block
            // therefore starts with exact sum matching and an unlimited document count.
            m_DocumentsCountMode = RDocumentsCountForAcceptInAdvanceGivenOut.ExactlyCount;
            m_SummMode = RDocumentsSumForAcceptInAdvanceGivenOut.ExactlySumm;
            // Each sum gets its own empty RSum, so the sum properties are non-null from the start.
            m_WholeAcceptSumm = new RSum();
            m_ExactlyAcceptSumm = new RSum();
            m_LowAcceptSumm = new RSum();
            m_HighAcceptSumm = new RSum();
            m_DocumentsCountMode = RDocumentsCountForAcceptInAdvanceGivenOut.UnlimitedCount;
        }
        #endregion
        #region ExactlyDocumentsForAcceptCount/Точное значение количества документов для дополнительного акцепта

        public Decimal ExactlyDocumentsForAcceptCount
        {
            get { return m_ExactlyDocumentsForAcceptCount; }
            set
            {
                m_ExactlyDocumentsForAcceptCount = value;
                // A positive count selects ExactlyCount, and 0 or less selects UnlimitedCount. For
                // example, 3 selects exact and 0 unlimited. Both boolean views are notified
                // because both depend on this mode.
                m_DocumentsCountMode = value > 0 ? RDocumentsCountForAcceptInAdvanceGivenOut.ExactlyCount : RDocumentsCountForAcceptInAdvanceGivenOut.UnlimitedCount;
                RaisePropertyChanged(() => ExactlyDocumentsForAcceptCount);
                RaisePropertyChanged(() => IsExactlyDocumentsCount);
                RaisePropertyChanged(() => IsNotExactlyDocumentsCount);
            }
        }
        #endregion
        #region ExactlyAcceptSumm/Точное значение суммы
        public RSum ExactlyAcceptSumm
        {
            get { return m_ExactlyAcceptSumm; }
            set
            {
                m_ExactlyAcceptSumm = value;
                RaisePropertyChanged(() => ExactlyAcceptSumm);
            }
        }
        #endregion
        #region LowAcceptSumm/Минимальное значение суммы
        public RSum LowAcceptSumm
        {
            get { return m_LowAcceptSumm; }
            set
            {
                m_LowAcceptSumm = value;
                RaisePropertyChanged(() => LowAcceptSumm);
            }
        }
        #endregion
        #region HighAcceptSumm/Максимальное значение суммы
        public RSum HighAcceptSumm
        {
            get { return m_HighAcceptSumm; }
            set
            {
                m_HighAcceptSumm = value;
                RaisePropertyChanged(() => HighAcceptSumm);
            }
        }
        #endregion
        #region IsExactlyAcceptSumm/Сумма акцепта по документу точно равна хотя бы одному из следующих документов
        public Boolean IsExactlyAcceptSumm
        {
            get { return m_SummMode == RDocumentsSumForAcceptInAdvanceGivenOut.ExactlySumm; }
            set
            {
                // False selects Range. Only this property's change is raised, not that of
                // IsNotExactlyAcceptSumm, although that property reads the same field.
                m_SummMode = value ? RDocumentsSumForAcceptInAdvanceGivenOut.ExactlySumm : RDocumentsSumForAcceptInAdvanceGivenOut.Range;
                RaisePropertyChanged(() => IsExactlyAcceptSumm);
            }
        }
        #endregion
        #region IsNotExactlyAcceptSumm/Сумма акцепта по документу находится в пределах от минимальной до максимальной суммы в списке платежей
        public Boolean IsNotExactlyAcceptSumm
        {
            get { return !IsExactlyAcceptSumm; }
            set
            {
                // True selects Range, the inverse of IsExactlyAcceptSumm. Only this property's own
                // change is raised.
                m_SummMode = value ? RDocumentsSumForAcceptInAdvanceGivenOut.Range : RDocumentsSumForAcceptInAdvanceGivenOut.ExactlySumm;
                RaisePropertyChanged(() => IsNotExactlyAcceptSumm);
            }
        }
        #endregion
        #region IsExactlyDocumentsCount/Точное количество документов в платежном поручении
        public Boolean IsExactlyDocumentsCount
        {
            get { return m_DocumentsCountMode == RDocumentsCountForAcceptInAdvanceGivenOut.ExactlyCount; }
            set
            {
                // Changes only the mode. ExactlyDocumentsForAcceptCount keeps its value, so the
                // mode and the count can disagree until the count is set again.
                m_DocumentsCountMode = value ? RDocumentsCountForAcceptInAdvanceGivenOut.ExactlyCount : RDocumentsCountForAcceptInAdvanceGivenOut.UnlimitedCount;
                RaisePropertyChanged(() => IsExactlyDocumentsCount);
            }
        }
        #endregion
        #region IsNotExactlyDocumentsCount/Произвольное количество документом в платежном поручении
        public Boolean IsNotExactlyDocumentsCount
        {
            get { return !IsExactlyDocumentsCount; }
            set
            {
                // Inverse of IsExactlyDocumentsCount. Only this property's own change is raised.
                m_DocumentsCountMode = value ? RDocumentsCountForAcceptInAdvanceGivenOut.UnlimitedCount : RDocumentsCountForAcceptInAdvanceGivenOut.ExactlyCount;
                RaisePropertyChanged(() => IsNotExactlyDocumentsCount);
            }
        }
        #endregion
        #region RecipientDescriptionsCollection/Коллекция описаний получателей отмененных платежей.
        #region RecipientDescriptionsCollection/Коллекция описаний получателей отмененных платежей.
        public ObservableCollection<AcceptInAdvanceGivenOutRecipient>
            RecipientDescriptionsCollection
        {
            #region Get
            get
            {
                // The getter creates an empty collection on first read, so callers never receive
                // null.
                if (m_RecipientDescriptionsCollection == null)
                {
                    m_RecipientDescriptionsCollection = new ObservableCollection<AcceptInAdvanceGivenOutRecipient>();
                }

                return m_RecipientDescriptionsCollection;
            }
            #endregion
            #region Set
            set
            {
                m_RecipientDescriptionsCollection = value;
                RaisePropertyChanged(() => RecipientDescriptionsCollection);
            }
            #endregion
        }
        #endregion
        #endregion
        #region IsRecipientDescriptionsCollectionNotEmpty/Есть ли контрагенты в коллекциии получателей
        public Boolean IsRecipientDescriptionsCollectionNotEmpty
        {
            #region IsRecipientDescriptionsCollectionNotEmpty/Есть ли контрагенты в коллекциии получателей
            // Reading this through RecipientDescriptionsCollection creates the collection if
            // needed, so the result is false rather than an exception when nothing was set.
            get { return RecipientDescriptionsCollection.Count > 0; }
            #endregion
            #region IsRecipientDescriptionsCollectionNotEmpty/Есть ли контрагенты в коллекциии получателей
            set
            {
                // The assigned value is ignored. Setting the property only raises a change
                // notification, which re-evaluates the count for bound views after recipients are
                // added or removed.
                RaisePropertyChanged(() => IsRecipientDescriptionsCollectionNotEmpty);
            }
            #endregion
        }
        #endregion







        #region WholeAcceptSumm/Общая сумма акцепта

        public RSum WholeAcceptSumm
        {
            get { return m_WholeAcceptSumm; }
            set
            {
                m_WholeAcceptSumm = value;
                RaisePropertyChanged(() => WholeAcceptSumm);
            }
        }
        #endregion
    }
}
