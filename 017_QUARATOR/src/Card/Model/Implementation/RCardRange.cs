/*
 * Holds the settings of one card number range: its bounds, PAN length, card kind, embossing
 * formats, number templates and many processing flags. Each setting maps to a stored-procedure
 * parameter through the RSavedProperty and RSavedClassProperty attributes. Most getters call
 * CheckLoad before returning a backing field. Most setters raise a change notification for the
 * property and a "Changed" notification. Several stored decimals also have typed views, such as
 * flag enums or booleans where exactly 1 means true, and each pair writes the same field. Related
 * lists are loaded on first read and cached. NeedToSaveBase prepares dependent fields and
 * payment-system links before VirtSaveBase writes them, and VirtCheckValueBase validates one
 * property name per call.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Core.AdditionalInfo;
using System.Data;
using System.Xml.Schema;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;
using QUARATOR.Data;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.TypeManager;
using QUARATOR.Card.PLSQL.StroredProcedures;
namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// The class-level attributes bind ID to the IssBINRangCode parameter as a decimal in three
    /// ways: as input on load, as the delete key, and as InputOutput on save, so the save procedure
    /// can write a value back into ID. New is passed as the IsNew input and Name as the range
    /// description.
    /// </summary>
    [RLoadProcedure("rcard_net.GetCard_DataRange", ThisOnly = true)]
    [RSavedProcedure("rcard_net.CardRange_Save", ThisOnly = true)]
    [RDeleteProcedure("rcard_net.CardRange_Delete", ThisOnly = true)]
    [QUARATOR.Common.RSavedClassProperty("CardDataRangeID", "IssBINRangCode", "ID"
        , DeleteOraType = DbParameterType.Decimal
        , DeleteName = "IssBINRangCode"
        , LoadOraType = DbParameterType.Decimal
        , LoadDirection = ParameterDirection.Input
        , SavedOraType = DbParameterType.Decimal
        , SavedDirection = ParameterDirection.InputOutput)]
    [QUARATOR.Common.RSavedClassProperty("", "IsNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [QUARATOR.Common.RSavedClassProperty("B62IBRD", "IssBINRangeDescript", "Name")]
    public class RCardRange : ROverloadedOnServerObject, ICardRange, IDynamicTypeDescriptor
    {
        /// <summary>
        /// Stored decimal form of the card kind. It and kindOfCard are two views of one value. Each
        /// setter in this class that changes one of them also rewrites the other.
        /// </summary>
        private decimal kindOfCardID; // b62KNoC
        /// <summary>
        /// ИД вида карты
        /// </summary>
        [RSavedProperty("B62KNOC", "KindOfCard")]
        private decimal KindOfCardID
        {
            get
            {
                this.CheckLoad();
                return this.kindOfCardID;
            }
            set
            {
                this.kindOfCardID = value;
                // The cast to the flags enum keeps KindOfCard in step with the stored number. For
                // example, a loaded value whose bits are Magnetic plus Smart makes IsMagnetic and
                // IsSmart both read true.
                this.kindOfCard = (RCardRangeKindOFCards)this.kindOfCardID;

                // All four Is* kind flags are computed from kindOfCard. One write to the stored
                // number can flip any of them, so every one is announced here, not only the bit
                // that changed.
                this.NotifyPropertyChanged<bool>(() => this.IsVirtual);
                this.NotifyPropertyChanged<bool>(() => this.IsMagnetic);
                this.NotifyPropertyChanged<bool>(() => this.IsSmart);
                this.NotifyPropertyChanged<bool>(() => this.IsSmartMagnetic);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Typed flags view of the card kind. The public properties IsMagnetic, IsSmart,
        /// IsSmartMagnetic, IsVirtual and Include all read it.
        /// </summary>
        private RCardRangeKindOFCards kindOfCard;
        /// <summary>
        /// Marked for validation. The KindOfCard branch of VirtCheckValueBase rejects None, and it
        /// rejects Virtual combined with any other kind.
        /// </summary>
        [RValidateProperty]
        public RCardRangeKindOFCards KindOfCard
        {
            get
            {
                this.CheckLoad();
                return this.kindOfCard;
            }
            set
            {
                this.kindOfCard = value;
                this.RaisePropertyChanged<RCardRangeKindOFCards>(() => this.KindOfCard);

                // Goes through the private KindOfCardID setter instead of the field. That stores
                // the decimal and raises the Is* and "Changed" notifications. Its cast back to the
                // enum reproduces the value just assigned.
                this.KindOfCardID = (decimal)this.kindOfCard;
            }
        }

        /// <summary>
        /// Validation treats null and any value of 0 or less alike and reports "not set". So 0 days
        /// is rejected, not taken as delete at once.
        /// </summary>
        private decimal? daysBeforeDelete; // b62DBFD
        /// <summary>
        /// количество дней после закрытия карты до удаления
        /// </summary>
        [RSavedProperty("B62DBFD", "DaysBeforeDelete")]
        [RValidateProperty]
        public decimal? DaysBeforeDelete
        {
            get
            {
                this.CheckLoad();
                return this.daysBeforeDelete;
            }
            set
            {
                this.daysBeforeDelete = value;

                this.NotifyPropertyChanged<decimal?>(() => this.DaysBeforeDelete);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Total card number length. Validation accepts 12 through 19 inclusive. When it is
        /// positive, each range bound must be exactly one character shorter; for example, PANLength
        /// 16 requires 15-character IssBINRangBegin and IssBINRangEnd strings.
        /// </summary>
        private decimal? pANLength; // b62PANL
        /// <summary>
        /// длина PAN для эмбоссирования         
        /// </summary>
        [RSavedProperty("B62PANL", "PANLength")]
        [RValidateProperty]
        public decimal? PANLength
        {
            get
            {
                this.CheckLoad();
                return this.pANLength;
            }
            set
            {
                this.pANLength = value;

                this.NotifyPropertyChanged<decimal?>(() => this.PANLength);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Required by validation only in the sense of having a value; any number, 0 included,
        /// passes the ServiceCode check.
        /// </summary>
        private decimal? serviceCode; // b62SVCD
        /// <summary>
        /// сервис-код
        /// </summary>
        [RSavedProperty("B62SVCD", "ServiceCode")]
        [RValidateProperty]
        public decimal? ServiceCode
        {
            get
            {
                this.CheckLoad();
                return this.serviceCode;
            }
            set
            {
                this.serviceCode = value;

                this.NotifyPropertyChanged<decimal?>(() => this.ServiceCode);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// This and the next three day counts carry no RValidateProperty and have no branch in
        /// VirtCheckValueBase, so null or any number is accepted.
        /// </summary>
        private decimal? dropAutCashElectDay; // b62DAEC
        /// <summary>
        /// Кол-во дней разрешения на снятие наличных по электронным операциям продавца после окончания срока действия карты        
        /// </summary>
        [RSavedProperty("B62DACE", "DropAutCashElectDay")]
        public decimal? DropAutCashElectDay
        {
            get
            {
                this.CheckLoad();
                return this.dropAutCashElectDay;
            }
            set
            {
                this.dropAutCashElectDay = value;

                this.NotifyPropertyChanged<decimal?>(() => this.DropAutCashElectDay);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? dropAutCashHandDay; // b62DAHC
        /// <summary>
        /// Кол-во дней разрешения на ручные авторизованные операции по снятию наличных 
        /// после окончания срока действия карты
        /// </summary>
        [RSavedProperty("B62DACH", "DropAutCashHandDay")]
        public decimal? DropAutCashHandDay
        {
            get
            {
                this.CheckLoad();
                return this.dropAutCashHandDay;
            }
            set
            {
                this.dropAutCashHandDay = value;

                this.NotifyPropertyChanged<decimal?>(() => this.DropAutCashHandDay);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? dropAutRetElectDay; // b62DARE
        /// <summary>
        /// Кол-во дней разрешения на электронные операции по возврату товара 
        /// после окончания срока карты
        /// </summary>
        [RSavedProperty("B62DARE", "DropAutRetElectDay")]
        public decimal? DropAutRetElectDay
        {
            get
            {
                this.CheckLoad();
                return this.dropAutRetElectDay;
            }
            set
            {
                this.dropAutRetElectDay = value;

                this.NotifyPropertyChanged<decimal?>(() => this.DropAutRetElectDay);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? dropAutRetHandDay; // b62DARH
        /// <summary>
        /// Кол-во дней разрешения на ручные авторизованные операции по возврату товара после окончания срока карты
        /// </summary>
        [RSavedProperty("B62DARH", "DropAutRetHandDay")]
        public decimal? DropAutRetHandDay
        {
            get
            {
                this.CheckLoad();
                return this.dropAutRetHandDay;
            }
            set
            {
                this.dropAutRetHandDay = value;

                this.NotifyPropertyChanged<decimal?>(() => this.DropAutRetHandDay);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Raw stored value behind two typed views. FinAuthorisation reads it as flags.
        /// MatchingWithOutAuthorisation reads true whenever any value is present.
        /// </summary>
        private decimal? addCompareTerms; // B62ADCT
        /// <summary>
        /// Дополнительные условия для авторизации КСФОТО        
        /// </summary>
        [RSavedProperty("B62ADCT", "AddCompareTerms")]
        private decimal? АddCompareTerms
        {
            get
            {
                this.CheckLoad();
                return this.addCompareTerms;
            }
            set
            {
                this.addCompareTerms = value;
                // A null stored value maps to RFinAuthorisationFlags.None. Any other value is cast
                // straight to the flags enum, bit for bit.
                rFinAuthorisation = value.HasValue ? (RFinAuthorisationFlags)value.Value : RFinAuthorisationFlags.None;

                this.NotifyPropertyChanged<decimal?>(()=>this.АddCompareTerms);
                this.NotifyPropertyChanged<RFinAuthorisationFlags>(()=>this.FinAuthorisation);
                // Presence, not content, drives the matching switch. A stored 0 still means
                // matching is on, which is why the MatchingWithOutAuthorisation setter seeds 0
                // instead of leaving null.
                objMatchingWithOutAuthorisation = addCompareTerms != null;
                this.NotifyPropertyChanged<bool>(() => this.MatchingWithOutAuthorisation);
                this.NotifyPropertyChanged("Changed");
            }

        }

        /// <summary>
        /// Boolean switch that NeedToSaveBase consults: when it is false at save time, the private
        /// terms property is set to null before the row is written.
        /// </summary>
        private bool objMatchingWithOutAuthorisation;
        public bool MatchingWithOutAuthorisation
        {
            get
            {
                this.CheckLoad();
                return objMatchingWithOutAuthorisation;
            }
            set
            {
                objMatchingWithOutAuthorisation = value;
                this.RaisePropertyChanged<bool>(() => this.MatchingWithOutAuthorisation);

                // Turning matching on with no stored terms seeds 0, so the terms survive
                // NeedToSaveBase. Turning it off leaves the stored value alone until that
                // save-time step clears it.
                if(objMatchingWithOutAuthorisation && addCompareTerms== null)
                    addCompareTerms = 0;
            }
        }
        /// <summary>
        /// Typed flags view of addCompareTerms. The AddCompareTerms setter refreshes it, and its
        /// own setter writes the integer form back.
        /// </summary>
        private RFinAuthorisationFlags rFinAuthorisation;
        public RFinAuthorisationFlags FinAuthorisation
        {
            get { this.CheckLoad(); return rFinAuthorisation;}
            set 
            {
                rFinAuthorisation = value;
                this.RaisePropertyChanged<RFinAuthorisationFlags>(() => this.FinAuthorisation);

                // Writes the flags' integer value straight into the stored field, bypassing the
                // private property and its notifications. For example, if the set flags have
                // values 1 and 4, 5 is stored.
                addCompareTerms = (int)rFinAuthorisation;
            }
        }

        /// <summary>
        /// Validation requires only that a value is present; 0 is accepted.
        /// </summary>
        private decimal? pVKI; // b62PVKI
        /// <summary>
        /// Номер PVK индекса по CVV        
        /// </summary>
        [RSavedProperty("B62PVKI", "PVKI")]
        [RValidateProperty]
        public decimal? PVKI
        {
            get
            {
                this.CheckLoad();
                return this.pVKI;
            }
            set
            {
                this.pVKI = value;

                this.NotifyPropertyChanged<decimal?>(() => this.PVKI);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Hours to wait for an off-line operation, as the summary states. It is not validated.
        /// </summary>
        private decimal? dayOffLineWait; // b62DOLW        
        /// <summary>
        /// срок ожидания выполнения офф-лайн операции, ч
        /// </summary>
        [RSavedProperty("B62DOLW", "DayOffLineWait")]
        public decimal? DayOffLineWait
        {
            get
            {
                this.CheckLoad();
                return this.dayOffLineWait;
            }
            set
            {
                this.dayOffLineWait = value;

                this.NotifyPropertyChanged<decimal?>(() => this.DayOffLineWait);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Validation requires only that a value is present.
        /// </summary>
        private decimal? issuerCenterID; // b62ICID
        /// <summary>
        /// код ЦА
        /// </summary>
        [RSavedProperty("B62ICID", "IssuerCenterID")]
        [RValidateProperty]
        public decimal? IssuerCenterID
        {
            get
            {
                this.CheckLoad();
                return this.issuerCenterID;
            }
            set
            {
                this.issuerCenterID = value;

                this.NotifyPropertyChanged<decimal?>(() => this.IssuerCenterID);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Issuer key text. The getter normalises null to empty, so the IssuerKey validation check
        /// catches both missing and empty keys with one IsNullOrEmpty test.
        /// </summary>
        private string issuerKey; // b62IKEY
        /// <summary>
        /// ключ эмитента
        /// </summary>
        [RSavedProperty("B62IKEY", "IssuerKey")]
        [RValidateProperty]
        public string IssuerKey
        {
            get
            {
                this.CheckLoad();
                // The replacement is written into the field itself. From the first read on, the
                // property returns an empty string rather than null, even before any save.
                if (string.IsNullOrEmpty(issuerKey))
                    issuerKey = string.Empty;
                return this.issuerKey;
            }
            set
            {
                this.issuerKey = value;

                this.NotifyPropertyChanged<string>(() => this.IssuerKey);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Validation requires a date to be present; no range of dates is checked.
        /// </summary>
        private DateTime? datePINVerifKeyIndex; // b62DPVK
        /// <summary>
        /// дата окончания действия ключа проверочного PINa
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("B62DPVK", "DatePINVerifKeyIndex")]
        public DateTime? DatePINVerifKeyIndex
        {
            get
            {
                this.CheckLoad();
                return this.datePINVerifKeyIndex;
            }
            set
            {
                this.datePINVerifKeyIndex = value;

                this.NotifyPropertyChanged<DateTime?>(() => this.DatePINVerifKeyIndex);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Stored decimal behind SpecialCardWorkConditions and the five boolean flags below. All of
        /// them rewrite this field and the enum together.
        /// </summary>
        private decimal cardSettlementFlag; // B62CSFL
        /// <summary>
        /// флаг признаков реализации карт в БПК процессинге
        /// </summary>
        [RSavedProperty("B62CSFL", "CardSettlementFlag")]
        private decimal CardSettlementFlag
        {
            get
            {
                this.CheckLoad();
                return this.cardSettlementFlag;
            }
            set
            {
                this.cardSettlementFlag = value;
                // Keeps the enum view in step with the stored number, so every boolean flag reads
                // the new bits on its next access.
                rSpecialCardWorkConditions = (RSpecialCardWorkConditionsFlags)cardSettlementFlag;

                this.NotifyPropertyChanged<decimal>(() => this.CardSettlementFlag);
                this.NotifyPropertyChanged<RSpecialCardWorkConditionsFlags>(()=>this.SpecialCardWorkConditions);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private RSpecialCardWorkConditionsFlags rSpecialCardWorkConditions;
        public RSpecialCardWorkConditionsFlags SpecialCardWorkConditions
        {
            get
            {
                this.CheckLoad();
                return rSpecialCardWorkConditions;
            }
            set
            {
                rSpecialCardWorkConditions = value;
                // Writes the decimal field directly, so the private CardSettlementFlag setter and
                // its "Changed" notification are not involved here.
                cardSettlementFlag = (decimal)rSpecialCardWorkConditions;

                this.NotifyPropertyChanged<RSpecialCardWorkConditionsFlags>(() => this.SpecialCardWorkConditions);
            }
        }
        /// <summary>
        /// карты диапазона не подлежат актуализации
        /// </summary>
        public bool IsActualisationIsImpossible
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.ActualisationIsPossible);
            }
            set
            {
                // Each boolean flag setter builds the new mask from the current enum with one bit
                // set or cleared. It stores the mask as the decimal, then casts back so both views
                // match. For example, a mask of 0 with a flag of value 2 set stores 2.
                if (value)
                    cardSettlementFlag = (decimal)BitUtility.BitSet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.ActualisationIsPossible);
                else
                    cardSettlementFlag = (decimal)BitUtility.BitClear<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.ActualisationIsPossible);
                rSpecialCardWorkConditions = (RSpecialCardWorkConditionsFlags)cardSettlementFlag;

                this.NotifyPropertyChanged("IsActualisationIsImpossible");
            }
        }
        /// <summary>
        /// подеражка быстрой регистрации карты
        /// </summary>
        public bool IsFastRegistation
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.FastRegistation);
            }
            set
            {
                // Same set-or-clear step as the other flags, applied to the FastRegistation bit
                // only. The other bits of the mask are carried over unchanged.
                if (value)
                    cardSettlementFlag = (decimal)BitUtility.BitSet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.FastRegistation);
                else
                    cardSettlementFlag = (decimal)BitUtility.BitClear<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.FastRegistation);
                rSpecialCardWorkConditions = (RSpecialCardWorkConditionsFlags)cardSettlementFlag;
                
                this.NotifyPropertyChanged("IsFastRegistation");
            }
        }
        /// <summary>
        /// флаг  "Для экстренно перевыпускаемых карт"
        /// </summary>
        public bool IsForEmergencyCard
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.EmergencyCardIssue);
            }
            set
            {
                // Applies the set-or-clear step to the EmergencyCardIssue bit and leaves the rest
                // of the mask as it was.
                if (value)
                    cardSettlementFlag = (decimal)BitUtility.BitSet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.EmergencyCardIssue);
                else
                    cardSettlementFlag = (decimal)BitUtility.BitClear<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.EmergencyCardIssue);
                rSpecialCardWorkConditions = (RSpecialCardWorkConditionsFlags)cardSettlementFlag;

                this.NotifyPropertyChanged<bool>(() => this.IsForEmergencyCard);
            }
        }
        /// <summary>
        /// флаг "Для предоплаченных карт"
        /// </summary>
        public bool IsForPrepaidCard
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.PrepaidCardIssue);
            }
            set
            {
                // Applies the set-or-clear step to the PrepaidCardIssue bit. This flag is separate
                // from IsPreparedCardRange, which lives in AddSign.
                if (value)
                    cardSettlementFlag = (decimal)BitUtility.BitSet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.PrepaidCardIssue);
                else
                    cardSettlementFlag = (decimal)BitUtility.BitClear<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.PrepaidCardIssue);
                rSpecialCardWorkConditions = (RSpecialCardWorkConditionsFlags)cardSettlementFlag;

                this.NotifyPropertyChanged<bool>(() => this.IsForPrepaidCard);
            }
        }
        // Не использовать PIN-конверты
        public bool NotUseEnvelopePIN
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.NotUseEnvelopePIN);
            }
            set
            {
                // Applies the set-or-clear step to the NotUseEnvelopePIN bit of the shared mask.
                if (value)
                    cardSettlementFlag = (decimal)BitUtility.BitSet<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.NotUseEnvelopePIN);
                else
                    cardSettlementFlag = (decimal)BitUtility.BitClear<RSpecialCardWorkConditionsFlags>(rSpecialCardWorkConditions, RSpecialCardWorkConditionsFlags.NotUseEnvelopePIN);
                rSpecialCardWorkConditions = (RSpecialCardWorkConditionsFlags)cardSettlementFlag;

                this.NotifyPropertyChanged<bool>(() => this.NotUseEnvelopePIN);
            }
        }




        /// <summary>
        /// Saved with an empty column name, so only the SignLuhnGenerate parameter name is given
        /// for it.
        /// </summary>
        private decimal? signLuhnGenerate;
        /// <summary>
        /// признак наличия контрольного числа
        /// </summary>
        [RSavedProperty("", "SignLuhnGenerate")]
        private decimal? SignLuhnGenerate
        {
            get
            {
                this.CheckLoad();
                return this.signLuhnGenerate;
            }
            set
            {
                this.signLuhnGenerate = value;

                this.NotifyPropertyChanged<decimal?>(() => this.SignLuhnGenerate);
                this.NotifyPropertyChanged<bool>(() => this.IsGenerateLuhn);
                this.NotifyPropertyChanged("Changed");
            }
        }
        public bool IsGenerateLuhn
        {
            get
            {
                this.CheckLoad();

                // The flag is not loaded with the range, so an unset flag reads as "generate Luhn
                // digit"; only an explicit 0 turns it off.
                return SignLuhnGenerate != decimal.Zero;
            }
            set
            {
                // Stores 1 or 0, never null. Once the flag is set through this property, the
                // getter's default for an unset value no longer applies.
                this.signLuhnGenerate = value? 1:0;

                this.NotifyPropertyChanged<decimal?>(() => this.SignLuhnGenerate);
                this.RaisePropertyChanged<bool>(() => this.IsGenerateLuhn);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Stored block sign of the range. IsBlockRange reads it as exactly 1, and Include requires
        /// exactly 0.
        /// </summary>
        private decimal signBlockRang; // b62SBLR
        /// <summary>
        /// признак блокировки диапазона
        /// </summary>
        [RSavedProperty("B62SBLR", "SignBlockRang")]
        private decimal SignBlockRang
        {
            get
            {
                this.CheckLoad();
                return this.signBlockRang;
            }
            set
            {
                this.signBlockRang = value;

                this.NotifyPropertyChanged<decimal>(() => this.SignBlockRang);
                this.NotifyPropertyChanged<bool>(() => this.IsBlockRange);
                this.NotifyPropertyChanged("Changed");
            }
        }
        public bool IsBlockRange
        {
            get
            {
                this.CheckLoad();

                // Only an exact 1 counts as blocked. Because Include needs exactly 0, any other
                // stored number, such as 2, reads as neither blocked nor included.
                return SignBlockRang == decimal.One;
            }
            set
            {
                this.signBlockRang = value ? 1 : 0;

                this.NotifyPropertyChanged<decimal>(() => this.SignBlockRang);
                this.NotifyPropertyChanged<bool>(() => this.IsBlockRange);
            }
        }

        /// <summary>
        /// Saved with an empty column name, under the parameter name OperatorID only.
        /// </summary>
        private decimal operatorID; // operatorid
        /// <summary>
        /// ИД пользователя изменившего запись
        /// </summary>
        [RSavedProperty("", "OperatorID")]
        public decimal OperatorID
        {
            get
            {
                this.CheckLoad();
                return this.operatorID;
            }
            set
            {
                this.operatorID = value;

                this.NotifyPropertyChanged<decimal>(() => this.OperatorID);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Stored text of the embossing algorithm. NeedToSaveBase overwrites it with
        /// EmbossinNameAlgorithm.ToString() before every save, so edits made on the parsed object
        /// reach storage.
        /// </summary>
        private string embossingAlgoritm; // b62EMBA
        /// <summary>
        /// алгоритм эмбоссирования        
        /// </summary>
        [RSavedProperty("B62EMBA", "EmbossingAlgoritm")]

        public string EmbossingAlgoritm
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(embossingAlgoritm))
                    embossingAlgoritm = string.Empty;
                return this.embossingAlgoritm;
            }
            set
            {
                this.embossingAlgoritm = value;

                this.NotifyPropertyChanged<string>(() => this.EmbossingAlgoritm);
                this.NotifyPropertyChanged<EmbossingAlgorithm>(() => this.EmbossinNameAlgorithm);
                this.NotifyPropertyChanged("Changed");
            }
        }
        /// <summary>
        /// Parsed algorithm object, built once from embossingAlgoritm on first read and then
        /// cached. IsValidEmbossingNameForLanguageBans reads its LanguageBan.
        /// </summary>
        private EmbossingAlgorithm objEmbossingNameAlgorithm;
        public EmbossingAlgorithm EmbossinNameAlgorithm
        {
            get
            {
                this.CheckLoad();
                if (objEmbossingNameAlgorithm == null)
                    objEmbossingNameAlgorithm = new EmbossingAlgorithm(embossingAlgoritm);
                return objEmbossingNameAlgorithm;
            }
        }

        private decimal randomGenPAN; // b62RPAN
        /// <summary>
        /// Случайная генерация номеров карт
        /// </summary>
        [RSavedProperty("B62RPAN", "RandomGenPAN")]
        public decimal RandomGenPAN
        {
            get
            {
                this.CheckLoad();
                return this.randomGenPAN;
            }
            set
            {
                this.randomGenPAN = value;

                this.NotifyPropertyChanged<decimal>(() => this.RandomGenPAN);
                this.NotifyPropertyChanged<bool>(() => this.IsRandomGenPAN);
                this.NotifyPropertyChanged("Changed");
            }
        }
        /// <summary>
        /// True only when the stored value is exactly 1. This getter does not call CheckLoad
        /// itself; RandomGenPAN does it on its behalf.
        /// </summary>
        public bool IsRandomGenPAN
        {
            get
            {
                return RandomGenPAN == decimal.One;
            }
            set
            {
                // Writes the field directly, so the "Changed" notification raised by the
                // RandomGenPAN setter does not happen here.
                this.randomGenPAN = value ? 1 : 0;

                this.NotifyPropertyChanged<bool>(() => this.IsRandomGenPAN);
                this.NotifyPropertyChanged<decimal>(() => this.RandomGenPAN);
            }
        }

        /// <summary>
        /// Access group of the range. Validation requires a positive value, and HasRight reads it
        /// with .Value.
        /// </summary>
        private int? objectTag; // b62TAGO
        /// <summary>
        /// группа доступа
        /// </summary>
        [RSavedProperty("B62TAGO", "ObjectTag")]
        [RValidateProperty]
        public int? ObjectTag
        {
            get
            {
                this.CheckLoad();
                return this.objectTag;
            }
            set
            {
                this.objectTag = value;

                this.NotifyPropertyChanged<int?>(() => this.ObjectTag);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Validation requires only a value; 0 passes.
        /// </summary>
        private decimal? issuerIdCode; // b62IIDC
        /// <summary>
        /// код эмитента
        /// </summary>
        [RSavedProperty("B62IIDC", "IssuerIdCode")]
        [RValidateProperty]
        public decimal? IssuerIdCode
        {
            get
            {
                this.CheckLoad();
                return this.issuerIdCode;
            }
            set
            {
                this.issuerIdCode = value;

                this.NotifyPropertyChanged<decimal?>(() => this.IssuerIdCode);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Card validity in months. Validation rejects null and anything of 0 or less.
        /// </summary>
        private decimal? expiryMonth; // b62EXPM
        /// <summary>
        /// срок действия карты, мес        
        /// </summary>
        [RSavedProperty("B62EXPM", "ExpiryMonth")]
        [RValidateProperty]
        public decimal? ExpiryMonth
        {
            get
            {
                this.CheckLoad();
                return this.expiryMonth;
            }
            set
            {
                this.expiryMonth = value;

                this.NotifyPropertyChanged<decimal?>(() => this.ExpiryMonth);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Stored personalization center ID. It is linked to the cached PersonalizationCenter
        /// object: setting one updates or invalidates the other.
        /// </summary>
        private decimal? centerPersonID; // b62CPID
        /// <summary>
        /// код ЦП        
        /// </summary>
        [RSavedProperty("B62CPID", "CenterPersonID")]
        [RValidateProperty]
        public decimal? CenterPersonID
        {
            get
            {
                this.CheckLoad();
                return this.centerPersonID;
            }
            set
            {
                this.centerPersonID = value;

                this.NotifyPropertyChanged<decimal?>(() => this.CenterPersonID);
                this.NotifyPropertyChanged("Changed");
                // Dropping the cached system forces PersonalizationCenter to look it up again for
                // the new ID on its next read.
                personalizationCenter = null;
                this.NotifyPropertyChanged<IExternalSystem>(() => this.PersonalizationCenter);
            }
        }
        private IExternalSystem personalizationCenter;
        public IExternalSystem PersonalizationCenter
        {
            get
            {
                this.CheckLoad();
                // Looks a center up only for a positive ID, so null and 0 give null. The match
                // comes from the card manager's full list. A miss leaves the cache null, so later
                // reads search again.
                if (personalizationCenter == null && CenterPersonID > 0 && CenterPersonID.HasValue)
                    personalizationCenter = CardManager.AllCardPersonalizationCenters.Where(p => p.ID == CenterPersonID.Value).FirstOrDefault();

                return personalizationCenter;
            }
            set
            {
                this.personalizationCenter = value;

                this.RaisePropertyChanged<IExternalSystem>(() => this.PersonalizationCenter);
                // Clearing the center stores 0 rather than null, then announces CenterPersonID so
                // bindings on the number refresh.
                centerPersonID = personalizationCenter == null ? 0 : personalizationCenter.ID;
                this.NotifyPropertyChanged<decimal?>(() => this.CenterPersonID);
            }
        }

        private string issBINRangInfo; // b62IBNF
        /// <summary>
        /// информация по диапазону
        /// </summary>
        [RSavedProperty("B62IBNF", "IssBINRangInfo")]
        public string IssBINRangInfo
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(issBINRangInfo))
                    issBINRangInfo = string.Empty;
                return this.issBINRangInfo;
            }
            set
            {
                this.issBINRangInfo = value;

                this.NotifyPropertyChanged<string>(() => this.IssBINRangInfo);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? createCardNumber; // b62CRCN
        /// <summary>
        /// Формирует номер карты ЦП или банк
        /// </summary>
        [RSavedProperty("B62CRCN", "CreateCardNumber")]
        public decimal? CreateCardNumber
        {
            get
            {
                this.CheckLoad();
                return this.createCardNumber;
            }
            set
            {
                this.createCardNumber = value;

                this.NotifyPropertyChanged<decimal?>(() => this.CreateCardNumber);
                this.NotifyPropertyChanged<bool>(() => this.IsPersonalizationCenterCreateNumber);
                this.NotifyPropertyChanged("Changed");
            }
        }
        /// <summary>
        /// True only for a stored value of exactly 1; null and 0 both read false. The getter relies
        /// on CreateCardNumber for CheckLoad.
        /// </summary>
        public bool IsPersonalizationCenterCreateNumber
        {
            get
            {
                return CreateCardNumber== decimal.One;
            }
            set
            {
                createCardNumber = value ? 1 : 0;

                this.NotifyPropertyChanged<decimal?>(() => this.CreateCardNumber);
                this.NotifyPropertyChanged<bool>(() => this.IsPersonalizationCenterCreateNumber);
            }
        }

        private int? product; // b62PROD
        /// <summary>
        /// продукт
        /// </summary>
        [RSavedProperty("B62PROD", "Product")]
        public int? Product
        {
            get
            {
                this.CheckLoad();
                return this.product;
            }
            set
            {
                this.product = value;

                this.NotifyPropertyChanged<int?>(() => this.Product);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Block symbol for new cards. An empty or null stored value reads as "00", and the default
        /// is written into the field.
        /// </summary>
        private string newBlock; // b62NBLK
        /// <summary>
        /// символ блокировки "новая карта"        
        /// </summary>
        [RSavedProperty("B62NBLK", "NewBlock")]
        public string NewBlock
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(newBlock))
                    newBlock = "00";
                return this.newBlock;
            }
            set
            {
                this.newBlock = value;

                this.NotifyPropertyChanged<string>(() => this.NewBlock);

                // Assigning "00" also switches IsBlockSend off, through its setter. Any other
                // symbol leaves blocking on sending as it was.
                if (newBlock == "00")
                    IsBlockSend = false;

                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? blockSend; // B62BLKS
        /// <summary>
        /// БЛОКироВКа при рассылке
        /// </summary>
        [RSavedProperty("B62BLKS", "BlockSend")]
        public decimal? BlockSend
        {
            get
            {
                this.CheckLoad();
                return this.blockSend;
            }
            set
            {
                this.blockSend = value;

                this.NotifyPropertyChanged<decimal?>(() => this.BlockSend);
                this.NotifyPropertyChanged<bool>(() => this.IsBlockSend);
                this.NotifyPropertyChanged("Changed");
            }
        }
        /// <summary>
        /// True only when BlockSend is exactly 1; null reads false.
        /// </summary>
        public bool IsBlockSend
        {
            get
            {
                return BlockSend == decimal.One;
            }
            set
            {
                this.blockSend = value ? 1 : 0;
                
                this.NotifyPropertyChanged<decimal?>(() => this.BlockSend);
                this.NotifyPropertyChanged<bool>(() => this.IsBlockSend);
            }
        }

        /// <summary>
        /// Validation accepts 1 through 26. EmbossingClientNameLengthErrorMessage also puts this
        /// value into its message parameters.
        /// </summary>
        private decimal? lenEmboss; // b62LEMB
        /// <summary>
        /// Длина и формат эмбоссируемого имени       
        /// </summary>
        [RSavedProperty("B62LEMB", "LenEmboss")]
        [RValidateProperty]
        public decimal? LenEmboss
        {
            get
            {
                this.CheckLoad();
                return this.lenEmboss;
            }
            set
            {
                this.lenEmboss = value;

                this.NotifyPropertyChanged<decimal?>(() => this.LenEmboss);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Embossing separator. The getter normalises null to an empty string.
        /// </summary>
        private string sepEmboss; // b62SEMB
        /// <summary>
        /// символ разделителя при эмбоссировании        
        /// </summary>
        [RSavedProperty("B62SEMB", "SepEmboss")]
        public string SepEmboss
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(sepEmboss))
                    sepEmboss = string.Empty;
                return this.sepEmboss;
            }
            set
            {
                this.sepEmboss = value;

                this.NotifyPropertyChanged<string>(() => this.SepEmboss);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? graphClient; // b62GRCL
        /// <summary>
        /// графологическая карта подписи клиента
        /// </summary>
        [RSavedProperty("B62GRCL", "GraphClient")]
        public decimal? GraphClient
        {
            get
            {
                this.CheckLoad();
                return this.graphClient;
            }
            set
            {
                this.graphClient = value;

                this.NotifyPropertyChanged<decimal?>(() => this.GraphClient);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? graphCard; // b62GRCR
        /// <summary>
        /// графологическая карта на изготовление карт        
        /// </summary>
        [RSavedProperty("B62GRCR", "GgaphCard")]
        public decimal? GraphCard
        {
            get
            {
                this.CheckLoad();
                return this.graphCard;
            }
            set
            {
                this.graphCard = value;

                this.NotifyPropertyChanged<decimal?>(() => this.GraphCard);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Stored nullable decimal, exposed publicly only as the GraphNewPI boolean. The boolean is
        /// true only for exactly 1.
        /// </summary>
        private decimal? graphNewPI; // b62GRNW
        /// <summary>
        /// графологическая карта для ПИН
        /// </summary>
        [RSavedProperty("B62GRNW", "GraphNewPI")]
        private decimal? GraphNewPI_
        {
            get
            {
                this.CheckLoad();
                return this.graphNewPI;
            }
            set
            {
                this.graphNewPI = value;

                this.NotifyPropertyChanged<bool>(() => this.GraphNewPI);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// The getter reaches CheckLoad through GraphNewPI_. The setter writes the field directly,
        /// so only the boolean notification is raised.
        /// </summary>
        public bool GraphNewPI
        {
            get
            {
                return GraphNewPI_ == decimal.One;
            }
            set
            {
                this.graphNewPI = value ? 1 : 0;

                this.NotifyPropertyChanged<bool>(() => this.GraphNewPI);
            }
        }

        /// <summary>
        /// Same pattern as graphNewPI: a private nullable store read publicly as a boolean equal to
        /// 1.
        /// </summary>
        private decimal? graphLongPI; // b62GRLC
        /// <summary>
        /// графологическая карта для ПИН у длительных карт
        /// </summary>
        [RSavedProperty("B62GRLC", "GraphLongPI")]
        private decimal? GraphLongPI_
        {
            get
            {
                this.CheckLoad();
                return this.graphLongPI;
            }
            set
            {
                this.graphLongPI = value;

                this.NotifyPropertyChanged<bool>(() => this.GraphLongPI);
                this.NotifyPropertyChanged("Changed");
            }
        }
        public bool GraphLongPI
        {
            get
            {
                return GraphLongPI_ == decimal.One;
            }
            set
            {
                this.graphLongPI = value ? 1 : 0;

                this.NotifyPropertyChanged<bool>(() => this.GraphLongPI);
            }
        }

        /// <summary>
        /// Same pattern again, for the PIN of a reissued card.
        /// </summary>
        private decimal? graphReIssurePI; // b62GRRS
        /// <summary>
        /// графологическая карта для ПИН перевыпускаемой карты
        /// </summary>
        [RSavedProperty("B62GRRS", "GraphReIssurePI")]
        private decimal? GraphReIssurePI_
        {
            get
            {
                this.CheckLoad();
                return this.graphReIssurePI;
            }
            set
            {
                this.graphReIssurePI = value;

                this.NotifyPropertyChanged<bool>(() => this.GraphReIssurePI);
                this.NotifyPropertyChanged("Changed");
            }
        }
        public bool GraphReIssurePI
        {
            get
            {
                return GraphReIssurePI_ == decimal.One;
            }
            set
            {
                this.graphReIssurePI = value ? 1 : 0;

                this.NotifyPropertyChanged<bool>(() => this.GraphReIssurePI);
            }
        }

        /// <summary>
        /// Stored delete-cards sign. IsFlagDeleteCard is true only for exactly 1.
        /// </summary>
        private decimal flagDeleteCard; // b62FDEL
        /// <summary>
        /// признак удаления карт
        /// </summary>
        [RSavedProperty("B62FDEL", "FlagDeleteCard")]
        public decimal FlagDeleteCard
        {
            get
            {
                this.CheckLoad();
                return this.flagDeleteCard;
            }
            set
            {
                this.flagDeleteCard = value;

                this.NotifyPropertyChanged<decimal>(() => this.FlagDeleteCard);
                this.NotifyPropertyChanged<bool>(() => this.IsFlagDeleteCard);
                this.NotifyPropertyChanged("Changed");
            }
        }
        public bool IsFlagDeleteCard
        {
            get
            {
                return this.FlagDeleteCard == decimal.One;
            }
            set
            {
                this.flagDeleteCard = value ? 1 : 0;

                this.NotifyPropertyChanged<bool>(() => this.IsFlagDeleteCard);
                this.NotifyPropertyChanged<decimal>(() => this.FlagDeleteCard);
            }
        }

        /// <summary>
        /// Stored value behind IsPreparedCardRange. It is private, so outside code sees it only as
        /// that boolean.
        /// </summary>
        private decimal? addSign; // b62NPFC
        /// <summary>
        /// заготовка
        /// </summary>
        [RSavedProperty("B62NPFC", "AddSign")]
       private decimal? AddSign
        {
            get
            {
                this.CheckLoad();
                return this.addSign;
            }
            set
            {
                this.addSign = value;

                this.NotifyPropertyChanged<decimal?>(() => this.AddSign);
                this.NotifyPropertyChanged("Changed");
            }
        }
        /// <summary>
        /// флаг предоплаченного диапазона карт
        /// </summary>
        public bool IsPreparedCardRange
        {
            get
            {
                this.CheckLoad();
                // True only for exactly 1; null and 0 both read false.
                return AddSign == decimal.One;
            }
            set
            {
                this.addSign = value ? 1 : 0;

                this.NotifyPropertyChanged<bool>(() => this.IsPreparedCardRange);
                this.NotifyPropertyChanged<decimal?>(() => this.AddSign);
                this.NotifyPropertyChanged("Changed");            
            }
        }

        /// <summary>
        /// Limit account template. The getter normalises null to empty, and no validation is
        /// applied.
        /// </summary>
        private string limitIDTemplate; // b62LMTM
        /// <summary>
        /// шаблон номера лимитного счета карты        
        /// </summary>
        [RSavedProperty("B62LMTM", "LimitIDTemplate")]
        public string LimitIDTemplate
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(limitIDTemplate))
                    limitIDTemplate = string.Empty;
                return this.limitIDTemplate;
            }
            set
            {
                this.limitIDTemplate = value;

                this.NotifyPropertyChanged<string>(() => this.LimitIDTemplate);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Template used by TestCardHashTemplate. An empty template skips that test.
        /// </summary>
        private string cardHashTemplate; // b62CCTM
        /// <summary>
        /// Формат для генерации номеров банковских карт в PAN из цифр и символов которые обозначают столько-же цифр:
        /// # - трехзначное случайное число из 0-9
        /// @ - случайное число из 0-9
        /// $ - контрольное число Луна
        /// может быть задан только один символ контрольного числа
        /// случайные числа генерируются на 3х уровнях контроля, проверка на случайность в области карты AC, cчитается, что в 6-ти последних номерах карты не может повторяться 4 последовательные цифры
        /// </summary>
        [RSavedProperty("B62CCTM", "CardHashTemplate")]
        public string CardHashTemplate
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(cardHashTemplate))
                    cardHashTemplate = string.Empty;
                return this.cardHashTemplate;
            }
            set
            {
                this.cardHashTemplate = value;

                this.NotifyPropertyChanged<string>(() => this.CardHashTemplate);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Validated only for virtual ranges by TestVirtualCardHashTemplate. For other kinds,
        /// NeedToSaveBase empties it before saving.
        /// </summary>
        private string cardNumberTemplate; // b62CNTM
        /// <summary>
        /// Шаблон генерации номера виртуальной карты
        /// Номера формируются в соответствии с форматом, определённым в шаблоне.
        /// </summary>
        [RSavedProperty("B62CNTM", "CardNumberTemplate")]
        public string CardNumberTemplate
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(cardNumberTemplate))
                    cardNumberTemplate = string.Empty;
                return this.cardNumberTemplate;
            }
            set
            {
                this.cardNumberTemplate = value;

                this.NotifyPropertyChanged<string>(() => this.CardNumberTemplate);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private string cardholdEmbossName; // b62CHEN
        /// <summary>
        /// формат имени при эмбоссировании        
        /// </summary>
        [RSavedProperty("B62CHEN", "CardholdEmbossName")]
        public string CardholdEmbossName
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(cardholdEmbossName))
                    cardholdEmbossName = string.Empty;
                return this.cardholdEmbossName;
            }
            set
            {
                this.cardholdEmbossName = value;

                this.NotifyPropertyChanged<string>(() => this.CardholdEmbossName);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private string companyEmbossName; // b62CMEN
        /// <summary>
        /// добавочный формат имени при эмбоссировании         
        /// </summary>
        [RSavedProperty("B62CMEN", "CompanyEmbossName")]
        public string CompanyEmbossName
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(companyEmbossName))
                    companyEmbossName = string.Empty;
                return this.companyEmbossName;
            }
            set
            {
                this.companyEmbossName = value;

                this.NotifyPropertyChanged<string>(() => this.CompanyEmbossName);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Lower bound kept as text, so leading zeros survive. It must parse as a decimal, and its
        /// length must equal PANLength minus one.
        /// </summary>
        private string issBINRangBegin; // b62IBRB
        /// <summary>
        /// Начало диапазона
        /// </summary>
        [RSavedProperty("B62IBRB", "IssBINRangBegin")]
        [RValidateProperty]
        public string IssBINRangBegin
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(issBINRangBegin))
                    issBINRangBegin = string.Empty;
                return issBINRangBegin;
            }
            set
            {
                issBINRangBegin = value;

                // Each bound's validation also compares it with the other bound. A change to one
                // therefore re-announces both, so an error shown on the other bound can clear.
                this.NotifyPropertyChanged<string>(() => this.IssBINRangBegin);
                this.NotifyPropertyChanged<string>(() => this.IssBINRangEnd);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private string issBINRangEnd; // b62IBRE
        /// <summary>
        /// Конец диапазона       
        /// </summary>
        [RSavedProperty("B62IBRE", "IssBINRangEnd")]
        [RValidateProperty]
        public string IssBINRangEnd
        {
            get
            {
                this.CheckLoad();
                if (string.IsNullOrEmpty(issBINRangEnd))
                    issBINRangEnd = string.Empty;
                return issBINRangEnd;
            }
            set
            {
                issBINRangEnd = value;

                // Mirrors the begin setter: the pair is announced together because each validation
                // reads both bounds.
                this.NotifyPropertyChanged<string>(() => this.IssBINRangEnd);
                this.NotifyPropertyChanged<string>(() => this.IssBINRangBegin);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Editable list of payment systems for the range. NeedToSaveBase compares it with the
        /// stored link rows.
        /// </summary>
        private IPaymentSystemCollection paymentSystems;
        public IPaymentSystemCollection PaymentSystems
        {
            get
            {
                this.CheckLoad();
                if (paymentSystems == null)
                {
                    // First read loads the stored link rows into paymentSystemsB63. Then it builds
                    // a separate RPaymentSystem per row, by ID, for callers to add to or remove
                    // from.
                    paymentSystemsB63 = new RCardRangePaymentSystemCollection(this);
                    paymentSystemsB63.Load();

                    paymentSystems = new RPaymentSystemCollection();
                    foreach (RCardRangePaymentSystem psR in this.paymentSystemsB63)
                        paymentSystems.Add(new RPaymentSystem(psR.ID));
                }
                return this.paymentSystems;
            }
        }
        /// <summary>
        /// Stored link rows as loaded. The field stays null until PaymentSystems is first read, so
        /// NeedToSaveBase and VirtDelete read PaymentSystems before using it.
        /// </summary>
        private RCardRangePaymentSystemCollection paymentSystemsB63;

        /// <summary>
        /// Throws when the factory returns null for the ID. A department with no card ranges of its
        /// own accepts any range. Otherwise the result is whether that ID appears among this
        /// range's Departments. For example, department 7 with ranges assigned gives true only if
        /// this range links to department 7.
        /// </summary>
        public bool ContainDep(decimal DepartmentID)
        {
            IDepartment objDepartment = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject<IDepartment>(DepartmentID);
            if (objDepartment == null)
            {
                throw new Exception("Подразделения с таким ИД не существует. ИД: " + DepartmentID);
            }
            //Если у подразделения нет диапазонов, то подходит любой диапазон
            if (objDepartment.CardsRange.Count == 0)
                return true;
            var objDep = this.Departments.Where((IDepartment dep) =>
            {
                return (dep.ID == DepartmentID);
            }
           ).FirstOrDefault();
            return objDep != null;
        }
        /// <summary>
        /// Convenience overload that checks by the department's ID.
        /// </summary>
        public bool ContainDep(IDepartment Department)
        {
            return ContainDep(Department.ID);
        }
        /// <summary>
        /// Set to 1 by the first build attempt of the department list. Later reads never enter the
        /// build block again, so the list is computed at most once per instance.
        /// </summary>
        private int depsGetterIndex;
        private List<IDepartment> departments;
        private object syncObject = new object();
        /// <summary>
        /// Список подразделений в которых этот диапазон может выдавать карты
        /// </summary>
        public List<IDepartment> Departments
        {
            get
            {
                if (departments == null)
                {
                    // The lock plus the counter check let only one thread build the list. A thread
                    // that waited on the lock finds the counter at 1 and skips straight to the
                    // return.
                    lock (syncObject)
                        if (depsGetterIndex == 0)
                        {
                            depsGetterIndex++;
                            List<IDepartment> resultList = new List<IDepartment>();
                            // Only object links whose typical-link member belongs to the standard
                            // QUARATORCardsRange typical link count as department links. If that
                            // typical link is not found, no list is assigned.
                            ITypicalLink objAttachedFilesTypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.QUARATORCardsRange);
                            if (objAttachedFilesTypicalLink != null)
                            {
                                var allobj = this.ObjectLinkCollection
                                   .Where((IObjectLink entry) =>
                                   {
                                       return (entry.TypicalLinkMember.TypicalLink.ID == objAttachedFilesTypicalLink.ID);
                                   });

                                RObjectLinkCollection objFilteredLinkCollection = new RObjectLinkCollection(allobj);

                                foreach (IObjectLink entry in objFilteredLinkCollection)
                                {
                                    RObjectLink objLink = (RObjectLink)entry;
                                    // Linked members that are not departments are skipped, not
                                    // cast.
                                    IDepartment objAF = objLink.Member as IDepartment;
                                    if (objAF != null)
                                        resultList.Add(objAF);
                                }
                                departments = resultList;
                            }
                        }
                }
                return departments;
            }

        }

        /// <summary>
        /// True for an unblocked range, with a stored block sign of exactly 0, whose kind lacks the
        /// Virtual bit.
        /// </summary>
        public bool Include
        {
            get
            {
                return SignBlockRang == decimal.Zero && !IsVirtual;
            }
        }
        /// <summary>
        /// признак карты 'Магнитная полоса (110)' в диапазоне
        /// </summary>
        public bool IsMagnetic
        {
            get
            {
                this.CheckLoad();
                // Reads the Magnetic bit of the current kind through the KindOfCard getter.
                return BitUtility.BitGet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Magnetic);
            }
            set
            {
                // Writes both kind fields directly instead of using the KindOfCardID setter. So
                // only this property's change is raised, not the other Is* flags or "Changed". The
                // flag value passes through int before landing in the decimal field.
                if (value)
                    this.kindOfCardID = (int)BitUtility.BitSet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Magnetic);
                else
                    this.kindOfCardID = (int)BitUtility.BitClear<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Magnetic);
                this.kindOfCard = (RCardRangeKindOFCards)this.kindOfCardID;
                RaisePropertyChanged<bool>(() => this.IsMagnetic);
            }
        }
        /// <summary>
        /// признак карты 'Chip (100)' в диапазоне
        /// </summary>
        public bool IsSmart
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Smart);
            }
            set
            {
                // Same direct set-or-clear of both kind fields, for the Smart bit.
                if (value)
                    this.kindOfCardID = (int)BitUtility.BitSet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Smart);
                else
                    this.kindOfCardID = (int)BitUtility.BitClear<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Smart);
                this.kindOfCard = (RCardRangeKindOFCards)this.kindOfCardID;
                RaisePropertyChanged<bool>(() => this.IsSmart);
            }
        }
        /// <summary>
        /// признак карты 'Chip + магнитная полоса (210)' в диапазоне 
        /// </summary>
        public bool IsSmartMagnetic
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.SmartMagnetic);
            }
            set
            {
                // Same direct set-or-clear, for the SmartMagnetic bit.
                if (value)
                    this.kindOfCardID = (int)BitUtility.BitSet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.SmartMagnetic);
                else
                    this.kindOfCardID = (int)BitUtility.BitClear<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.SmartMagnetic);
                this.kindOfCard = (RCardRangeKindOFCards)this.kindOfCardID;
                RaisePropertyChanged<bool>(() => this.IsSmartMagnetic);
            }
        }
        /// <summary>
        /// признак карты 'Виртуальная карта (000)' в диапазоне 
        /// </summary>
        public bool IsVirtual
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Virtual);
            }
            set
            {
                // Same direct set-or-clear, for the Virtual bit. Include and the virtual-template
                // test read this bit.
                if (value)
                    this.kindOfCardID = (int)BitUtility.BitSet<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Virtual);
                else
                    this.kindOfCardID = (int)BitUtility.BitClear<RCardRangeKindOFCards>(this.KindOfCard, RCardRangeKindOFCards.Virtual);
                this.kindOfCard = (RCardRangeKindOFCards)this.kindOfCardID;
                RaisePropertyChanged<bool>(() => this.IsVirtual);
            }
        }
        
        /// <summary>
        /// Получает ненумерованный список необязательных центров персонализации, т.е. тех ЦП, которые не обязательно указывать в диапазоне.
        /// </summary>
        public IList<IExternalSystem> AdditionalCardPersonalizationCenters
        {
            get
            {

                // On first read, loads the IDs stored for this range. It keeps the personalization
                // centers from the card manager's full list whose ID is among them, in the order
                // of that full list, and caches the result. An ID stored twice would give its
                // center twice.
                if (additionalCardPersonalizationCenters == null)
                {
                    RRangeAdditionalCPIDCollection tmpSelected = new RRangeAdditionalCPIDCollection(this);
                    tmpSelected.Load();
                    IExternalSystemCollection cpSys = CardManager.AllCardPersonalizationCenters;

                    IEnumerable<IExternalSystem> selection = from all in cpSys
                                                             join rng in tmpSelected on all.ID
                                                             equals rng.ID
                                                             select all;
                    additionalCardPersonalizationCenters = new List<IExternalSystem>(selection);
                }
                return additionalCardPersonalizationCenters;
            }
        }
        private IList<IExternalSystem> additionalCardPersonalizationCenters;



        /// <summary>
        /// Card manager created on first use and reused by PersonalizationCenter and
        /// AdditionalCardPersonalizationCenters. FormCardNumber creates its own instance instead.
        /// </summary>
        private RCardManger cardManager;
        private RCardManger CardManager
        {
            get
            {
                if (cardManager == null)
                {
                    cardManager = new RCardManger();
                }
                return cardManager;
            }
        }

        private List<ICurrency> availableCurrencies;

        /// <summary>
        /// On first read, collects every currency among this range's object links. If there are
        /// none, it falls back to the whole servicing currency collection. The result is cached
        /// either way.
        /// </summary>
        public List<ICurrency> AvailablePoolCurrencies
        {
            get
            {
                this.CheckLoad();
                if (availableCurrencies == null)
                {
                    foreach (IObjectLink item in ObjectLinkCollection)
                    {
                        RObjectLink lnk = (RObjectLink)item;
                        ICurrency cur = lnk.Member as ICurrency;
                        if (cur != null)
                        {
                            // The list is created only when a currency is found, so a null list
                            // after the loop is what signals that the fallback is needed.
                            if (availableCurrencies == null)
                                availableCurrencies = new List<ICurrency>();
                            availableCurrencies.Add(cur);
                        }
                    }
                    if (availableCurrencies == null)
                        availableCurrencies = new List<ICurrency>(RCurrencyCollection.CurrencyServicingCollection);

                }
                return availableCurrencies;
            }

        }

        private List<ICardDising> availablePoolDesigns;
        /// <summary>
        /// Same approach as AvailablePoolCurrencies, but for card designs. The fallback is the full
        /// design list from RCardDesignCollectionPull.
        /// </summary>
        public List<ICardDising> AvailablePoolDesigns
        {
            get
            {
                this.CheckLoad();
                if (availablePoolDesigns == null)
                {
                    foreach (IObjectLink item in ObjectLinkCollection)
                    {
                        RObjectLink lnk = (RObjectLink)item;
                        ICardDising curDis = lnk.Member as ICardDising;
                        if (curDis != null)
                        {
                            if (availablePoolDesigns == null)
                                availablePoolDesigns = new List<ICardDising>();
                            availablePoolDesigns.Add(curDis);
                        }
                    }

                }
                // Sits outside the first-read block. Once a list exists this test is always false,
                // so the fallback can only apply on the first read.
                if (availablePoolDesigns == null)
                    availablePoolDesigns = new List<ICardDising>(RCardDesignCollectionPull.AllCardDesigns);
                return availablePoolDesigns;
            }

        }

        private List<ICurrency> preparedCardAvailableCurrencies;
        /// <summary>
        /// Валюты, доступные для неперсонализированных карт диапазона
        /// </summary>
        public List<ICurrency> PreparedCardAvailableCurrencies
        {
            // Loads currency IDs through RGetAvailableCurrenciesForNonPersonalCardRangeService,
            // set as the adapter of an RIDValueCollection. It keeps the servicing currencies with
            // those IDs. There is no fallback, so an empty ID set gives an empty list, cached like
            // the others.
            get
            {
                if (preparedCardAvailableCurrencies == null)
                {
                    RIDValueCollection currencyIDs = new RIDValueCollection();
                    currencyIDs.Adapter = new RGetAvailableCurrenciesForNonPersonalCardRangeService(this);
                    currencyIDs.Load();

                    IEnumerable<ICurrency> selection = from all in RCurrencyCollection.CurrencyServicingCollection
                                                       join curc in currencyIDs on all.ID
                                                       equals curc.ID
                                                       select all;
                    preparedCardAvailableCurrencies = new List<ICurrency>(selection);
                }
                return preparedCardAvailableCurrencies;
            }
        }

        /// <summary>
        /// Identifies an existing range by ID; the base class handles the rest.
        /// </summary>
        public RCardRange(decimal ID)
            : base(ID)
        {
        }

        /// <summary>
        /// Sets ID and the New marker directly. The New marker is passed to the save procedure as
        /// IsNew.
        /// </summary>
        public RCardRange(decimal ID,bool IsNew)
        {
            this.ID = ID;
            this.New = IsNew;
        }

        /// <summary>
        /// Creates an unsaved range with ID 0, marked new, and the given name.
        /// </summary>
        public RCardRange(bool IsNew, string Name)
            : this(0, true)
        {
            this.Name = Name;
        }

        public RCardRange()
        {
        }

        /// <summary>
        /// Registers the object type as CardRange after the base initialisation has run.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.CardRange);
        }

        /// <summary>
        /// Проверяет используется ли данный диапазон в группировках
        /// </summary>
        public bool IsUsedOnGroups()
        {
            // Loads the range first so the service works on current data. It returns the service's
            // IsUsed answer for groupings.
            CheckLoad();
            RRangeUsedInGroupsService serv = new RRangeUsedInGroupsService(this);
            serv.Execute();
            return serv.IsUsed;
        }

        /// <summary>
        /// Проверяет используется ли данный диапазон в выпущеных картах
        /// </summary>
        public bool IsUsedOnCards()
        {
            // Same approach as IsUsedOnGroups, asking whether issued cards refer to the range.
            CheckLoad();
            RRangeUsedInCardsService serv = new RRangeUsedInCardsService(this);
            serv.Execute();
            return serv.IsUsed;
        }

        /// <summary>
        /// An empty template skips the check entirely. Nothing from the service is read after
        /// Execute.
        /// </summary>
        public void TestCardHashTemplate()
        {
            if (!string.IsNullOrEmpty(CardHashTemplate))
            {
                RRangeTestCardHashTemplateService serv = new RRangeTestCardHashTemplateService(CardHashTemplate);
                serv.Execute();
            }
        }

        /// <summary>
        /// Tests the virtual number template, but only when it is non-empty and the range kind
        /// includes the Virtual bit.
        /// </summary>
        public void TestVirtualCardHashTemplate()
        {
            if (!string.IsNullOrEmpty(CardNumberTemplate) && IsVirtual)
            {
                RRangeTestCardHashTemplateService serv = new RRangeTestCardHashTemplateService(CardNumberTemplate);
                serv.Execute();
            }
        }
        /// <summary>
        /// Подбирает новые значения PAN в соответствии с хэш шаблоном "номер счета в процессинге"
        /// </summary>
        public void RemakeCardsHash(IRSaveProvider pConnection)
        {
            // Runs the rehash on the caller's connection. Any error text the service collects is
            // turned into an RGeneralException, carrying the service's error parameters.
            RRangeRemakeCardsHashService serv = new RRangeRemakeCardsHashService(this);
            serv.Execute(pConnection);
            if (!string.IsNullOrEmpty(serv.Errors))
                throw new RGeneralException(new RErrorCollection(serv.Errors, serv.ErrorParameters));
        }
        /// <summary>
        /// Prepares the range before a save. It nulls the authorisation terms when matching is off,
        /// empties the virtual template for non-virtual kinds, and writes the algorithm text back.
        /// It then reconciles the payment-system link rows and reports whether those rows changed.
        /// </summary>
        protected override bool NeedToSaveBase
        {
            get
            {
                // Goes through the private property, so the flags view and the matching switch are
                // refreshed along with the stored value.
                if (!MatchingWithOutAuthorisation)
                    АddCompareTerms = null;
                if ((this.KindOfCard & RCardRangeKindOFCards.Virtual) != RCardRangeKindOFCards.Virtual)//если не виртуальный то убираем шаблон. При смене вида карты без сохранения формы если ввели шаблон и затем изменили тип на обычный, то шаблон остается, при записи получаем ошибку.
                    CardNumberTemplate = string.Empty;
                // Serialises the parsed algorithm into the stored string. If it was never read
                // before, it is first created from the current string, so every save passes the
                // value through that round trip.
                EmbossingAlgoritm = this.EmbossinNameAlgorithm.ToString();
                // Reading PaymentSystems ensures paymentSystemsB63 is loaded before the loops
                // below use it.
                var paymentSystems = this.PaymentSystems;//trainsire for load
                // Marks every stored link deleted, then unmarks those still listed and adds rows
                // for new ones. For example, stored A and B with edited B and C leave A deleted,
                // keep B, and add a row for C.
                foreach (var psR in this.paymentSystemsB63)
                    psR.Deleted = true;
                foreach (IPaymentSystem ps in PaymentSystems)
                {
                    RCardRangePaymentSystem oldPS = paymentSystemsB63.GetByID(ps.ID);
                    if (oldPS != null)
                        oldPS.Deleted = false;
                    else
                        paymentSystemsB63.Add(new RCardRangePaymentSystem(this.ID, ps.ID));
                }
                // The return value reflects only whether the link collection reports a change, not
                // the range's scalar fields.
                return paymentSystemsB63.Changed;
            }
        }


        protected override void VirtSaveBase(IRSaveProvider pConnection)
        {
            // Writes the link rows prepared by NeedToSaveBase on the same provider as the range.
            paymentSystemsB63.Save(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Called only so the PaymentSystems getter loads paymentSystemsB63. GetType is just a
            // way to touch the property.
            PaymentSystems.GetType();
            // The link rows are deleted before the base deletes the range itself.
            paymentSystemsB63.Delete(provider);
            base.VirtDelete(provider);
        }

        /// <summary>
        /// Осуществляет проверки данных на корректность
        /// </summary>
        protected override void VirtCheckValueBase(string propName, object propValue, IErrorCollection result)
        {
            #region Проверки имени
            // Each region handles one property name, adds RError text entries to result, and
            // usually returns. A name with no region adds nothing. This branch fails only for a
            // null or empty Name.
            if (propName == "Name")
            {
                if (string.IsNullOrEmpty(this.Name))
                    result.Add(new RError(RError.TEXT, "Не задано название диапазона"));
                return;
            }
            #endregion 

            #region Проверки длина номеров карты в диапазоне
            if (propName == "PANLength")
            {
                // Null or 0 or less gives "not set". Above 19 is too long, and below 12 is too
                // short. For example, 11 and 20 fail, while 12 and 19 pass.
                if (!this.PANLength.HasValue || this.PANLength <= 0)
                    result.Add(new RError(RError.TEXT, "Не задана длина номера карты"));
                else
                {
                    if (PANLength > 19)
                        result.Add(new RError(RError.TEXT, "Длина номера карты не может превышать 19 знаков"));
                    else
                        if (PANLength < 12)
                            result.Add(new RError(RError.TEXT, "Длина номера карты должна быть не менее 12 знаков"));
                }
                return;

            }
            #endregion

            #region Границы диапазона
            // The begin bound must be non-empty and parse as a decimal. When PANLength is
            // positive, its length must be PANLength minus one. A null PANLength skips the length
            // checks, because the lifted comparison is false.
            if (propName == "IssBINRangBegin")
            {
                decimal startRange;
                if (string.IsNullOrEmpty(this.IssBINRangBegin))
                {
                    result.Add(new RError(RError.TEXT, "Не задана начальная граница"));
                }
                else
                    if (!decimal.TryParse(this.IssBINRangBegin, out startRange))
                    {
                        result.Add(new RError(RError.TEXT, "Начальная граница диапазона содержит недопустимые символы"));
                    }
                    else
                    {
                        if (PANLength > 0 && (decimal)IssBINRangBegin.Length != PANLength - 1)
                        {
                            result.Add(new RError(RError.TEXT, "Длина начальной границы диапазона не соответствует длине номеров карт"));
                            return;
                        }
                        // The order check runs only when the end bound also has the expected
                        // length and parses. It compares numbers, not strings: with PANLength 16,
                        // a begin of 400000000000000 and an end of 399999999999999 give "end less
                        // than begin".
                        if (PANLength > 0)
                        {
                            if ((decimal)IssBINRangEnd.Length == PANLength - 1)
                            {
                                decimal endRange;
                                if (decimal.TryParse(this.IssBINRangEnd, out endRange) && endRange < startRange)
                                    result.Add(new RError(RError.TEXT, "Конечная граница диапазона меньше начальной"));
                            }
                        }
                    }
            }
            // Mirror of the begin checks. The order error is reported under whichever bound is
            // being validated, so it can appear on either field.
            if (propName == "IssBINRangEnd")
            {
                decimal endRange;
                if (string.IsNullOrEmpty(this.IssBINRangEnd))
                {
                    result.Add(new RError(RError.TEXT, "Не задана конечная граница"));
                }
                else
                    if (!decimal.TryParse(this.IssBINRangEnd, out endRange))
                    {
                        result.Add(new RError(RError.TEXT, "Конечная граница диапазона содержит недопустимые символы"));
                    }
                    else
                    {
                        if (PANLength > 0 && (decimal)IssBINRangEnd.Length != PANLength - 1)
                        {
                            result.Add(new RError(RError.TEXT, "Длина конечной границы диапазона не соответствует длине номеров карт"));
                            return;
                        }

                        if (PANLength > 0 && (decimal)IssBINRangBegin.Length == PANLength - 1)
                        {
                            decimal startRange;
                            if (decimal.TryParse(this.IssBINRangBegin, out startRange))
                                if (endRange < startRange)
                                    result.Add(new RError(RError.TEXT, "Конечная граница диапазона меньше начальной"));
                        }
                    }
            }
            #endregion

            #region Вид карты
            // None is rejected. A kind that includes Virtual must be exactly Virtual: Virtual
            // alone passes, and Virtual plus Magnetic fails.
            if (propName == "KindOfCard")
            {
                
                if (this.KindOfCard==RCardRangeKindOFCards.None)
                    result.Add(new RError(RError.TEXT, "Не задан тип карты"));
                else
                    if ((this.KindOfCard & RCardRangeKindOFCards.Virtual) == RCardRangeKindOFCards.Virtual && this.KindOfCard != RCardRangeKindOFCards.Virtual)
                    result.Add(new RError(RError.TEXT, "Виртуальные карты не могут быть расширены другими типами"));
                return;
            }
            #endregion

            #region ServiceCode
            // This and the five branches below only need a value to be present; 0 passes each of
            // them.
            if (propName == "ServiceCode")
            {
                if (!this.ServiceCode.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задан сервис-код"));
                return;
            }
            #endregion

            #region PVKI
            if (propName == "PVKI")
            {
                if (!this.PVKI.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задано PVKI"));
                return;
            }
            #endregion

            #region DatePINVerifKeyIndex
            if (propName == "DatePINVerifKeyIndex")
            {
                if (!this.DatePINVerifKeyIndex.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задан срок действия PVKI"));
                return;
            }
            #endregion

            #region IssuerCenterID
            if (propName == "IssuerCenterID")
            {
                if (!this.IssuerCenterID.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задан код ЦА"));
                return;
            }
            #endregion

            #region IssuerIdCode
            if (propName == "IssuerIdCode")
            {
                if (!this.IssuerIdCode.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задан код Эмитента"));
                return;
            }
            #endregion

            #region CenterPersonID
            // Only HasValue is checked, so the 0 stored when PersonalizationCenter is cleared
            // passes.
            if (propName == "CenterPersonID")
            {
                if (!this.CenterPersonID.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задан код ЦП"));
                return;
            }
            #endregion

            #region IssuerKey
            if (propName == "IssuerKey")
            {
                // The IssuerKey getter never returns null, so this check effectively catches an
                // empty key.
                if (string.IsNullOrEmpty(IssuerKey))
                    result.Add(new RError(RError.TEXT, "Не задан ключ эмитента"));
                return;
            }
            #endregion

            #region DaysBeforeDelete
            if (propName == "DaysBeforeDelete")
            {
                // DaysBeforeDelete, ExpiryMonth and ObjectTag below must each be present and
                // greater than 0.
                if (DaysBeforeDelete == null || DaysBeforeDelete <= 0)
                    result.Add(new RError(RError.TEXT, "Не задано кол-во дней до удаления"));
                return;
            }
            #endregion

            #region ExpiryMonth
            if (propName == "ExpiryMonth")
            {
                if (ExpiryMonth == null || ExpiryMonth <= 0)
                    result.Add(new RError(RError.TEXT, "Не задан срок действия карты"));
                return;
            }
            #endregion

            #region ObjectTag
            if (propName == "ObjectTag")
            {
                if (this.ObjectTag == null || this.ObjectTag <= 0)
                    result.Add(new RError(RError.TEXT, "Не задана группа доступа"));
                return;
            }
            #endregion

            #region LenEmboss
            if (propName == "LenEmboss")
            {
                // Null or 0 or less is wrong, and more than 26 is too long. For example, 26 passes
                // and 27 fails.
                if (!this.LenEmboss.HasValue || LenEmboss<=0)
                    result.Add(new RError(RError.TEXT, "Неверная длина эмбоссируемого имени"));
                else if(LenEmboss>26)
                        result.Add(new RError(RError.TEXT, "Длина эмбоссируемого имени не может быть больше 26 символов"));
                return;
            }
            #endregion


        }

        public QUARATOR.Business.Card.ICardStatusCodeCollection getStatusCodes()
        {
            // Returns the shared pool of all status codes; the result is the same for every range.
            return RCardStatusCodeCollectionPull.AllStatusCodes;
        }

        /// <summary>
        /// Создает номер карты
        /// </summary>
        public string FormCardNumber(IBaseAgree agree, decimal opid)
        {

            // Dispatches on the agreement type. A physical agreement or an RLegalAgreeBase goes to
            // GenerateCardNumber with this range and opid, and anything else, including null,
            // returns null. A new RCardManger is used, not the cached one.
            try
            {
                RPhysicAgree phAgree = agree as RPhysicAgree;

                RCardManger mn = new RCardManger();
                
                if (phAgree != null)
                {
                    return mn.GenerateCardNumber(this, phAgree, opid, null);
                }
                else
                {
                    var legalAgree = agree as QUARATOR.Business.Agree.LegalAgree.RLegalAgreeBase;
                    if (legalAgree != null)
                    {
                        return mn.GenerateCardNumber(this, legalAgree, opid, null);
                    }
                }
                return null;
            }
            catch(Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Уровень ошибки при несоответсвии длины эмбоссируемого клиентского имени количеству знаков в карточном номере
        /// </summary>
        public static RFunctionalityErrorLevels EmbossingClientNameLengthErrorLevel
        {
            get
            {
                // Looked up on every call from the functionality type and its rule key; nothing is
                // cached.
                return RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CenterPersonalization_PLASTIC_NAME_LENGTH, "CHEN_LEN_RULE").ErrorLevel;
            }
        }

        /// <summary>
        /// Сообщение при несоответсвии длины эмбоссируемого клиентского имени количеству знаков в карточном номере
        /// </summary>
        /// <returns>Сообщение об ошибке</returns>
        /// <param name="cardNumber">Номер карты</param>
        public string EmbossingClientNameLengthErrorMessage(string cardNumber)
        {
            // The message parameters are LenEmboss, "^", then the card number. For example, 21 and
            // 4000 give "21^4000". A null LenEmboss gives "^4000", since an empty nullable formats
            // as an empty string.
            return RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CenterPersonalization_PLASTIC_NAME_LENGTH, "CHEN_LEN_RULE")
                .GetErrorMessage(LenEmboss.ToString() + "^" + cardNumber);
        }

        /// <summary>
        /// Уровень ошибки при неверном формате или недоступности альтернативного дизайна
        /// </summary>
        public static RFunctionalityErrorLevels NoPersDesignUnavailableErrorLevel
        {
            get
            {
                // Same functionality type as the name-length rule, but a different rule key.
                return RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CenterPersonalization_PLASTIC_NAME_LENGTH, "NOPERS_DESIGN_UNAVAILABILITY")
                    .ErrorLevel;
            }
        }

        /// <summary>
        /// Сообщение при неверном формате или недоступности альтернативного дизайна
        /// </summary>
        /// <returns>Сообщение об ошибке</returns>
        public static string NoPersDesignUnavailableErrorMessage()
        {
            // The message takes no parameters, so an empty string is passed.
            return RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CenterPersonalization_PLASTIC_NAME_LENGTH, "NOPERS_DESIGN_UNAVAILABILITY")
                .GetErrorMessage(string.Empty);
        }

        /// <summary>
        /// Anchored at both ends with "+", so only a non-empty string with no Latin letters
        /// matches.
        /// </summary>
        private static Regex noEnglishRegex = new Regex("^[^A-Za-z]+$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Same shape for Cyrillic: a match means a non-empty string with no letters from the
        /// listed ranges.
        /// </summary>
        private static Regex noRussianRegex = new Regex("^[^А-Яа-я]+$", RegexOptions.IgnoreCase);

        public bool IsValidEmbossingNameForLanguageBans(string embossName)
        {
            // With no language ban the name is always accepted. Under NoRussian, "IVANOV" passes
            // and "ИВАНОВ" fails. Under either ban, an empty name fails, because both patterns
            // need at least one character.
            bool result = true;
            if (this.EmbossinNameAlgorithm.LanguageBan == EmbossingNameLanguageBans.NoRussian)
            {
                result = noRussianRegex.IsMatch(embossName);
            }
            else if (this.EmbossinNameAlgorithm.LanguageBan == EmbossingNameLanguageBans.NoEnglish)
            {
                result = noEnglishRegex.IsMatch(embossName);
            }
            return result;
        }

        /// <summary>
        /// Определить дату окончания срока действия карты по договору
        /// </summary>
        public DateTime GetCardDateOfExpiry(QUARATOR.Business.Card.ICard card, DateTime startingDate)
        {
            // The expiry date is computed by a service from the card, this range and the given
            // starting date.
            var serv = new RGetCardDateOfExpiryService(card, this, startingDate);
            serv.Execute();
            return serv.Result;
        }


        /// <summary>
        /// Свойство показывает, доступен ли для пользователя диапазон
        /// </summary>
        public bool HasRight
        {
            get
            {
                // ObjectTag must be set. With a null ObjectTag, .Value throws
                // InvalidOperationException before any rights check runs.
                return QUARATOR.Core.Security.RightsHelper.HasRight((decimal)this.ObjectTag.Value, 305L);
            }
        }

        protected override string GetXML()
        {
            // XML export is delegated to RCardRangeXML, built over this range.
            RCardRangeXML xmlObject = new RCardRangeXML(this);
            return xmlObject.GetXMLClobContent();
        }

        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            // Import is delegated to RCardRangeXML on the caller's provider, and its decimal
            // result is returned.
            RCardRangeXML xmlObject = new RCardRangeXML(this);
            return xmlObject.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
    }
}
