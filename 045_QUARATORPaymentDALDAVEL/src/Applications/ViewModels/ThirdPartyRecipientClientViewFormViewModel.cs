/*
 * Holds the data for a form that shows a third-party recipient who is a client. It keeps the
 * client, the selected identity document, display flags, and the trust and business-status objects
 * passed in by the caller, and raises PropertyChanged from each setter. BusinessStatusName maps
 * the business status onto a fixed list of names for a combo box. A name outside the list appears
 * as the EmptyBusinessStatus placeholder, and choosing the placeholder stores an empty status
 * name.
 */
using QUARATOR.Business.Client;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using System.Collections.Generic;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Данные для представления формы Третье лицо(получатель) - Клиент
    /// </summary>
    public class ThirdPartyRecipientClientViewFormViewModel : RBaseEditablePhaseViewModel
    {

        private RHistoricalClient client;
        private bool isReadOnly;
        private bool clientIsEnabled;
        /// <summary>
        /// The identity document shown as selected for the client.
        /// </summary>
        private RHistoricalClientIdentDoc clientSelectedDocument;
        private bool disableClientDocumentSelection;
        private bool hidePopupCloseButton;
        /// <summary>
        /// Trust data shown on the form. It is passed in and exposed unchanged.
        /// </summary>
        private ThirdPartyClientTrust trust;
        /// <summary>
        /// Business status edited through BusinessStatusName, which writes its StatusName. It must
        /// be non-null before that property is read or set.
        /// </summary>
        private ThirdPartyClientBusinessStatus businessStatus;
        /// <summary>
        /// Written by both accessors of BusinessStatusName, but the getter recomputes it from
        /// BusinessStatus on every read.
        /// </summary>
        private string businessStatusName;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public ThirdPartyRecipientClientViewFormViewModel(IActivity activity, string title, RHistoricalClient client, bool isReadOnly, 
                                                          bool clientIsEnabled, RHistoricalClientIdentDoc clientSelectedDocument,
                                                          bool disableClientDocumentSelection, bool hidePopupCloseButton, 
                                                          ThirdPartyClientTrust trust, ThirdPartyClientBusinessStatus businessStatus)
            : base(activity)
        {
            this.Title = title;

            this.Client = client;

            // Unlike the other arguments, the read-only flag is assigned to the field directly,
            // without raising PropertyChanged.
            this.isReadOnly = isReadOnly;
            this.ClientIsEnabled = clientIsEnabled;
            this.ClientSelectedDocument = clientSelectedDocument;
            this.DisableClientDocumentSelection = disableClientDocumentSelection;
            this.HidePopupCloseButton = hidePopupCloseButton;

            this.Trust = trust;
            this.BusinessStatus = businessStatus;
        }

        /// <summary>
        /// Клиент
        /// </summary>
        public RHistoricalClient Client
        {
            get
            {
                return this.client;
            }
            set
            {
                this.client = value;
                RaisePropertyChanged(() => this.Client);
            }
        }


        /// <summary>
        /// Режим отображения
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        /// <summary>
        /// Доступность клиента
        /// </summary>
        public bool ClientIsEnabled
        {
            get { return this.clientIsEnabled; }
            set
            {
                this.clientIsEnabled = value;
                RaisePropertyChanged(() => this.ClientIsEnabled);
            }
        }

        /// <summary>
        /// Выбранный документ клиента
        /// </summary>
        public RHistoricalClientIdentDoc ClientSelectedDocument
        {
            get { return this.clientSelectedDocument; }
            set
            {
                this.clientSelectedDocument = value;
                RaisePropertyChanged(() => this.ClientSelectedDocument);
            }
        }

        /// <summary>
        /// Отключить выбор документа клиента
        /// </summary>
        public bool DisableClientDocumentSelection
        {
            get { return this.disableClientDocumentSelection; }
            set
            {
                this.disableClientDocumentSelection = value;
                RaisePropertyChanged(() => this.DisableClientDocumentSelection);
            }
        }

        /// <summary>
        /// Скрыть кнопку закрыть в попапе
        /// </summary>
        public bool HidePopupCloseButton
        {
            get { return this.hidePopupCloseButton; }
            set
            {
                this.hidePopupCloseButton = value;
                RaisePropertyChanged(() => this.HidePopupCloseButton);
            }
        }

        /// <summary>
        /// Для формы "Третье лицо(получатель)" ФЛ, ИП, ЮЛ
        /// </summary>
        public ThirdPartyClientTrust Trust
        {
            get { return this.trust; }
            set
            {
                this.trust = value;
                RaisePropertyChanged(() => this.Trust);
            }
        }

        /// <summary>
        /// Для формы "Третье лицо(получатель)" ФЛ, ИП, ЮЛ
        /// </summary>
        public ThirdPartyClientBusinessStatus BusinessStatus
        {
            get { return this.businessStatus; }
            set
            {
                this.businessStatus = value;
                RaisePropertyChanged(() => this.BusinessStatus);
            }
        }

        /// <summary>
        /// Имя Бизнес-статуса из справочника "Типы иных лиц и юридических линий
        /// в отношении банка" для формы "Третье лицо(получатель)" ФЛ, ИП, ЮЛ
        /// </summary>
        public string BusinessStatusName
        {
            get
            {
                // A status name that is not in the list, for example an empty one, is shown as the
                // EmptyBusinessStatus placeholder, so the combo box always has a valid item.
                if (!this.BusinessStatuses.Contains(this.BusinessStatus.StatusName))
                {
                    this.businessStatusName = ThirdPartyClientBusinessStatus.EmptyBusinessStatus;
                }
                else
                {
                    this.businessStatusName = this.BusinessStatus.StatusName;
                }
                return this.businessStatusName;
            }
            set
            {
                this.businessStatusName = value;
                // Reverses the getter's mapping: choosing the placeholder stores an empty
                // StatusName, and any other choice is stored as it is. The value must be non-null,
                // because Equals is called on it.
                this.BusinessStatus.StatusName = this.businessStatusName.Equals(ThirdPartyClientBusinessStatus.EmptyBusinessStatus)
                                                 ? string.Empty : this.businessStatusName;
                RaisePropertyChanged(() => this.BusinessStatusName);
            }
        }

        /// <summary>
        /// Список статусов для комбобокса. Для формы "Третье лицо(получатель)" ФЛ, ИП, ЮЛ
        /// </summary>
        public List<string> BusinessStatuses
        {
            get
            {
                // The combo box items come from the static BusinessStatusNames of
                // ThirdPartyClientBusinessStatus. The getter above checks membership against this
                // same list.
                return ThirdPartyClientBusinessStatus.BusinessStatusNames;
            }
        }
    }
}
