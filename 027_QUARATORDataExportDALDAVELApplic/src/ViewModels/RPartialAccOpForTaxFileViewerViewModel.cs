/*
 * Shows the parts of a tax inspection message file for one inquiry, grouped by repeat attempt. The
 * constructor loads every part for the activity's inquiry number, splits them into one collection
 * per RepeatAttemptNumber, and selects the first group and its first part. Selecting a group
 * selects its first part. Selecting a part looks up its CLOB file name for the window title and
 * signals that the displayed text changed. The text is fetched again from the business object
 * factory on each read. It is shown as indented XML when it parses, otherwise as raw text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using QUARATOR.Collection;
using QUARATOR.Common;

using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Interfaces.Tools;

using QUARATOR.Business.BankOperation;

using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public class RPartialAccOpForTaxFileViewerViewModel : RBaseEditablePhaseViewModel
    {
        private decimal m_InqueryNumber;
        private RLargeStringObject m_CurrentClobObject;

        private RTaxMessage m_CurrentPartMessage;
        private RPartsOfPartialMessageForTaxInspectionCollection m_CurrentCollectionOfMessageParts;

        // Коллекция для отображения повторных запросов налоговой
        private ObservableCollection<RPartsOfPartialMessageForTaxInspectionCollection> m_InqueryRepeatMessagesCollection;

        public RPartialAccOpForTaxFileViewerViewModel(QUARATOR.Activity.Core.IActivity activity)
            :base(activity)
        {
            var act = (RPartialAccOpForTaxFileViewerActivity)Activity;

            // A null InqueryNumber wrapper and a null inner value both fall back to -1, which is
            // passed to the collection loader unchanged.
            this.m_InqueryNumber = (act.InqueryNumber == null || act.InqueryNumber.Value == null)
                                        ? -1: act.InqueryNumber.Value.Value;

            var msgParts = new RPartsOfPartialMessageForTaxInspectionCollection(m_InqueryNumber);
            msgParts.Load();
            this.createRepeatMessagesCollection(msgParts);

            // At least one part must load, because First() throws InvalidOperationException when
            // the grouped collection or its first group is empty.
            this.CurrentCollectionOfMessageParts = this.InqueryRepeatMessagesCollection.First();
            this.CurrentPartMessage = this.InqueryRepeatMessagesCollection.First().First();

            // This runs last, so the form opens with an empty error list after loading.
            ErrorCollection.Clear();
        }
        

        #region События

        #region Список запросов налоговой

        public ObservableCollection<RPartsOfPartialMessageForTaxInspectionCollection> InqueryRepeatMessagesCollection 
        {
            get
            {
                if (this.m_InqueryRepeatMessagesCollection == null)
                    this.m_InqueryRepeatMessagesCollection = new ObservableCollection<RPartsOfPartialMessageForTaxInspectionCollection>();

                return this.m_InqueryRepeatMessagesCollection;
            }
        }

        public RPartsOfPartialMessageForTaxInspectionCollection CurrentCollectionOfMessageParts
        {
            get
            {
                return this.m_CurrentCollectionOfMessageParts;
            }
            set
            {
                this.m_CurrentCollectionOfMessageParts = value;
                // The new group must not be null or empty, because First() is called on it.
                // Selecting its part also updates the title and raises the text notifications.
                this.CurrentPartMessage = this.m_CurrentCollectionOfMessageParts.First();

                {
                    var ca = new GetTaxExchangeClobNameAdapter(m_CurrentPartMessage.ClobID);
                    ca.Execute();

                    this.Title = String.IsNullOrEmpty(ca.FileName) ? "Наименование файла не определено" : "Просмотр содержимого файла - " + ca.FileName;
                }

                this.RaisePropertyChanged(() => this.CurrentCollectionOfMessageParts);
            }
        }

        public RTaxMessage CurrentPartMessage
        {
            get
            {
                return this.m_CurrentPartMessage;
            }
            set
            {
                this.m_CurrentPartMessage = value;

                if (this.m_CurrentPartMessage != null)
                {
                    var ca = new GetTaxExchangeClobNameAdapter(m_CurrentPartMessage.ClobID);
                    ca.Execute();

                    this.Title = String.IsNullOrEmpty(ca.FileName) ? "Наименование файла не определено" : "Просмотр содержимого файла - " + ca.FileName;
                }

                this.RaisePropertyChanged(() => this.CurrentPartMessage);
                this.RaisePropertyChanged(() => this.CurrentClobObjectValue);
            }
        }

        #endregion Повторные запросы налоговой

        #region Свойства для CLOB объекта

        /// <summary>
        /// Объект с телом  сообщения - RLargeStringObject
        /// </summary>
        public RLargeStringObject CurrentClobObject
        {
            get
            {
                // When no part is selected, the first part of the current group is chosen. That
                // goes through the CurrentPartMessage setter and its title lookup.
                if (this.CurrentPartMessage == null)
                    this.CurrentPartMessage = this.CurrentCollectionOfMessageParts.First();

                // The object is fetched anew on every read, so a value stored through the setter
                // is replaced on the next get.
                this.m_CurrentClobObject = RBusinessObjectFactory.Current.GetObject(this.CurrentPartMessage.ClobID, typeof(RLargeStringObject)) as RLargeStringObject;
                return this.m_CurrentClobObject;
            }
            set
            {
                this.m_CurrentClobObject = value;
                RaisePropertyChanged(() => this.CurrentClobObject);
            }
        }

        /// <summary>
        /// Строка с телом  сообщения - RLargeStringObject
        /// </summary>
        public string CurrentClobObjectValue
        {
            get
            {
                string displayText = String.Empty;
                try
                {
                    // XElement.ToString writes the parsed XML back out with indentation. Text that
                    // is not well-formed XML throws, the exception is ignored, and the raw text is
                    // used below instead.
                    displayText = XElement.Parse(this.CurrentClobObject.Value).ToString();
                }
                catch (System.Exception ex)
                {
                }

                if (displayText == String.Empty)
                    displayText = this.CurrentClobObject.Value.ToString();
                
                return displayText;
            }
        }

        #endregion Свойства для CLOB объекта

        #endregion События


        #region Команды

        public System.Windows.Input.ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => this.closeForm()));
            }
        }

        #endregion Команды

        #region Методы

        /// <summary>
        /// Закрытие формы
        /// </summary>
        private void closeForm()
        {
            this.CloseCommand.Execute(null);
        }
            
        /// <summary>
        /// Формирует погруппно (по RepeatAttempt) коллекцию запросов
        /// </summary>
        private void createRepeatMessagesCollection(RPartsOfPartialMessageForTaxInspectionCollection wholeColl)
        {
            var cur = new RPartsOfPartialMessageForTaxInspectionCollection();
            List<RTaxMessage> messageList = new List<RTaxMessage>();

            // The second OrderBy sorts again by PartNumber alone. LINQ ordering is stable, so
            // parts with equal PartNumber stay in RepeatAttemptNumber order. For (attempt, part)
            // pairs (1,2), (2,1), (1,1), the list becomes (1,1), (2,1), (1,2).
            var enuOrderedColl = wholeColl.OrderBy(cur1 => cur1.RepeatAttemptNumber).OrderBy(cur2 => cur2.PartNumber);

            foreach (var part in enuOrderedColl)
            {
                messageList.Add(part);
            }

            // Each pass takes the attempt number of the first remaining part and moves every part
            // with that number, in list order, into a new group that is then appended. With the
            // example above, the groups are attempt 1 with parts 1 and 2, then attempt 2 with part
            // 1.
            while (messageList.Count() > 0)
            {
                var curRepeatAttemptNumber = messageList[0].RepeatAttemptNumber;
                var enuFilteredColl = messageList.Where(cur1 => cur1.RepeatAttemptNumber == curRepeatAttemptNumber);
                List<RTaxMessage> filteredList = new List<RTaxMessage>();
                foreach (var curItem in enuFilteredColl)
                {
                    filteredList.Add(curItem);
                }

                cur = new RPartsOfPartialMessageForTaxInspectionCollection();

                // The loop has no increment because each pass removes the item at index 0 of
                // filteredList, so it runs until that list is empty. Removing the same item from
                // messageList is what lets the outer loop end.
                for (int i = 0; i < filteredList.Count(); )
                {
                    var part = filteredList[i];
                    cur.Add(part);
                    filteredList.Remove(part);
                    messageList.Remove(part);
                }

                this.InqueryRepeatMessagesCollection.Add(cur);
            }//while
        }
        #endregion Методы
    }
}
