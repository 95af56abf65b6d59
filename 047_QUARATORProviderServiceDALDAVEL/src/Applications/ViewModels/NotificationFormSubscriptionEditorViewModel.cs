/*
 * Drives an editor dialog that attaches a notification form to a subscriber and, for each channel,
 * lets the user tick which of the subscriber's contacts should receive it. Picking a form in
 * Create mode builds a fresh TypicalNotificationFormViewModel, and that form's channels feed
 * ChannelList. Picking a channel lazily builds Contacts as checkbox items and fills
 * objAddInfoToContactCollection in the same order. Before the channel changes, and again on OK,
 * SynchronizationContact writes the ticks back into each contact's attribute with short name "1"
 * and enforces the form's per-channel contact limit. OK returns the typical form as the activity
 * result, and Close returns a cancel result with no payload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
        #region IsEnable

        /// <summary>
        /// Признак доступности компонентов для редактирования
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Editing is allowed only when the base reports either an edited or a new object,
                // so ViewObject mode yields false here and true in IsReadOnly.
                if (!IsEditObject && !IsNewObject)
                {
                    return false;
                }
                return true;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return !IsEnabled;
            }
        }

        #endregion
        /// <summary>
        /// Список глобально выключеных каналов
        /// </summary>
        private IList<NotificationChannelViewModel> GloballyTurnedOffChannels { get; set; }
        private RNotificationEvent m_SelectedForm;
        /// <summary>
        /// Выбранная из списка форма подписки на уведомления
        /// </summary>
        public RNotificationEvent SelectedForm
        {
            get { return m_SelectedForm; }
            set
            { 
                m_SelectedForm = value;

                // если режим добавления создаем типовую форму
                if (EditMode == ViewModelEditMode.Create)
                {
                    // Only in Create mode does picking a form replace the typical form; the new
                    // one starts with an empty channel mask, and its special attributes come from
                    // the form's structure ID when one is set, otherwise null. In Edit and View
                    // modes the form passed to the constructor is kept.
                    TypicalNotificationForm = new TypicalNotificationFormViewModel(m_SelectedForm, NotificationChannelsMask.None, false, true, GloballyTurnedOffChannels, m_SelectedForm.SpecialAttributesStructID.HasValue ? new RStructureBaseObject((long)m_SelectedForm.SpecialAttributesStructID.Value, ObjectUsingMode.None) : null);
                }
                RaisePropertyChanged(() => SelectedForm);
            }
        }

        /// <summary>
        /// Список каналов типовой формы
        /// </summary>
        public ObservableCollection<NotificationChannelViewModel> ChannelList
        {
            // This reads straight through TypicalNotificationForm, so it needs a typical form to
            // be set. It is re-raised whenever that form is replaced.
            get { return TypicalNotificationForm.FormChannels; }
        }
        private TypicalNotificationFormViewModel m_TypicalNotificationForm;
        /// <summary>
        /// ВМ типовой формы
        /// </summary>
        public TypicalNotificationFormViewModel TypicalNotificationForm
        {
            get { return m_TypicalNotificationForm; }
            set
            {
                m_TypicalNotificationForm = value;
                RaisePropertyChanged(() => TypicalNotificationForm);
                // ChannelList has no field of its own, so its change must be announced here or
                // bound views would keep showing the old form's channels.
                RaisePropertyChanged(() => ChannelList);
            }
        }
        /// <summary>
        /// Список форм которые использовались ранее
        /// </summary>
        public IList<RNotificationEvent> UsedTypicalNotificationForms { get; set; }
        /// <summary>
        /// Клиент или пользователь для которого настраиваем нотификацию
        /// </summary>
        public IObjectWithContactInfo Subscriber { get; set; }

        /// <summary>
        /// Built lazily by the getter and reset to null on each channel change; index i here
        /// matches index i in objAddInfoToContactCollection.
        /// </summary>
        private List<CheckedItem> objContacts;
        /// <summary>
        /// Список контактов, которые указаны в нотификации и принадлежат подписчику
        /// </summary>
        public List<CheckedItem> Contacts
        {
            get
            {
                // Nothing is built until a channel is selected, so the getter returns null before
                // that.
                if (objContacts == null && SelectedChannel != null)
                {
                    List<IStandardCollectionItem> objChannelIDList;
                    List<IContactInfo> objContactInfoList;

                    // Each contact kind's ShortName holds a comma-separated list of channel IDs;
                    // kinds with an empty ShortName can't match any channel and are dropped.
                    objChannelIDList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ContactInfoKindsForNotification)
                                                              .Where(obj => !String.IsNullOrEmpty(obj.ShortName))
                                                              .ToList();
                    objContactInfoList = new List<IContactInfo>();
                    bool bIsAdded;
                    List<String> objIntegerList;

                    // формирование списка контактов, относящихся к данной нотификации
                    foreach (IStandardCollectionItem objConstantName in objChannelIDList)
                    {
                        bIsAdded = false;

                        // Entries are compared as plain strings without trimming. For example,
                        // ShortName "1,3" matches channel ID 3, and the subscriber's contacts of
                        // that kind are then taken.
                        objIntegerList = objConstantName.ShortName.Split(',').ToList();
                        foreach (String odj in objIntegerList)
                        {
                            if (odj == this.SelectedChannel.NotificationChannel.ID.ToString())
                            {
                                bIsAdded = true;
                                break;
                            }
                        }
                        if (bIsAdded)
                        {
                            // Contacts are matched to the kind by the StringID of their type's
                            // SystemName; contacts with no SystemName are skipped.
                            objContactInfoList.AddRange(this.Subscriber.ContactInfoCollection.Where(obj => obj.ContactInfoType.SystemName != null && obj.ContactInfoType.SystemName.StringID == objConstantName.StringID));
                        }
                    }
                    objContacts = new List<CheckedItem>();

                    // формирование списка контактов, отмеченных в дополнительных атрибутах, как относящихся к данной нотификации
                    foreach (IContactInfo objContactInfo in objContactInfoList)
                    {
                        bIsAdded = false;
                        // The attribute with short name "1" holds the list of typical-notification
                        // IDs this contact is subscribed to; a contact without it, or with a
                        // non-collection value, is shown unticked.
                        IAttribute attr = ((IMetadataType)objContactInfo.MetadataObject).AllAttributes.FindByShortName("1");
                        if (attr != null)
                        {
                            IAttributeValue objAttributeValue = ((IDynamicTypeDescriptor)objContactInfo)[attr];
                            if (objAttributeValue != null)
                            {
                                ICollection objCollection = objAttributeValue.Value as ICollection;
                                if (objCollection != null)
                                {
                                    foreach (Object obj in objCollection)
                                    {
                                        // Elements are compared through ToString, so a stored 7
                                        // matches a TypicalNotificationID of 7 whatever numeric
                                        // type either side uses.
                                        if (obj.ToString() == SelectedChannel.TypicalNotificationID.ToString())
                                        {
                                            bIsAdded = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        objContacts.Add(new CheckedItem(objContactInfo.Value, IsEnabled, bIsAdded));
                        // Added in the same order as objContacts, because SynchronizationContact
                        // pairs the two lists by index.
                        objAddInfoToContactCollection.Add(objContactInfo);
                    }
                }
                return objContacts;
            }
            set
            {
                // Replacing the list drops the paired contact objects too, so the next rebuild by
                // the getter starts both lists empty and keeps their indexes aligned.
                if (objContacts != value)
                {
                    // для перестраховки, при вводе нового значения, очищаем список объектов с дополнительными атрибутами
                    objAddInfoToContactCollection.Clear();
                }
                objContacts = value;
                RaisePropertyChanged(() => Contacts);
            }
        }

        /// <summary>
        /// Выборка типовых наборов полей нотификации
        /// </summary>
        public ObservableCollection<RNotificationEvent> TypicalNotificationFormList
        {
            get
            {
                // The list is loaded only once per view model; the flag is cleared after the first
                // read whatever the mode, so in any other mode the list stays empty.
                if (m_bIsFirstLoadTypicalNotificationFormList)
                {
                    if (EditMode == ViewModelEditMode.Create)
                    {
                        // Only entries whose state ID
                        // is 1 and whose form belongs to no package are offered.
                        var typicalNotifications = RTypicalNotificationCollection.TypicalNotificationCollection.GetForObjectTypeId(Subscriber.TypeID)
                                                                        .Where(entry => entry.State.ApplicationStateID == 1 && !entry.Form.PackageID.HasValue)
                                                                        .ToList();
                        m_TypicalNotificationFormList.AddRange(
                        typicalNotifications
                                                              .Where(typicalNotification => typicalNotification.NotificationChannel.IsForClientChanel)
                                                              .Select(typicalNotification => typicalNotification.Form as RNotificationEvent)
                                                              .Except(UsedTypicalNotificationForms)
                                                              .OrderBy(entry => entry.NotifyName));
                    }
                    else if (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.ViewObject)
                    {
                        m_TypicalNotificationFormList.AddRange(RNotificationCollectionPull.NotificationEvents.OrderBy(entry => entry.NotifyName));
                        // In Edit and View modes this only marks the form of the edited typical
                        // form as selected; the setter does not replace the typical form outside
                        // Create mode.
                        SelectedForm = TypicalNotificationForm.Form;
                    }
                    m_bIsFirstLoadTypicalNotificationFormList = false;
                }
                return m_TypicalNotificationFormList;
            }
        }
        private bool bIsViewEnabled;
        /// <summary>
        /// Признак доступности представления
        /// </summary>
        public bool IsViewEnabled
        {
            get { return bIsViewEnabled; }
            private set
            {
                bIsViewEnabled = value;
                RaisePropertyChanged(() => IsViewEnabled);
            }
        }
        private NotificationChannelViewModel objSelectedChannel;
        /// <summary>
        /// Выбранный в списке канал связи
        /// </summary>
        public NotificationChannelViewModel SelectedChannel
        {
            get { return objSelectedChannel; }
            set
            {
                if (objSelectedChannel != null)
                {
                    // Sync runs while the old channel is still selected, so the ticks are saved
                    // under the old channel's typical-notification ID. If the limit check throws,
                    // the exception leaves this setter before the channel changes.
                    this.SynchronizationContact();
                }
                objSelectedChannel = value;
                // Clearing both caches makes the next reads rebuild contacts and special
                // attributes for the new channel.
                Contacts = null;
                SpecialAttributes = null;
                RaisePropertyChanged(() => SelectedChannel);
            }
        }
        private RStructureBaseObject objSpecialAttributes;
        /// <summary>
        /// Специальные атрибуты для объекта типового события системы уведомления.
        /// Специальные атрибуты являются общими для всех каналов.
        /// </summary>
        public RStructureBaseObject SpecialAttributes
        {
            get
            {
                // Taken from the typical form once a channel is chosen and cached until the next
                // channel change.
                if (objSpecialAttributes == null && SelectedChannel != null)
                {
                    objSpecialAttributes = TypicalNotificationForm.SpecialAttributes;
                }
                return objSpecialAttributes;
            }
            private set
            {
                objSpecialAttributes = value;
                RaisePropertyChanged(() => SpecialAttributes);
            }
        }
        
        #region Private method
        /// <summary>
        /// Метод - Проверяет на корректность и синхронизирует коллекцию контактов и дополнительных атрибутов для них перед сохранением.
        /// Иными словами, страхующий метод, на случай если было забыто синхронизировать коллекции с контактами и дополнительными атрибутами для них без перехода на чеклистах.
        /// </summary>
        private void SynchronizationContact()
        {
            decimal[] arrCountActiveContacts;
            

            // The ten slots are indexed directly by channel ID, so this holds channel IDs 0
            // through 9.
            arrCountActiveContacts = new decimal[10];
            // Walks the contact objects in step with Contacts, relying on both lists having been
            // filled in the same order by the Contacts getter.
            for (int firstIndex = 0; firstIndex < objAddInfoToContactCollection.Count(); firstIndex++)
            {
                // проверка для усатновки в каждом добавочном аттрибуте признака, что он используется клиентом
                IAttribute attr = ((IMetadataType)objAddInfoToContactCollection[firstIndex].MetadataObject).AllAttributes.FindByShortName("1");
                Boolean bAddAttributeIsFound = false;
                if (attr != null)
                {
                    IAttributeValue objAttributeValue = ((IDynamicTypeDescriptor)objAddInfoToContactCollection[firstIndex])[attr];
                    if (objAttributeValue != null)
                    {
                        ICollection objCollection = objAttributeValue.Value as ICollection;
                        // The new attribute value is rebuilt from scratch: IDs of other
                        // notifications are copied as they are, and the current one is kept only
                        // if its box is ticked. For example, [5, 7] with ID 7 unticked becomes
                        // [5].
                        List<Object> objList = new List<object>();
                        if (objCollection != null)
                        {
                            foreach (Object obj in objCollection)
                            {
                                if (obj.ToString() == SelectedChannel.TypicalNotificationID.ToString())
                                {
                                    if (Contacts[firstIndex].Checked)
                                    {
                                        objList.Add(obj);
                                    }
                                    bAddAttributeIsFound = true;
                                }
                                else
                                {
                                    objList.Add(obj);
                                }
                            }
                        }
                        // A ticked contact whose list lacked the current ID gains it, so [5] with
                        // ID 7 ticked becomes [5, 7]; a contact whose value was not a collection
                        // ends up with [7], or an empty list if unticked.
                        if (!bAddAttributeIsFound && Contacts[firstIndex].Checked)
                        {
                            objList.Add(SelectedChannel.TypicalNotificationID);
                        }
                        objAttributeValue.Value = objList;
                        
                        // Считаем сколько раз встречается канал в настройках подписки вида:
                        // 1=0;4=0
                        // в которых 1 или 4 - идентификаторы контактов, отмеченных галочкой в ВОФ;
                        // 0 - идентификатор настроек уведомлений для клиента.
                        // В данном контексте каждый элемент массива arrCountActiveContacts содержит идентификатор канала обмена
                        // и число сколько раз для данного канала были установлены настройки.
                        // Цель - проверить - не нарушается ли выставленное администратором ограничение на число настроек по каналу
                        if (Contacts[firstIndex].Checked)
                        {
                            // Every increment goes to the selected channel's slot, so in practice
                            // this counts the ticked contacts for that one channel.
                            arrCountActiveContacts[(Int64)SelectedChannel.NotificationChannel.ID]++;
                        }
                    }
                }
            }
            // The attribute lists have already been rewritten by the time this check runs, so a
            // thrown limit error does not undo those writes.
            if (SelectedForm.AllChannelContactNumberLimit != null)
            {
                for (int i = 0; i < arrCountActiveContacts.Count(); i++)
                {
                    // For example, with a limit of 2 and three ticked contacts on the channel, the
                    // count of 3 exceeds 2 and the exception is thrown.
                    if (arrCountActiveContacts[i] > (decimal)SelectedForm.AllChannelContactNumberLimit)
                    {
                        throw new RGeneralException("Для события системы уведомлений есть ограничение на количество выбранных контактов в разрезе каждого канала: " + SelectedForm.AllChannelContactNumberLimit);
                    }
                }
            }
        } 
        #endregion

        #region Commands

        protected override void OnOkCommand()
        {
            // Without a typical form, OK does nothing: no result is set and the base command is
            // not called.
            if (TypicalNotificationForm != null)
            {
                // The form's channels are reconciled with its mask first, then the ticks of the
                // channel still selected are saved, because sync otherwise runs only on a channel
                // switch.
                TypicalNotificationForm.SynchronizeChannelsCollectionWithMask();
                try
                {
                    SynchronizationContact();
                    IActivityResult result = new RActivityResult(ActivityResultStatus.OK, TypicalNotificationForm);
                    SetResult(result);

                    base.OnOkCommand();
                }
                catch (Exception ex)
                {
                    // A failed sync, such as an exceeded contact limit, is shown to the user; no
                    // result is set and the base OK command is not called.
                    ShowErrors(ex);
                }
            }
        }

        protected override void OnCloseCommand()
        {
            // Cancelling returns no payload, so the caller gets no typical form back.
            IActivityResult result = new RActivityResult(ActivityResultStatus.CancelAction, null);
            SetResult(result);

            base.OnCloseCommand();
        }
        #endregion        
    }
}
