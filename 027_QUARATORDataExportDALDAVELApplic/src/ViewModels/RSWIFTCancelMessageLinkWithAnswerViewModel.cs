/*
 * Drives a form that pairs SWIFT cancellation requests (MT098) with their answers (MT n98). The
 * request and answer lists load on first read. Linking moves the selected request and answer out
 * of their lists into a triple with an empty RSum in the linked list. Unlinking moves the selected
 * pair's two messages back. Commands are rebuilt on each property read and call the private
 * methods. Closing records USER_CANCEL in the error list before the base close runs.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Core;
using QUARATOR.Interfaces.Tools;

using QUARATOR.Business.BankOperation;

using QUARATOR.DataExport.DALDAVEL.Applications.Activities;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вью модель окна связывания SWIFT запроса на отмену MT098 и ответа на MT n98
    /// </summary>
    public partial class RSWIFTCancelMessageLinkWithAnswerViewModel: RSWIFTMessagesBaseViewModel
    {
        private RSWIFTCancelMessageMTCollection m_CancelMessagesCollection;
        private RSWIFTCancelMessageAnswersMTCollection m_AnswersCancelMessagesCollection;

        private RSWIFTMessageMT m_SelectedCancelMessage;
        private RSWIFTMessageMT m_SelectedAnswerMessage;

        // Коллекция связанных сообщений
        private ObservableCollection<Tuple<RSWIFTMessageMT, RSWIFTMessageMT, RSum>> m_LinkedMessagesCollection;
        /// <summary>
        /// This is the pair chosen in the linked list. unlinkMessages reads it but does not clear
        /// it after removing the pair.
        /// </summary>
        private Tuple<RSWIFTMessageMT, RSWIFTMessageMT, RSum> m_SelectedPairMessages;

        public RSWIFTCancelMessageLinkWithAnswerViewModel(QUARATOR.Activity.Core.IActivity activity)
            :base(activity)
        {
            var act = (RSWIFTCancelMessageLinkWithAnswerActivity)Activity;
            ErrorCollection.Clear();

            Initialize();
            // The title is the name of the typical operation of the bank operation in the script
            // state.
            Title = ScriptState.BankOperation.TypicalOperation.Name;
        }

        #region Коллекции

        public RSWIFTCancelMessageMTCollection CancelMessagesCollection 
        {
            get
            {
                // The list loads only once, and later reads return the same instance, so linking
                // and unlinking edit the loaded list in memory.
                if (this.m_CancelMessagesCollection == null)
                {
                    this.m_CancelMessagesCollection = new RSWIFTCancelMessageMTCollection();
                    this.m_CancelMessagesCollection.Load();
                }
                return this.m_CancelMessagesCollection; 
            }
        }

        public RSWIFTCancelMessageAnswersMTCollection AnswersCancelMessagesCollection 
        {
            get
            {
                if (this.m_AnswersCancelMessagesCollection == null)
                {
                    // The answers list follows the same load-once rule as the requests list.
                    this.m_AnswersCancelMessagesCollection = new RSWIFTCancelMessageAnswersMTCollection();
                    this.m_AnswersCancelMessagesCollection.Load();
                }
                return this.m_AnswersCancelMessagesCollection; 
            }
        }

        /// <summary>
        /// Коллекция связанных запросов и ответов
        /// </summary>
        public ObservableCollection<Tuple<RSWIFTMessageMT, RSWIFTMessageMT, RSum>> LinkedMessagesCollection 
        {
            get
            {
                if (this.m_LinkedMessagesCollection == null)
                {
                    this.m_LinkedMessagesCollection = new ObservableCollection<Tuple<RSWIFTMessageMT, RSWIFTMessageMT, RSum>>();
                }
                return this.m_LinkedMessagesCollection; 
            }
            // Replacing the list raises a change notification, so bindings switch to the new
            // instance.
            set
            {
                this.m_LinkedMessagesCollection = value;
                this.RaisePropertyChanged(() => this.LinkedMessagesCollection);
            }
        }

        #endregion Коллекции

        #region Выбранные записи коллекций

        /// <summary>
        /// Текущий запрос на отмену MT098
        /// </summary>
        public RSWIFTMessageMT SelectedCancelMessage 
        {
            get
            {
                return this.m_SelectedCancelMessage;
            }
            set
            {
                this.m_SelectedCancelMessage = value;
                this.RaisePropertyChanged(() => this.SelectedCancelMessage);
            }
        }

        /// <summary>
        /// Текущий ответ на MT n98
        /// </summary>
        public RSWIFTMessageMT SelectedAnswerMessage 
        {
            get
            {
                return this.m_SelectedAnswerMessage;
            }
            set
            {
                this.m_SelectedAnswerMessage = value;
                this.RaisePropertyChanged(() => this.SelectedAnswerMessage);
            }
        }

        /// <summary>
        /// Текущая пара связанных сообщений
        /// </summary>
        public Tuple<RSWIFTMessageMT, RSWIFTMessageMT, RSum> SelectedPairMessages 
        {
            get
            {
                return this.m_SelectedPairMessages;
            }
            set
            {
                this.m_SelectedPairMessages = value;
                this.RaisePropertyChanged(() => this.SelectedPairMessages);
            }
        }

        #endregion Выбранные записи коллекций

        #region Команды 

        public ICommand LinkCommand
        {
            // Each read creates a new RDelegateCommand around the method, and the other command
            // properties do the same.
            get {return new RDelegateCommand(this.linkMessages);}
        }

        public ICommand UnlinkCommand
        {
            get {return new RDelegateCommand(this.unlinkMessages);}
        }

        public ICommand SaveMenuCommand
        {
            get {return new RDelegateCommand(this.saveLinks);}
        }

        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => this.closeForm()));
            }
        }

        #endregion Команды

        #region Методы

        /// <summary>
        /// Создание связи между запросом на отмену MT098 и ответом на MT n98
        /// </summary>
        private void linkMessages()
        {
            // A request and an answer must both be selected, otherwise nothing changes. The third
            // tuple item is a new RSum, and the two selections are not reset afterwards.
            if (this.SelectedAnswerMessage != null && this.SelectedCancelMessage != null)
            {
                this.LinkedMessagesCollection.Add(new Tuple<RSWIFTMessageMT, RSWIFTMessageMT, RSum>(this.SelectedCancelMessage, this.SelectedAnswerMessage, new RSum()));
                // Both messages leave their source lists, so a linked message is no longer offered
                // for selection until its pair is unlinked.
                this.CancelMessagesCollection.Remove(this.SelectedCancelMessage);
                this.AnswersCancelMessagesCollection.Remove(this.SelectedAnswerMessage);
            }
        } 

        /// <summary>
        /// Разбиндинг запроса на отмену MT098 и ответа на MT n98
        /// </summary>
        private void unlinkMessages()
        {
            if (this.SelectedPairMessages != null)
            {
                // Item1 is the request and Item2 the answer, in the same order used when linking.
                this.CancelMessagesCollection.Add(this.SelectedPairMessages.Item1);
                this.AnswersCancelMessagesCollection.Add(this.SelectedPairMessages.Item2);
                this.LinkedMessagesCollection.Remove(this.SelectedPairMessages);
            }
        } 

        /// <summary>
        /// Закрытие формы
        /// </summary>
        private void closeForm()
        {
            // Closing goes through the override so that the cancel error is recorded.
            OnCloseCommand();// закрываем командой
        }

        /// <summary>
        /// Отмена закрытия формы
        /// </summary>
        protected override void OnCloseCommand()
        {
            // USER_CANCEL is added before the base close, so it is already in ErrorCollection
            // while closing proceeds.
            ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }
        #endregion Методы
    }
}
