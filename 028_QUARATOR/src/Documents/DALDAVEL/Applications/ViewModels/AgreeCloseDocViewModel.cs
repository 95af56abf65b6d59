/*
 * Drives the edit screen for a document that closes an agreement, on top of the editable phase
 * view model base. The lazy doc getter resolves the document by EditMode. In Add mode it creates
 * one and probes through readdoc for an existing document on the activity's agreement. Otherwise
 * it either loads by the activity's DocumentId or probes again, and in Delete mode it deletes at
 * once unless the state forbids it. The info properties read and write document fields, and the
 * notary date and wait period recompute FinishDate. Lifecycle overrides handle save, validation,
 * close and initialization, and ViewDoc opens the linked payment order for viewing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Financial;
using QUARATOR.Unity.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Payment;
namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Keeps the activity cast to its concrete type and the lazily built document. Nearly every
    /// property goes through doc, so the first read of any of them triggers the document lookup and
    /// any message boxes it shows.
    /// </summary>
    public class AgreeCloseDocViewModel : RBaseEditablePhaseViewModel
    {
        protected decimal DocRemittanceLinkId { get; set; }
        protected string TemplateNumberBankParamConstantName { get; set; }

        private Activities.AgreeCloseDocActivity _activity;

        public AgreeCloseDocViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            
            TemplateNumberBankParamConstantName = "RCLOSEACC_NUM"; 

            // The cast throws if the activity is of another type, so this view model only works
            // with AgreeCloseDocActivity.
            _activity = (Activities.AgreeCloseDocActivity)activity;
            // Working modes above 3 are clamped to 3 before the cast to ViewModelEditMode. Mode 4
            // thus becomes edit mode 3, while ExtEditMode and ReturnDataEnabled still test the raw
            // value.
            EditMode = (ViewModelEditMode)(_activity.WorkingMode > 3 ? 3 : _activity.WorkingMode);
        }

        public bool ExtEditMode
        {
            get
            {
                // True only for raw working mode 4. It stamps OIDC when the document is resolved,
                // forces PREPARE on save and turns on the notary-date checks.
                return _activity.WorkingMode == 4;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return IsCanEditObject;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return !IsCanEditObject;
            }
        }

        private AgreeCloseDoc _doc;
        public AgreeCloseDoc doc
        {
            get
            {
                // Built once; later reads return the cached object until the protected setter
                // replaces it.
                if (_doc == null)
                {
                    string msg;

                    switch (EditMode)
                    {

                        case ViewModelEditMode.Add:

                            _doc = RBusinessObjectFactory.Current.CreateObject(_activity.DocumentType) as
                                AgreeCloseDoc;
                            // проверяем нет ли уже заявки с указанным договором
                            if (readdoc())
                            {
                                // readdoc returns true when GenerateNew reports an existing
                                // document. The view then switches to ReadOnly instead of adding a
                                // second one for the same agreement.
                                _doc.New = false;
                                this.MessageBox.Show(string.Format("Распоряжение на закрытие по  выбранному договору ({0}) уже существует", _activity.AgreeId),
                                                     "Предупреждение", 
                                                     MessageBoxServiceButton.OK, 
                                                     MessageBoxServiceImage.Information);  
                                this.EditMode = ViewModelEditMode.ReadOnly;
                            }
                            else
                            {
                                _doc.New = true;
                            }

                            // A document with an empty Name gets a number generated for the script
                            // state's OPDT. A found document that already has a name keeps it.
                            if (_doc.Name == String.Empty)
                            {
                                _doc.GenerateNumber(_activity.ScriptState.OPDT);
                            }
                            _doc.DisableAutoLoad = true;
                            break;

                        default:
                            // Without a stored DocumentId the document is found by agreement
                            // through readdoc. If none exists, the user is told and an
                            // RGeneralException is thrown, the exception type OnInitialize catches
                            // around base initialization.
                            if (!_activity.DocumentId.HasValue)
                            {
                                _doc = RBusinessObjectFactory.Current.CreateObject(_activity.DocumentType) as
                                    AgreeCloseDoc;
                                if (!readdoc())
                                {
                                    msg = string.Format("Распоряжение на закрытие по  выбранному договору ({0}) не существует", _activity.AgreeId);
                                    this.MessageBox.Show(msg, 
                                        "Предупреждение",
                                        MessageBoxServiceButton.OK,
                                        MessageBoxServiceImage.Information);
                                    throw new RGeneralException("D0001", msg);
                                }
                            }
                            else
                            {
                                _doc = RBusinessObjectFactory.Current.GetObject(_activity.DocumentId.Value, _activity.DocumentType) as
                                    AgreeCloseDoc;
                                // Delete mode acts inside the getter. A document in state ASEND is
                                // kept and the view drops to ReadOnly. Any other state is deleted
                                // in its own committed transaction, after which the view closes
                                // and the activity terminates.
                                if (EditMode == ViewModelEditMode.Delete)
                                {
                                    if (_doc.State.ApplicationStateID == (int)AgreeCloseDocState.EApplicationState.ASEND)
                                    {
                                        MessageBox.Show("Удаление запрещено!",
                                             "Предупреждение",
                                             MessageBoxServiceButton.OK,
                                             MessageBoxServiceImage.Information);
                                        EditMode = ViewModelEditMode.ReadOnly;
                                    }
                                    else
                                    {
                                        this.delete();
                                        this.MessageBox.Show("Распоряжение удалено!",
                                                           "Информация",
                                                           MessageBoxServiceButton.OK,
                                                           MessageBoxServiceImage.Information);
                                        // OnClose reads doc, which is already assigned at this
                                        // point, so it does not re-enter this branch.
                                        OnClose();
                                        Activity.Terminate();
                                    }
                                }
                            }                            
                            break;
                    }

                    // The activity keeps the resolved ID so that later steps and OnClose refer to
                    // the same document. In Add mode this is the ID set by GenerateNew during the
                    // probe.
                    _activity.DocumentId = _doc.ID;
                    if (ExtEditMode)
                    {
                        _doc.OIDC = _activity.ScriptState.EMID;
                    }                          
                }

                return _doc;
            }
            protected set
            {
                _doc = value;
            }
        }
        /// <summary>
        /// Asks GenerateNew for an ID using the agreement, OPDT, wait period and EMID, then loads
        /// that ID into _doc. All of it runs in a transaction that is always rolled back, so no
        /// database change is kept, but the ID and loaded fields stay on _doc. Returns true when
        /// rezNew came back false. AgreeId must have a value, or Value throws.
        /// </summary>
        protected bool readdoc()
        {
            bool rezNew = true;
            using (QUARATOR.Common.IRSaveProvider sp = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The lock is held from BeginTransaction through Rollback, so other code locking
                // the same provider object cannot interleave with this transaction.
                lock (sp)
                {
                    try
                    {
                        sp.BeginTransaction(this.ScriptState);

                        _doc.ID = _doc.GenerateNew(sp, _activity.AgreeId.Value, _activity.ScriptState.OPDT, _activity.WaitPeriod, _activity.ScriptState.EMID, out rezNew);

                        _doc.Load(sp);

                    }
                    finally
                    {
                        // Rollback runs even when GenerateNew or Load throws, so the transaction
                        // is closed before the exception propagates.
                        sp.Rollback();
                    };
                }
            };

            return !rezNew;
        }
        /// <summary>
        /// Unlike readdoc this commits. If Delete throws, Commit is skipped and the exception
        /// leaves the using block.
        /// </summary>
        protected void delete() //Удаление документа
        {
            using (QUARATOR.Common.IRSaveProvider sp = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (sp)
                {
                    sp.BeginTransaction(this.ScriptState);
                    _doc.Delete(sp);
                    sp.Commit();
                }
            };
        }

        #region INFO PROP
       
        public string DocStateName { get { return doc.State.Name; } }
        public string ClientName
        { get
            {
                // Tests the owner's runtime type for interfaces named INatural and then ILegal. A
                // client with both shows its FullName; a client with neither falls back to Name.
                QUARATOR.Business.Client.IClient client = doc.Agreement.Owner;
                Type clientType = client.GetType();
                Type intFindType = clientType.GetInterface("INatural");
                
                if( intFindType != null )
                { 
                    INatural nat = (INatural)client;
                    return nat.FullName; 
                }
                
                intFindType = clientType.GetInterface("ILegal");
                
                if( intFindType != null )
                { 
                    ILegal lgl = (ILegal)client; 
                    return lgl.ShortName; 
                }
                
                return client.Name;
            
            } 
        }
        public string MainAccounts
        {
            get
            {
                string rezult = string.Empty;

                // Each account name is followed by a space, so accounts A and B give "A B " with a
                // trailing space. No accounts give an empty string.
                foreach (IAccount acc in doc.Agreement.MainAccounts)
                {
                    rezult+=acc.Name +' '; 
                }
                return rezult;
            }
        }
        public int WaitPeriod
        {
            get { return doc.DCTP; }
            // Changing the period recomputes FinishDate only when a notary date is set. A notary
            // date ten days ago with a period of 30 gives a finish date twenty days ahead.
            set
            {
                doc.DCTP = value;
                if (DateNotaryRegistration.HasValue)
                { FinishDate = DateNotaryRegistration.Value.AddDays(doc.DCTP);}
            }
        }
        public DateTime? DateNotaryRegistration
        {
            get { return doc.DateNotaryRegistration; }
            // Setting the notary date recomputes FinishDate from WaitPeriod. Clearing it leaves
            // FinishDate as it was.
            set
            {
                doc.DateNotaryRegistration = value;
                if (doc.DateNotaryRegistration.HasValue)
                { FinishDate = DateNotaryRegistration.Value.AddDays(WaitPeriod); }
            }
        }
        public DateTime? FinishDate { get { return doc.FinishDate; }
            set
            {
                doc.FinishDate = value;
                // Only this setter raises PropertyChanged, so the view learns of recomputed finish
                // dates through it and not through the wait-period or notary-date setters.
                RaisePropertyChanged("FinishDate");
            }
        }

        public IUserCollection AgreeCloseReasons
        {
            get { return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AGREECLOSEREASON); }
        }
        
        IUserCollectionItem _Reason;
        public IUserCollectionItem Reason
        {
            get 
            {
                // Cached after the first read. When DOBR is empty the CTRG item is shown as the
                // default, but DOBR itself stays empty until the setter runs.
                if (_Reason == null)
                {
                    decimal? vReason = doc.DOBR;                    
                    if (!vReason.HasValue)
                    {
                        _Reason = AgreeCloseReasons.FindByID((int)RUserCollectionIDs.REASONCLOSEPRODAGRS.CTRG) as IUserCollectionItem;//R_ACLSDC_RECL. Код ЦТ для реквизита Закрытие договора по инициативе Кредитной организации
                    }
                    else
                    {
                        _Reason = AgreeCloseReasons.FindByID((int)doc.DOBR.Value) as IUserCollectionItem;
                    };
                }
                return _Reason; 
            }
            set 
            {
                _Reason = value;
                // The value must be non-null, since its ID is copied to DOBR at once.
                doc.DOBR = _Reason.ID;
            }
        }
      
        /// <summary>
        /// Платежное поручение
        /// </summary>
        public decimal? CB_Remittance
        {
            get
            {
                // Looks up the document's link found by FindLink with 367 and the document.
                // Returns the member's ID, or null when there is no link, which also disables
                // ViewDoc and ReturnData editing.
                IObjectLink link =
                    doc.ObjectLinkCollection.FindLink(367, doc);

                if (link != null)
                {
                    return link.Member.ID;
                }
                else
                {
                    return null;
                }
            }
        }

        public string ReturnData
        { 
            get 
            {
                return doc.Comment;
            }
            set
            {
                doc.Comment = value;
            }
        }

        public bool ReturnDataEnabled
        {
            // Requires both a linked payment order and raw working mode 5. Since 5 exceeds 3,
            // EditMode is also clamped to 3 in that case.
            get { return ViewDocEnable && _activity.WorkingMode==5; }
        }
        #endregion

        /// <summary>
        /// Отображение нотификаций об ошибках
        /// </summary>
        private IMessageBoxService messageBox;
        protected IMessageBoxService MessageBox
        {
            get
            {
                // Resolved from the service locator on first use and reused afterwards.
                if (messageBox == null)
                {
                    messageBox = ServiceLocator.Instance.Resolve<QUARATOR.View.Core.IMessageBoxService>();
                }
                return messageBox;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {

            // In the extended mode the state is reset to PREPARE whatever it was before. The
            // document is saved on the given provider before the base save logic runs.
            if( ExtEditMode ) { doc.State = doc.MetadataObject.ApplicationStates.FindByApplicationStateID((int)AgreeCloseDocState.EApplicationState.PREPARE); }            
            doc.Save(provider);
            base.VirtOnSave(provider, commandParam);
        }

        protected override void OnInitialize()
        {
            // Set before base initialization so the base uses its standard confirmation flow.
            this.UseStandardUserConfirmFramework = true;

            //Пробуем инициализировать, перехватывам только исключения  RGeneralException
            //остальные обрабатываются выше по логической цепочке 
            try
            {
                base.OnInitialize();
            }
            catch (RGeneralException e)
            {
                // For RGeneralException only, the errors are shown, copied into the script state,
                // and the activity is terminated. Other exception types propagate unchanged.
                this.ShowErrors(e.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
            }
        }
        protected override void OnClose()
        {
            // After the base close, the document's ID is written back to the activity. Reading doc
            // here builds the document if it was never built.
            base.OnClose();
        
            //запоминаем доку в параметер активити
            _activity.DocumentId = doc.ID;
        }

        protected override void OnValidate()
        {
            RErrorCollection errors = new RErrorCollection();

            DateTime? rgstrDT = doc.StartDate;//registration date
            DateTime? expDT = doc.FinishDate;// exprdate

            // A registration date later than the finish date is an error. If either date is
            // missing, the check is skipped.
            if (rgstrDT.HasValue && expDT.HasValue &&  rgstrDT > expDT)
            {
                errors.Add(new RGeneralException("TEXT", "Дата регистрации не может быть больше даты окончания действия"));
            }
			
			if (ExtEditMode)
			{		
				// The extended mode requires a notary date no earlier than StartDate. If StartDate
				// is null the lifted comparison is false, so only the missing-date error can
				// arise.
				if (!doc.DateNotaryRegistration.HasValue)
				{
					errors.Add(new RGeneralException("TEXT", "Дата уведомления не задана!"));
				}
				else { 
					if (doc.DateNotaryRegistration < doc.StartDate)
					{
						errors.Add(new RGeneralException("TEXT", "Дата уведомления не может быть меньше даты регистрации!"));
					}	
				}
				
			}
           
            // The errors gathered above go to the view model's errors, so these checks block
            // saving.
            ErrorCollection.AddRange(errors);
            base.OnValidate();

        }
		
        //Кнопка Просмотра исходного распоряжения
        public ICommand ViewDocCommand
        {
            get
            {
                // Created on first access and reused, so bindings see one command instance.
                if (_ViewDocCommand == null)
                    _ViewDocCommand = new RDelegateCommand(
                            new Action(ViewDoc));
                return _ViewDocCommand;
            }
        }
        ICommand _ViewDocCommand;

        DebitPaymentActivity _vda;
        IActivityParameters activityParameters;
        /// <summary>
        /// Процедура просмотра распоряжения
        /// </summary>
        public void ViewDoc()
        {
            // The payment activity and its view-mode parameters are created on the first call
            // only, so OperationDocumentID is fixed to the link present then. Later calls restart
            // the same activity.
            if (_vda == null)
            {
                _vda = new DebitPaymentActivity(ScriptState);
                _vda.OperationDocumentID = CB_Remittance;
                activityParameters = new ActivityParameters();
                activityParameters.Add("WorkModeID", (decimal)WorkModeType.View); //просмотр
            };

            _vda.Start(activityParameters, Activity as IVisualActivity, "Просмотр платежного поручения");
        }
        public bool ViewDocEnable
        {
            get
            {
                // Repeats the link lookup on every read, so the flag follows changes to the
                // document's link collection.
                return CB_Remittance != null;
            }
        }
    }
}
