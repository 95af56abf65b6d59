using System;
using System.Collections.Generic;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Agree;
using QUARATOR.Card.PLSQL.StroredProcedures;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Address;

namespace QUARATOR.Card.Model.Implementation
{
   /// <summary>
   /// Card manager: loads cards, generates numbers and check digits, masks numbers by the user's
   /// right to see the full number, and caches per-process permission flags.
   /// </summary>
   public class RCardManger:RObject, ICardManager
    {
        /// <summary>
        /// These nullable statics cache rights for the whole process: null means not yet read, and
        /// once set they are never re-read, so a change of rights shows only after restart.
        /// </summary>
        private static bool? isCardIdentTextAccess;
        private static bool? isCardIdentTextEdit;
        private static bool? isCardNumberAccess=null;
        private static IExternalSystemCollection allCardPersonalizationCenters;
        /// <summary>
        /// получить карты относящиеся к к договору
        /// </summary>
        /// <param name="agree">договор</param>
        /// <returns>нет конвертации в список</returns>
        public IList<ICard> getAgreeCards(IBaseAgree agree)
        {
            // Cards are read by the agreement ID through the collection's read procedure; the
            // collection itself is returned, not copied into a list.
            RCardBaseCollection card_coll = new RCardBaseCollection(agree.ID);
            card_coll.Load();
            return card_coll;
        }

        //генерация номера карты
        public string GenerateCardNumber(ICardRange cardRange, IBaseAgree agree, decimal sourceDocID, IScriptState scriptState)
        {
            // The number is produced by a service that also receives the source document and
            // script state, so generation is tied to the current operation.
            RGetCardNumberService getCardNumberService = new RGetCardNumberService(cardRange, agree, sourceDocID,scriptState);
            getCardNumberService.Execute();
            return getCardNumberService.Result;
        }

        //рассчет контрольного числа карты
        public int GetCardLuhn(string cardNumber, int totalCardNumberLength)
        {
            //находим текущий символ
            int síurranetsmb = totalCardNumberLength - 2;
            //индекс текущего результирующего массива
            int arrpos = 0;
            // res is reused: first for each parsed digit, later as the running sum of the doubled
            // and plain digits.
            int res;
            // Fixed buffer of 25 slots, so totalCardNumberLength must stay small enough that
            // arrpos + 1 stays inside it; a longer length overflows the array.
            int[] arr = new int[25];
            bool isParsed;
            //до тех пор пока не пройдем весь номер карты
            do
            {
                //пропускаем последний символ, преобразуем сим. в число
                isParsed = int.TryParse(cardNumber.Substring(síurranetsmb, 1), out res);
                // A non-digit anywhere in the first totalCardNumberLength - 1 characters aborts
                // generation instead of yielding a wrong check digit.
                if (!isParsed)
                {
                    throw new RGeneralException("Ошибка формирования луна карты");
                }
                //умножаем на 2
                arr[arrpos] = res * 2;
                //если >10 то вычитаем 9
                if (arr[arrpos] >= 10)
                {
                    // Doubled digit above 9 is reduced by 9, equal to summing its two digits: 7
                    // gives 14, then 5.
                    arr[arrpos] = arr[arrpos] - 9;
                }
                //четный символ не умножаем на 2
                isParsed = int.TryParse(cardNumber.Substring((síurranetsmb >= 1 ? síurranetsmb - 1 : 0), 1), out arr[arrpos + 1]);
                if (!isParsed)
                {
                    throw new RGeneralException("Ошибка формирования луна карты");
                }
                //получаем номер след. символа
                síurranetsmb = síurranetsmb - 2;
                //увеличиваем индекс
                arrpos = arrpos + 2;
            }
            //если не конец номера, то продолжаем алгоритм
            while (síurranetsmb >= 0);
            //начало с первого символа
            síurranetsmb = 0;
            // Second pass sums slots 0 to totalCardNumberLength - 2, that is one slot per payload
            // digit; a duplicate first-digit slot from an odd count lands past that range and is
            // not added.
            res = 0;
            //суммируем все цифры номера карты без контрольной
            do
            {
                res = res + arr[síurranetsmb];
                síurranetsmb = síurranetsmb + 1;
            }
            while (síurranetsmb != totalCardNumberLength - 1);
            // Check digit makes the total a multiple of 10: sum 67 gives remainder 7 and digit 3;
            // remainder 0 gives digit 0.
            int rem = res % 10;
            //сормируем луна
            if (rem != 0)
            {
                //разница
                return (10 - rem);
            }
            else
            {
                //если ноль, то луна =0
                return 0;
            }
        }

