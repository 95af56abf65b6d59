#region Usings

using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Выполняет подтверждение сохранения плана платежа по операции
    /// </summary>
    /// <remarks>
    /// Выполняет подтверждение сохранения плана платежа по операции.
    /// НадоЗагрузитьИзОперДок,НадоЭтаФП
    /// 1 - операция по пена, операция платежа
    ///  1 - сохраняем перевод по db
    ///  2 - сохраняем перевод по cr
    ///  3 - сохраняем операцию в шаблоны
    ///  4 - сохраняем от имени юр.лица в доверенности
    ///  5 - сохраняем от имени физ.лица в доверенности
    ///  6 - сохраняем переводы нонстоп по db
    /// </remarks>
    public class ConfirmSaveTemplateByOperationActivity : RBaseEditableVisualActivity
    {
        protected override IView OnGetView()
        {
            return new ConfirmSaveTemplateByOperationView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Client and Agree are read when the view model is created, so they must be set before
            // the view model is requested.
            return new ConfirmSaveTemplateByOperationViewModel(this, Client, Agree);
        }

        /// <summary>
        /// Договор
        /// </summary>
        public RObject Agree { get; set; }
        /// <summary>
        /// Клиент
        /// </summary>
        public RObject Client { get; set; }
    }
}
