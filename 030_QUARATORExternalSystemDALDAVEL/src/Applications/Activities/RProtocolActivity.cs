/*
 * Drives an interactive protocol phase in one of three work modes taken from the numeric 'Режим'
 * parameter. In create mode it makes a protocol of the type given by 'ТипСоздаваемогоОбъекта'; in
 * view or edit mode it works on the protocol that is the primary object of the operation's only
 * document. OnStarting validates the inputs for the chosen mode, pushes edit and create flags into
 * RProtocolViewModel and then starts the base phase. ProtocolTypeID and ProtocolID pick their
 * source by the same mode, so they rely on those checks having passed.
 */
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Presentation;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    class RProtocolActivity : RBasePhaseActivity
    {
        #region Инициализация и финализация
        /// <summary>
        /// Backing field for Mode; it stays null until the Mode getter first runs or a value is
        /// assigned.
        /// </summary>
        private NumberWrapper objWorkMode;

        private NumberWrapper objNewProtocolTypeID;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Текущее состояние операции</param>
        public RProtocolActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RProtocolView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RProtocolViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Create mode checks only the type parameter. View and edit modes instead require
            // exactly one operation document, which ProtocolTypeID and ProtocolID read at index 0.
            if (WorkMode == WorkModes.Create)
            {
                CheckType();
            }
            else
            {
                CheckSingleOperationDocuments();
            }
            (ViewModel as RProtocolViewModel).IsEditMode = WorkMode != WorkModes.View;
            (ViewModel as RProtocolViewModel).IsCreateMode = WorkMode == WorkModes.Create;
            // By this point IsEditMode is true for Create and Edit and false only for View, while
            // IsCreateMode is true only for Create.
            base.OnStarting(activityParameters);
        }

        #endregion

        #region Свойства
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode
        {
            get 
            {
                // The getter lazily creates an empty wrapper, so reading Mode never returns null.
                if (objWorkMode == null)
                    objWorkMode = new NumberWrapper();
                return objWorkMode;
            }
            set
            {
                objWorkMode = value;
            }
        }

        /// <summary>
        /// Bound from the activity parameter 'ТипСоздаваемогоОбъекта'; CheckType and ProtocolTypeID
        /// read it only in Create mode.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewProtocolTypeID
        {
            get
            {
                return objNewProtocolTypeID;
            }

            set
            {
                objNewProtocolTypeID = value;
            }
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        private WorkModes WorkMode
        {
            get
            {
                // A null wrapper or value, or a number below 0 or above 3, falls back to View;
                // otherwise the number is cast to WorkModes, so 0 gives Create, 1 View and 2 Edit.
                return Mode == null || Mode.Value == null || Mode.Value < 0 || Mode.Value > 3 ? WorkModes.View : (WorkModes)Mode.Value.Value;
            }
        }

        #endregion

        #region Проверка атрибутов

        /// <summary>
        /// Проверка наличия у операции документа без первичного объекта 
        /// </summary>
        private void CheckSingleOperationDocuments()
        {
            // Same rule as in RExternalMessageActivity: no documents gives VBS04 and more than one
            // gives OPERDOC004, both with the operation ID.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }
        }

        /// <summary>
        /// Проверка наличия параметра "ТипСоздаваемогоОбъекта"
        /// </summary>
        private void CheckType()
        {
            // Both a missing wrapper and a wrapper with no value count as unset.
            if (NewProtocolTypeID == null || NewProtocolTypeID.Value == null)
            {
                ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ТипСоздаваемогоОбъекта'");
                Terminate();
            }
        }
        #endregion

        #region Интерфейс вью-модели

        /// <summary>
        /// Тип протокола
        /// </summary>
        public long ProtocolTypeID
        {
            get
            {
                // In Create mode the parameter number is cast to long; otherwise the type comes
                // from the first operation document's primary object type.
                return WorkMode == WorkModes.Create ? (long)NewProtocolTypeID.Value.Value : ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
            }
        }

        public decimal? ProtocolID
        {
            get
            {
                // Null in Create mode; otherwise the first operation document is cast to
                // IDraftOperationDocument to read its primary object ID.
                return WorkMode == WorkModes.Create ? null : (decimal?)((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
            }
        }

        #endregion

        /// <summary>
        /// Режимы работы
        /// </summary>
        private enum WorkModes
        {
            /// <summary>
            /// Создание
            /// </summary>
            Create,
            /// <summary>
            /// Просмотр
            /// </summary>
            View,
            /// <summary>
            /// Редактирование
            /// </summary>
            Edit
        }
    }
}
