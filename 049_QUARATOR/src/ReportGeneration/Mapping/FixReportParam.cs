/*
 * Edits one request (RBaseRequest) tied to a report structure mapping, as an activity phase that
 * drives a view model. The activity reads its working mode and request id from parameters, checks
 * the single operation document's type id, and passes itself to one of two model constructors. The
 * model builds the request the first time Request is read. In Add mode that is a new request bound
 * to the mapping; in other modes it uses the activity's document id, and Delete mode deletes the
 * request and ends the activity from inside that getter. Saving writes the request and hands its
 * ID back to the activity, and a child operation can supply an id for OIDB.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Core;
using QUARATOR.Business.ComplexPayment;
using QUARATOR.Core;
using QUARATOR.Core.Validation;
using QUARATOR.TypeManager.Mapping;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ReportGeneration.Mapping.FixReportParameter;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.CoreActivities;

namespace QUARATOR.ReportGeneration.Mapping
{
    public class FixReportParamActivity : RBasePhaseActivity
    {
        #region Props

        /// <summary>
        /// Backing field that is created on first read, so the property never returns null and
        /// callers can test IsNull or set Value directly.
        /// </summary>
        private NumberWrapper _workingModeParam;
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModeParam
        {
            get
            {
                if (_workingModeParam == null)
                {
                    _workingModeParam = new NumberWrapper();
                }

                return _workingModeParam;
            }
            set { _workingModeParam = value; }
        }

        /// <summary>
        /// Turns the numeric parameter into an edit mode by parsing the decimal's text with
        /// Enum.TryParse, which accepts numeric strings: a value of 2 prints as "2" and maps to the
        /// member whose value is 2. A null parameter, or text that does not parse (for example
        /// "2.5", or "2.0" when the decimal carries a scale), gives Add.
        /// </summary>
        public ViewModelEditMode WorkingMode
        {
            get
            {
                if (!WorkingModeParam.IsNull)
                {
                    ViewModelEditMode val;
                    if (Enum.TryParse(WorkingModeParam.Value.Value.ToString(), out val))
                    {
                        return val;
                    }
                }

                return ViewModelEditMode.Add;
            }
        }

        private NumberWrapper _documentIdParam;
        [ActivityParameter(AlternativeName = "ИдЗапроса")]
        public NumberWrapper DocumentIdParam
        {
            get
            {
                if (_documentIdParam == null)
                {
                    _documentIdParam = new NumberWrapper();
                }

                return _documentIdParam;
            }
            set { _documentIdParam = value; }
        }

        /// <summary>
        /// Passes straight through to the wrapper, so a null id means the wrapper's Value is null.
        /// </summary>
        public decimal? DocumentId
        {
            get { return DocumentIdParam.Value; }
            set { DocumentIdParam.Value = value; }
        }
        #endregion

        public FixReportParamActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Needs exactly one operation document and throws otherwise. For type id 1016 the
        /// document's primary object id becomes the mapping id, and the working mode stays as the
        /// parameter gave it. For any other type that id is stored as the request id instead.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            if (ScriptState.OperDocCount == 1)
            {
                decimal documentId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                decimal documentTypeID = ((decimal)ScriptState.OperationDocuments[0].PrimaryObjectTypeID);

                if (documentTypeID == 1016)
                {
                    return new FixReportParamModel( this, documentId);
                }
                else
                {
                    this.DocumentId = documentId;
                    // This has to happen before the model is built, because the model's
                    // constructor reads WorkingMode; without it an unset mode would come back as
                    // Add rather than ReadWrite.
                    if (WorkingModeParam.IsNull) WorkingModeParam.Value = (decimal)ViewModelEditMode.ReadWrite;
                    return new FixReportParamModel(this);
                }
            }
            else { throw new Exception("Должна быть передана операция с одним операционным документом"); } 

        }

        protected override IView OnGetView()
        {
            return new FixReportParamView();
        }
    }

    /// <summary>
    /// View model over one request. Mapping, ExternalSystemCollection, MessageBox and Request are
    /// each created on first read and then cached in their fields.
    /// </summary>
    public class FixReportParamModel : ContextMenuViewModel
    {

        private FixReportParamActivity _activity;
        private decimal _mappingId;
        private RReportStructMapping _mapping;
        private RExternalSystem _selectedExternalSystem;
        private RExternalSystemCollection _externalSystemCollection;
        #region Проперти
        public RReportStructMapping Mapping
        {
            get
            {
                if (_mapping == null)
                {

                    // _mappingId is set only by the two-argument constructor. A positive id gives
                    // an existing mapping with New false; the default of zero gives a mapping
                    // built with id 0 and marked New.
                    if (_mappingId > 0)
                    {
                        _mapping = new RReportStructMapping(_mappingId);
                        _mapping.New = false;

                    }
                    else
                    {
                        _mapping = new RReportStructMapping(0);
                        _mapping.New = true;
                    }
                }
                return _mapping;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return IsCanEditObject;
            }
        }

        /// <summary>
        /// Setting null records a validation error under the property's name. A non-null value
        /// copies its ID into the request's OIDB and clears that error.
        /// </summary>
        public RExternalSystem SelectedExternalSystem
        {
            get
            {
                return _selectedExternalSystem;
            }
            set
            {
                _selectedExternalSystem = value;
                if (_selectedExternalSystem == null)
                {
                    AddError("SelectedExternalSystem", "не определено имя внешней системы");
                }
                else 
                {
                    // Reading Request here builds the request if needed. It is null only when the
                    // getter ended without one, which happens when the document id is missing.
                    if (Request != null) Request.OIDB = _selectedExternalSystem.ID;
                    RemoveError("SelectedExternalSystem");
                }
                RaisePropertyChanged(() => SelectedExternalSystem);
            }
        }


        /// <summary>
        /// Loaded once, filtered by the IsAbonet flag, and reused on later reads.
        /// </summary>
        public RExternalSystemCollection ExternalSystemCollection
        {
            get
            {
                if (_externalSystemCollection == null)
                {
                    _externalSystemCollection = new RExternalSystemCollection(ExternalSystemObjectFlags.IsAbonet);
                    _externalSystemCollection.Load();
                }
                return _externalSystemCollection;
            }
        }
        #endregion


        /// <summary>
        /// The one-argument constructor runs first, so EditMode is set before the mapping id is
        /// stored. Mapping is built lazily, so the id is in place before it is first read.
        /// </summary>
        public FixReportParamModel(IActivity activity, decimal mappingId)
            : this(activity)
        {
            _mappingId = mappingId;
        }
        /// <summary>
        /// The activity has to be a FixReportParamActivity, or the cast throws. EditMode is taken
        /// from the activity's WorkingMode.
        /// </summary>
        public FixReportParamModel(IActivity activity)
            : base(activity)
        {
            _activity = (FixReportParamActivity)activity;
            EditMode = _activity.WorkingMode;
        }
         

        /// <summary>
        /// Find is enabled only while editing is allowed and the request's application state id is
        /// 0.
        /// </summary>
        public bool IsFindEnabled
        {
            get
            {
                return IsEnabled && _doc.State.ApplicationStateID == 0;
            }
        }

        public bool IsReadOnly
        {

            get
            {
                return !IsCanEditObject;
            }
        }
        public bool IsSaveEnable
        {
            get
            {
                // Reading Request may build the request. Saving needs both edit rights and the
                // request's NeedToSave.
                return IsCanEditObject && Request.NeedToSave;
            }
        }

        private RBaseRequest _doc;
        /// <summary>
        /// Builds the request once, according to EditMode. Later reads return the cached _doc, or
        /// null if building it ended the activity.
        /// </summary>
        public RBaseRequest Request
        {
            get
            {
               
                    if (_doc == null)
                    {
                        switch (EditMode)
                        {
                            case ViewModelEditMode.Add:
                                {
                                    // The new request takes the mapping's ID and StructId, so this
                                    // branch also builds Mapping. OIDS comes from the script
                                    // state's EMID.
                                    _doc = new RBaseRequest();
                                    _doc.New = true;
                                    _doc.MappingId = this.Mapping.ID;
                                    _doc.StructId = this.Mapping.StructId;
                                    _doc.OIDS =  _activity.ScriptState.EMID;
                                    break;
                                }
							
                            default:
                                {
                                    // Every mode other than Add needs the activity's document id.
                                    // Without it the user is told, the activity ends and _doc
                                    // stays null.
                                    if (_activity.DocumentId != null)
                                    {
                                        _doc = new RBaseRequest(false) { ID = _activity.DocumentId.Value };
                                        // This goes through the property setter, so its validation
                                        // runs and the ID is written back into OIDB. _doc was
                                        // assigned on the line above, so the nested read of
                                        // Request returns it instead of re-entering this switch.
                                        SelectedExternalSystem = new RExternalSystem() { ID = _doc.OIDB.Value };
                                                          
                                        if (EditMode == ViewModelEditMode.Delete)
                                        {
                                            // Deletion is refused once the application state id is
                                            // above 1. The model then drops to View mode and keeps
                                            // the request.
                                            if (_doc.State.ApplicationStateID > 1)
                                            {
                                                MessageBox.Show("Удаление запрещено!", "Предупреждение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Information);
                                                EditMode = ViewModelEditMode.View;
                                                break;
                                            }
                                            else
                                            {
                                                // Deletes first, then closes the model, informs the
                                                // user and terminates. OnClose is overridden here
                                                // and reads Request, but _doc is already set, so the
                                                // switch is not entered again.
                                                delete();
                                                this.OnClose(); 
                                                MessageBox.Show("Запрос  удален!", "Информация", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Information);
                                                Activity.Terminate();
                                            }
                                            
                                        }
                                        
                                    }
                                    else
                                    {
                                        MessageBox.Show("Отсутствует идентификатор документа", "Информация", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Information);
                                        base.OnClose();
                                        Activity.Terminate();
                                       
                                    }
                                    break;
                                }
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
        /// Runs in its own transaction from the provider pool, begun with this model's script state
        /// and committed right away, separate from the model's save.
        /// </summary>
        protected void delete()
        {
            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                prov.BeginTransaction(this.ScriptState);
                _doc.Delete(prov);
                prov.Commit();
            }

        }

        public string DocStateName
        {
            get
            {
                return Request.State.Name;
            }
        }
        public DateTime? CompleteDate
        {
            get { return Request.FinishDate; }
            set
            {
                Request.FinishDate = value;
                RaisePropertyChanged("FinishDate");
            }
        }

        public string FilialName
        {
            get { return Request.Filial.Name; }
        }

        /// <summary>
        /// Identifying fields are editable only in Add mode.
        /// </summary>
        public bool IdentDataReadOnly
        {
            get { return !(EditMode == ViewModelEditMode.Add); }
        }


        /// <summary>
        /// Resolved from the service locator on first use and cached in messageBox.
        /// </summary>
        protected IMessageBoxService MessageBox
        {
            get
            {
                if (messageBox == null)
                {
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }
        private IMessageBoxService messageBox = null;

        /// <summary>
        /// Each read returns a new command that calls FindBank.
        /// </summary>
        public ICommand FindBankCommand
        {
            get
            {
                return new RDelegateCommand(() => {
                    this.FindBank();
                });
            }
        }
       
        /// <summary>
        /// The request is saved with the provider before the base save runs. Its ID is then copied
        /// into the activity's DocumentId.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {

            Request.Save(provider);
            base.VirtOnSave(provider, commandParam);
            _activity.DocumentId = Request.ID;
        }
        protected override void OnInitialize()
        {
            // Standard confirmation is switched on before base initialization. A RGeneralException
            // thrown during initialization is shown, added to the script state's errors and ends
            // the activity instead of propagating.
            UseStandardUserConfirmFramework = true;
            try
            {
                base.OnInitialize();
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }

        }



        /// <summary>
        /// On close the request ID goes back to the activity; reading Request here can build it if
        /// it was never read. Without a document id outside Add mode there is no request and no ID,
        /// and Request is not read, since that would show the missing-id message again.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            if (_doc != null || EditMode == ViewModelEditMode.Add || _activity.DocumentId != null)
                _activity.DocumentId = Request.ID;

        }
        protected override void OnValidate()
        {

            RErrorCollection errors = new RErrorCollection();
            // Adds an error when the start date is later than the finish date; equal dates pass.
            // If either date is null, the lifted comparison is false and no error is added.
            if (Request.StartDate > Request.FinishDate)
            {
                errors.Add(new RGeneralException("TEXT", "Дата регистрации не может быть больше даты исполнения"));
            }
            // The errors go to the collection that the OK command checks after validation.
            ErrorCollection.AddRange(errors);
            base.OnValidate();

        }

        protected override bool OnCanOkCommand(object param)
        {
            // OK needs a chosen external system and IsSaveEnable, which in turn needs edit rights
            // and NeedToSave.
            return (SelectedExternalSystem != null) && IsSaveEnable;
        }

        private void FindBank()
        {
            // Builds the named parameter list for the child operation: a report name, an
            // object-selection flag and a filter value of 3. It then starts the operation with
            // FindBank_Terminated as the callback.
            RNamedNullableValueListBase p = new RNamedNullableValueList();
            RNamedNullableValue newParam = new RNamedNullableValue("ИмяОтчета", new StringWrapper("RFMFindBank"));
            p.Add(newParam);
            newParam = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
            p.Add(newParam);
            newParam = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(3));
            p.Add(newParam);
                              
            StartChildOperation(TypicalOperationSystemName.RFMReestrObject, FindBank_Terminated, p);            
        }

        private void FindBank_Terminated(IActivity sender)
        {

            // Only a Finished result is used. Its value is converted to decimal and, when
            // positive, stored as the request's OIDB, with a change raised for FilialName. An
            // exception from the cast or the conversion is caught and ignored, so OIDB stays
            // unchanged.
            if (sender.Result.Status == ActivityResultStatus.Finished)
            {
                try
                {
                    decimal id = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (id > 0)
                    {
                        _doc.OIDB = id;
                        RaisePropertyChanged("FilialName");
                    }
                }
                catch
                {
                }
                
            }
        }
    }
}
