/*
 * Persists one provider message through stored procedures named in the class attributes, which
 * also map columns and parameters to properties. Every mapped getter calls CheckLoad before
 * reading its backing field. Private code fields are paired with public lookups that resolve the
 * codes against standard or user collections, and the setters keep each code and its object in
 * step. The static group-delivery methods save the shared body and attachments once, then run an
 * outgoing-creation service on the same connection. VirtSave and VirtDelete extend to the body and
 * the files, collect warning-only errors, and throw them together at the end.
 */
#region

using System;
using System.Linq;

using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.ProviderServices.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

#endregion

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// The class-level attributes bind New, ID and TypeID to procedure parameters. ID is Input on
    /// load and InputOutput on save, so the save procedure can write a generated ID back into the
    /// object. TypeID is passed on load only and has an empty delete name. The i39 entries map
    /// result columns to TypeID, Name and ApplicationStateID, and Name and ApplicationStateID are
    /// also sent to the save procedure.
    /// </summary>
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_nOBTP", "p_nOBTP", "TypeID", DeleteName = "", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedProcedure("PROVIDER_MESSAGES.Message_Save",CallLoad = false)]
    [RLoadProcedure("PROVIDER_MESSAGES.Message_GetCRS",AutoAddErrorParam=false)]
    [RDeleteProcedure("PROVIDER_MESSAGES.Message_Delete")]
    [RSavedClassProperty("i39obtp", "", "TypeID")]
    [RSavedClassProperty("i39name", "p_sNAME", "Name")]
    [RSavedClassProperty("i39stat", "p_nSTAT", "ApplicationStateID")]
    public class RProviderMessage : RBusinessObject
    {
        #region Business operations

         /// <summary>
         /// Общая функция обработки служебных сообщений. ВСЕ сообщения сохраняются сквозной транзакцией.
         /// Поддержка файлов
         /// Поддержка разных точек доставки
         /// </summary>
         /// <param name="p_objProviderMessage">Создаваемое сообщение</param>
         /// <param name="p_objPointOfServiceList">Список точек для доставки</param>
         /// <param name="p_objSS">Текущий StateSource</param>
         /// <param name="p_objConnection">Соединение</param>
        public static  void GroupDeliveryMessage(RProviderMessage p_objProviderMessage, RPointOfServiceCollection p_objPointOfServiceList, IScriptState p_objSS, IRSaveProvider p_objConnection)
        {
            //Сохраняем тело сообщения
            // Сохранить вложения
             if (p_objProviderMessage.Message.Value != string.Empty && p_objProviderMessage.Message.Value != null)
            {
               // The body is written only when its text is neither empty nor null. A message with
               // no text therefore stores no body row here.
               p_objProviderMessage.Message.Save(p_objConnection);
            }
            if (p_objProviderMessage.AttachedFiles != null)
            {
                // The files get the caller's script state and have Owner set to null before they
                // are saved. This happens before any outgoing messages are created, so those
                // messages are created after the files exist.
                p_objProviderMessage.AttachedFiles.ScriptState = p_objSS;
                p_objProviderMessage.AttachedFiles.Owner = null;
                p_objProviderMessage.AttachedFiles.Save(p_objConnection);
            }
            // Создаем сообщения
            var objRProviderMessageCreateOutgoingService = new RProviderMessageCreateOutgoingService(p_objProviderMessage, p_objSS);
            // One service instance is reused, and the shared message object it was built with gets
            // a new RecipientPoint before each Execute. After the loop, RecipientPoint holds the
            // last point. An empty list saves the body and files but creates no outgoing messages.
            foreach (var pointOfService in p_objPointOfServiceList)
            {
                p_objProviderMessage.RecipientPoint = pointOfService;
                objRProviderMessageCreateOutgoingService.Execute(p_objConnection);
            }
        }

        /// <summary>
        /// Создание сообщений, для рассылки по подписке
        /// Функция обработки служебных сообщений. ВСЕ сообщения сохраняются сквозной транзакцией.
        /// Поддержка файлов
        /// Поддержка разных точек доставки
        /// </summary>
        /// <param name="p_objProviderMessage">Создаваемое сообщение</param>
        /// <param name="p_objSS">Текущий StateSource</param>
        public static void GroupDeliveryMessageBySubscription(RProviderMessage p_objProviderMessage, IScriptState p_objSS, IRSaveProvider p_objConnection)
        {
            //Сохраняем тело сообщения
            // Сохранить вложения
            if (p_objProviderMessage.Message.Value != string.Empty && p_objProviderMessage.Message.Value != null)
            {
                // This is the same body and attachment handling as GroupDeliveryMessage: a body
                // with text is saved, then the files are saved with Owner cleared.
                p_objProviderMessage.Message.Save(p_objConnection);
            }
            if (p_objProviderMessage.AttachedFiles != null)
            {
                p_objProviderMessage.AttachedFiles.ScriptState = p_objSS;
                p_objProviderMessage.AttachedFiles.Owner = null;
                p_objProviderMessage.AttachedFiles.Save(p_objConnection);
            }
            // Создаем сообщения
            var objRProviderMessageCreateOutgoingBySubscriptionService = new RProviderMessageCreateOutgoingBySubscriptionService(p_objProviderMessage, p_objSS);
            // Unlike GroupDeliveryMessage, no recipient is set here. The subscription service runs
            // once on the same connection after the body and files are saved.
            objRProviderMessageCreateOutgoingBySubscriptionService.Execute(p_objConnection);
        }
        #endregion
        #region Конструкторы

        /// <summary>
        /// Создание объекта с указанием ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public RProviderMessage(decimal id, string name) : base(id, name)
        {
            Initialization();
        }

        /// <summary>
        /// Создание объекта с указанием ID и типа
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        public RProviderMessage(decimal id, long type) : base(id, type, string.Empty)
        {
            Initialization();
        }


        /// <summary>
        /// Создание объекта с указанием ID
        /// </summary>
        /// <param name="id"></param>
        public RProviderMessage(decimal id) : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Создание нового объекта
        /// </summary>
        public RProviderMessage() : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Called by each of the four constructors; its body is empty.
        /// </summary>
        private void Initialization()
        {
        }
        #endregion

        /// <summary>
        /// Создание нового объекта
        /// </summary>
        /// <param name="p_nTypeId"></param>
        public void Create(Int64 p_nTypeId)
        {
            // Marks the object as new and sets its type. The application state is reset to 0 so
            // the save procedure receives p_nSTAT as 0.
            New = true;
            TypeID = p_nTypeId;
            ApplicationStateID = 0;
        }

        private RTypicalProviderMessage objTypicalProviderMessage;
        /// <summary>
        /// Типовое сообщение
        /// </summary>
        [RSavedProperty("i39type", "p_nTYPE", "ID")]
        public RTypicalProviderMessage TypicalProviderMessage
        {
            get
            {
                // As in every mapped getter, CheckLoad runs before the backing field is read.
                CheckLoad();
                return objTypicalProviderMessage;
            }
            set
            {
                objTypicalProviderMessage = value;
                NotifyPropertyChanged("TypicalProviderMessage");
            }
        }

        private string sSYSN;
        /// <summary>
        /// Внешняя система
        /// </summary>
        [RSavedProperty("i39sysn", "p_sSYSN")]
        private string SYSN
        {
            get
            {
                CheckLoad();
                // A null code is normalised to an empty string, so lookups and the save parameter
                // never receive null from this getter.
                if (sSYSN == null)
                {
                    sSYSN = string.Empty;
                }
                return sSYSN;
            }
            set
            {
                sSYSN = value;
                NotifyPropertyChanged("SYSN");
                // ExternalSystemName is derived from this code, so both names are raised.
                NotifyPropertyChanged("ExternalSystemName");
            }
        }
        /// <summary>
        /// Внешняя система
        /// </summary>
        public RStandardCollectionItem ExternalSystemName
        {
            get
            {
                CheckLoad();
                // Looks the stored string code up in the ExternalSystemNames standard collection
                // by string ID.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemNames).FindByID(SYSN);
            }
            set
            {
                if (value != null)
                {
                    // Writes the backing field directly, so only ExternalSystemName is notified. A
                    // null item stores an empty string rather than null.
                    sSYSN = value.StringID;
                }
                else
                {
                    sSYSN = string.Empty;
                }
                NotifyPropertyChanged("ExternalSystemName");
            }
        }

        private decimal nDIRT;
        /// <summary>
        /// Код контрагента - источника данных
        /// </summary>
        [RSavedProperty("i39dirt", "p_nDIRT")]
        private decimal DIRT
        {
            get
            {
                CheckLoad();
                return nDIRT;
            }
            set
            {
                nDIRT = value;
                NotifyPropertyChanged("DIRT");
                NotifyPropertyChanged("Direction");
            }
        }
        /// <summary>
        /// Код контрагента - источника данных
        /// </summary>
        public IStandardCollectionItem Direction
        {
            get
            {
                CheckLoad();
                // The decimal code is converted with Convert.ToInt32, which rounds to the nearest
                // integer and throws OverflowException outside the Int32 range. An unset DIRT of 0
                // looks up ID 0.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OutOfBankDirection).FindByID(Convert.ToInt32(DIRT));
            }
            set
            {
                if (value != null)
                {
                    // Goes through the DIRT setter, so DIRT and Direction notifications fire there
                    // as well. A null item stores 0.
                    DIRT = value.ID;
                }
                else
                {
                    DIRT = 0;
                }
                NotifyPropertyChanged("Direction");
                NotifyPropertyChanged("DIRT");
            }
        }

        private DateTime? dtRegistration;
        /// <summary>
        /// Дата регистрации
        /// </summary>
        [RSavedProperty("i39dreg", "p_dtDREG")]
        public DateTime? RegistrationDate
        {
            get
            {
                CheckLoad();
                return dtRegistration;
            }
            set
            {
                dtRegistration = value;
                NotifyPropertyChanged("RegistrationDate");
            }
        }

        private DateTime? dtSend;
        /// <summary>
        /// Дата отправки
        /// </summary>
        [RSavedProperty("i39dsnd", "p_dtDSND")]
        public DateTime? SendDate
        {
            get
            {
                CheckLoad();
                return dtSend;
            }
            set
            {
                dtSend = value;
                NotifyPropertyChanged("SendDate");
            }
        }

        private string sRecipientPointCode;
        /// <summary>
        /// Точка получения
        /// </summary>
        [RSavedProperty("i39arec", "p_sAREC")]
        private string RecipientPointCode
        {
            get
            {
                CheckLoad();
                if (sRecipientPointCode == null)
                {
                    sRecipientPointCode = string.Empty;
                }
                return sRecipientPointCode;
            }
            set
            {
                sRecipientPointCode = value;
                // Changing the code drops the cached point, so the next RecipientPoint read
                // resolves it again from the new code.
                objRecipientPoint = null;
                
                NotifyPropertyChanged("RecipientPoint");
                NotifyPropertyChanged("RecipientPointCode");
            }
        }

        private RPointOfService objRecipientPoint;
        /// <summary>
        /// Точка получения
        /// </summary>
        public RPointOfService RecipientPoint
        {
            get
            {
                CheckLoad();
                // The point is resolved lazily from the stored code and the external system, then
                // cached. An empty code leaves the result null.
                if (objRecipientPoint == null && sRecipientPointCode != string.Empty)
                {
                    // The lookup uses the raw sSYSN field together with the code, so the same code
                    // can resolve to different points for different external systems.
                    objRecipientPoint = RPointOfService.GetPointOfService(sRecipientPointCode, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemNames).FindByID(sSYSN));
                }
                return objRecipientPoint;
            }
            set
            {
                objRecipientPoint = value;
                if (objRecipientPoint != null)
                {
                    // Assigning a point stores its Code as the saved value. A null point stores an
                    // empty code.
                    sRecipientPointCode = objRecipientPoint.Code;
                }
                else
                {
                    sRecipientPointCode = string.Empty;
                }
                NotifyPropertyChanged("RecipientPoint");
                NotifyPropertyChanged("RecipientPointCode");
            }
        }

        private string sSenderPointCode;
        /// <summary>
        /// Точка отправки
        /// </summary>
        [RSavedProperty("i39asnd", "p_sASND")]
        private string SenderPointCode
        {
            get
            {
                CheckLoad();
                if (sSenderPointCode == null)
                {
                    sSenderPointCode = string.Empty;
                }
                return sSenderPointCode;
            }
            set
            {
                sSenderPointCode = value;
                // As with the recipient, setting the code clears the cached sender point so the
                // next read resolves it again.
                objSenderPoint = null;
                
                NotifyPropertyChanged("SenderPoint");
                NotifyPropertyChanged("SenderPointCode");
            }
        }

        private RPointOfService objSenderPoint;
        /// <summary>
        /// Точка отправки
        /// </summary>
        public RPointOfService SenderPoint
        {
            get
            {
                CheckLoad();
                // The sender point is resolved and cached the same way as RecipientPoint, from
                // sSenderPointCode and sSYSN.
                if (objSenderPoint == null && sSenderPointCode != string.Empty)
                {
                    objSenderPoint = RPointOfService.GetPointOfService(sSenderPointCode, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemNames).FindByID(sSYSN));
                }
                return objSenderPoint;
            }
            set
            {
                objSenderPoint = value;
                if (objSenderPoint != null)
                {
                    sSenderPointCode = objSenderPoint.Code;
                }
                else
                {
                    sSenderPointCode = string.Empty;
                }
                NotifyPropertyChanged("SenderPoint");
                NotifyPropertyChanged("SenderPointCode");
            }
        }

        private string sExternalNumber;
        /// <summary>
        /// Номер во внешней системе
        /// </summary>
        [RSavedProperty("i39lnam", "p_sLNAM")]
        public string ExternalNumber
        {
            get
            {
                CheckLoad();
                if (sExternalNumber == null)
                {
                    sExternalNumber = string.Empty;
                }
                return sExternalNumber;
            }
            set
            {
                sExternalNumber = value;
                NotifyPropertyChanged("ExternalNumber");
            }
        }

        private string sEXIN;
        /// <summary>
        /// Уникальный идентификатор во внешней системе
        /// </summary>
        [RSavedProperty("i39exin", "p_sEXIN")]
        public string CNR
        {
            get
            {
                CheckLoad();
                if (sEXIN == null)
                {
                    sEXIN = string.Empty;
                }
                return sEXIN;
            }
            set
            {
                sEXIN = value;
                NotifyPropertyChanged("CNR");
            }
        }

        private string sSERV;
        /// <summary>
        /// Сервис, по которому идет сообщение
        /// </summary>
        [RSavedProperty("i39serv", "p_sSERV")]
        private string SERV
        {
            get
            {
                CheckLoad();
                if (sSERV == null)
                {
                    sSERV = string.Empty;
                }
                return sSERV;
            }
            set
            {
                sSERV = value;
                // Clearing the cached service makes the next TypicalProviderService read look it
                // up again from the new service code.
                objTypicalProviderService = null;
                
                NotifyPropertyChanged("TypicalProviderService");
                NotifyPropertyChanged("SERV");
            }
        }

        private QUARATOR.External_System.RAnyService objTypicalProviderService;
        /// <summary>
        /// Сервис, по которому идет сообщение
        /// </summary>
        public QUARATOR.External_System.RAnyService TypicalProviderService
        {
            get
            {
                CheckLoad();
                // The service is resolved from the service code plus ExternalSystemName. That
                // means it depends on SYSN as well, and the result is cached once found.
                if (objTypicalProviderService == null && SERV != string.Empty)
                {
                    objTypicalProviderService = QUARATOR.External_System.RAnyService.GetTypicalProviderServiceByServiceNameAndProvider(SERV, ExternalSystemName);
                }
                return objTypicalProviderService;
            }
            set
            {
                objTypicalProviderService = value;
                if (objTypicalProviderService != null)
                {
                    // The service's ServiceId becomes the saved code. A null service stores an
                    // empty code.
                    sSERV = objTypicalProviderService.ServiceId;
                }
                else
                {
                    sSERV = string.Empty;
                }
                NotifyPropertyChanged("TypicalProviderService");
                NotifyPropertyChanged("SERV");
            }
        }

        private string sSubject;
        /// <summary>
        /// Тема сообщения
        /// </summary>
        [RSavedProperty("i39head", "p_sHEAD")]
        public string Subject
        {
            get
            {
                CheckLoad();
                if (sSubject == null)
                {
                    sSubject = string.Empty;
                }
                return sSubject;
            }
            set
            {
                sSubject = value;
                NotifyPropertyChanged("Subject");
            }
        }

        private QUARATOR.Business.BankTopology.RUser objUser;
        /// <summary>
        /// Создавший сообщение
        /// </summary>
        [RSavedProperty("i39crec", "p_nCREC", "ID")]
        public QUARATOR.Business.BankTopology.RUser User
        {
            get
            {
                CheckLoad();
                return objUser;
            }
            set
            {
                objUser = value;
                NotifyPropertyChanged("User");
            }
        }

        private string sContactPerson;
        /// <summary>
        /// Контактное лицо во внешней системе
        /// </summary>
        [RSavedProperty("i39csnd", "p_sCSND")]
        public string ContactPerson
        {
            get
            {
                CheckLoad();
                if (sContactPerson == null)
                {
                    sContactPerson = string.Empty;
                }
                return sContactPerson;
            }
            set
            {
                sContactPerson = value;
                NotifyPropertyChanged("ContactPerson");
            }
        }

        private RProviderMessage objLinkedMessage;
        /// <summary>
        /// Инициирующее сообщение
        /// </summary>
        [RSavedProperty("i39link", "p_nLINK", "ID")]
        public RProviderMessage LinkedMessage
        {
            get
            {
                CheckLoad();
                return objLinkedMessage;
            }
            set
            {
                objLinkedMessage = value;
                NotifyPropertyChanged("LinkedMessage");
            }
        }

        private DateTime? dtActual;
        /// <summary>
        /// Дата актуальности
        /// </summary>
        [RSavedProperty("i39dact", "p_dtDACT")]
        public DateTime? ActualDate
        {
            get
            {
                CheckLoad();
                return dtActual;
            }
            set
            {
                dtActual = value;
                NotifyPropertyChanged("ActualDate");
            }
        }

        private decimal? nANSW;
        /// <summary>
        /// Принятое решение
        /// </summary>
        [RSavedProperty("i39answ", "p_nANSW")]
        private decimal? ANSW
        {
            get
            {
                CheckLoad();
                return nANSW;
            }
            set
            {
                nANSW = value;
                NotifyPropertyChanged("ANSW");
            }
        }

       /// <summary>
        /// Принятое решение
        /// </summary>
        public IStandardCollectionItem Decision
        {
            get
            {
                CheckLoad();
                // With no decision stored, the result is null. Otherwise the decimal is converted
                // to Int32 and looked up in the DecisionsForIncomingProviderMessage user
                // collection.
                if (ANSW != null)
                {
                    return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DecisionsForIncomingProviderMessage).FindByID(Convert.ToInt32(ANSW));
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    // Stores the item's ID in the nullable field, and null clears it. Both
                    // Decision and ANSW are then notified.
                    nANSW = value.ID;
                }
                else
                {
                    nANSW = null;
                }
                NotifyPropertyChanged("Decision");
                NotifyPropertyChanged("ANSW");
            }
        }

        private RLargeStringObject objMessage;
        /// <summary>
        /// Тело сообщения
        /// </summary>
         [RSavedProperty("i39body","p_nBODY", "ID")]
        public RLargeStringObject Message
        {
            get
            {
                CheckLoad();
                // Never returns null. A missing body is replaced with a new RLargeStringObject
                // marked New, so the next save inserts it.
                if (objMessage == null)
                {
                    objMessage = new RLargeStringObject {New = true};
                }
                return objMessage;
            }
         set
            {
                objMessage = value;
                NotifyPropertyChanged("Message");
            }
        }

        private ROwnerFileObjectCollection attachedFiles;
        /// <summary>
        /// Коллекция файлов данного сообщения
        /// </summary>
        public ROwnerFileObjectCollection AttachedFiles
        {
            get
            {
                CheckLoad();
                if (attachedFiles == null)
                {
                    // The collection is created lazily with this message as its owner.
                    attachedFiles = new ROwnerFileObjectCollection(this);
                }
                return attachedFiles;
            }
            set
            {
                attachedFiles = value;
                NotifyPropertyChanged("AttachedFiles");
            }
        }


        /// <summary>
        /// Надо ли сохранять сообщение
        /// </summary>
        public override bool NeedToSave
        {
            // Reads the fields rather than the properties, so checking does not create an empty
            // body or file collection. The message counts as changed if its own state, its body,
            // or its files changed.
            get
            {
                //проверяем общие свойства, например изменилось ли состояние
                if (base.NeedToSave)
                {
                    return true;
                }
                // смотрим объекты, которые принадлежат сообщению
                if (objMessage != null && objMessage.NeedToSave)
                {
                    return true;
                }
                if (attachedFiles != null && attachedFiles.Changed)
                {
                    return true;
                }
              
                return false;
            }
        }

      
        /// <summary>
        /// When the message becomes new, an existing body is also marked new, so the two are saved
        /// together as new records.
        /// </summary>
        protected override void OnNewChanged()
        {
            base.OnNewChanged();

            if (objMessage != null && New)
            {
                objMessage.New = true;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            var errors = new RErrorCollection();
            var nLinkedFileStatus = 0;
            // The file link status depends on TypeID: 660 gives 249, 646 gives 241, 647 gives 242,
            // and any other type gives 0. That status and User are passed to MakeLinksOnSaveOwner
            // before anything is saved.
            if (TypeID == 660)
            {
                nLinkedFileStatus = 249;        //Запрос на коммуникацию РАСПИСАН
            }
            //Вопросы реализованы через файлы
            else if (TypeID == 646)
            {
                nLinkedFileStatus = 241;//Вопрос
            }
            //Информациооные письма реализованы через файлы
            else if (TypeID == 647)
            {
                nLinkedFileStatus = 242;//Ответ
            }
            //Ищем записи в таблице файлов, обновляем им ID владельца и сохраняем
            if (attachedFiles != null)
                attachedFiles.MakeLinksOnSaveOwner(nLinkedFileStatus, User);

            // This is captured before the body is saved. A pending body change therefore still
            // decides whether the message row is written.
            var bNeedToSave = NeedToSave;

            if (objMessage != null)
            {
                try
                {
                    // The body is saved before the message row because the row stores the body's
                    // ID through the p_nBODY mapping.
                    objMessage.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    // Errors that are only warnings are collected and the save continues. Any real
                    // error is rethrown at once.
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            // The message row is written only when something changed, so an unchanged message with
            // a new body also stores the new body ID.
            if (bNeedToSave)
            {
                try
                {
                    // The base save calls the Message_Save procedure declared on the class.
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            // Collected warnings are thrown together only after every step has run, so the caller
            // sees them even though the saves went through.
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            var errors = new RErrorCollection();

            // Delegates to the base load, which uses the Message_GetCRS procedure from the class
            // attributes.
            base.VirtLoad(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            var errors = new RErrorCollection();

            // Uses the Message and AttachedFiles properties, so CheckLoad runs and missing objects
            // are created lazily. Deletion order is body, then each file, then the message row.
            if (Message != null)
            {
                try
                {
                    //Вызываем удаление тела сообщения
                    Message.Delete(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        // As in VirtSave, warnings are collected and any other error stops the
                        // delete at once.
                        errors.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            //Удаляем все файлы сообщения, если они имеются
            if (AttachedFiles.Count() > 0)
            {
                foreach (var oFileToDelete in AttachedFiles)
                {
                    try
                        {
                            //Вызываем удаление файла сообщения
                            oFileToDelete.Delete(pConnection);
                        }
                        catch (RGeneralException ex)
                        {
                            // A warning on one file is collected, and the loop goes on to delete
                            // the remaining files.
                            if (ex.ErrorCollection.ContainsOnlyWarnings)
                            {
                                errors.AddRange(ex.ErrorCollection);
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                }
            }
            //Вызываем удаление сообщения
            try
                {
                    // The base delete runs Message_Delete for the message row last, after its body
                    // and files.
                    base.VirtDelete(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(ex.ErrorCollection);
                    }
                    else
                    {
                        throw ex;
                    }
                }

            // All warnings from the body, files and row are thrown together at the end.
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }

    }
}
