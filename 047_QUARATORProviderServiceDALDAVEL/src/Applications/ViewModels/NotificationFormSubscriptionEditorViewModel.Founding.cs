using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.ObjectWithTypeRendering;
using QUARATOR.InterfaceType.ObjectType;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;


using QUARATOR.Business.Address;

using QUARATOR.Bank.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    public partial class NotificationFormSubscriptionEditorViewModel : RBaseEditableViewModel
    {
        /// <summary>
        /// Создает экземпляр редактора детализированной формы уведомления
        /// </summary>
        /// <param name="activity">Ссылка на активность, которой принадлежит данный ViewModel</param>
        /// <param name="editedTypicalNotificationForm">Редактируемая типовая форма уведомления</param>
        /// <param name="isReadOnly">Признак, что объект выводится только для просмотра</param>
        /// <param name="p_objSubscriber">Подписчик, для которого настраивается уведомление</param>
        public NotificationFormSubscriptionEditorViewModel(IActivity activity, TypicalNotificationFormViewModel editedTypicalNotificationForm, bool isReadOnly, IObjectWithContactInfo p_objSubscriber)
            : base(activity)
        {
            // Ensures the first read of TypicalNotificationFormList fills the list; later reads
            // return the same list unchanged.
            m_bIsFirstLoadTypicalNotificationFormList = true;
            // Holds the subscriber's contacts in the same order as Contacts, so the same index
            // names the same contact in both lists.
            objAddInfoToContactCollection = new List<IContactInfo>();
            m_TypicalNotificationFormList = new ObservableCollection<RNotificationEvent>();
            TypicalNotificationForm = editedTypicalNotificationForm;
            // Read-only opens in mode None, which still loads the full event list and preselects
            // the edited event.
            EditMode = isReadOnly ? ViewModelEditMode.ViewObject : ViewModelEditMode.Edit;

            // Runs last so that Subscriber is set before the view reads
            // TypicalNotificationFormList, which in create mode filters by the subscriber's type.
            Init(p_objSubscriber);
        }

        /// <summary>
        /// Создает экземпляр редактора детализированной формы уведомления
        /// </summary>
        /// <param name="activity">Ссылка на активность, которой принадлежит данный ViewModel</param>
        /// <param name="existedTypicalNotificationFormList">Список типовых форм уведомлений, уже используемых подписчиком</param>
        /// <param name="globallyTurnedOffChannels">Список глобально запрещенных каналов</param>
        /// <param name="p_objSubscriber">Подписчик, для которого настраивается уведомление</param>
        public NotificationFormSubscriptionEditorViewModel(IActivity activity, IList<RNotificationEvent> existedTypicalNotificationFormList, IList<NotificationChannelViewModel> globallyTurnedOffChannels, IObjectWithContactInfo p_objSubscriber)
            : base(activity)
        {
            m_bIsFirstLoadTypicalNotificationFormList = true;
            objAddInfoToContactCollection = new List<IContactInfo>();
            m_TypicalNotificationFormList = new ObservableCollection<RNotificationEvent>();
            // In create mode TypicalNotificationForm stays null until an event is chosen through
            // SelectedForm.
            EditMode = ViewModelEditMode.Create;
            GloballyTurnedOffChannels = globallyTurnedOffChannels;
            // Events in this list are removed from the choices offered in create mode.
            UsedTypicalNotificationForms = existedTypicalNotificationFormList;

            Init(p_objSubscriber);
        }
        private bool m_bIsFirstLoadTypicalNotificationFormList;
        private List<IContactInfo> objAddInfoToContactCollection;
        private ObservableCollection<RNotificationEvent> m_TypicalNotificationFormList;
        /// <summary>
        /// Инициализация математической модели пользовательских данных, отображаемых в ВОФ
        /// </summary>
        private void Init(IObjectWithContactInfo p_objSubscriber)
        {
            Subscriber = p_objSubscriber;
            // The editor's root grid binds its IsEnabled to this value.
            IsViewEnabled = true;
        }
    }
}