        //определение и загрузка карты по номеру карты
        public ICard GetCard(string cardNumber)
        {
            // The service returns Obid 0 when nothing matches the number, and Card then gives
            // null, so callers must handle a null card.
            RLoadRCardBaseByAcc service = new RLoadRCardBaseByAcc(cardNumber);
            service.Execute();
            return service.Card;
        }

        /// <summary>
        /// Lookup of the full-number right runs once; if the operation is missing or lookup throws
        /// RGeneralException, the flag stays false and the number is always masked.
        /// </summary>
        private static bool IsCardNumberAccess
        {
            get
            {
                if (isCardNumberAccess == null)
                {
                    try
                    {
                        // Set to false before the lookup so an exception still leaves a non-null
                        // value and the cast at the end cannot fail.
                        isCardNumberAccess = false;
                        ITypicalOperation operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.VIEW_FULL_CARD_NUMBER);
                        if (operation != null)
                            isCardNumberAccess = operation.HasRight;
                    }
                    catch (RGeneralException)
                    {
                    }
                }

                return (bool)isCardNumberAccess;
            }
        }

        public bool IsVisibleFullCardNumberAccess
        {
            get
            {
                return IsCardNumberAccess;
            }
        }

        /// <summary>
        /// вернуть номер карты в зависимости от прав польз.
        /// </summary>
        /// <param name="cardNumber">номер карты</param>
        /// <returns>номер карты</returns>
        public string VisibleCardNumber(string cardNumber)
        {
            // Without the full-number right the caller only ever gets the masked form.
            if (!IsCardNumberAccess)
                return MaskCardNumber(cardNumber);

            return cardNumber;
        }

        /// <summary>
        /// получить маску номера карты
        /// </summary>
        /// <param name="cardNumber">номер карты</param>
        /// <returns>маску номера карты</returns>
        public string MaskCardNumber(string cardNumber)
        {
            string mask_cardNumber = string.Empty;

            if (!string.IsNullOrEmpty(cardNumber))
            {
                // Numbers shorter than 7 characters are returned unmasked; with 7 to 9 characters
                // the first six and last four overlap, so digits are repeated rather than hidden.
                if (cardNumber.Length < 7)
                {
                    mask_cardNumber = cardNumber;
                }
                else
                {
                    // 16-digit example: 4276 3800 1234 5678 becomes 427638******5678, always six
                    // stars regardless of length.
                    mask_cardNumber = cardNumber.Substring(0, 6) + "******" + cardNumber.Substring(cardNumber.Length - 4, 4);
                }
            }

            return mask_cardNumber;
        }

        /// <summary>
        /// получить имя эмбоссирования
        /// </summary>
        public string GetEmbossName(INatural client, ICardRange cardRange)
        {
            RGetCardEmbossNameService getCardEmbossNameService = new RGetCardEmbossNameService(client, cardRange);
            getCardEmbossNameService.Execute();
            return getCardEmbossNameService.Result;
        }

        public string GetEmbossNameByClientID(INatural client, ICardRange cardRange)
        {
            RGetCardEmbossNameByClientIDService getCardEmbossNameService = new RGetCardEmbossNameByClientIDService(client, cardRange);
            getCardEmbossNameService.Execute();
            return getCardEmbossNameService.Result;
        }

