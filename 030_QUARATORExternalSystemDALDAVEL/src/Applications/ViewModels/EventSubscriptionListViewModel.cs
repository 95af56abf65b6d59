/*
 * Backs the table where typical event handlers are subscribed to events of one external system.
 * The ExternalSystem property builds the system object on first read from the first operation
 * document of the script state. VirtOnSave hands that object the save provider supplied by the
 * base editable-phase class, so the edited subscriptions are written through it. The handler list
 * offered for subscription is a shared static list, the same for every system.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления таблицы подписки типовых обработчиков на события
    /// </summary>
    public class EventSubscriptionListViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Created once by the ExternalSystem getter and reused afterwards, so edits and the save
        /// act on one instance.
        /// </summary>
        RExternalSystem objExternalSystem;

        public EventSubscriptionListViewModel(IActivity activity)
            : base(activity)
        {
            // Turns on the base class's standard confirm handling with the OK question switched
            // off; the title text is still set for that handling.
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            this.QuestionTitleOnOk = "Сохранить изменения в подписках на события для внешней системы?";
        }

        /// <summary>
        /// Внешняя система
        /// </summary>
        public RExternalSystem ExternalSystem
        {
            get
            {
                if (objExternalSystem == null)
                {
                    objExternalSystem = new RExternalSystem();
                    // Needs at least one operation document whose object implements
                    // IDraftOperationDocument; only ID and TypeID are set here, nothing is loaded.
                    objExternalSystem.ID = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    objExternalSystem.TypeID = base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }

                return objExternalSystem;
            }
        }

        /// <summary>
        /// Типовые обработчики событий для подписки для любой внешней системы.
        /// </summary>
        public RStandardCollection TypicalEventHandlerList
        {
            get
            {
                return REventSubscriptionHandler.TypicalHandlersList;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // okCommandParam is not used; reading ExternalSystem here creates the object if
            // nothing has read it yet.
            this.ExternalSystem.Save(provider);
        }

        protected override void OnOkCommand()
        {
            base.OnOkCommand();
        }
    }
}
