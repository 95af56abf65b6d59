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
    /// Активность для реализации фазы "Редактирование обработки сообщения о результатах проверки в контексте ФМ через ЕП"
    /// </summary>
    public class OesFreezeInspectionResultsEditActivity : RBasePhaseActivity
    {
        #region Служебные методы
        /// <summary>
        /// Создает визуального представления
        /// <returns>Визуальное представление</returns>
        /// </summary>
        protected override IView OnGetView()
        {
            return new OesFreezeInspectionResultsEditView();
        }
        
        /// <summary>
        /// Создает ViewModel'и для работы с данными активности
        /// <returns>ViewModel фазы</returns>
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new OesFreezeInspectionResultsEditViewModel(this);
        }
        #endregion

        #region Конструкторы 

        /// <summary>
        /// Конструктор. Создает экземпляр класса
        /// <param name="scriptState">состояние скрипта</param>
        /// </summary>
        public OesFreezeInspectionResultsEditActivity(IScriptState scriptState) : base(scriptState)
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
        
        #region WorkingMode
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

        #region OesId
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
        #endregion
    }
}
