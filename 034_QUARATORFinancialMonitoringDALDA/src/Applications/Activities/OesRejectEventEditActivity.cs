using System;
using System.Collections.Generic;

using QUARATOR.Activity.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Goto.Core;
using QUARATOR.Form.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Agree;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для реализации фазы "Редактирование обработки сообщения об отказе в контексте ФМ через ЕП"
    /// </summary>
    public class OesRejectEventEditActivity : RBasePhaseActivity
    {

        #region Переменные экземпляра
        
        private IClient m_Client;

        private IBaseAgree m_Agree;
        #endregion

        #region Служебные методы
        /// <summary>
        /// Создает визуального представления
        /// <returns>Визуальное представление</returns>
        /// </summary>
        protected override IView OnGetView()
        {
            return new OesRejectEventEditView();
        }
        
        /// <summary>
        /// Создает ViewModel'и для работы с данными активности
        /// <returns>ViewModel фазы</returns>
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The message type picks the view model; it throws if the parameter is unset.
            var aMessageType = (RejectOesPhaseProcessingType)MessageType;
            switch (aMessageType)
            {
                case RejectOesPhaseProcessingType.RejectMakeAgreement:      //Отказ от заключения
                    return new OesRejectMakeAgreementViewModel(this);

                case RejectOesPhaseProcessingType.RejectPerformOperation:      //Отказ от проведения операции
                    return new OesRejectPerformOperationViewModel(this);

                // Every other value, including unknown ones, falls through to the
                // agreement-termination view model.
                default:                                                //Отказ от осуществления операций в рамках договора
                    return new OesTerminateAgreementViewModel(this);
            }
        }
        #endregion

        #region Конструкторы 

        /// <summary>
        /// Конструктор. Создает экземпляр класса
        /// <param name="scriptState">состояние скрипта</param>
        /// </summary>
        public OesRejectEventEditActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        #endregion


        #region Вспомогательные методы
        /// <summary>
        /// Вызывается при запуске этапа
        /// <param name="parameters">Параметры активности</param>
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            try
            {
                // Проверяем наличие ИД ОЭС, если режим работы не "создать" и операционный документ отсутствует
                if (!WorkingModeProperty.IsNull && WorkingMode != ViewModelEditMode.Add && ScriptState.OperationDocuments.Count == 0)
                {
                    if (!OesId.HasValue)
                    {
                        throw new RGeneralException("ИД ОЭС не задан ни в параметре этапа, ни в операционном документе");
                    }
                }

                // Only a single operation document is allowed.
                if (ScriptState.OperationDocuments.Count > 1)
                {
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());
                }
                
                // WorkingMode is read above only when the parameter is set; an unset value is
                // reported here.
                if (WorkingModeProperty.IsNull)
                {
                    throw new RGeneralException("Параметр этапа РежимРаботы не задан");
                }

                // Если режим работы не "создать", то идентификатор  OesId берется из операционного документа
                if (WorkingMode != ViewModelEditMode.Add && ScriptState.OperationDocuments.Count == 1)
                {
                    // Outside Add mode the document's primary object id overrides the OES id
                    // parameter.
                    OesId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                }
            }
            catch (RGeneralException ex)
            {
                // The activity stops on error, though base.OnStarting still runs.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Terminate();  // Завершаем выполнение активности
            }

            base.OnStarting(parameters);
        }
        #endregion

        #region Параметры и свойства
        
        #region WorkingMode(RO)
        /// <summary>
        /// Режим работы с этапом: Добавление или Редактирование
        /// </summary> 
        [ActivityParameter(AlternativeName = "РежимРаботы")] 
        protected NumberWrapper WorkingModeProperty { get; set; }

        /// <summary>
        /// Режим работы с этапом: Добавление или Редактирование
        /// </summary>
        public ViewModelEditMode WorkingMode
        {
            // Throws if the parameter is unset.
            get { return (ViewModelEditMode)(int)WorkingModeProperty.Value.Value; }
        }

        #endregion WorkingMode

        #region OesId(RW)
        /// <summary>
        /// Идентификатор ОЭС
        /// </summary> 
        [ActivityParameter(AlternativeName = "ИдОЭС")] 
        protected NumberWrapper OesIdProperty { get; set; }

        /// <summary>
        /// Идентификатор ОЭС
        /// </summary>
        public Decimal? OesId
        {
            get { return OesIdProperty.Value; }
            set { OesIdProperty.Value = value; }
        }
        #endregion OesId

        #region MessageType(RO)
        /// <summary>
        /// Тип сообщения, обрабатываемого в данной фазе
        /// </summary> 
        [ActivityParameter(AlternativeName = "ТипСообщения")] 
        protected NumberWrapper MessageTypeProperty { get; set; }

        /// <summary>
        /// Тип сообщения, обрабатываемого в данной фазе
        /// </summary>
        public RejectOesPhaseProcessingType MessageType
        {
            // Throws if the parameter is unset; OnGetViewModel depends on it.
            get { return (RejectOesPhaseProcessingType)(int)MessageTypeProperty.Value.Value; }
        }
        #endregion MessageType
        
        #region Клиент

        #region ClientId

        /// <summary>
        /// Свойство ИдКлиента
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКлиента")] 
        protected NumberWrapper ClientIdProperty { get; set; }

        /// <summary>
        /// Свойство ИдКлиента
        /// </summary>
        protected Decimal? ClientId
        {
            get { return ClientIdProperty.Value; }
            set { ClientIdProperty.Value = value; }
        }
        #endregion Client Id

        #region Тип клиента
        /// <summary>
        /// Идентификатор типа клиента
        /// </summary> 
        [ActivityParameter(AlternativeName = "ИдТипаКлиента")] 
        protected NumberWrapper ClientTypeIdProperty { get; set; }

        /// <summary>
        /// Идентификатор типа клиента
        /// </summary>
        protected Int64 ClientTypeId
        {
            // An unset client type defaults to 8.
            get { return (Int64)(ClientTypeIdProperty.Value ?? 8); }
            set { ClientTypeIdProperty.Value = value; }
        }
        #endregion Тип клиента

        #region Client
        /// <summary>
        /// Свойство "Клиент", с помощью которого можно получить экземпляр класса IClient
        /// </summary>
        public IClient Client
        {
            get
            { 
                // With no client id this returns null, or the object cached earlier.
                if (ClientId != null)
                {
                    if (m_Client == null)
                    {
                        // Cached after the first load; a later change of ClientId does not reload
                        // it.
                        m_Client = RBusinessObjectFactory.Current.GetObject(ClientId.Value, ClientTypeId) as IClient;
                    }
                }
                return m_Client;
            }
        }
        #endregion Client - свойство

        #endregion Client

        #region OperationalDocumentId
        /// <summary>
        /// Уникальный идентификатор ОПЕРДОКА, связанного с заявкой
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдОпердока")] 
        protected NumberWrapper OperationalDocumentIdProperty { get; set; }

        /// <summary>
        /// Уникальный идентификатор ОПЕРДОКА, связанного с заявкой
        /// </summary>
        public Decimal? OperationalDocumentId
        {
            get { return OperationalDocumentIdProperty.Value; }
            set { OperationalDocumentIdProperty.Value = value; }
        }
        #endregion OperationalDocumentId
        
        #region Договор

        #region AgreementId
        /// <summary>
        /// Параметр фазы - Идентификатор договора
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдДоговора")] 
        protected NumberWrapper AgreementIdProperty { get; set; }


        /// <summary>
        /// Свойство Idдоговора 
        /// </summary>
        protected Decimal? AgreementId
        {
            get { return AgreementIdProperty.Value; }
            set { AgreementIdProperty.Value = value; }
        }
        #endregion Договор - Id
        
        #region Договор (Agreement)
        /// <summary>
        /// Свойство "Договор", с помощью которого можно получить экземпляр класса IBaseAgree
        /// </summary>
        public IBaseAgree Agree
        {
            get
            { 
                // With no agreement id this returns null, or the object cached earlier.
                if (AgreementId != null)
                {
                    if (m_Agree == null)
                    {
                        // Cached after the first load; a later change of AgreementId does not
                        // reload it.
                        m_Agree = RBusinessObjectFactory.Current.GetObject<IBaseAgree>(AgreementId.Value);
                    }
                }
                return m_Agree;
            }
        }
        #endregion Договор - Agreement
        #endregion Договор

        #endregion
    }
}
