/*
 * Runs the form for a client's visit to a safe cell, with the flow set by the mode from
 * VisitSafeCellActivity. Mode 3 creates a visit. Every other mode loads the existing visit, and
 * mode 4 finishes it by passing its end time back to the activity. The constructor reads the mode,
 * loads the visit unless it is new, presets the end time in mode 4, and fills the list of cells to
 * choose from. Separate date and time properties feed the form's pickers and are recombined into
 * the visit's DBEG and DEND. Saving a new visit stores it, gives its ID to the activity, and
 * creates and saves a link to the chosen cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Script;
using QUARATOR.Activity.Core;

using QUARATOR.ViewModel.Core;

using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;


namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    internal class VisitSafeCellViewModel : RBaseEditablePhaseViewModel
    {
        
        /// <summary>
        /// Typical link member ID that VirtOnSave loads from the business object factory to link a
        /// new visit to its cell.
        /// </summary>
        int nLinkID = 183;

        #region Fields
        private RSafeCellShort _SelectedSafeCell;
         private List<RSafeCellShort> _SafeCells = null;

        private RClient _Client = null;
        private RVisitSafeCell _VisitSafeCell = null;

        #endregion

        #region Constructors
        public VisitSafeCellViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            // The activity must be stored and Mode set before anything reads IsNew, Client or
            // VisitSafeCell, because those use both.
            _activity = (VisitSafeCellActivity)activity;
            this.Mode = _activity.Mode.Value.Value;
            // Client is built from VisitSafeCell.ClientID, which for a new visit comes from the
            // activity. When the client has exactly one identity document, its type is
            // preselected.
            if (this.IsNew && Client.IdentDocs.Count == 1)
              {
                  DCTP = Client.IdentDocs[0].Type.ID;
              }

            // Existing visits are loaded before SetSafeCells, which reads their client and object
            // links.
            if (this.Mode != 3)
            {
                VisitSafeCell.Load();
            }

            if (this.Mode == 4)
            {
                // In mode 4 the end time starts at the database system date and can then be
                // changed on the form.
                VisitSafeCell.DEND = REnvironment.Current.SystemPreferences.DBSysdate;
            }

             SetSafeCells();
        }
        #endregion

        #region Properties
        private VisitSafeCellActivity _activity { get; set; }

        /// <summary>
        /// Свойство, хранящее выбранную сейфовую ячейку 
        /// </summary>
        public RSafeCellShort SelectedSafeCell
        {
            get { return _SelectedSafeCell; }
            set { _SelectedSafeCell = value; }
        }
        /// <summary>
        ///Метод, заплняющий коллекцию  _SafeCells всеми  сейфовыми ячейками, аренжованными для клиента 
        ///Если посещение(операция) уже существует, то находится связь данной операции с ячейкой и список коллекции обновляется,
       /// чтобы включать только выбранную в посещении ячейку
        /// </summary>

        public void SetSafeCells()
        {



               // All cells that ClientSafeCells returns for the visit's client.
               ClientSafeCells _AllSafeCells = new ClientSafeCells(VisitSafeCell.ClientID);

                if (IsNew)
                {
                    // A new visit offers every one of the client's cells.
                    _SafeCells = _AllSafeCells.ToList<RSafeCellShort>();
                }
                else
                {
                    // An existing visit uses its actual link with typical link ID 9 to an
                    // RSafeCell and narrows the list to that cell. Without such a link the list
                    // stays empty.
                    List<IObjectLink> VisitLinks = ((RObject)VisitSafeCell).ObjectLinkCollection.Where<IObjectLink>
                                        (o => o.State.ApplicationStateID == (int)StateSystemName.Actual &&
                                            o.TypicalLink.ID == 9 && o.Member is RSafeCell).ToList<IObjectLink>();
                    _SafeCells = new List<RSafeCellShort>();
                    if (VisitLinks.Count > 0)
                    {
                        RSafeCell SafeCell = (RSafeCell)VisitLinks[0].Member;
                        _SafeCells = _AllSafeCells.Where<RSafeCellShort>(
                                    o => o.ID == SafeCell.ID).ToList<RSafeCellShort>();

                     

                    // If the linked cell is not among the client's cells, an RSafeCellShort is
                    // built from the cell itself and marked New. Its type and safe names come from
                    // the directories, and either name stays unset when no match is found.
                    if (_SafeCells.Count == 0)
                    {
                        List<RSafeCellType> SafeCellTypes =
                        QUARATOR.Business.Agree.SafeCellTypes.GetSafeCellTypes().Where<RSafeCellType>(o => o.ID == SafeCell.SafeCellType).ToList<RSafeCellType>();
                        List<RSafe> Safes = QUARATOR.Business.Agree.Safes.GetSafes().Where<RSafe>(o => o.ID == SafeCell.SFID).ToList<RSafe>();
                        RSafeCellShort item = new RSafeCellShort();
                        item.New = true;
                        item.ID = SafeCell.ID;
                        item.Name = SafeCell.Name;
                        if (SafeCellTypes.Count > 0)
                        {
                            item.SafeCellType = SafeCellTypes[0].Name;
                        }
                        if (Safes.Count > 0)
                        {
                            item.SFID_NAME = Safes[0].Name;
                        }
                        _SafeCells.Add(item);


                    }
                    }
                }

                // A single candidate is selected automatically, as for an existing visit with a
                // found cell. With zero or several candidates the user must pick one, which
                // OnValidate requires in mode 3.
                if (_SafeCells.Count == 1)
                {
                    SelectedSafeCell = _SafeCells[0];
                }

               

        }



        public List<RSafeCellShort> SafeCells
        {
            get { return _SafeCells; }
        }
        /// <summary>
        /// Свойство привязки к дате на форме 
        /// </summary>

        public DateTime? DEND_d
        {
            get
            {
                // Returns only the date part, or null when no end time is set.
                if (VisitSafeCell.DEND != null)
                {
                    return VisitSafeCell.DEND.Value.Date;
                }

                return null;
            }
            set
            {
                // Keeps the stored time of day. For example, a new date with DEND at 14:30 gives
                // that date at 14:30.
                VisitSafeCell.DEND = value.Value.Date.Add(DEND_t.Value);
            }
        }
        /// <summary>
        /// Свойство привязки ко времени на форме 
        /// </summary>

        public TimeSpan? DEND_t
        {
            get
            {
                if (VisitSafeCell.DEND != null)
                {
                    return VisitSafeCell.DEND.Value.TimeOfDay;
                }
                else
                {
                    return null;
                }

            }
            set
            {
                // Replaces only the time of day on the stored date. For example, 09:15 keeps the
                // current date and sets 09:15.
                VisitSafeCell.DEND = DEND_d.Value.Add(value.Value);
            }
        }
        /// <summary>
        /// Свойство привязки к дате на форме 
        /// </summary>
        public DateTime DBEG_d
        {
            get
            {
                // DBEG is not nullable, so the begin date and time properties never return null.
                return VisitSafeCell.DBEG.Date;
            }
            set
            {
                VisitSafeCell.DBEG = value.Date.Add(DBEG_t);
            }
        }
        /// <summary>
        /// Свойство привязки к  времени на форме 
        /// </summary>
        public TimeSpan DBEG_t
        {
            get
            {
                return VisitSafeCell.DBEG.TimeOfDay;
            }
            set
            {
                VisitSafeCell.DBEG = DBEG_d.Add(value);
            }
        }



        /// <summary>
        /// Документ для проведения операции
        /// </summary>
        public RClientIdentDoc Document
        {
            get
            {
                // Returns the first identity document of the client whose type equals DCTP.
                // Returns null when none matches.
                List<RClientIdentDoc> idDoc = Client.IdentDocs.Where<RClientIdentDoc>(o => o.Type.ID == DCTP).ToList<RClientIdentDoc>();
                if (idDoc.Count > 0)
                {
                    return idDoc[0];
                }
                return null;
            }
        }
        /// <summary>
        /// Документ для операции, связанной с посещением 
        /// </summary>

        public decimal? DCTP
        {
            get { return VisitSafeCell.DCTP; }
            set
            {
                // Document is computed from DCTP, so its change notification is raised here. No
                // notification is raised for DCTP itself.
                VisitSafeCell.DCTP = value;
                RaisePropertyChanged("Document");
            }
        }
        /// <summary>
        /// Признак доступности для редактирования свойства Время окончания посещения
        /// только при завершении
        /// </summary>
        public bool CanEdit_DEND { get { return this.Mode == 4; } }

        #region Свойства кнопки Готово
        /// <summary>Признак видимости кнопки Ок </summary>
        public bool ShowOkCommand { get { return ((this.Mode == 3) || (this.Mode == 4)); } }
        /// <summary> Объявление свойства Caption кнопки Ок</summary>
      public string OkCommandCaption
      {
          get
          {    
              if (this.Mode == 4)
              {
                  return "Завершить";
              }
              return "Сохранить";
          }

      }


        /// <summary>
        /// Listing:  Заголовок для кнопки CLOSE
        /// </summary>
      public string CloseCommandCaption
      {
          get
          {
              // Mode 1 offers a plain close. Every other mode labels the button as a cancel.
              if (this.Mode == 1)
              {
                  return "Закрыть";
              }
              return "Отмена"; 
          }
      }
        #endregion    

        /// <summary>Клиент ,владелец ячейки </summary>
        public RClient Client
        {
            get
            {
                // Created once for the visit's client and then cached. Reading it also forces
                // VisitSafeCell to be created.
                if (_Client == null)
                {
                    _Client = new RClient(VisitSafeCell.ClientID, 191);
                }
                return _Client;
                
            }
             }




    /// <summary>Объект посещения сейфовой ячейки </summary>
    private RVisitSafeCell VisitSafeCell
        {
            get
            {
                if (_VisitSafeCell == null)
                {
                    // An existing visit takes its ID and type from the first operation document
                    // before the constructor calls Load. A new visit takes its client from the
                    // activity and its operation ID from the script state.
                    _VisitSafeCell = new RVisitSafeCell(IsNew);
                    if (!IsNew)
                    {
                        _VisitSafeCell.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        _VisitSafeCell.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                    else
                    {
                        _VisitSafeCell.ClientID = _activity.ClientID.Value.Value;
                        _VisitSafeCell.OPID = ScriptState.OPID;
                    }

                }
                return _VisitSafeCell;
            }
        }

        #region Режим формы

        /// <summary>Режим работы формы</summary>
        private decimal Mode { get; set; }

        /// <summary>
        /// Листинг: режим формы - создание нового посещения
        /// </summary>
        public bool IsNew
        {
            get
            {
                // IsNew and IsEditMode both reduce to mode 3.
                return (Mode == 3);
            }

        }

        /// <summary>
        /// Листинг: режим формы - создание нового посещения
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return (Mode == 3);
            }

        }
        #endregion
#endregion

    #region Абстрактные методы
         protected override void OnValidate()
         {

             // Mode 3 requires a document type and a selected cell, and mode 4 requires an end
             // time. Other modes add no checks beyond the base.
             base.OnValidate();
             if (this.Mode == 3)
             {
                 if (VisitSafeCell.DCTP == null)
                 {
                     base.SetError("", "Не выбран документ");
                 }


                 if (SelectedSafeCell == null)
                 {
                     base.SetError("",
                                   "Не выбрана ни одна сейфовая ячейка для посещения");

                 }
             }

             if (this.Mode == 4)
             {


                 if (VisitSafeCell.DEND == null)
                 {
                     base.SetError("", "Не выбрано время завершения посещения");
                 }


             }

         }
        protected override void OnCloseCommand()
         {
             // Если во время работы с фреймворком были установлены ошибочные коды возврата или причины,
             // то код возврата и причину нужно сбросить, иначе ViewModel будет считать, 
             // что операция не была закончена корректно

             if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
             {
                 // Warnings alone are dropped. Real errors are replaced by USER_CANCEL so that
                 // closing reads as a cancellation.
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





        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
         {
             // In mode 4 only the end time is passed back to the activity; this method does not
             // save the visit in that mode.
             if (this.Mode == 4)
             {
                 _activity.VisitSafeCell_DEND.Value = VisitSafeCell.DEND;               

             }

            if (this.IsNew)
            {
                // Existing links are cleared so that only the link to the selected cell is stored.
                // The visit is saved first so that its ID can be handed to the activity before the
                // link is built.
                VisitSafeCell.ObjectLinkCollection.Clear();
                VisitSafeCell.Save(provider);
                _activity.VisitSafeCellID.Value = this.VisitSafeCell.ID;
                // The typical link member loaded with nLinkID supplies the roles: the visit takes
                // the primary role and the selected cell the secondary one. The link is created
                // active for the script's user.
                RTypicalLinkMember TypicalLinkMember = RBusinessObjectFactory.Current.GetObject(nLinkID, typeof(RTypicalLinkMember)) as RTypicalLinkMember;
                ITypicalLinkRole PrimaryMemberRole = TypicalLinkMember.PrimaryMemberRole;
                ITypicalLinkRole SecondaryMemberRole = TypicalLinkMember.SecondaryMemberRole;
                RObjectLink newLink = new RObjectLink();
                newLink.Create(TypicalLinkMember, VisitSafeCell, PrimaryMemberRole, this.SelectedSafeCell, SecondaryMemberRole,
                                     null, null, provider.ScriptState.User, string.Empty, RTypicalLinkMemberState.Active);
                VisitSafeCell.ObjectLinkCollection.Add(newLink);

                // The new link is stored by saving the link collection after the visit itself has
                // been saved.
                VisitSafeCell.ObjectLinkCollection.Save(provider);
            }
           
            base.VirtOnSave(provider, okCommandParam);      

         }
    #endregion
    }
}
