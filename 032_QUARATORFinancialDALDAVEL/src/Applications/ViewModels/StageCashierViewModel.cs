/*
 * Drives the cashier phase of a bank operation for a StageCashierActivity, on top of
 * RBaseEditablePhaseViewModel. OnInitialize calls LoadTreasures, which builds the treasure
 * turnovers through CreateTurnover and then calls DefKassaOperationCategory and LoadClientStatus;
 * it then calls LoadDocs to load the client source documents. DefKassaOperationCategory fills the
 * shared fields _first, _two, _change, _firstsum, _usersum and _userchange, which the cash-entry
 * properties, the sum labels and OnValidate all read, so it must run before any of them is used.
 * The user edits each turnover's composition through SelectedTurnover, the temptreasure draft and
 * the add and delete commands, or rejects the operation through a popup. VirtOnSave saves the
 * phase and then runs the financial control checks on the same provider.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.BankOperation;
using QUARATOR.Collection;
using QUARATOR.XamlControls;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Accounting;
using QUARATOR.Core.ControlPlugin;
using QUARATOR.Business.Document;
using QUARATOR.Payment;
using QUARATOR.ReportGeneration;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.BankOperation.DALDAVEL;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class StageCashierViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Starts true. The three popup setters set it to the opposite of their own value, so
        /// opening any popup disables the main form.
        /// </summary>
        private bool _Enabled = true;

        public bool Enabled
        {
            get { return _Enabled; }
            set 
            {
                _Enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// The constructor's activity argument cast to StageCashierActivity, kept so the code can
        /// reach NoTreasure, ViewOnly, NoActual, SwodWork and ReportName without casting again.
        /// </summary>
        private StageCashierActivity _activity;

        /// <summary>
        /// Starts as an empty turnover, so the sum and field-availability getters have an object to
        /// read before the user picks a row.
        /// </summary>
        private RTreasureTurnover _SelectedTurnover = new RTreasureTurnover();
        /// <summary>
        /// The cast throws InvalidCastException if the activity is not a StageCashierActivity, so
        /// this view model works only with that activity type.
        /// </summary>
        public StageCashierViewModel(IActivity activity)
            : base(activity)
        {
            _activity = (StageCashierActivity)activity;
        }

        /// <summary>
        /// The turnover whose composition is shown and edited. The value must not be null, because
        /// the setter reads its properties at once.
        /// </summary>
        public RTreasureTurnover SelectedTurnover 
        {
            get { return _SelectedTurnover; }
            set
            {
                _SelectedTurnover = value;
                // Fills the temptreasure draft with the selected turnover's context, so a treasure
                // added later through OkAddTreasure belongs to this turnover, operation and phase.
                temptreasure.ComplexTurnover = _SelectedTurnover.TreasureComplexTurnover;
                temptreasure.DebitCredit = _SelectedTurnover.IsDebit 
                    ? TreasureDebitCreditFlag.Debit 
                    : TreasureDebitCreditFlag.Credit;
                temptreasure.OperationID = ScriptState.OPID;
               temptreasure.PhaseID = ScriptState.PHID;
               temptreasure.State = _SelectedTurnover.TypicalTreasureState;
               temptreasure.TypicalTreasure = _SelectedTurnover.TypicalTreasure;
                // Both composition sums and the four field-availability flags depend on the
                // selected turnover, so they are all re-announced when it changes.
                TreasureListSumChanged();


               RaisePropertyChanged("SelectedTurnover");
               RaisePropertyChanged("IsSeriesField");
               RaisePropertyChanged("IsNumberField");
               RaisePropertyChanged("IsRangeFields");
               RaisePropertyChanged("IsCountField");
            }
        }

        /// <summary>
        /// Totals one sign of the selected turnover's TreasureList into s and returns s itself.
        /// Each read overwrites the same RSum object. Unit counts are summed when the typical
        /// treasure has a Unit and the turnover is not cash; otherwise money amounts are summed.
        /// Example: items of +100, +50 and -20 give 150 for positiv=true and 20 for positiv=false.
        /// </summary>
        private RSum CalculateListSum(RSum s, bool positiv)
        {
            // Reset first, because s is the cached field passed in by the getter and still holds
            // the previous total.
            s.Amount = 0;
            if (SelectedTurnover.TypicalTreasure != null)
            {
                // A typical treasure without its own currency is totalled in the resident
                // currency.
                s.Currency = SelectedTurnover.TypicalTreasure.Currency == null
                    ? RCurrency.ResidentCurrency
                    : SelectedTurnover.TypicalTreasure.Currency;


                bool CountUnit = SelectedTurnover.TypicalTreasure.Unit != null && !SelectedTurnover.IsCash;


                foreach (RTreasure t in SelectedTurnover.TreasureList)
                {
                    if (CountUnit)
                    {
                        if ((positiv && t.SignUnitCount > 0)
                            || (!positiv && t.SignUnitCount < 0))
                        {
                            // UnsignedCount is already positive, so it is added as it is. The sign
                            // is checked only through SignUnitCount.
                            s.Amount += t.UnsignedCount;
                        }
                    }

                    else
                    {
                        if ((t.TreasureSum.Amount > 0 && positiv) ||
                            (t.TreasureSum.Amount < 0 && !positiv))
                        {
                            // Negative sums are added by absolute value, so the negative total is
                            // reported as a positive number.
                            s.Amount += Math.Abs(t.TreasureSum.Amount.Value);
                        }
                    }
                }
            }
            else
            {
                // With no typical treasure the total stays 0 and is labelled in the resident
                // currency.
                s.Currency = RCurrency.ResidentCurrency;
            }

            return s;
        }

        /// <summary>
        /// Recalculated on every read. The returned object is the same _TreasureListSumPositiv
        /// instance each time, so a binding that holds it sees it change in place.
        /// </summary>
        public RSum TreasureListSumPositiv
        {
            get
            {
                return CalculateListSum(_TreasureListSumPositiv, true);
            }
        }

        public RSum TreasureListSumNegativ
        {
            get
            {
                return CalculateListSum(_TreasureListSumNegativ, false);
            }
        }

        private RSum _TreasureListSumPositiv = new RSum();
        private RSum _TreasureListSumNegativ = new RSum();

        /// <summary>
        /// Call this after every change to TreasureList or SelectedTurnover, so the bound totals
        /// are read again.
        /// </summary>
        public void TreasureListSumChanged()
        {
            RaisePropertyChanged("TreasureListSumPositiv");
            RaisePropertyChanged("TreasureListSumNegativ");
        }

        /// <summary>
        /// The row chosen in the composition grid. DelTreasure removes this item.
        /// </summary>
        public RTreasure SelectedTreasure
        { get; set; }

        //FLAGS
        public bool PrintBill
        {
            get
            {
                // True only when FLAGS is non-empty and its first character is "Y". An empty FLAGS
                // string gives false. FLAGS must not be null.
                if (SourceDocument.FLAGS.Length == 0
                    || SourceDocument.FLAGS.Substring(0, 1) != "Y")
                {
                    return false;
                }

                return true;
            }
        }

        //Проверка, на то,что это не клинт за бортом
        //заранее получить (может быть клиент выбран )
        public bool IsGoodClient
        {
            get
            {
                // Both a null id and an id of 0 count as no client.
                if (SourceDocument.SourceDocClientId == null
                    || SourceDocument.SourceDocClientId == 0)
                {
                    return false;
                }

                return true;
            }
        }

        //Доступность полей для редактирования

        public bool IsSeriesField
        {
            // The series field is editable only for a pieces-register turnover whose typical
            // treasure requires a series.
            get
            {
                if (SelectedTurnover == null)
                {
                    return false;
                }

                if (!SelectedTurnover.PiecesRegister 
                    || !SelectedTurnover.TypicalTreasure.IsSeriesRequired)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsCountField
        {
            // Count entry is off when each piece is registered with a series or a number, because
            // then the count comes from the individual entries. In every other case, including
            // non-pieces turnovers, count entry is on.
            get
            {
                if (SelectedTurnover == null)
                {
                    return false;
                }


                // TypicalTreasure is read only when PiecesRegister is true, because of the
                // short-circuit &&.
                if (SelectedTurnover.PiecesRegister
                    && (SelectedTurnover.TypicalTreasure.IsSeriesRequired
                    ||   SelectedTurnover.TypicalTreasure.IsNumberRequired))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsNumberField
        {
            get
            {
                if (SelectedTurnover == null)
                {
                    return false;
                }

                if (!SelectedTurnover.PiecesRegister || !SelectedTurnover.TypicalTreasure.IsNumberRequired)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsRangeFields
        {
            // Number ranges are editable for pieces-register turnovers whose typical treasure is
            // not counted by units.
            get
            {
                if (SelectedTurnover == null)
                {
                    return false;
                }

                if (!SelectedTurnover.PiecesRegister || SelectedTurnover.TypicalTreasure.IsUnit)
                {
                    return false;
                }

                return true;
            }
        }


        /// <summary>
        /// Returns the cash work mode of the script's department, as RBaseClientSourceDoc reports
        /// it.
        /// </summary>
        public decimal GetKassaWorkMode
        {
            get
            {
                return RBaseClientSourceDoc.GetCashWorkMode(ScriptState.Department);
            }
        }

        private RReportContext reportContext;
        /// <summary>
        /// Built once, on first read. The report name and the OPID and EMID parameters are fixed at
        /// that point.
        /// </summary>
        public RReportContext ReportContext
        {
            get
            {
                if (reportContext == null)
                {
                    reportContext = new RReportContext();

                    // A missing or failing ReportName on the activity is treated as an empty name,
                    // and the default report below is used instead.
                    try
                    {
                        reportContext.ReportName = ((StageCashierActivity)Activity).ReportName.Value;
                    }
                    catch (Exception e)
                    {
                        reportContext.ReportName = String.Empty;
                    }

                    if (reportContext.ReportName == String.Empty)
                    {
                        reportContext.ReportName = "KassaUchdocColl";
                    }


                    reportContext.ParameterList.Add(new NamedValue(ScriptState.OPID, "OPID"));
                    reportContext.ParameterList.Add(new NamedValue(ScriptState.EMID, "EMID"));

                    reportContext.ScriptState = ScriptState;
                }

                return reportContext;
            }
        }

        /// <summary>
        /// True when at least one cash turnover was loaded and NoTreasure is not set to 1; a null
        /// NoTreasure counts as not set. Example: 2 turnovers and NoTreasure null gives true;
        /// NoTreasure = 1 gives false. SaveKassaPhase uses this to decide whether to post treasure
        /// movements.
        /// </summary>
        public bool TreasuresWork
        {
            get
            {
                return _treasures.Count != 0 && ((!_activity.NoTreasure.IsNull && _activity.NoTreasure.Value != 1) || _activity.NoTreasure.IsNull);
            }
        }

        /// <summary>
        /// Read-only mode is on only when the activity's ViewOnly is set to exactly 1. OnInitialize
        /// makes sure the wrapper exists.
        /// </summary>
        public bool ViewOnly
        {
            get
            {
                return !_activity.ViewOnly.IsNull && _activity.ViewOnly.Value == 1;
            }
        }

        private bool _singleOperdoc;

        //Категория кассовой операции
        private KassaDocCategory _KassaOperationCategory;

        /// <summary>
        /// The category chosen by DefKassaOperationCategory. It selects labels, error texts,
        /// enablement and the POPTP parameter of LoadClientStatus.
        /// </summary>
        public KassaDocCategory KassaOperationCategory
        {
            get
            {
                return _KassaOperationCategory;
            }
        }

        //Статус клиента
        private string _OperationClientStatus = String.Empty;
        /// <summary>
        /// Filled by LoadClientStatus during LoadTreasures. Stays empty if loading stops before
        /// that point.
        /// </summary>
        public string OperationClientStatus
        {
            get
            {
                return _OperationClientStatus;
            }
        }

        /// <summary>
        /// The complex turnovers of the bank operation, loaded in LoadTreasures. SaveKassaPhase
        /// saves this list unless NoTreasure is 1.
        /// </summary>
        private RTreasureComplexTurnoverList _n08list;
        
        private List<RTreasureTurnover> _treasures;
        /// <summary>
        /// After LoadTreasures, this holds only the per-side, per-currency cash turnovers built by
        /// DefKassaOperationCategory, and OnValidate checks each of them.
        /// </summary>
        public List<RTreasureTurnover> Treasures
        {
            get
            {
                return _treasures;
            }
        }
        
        /// <summary>
        /// _first is the turnover the cashier settles first, _two the counter turnover whose amount
        /// seeds usersum, and _change the resident-currency turnover used for change.
        /// DefKassaOperationCategory sets all of them.
        /// </summary>
        private RTreasureTurnover _first;
        private RTreasureTurnover _two;
        private RTreasureTurnover _change;
        private RSum _firstsum;
        
        
        private bool _twokass;

        /// <summary>
        /// Set when one side carries two currencies. Usersum entry is then turned off, and the
        /// third-sum label shows the charge wording.
        /// </summary>
        private bool _ischarge;
        private RSum _userchange;

        public RSum firstsum
        {
            get { return _firstsum; }
        }
        
        /// <summary>
        /// The amount shown as change. In some cases this is the very RSum of the _change turnover,
        /// so the usersum setter writes into that turnover's amount.
        /// </summary>
        public RSum userchange
        {
            get { return _userchange; }
            private set
            {
                _userchange = value;
                RaisePropertyChanged("userchange");
            }
        }

        private RSum _usersum;

        public RSum Rusersum
        {
            get { return _usersum; }
        }
        
        /// <summary>
        /// The cash the cashier enters. Example: firstsum 970 and usersum 1000 give userchange 30
        /// and clear the error. An amount below firstsum adds an error, but only for
        /// KassaDocCategory.Прием and KassaDocCategory.Выдача. For other categories the error text
        /// is empty and no error is added.
        /// </summary>
        public decimal? usersum
        {
            get
            {
                return _usersum.Amount;
            }
            set
            {
                _usersum.Amount = value;
                if(value != null
                    && value >= firstsum.Amount)
                {
                    // This changes the Amount of the existing userchange object and does not
                    // replace it, so anything sharing that RSum sees the new value.
                    userchange.Amount = _usersum.Amount - firstsum.Amount;
                    RaisePropertyChanged("userchange");
                    RemoveError("usersum");
                }
                else
                {
                    // Only Прием and Выдача have an error text. Обмен and None leave the string
                    // empty, so the check below skips AddError.
                    string error = KassaOperationCategory == KassaDocCategory.Прием
                                ? "Принято наличных меньше расчитанного"
                               : KassaOperationCategory == KassaDocCategory.Выдача
                                ? "Выдано наличных меньше расчитанного"
                               : "";
                    if(error.Length != 0)
                    {
                        AddError("usersum", new RError("TEXT", error));
                    }
                }
                RaisePropertyChanged("usersum");
                RaisePropertyChanged("Rusersum");
            }
        }

        /// <summary>
        /// Cash entry is on only for KassaDocCategory.Выдача or Прием, outside view-only mode, and
        /// when no charge was detected.
        /// </summary>
        public bool usersumenabled
        {
            get
            {
                if (KassaOperationCategory == KassaDocCategory.Выдача ||
                    KassaOperationCategory == KassaDocCategory.Прием)
                {
                    if (!ViewOnly && !_ischarge)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool usersumenabledandout
        {
            get
            {
                return usersumenabled && KassaOperationCategory == KassaDocCategory.Выдача;
            }
        }

        /// <summary>
        /// True once DefKassaOperationCategory has set _first, which happens on all of its
        /// branches.
        /// </summary>
        public bool cashenabled
        {
            get { return _first != null; }
        }
        
        /// <summary>
        /// Label text for the first sum. It uses one wording for KassaDocCategory.Выдача and
        /// Инкасация and another for every other category.
        /// </summary>
        public string firstsumname
        {
            get
            {
                return (_KassaOperationCategory == KassaDocCategory.Выдача ||
                   _KassaOperationCategory == KassaDocCategory.Инкасация)
                       ? "Выдать"
                       : "Получить";
            }
        }

        public string twosumname
        {
            get
            {
                return _KassaOperationCategory == KassaDocCategory.Прием 
                    ? "Получено"
                    : _KassaOperationCategory == KassaDocCategory.Выдача
                    ? "Выдано"
                    : _KassaOperationCategory == KassaDocCategory.Обмен
                    ? "Выдать"
                    : "";
            }
        }

        /// <summary>
        /// Label text for the third sum. It depends on the category and, for Прием and Выдача, on
        /// whether a charge was detected. It is empty for categories not listed.
        /// </summary>
        public string threesumname
        {
            get
            {
                return _KassaOperationCategory == KassaDocCategory.Прием 
                    ? (_ischarge ? "Комиссия с клиента" : "Сдача клиенту")
                    : _KassaOperationCategory == KassaDocCategory.Выдача
                    ? (_ischarge ? "Валютная мелочь" : "Сдача в кассу")
                    : _KassaOperationCategory == KassaDocCategory.Обмен
                    ? "Валютная мелочь" : "";
            }
        }

        private RClientSourceDoc _doc;
        /// <summary>
        /// The document LoadDocs picks as the leading one. The client checks, flags, escort data
        /// and reject fields all read it.
        /// </summary>
        public RClientSourceDoc SourceDocument
        {
            get { return _doc; }
        }

        /// <summary>
        /// Empty when there is no escort document or no positive DocumentID. When the escort
        /// document's own name is empty, the getter returns the not-found message; otherwise it
        /// returns the name of its metadata object.
        /// </summary>
        public string EscortName
        {
            get
            {
                if (SourceDocument.EscortDocument == null)
                {
                    return String.Empty;
                }

                if (SourceDocument.DocumentID != null
                    && SourceDocument.DocumentID > 0)
                {
                    if (((IName)SourceDocument.EscortDocument).Name == String.Empty)
                    {
                        return "Документ не найден!"; 
                    }

                    return ((IName)SourceDocument.EscortDocument.MetadataObject).Name;
                    
                }

                return String.Empty;
            
            }
        }

        public IDocument EscortDocument
        {
            get
            {
                return SourceDocument.EscortDocument;
            }
        }

        public StageCashierActivity TempActivity
        {
            get
            {
                return _activity;
            }
        }

        //Причина отказа
        private bool _RejectReasonPopup;
        public bool RejectReasonPopup
        {
            get
            {
                return _RejectReasonPopup;
            }
            set
            {
                _RejectReasonPopup = value;
                Enabled = !value;
                RaisePropertyChanged("RejectReasonPopup");
            }
        }

        /// <summary>
        /// Reads the standard reject-reason collection on every access and keeps only the items
        /// whose ShortName is "Kassa".
        /// </summary>
        public List<RStandardCollectionItem> RejectReasons
        {
            get
            {
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.rctRejectReasonType).Cast<RStandardCollectionItem>().Where(t => t.ShortName == "Kassa").ToList();
            }
        }

        private RStandardCollectionItem _NewReason;
        public RStandardCollectionItem NewReason
        {
            get
            {
                return _NewReason;
            }
            set
            {
                _NewReason = value;
                RaisePropertyChanged("NewReason");
            }
        }

        private String _NewRejectComment;
        public String NewRejectComment
        {
            get
            {
                return _NewRejectComment;
            }
            set
            {
                _NewRejectComment = value;
                RaisePropertyChanged("NewRejectComment");
            }
        }

        private ICommand _RejectOk;
        public ICommand RejectOk
        {
            get
            {
                if (_RejectOk == null)
                {
                    _RejectOk = new RDelegateCommand(RejectOkCommand);
                }
                return _RejectOk;
            }
        }

        /// <summary>
        /// Writes the chosen reason and comment to every operation document's source document in
        /// one transaction. On success it replaces the script errors with USER_CANCEL and
        /// terminates the activity. On failure it rolls back and appends the exception's errors.
        /// The popup is already closed by then.
        /// </summary>
        public void RejectOkCommand()
        {
            SourceDocument.RejectReason = NewReason;
            SourceDocument.RejectComment = NewRejectComment;
            RejectReasonPopup = false;

            // The provider is locked for the whole transaction, so no other code that locks this
            // provider can use it in the meantime.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        // Writes to all documents, not only SourceDocument, so every source
                        // document of the operation carries the same reject reason.
                        foreach (ROperationDocument opd in ScriptState.OperationDocuments)
                        {
                            RClientSourceDoc doc = (RClientSourceDoc)opd.SourceDocument;
                            doc.RejectReason = NewReason;
                            doc.RejectComment = NewRejectComment;
                            doc.Save(provider);
                        }

                        provider.Commit();

                        ScriptState.ErrorCollection.Clear();
                        // Clear runs first, so USER_CANCEL is the only error the script sees when
                        // the activity ends.
                        ScriptState.ErrorCollection.Add(RError.USER_CANCEL);

                        _activity.Terminate();
                    }
                    catch (Exception e)
                    {
                        provider.Rollback();
                        ScriptState.ErrorCollection.AddRange(new RErrorCollection(e));
                    }
                }
            }
        }

        private ICommand _RejectCan;
        public ICommand RejectCancel
        {
            get
            {
                if (_RejectCan == null)
                {
                    _RejectCan = new RDelegateCommand(RejectCanCommand);
                }
                return _RejectCan;
            }
        }

        public void RejectCanCommand()
        {
            RejectReasonPopup = false;
        }


        //Просмотр купюр
        private bool _ViewNominalsPopup;
        /// <summary>
        /// Shows the banknote-breakdown popup. Opening it disables the main form through Enabled.
        /// </summary>
        public bool ViewNominalsPopup
        {
            get
            {
                return _ViewNominalsPopup;
            }
            set
            {
                _ViewNominalsPopup = value;
                Enabled = !value;
                RaisePropertyChanged("ViewNominalsPopup");
            }
        }

        private ICommand _ViewNominalsCan;
        public ICommand ViewNominalsCancel
        {
            get
            {
                if (_ViewNominalsCan == null)
                {
                    _ViewNominalsCan = new RDelegateCommand(ViewNominalsCanCommand);
                }
                return _ViewNominalsCan;
            }
        }

        public void ViewNominalsCanCommand()
        {
            ViewNominalsPopup = false;
        }

        private RReportContext _ViewNominalsReport;
        /// <summary>
        /// Built once, on first read, from firstsum. The amount in minimal units and the currency
        /// ID are the values firstsum has at that moment.
        /// </summary>
        public RReportContext ViewNominalsReport
        {
            get
            {
                if (_ViewNominalsReport == null)
                {
                    _ViewNominalsReport = new RReportContext();
                    _ViewNominalsReport.ReportName = "KassaViewNominals";

                    _ViewNominalsReport.ParameterList.Add(new NamedValue(firstsum.AmountInMinimalUnit, "PSUMM"));
                    _ViewNominalsReport.ParameterList.Add(new NamedValue(firstsum.Currency.ID, "PCURRENCY"));

                    _ViewNominalsReport.ScriptState = ScriptState;
                }
                return _ViewNominalsReport;
            }
        }

        //Добавление ценности
        private RTreasure _temptreasure;
        /// <summary>
        /// The draft treasure filled by the add popup. It is created lazily with New = true, so the
        /// getter never returns null. OkAddTreasure adds a clone of it, and the draft is kept for
        /// the next addition.
        /// </summary>
        public RTreasure temptreasure
        {
            get
            {
                if (_temptreasure == null)
                {
                    _temptreasure = new RTreasure();
                    _temptreasure.New = true;
                }
                return _temptreasure;
            }
            set
            {
                _temptreasure = value;
                RaisePropertyChanged("temptreasure");
            }
        }

        /// <summary>
        /// A null draft range maps to 0 for the binding. The setter always stores a non-null value.
        /// </summary>
        public Decimal LeftRange
        {
            get
            {
                if (temptreasure == null)
                {
                    return 0;
                }

                if (temptreasure.LeftRange == null)
                {
                    return 0;
                }

                return temptreasure.LeftRange.Value;
            }
            set
            {
                if (temptreasure == null)
                {
                    return;
                }

                temptreasure.LeftRange = value;
                RaisePropertyChanged("LeftRange");
            }
        }

        public Decimal RightRange
        {
            get
            {
                if (temptreasure == null)
                {
                    return 0;
                }

                if (temptreasure.RightRange == null)
                {
                    return 0;
                }

                return temptreasure.RightRange.Value;
            }
            set
            {
                if (temptreasure == null)
                {
                    return;
                }

                temptreasure.RightRange = value;
                RaisePropertyChanged("RightRange");
            }
        }

        private bool _AddNewTreasurePopup;
        public bool AddNewTreasurePopup
        {
            get
            {
                return _AddNewTreasurePopup;
            }
            set
            {
                _AddNewTreasurePopup = value;
                Enabled = !value;
                RaisePropertyChanged("AddNewTreasurePopup");
            }
        }

        private ICommand _CancelAddTreasureCommand;
        public ICommand CancelAddTreasureCommand
        {
            get
            {
                if (_CancelAddTreasureCommand == null)
                {
                    _CancelAddTreasureCommand = new RDelegateCommand(CancelAddTreasure);
                }
                return _CancelAddTreasureCommand;
            }
        }

        public void CancelAddTreasure()
        {
            AddNewTreasurePopup = false;
        }

        private ICommand _OkAddTreasureCommand;
        public ICommand OkAddTreasureCommand
        {
            get
            {
                if (_OkAddTreasureCommand == null)
                {
                    _OkAddTreasureCommand = new RDelegateCommand(OkAddTreasure);
                }
                return _OkAddTreasureCommand;
            }
        }

        /// <summary>
        /// Adds the validated draft to the selected turnover. For nominal-only turnovers, an entry
        /// with the same nominal ID and the same sign is merged. Example: an existing +5 of one
        /// nominal plus a new +3 of it becomes +8. In every other case a clone of the draft is
        /// appended.
        /// </summary>
        public void OkAddTreasure()
        {
            RTreasureTurnover t = SelectedTurnover;

            if (t != null && PopupValidate(temptreasure))
            {
                RTreasure n = (RTreasure)temptreasure.Clone();

                bool updated = false;
                if (t.NominalRegister && !t.PiecesRegister)
                {
                    foreach (RTreasure tr in t.TreasureList)
                    {
                        // The sign must match as well, so additions and removals of the same
                        // nominal stay separate entries.
                        if (tr.TypicalNominal.NominalID == n.TypicalNominal.NominalID
                            && tr.SignUnitCount == n.SignUnitCount)
                        {
                            tr.UnsignedCount += n.UnsignedCount;
                            updated = true;
                            break;
                        }
                    }
                }

                if (!updated)
                {
                    t.TreasureList.Add(n);
                }

                TreasureListSumChanged();
                AddNewTreasurePopup = false;
            }
        }

        /// <summary>
        /// Collects every failed rule before reporting, so the user sees all the missing fields at
        /// once. The rules follow the current IsCountField, IsNumberField, IsSeriesField and
        /// IsRangeFields flags. The range-order check runs only when both ends are set.
        /// </summary>
        public bool PopupValidate(RTreasure t)
        {
            RErrorCollection errors = new RErrorCollection();

            if (IsCountField && t.UnsignedCount == 0)
            {
                errors.Add(new RError("TEXT", "Не задано число купюр"));
            }

            if (IsNumberField)
            {
                if (t.LeftRange == null)
                {
                    errors.Add(new RError("TEXT", "Не задан номер ценности"));
                }
            }

            if (IsSeriesField && t.SeriesRange.Length == 0)
            {
                errors.Add(new RError("TEXT", "Не задана серия ценности"));
            }

            if (IsRangeFields)
            {
                if (t.LeftRange == null || t.RightRange == null)
                {
                    errors.Add(new RError("TEXT", "Не задан диапазон номеров"));
                }
            }
            if (IsRangeFields)
            {
                if (t.LeftRange != null && t.RightRange != null)
                {
                    if (t.LeftRange > t.RightRange)
                    {
                        errors.Add(new RError("TEXT", "Начало диапазона больше конца диапазона номеров"));
                    }
                }
            }
            // The nominal check reads the draft temptreasure, not the parameter t, and expects
            // TypicalNominal to be set.
            if (SelectedTurnover.NominalRegister
                && temptreasure.TypicalNominal.NominalID == 0)
            {
                errors.Add(new RError("TEXT", "Не задан номинал купюр"));
            }

            if (errors.Count == 0)
            {
                return true;
            }

            // The popup is closed while the error form is shown and is reopened afterwards.
            // Enabled follows through the AddNewTreasurePopup setter.
            AddNewTreasurePopup = false;
            REnvironment.Current.ValidateResultForm.ShowErrors(errors);
            AddNewTreasurePopup = true;
            return false;
        }

        //Причина отказа
        private ICommand _RejectCommand;
        public ICommand RejectCommand
        {
            get
            {
                if (_RejectCommand == null)
                {
                    _RejectCommand = new RDelegateCommand(Reject, CanReject);
                }
                return _RejectCommand;
            }
        }

        /// <summary>
        /// Opens the reject popup, pre-filled with the reason and comment already stored on the
        /// source document.
        /// </summary>
        public void Reject()
        {
            NewReason = SourceDocument.RejectReason;
            NewRejectComment = SourceDocument.RejectComment;
            RejectReasonPopup = true;
        }

        protected bool CanReject()
        {
            return true;
        }

        //Просмотр купюр
        private ICommand _ViewNominalsCommand;
        public ICommand ViewNominalsCommand
        {
            get
            {
                if (_ViewNominalsCommand == null)
                {
                    _ViewNominalsCommand = new RDelegateCommand(ViewNominals);
                }
                return _ViewNominalsCommand;
            }
        }

        internal IRSaveProvider pViewNominals;

        public void ViewNominals()
        {
            ViewNominalsPopup = true;
        }

        protected override void OnOkCommand(object param)
        {
            base.OnOkCommand(param);
        }

        /// <summary>
        /// The phase is saved first, and financial control runs after it against the same provider
        /// and transaction. Only then does the base save run. An exception from either step stops
        /// the base save.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            SaveKassaPhase(provider);
            ValidateFinancialControl(provider);
            base.VirtOnSave(provider, commandParam);
        }

        protected override void OnOkCommand()
        {
            ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));
        }

        /// <summary>
        /// Clears the collected errors so that USER_CANCEL is the only error reported when the
        /// window is closed.
        /// </summary>
        protected override void OnCloseCommand()
        {
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));

            base.OnCloseCommand();
        }

        /// <summary>
        /// OK is allowed only while there are no temporary errors, such as the usersum error added
        /// by its setter.
        /// </summary>
        protected override bool OnCanOkCommand(Object param)
        {
            if (GetTemporaryErrors.Count == 0)
            {
                return true;
            }

            return false;

        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand();
        }
        

        private ICommand _AddTreasureCommand;
        public ICommand AddTreasureCommand
        {
            get
            {
                if (_AddTreasureCommand == null)
                {
                    _AddTreasureCommand = new RDelegateCommand(AddTreasure);
                }
                return _AddTreasureCommand;
            }
        }

        /// <summary>
        /// Prepares the draft for a new entry with a count of 1. The sign is -1 when the listed
        /// composition already exceeds the turnover amount, otherwise +1. Example: amount 1000 and
        /// list sum 1200 give -1.
        /// </summary>
        public void AddTreasure()
        {
            RTreasureTurnover t = SelectedTurnover;

            if (t != null)
            {
                temptreasure.SignUnitCount = (SelectedTurnover.Amount.Amount < SelectedTurnover.CalculateTreasureListSum().Amount)
                    ? -1 : +1;

                temptreasure.UnsignedCount = 1;

                AddNewTreasurePopup = true;
            }
        }
        private ICommand _DelTreasureCommand;
        public ICommand DelTreasureCommand
        {
            get
            {
                if (_DelTreasureCommand == null)
                {
                    _DelTreasureCommand = new RDelegateCommand(DelTreasure);
                }
                return _DelTreasureCommand;
            }
        }

        /// <summary>
        /// Items created in this session (New) are simply dropped. Items that were already stored
        /// are flagged Deleted and kept in DeleteTreasureList, so saving the turnover can remove
        /// them.
        /// </summary>
        public void DelTreasure()
        {
            RTreasureTurnover t = SelectedTurnover;
            if (t != null && SelectedTreasure != null)
            {
                RTreasure n = SelectedTreasure;
                t.TreasureList.Remove(n);

                if (!n.New)
                {
                    n.Deleted = true;
                    t.DeleteTreasureList.Add(n);
                }
                TreasureListSumChanged();
            }
        }

        /// <summary>
        /// Order matters. LoadTreasures must come before LoadDocs, and LoadTreasures sets the
        /// category before loading the client status. Any RGeneralException raised here is shown,
        /// copied into the script errors, and ends the activity.
        /// </summary>
        protected override void OnInitialize()
        {
            UseStandardUserConfirmFramework = true;
            try
            {
                base.OnInitialize();

                // The code reads IsNull on these wrappers from here on, so empty wrappers replace
                // any missing ones.
                if (_activity.NoTreasure == null)
                {
                    _activity.NoTreasure = new NumberWrapper();
                }

                if (_activity.ViewOnly == null)
                {
                    _activity.ViewOnly = new NumberWrapper();
                }

                int c = ScriptState.OperationDocuments.Count;

                // An operation without documents cannot be processed, so the R0162 warning is
                // raised with the operation id.
                if (c == 0)
                {
                    throw new RGeneralException(new RWarning("R0162", ScriptState.OPID.ToString()));
                }
                _singleOperdoc = c == 1;
                LoadTreasures();
                LoadDocs();
            }
            catch (RGeneralException e)
            {
                ShowErrors(e.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
                return;
            }
        }

        /// <summary>
        /// Loads every operation document's source document and attaches it to its document. The
        /// leading document is the first one, unless a later document's client has a non-empty
        /// NAMF, in which case the last such document wins. Example: A without NAMF, then B and C
        /// with it, selects C.
        /// </summary>
        private void LoadDocs()
        {
            decimal? ruledoc = null;
            foreach (ROperationDocument opd in ScriptState.OperationDocuments)
            {
                RClientSourceDoc doc = new RClientSourceDoc(opd.SourceDocumentID);
                doc.Load();
                if (!ruledoc.HasValue) { ruledoc = opd.ID; }
                if (doc.Client.NAMF.Length > 0) { ruledoc = opd.ID; }
                opd.SourceDocument = doc;
            }
            // ruledoc is always set here because OnInitialize rejects an empty document list, so
            // Value and [0] find a match.
            ROperationDocument opdd= ScriptState.OperationDocuments.Cast<ROperationDocument>().Where(t => t.ID == ruledoc.Value).ToList()[0];
            _doc = (RClientSourceDoc)opdd.SourceDocument;

        }

        /// <summary>
        /// Adds a clone of the turnover to _treasures, after filling its storage place and register
        /// flags from CheckTreasureAdapter when the adapter returns TRNU or TRNM. The same adapter
        /// object is reused for every turnover.
        /// </summary>
        private void CreateTurnover(IRSaveProvider p, RTreasureTurnover to, RUser emid, CheckTreasureAdapter cta)
        {
            if (to.Amount != null && (to.Amount.Amount != null || to.Amount.Amount != 0))
            {
                cta.TRID = to.TypicalTreasure.ID;

                if (to.TypicalTreasureState != null
                    && to.TypicalTreasureState.TypicalState != null)
                {
                    cta.TRST = to.TypicalTreasureState.TypicalState.StateID;
                    cta.Execute(p);
                }
                else
                {
                    // With no typical state the adapter does not run, and its TRNU and TRNM are
                    // cleared. Results left from an earlier turnover's Execute are therefore not
                    // applied to this one.
                    cta.TRNU = null;
                    cta.TRNM = null;
                }

                if (cta.TRNU != null || cta.TRNM != null)
                {
                    to.TreasureStoringPlace = emid;
                    to.PiecesRegister = cta.is_pieces;
                    to.NominalRegister = cta.is_nominal;
                }

                to.NoAccounting = false;
                RTreasureTurnover ttl = (RTreasureTurnover)to.Clone();
                _treasures.Add(ttl);
            }
        }

        /// <summary>
        /// Loads the operation's complex turnovers, builds the cash turnover list, sets the
        /// category and loads the client status, all with one pooled provider under its lock.
        /// </summary>
        private void LoadTreasures()
        {
            using (IRSaveProvider p = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (p)
                {
                    RUser emid = ScriptState.User as RUser;
                    CheckTreasureAdapter cta = new CheckTreasureAdapter();
                    cta.MBID = emid.ID;
                    cta.MBST = emid.TypeID;

                    _n08list = new RTreasureComplexTurnoverList(ScriptState.BankOperation, null);

                    _n08list.Load(p);

                    if (_n08list.Count == 0)
                    {
                        string errcode = "Отсутствуют обороты по ценности!";

                        // An empty turnover list is fatal unless NoTreasure is 1. In that case a
                        // virtual load runs inside a transaction that is then rolled back, so
                        // nothing it writes persists.
                        if (_activity.NoTreasure.IsNull || _activity.NoTreasure.Value != 1)
                        {
                            throw new RGeneralException("D0001", errcode);
                        }
                        _n08list.Virtual = 1;
                        p.BeginTransaction(ScriptState);
                        _n08list.Load(p);
                        p.Rollback();
                    }

                    // This check catches a virtual load that also returned nothing.
                    if (_n08list.Count == 0)
                    {
                        throw new RGeneralException("D0001", "В операции отсутствуют обороты по кассовым счетам!");
                    }

                    _treasures = new List<RTreasureTurnover>();

                    foreach (RTreasureComplexTurnover t in _n08list)
                    {
                        CreateTurnover(p, t.DebitTreasureTurnover, emid, cta);
                        CreateTurnover(p, t.CreditTreasureTurnover, emid, cta);
                    }

                    // This must come after every CreateTurnover call, because it regroups
                    // _treasures and replaces it.
                    DefKassaOperationCategory();

                    // This must come after DefKassaOperationCategory, because the category is sent
                    // to the status procedure as POPTP.
                    _OperationClientStatus = LoadClientStatus(p);
                }

                _treasures = _treasures.Cast<RTreasureTurnover>().Where(t => t.NoAccounting == false).ToList();

            }
        }

        /// <summary>
        /// Keeps only turnovers whose typical treasure has category ID 1, groups them by side, then
        /// sums each currency into the first turnover of that currency. Example: two credit
        /// turnovers of 100 and 50 minimal units in the same currency become one entry of 150. The
        /// number of sides (c) and entries (tl) then decide the category and the cash fields.
        /// </summary>
        private void DefKassaOperationCategory()
        {
            List<RTreasureTurnover> tl = new List<RTreasureTurnover>();

            var dc = (from t in _treasures.Cast<RTreasureTurnover>()
                      where t.TypicalTreasure.Category.ID == 1
                      group t by t.IsDebit).ToList();

            int c = dc.Count();
            RTreasureTurnover tr, tm, ts = null;
            foreach (var g in dc)
            {
                var cr = from t in g.Cast<RTreasureTurnover>()
                         group t by t.Amount.Currency.ID;
                foreach (var r in cr)
                {
                    tr = r.First();
                    // This overwrites the amount of an existing turnover object, so that
                    // turnover's Amount now holds the total for its currency.
                    tr.Amount.AmountInMinimalUnit = r.Sum(t => t.Amount.AmountInMinimalUnit);
                    tl.Add(tr);
                }
            }
            // One side only. The turnover is KassaDocCategory.Выдача when it is a debit and Прием
            // when it is a credit. Two entries on that side mean a foreign amount plus a
            // resident-currency charge.
            if (c == 1)
            {
                if (tl.Count() == 2)
                {
                    ts= tl.Cast<RTreasureTurnover>().Where(t => t.Amount.Currency != RCurrency.ResidentCurrency).First();
                    // userchange shares the change turnover's RSum, so later edits through the
                    // usersum setter change that turnover's amount.
                    _change = tl.Cast<RTreasureTurnover>().Where(t => t.Amount.Currency == RCurrency.ResidentCurrency).First();
                    _userchange = _change.Amount;
                    _ischarge = true;
                    _first = ts;
                    _two = ts;
                    _firstsum = _first.Amount;
                    _usersum = _firstsum.Clone() as RSum;
                }
                else
                {
                    _ischarge = false;
                    ts = tl.Cast<RTreasureTurnover>().First();
                    _first = ts;
                    _two = ts;
                    _firstsum = _first.Amount;
                    _userchange = _firstsum.Clone() as RSum;
                    _usersum = _firstsum.Clone() as RSum;
                    // This goes through the setter. With usersum equal to firstsum, userchange
                    // becomes 0 and any usersum error is removed.
                    usersum = firstsum.Amount;
                }

                _KassaOperationCategory = ts.IsDebit ? KassaDocCategory.Выдача : KassaDocCategory.Прием;

            }
            else if (c == 2)
            {
                _ischarge = false;
                // обмен
                _KassaOperationCategory = KassaDocCategory.Обмен;

                int cur = tl.Cast<RTreasureTurnover>().Count();

                tm = tl.Cast<RTreasureTurnover>().Where(t => !t.IsDebit).First();

                // With exactly two entries there is no resident change line, so userchange starts
                // as a zero sum in the currency of _first.
                if (cur == 2)
                {
                    ts = tl.Cast<RTreasureTurnover>().Where(t => t.IsDebit).First();
                    _userchange = tm.Amount.Clone() as RSum;
                    _userchange.Amount = 0;
                }
                else
                {
                    // With more entries the debit side holds a foreign amount and a
                    // resident-currency change line. Each is found by its currency.
                    ts = tl.Cast<RTreasureTurnover>().Where(t => t.IsDebit 
                        && t.Amount.Currency != RCurrency.ResidentCurrency).First();

                    _change = tl.Cast<RTreasureTurnover>().Where(t => t.IsDebit
                        && t.Amount.Currency == RCurrency.ResidentCurrency).First();

                    _userchange = _change.Amount;
                }
                _first = tm;
                _two = ts;
                _firstsum = _first.Amount;
                _usersum = _two.Amount.Clone() as RSum;
            }
            else
            {
                _ischarge = false;
                _KassaOperationCategory = KassaDocCategory.None;
                // The fallback uses an empty turnover, whose amount may be null. An empty sum is
                // used in that case, so the usersum setter always has objects to work on.
                ts = new RTreasureTurnover();
                _first = ts;
                _two = ts;
                _change = ts;
                _firstsum = _first.Amount ?? new RSum();
                _userchange = _firstsum == null ? null : _firstsum.Clone() as RSum;
                _usersum = _firstsum == null ? null : _firstsum.Clone() as RSum;
                usersum = _firstsum == null ? 0 : firstsum.Amount;
            }

            // From here on Treasures holds only these aggregated cash entries, one per side and
            // currency.
            _treasures = tl;
        }

        //Загрузка статуса клиента
        private string LoadClientStatus(IRSaveProvider p)
        {
            // The status procedure gets the first document's id, the primary object's id when that
            // object's type inherits from the client type (otherwise null), and the category as an
            // integer.
            ClientStatusAdapter cta = new ClientStatusAdapter();

            if (_activity.ScriptState.OperationDocuments.Count == 0)
            {
                cta.PAGID = null;
                cta.PSEID = null;
            }
            else
            {
                ROperationDocument doc = _activity.ScriptState.OperationDocuments[0] as ROperationDocument;
                cta.PSEID = doc.ID;
                IType propertyTypeDeclaration = RTypePull.GetMetadataType(RObjectStandardTypes.ClientType);
                IType type = RTypePull.GetTypeDeclaration(doc.PrimaryObjectTypeID);
                cta.PAGID = type.IsInheritsFrom(propertyTypeDeclaration)
                    ? doc.PrimaryObjectID
                    : (decimal?)null;
            }

            cta.POPTP = Convert.ToInt32(KassaOperationCategory);

            try
            {
                cta.Execute(p);
            }
            catch (Exception e)
            {
                throw e;
            }
            return cta.RetValue;
        }

        /// <summary>
        /// Saves the turnovers unless NoTreasure is 1. It then saves every document with its reject
        /// data cleared, moves the primary and secondary objects to the current employee, completes
        /// the element and posts accounting. Treasure movements follow when TreasuresWork is true.
        /// Warning-only failures are collected and raised together at the end; other failures are
        /// rethrown at once.
        /// </summary>
        private void SaveKassaPhase(IRSaveProvider p)
        {
            RErrorCollection errorCollection = new RErrorCollection();
            if (_activity.NoTreasure.IsNull || _activity.NoTreasure.Value != 1)
            {
                try
                {
                    _n08list.Save(p);
                }
                catch (RGeneralException e)
                {
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errorCollection.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }


            try
            {
                ROperationDocument opdoc = (ROperationDocument)ScriptState.OperationDocuments[0];
                decimal emid = _activity.ScriptState.EMID;

                decimal oldowid = _activity.ScriptState.OWID;

                // Both flags come from the first document and apply to all documents. primary is
                // true when its primary object is 0. second is true when its secondary object is 0
                // or primary is false.
                bool primary = (opdoc.PrimaryObjectID == 0);
                bool second = ((opdoc.SecondaryObjectID == 0) || !primary);
                foreach (ROperationDocument opd in ScriptState.OperationDocuments)
                {
                    RClientSourceDoc doc = (RClientSourceDoc)opd.SourceDocument;
                    doc.RejectReason = null;
                    doc.RejectComment = null;

                    //Сохраним документ
                    doc.Save(p);

                    if (primary)
                    {
                        // The previous object reference is stored as "baseType;id;division" in the
                        // #OLDDCID parameter before the primary object is replaced with the
                        // employee.
                        IBankOperationParameter o_ldsrc = opd.CreateOperationParameter(TypeOfParameter.Function,
                                                                                       "#OLDDCID",
                                                                                       opd.PrimaryObjectBaseTypeID +
                                                                                       ";" +
                                                                                       opd.PrimaryObjectID + ";" +
                                                                                       opd.PrimaryObjectDivisionID);
                        o_ldsrc.Save(p);

                        opd.PrimaryObjectBaseTypeID = (long)RObjectStandardTypes.Employee;
                        opd.PrimaryObjectID = emid;
                        opd.PrimaryObjectDivisionID = oldowid;

                    }

                    if (second)
                    {
                        IBankOperationParameter os_ldsrc = opd.CreateOperationParameter(TypeOfParameter.Function,
                                                                                       "#OLDSDID",
                                                                                       opd.SecondaryObjectBaseTypeID +
                                                                                       ";" +
                                                                                       opd.SecondaryObjectID + ";" +
                                                                                       opd.SecondaryObjectDivisionID);
                        os_ldsrc.Save(p);
                        opd.SecondaryObjectBaseTypeID = (long)RObjectStandardTypes.Employee;
                        opd.SecondaryObjectID = emid;
                        opd.SecondaryObjectDivisionID = oldowid;
                    }
                    //сохраним "кассовый" документ
                    opd.Save(p);

                    //выполняем фазу
                    opd.CompleteElement(p);

                    //Делаем движение по счетам
                    if (_activity.NoActual.IsNull
                        || (!_activity.NoActual.IsNull && _activity.NoActual.Value.GetValueOrDefault() != 1))
                    {
                        // Posting is skipped only when NoActual is exactly 1. SwodWork defaults to
                        // 1 when it is not set.
                        RAccountingProcess.Actual(p, opd, _activity.ScriptState.OPID,
                            _activity.SwodWork.IsNull ? 1 : _activity.SwodWork.Value.Value);
                    }
                }
            }
            catch (RGeneralException e)
            {
                // The try encloses the whole document loop, so any RGeneralException, even one
                // holding only warnings, ends processing of the remaining documents.
                if (e.ErrorCollection.ContainsOnlyWarnings)
                {
                    errorCollection.AddRange(e.ErrorCollection);
                }
                else
                {
                    throw e;
                }
            }
            

            

            //Движение по ценностям
            if (TreasuresWork)
            {
                try
                {
                    RAccountingProcess.TreasureActual(p, _activity.ScriptState.OPID);
                }
                catch (RGeneralException e)
                {
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errorCollection.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            // Warnings from every step come back to the caller as one exception, raised only after
            // all the steps have run.
            if (errorCollection.Count > 0)
            {
                throw new RGeneralException(errorCollection);
            }
        }

        /// <summary>
        /// Each cash turnover must match its composition: by unit count when TreasureUnitCount is
        /// non-zero, otherwise by amount when the amount is non-zero. Count-only turnovers are
        /// skipped. A turnover with neither value is reported as an incorrect record.
        /// </summary>
        protected override void OnValidate(object param)
        {
            base.OnValidate(param);

            // валидация соответствия состава ценностей
            foreach (RTreasureTurnover t in Treasures)
            {
                if (t.IsCountOnly) { continue; }
                if (t.TreasureUnitCount != null
                    && t.TreasureUnitCount.Value != 0)
                {
                    if (t.TreasureUnitCount.Value == t.CalculateTreasureListCount())
                    {
                        continue;
                    }
                    else
                    {
                        SetError("TEXT", "Некорректный состав  ценности " + t.TypicalTreasure.Name);
                        continue;
                    }
                }
                if (t.Amount != null
                    && t.Amount.AmountInMinimalUnit != null
                    && t.Amount.AmountInMinimalUnit != 0)
                {
                    if (t.Amount.Amount == t.CalculateTreasureListSum().Amount)
                    {
                        continue;
                    }
                    else
                    {
                        SetError("TEXT", "Некорректный состав  ценности " + t.TypicalTreasure.Name);
                        continue;
                    }
                }
                SetError("TEXT", "Некорректная запись о ценности " + t.TypicalTreasure.Name);
            }

            // валидация суммы ценностей в принятом и выданном составе ценностей
            if (_first != null && !_first.IsCountOnly)
            {
                // Only the positive entries of _first are summed and compared with usersum.
                // Example: entries of 500, 500 and -30 against usersum 1000 pass.
                decimal? summ = 0;

                foreach (RTreasure tr in _first.TreasureList)
                {
                    if (tr.TreasureSum.Amount > 0)
                    {
                        summ += tr.TreasureSum.Amount;
                    }
                }

                if (usersum != summ)
                {
                    // The message names issued cash for a debit _first and received cash for a
                    // credit one.
                    if (_first.IsDebit)
                    {
                        SetError("TEXT", "Несоответствие выданной суммы и состава выданной наличности");
                    }
                    else
                    {
                        SetError("TEXT", "Несоответствие принятой суммы и состава принятой наличности");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the financial control service for each operation document. Error strings it returns
        /// and RGeneralExceptions it throws are both collected, so every document is checked before
        /// one combined exception is raised.
        /// </summary>
        private void ValidateFinancialControl(IRSaveProvider p)
        {
            RErrorCollection errorCollection = new RErrorCollection();
            foreach (ROperationDocument opd in _activity.ScriptState.OperationDocuments)
            {
                try
                {
                    RFinancialControlValidationService fcs = new RFinancialControlValidationService(opd);
                    fcs.Execute(p);

                    if (!String.IsNullOrEmpty(fcs.Errors))
                    {
                        RErrorCollection errors = new RErrorCollection(fcs.Errors, fcs.ErrorParameters);
                        errorCollection.AddRange(errors);
                    }
                }
                catch (RGeneralException e)
                {
                    errorCollection.AddRange(e.ErrorCollection);
                }
            }

            if (errorCollection.Count > 0)
            {
                throw new RGeneralException(errorCollection);
            }
        }
    }
}