        /// <summary>
        /// Same once-per-process caching and false-on-failure rule as for the full card number,
        /// here for viewing the ident text.
        /// </summary>
        private static bool IsCardIdentTextAccess_
        {
            get
            {
                if (isCardIdentTextAccess == null)
                {
                    try
                    {
                        isCardIdentTextAccess = false;
                        ITypicalOperation operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.CARD_IDENTTEXT_VIEW);
                        if (operation != null)
                            isCardIdentTextAccess = operation.HasRight;
                    }
                    catch (RGeneralException)
                    {
                    }
                }

                return (bool)isCardIdentTextAccess;
            }
        }

        public bool IsCardIdentTextAccess
        {
            get
            {
                return IsCardIdentTextAccess_;
            }
        }

        /// <summary>
        /// Same caching rule, for the right to edit the ident text.
        /// </summary>
        private static bool IsCardIdentTextEdit_
        {
            get
            {
                if (isCardIdentTextEdit == null)
                {
                    try
                    {
                        isCardIdentTextEdit = false;
                        ITypicalOperation operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.CARD_IDENTTEXT_EDIT);
                        if (operation != null)
                            isCardIdentTextEdit = operation.HasRight;
                    }
                    catch (RGeneralException)
                    {
                    }
                }

                return (bool)isCardIdentTextEdit;
            }
        }

        public bool IsCardIdentTextEdit
        {
            get
            {
                return IsCardIdentTextEdit_;
            }
        }

        public IExternalSystemCollection AllCardPersonalizationCenters
        {
            get
            {
                // Personalization centres are loaded once and shared by all instances, so later
                // changes to external systems are not seen.
                if (allCardPersonalizationCenters == null)
                {
                    IExternalSystemManager exSysManager = REnvironment.Current.SystemPreferences.ExternalSystemManager;
                    allCardPersonalizationCenters = exSysManager.getSystems(ExternalSystemObjectFlags.CardPersonalizationCenter);
                }


                return allCardPersonalizationCenters;
            }
        }

        #region ICardManager Members

        public ICardValidationErrorCollection EmptyCardValidationErrorCollection
        {
            get
            {
                // A new collection on every call, so callers may fill it without affecting each
                // other.
                return new RCardValidationErrorCollection();
            }
        }

        #endregion

        #region ICardManager Members


        public ICardDataRangeCollection AllCardRanges
        {
            get
            {
                return RCardDataRangeCollectionPull.AllCardRanges;
            }
        }
        #endregion
    }

    #region RCardBaseCollection
    /// <summary>
    /// Коллекция карт, привязанных к договору
    /// </summary>
    [RReadCollection("rcard_net.GET_CARDS_FORAGREE", "B31OBID", RReadMethod.Procedure)]
    public class RCardBaseCollection : RObjectCollection<ICard>
    {
        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [RServiceProperty("AGID")]
        public decimal AGID { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="agid">Идентификатор договора</param>
        public RCardBaseCollection(decimal agid)
        {
            AGID = agid;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RCardBaseCollection()
        {
        }

    }
    #endregion

    #region RCardIsPSFLAdapter
    /// <summary>
    /// Определяет является ли карта карты привязаной к приходно-расходной операции ПСФЛ
    /// </summary>
    [RServiceName("RCARD_NET.IsPSFLCard_CSR", AutoAddErrorParam = false)]
    internal class RCardIsPSFLAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="card">VIP карта</param>
        ///  <param name="p_PSFL">Параметр является ли карта привязанной к приходно-расходной операции ПСФЛ</param>
        public RCardIsPSFLAdapter(RCardBase card, string p_PSFL)
        {
            // Only the card's PAN is sent to the procedure, not the card ID.
            P002 = card.PAN;
            PSFL = p_PSFL;
        }

        /// <summary>
        /// Номер карты
        /// </summary>
        [RServiceProperty("cardNum")]
        public string P002 { get; private set; }

        /// <summary>
        /// Определяет является ли карта карты привязаной к приходно-расходной операции ПСФЛ. Значение из настройки 'PSFLCARD_1C'
        /// </summary>
        [RServiceProperty("PSFL")]
        public string PSFL { get; private set; }

        /// <summary>
        /// флаг, являет ли карта карты привязаной к приходно-расходной операции ПСФЛ
        /// </summary>
        [RServiceProperty("exist", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Long)]
        public decimal IsPSFLCard { get; set; }
        
        /// <summary>
        ///  только для отображения на клиенте, флаг, являет ли карта карты привязаной к приходно-расходной операции ПСФЛ
        /// </summary>
        [RNonServiceProperty]
        public bool IsCardPSFL
        {
            get
            {
                // Any return value other than 1, including 0 or unexpected codes, reads as not
                // PSFL.
                if (IsPSFLCard == 1)
                    return true;
                return false;
            }
        }
    }
    #endregion

    #region RCardMaskAdapter
    /// <summary>
    /// Адаптер для получения номера карты, в котором цифры номера с середины и до конца, исключая последние 4 цифры, замаскированны 
    /// </summary>
    [RServiceName("rcard.GETMASKP002", AutoAddErrorParam = false)]
    internal class RCardMaskAdapter : RExecServiceAdapter
    {

        /// <summary>
        /// Номер карты
        /// </summary>
        [RServiceProperty("P002")]
        public string P002 { get; private set; }
        /// <summary>
        /// Замаскированный номер карты
        /// </summary>
        [RServiceProperty("MASKP002", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string MASK_P002 { get; set; }


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p002">Номер карты</param>
        public RCardMaskAdapter(string p002)
        {
            P002 = p002;
        }

    }

    #endregion

    #region SaveRCardOPerationDocumentAdupter
    /// <summary>
    /// адаптер для сохранения номера карты для карточной тразнакции
    /// </summary>
    [RServiceName("rcard.FixCardChangeSourceDoc", AutoAddErrorParam = false)]
    internal class SaveRCardOPerationDocumentAdupter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">документ визы</param>
        /// <param name="nP002">Номер карты</param>
        public SaveRCardOPerationDocumentAdupter(IScriptState scriptState, string nP002)
        {
            p_nOPID = scriptState.OPID;
            // PHID is cast from a nullable-capable value and throws if absent; SEID instead
            // defaults to 0 when null.
            p_nPHID = (decimal)scriptState.PHID;
            p_nSEID = 0;
            if (scriptState.SEID != null)
                p_nSEID = (decimal)scriptState.SEID;
            p_sP002 = nP002;
        }
        /// <summary>
        /// Идентификатор операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public decimal p_nOPID { get; private set; }

        /// <summary>
        /// Идентификатор документа визы
        /// </summary>
        [RServiceProperty("p_nPHID")]
        public decimal p_nPHID { get; private set; }

        /// <summary>
        /// Идентификатор документа визы
        /// </summary>
        [RServiceProperty("p_nSEID")]
        public decimal p_nSEID { get; private set; }

        /// <summary>
        /// Номер карты
        /// </summary>
        [RServiceProperty("p_sP002")]
        public string p_sP002 { get; private set; }

        /// <summary>
        /// Ошибка при сохранении
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string p_sError
        {
            get;
            set;
        }

        /// <summary>
        /// Ошибка при сохранении
        /// </summary>
        [RServiceProperty("p_sErrorParams", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string p_sErrorParams
        {
            get;
            set;
        }

    }
    #endregion

    #region RLoadRCardBase
    /// <summary>
    /// Адаптер загрузки карты по ее идентификатору
    /// </summary>							  
    [RReadCollection("rcard_net.Load_Card", Method = RReadMethod.Procedure)]
    internal class RLoadRCardBase : RCollectionServiceAdapter
    {
        /// <summary>
        /// Идентификатор карты
        /// </summary>
        [RServiceProperty("CardID")]
        public decimal CardID { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="cardBase">карта</param>
        public RLoadRCardBase(RCardBase cardBase)
        {
            // Only the ID is captured here; the card passed to ExexuteProcedure receives the
            // loaded data.
            CardID = cardBase.ID;
        }
        /// <summary>
        /// Загрузка данных карты в объект
        /// </summary>
        /// <param name="cardBase">карта</param>
        public void ExexuteProcedure(RCardBase cardBase)
        {
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = GetDataReader(provider))
                    {
                        // Every row read is loaded into the same card object, so with several rows
                        // the last one wins.
                        while (reader.Read())
                        {
                            cardBase.Load(reader);
                        }
                    }
                }
            }
            catch (RDBSavedException exdbs)
            {
                //для отладки БД всегда исключения БД выбрасываем
                throw exdbs;
            }
            catch (Exception exp)
            {
                //для отладки БД всегда исключения БД выбрасываем
                throw exp;
            }
        }
    }
    #endregion

    #region RLoadRCardBaseByAcc

    [RServiceName("rcard_net.Load_CardByAcc", AutoAddErrorParam = false)]
    internal class RLoadRCardBaseByAcc : RExecServiceAdapter
    {
        /// <summary>
        /// Номер карты
        /// </summary>
        [RServiceProperty("AccNumber")]
        public string AccNumber
        {
            get;
            set;
        }

        /// <summary>
        /// ID
        /// </summary>
        [RServiceProperty("Obid", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Long)]
        public decimal Obid
        {
            get;
            set;
        }

        /// <summary>
        /// Карта
        /// </summary>
        [RNonServiceProperty]
        public ICard Card
        {
            get
            {
                return Obid == 0 ? null : REnvironment.Current.BusinessObjectFactory.GetObject<ICard>(Obid);
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="accNumber">Номер карты</param>
        public RLoadRCardBaseByAcc(string accNumber)
        {
            AccNumber = accNumber;
        }
    }

    #endregion

    #region RCardAddInfo
    /// <summary>
    /// Дополнительная информация по карте
    /// </summary>
    public class RCardAddInfo : QUARATOR.Common.RObject
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор типа</param>
        public RCardAddInfo(decimal id)
            : base(id, 160)
        {
        }

        /// <summary>
        /// Загрузка
        /// </summary>
        /// <param name="pConnection">Провайдер подключения к БД</param>
        protected override void VirtLoad(QUARATOR.Common.IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
        }

        /// <summary>
        /// Сохранение
        /// </summary>
        /// <param name="pConnection">Провайдер подключения к БД</param>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }
    }
    #endregion

    /// <summary>
    /// Адаптер для проверки возможности проведения 0-й транзакции с заданной картой (VMT) 
    /// в отределнной торговой точке(по заданной точке обслуживания - POS терминалу) 
    /// и оплатой через заданную электронную платежную систему
    /// </summary>
    [RServiceName("MUX_ONLINE.ValidateCardOnVMTPossibility")]
    internal class RValidateCardOnVMTPossibilityService : RExecServiceAdapter
    {
        #region Конструкторы

        ///<summary>
        /// Конструктор
        /// </summary>
        public RValidateCardOnVMTPossibilityService(string p_sCardNumber, decimal p_nWorkPlaceID, string p_sExternalSystemName)
        {
            sCardNumber = p_sCardNumber;
            nWorkPlaceID = p_nWorkPlaceID;
            sExternalSystemName = p_sExternalSystemName;
        }

        #endregion Конструкторы


        #region Свойства

        /// <summary>
        /// Номер карты
        /// </summary>
        [RServiceProperty("p_sCardNumber")]
        public string CardNumber
        {
            get
            {
                return sCardNumber;
            }
        }

        /// <summary>
        /// Храниля номер карты
        /// </summary>
        private string sCardNumber;
        
        /// <summary>
        /// Идентификатор ID_WorkPlaceEPS (POS терминала)
        /// </summary>
        [RServiceProperty("p_nOFID")]
        public decimal WorkPlaceID
        {
            get
            {
                return nWorkPlaceID;
            }
        }

        /// <summary>
        /// Хранит Идентификатор ID_WorkPlaceEPS (POS терминала)
        /// </summary>
        private decimal nWorkPlaceID;


        /// <summary>
        /// Название внешней системы (Код ЭПС, в которой производится транзакция)
        /// </summary>
        [RServiceProperty("p_nSYSN")]
        public string ExternalSystemName
        {
            get
            {
                return sExternalSystemName;
            }
        }

        /// <summary>
        /// Хранит название внешней системы (Код ЭПС, в которой производится транзакция)
        /// </summary>
        private string sExternalSystemName;
        #endregion Свойства


    }
}
