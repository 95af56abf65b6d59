using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.EntityWrappers;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Writable.Core.Activities;
using QUARATOR.Core.Query;
using QUARATOR.BankOperationActivities.Core;

using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Writable.Core.ViewModels;

using QUARATOR.Legal;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Активность редактирования финансового сообщения.
    /// </summary>
    public class RFinMessageEditActivity : RBasePhaseActivity
    {
        #region Члены

        /// <summary>
        /// These fields are never read in the shown code; the public properties below are separate
        /// from them.
        /// </summary>
        private NumberWrapper c14PacketId;
        private NumberWrapper s01MessageId;
        private NumberWrapper modeOfWork;

        #endregion // Члены

        #region Конструкторы/Деструкторы

        /// <summary>
        /// Конструктор, принимает состояние сценария операции в качестве параметра.
        /// </summary>
        /// <param name="scriptState">Состояние сценария операции.</param>
        public RFinMessageEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion // Конструкторы/Деструкторы

        #region Параметры

        /// <summary>
        /// Номер пакета.
        /// </summary>
        [ActivityParameter(AlternativeName = "C14PacketId")]
        public NumberWrapper C14PacketId { get; set; }
        /// <summary>
        /// Номер сообщения.
        /// </summary>
        [ActivityParameter(AlternativeName = "S01MessageId")]
        public NumberWrapper S01MessageId { get; set; }
        /// <summary>
        /// Режим работы.
        /// </summary>
        [ActivityParameter(AlternativeName = "ModeOfWork_")]
        public NumberWrapper ModeOfWork_ { get; set; }

        #endregion // Параметры
        #region Методы

        /// <summary>
        /// Получить модель представления активности.
        /// </summary>
        /// <returns><see cref="RFinMessageEditViewModel"/></returns>
        protected override IViewModel OnGetViewModel()
        {
            // В качестве модели представления для активности выступает экземпляр класса RFinMessageEditViewModel.
            return new RFinMessageEditViewModel(this);
        }

         /// <summary>
         /// Получить экземпляр "вида" активности и назначить ему модель представления.
         /// </summary>
         /// <returns><see cref="QUARATOR.Card.DALDAVEL.Views.RSlipView"/></returns>
        protected override IView OnGetView()
        {
            // The edit screen reuses the slip view, which receives the RFinMessageEditViewModel
            // returned above.
            return new RSlipView();
        }

        #endregion // Методы
    }
}
