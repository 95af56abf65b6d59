/*
 * Defines the stage logic for working with a natural person. PhysicalPersonActivity binds the
 * mode, person ID and person type to stage parameters through number wrappers, and in OnStarting
 * it works out which person to use before the base stage starts. The person comes from the single
 * attached operation document when there is one. Outside Create mode with no document, it comes
 * from the stage parameters or the hidden operation parameters. A missing mode, a missing ID or
 * more than one document is recorded in the script's error collection and ends the stage.
 * ClientActivity adds the new document type and stop-list flags and supplies ClientViewModel and
 * ClientView.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.BankOperation.DO;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс активности редактирования физического лица
    /// </summary>
    public interface IClientActivity : IPhysicalPersonActivity
    {
        /// <summary>
        /// Stage value for the type of a newly created identity document, backed in ClientActivity
        /// by the НовыйТипУдЛичности parameter.
        /// </summary>
        decimal? NewDocumentType { get; set; }
        /// <summary>
        /// Stop-list change flag; in ClientActivity an unset parameter reads as false.
        /// </summary>
        bool ChangesInStopLists { get; set; }
    }

    /// <summary>
    /// Этап работы с физическим лицом
    /// </summary>
    public abstract class PhysicalPersonActivity : RBasePhaseActivity, IPhysicalPersonActivity
    {
        /// <summary>
        /// Parameter names searched in this order by readClidFromHiddenParams. The first one with a
        /// non-blank value wins, so "clientlist" takes precedence over "GL_CLID".
        /// </summary>
        protected List<string> m_HiddenParamNames =new List<string>() { "clientlist", "GL_CLID" };

        /// <summary>
        /// Each wrapper is created empty so the accessors below have an object to read and write
        /// before any parameter is bound. An empty mode wrapper is what
        /// OnStartingPhysicalPersonActivity reports as missing.
        /// </summary>
        public PhysicalPersonActivity(IScriptState scriptState) : base(scriptState)
        {
            this.PhysicalPersonIdProperty = new QUARATOR.Core.NumberWrapper();
            this.PhysicalPersonTypeIdProperty = new NumberWrapper();
            this.WorkingModePhaseProperty = new NumberWrapper();
        }

        #region ActivityParameters

        /// <summary>
        /// Stage parameter that holds the mode as a number; WorkingMode casts it to and from
        /// ViewModelEditMode.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }

        /// <summary>
        /// ИД физического лица.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДКлиента")]
        protected NumberWrapper PhysicalPersonIdProperty { get; set; }

        /// <summary>
        /// ТИП физического лица. По умолчанию 8.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипКлиента")]
        protected NumberWrapper PhysicalPersonTypeIdProperty { get; set; }

        #endregion

        #region IClientEditActivity Members

        /// <summary>
        /// Режим работы. От этого параметра зависит отработка модели представления и представления.
        /// Для режимов, отличных от Create, ИД и тип физического лица прочитываются из параметров операции или документа.
        /// </summary>
        public ViewModelEditMode WorkingMode 
        {
            get
            {
                // The stored number is cast straight to the enum. OnStartingPhysicalPersonActivity
                // tests IsNull before it first reads WorkingMode.
                return (ViewModelEditMode)WorkingModePhaseProperty.Value;
            }
            set
            {
                WorkingModePhaseProperty.Value = (int)value;
            }
        }

        /// <summary>
        /// ИД физического лица
        /// </summary>
        public decimal? PhysicalPersonId
        {
            get
            {
                return PhysicalPersonIdProperty.Value;
            }
            set
            {
                PhysicalPersonIdProperty.Value = value;
            }
        }

        /// <summary>
        /// ИД типа физического лица
        /// </summary>
        public decimal? PhysicalPersonTypeId
        {
            get
            {
                // An unset type falls back to 8, so this getter does not return null: after
                // PhysicalPersonTypeId = null, reading it gives 8.
                if (PhysicalPersonTypeIdProperty.Value == null)
                    return 8;
                else
                    return PhysicalPersonTypeIdProperty.Value;
            }
            set
            {
                PhysicalPersonTypeIdProperty.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// Получение id с формы
        /// </summary>
        protected decimal? readClidFromHiddenParams()
        {
            // Returns null when neither parameter exists or both are blank. With clientlist blank
            // and GL_CLID "1234", the result is 1234. A non-numeric value makes Convert.ToDecimal
            // throw a FormatException, which the callers' RGeneralException handlers do not catch.
            decimal? retVal = null;
            foreach (string paramName in m_HiddenParamNames)
            {
                var param = ScriptState.BankOperation.Parameters.Find(paramName);
                if ((param != null) && (!String.IsNullOrWhiteSpace(param.Value)))
                {
                    retVal = Convert.ToDecimal(param.Value);
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Обработка начала этапа для модификации физического лица
        /// 1. Необходимо имметь актуальне PhysicalPersonId и PhysicalPersonTypeId из при смене режимов работы
        /// 2. Возможен только один документ для текущего режима работы (для create их быть не может)
        /// </summary>
        protected virtual void OnStartingPhysicalPersonActivity()
        {
            try
            {
                // The mode must be known first, because every later branch compares against it.
                if (this.WorkingModePhaseProperty.IsNull)
                    throw new RGeneralException("Параметр этапа РежимРаботы не задан");

                //нет связанных документов
                if (WorkingMode != ViewModelEditMode.Create && ScriptState.OperationDocuments.Count == 0)
                {
                    // Outside Create mode with no document, an ID already bound from the stage
                    // parameters is kept. Only when it is empty are the hidden parameters read; a
                    // non-zero ID found there is paired with type 8, and a missing or zero ID ends
                    // the stage.
                    if (PhysicalPersonId == null)
                    {
                        decimal? clientID = readClidFromHiddenParams();
                        if (clientID.HasValue && clientID.Value != 0)
                        {
                            this.PhysicalPersonId = clientID.Value;
                            this.PhysicalPersonTypeId = 8;
                        }
                        else
                            throw new RGeneralException("ИД физического лица не задан!");
                    }

                    if (PhysicalPersonTypeId == null)
                        throw new RGeneralException("Тип физического лица не задан!");
                }
                else
                    if(ScriptState.OperationDocuments.Count > 1) //выбраны больше одного документа для работы на данном этапе
                        throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());


                //если работаем с документом
                if (WorkingMode != ViewModelEditMode.Create && ScriptState.OperationDocuments.Count == 1)
                {
                    // The else above runs in Create mode or when documents are attached, and
                    // rejects more than one document with OPERDOC004 and the operation ID. With
                    // exactly one document outside Create mode, the ID and type come from that
                    // document and overwrite any value taken from parameters or hidden fields.
                    this.PhysicalPersonId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    this.PhysicalPersonTypeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }
            }
            //Отлавливаем пришедшие ошибки
            catch (RGeneralException ex)
            {
                // Failures are not rethrown. Their errors are copied into the script's error
                // collection and the stage is terminated.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                //Прерывание выполнения действия 
                Terminate();
            }
        }

        /// <summary>
        /// Переопределенные методы
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // The person is worked out before the base call so the ID, type and mode are in place
            // when the base stage starts. The base call happens even if Terminate was invoked
            // here.
            OnStartingPhysicalPersonActivity();

            // Вызов родительского метода
            base.OnStarting(parameters);
        }

        protected override void OnTerminating()
        {
            // Вызов родительского метода
            base.OnTerminating();
        }
    }

    /// <summary>
    /// Действие редактирования физического лица
    /// </summary>
    public class ClientActivity : PhysicalPersonActivity, IClientActivity
    {
        public ClientActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
            // Both wrappers start empty; an empty stop-list flag reads as false through
            // ChangesInStopLists.
            this.NewDocumentTypeProperty = new QUARATOR.Core.NumberWrapper();
            this.ChangesInStopListsTypeProperty = new BoolWrapper();
        }

        #region Свойства Activity являются источником значений для ViewModel
        /// <summary>
        /// Тип вновь создаваемого документа
        /// </summary>
        [ActivityParameter(AlternativeName = "НовыйТипУдЛичности")]
        protected NumberWrapper NewDocumentTypeProperty { get; set; }

        [ActivityParameter(AlternativeName = "ИзмененияВСтопЛистах")]
        protected BoolWrapper ChangesInStopListsTypeProperty { get; set; }
        #endregion

        #region IClientActivity Members

        public decimal? NewDocumentType
        {
            get
            {
                return NewDocumentTypeProperty.Value;
            }
            set
            {
                NewDocumentTypeProperty.Value = value;
            }
        }

        /// <summary>
        /// Признак изменений данных в Стоп-листах
        /// </summary>
        public bool ChangesInStopLists
        {
            get
            {
                // Comparing with true maps both false and an unset value to false.
                return ChangesInStopListsTypeProperty.Value == true;
            }
            set
            {
                ChangesInStopListsTypeProperty.Value = value;
            }
        }

        #endregion

        #region Пользовательские методы

            #region Переопределенные методы

            protected override IViewModel OnGetViewModel()
            {
                // Builds the client view model over this activity with the external card-change
                // document strategy.
                return new ViewModels.ClientViewModel(this, ViewModels.CardChangeDocumentStrategy.External, false, false);
            }

            protected override IView OnGetView()
            {
                return new Presentation.ClientView();
            }
            #endregion

        #endregion
    }
}
