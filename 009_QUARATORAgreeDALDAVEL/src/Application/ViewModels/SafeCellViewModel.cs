/*
 * Runs the edit form for one safe cell. SafeCell is created lazily. For an existing cell its ID
 * and type come from the script's first operation document. The cell's actual object links then
 * supply its agreement, its key links and, through the agreement, the people allowed to use it.
 * The mode read from the activity sets the OK caption, whether OK is shown, and whether saving
 * also deletes the cell. OnValidate checks the required fields and asks the database whether the
 * name is unique in its safe. VirtOnSave saves edits and, in mode 4, runs a delete check before
 * deleting. SafeCell is built once from IsNew and IsEnabled, so both must hold their final values
 * before anything first reads SafeCell, Keys or agree.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Core;

using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.TypeManager;

using QUARATOR.Common;

using QUARATOR.Activity.Core;
using QUARATOR.Script;
using QUARATOR.Collection;

using QUARATOR.ViewModel.Core;

using QUARATOR.Agree.DALDAVEL.Activity;
using System.Windows;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
   /// <summary>
   /// Pairs a client's full name with the text of one identity document. SafeAccessList adds one
   /// entry per document, so a client with two documents appears twice.
   /// </summary>
   public class UserIdentity
    {
        public string FullName { get; set; }
        public string FullDocumentInfo { get; set; }
        public UserIdentity(string FullName, string FullDocumentInfo)
        {this.FullName = FullName; this.FullDocumentInfo = FullDocumentInfo;}
    }
    internal class SafeCellViewModel : RBaseEditablePhaseViewModel
    {
       #region Fields
        /// <summary>
        /// Caches behind the lazy getters below. Each stays null until its first read and is never
        /// cleared here, so later link changes are not picked up.
        /// </summary>
        private List<UserIdentity> _SafeAccessList = null;
        private List<IObjectLink> _Keys = null;
        private RBaseAgree _agree = null;
        private RSafeCell  _SafeCell = null;

        /// <summary>
        /// Backing fields for IsNew and IsEditMode. They start false and change only through the
        /// property setters.
        /// </summary>
        private bool bIsNew;
        private bool bIsEditMode;
        #endregion


        #region Constructors
        public SafeCellViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            // The cast throws InvalidCastException if the activity is not a SafeCellActivity.
            SafeCellActivity act = (SafeCellActivity)activity;
            this.Mode = act.Mode.Value.Value;

         }
        #endregion


        #region Properties
          public ITypicalLink TypicalLink
        {

            get
            {
                // Looked up on every read rather than cached.
                return RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.SAVECELLKEY);
            }
        }
        #region Режим формы
            /// <summary>Режим работы формы</summary>
            private decimal Mode { get; set; }
        #endregion
        #region Свойства кнопки Ок
            /// <summary>Признак видимости кнопки Ок </summary>
               public bool ShowOkCommand { get { return ((this.Mode == 2) || (this.Mode == 3) || (this.Mode == 4)); } }
            /// <summary> Объявление свойства Caption кнопки Ок</summary>
               public string OkCommandCaption
               {
                   get
                   {
                       // Mode 4 is the mode in which VirtOnSave deletes the cell, so OK is
                       // labelled for deletion. In modes 2 and 3 it saves.
                       if (this.Mode == 4)
                       {
                           return "Удалить";
                       }

                       return "Сохранить";
                   }
               }
             #endregion
        #region Список признаков сейфовых ячеек
        public IUserCollection SafeCellTags
        {
            get
            {
               // Fetched again on every read of the property.
               return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.SafeCellTag);
            }
        }
        #endregion
                   

         /// <summary>
            /// Список лиц, имеющих доступ к ячейке, с их документами.
            /// </summary>
        public List<UserIdentity> SafeAccessList
        {
            get
            {

            // Built only once. Each actual link of typical link 5 on the agreement is cast to
            // RClient, and that client adds one entry per identity document. Without an agreement
            // or its links, the list is cached empty.
            if (_SafeAccessList == null)
            {
                        _SafeAccessList = new List<UserIdentity>();
                        if (agree!= null && agree.ObjectLinkCollection!=null)
                        {
                            List<IObjectLink> SafeAccessLinks = agree.ObjectLinkCollection.Where<IObjectLink>(
                                                                o => o.State.ApplicationStateID == (int)StateSystemName.Actual && o.TypicalLink.ID ==5 ).ToList<IObjectLink>();

                            foreach (IObjectLink objectlink in SafeAccessLinks)
                            {
                              RClient client = (RClient)objectlink.Member;
                              foreach (RClientIdentDoc document in client.IdentDocs)
                              {
                                  _SafeAccessList.Add(new UserIdentity(client.FullName, document.FullDocumentInfo));
                              }
                              
 
                            }
                          
                        }
                        }

                        return _SafeAccessList;
                    }
               
        }


        /// <summary>
        /// Ключи от сейфовой ячейки. 
        /// </summary>
        public List<IObjectLink> Keys
        {
            get
            {

                // Reading SafeCell here creates the cell if needed. Only actual links with typical
                // link ID 7 whose member is an RKeySafeCell are kept.
                if (_Keys == null)
                {
                    
                    _Keys = ((RObject)SafeCell).ObjectLinkCollection.Where<IObjectLink>(
                                                            o => o.State.ApplicationStateID == (int)StateSystemName.Actual 
                                                              && o.Member is RKeySafeCell
                                                              && o.TypicalLink.ID == 7).ToList<IObjectLink>();

                }
                    return _Keys;
                
            }
        }
            public RBaseAgree agree
            {
                get
                {
                    // The agreement is the member of the first actual link with typical link ID 6.
                    // If there is no such link, null is returned and the search runs again on the
                    // next read.
                    if (_agree == null)
                    {
                        IEnumerable<IObjectLink> ObjectLinks =
                        ((RObject)SafeCell).ObjectLinkCollection.Where<IObjectLink>(
                                                            o => o.State.ApplicationStateID == (int)StateSystemName.Actual && o.TypicalLink.ID == 6);


                        if (ObjectLinks.Count() > 0)
                        {
                            RObjectLink ObjectLink = (RObjectLink)ObjectLinks.ToList<IObjectLink>()[0];
                            _agree = (RBaseAgree)ObjectLink.Member;

                        }
                    }
                    return _agree;
                }
               
            }
        public RSafeCell SafeCell
                    {
                        get
                        {
                            // The cell takes IsNew and IsEnabled as they are at this first read.
                            // An existing cell needs at least one operation document in
                            // ScriptState to get its ID and type.
                            if (_SafeCell == null)
                            {
                                _SafeCell = new RSafeCell(IsNew, IsEnabled);
                                if (!IsNew)
                                {
                                       
                                      _SafeCell.ID = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                                      _SafeCell.TypeID = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
         
                                }

                            }
                            return _SafeCell;
                        }
                    }
        /// <summary>
        /// Справочник подразделений.
        /// </summary>
        public Departments Departments
        {
            get { return Departments.GetDepartments(); }
        }

        /// <summary>
        /// Справочник сейфов.
        /// </summary>
        public Safes Safes
        {
            get { return Safes.GetSafes(); }

        }
        /// <summary>
        /// Справочник состояний сейфовых ячеек.
        /// </summary>
        public SafeCellStates CellStates
        {
            get { return SafeCellStates.GetSafeCellStates(); }
        }
        /// <summary>
        /// Справочник типов сейфовых ячеек.
        /// </summary>
        public SafeCellTypes CellTypes
        {
            get { return SafeCellTypes.GetSafeCellTypes(); }
        }
        #region Properties - IsReaOnly & IsNew & IsEnabled
        public bool IsNew
        {
            get { return bIsNew; }
            set { bIsNew = value; RaisePropertyChanged("IsNew"); }
        }
        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set { bIsEditMode = value; RaisePropertyChanged("IsEditMode"); }
        }

        /// <summary>
        /// IsReadOnly negates IsEditMode and IsEnabled negates IsReadOnly, so IsEnabled always
        /// equals IsEditMode.
        /// </summary>
        public bool IsReadOnly { get { return !IsEditMode; } }
        public bool IsEnabled { get { return (!IsReadOnly); } }
        #endregion Properties - IsReaOnly & IsNew & IsEnabled
        #endregion
        #region Абстрактные методы

         /// <summary>
         ///  Проверка на уникальность C30NAME - C30SFID.
         /// </summary>

        private bool CheckUniqueC30NAME_C30SFID()
        {
            // With no safe chosen the check is skipped and counts as unique. OnValidate reports
            // the missing safe on its own.
            if (SafeCell.SFID == null)
            {
                return true;
            }


            bool bIsUnique;
            // Cell ID, name and safe ID go to the SAFE_CELL2.CheckUniqueC30NAME_C30SFID procedure.
            // SFID is non-null at this point, so the cast cannot fail.
            RCheckUniqueC30NAME_C30SFIDAdapter Service = new RCheckUniqueC30NAME_C30SFIDAdapter(this.SafeCell.ID, this.SafeCell.Name, (decimal)this.SafeCell.SFID);

            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            using (IRDataReader reader = Service.GetDataReader(provider))
            {
                // Only the first column of the first row is read, and the reader is disposed by
                // the using block.
                reader.Read();

                double CheckResult = (double)reader[0];

                // Zero means no clash. For example, a result of 1 makes the method return false,
                // and OnValidate then adds the uniqueness error.
                bIsUnique = CheckResult == 0;
            }
            return bIsUnique;

        }




            /// <summary>
            /// Every failed check adds its own error with an empty property name, so several
            /// messages can appear together. The uniqueness query still runs when the name is
            /// empty, as long as a safe is chosen.
            /// </summary>
            protected override void OnValidate()
        {
              
            
            base.OnValidate();
            //проверка на заполнение номера ячейки
            if (this.SafeCell.Name == null || this.SafeCell.Name == "")
            {
                base.SetError("", "Не заполнен номер ячейки");
            }
            //проверка на заполнение типа ячейки
            if (this.SafeCell.SafeCellType == -1)
            {
                base.SetError("", "Не заполнен тип ячейки");
            }
            //проверка на выбор сейфа
            if (this.SafeCell.SFID == null)
            {
                base.SetError("", "Не выбран сейф");
            }
            //проверка на выбор подразделения
            if (this.SafeCell.OWID == null)
            {
                base.SetError("", "Не выбрано подразделение");
            }

            //уникальность ячейки
              if (! CheckUniqueC30NAME_C30SFID())
            {
                base.SetError("", "Необходимо ввести уникальный номер ячейки в рамках сейфа");
            }
        }



            protected override void OnCloseCommand()
            {
                // Если во время работы с фреймворком были установлены ошибочные коды возврата или причины,
                // то код возврата и причину нужно сбросить, иначе ViewModel будет считать, 
                // что операция не была закончена корректно

                if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
                {
                    // When only warnings are present they are simply dropped. Real errors are
                    // replaced by a single USER_CANCEL, so the caller sees a cancellation instead
                    // of the earlier failure.
                    if (ScriptState.ErrorCollection.ContainsOnlyWarnings)
                    {
                        ScriptState.ErrorCollection.Clear();
                    }
                    else
                    {
                        ScriptState.ErrorCollection.Clear();
                        ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                    }
                }

                base.OnCloseCommand();
            }


     protected override void OnOkCommand()
         {
             // In mode 4 the base OK handling, and with it saving and deletion, runs only after
             // the user answers Yes. No is the default button, and any other answer does nothing.
             if (this.Mode == 4)
             {

               MessageBoxResult result =
               MessageBox.Show("Удалить выбранную ячейку?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
              if (result == MessageBoxResult.Yes)
                 {
                   base.OnOkCommand();
                 }
             }
             else
             {

                 base.OnOkCommand();
             }  
         }

       /// <summary>
       /// Pending edits are saved first. Then, in mode 4, SAFE_CELL.CheckSafeCellDelete runs for
       /// the cell ID. If it returns error text, the errors and their parameters are parsed into
       /// the script's error collection and the cell is kept; otherwise the cell is deleted. The
       /// base save runs in every case.
       /// </summary>
       protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            //Save changes
            if (IsEditMode)
            {
                SafeCell.Save(provider);
            }
            if (this.Mode == 4)
            {
                RCheckSafeCellDeleteService service = new RCheckSafeCellDeleteService();
                service.ID = SafeCell.ID;
                service.Execute(provider);
                if (!string.IsNullOrEmpty(service.Errors))
                {
                    RErrorCollection errorCollection = new RErrorCollection(service.Errors, service.ErrorParameters);
                    this.ScriptState.ErrorCollection.AddRange(errorCollection);
                }
                else
                {
                    SafeCell.Delete(provider);
                }
                
            }

            base.VirtOnSave(provider, okCommandParam);
            
        }
      #endregion
    }
}
