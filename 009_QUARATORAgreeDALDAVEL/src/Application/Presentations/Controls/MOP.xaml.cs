/*
 * Edits a payment-schema object for a given script state inside a WPF control. The control has two
 * dependency properties, MopShema and ScriptState. Their coercion callbacks copy each non-null
 * value into a private field. Once both fields are set, the schema is loaded if needed and a fresh
 * nested MOPViewModel is assigned to MopDataContext. The inner content uses the control itself as
 * its DataContext, so its bindings reach that view model. The view model wraps the schema: it
 * exposes lookup lists, a filtered view of payment conditions, add and remove commands shown as
 * toolbar items, and a calculate command that sends the agreement ID, fix date and function text
 * to a service and displays the returned sum. Many setters also raise change notifications for
 * dependent properties, such as AvailableCalculateBtn and the column headers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// Interaction logic for MOP.xaml
    /// </summary>
    public partial class MOP : RObservableContentControl
    {
        /// <summary>
        ///  Схема МОП
        /// </summary>
        public QUARATOR.Business.Agree.RMOPSchema MopShema
        {
            get
            {
                // Reads the dependency property value; the view model is built from the u_mopShema
                // copy stored by the coercion callback, not from this getter.
                return (QUARATOR.Business.Agree.RMOPSchema)GetValue(MopShemaProperty);
            }
            set
            {
                SetValue(MopShemaProperty, value);
            }
        }

        /// <summary>
        /// Filled only by the coercion callbacks and only with non-null values, so setting either
        /// property to null leaves the last non-null value in these fields.
        /// </summary>
        private RMOPSchema u_mopShema;
        private IScriptState u_ScriptState;

        /// <summary>
        /// The coercion callback acts as a set hook: it stores the schema and starts
        /// initialisation, then returns the value unchanged so the property keeps what was
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty MopShemaProperty = DependencyProperty.Register("MopShema", typeof(RMOPSchema), typeof(MOP), new FrameworkPropertyMetadata { CoerceValueCallback = pr_mopShemaSet });
        /// <summary>
        /// Defaults to false; this code-behind only exposes it through the OnlyViewMode wrapper.
        /// </summary>
        public static readonly DependencyProperty OnlyViewModeProperty = DependencyProperty.Register("OnlyViewMode", typeof(bool), typeof(MOP), new FrameworkPropertyMetadata { DefaultValue = false });
        public static readonly DependencyProperty ScriptStateProperty = DependencyProperty.Register("ScriptState", typeof(IScriptState), typeof(MOP), new FrameworkPropertyMetadata { CoerceValueCallback = pr_ScriptStateSet });

        /// <summary>
        /// Stores a non-null schema and calls initialisation, which does nothing until ScriptState
        /// is also set, so the two properties can arrive in either order.
        /// </summary>
        private static object pr_mopShemaSet(DependencyObject d, object value)
        {
            MOP obj = d as MOP;
            if (obj != null)
            {
                QUARATOR.Business.Agree.RMOPSchema mopShema = value as QUARATOR.Business.Agree.RMOPSchema;
                if (mopShema != null)
                {
                    obj.u_mopShema = mopShema;
                    obj.pr_iitialiseMopSchema();
                }
            }
            return value;
        }

        /// <summary>
        /// Mirrors pr_mopShemaSet for the script state; whichever of the two properties arrives
        /// second causes the view model to be built.
        /// </summary>
        private static object pr_ScriptStateSet(DependencyObject d, object value)
        {
            MOP obj = d as MOP;
            if (obj != null)
            {
                IScriptState scriptState = value as IScriptState;
                if (scriptState != null)
                {
                    obj.u_ScriptState = scriptState;
                    obj.pr_iitialiseMopSchema();
                }
            }
            return value;
        }

        public bool OnlyViewMode
        {
            get
            {
                return (bool)GetValue(OnlyViewModeProperty);
            }
            set
            {
                SetValue(OnlyViewModeProperty, value);
            }
        }

        public IScriptState ScriptState
        {
            get
            {
                return ScriptStateProperty != null ? (IScriptState)GetValue(ScriptStateProperty) : null;
            }
            set { SetValue(ScriptStateProperty, value); }
        }

        
        private MOPViewModel mopDataContext;
        /// <summary>
        /// On first read, this builds a view model from the cached fields if both are present, and
        /// otherwise returns null. The setter raises a change notification so that bindings pick up
        /// each replacement made by pr_iitialiseMopSchema.
        /// </summary>
        public MOPViewModel MopDataContext
        {
            get
            {
                if (null == mopDataContext)
                {
                    if (null != u_mopShema && null != u_ScriptState)
                    {
                        mopDataContext = new MOPViewModel(u_mopShema, u_ScriptState);
                    }
                }
                return mopDataContext;
            }
            set
            {
                mopDataContext = value;
                RaisePropertyChanged(() => MopDataContext);
            }
        }

        public MOP()
        {
            // Must run before the next line, because _innerContent is created from the XAML here.
            InitializeComponent();
            _innerContent.DataContext = this;
        }

        /// <summary>
        /// Runs on every non-null set of either property once both fields are present, and each run
        /// replaces MopDataContext with a new view model. Values held only in the old view model,
        /// such as AgreeID, FixDate and MopCalculatedSum, are therefore dropped. Load is called
        /// only when IsLoad is false. An RGeneralException from loading or construction leaves the
        /// previous MopDataContext in place.
        /// </summary>
        private void pr_iitialiseMopSchema()
        {
            try
            {
                if (null != u_mopShema && null != u_ScriptState)
                {
                    if (!u_mopShema.IsLoad)
                    {
                        u_mopShema.Load();
                    }
                    MopDataContext = new MOPViewModel(u_mopShema, u_ScriptState);
                }
            }
            catch (RGeneralException)
            {

            }
        }

        #region MOPViewModel
        /// <summary>
        /// Binding surface over one RMOPSchema; most properties read and write the schema directly,
        /// so edits land in the schema object itself.
        /// </summary>
        public class MOPViewModel : RValidateableObject
        {
            RMOPSchema u_mopSchema;
            public RMOPSchema MOPSchema
            {
                get { return u_mopSchema; }
                set
                {
                    u_mopSchema = value;
                    RaisePropertyChanged(() => MOPSchema);
                }
            }


            /// <summary>
            /// FixDate starts at the script state's ODDT. MOPAdditionalConditionsAvailable is
            /// assigned only when a consistance item exists: true for StringID "0", otherwise
            /// false. Through its setter, false writes "0" into schema entry "1". The function flag
            /// is written to the field, not the property, so an empty function is not cleared again
            /// and the agreement fields are not reset.
            /// </summary>
            public MOPViewModel(RMOPSchema mopSchema, IScriptState scriptState)
            {
                MOPSchema = mopSchema;
                ScriptState = scriptState;
                FixDate = scriptState.ODDT;
                if (null != MOPSchema.MOPConsistance)
                    MOPAdditionalConditionsAvailable = MOPSchema.MOPConsistance.StringID == "0";
                b_mopFunctionIsEnabled = !string.IsNullOrEmpty(MOPSchema.MOPFunctuon);
            }

            /// <summary>
            /// Kept so that disabling the function can reset FixDate back to ODDT.
            /// </summary>
            IScriptState ScriptState { get; set; }


            ICurrencyCollection col_curCollection;
            /// <summary>
            /// Fetched from RCurrencyCollection on first read and reused afterwards.
            /// </summary>
            public ICurrencyCollection CurrencyCollection
            {
                get
                {
                    if (null == col_curCollection)
                        col_curCollection = RCurrencyCollection.CurrencyServicingCollection;
                    return col_curCollection;
                }
            }


            List<IStandardCollectionItem> col_mopBasesumCol;
            /// <summary>
            /// Filters the MOPParameters standard collection to items with ID 1;
            /// MOPConsistanceCollection below takes ID 2 from the same source, and each list is
            /// built once.
            /// </summary>
            public List<IStandardCollectionItem> MOPBaseSumCollection
            {
                get
                {
                    if (null == col_mopBasesumCol)
                    {
                        col_mopBasesumCol = RStandardCollectionPull.GetStandardCollection(
                            RStandardCollectionTypes.MOPParameters).Where(itm => itm.ID == 1).ToList();
                    }
                    return col_mopBasesumCol;
                }
            }

            List<IStandardCollectionItem> col_mopConsitanceCol;
            public List<IStandardCollectionItem> MOPConsistanceCollection
            {
                get
                {
                    if (null == col_mopConsitanceCol)
                    {
                        col_mopConsitanceCol = RStandardCollectionPull.GetStandardCollection(
                            RStandardCollectionTypes.MOPParameters).Where(itm => itm.ID == 2).ToList();
                    }
                    return col_mopConsitanceCol;
                }
            }
            /// <summary>
            /// The attribute marks this property for validation, and VirtCheckValue reports an
            /// error under this name when it is null. The setter recomputes
            /// MOPAdditionalConditionsAvailable before notifying, so a non-"0" choice resets entry
            /// "1" to "0" first.
            /// </summary>
            [RValidateProperty()]
            public IStandardCollectionItem MOPConsistance
            {
                get
                {
                    return MOPSchema.MOPConsistance;
                }
                set
                {
                    MOPSchema.MOPConsistance = value;
                    MOPAdditionalConditionsAvailable = MOPSchema.MOPConsistance.StringID == "0";
                    RaisePropertyChanged(() => AdditionalConstritsAreAvailable);
                    RaisePropertyChanged(() => MOPConsistance);
                }
            }

            /// <summary>
            /// Требуется ли отображать доп. ограничения
            /// </summary>
            public bool AdditionalConstritsAreAvailable
            {
                // Computed from the schema on every read, unlike the stored
                // MOPAdditionalConditionsAvailable flag; the two agree only while both follow the
                // same consistance value.
                get
                {
                    if (null != MOPSchema && MOPSchema.MOPConsistance.StringID == "0")
                        return true;
                    return false;
                }
            }


            bool b_mopFunctionIsEnabled;
            public bool MOPFunctionIsEnabled
            {
                get
                {
                    return b_mopFunctionIsEnabled;
                }
                // Turning the function off clears the schema's function text and resets the other
                // fields. AgreeID becomes 0, which the getter treats as unset and refills from the
                // schema: if the schema holds 15 and the user typed 20, the next read gives 15.
                // FixDate goes back to ODDT and the sum to 0. Turning it on only sets the flag.
                set
                {
                    if (!value)
                    {
                        MOPSchema.MOPFunctuon = string.Empty;
                        AgreeID = 0;
                        FixDate = ScriptState.ODDT;
                        MopCalculatedSum = 0;
                    }
                    b_mopFunctionIsEnabled = value;
                    RaisePropertyChanged(() => MOPFunctionIsEnabled);
                }
            }

            decimal d_agreeId;
            /// <summary>
            /// Zero means "not set": the getter then copies AgreementID from the schema and caches
            /// it. The setter changes only this view model, not the schema, and notifies
            /// AvailableCalculateBtn because that property depends on this value.
            /// </summary>
            public decimal AgreeID
            {
                get
                {
                    if (d_agreeId == 0)
                    {
                        d_agreeId = MOPSchema.AgreementID;
                    }
                    return d_agreeId;
                }
                set
                {
                    d_agreeId = value;
                    RaisePropertyChanged(() => AgreeID);
                    RaisePropertyChanged(() => AvailableCalculateBtn);
                }
            }

            DateTime? dt_fixDate;
            /// <summary>
            /// Nullable; a null value blocks calculation through AvailableCalculateBtn, which this
            /// setter also notifies.
            /// </summary>
            public DateTime? FixDate
            {
                get
                {
                    return dt_fixDate;
                }
                set
                {                    
                    dt_fixDate = value;
                    RaisePropertyChanged(() => FixDate);
                    RaisePropertyChanged(() => AvailableCalculateBtn);
                }
            }


            decimal d_mopCalculatedSum;
            /// <summary>
            /// Holds the last result of pr_calc; it is never written back to the schema.
            /// </summary>
            public decimal MopCalculatedSum
            {
                get
                {
                    return d_mopCalculatedSum;
                }
                set
                {
                    d_mopCalculatedSum = value;
                    RaisePropertyChanged(() => MopCalculatedSum);
                }
            }

            /// <summary>
            /// Текущий выбранный элемент в таблице условий погашения
            /// </summary>
            RMOPSchemaPaymentCondition u_mopSchemaCondition;
            /// <summary>
            /// Expected to track the selected row of the conditions table; pr_removeNewCondition
            /// acts on it.
            /// </summary>
            public RMOPSchemaPaymentCondition MopSchemaCondition
            {
                get
                {
                    return u_mopSchemaCondition;
                }
                set
                {
                    u_mopSchemaCondition = value;
                    RaisePropertyChanged(() => MopSchemaCondition);
                }
            }




            /// <summary>
            /// Each read creates a new view over PaymentConditions with the not-deleted filter.
            /// Raising a change for this property therefore makes bindings fetch a freshly filtered
            /// view.
            /// </summary>
            public RListCollectionView ConditionCollection
            {
                get
                {
                    return new RListCollectionView(MOPSchema.PaymentConditions)
                    {
                        Filter = pr_filterShowNotDeletedConditions
                    };
                }
            }

            /// <summary>
            /// Stored in the schema entry keyed "1"; a null value there is returned as null rather
            /// than as an empty string.
            /// </summary>
            public string MOPAdditionalCondition
            {
                get
                {
                    return MOPSchema["1"].Value != null ? MOPSchema["1"].Value.ToString() : null;
                }
                set
                {
                    MOPSchema["1"].Value = value;
                    RaisePropertyChanged(() => MOPAdditionalCondition);
                }
            }


            public bool mOPAdditionalConditionsAvailable;
            /// <summary>
            /// Setting false forces entry "1" to "0", which clears any typed additional condition.
            /// </summary>
            public bool MOPAdditionalConditionsAvailable
            {
                get { return mOPAdditionalConditionsAvailable; }
                set
                {
                    mOPAdditionalConditionsAvailable = value;
                    if (!value)
                        MOPAdditionalCondition = "0";
                    RaisePropertyChanged(() => MOPAdditionalConditionsAvailable);
                }
            }

            /// <summary>
            /// Writes straight into the schema, then notifies AvailableCalculateBtn because
            /// non-empty function text is one of its conditions.
            /// </summary>
            public string MOPFunctuon
            {
                get
                {
                    return MOPSchema.MOPFunctuon;
                }
                set
                {
                    MOPSchema.MOPFunctuon = value;
                    RaisePropertyChanged(() => MOPFunctuon);
                    RaisePropertyChanged(() => AvailableCalculateBtn);
                }
            }

            /// <summary>
            /// True only when all three hold: AgreeID above 0, FixDate not null, and non-empty
            /// function text. For example, AgreeID 0 with a date and a function gives false.
            /// </summary>
            public bool AvailableCalculateBtn
            {
                get
                {
                    return AgreeID > 0 && FixDate != null && !string.IsNullOrEmpty(MOPSchema.MOPFunctuon) ? true : false;
                }
            }

            /// <summary>
            /// Кнопки с item-ами
            /// </summary>
            ObservableCollection<object> extToolBarObjects;
            /// <summary>
            /// Built once on first read with two items: "Добавить" bound to AddConditionCommand and
            /// "Удалить" bound to RemoveConditionCommand.
            /// </summary>
            public ObservableCollection<object> ExtToolBarObjects
            {
                get
                {
                    if (null == extToolBarObjects)
                    {
                        extToolBarObjects = new ObservableCollection<object>();

                        extToolBarObjects.Add(new RViewModelMenuItem
                        {
                            Icon = Images.Plus32X32BitmapImage,
                            ToolTip = "Добавить",
                            ItemCommand = AddConditionCommand
                        });

                        extToolBarObjects.Add(new RViewModelMenuItem
                        {
                            Icon = Images.Delete32X32BitmapImage,
                            ToolTip = "Удалить",
                            ItemCommand = RemoveConditionCommand
                        });
                    }
                    return extToolBarObjects;
                }
            }

            /// <summary>
            /// Also notifies ColNameMin and ColNameMax, because both headers embed the currency's
            /// ShortName.
            /// </summary>
            public ICurrency Currency
            {
                get { return MOPSchema.Currency; }
                set
                {
                    MOPSchema.Currency = value;
                    RaisePropertyChanged(() => Currency);

                    RaisePropertyChanged(() => ColNameMin);
                    RaisePropertyChanged(() => ColNameMax);
                }
            }

            public string ColNameMin
            {
                get
                {
                    // The \r\n breaks spread the header over three lines, ending with the short
                    // name, for example "... погашения в " followed by the code.
                    return "Минимальная\r\nсумма требуемого\r\nпогашения в " + MOPSchema.Currency.ShortName;
                }
            }
            public string ColNameMax
            {
                get
                {
                    return "Максимальная\r\nсумма требуемого\r\nпогашения в " + MOPSchema.Currency.ShortName;
                }
            }


            ICommand _canAddConditionCommand;
            /// <summary>
            /// Created lazily and then reused; the command parameter is passed through to
            /// pr_addNewCondition.
            /// </summary>
            public ICommand AddConditionCommand
            {
                get
                {
                    if (null == _canAddConditionCommand)
                    {
                        _canAddConditionCommand =
                            new RDelegateCommand((p) =>
                            {
                                pr_addNewCondition(p);
                            });
                    }
                    return _canAddConditionCommand;
                }
            }

            /// <summary>
            /// Builds a new condition for this schema with true as its second argument. Contains
            /// uses the condition type's equality, so whether an entry counts as a duplicate
            /// depends on how RMOPSchemaPaymentCondition compares. A match shows a message and
            /// nothing is added.
            /// </summary>
            private void pr_addNewCondition(object p)
            {
                RMOPSchemaPaymentCondition newCondition =
                    new RMOPSchemaPaymentCondition(MOPSchema, true);
                if (MOPSchema.PaymentConditions.Contains(newCondition))
                {
                    MessageBox.Show("Такое условие уже присутствует в коллекции");
                    return;
                }
                MOPSchema.PaymentConditions.Add(newCondition);
            }

            ICommand _canRemoveConditionCommand;
            /// <summary>
            /// Lazily created once, like AddConditionCommand.
            /// </summary>
            public ICommand RemoveConditionCommand
            {
                get
                {
                    if (null == _canRemoveConditionCommand)
                    {
                        _canRemoveConditionCommand =
                            new RDelegateCommand((p) =>
                            {
                                pr_removeNewCondition(p);
                            });
                    }
                    return _canRemoveConditionCommand;
                }
            }

            /// <summary>
            /// Does nothing with no selection. A condition flagged New is removed from the
            /// collection outright. Any other condition stays in the collection with Deleted set,
            /// and re-raising ConditionCollection hands bindings a new view whose filter hides it.
            /// </summary>
            private void pr_removeNewCondition(object p)
            {
                if (null != MopSchemaCondition)
                {
                    if (MopSchemaCondition.New)
                    {
                        MOPSchema.PaymentConditions.Remove(MopSchemaCondition);
                    }
                    else
                    {
                        MopSchemaCondition.Deleted = true;
                        RaisePropertyChanged(() => ConditionCollection);
                    }
                }
            }

            /// <summary>
            /// Extends the base validation result: for MOPConsistance, a null value adds a text
            /// error to whatever the base collection already holds.
            /// </summary>
            protected override IErrorCollection VirtCheckValue(string propName, object propValue)
            {
                IErrorCollection errorCol = base.VirtCheckValue(propName, propValue);
                switch (propName)
                {
                    case "MOPConsistance":
                        if (null == MOPConsistance)
                        {
                            IError err = new RError("TEXT", "Не указан состав величины МОП!");
                            errorCol.Add(err);
                        }
                        break;
                }
                return errorCol;
            }

            /// <summary>
            /// Shows a condition only when Deleted is false; objects of any other type are hidden
            /// as well.
            /// </summary>
            private bool pr_filterShowNotDeletedConditions(object obj)
            {
                RMOPSchemaPaymentCondition cond = obj as RMOPSchemaPaymentCondition;
                if (null != cond)
                {
                    return !cond.Deleted;
                }
                return false;
            }


            ICommand _calculateCommand;
            /// <summary>
            /// Lazily created once, like the other commands.
            /// </summary>
            public ICommand CalculateCommand
            {
                get
                {
                    if (null == _calculateCommand)
                    {
                        _calculateCommand =
                            new RDelegateCommand((p) =>
                            {
                                pr_calc(p);
                            });
                    }
                    return _calculateCommand;
                }
            }

            /// <summary>
            /// Runs the service adapter and copies its output MOPSUMM into MopCalculatedSum. A null
            /// FixDate makes FixDate.Value throw, which the general catch reports. On any exception
            /// the message is shown and the previous sum is kept.
            /// </summary>
            private void pr_calc(object p)
            {
                try
                {
                    var calc = new RCalculateMopSummAdapter(AgreeID, FixDate.Value, MOPSchema.MOPFunctuon);
                    calc.Execute();
                    MopCalculatedSum = calc.MOPSUMM;
                }
                catch (RGeneralException exc)
                {
                    MessageBox.Show(exc.Message);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }

             /// <summary>
             /// The attribute names the service to execute. Each RServiceProperty maps a property
             /// to a parameter name, MOP_FUNC is sized up to 32000, and MOPSUMM is a numeric output
             /// parameter read after Execute.
             /// </summary>
             [RServiceName("mop.GET_MOP_SUMM", AutoAddErrorParam=false)]
             private class RCalculateMopSummAdapter : RExecServiceAdapter
             {
                 public RCalculateMopSummAdapter(decimal agid, DateTime fixdate, string mopFunc)
                 {
                     AGID = agid;
                     FIXDATE = fixdate;
                     MOP_FUNC = mopFunc;
                 }

                 [RServiceProperty("AGID")]
                 public decimal AGID { get; set; }
                 [RServiceProperty("FIXDATE")]
                 public DateTime? FIXDATE { get; set; }
                 [RServiceProperty("MOP_FUNC", Size=32000)]
                 public string MOP_FUNC { get; set; }
                 [RServiceProperty("MOPSUMM", Direction=System.Data.ParameterDirection.Output, OutDbType=DbParameterType.Numeric)]
                 public decimal MOPSUMM { get; set; }
             }
        }
        #endregion
    }
}
