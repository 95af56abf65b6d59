/*
 * Opens an editor for one notification form subscription in one of three modes fixed by the
 * constructor: editing or viewing an existing form, or creating a new subscription against a list
 * of existing events. Each constructor stores only the data its mode needs. OnGetViewModel then
 * picks the matching NotificationFormSubscriptionEditorViewModel constructor from WorkingMode and
 * always passes the subscriber.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.BusinessFactory;
using QUARATOR.Common.ProcedureInterfaces;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.ProviderService.DALDAVEL.Presentation;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Address;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Activities
{
    public class NotificationFormSubscriptionEditorActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Existing form: p_IsReadOnly true gives View and false gives Edit. The list and channel
        /// properties stay null.
        /// </summary>
        public NotificationFormSubscriptionEditorActivity(TypicalNotificationFormViewModel p_FormViewModel, bool p_IsReadOnly,
                                                          IObjectWithContactInfo p_objSubscriber)
        {
            WorkingMode = p_IsReadOnly ? NotificationFormSubscriptionEditorActivityWorkigMode.View : NotificationFormSubscriptionEditorActivityWorkigMode.Edit;
            EditedTypicalNotificationForm = p_FormViewModel;
            Subscriber = p_objSubscriber;
        }

        /// <summary>
        /// New subscription: the existing events and the globally switched-off channels are stored,
        /// while EditedTypicalNotificationForm stays null.
        /// </summary>
        public NotificationFormSubscriptionEditorActivity(IList<RNotificationEvent> p_FormViewModelList, 
                                                          IList<NotificationChannelViewModel> p_GloballyTurnedOffChannels, IObjectWithContactInfo p_objSubscriber)
        {
            WorkingMode = NotificationFormSubscriptionEditorActivityWorkigMode.New;
            ExistingTypicalNotificationFormList = p_FormViewModelList;
            GloballyTurnedOffChannels = p_GloballyTurnedOffChannels;
            Subscriber = p_objSubscriber;
        }

        
        IList<NotificationChannelViewModel> GloballyTurnedOffChannels { get; set; }
        IObjectWithContactInfo Subscriber { get; set; }
        /// <summary>
        /// The setter is public, so changing the mode after construction makes OnGetViewModel pass
        /// data that the chosen constructor left null.
        /// </summary>
        public NotificationFormSubscriptionEditorActivityWorkigMode WorkingMode { get; set; }
        TypicalNotificationFormViewModel EditedTypicalNotificationForm { get; set; }
        IList<RNotificationEvent> ExistingTypicalNotificationFormList { get; set; }
        #region Overrides
        protected override IView OnGetView()
        {
            return new NotificationFormSubscriptionEditorView();
        }
        #endregion Overrides

        protected override IViewModel OnGetViewModel()
        {
            // New uses the list overload. Edit and every other mode use the form overload, with
            // the read-only flag true only outside Edit.
            if (WorkingMode == NotificationFormSubscriptionEditorActivityWorkigMode.New)
                return new NotificationFormSubscriptionEditorViewModel(this, ExistingTypicalNotificationFormList, GloballyTurnedOffChannels, Subscriber);
            if (WorkingMode == NotificationFormSubscriptionEditorActivityWorkigMode.Edit)
                return new NotificationFormSubscriptionEditorViewModel(this, EditedTypicalNotificationForm, false, Subscriber);
            return new NotificationFormSubscriptionEditorViewModel(this, EditedTypicalNotificationForm, true, Subscriber);
        }        
    }
}
