/*
 * Interface step that exposes a remittance ID, a type ID and a number as step parameters. It
 * supplies a fixed view and a view model, each built around this activity. No start-up checks or
 * defaults are applied, so any of these values may arrive empty.
 */
using QUARATOR.Core;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие интерфейсного этапа регистрации выплаты перевода, произведенного Contact (Поиск по номеру перевода)
    /// </summary>
    public class ContactRemittancesPaymentFindTRNActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Backing fields for RemittanceID and RemittanceTypeID. The properties add no logic, so a
        /// parameter that was never assigned reads as null.
        /// </summary>
        private NumberWrapper nRemittanceID;
        private NumberWrapper nRemittanceTypeID;
        public ContactRemittancesPaymentFindTRNActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        
        #region Свойства

        /// <summary>
        /// Unlike the other three properties, this one has no ActivityParameter attribute and so no
        /// alternative parameter name.
        /// </summary>
        public NumberWrapper PointOfServiceId { get; set; }

        /// <summary>
        /// Идентификатор перевода
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИдентификаторПеревода")]
        public NumberWrapper RemittanceID
        {
            get
            {
                return nRemittanceID;
            }
            set
            {
                nRemittanceID = value;
            }
        }

        /// <summary>
        /// Идентификатор типа перевода
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИдентификаторТипаПеревода")]
        public NumberWrapper RemittanceTypeID
        {
            get
            {
                return nRemittanceTypeID;
            }
            set
            {
                nRemittanceTypeID = value;
            }
        }

        /// <summary>
        /// Номер перевода
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "НомерПеревода")]
        public StringWrapper RemittanceNumber { get; set; }

        #endregion


        #region Выполнение действия

        protected override IViewModel OnGetViewModel()
        {
            return new ContactRemittancesPaymentFindTRNViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new ContactRemittancesPaymentFindTRNView();
        }
        #endregion
    }
}
