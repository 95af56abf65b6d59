/*
 * Exposes the bindable state of a cash operation as properties over a client document (ClientDoc)
 * and two treasure turnovers: InTreasure on the credit side and OutTreasure on the debit side.
 * Most setters write straight into those objects, set IsEnabledBtnSave to false and raise change
 * notifications, including for derived lists that are rebuilt from RegistersTreasureStates on
 * every read. Several objects are created lazily on the first get and cached in fields. The
 * amount-type selectors move values between the sum, exchange-sum and small-currency fields, so
 * the order of field writes against nested setter calls matters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Linq;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.SpecialControls.Management;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.SPFClient;
using QUARATOR.DataAccess;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client.Personal;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.SPFClient.Activities;
using QUARATOR.Business.FinancialMonitoring;
using QUARATOR.Business.Interfaces;
using QUARATOR.Business.Money;
using QUARATOR.Business.Operation;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.Identification.Activities;
using QUARATOR.Business.Payment.SPFClient;
using QUARATOR.Business.TypeManager.Metadata;
using QUARATOR.Business.TypeManager.SPFClient.Activities;
using QUARATOR.Business.TypeManager.SPFClient.ActivitiesList;
using QUARATOR.Financial.DALDAVEL.Applications.Views;
using System.Windows.Controls;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        #region public properties

        [RValidateProperty]
        public decimal? ClientDocSum
        {
            // Reads through to the document's Sum, so ClientDoc and its Sum must exist before
            // binding. Any edit sets IsEnabledBtnSave to false, so a changed amount turns the save
            // button off.
            get { return ClientDoc.Sum.Amount; }
            set
            {
                ClientDoc.Sum.Amount = value;
                IsEnabledBtnSave = false;
                RaisePropertyChanged<decimal?>(()=>ClientDocSum);
            }
        }

        [RValidateProperty]
        public decimal? ClientDocExchangeSum
        {
            // Mirrors ClientDocSum for the exchange side. SelectedAmType and SelectedOutAmountType
            // also write here when they move amounts between fields.
            get { return ClientDoc.ExchangeSum.Amount; }
            set
            {
                ClientDoc.ExchangeSum.Amount = value;
                IsEnabledBtnSave = false;
                RaisePropertyChanged<decimal?>(() => ClientDocExchangeSum);
            }
        }

        public decimal? SmallCurrencySum
        {
            // The getter always shows a non-negative value, even though the setter may store it
            // negated. Example: a stored -5 reads back as 5.
            get
            {
                return ClientDoc.SmallCurrency.Amount.HasValue ? Math.Abs(ClientDoc.SmallCurrency.Amount.Value) : (decimal?)null;
            }
            set
            {
                // When SelectedOutAmountType is 3 the amount is stored with its sign flipped.
                // Example: entering 5 stores -5, and null stays null. Callers that change the type
                // must set the type field before calling this setter, so the sign follows the new
                // type.
                if (SelectedOutAmountType == 3)
                {
                    ClientDoc.SmallCurrency.Amount = value == null ? (decimal?)null : -value;
                }
                else
                {
                    ClientDoc.SmallCurrency.Amount = value;
                }
                IsEnabledBtnSave = false;
                RaisePropertyChanged<decimal?>(() => SmallCurrencySum);
            }
        }

        public decimal? ClientDocFeeSum
        {
            // Holds the fee amount. Its currency is set separately by SelectedFeeTreasure.
            get { return ClientDoc.OperationFeeSum.Amount; }
            set
            {
                ClientDoc.OperationFeeSum.Amount = value;
                IsEnabledBtnSave = false;
                RaisePropertyChanged<decimal?>(()=>ClientDocFeeSum);
            }
        }

        public string TypicalOperationDocumentName
        {
            get
            {
                // Plain read-through, with no null checks along the ScriptState chain.
                return base.ScriptState.TypicalOperation.TypicalOperationDocument.Name;
            }
        }

        public IUserCollection NonTradeOperations
        {
            get
            {
                // Builds a new collection, sorted by Name, on every read, so each binding gets a
                // fresh instance.
                return new RUserCollection(from i in RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NonTradeOperations, true)
                                           orderby i.Name
                                           select i);
            }
        }

        public List<IAssignmentTemplate> AssignmentTemplateCollection
        {
            get
            {
                // Rebuilt from the database on each read while an operation is selected. With no
                // selection, the getter returns whatever the field last held, which is null before
                // the first successful build.
                if (SelectedOperation != null)
                {
                    RAssignmentCollection lAssignmentCollection = new RAssignmentCollection();
                    lAssignmentCollection.Load(base.ScriptState.IDTP);
                    l_AssignmentTemplateCollection = new List<IAssignmentTemplate>();

                    int intAssignment;
                    // Parses hex "01" to the integer 1, giving the character with code 1. That
                    // character is used below as the separator inside a template.
                    Int32.TryParse("01", System.Globalization.NumberStyles.HexNumber, null, out intAssignment);
                    char charAssignment = (char)intAssignment;

                    foreach (IAssignmentTemplate assign in lAssignmentCollection)
                    {
                        int ind = assign.Template.IndexOf(charAssignment);

                        // A template without the separator applies to every operation and is kept
                        // as it is.
                        if (ind == -1)
                        {
                            l_AssignmentTemplateCollection.Add(assign);
                            continue;
                        }

                        // A template with the separator is kept only if the text after it equals
                        // the selected operation's ID. The suffix is then cut off the template
                        // object itself. Example: "ABC" + separator + "7" with operation ID 7
                        // becomes "ABC".
                        if (assign.Template.Substring(ind + 1) == SelectedOperation.ID.ToString())
                        {
                            assign.Template = assign.Template.Remove(ind);
                            l_AssignmentTemplateCollection.Add(assign);
                        }
                    }
                }

                return this.l_AssignmentTemplateCollection;
            }
        }

        public COperation SelectedOperation
        {
            get
            {
                return objSelectedOperation;
            }
            set
            {
                objSelectedOperation = value;

                // IsOperationSelected is raised as well, so bindings on it refresh whenever the
                // selection changes.
                RaisePropertyChanged("SelectedOperation");
                RaisePropertyChanged("IsOperationSelected");
            }
        }

        /// <summary>
        /// Список курсов
        /// </summary>
        public RDepartmentExchangeRatesCollection ListExchangeRate
        {
            get
            {
                // Loads the department's rates only on the first read, and only when
                // ExchangeRateTreeID is null. Otherwise the getter returns the field unchanged,
                // which may be null unless the setter has filled it.
                if (objListExchangeRate == null)
                {
                    if (this.ExchangeRateTreeID == null)
                    {
                        this.objListExchangeRate = new RDepartmentExchangeRatesCollection(base.ScriptState.Department.ID);

                        this.objListExchangeRate.Load();
                    }
                }
                return objListExchangeRate;
            }
            set
            {
                objListExchangeRate = value;
                RaisePropertyChanged("ListExchangeRate");
            }
        }

        public RExchangeRate SelectedExchangeRate
        {
            get
            {
                return selectedExchangeRate;
            }
            set
            {
                selectedExchangeRate = value;
                RaisePropertyChanged("SelectedExchangeRate");
            }
        }

        public IStandardCollection ListAmType
        {
            get
            {
                // Lazily created empty, so bindings never see null. The real items come through
                // the setter.
                if (objListAmType == null)
                {
                    objListAmType = new RStandardCollection();
                }
                return objListAmType;
            }
            set
            {
                objListAmType = value;
                RaisePropertyChanged<IStandardCollection>(() => ListAmType);
            }
        }

        [RValidateProperty]
        public int SelectedAmType
        {
            get
            {
                return objSelectedAmType;
            }
            set
            {
                // The old value is captured first so the swap below runs only on a real change
                // from a value that was already set. The first assignment from 0 never moves
                // amounts.
                int oldValue = objSelectedAmType;
                objSelectedAmType = value;

                if (oldValue != value && oldValue != 0)
                {
                    // On switching to 1, the exchange sum moves into the sum and the exchange sum
                    // is zeroed. Switching to 2 does the reverse. Example: going from 2 to 1 with
                    // exchange sum 100 gives sum 100 and exchange sum 0.
                    if (value == 1)
                    {
                        ClientDocSum = ClientDocExchangeSum;
                        ClientDocExchangeSum = 0;
                    }

                    if (value == 2)
                    {
                        ClientDocExchangeSum = ClientDocSum;
                        ClientDocSum = 0;
                    }
                }
                // Runs on every assignment, even when the value is unchanged, so that the visual
                // state follows SelectedAmType.
                SetVisualProperty();
                RaisePropertyChanged<int>(() => SelectedAmType);
            }
        }

        public IStandardCollection ListOutAmountType
        {
            get
            {
                if (this.objListOutAmountType == null)
                {
                    this.objListOutAmountType = new RStandardCollection();
                }
                return this.objListOutAmountType;
            }
            set
            {
                this.objListOutAmountType = value;
                RaisePropertyChanged<IStandardCollection>(() => ListOutAmountType);
                // A visibility property that depends on this list is raised as well.
                RaisePropertyChanged<Visibility>(() => VisBtCaptionSummMel);
            }
        }

        public int? SelectedOutAmountType
        {
            get
            {
                return this.objSelectedOutAmountType;
            }
            set
            {
                // The amount moves only when a previous type existed and the value changes. The
                // first assignment just stores the value.
                if (objSelectedOutAmountType.HasValue && (objSelectedOutAmountType != value))
                {
                    if (value == 1)
                    {
                        // The field is written before the nested setters run, so
                        // SmallCurrencySum's setter sees the new type. Switching to 1 moves the
                        // small-currency amount, as a positive value, into the exchange sum and
                        // then clears it.
                        objSelectedOutAmountType = value;
                        ClientDocExchangeSum = SmallCurrencySum;

                        SmallCurrencySum = null;
                    }
                    else if (objSelectedOutAmountType == 1)
                    {
                        // Switching away from 1 moves the exchange sum into the small-currency
                        // field, where it is negated if the new type is 3, and then clears the
                        // exchange sum.
                        objSelectedOutAmountType = value;
                        SmallCurrencySum = ClientDocExchangeSum;

                        ClientDocExchangeSum = null;
                    }
                    else
                    {
                        objSelectedOutAmountType = value;
                        // The self-assignment reapplies the sign rule for the new type. Example:
                        // moving from 3 to 2 with -5 stored reads 5, and the setter then stores 5.
                        SmallCurrencySum = SmallCurrencySum;
                    }
                }
                else
                    objSelectedOutAmountType = value;

                RaisePropertyChanged<int?>(() => SelectedOutAmountType);
            }
        }

        /// <summary>
        /// Присутствие корреспондента
        /// </summary>
        /// <remarks>
        /// На экране 4.45 в закладке "Доп.реквизиты" включается или выключается использование этих реквизитов
        /// </remarks>
        public bool PresenceClient
        {
            get
            {
                // Computed once and cached in the nullable field. It is false for a new view
                // model, for a missing ClientDoc, or for a ClientDoc still marked New, and true
                // otherwise. Later changes come only through the setter.
                if (!presenceClient.HasValue)
                {
                    if (IsNew || ClientDoc == null)
                    {
                        presenceClient = false;
                    }
                    else
                    {
                        if (!IsNew && ClientDoc.New)
                        {
                            presenceClient = false;
                        }
                        else
                        {
                            presenceClient = true;
                        }
                    }
                }
                return presenceClient.Value;
            }
            set
            {
                this.presenceClient = value;
                RaisePropertyChanged("PresenceClient");
            }
        }

        /// <summary>
        /// Приходный кассовый ордер 
        /// </summary>
        /// <remarks>
        /// На экране 4.45 в закладке "Доп.реквизиты" включается или выключается использование ПКО
        /// </remarks>
        public bool EscortDoc
        {
            get
            {
                if (ClientDoc == null) return false;
                // Encoded as DocumentID equal to -1. The setter stores -1 for true and null for
                // false, so any other DocumentID reads back as false.
                if (ClientDoc.DocumentID == -1)
                {
                    return true;
                }
                return false;
            }
            set
            {
                ClientDoc.DocumentID = value ? -1 : (decimal?)null;
            }
        }

        /// <summary>
        /// Требуется справка по форме 1001-Д  
        /// </summary>
        /// <remarks>
        /// На экране 4.45 в закладке "Доп.реквизиты" включается или выключается использование справки по форме 1001-Д
        /// </remarks>
        public bool RequiresCheck
        {
            get
            {
                if (ClientDoc == null)
                    return false;
                // Encoded in FLAGS as "Y". Setting false writes null, so any other FLAGS value
                // reads as false.
                if (ClientDoc.FLAGS == "Y")
                {
                    return true;
                }
                return false;
            }
            set
            {
                ClientDoc.FLAGS = value ? "Y" : null;
            }
        }

        /// <summary>
        /// Records which member's register states RegistersTreasureStates loaded. It is set as a
        /// side effect of that getter.
        /// </summary>
        public decimal MemberId
        {
            get
            {
                return memberId;
            }
            set
            {
                memberId = value;
            }
        }

        public RRegistersTreasureStates RegistersTreasureStates
        {
            get
            {
                // On first read, loads states for ScriptState.EMID with 110. If that yields none,
                // it replaces them with states for ScriptState.OFID with 100. MemberId ends up
                // holding the id whose states are kept.
                if (objRegistersTreasureStates == null)
                {
                    RRegistersTreasureState registersTreasureState = new RRegistersTreasureState(base.ScriptState.EMID, 110);
                    objRegistersTreasureStates = new RRegistersTreasureStates(registersTreasureState);
                    objRegistersTreasureStates.Load();
                    MemberId = base.ScriptState.EMID;
                    if (objRegistersTreasureStates.Count == 0)
                    {
                        registersTreasureState = new RRegistersTreasureState(base.ScriptState.OFID, 100);
                        objRegistersTreasureStates = new RRegistersTreasureStates(registersTreasureState);
                        objRegistersTreasureStates.Load();
                        MemberId = base.ScriptState.OFID;
                    }
                }
                return objRegistersTreasureStates;
            }
        }

        public RTreasureComplexTurnover InTreasure
        {
            get
            {
                // Created lazily through SetAttrTreasure, with false here and true for
                // OutTreasure. The setter replaces the object without further setup.
                if (objInTreasure == null)
                {
                    objInTreasure = SetAttrTreasure(new RTreasureComplexTurnover(true), false);
                }

                return objInTreasure;
            }
            set
            {
                objInTreasure = value;
                RaisePropertyChanged<RTreasureComplexTurnover>(() => InTreasure);
            }
        }

        public RTreasureComplexTurnover OutTreasure
        {
            get
            {
                if (objOutTreasure == null)
                {
                    objOutTreasure = SetAttrTreasure(new RTreasureComplexTurnover(true), true);
                }

                return objOutTreasure;
            }
            set
            {
                objOutTreasure = value;
                RaisePropertyChanged<RTreasureComplexTurnover>(() => OutTreasure);
            }
        }

        public List<RTypicalTreasure> ListInTypicalTreasure
        {
            // Simple bindable lists with no lazy loading, so they are null until assigned.
            get { return listInTypicalTreasure; }
            set
            {
                listInTypicalTreasure = value;
                RaisePropertyChanged<List<RTypicalTreasure>>(() => ListInTypicalTreasure);
            }
        }

        public List<RTypicalTreasure> ListOutTypicalTreasure
        {
            get { return listOutTypicalTreasure; }
            set
            {
                listOutTypicalTreasure = value;
                RaisePropertyChanged<List<RTypicalTreasure>>(() => ListOutTypicalTreasure);
            }
        }

        public List<RTypicalTreasure> ListFeeTypicalTreasure
        {
            get
            {
                // Rebuilt on each read. It groups the register states with category state 1 and
                // category 1 by TypicalTreasure, which yields distinct treasures. When both sides
                // are chosen, it keeps those in the in, out or resident currency. Otherwise it
                // keeps only resident-currency treasures. Example: in USD and out EUR give the
                // USD, EUR and resident treasures.
                if (SelectedInTreasure != null && SelectedOutTreasure != null)
                {
                    return (from z in RegistersTreasureStates
                            where z.TreasureCategoryStateID == 1 && z.TypicalTreasure.Category.ID == 1
                            group z by z.TypicalTreasure into s
                            select s.Key)
                            .Where(w => (w.Currency != null && ((w.Currency.ID == SelectedInTreasure.Currency.ID)
                                                                || (w.Currency.ID == SelectedOutTreasure.Currency.ID)
                                                                || (w.Currency.ID == RCurrency.ResidentCurrency.ID))
                                        )).ToList();
                }
                else 
                { 
                    return (from z in RegistersTreasureStates
                            where z.TreasureCategoryStateID == 1 && z.TypicalTreasure.Category.ID == 1 &&
                                                                    z.TypicalTreasure.Currency.ID == RCurrency.ResidentCurrency.ID
                            group z by z.TypicalTreasure into s
                            select s.Key)
                            .ToList(); 
                }
            }
        }

        /// <summary>
        /// Касса "Например Казна"
        /// </summary>
        [RValidateProperty]
        public RTypicalTreasure SelectedInTreasure
        {
            get
            {
                // The selection lives in InTreasure's credit turnover, so reading it forces
                // InTreasure to be created.
                return InTreasure.CreditTreasureTurnover.TypicalTreasure;
            }
            set
            {
                if (value != null)
                {
                    // The document sum's currency follows the selected treasure, even when the
                    // same treasure is chosen again.
                    objClientDoc.Sum.Currency = value.Currency;
                    // Only a real change resets the turnover amount to zero in the new currency
                    // and clears the incoming side through DeleteInTreasure. Reselecting the same
                    // ID keeps the existing amount.
                    if ((InTreasure.CreditTreasureTurnover.TypicalTreasure == null)
                        ||(this.InTreasure.CreditTreasureTurnover.TypicalTreasure.ID != value.ID))
                    {
                        InTreasure.CreditTreasureTurnover.TypicalTreasure = value;
                        InTreasure.CreditTreasureTurnover.Amount = new RSum(value.Currency, 0);
                        if (this.selectedInTreasureState != null)
                        {
                            // Keeps the same category state for the new treasure if one exists.
                            // Otherwise the state becomes null.
                            SelectedInTreasureState = ListInTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == value.ID && i.TreasureCategoryStateID == selectedInTreasureState.TreasureCategoryStateID);
                        }
                        DeleteInTreasure();
                    }
                }
                else
                {
                    // Clearing the selection only acts if something was set, so a repeated null
                    // does not call DeleteInTreasure again.
                    if (InTreasure.CreditTreasureTurnover.TypicalTreasure != null)
                    {
                        InTreasure.CreditTreasureTurnover.Amount = null;
                        InTreasure.CreditTreasureTurnover.TypicalTreasure = value;
                        DeleteInTreasure();
                    }
                }

                // When InOutTreasureEqual holds, the out side is set to the same treasure, null
                // included, and goes through its own resets.
                if (InOutTreasureEqual)
                {
                    SelectedOutTreasure = value;
                }

                IsEnabledBtnSave = false;
                RaisePropertyChanged<RTypicalTreasure>(()=>SelectedInTreasure);
                // The state and fee lists depend on this selection and are recomputed, so their
                // bindings are raised here.
                RaisePropertyChanged<List<RRegistersTreasureState>>(() => ListInTreasureStates);
                RaisePropertyChanged<List<RTypicalTreasure>>(() => ListFeeTypicalTreasure);
            }
        }

        /// <summary>
        /// Касса "Например Кассы Банка"
        /// </summary>
        [RValidateProperty]
        public RTypicalTreasure SelectedOutTreasure
        {
            get
            {
                return OutTreasure.DebitTreasureTurnover.TypicalTreasure;
            }
            set
            {
                if (value != null)
                {
                    // The same steps as SelectedInTreasure, applied to the debit turnover and to
                    // the document's exchange-sum currency. There is no mirroring back to the in
                    // side.
                    objClientDoc.ExchangeSum.Currency = value.Currency;

                    if ((OutTreasure.DebitTreasureTurnover.TypicalTreasure == null)
                        || (this.OutTreasure.DebitTreasureTurnover.TypicalTreasure.ID != value.ID))
                    {
                        OutTreasure.DebitTreasureTurnover.TypicalTreasure = value;
                        OutTreasure.DebitTreasureTurnover.Amount = new RSum(value.Currency, 0);
                        if (this.selectedOutTreasureState != null)
                        {
                            SelectedOutTreasureState =
                                ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == value.ID && i.TreasureCategoryStateID == selectedOutTreasureState.TreasureCategoryStateID);
                        }
                        DeleteOutTreasure();
                    }
                }
                else
                {
                    if (OutTreasure.DebitTreasureTurnover.TypicalTreasure != null)
                    {
                        OutTreasure.DebitTreasureTurnover.Amount = null;
                        OutTreasure.DebitTreasureTurnover.TypicalTreasure = value;
                        DeleteOutTreasure();
                    }
                }

                IsEnabledBtnSave = false;
                RaisePropertyChanged<RTypicalTreasure>(() => SelectedOutTreasure);
                RaisePropertyChanged<List<RRegistersTreasureState>>(() => ListOutTreasureStates);
                RaisePropertyChanged<List<RTypicalTreasure>>(() => ListFeeTypicalTreasure);
            }
        }

        /// <summary>
        /// Например тип комиссии. Например, комиссия за операцию по BYR.
        /// </summary>
        public RTypicalTreasure SelectedFeeTreasure
        {
            get
            {
                return objSelectedFeeTreasure;
            }
            set
            {
                objSelectedFeeTreasure = value;
                // The fee currency follows the fee treasure. A null treasure falls back to the
                // resident currency, so the fee sum always has a currency.
                if (objSelectedFeeTreasure != null)
                {
                    objClientDoc.OperationFeeSum.Currency = objSelectedFeeTreasure.Currency;
                }
                else
                {
                    objClientDoc.OperationFeeSum.Currency = RCurrency.ResidentCurrency;
                }

                IsEnabledBtnSave = false;
                RaisePropertyChanged<RTypicalTreasure>(() => SelectedFeeTreasure);
            }
        }

        /// <summary>
        /// Состояние например счет, документ
        /// </summary>
        public List<RRegistersTreasureState> ListInTreasureStates
        {
            get
            {
                if (SelectedInTreasure != null)
                {
                    // When ScriptState.IDTP is 50, only certain category and state pairs are kept:
                    // category 1 with states 3 or 4, or category 2 with states 5 or 6. For any
                    // other IDTP every state of the selected treasure is listed. With no treasure
                    // selected the getter returns null.
                    if (base.ScriptState.IDTP == 50)
                    {
                        return (from i in RegistersTreasureStates
                                where i.TypicalTreasure == this.SelectedInTreasure && (i.TypicalTreasure.Category.ID == 1 && (i.TreasureCategoryStateID == 3 ||
                                i.TreasureCategoryStateID == 4) || i.TypicalTreasure.Category.ID == 2 && (i.TreasureCategoryStateID == 5 || i.TreasureCategoryStateID == 6))
                                select i).ToList();
                    }
                    else
                    {
                        return (from i in RegistersTreasureStates
                                where i.TypicalTreasure == this.SelectedInTreasure
                                select i).ToList();
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Состояние например счет, документ
        /// </summary>
        public List<RRegistersTreasureState> ListOutTreasureStates
        {
            get
            {
                if (SelectedOutTreasure != null)
                {
                    // When IDTP is 50, the out side keeps category 1 with state 2, or category 2
                    // with state 4. Otherwise it keeps all states of the selected treasure, and it
                    // returns null when nothing is selected.
                    if (base.ScriptState.IDTP == 50)
                    {
                        return (from i in RegistersTreasureStates
                                where i.TypicalTreasure == this.SelectedOutTreasure && (i.TypicalTreasure.Category.ID == 1 && i.TreasureCategoryStateID == 2 ||
                                i.TypicalTreasure.Category.ID == 2 && i.TreasureCategoryStateID == 4)
                                select i).ToList();
                    }
                    else
                    {
                        return (from i in RegistersTreasureStates
                                where i.TypicalTreasure == this.SelectedOutTreasure
                                select i).ToList();
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
