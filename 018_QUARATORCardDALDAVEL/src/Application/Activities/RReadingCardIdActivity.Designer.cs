using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    internal class RReadingCardIdActivity : RBasePhaseActivity
    {
        #region Свойства

        /// <summary>
        /// Внешняя система
        /// </summary>
        [ActivityParameter(AlternativeName = "ВнешняяСистема")]
        public StringWrapper ExternalSystem
        {
            get
            {
                if (this.objExternalSystem == null)
                    this.objExternalSystem = new StringWrapper();

                return this.objExternalSystem;
            }
            set
            {
                this.objExternalSystem = value;
            }
        }
        private StringWrapper objExternalSystem;

        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКлиента")]
        public NumberWrapper CardHolderID
        {
            get
            {
                if (this.objCardHolderID == null)
                    this.objCardHolderID = new NumberWrapper();

                return this.objCardHolderID;
            }
            set
            {
                this.objCardHolderID = value;
            }
        }
        private NumberWrapper objCardHolderID;

        /// <summary>
        /// Идентификатор карты
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКарты")]
        public NumberWrapper CardID
        {
            get
            {
                if (this.objCardID == null)
                    this.objCardID = new NumberWrapper();

                return this.objCardID;
            }
            set
            {
                this.objCardID = value;
            }
        }
        private NumberWrapper objCardID;

        #endregion Свойства

        #region Конструкторы

        public RReadingCardIdActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion Конструкторы

        #region Методы

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new RReadingCardIdView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RReadingCardIdViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (this.ExternalSystem.IsNull)
            {
                this.ScriptState.AddError("SM047", "<null>^'Внешняя система'^");
                this.Terminate();
            }

            var p = this.ViewModel as RReadingCardIdViewModel;
            if (p != null)
                p.ExternalSystemName = this.ExternalSystem.Value;

            base.OnStarting(activityParameters);
        }

        protected override void OnTerminating()
        {
            var p = this.ViewModel as RReadingCardIdViewModel;
            if (p != null)
            {
                if (p.Card != null)
                    this.CardID = new NumberWrapper(p.Card.ID);
                if (p.CardHolder != null)
                    this.objCardHolderID = new NumberWrapper(p.CardHolder.ID);
            }

            base.OnTerminating();
        }

        #endregion Методы
    }
}
