#region Usings

using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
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
    /// Заявление на перевод денежных средств в иностранной валюте (SWIFT MT103)
    /// </summary>
    internal class RSWIFTOperationMT103Activity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public RSWIFTOperationMT103Activity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        protected override IView OnGetView()
        {
            return new RSWIFTOperationMT103View();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new RSWIFTOperationMT103ViewModel(this);
        }

        /// <summary>
        /// Ид заявления (не задан для нового)
        /// </summary>
        public NumberWrapper DocumentID { get; set; }

        /// <summary>
        /// Режим работы (SWIFTOperationWorkModes)
        /// </summary>
        public NumberWrapper WorkMode { get; set; }

        /// <summary>
        /// Ид счета отправителя
        /// </summary>
        public NumberWrapper SenderAccountID { get; set; }

        /// <summary>
        /// Ид входящего перевода, возвращаемого отправителю: первый документ операции
        /// </summary>
        public decimal? DocID
        {
            get
            {
                if (ScriptState.OperationDocuments.Count > 0)
                {
                    return ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                }
                return null;
            }
        }
    }
}
