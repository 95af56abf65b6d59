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
    /// Действие редактирования физического лица
    /// </summary>
    public class ClientActivity : PhysicalPersonActivity, IClientActivity
    {
        public ClientActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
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
                // A null flag counts as false.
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
