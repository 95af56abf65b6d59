/*
 * Configures the cash exchange form for the chosen operation, with one branch per value of
 * SelectedOperation.ID. Each branch sets the document's SumType and builds local option lists for
 * the amount type and the output amount type. It then loads the incoming and outgoing currency
 * lists through GetListCurrency and picks a default treasure and a treasure state for each side.
 * Most branches find the state by matching RegistersTreasureStates on typical treasure ID and
 * TreasureCategoryStateID. The option lists are assigned to ListAmType and ListOutAmountType only
 * after the branch finishes. If a needed currency list is empty, the branch shows an error box and
 * leaves the selections unchanged.
 */
using System.Linq;
using System.Timers;
using System.Linq.Expressions;

using QUARATOR.Core.Messages;
using QUARATOR.Core.Utils;
using QUARATOR.Core.Client;
using QUARATOR.Core.ObjectManager;
using QUARATOR.Core.SecurityManager;
using QUARATOR.Core.Journal;
using QUARATOR.Core.PhaseEngine;
using QUARATOR.Core.BusinessProcess;
using QUARATOR.Core.BusinessProcess.Actions;
using QUARATOR.Core.CodExhange;
using QUARATOR.Core.Logger;

using QUARATOR.Client.Viewmodel;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BalanceAccount;
using QUARATOR.Business.BankAccount;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankOperation.Pipeline;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Performer;
using QUARATOR.Business.PaymentCalculator;



using QUARATOR.View.Core;

using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Payment.Binding;

using QUARATOR.TypeManager.DataType;
using QUARATOR.TypeManager.Services;
using QUARATOR.TypeManager.DataType.Iterator;
using QUARATOR.Collection;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Reads SelectedOperation, ClientDoc and the current SelectedIn/OutTreasure values, and
        /// writes the list, selection and flag properties used by the form.
        /// </summary>
        private void SetOperationExchange()
        {
            // These collections are filled inside the branches and published at the end. If the ID
            // matches no branch, both published lists are empty.
            RStandardCollection objAmType = new RStandardCollection();
            RStandardCollection objOutAmountType = new RStandardCollection();

            // This notification is raised before any branch runs, whichever operation is selected.
            RaisePropertyChanged(() => AssignmentTemplateCollection);

            // Branches 1 to 7 write the operation's own ID into SumType, while operation 21 writes
            // 8.
            if (SelectedOperation.ID == 1)
            {
                ClientDoc.SumType = 1;

                // The ids of these items are the values stored in SelectedAmType. Branch 1 selects
                // 1 and branch 2 selects 2 from the same pair.
                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                objAmType.Add(new RStandardCollectionItem(2, null, null, "Сумма средств в валюте выдачи"));
                SelectedAmType = 1;

                objOutAmountType.Add(new RStandardCollectionItem(0, null, null, "Требуемая валюта"));
                SelectedOutAmountType = 0;

                // Branch 2 loads these lists with the arguments swapped, (2, 1m) for incoming and
                // (0, 1m) for outgoing.
                ListInTypicalTreasure = GetListCurrency(0, 1m);
                ListOutTypicalTreasure = GetListCurrency(2, 1m);

                // Both lists must be non-empty because First() below throws
                // InvalidOperationException on an empty sequence.
                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    // The treasure is chosen automatically only when the list has exactly one
                    // entry. Otherwise the earlier SelectedInTreasure is kept and may be null.
                    if (ListInTypicalTreasure.Count == 1)
                    {
                        SelectedInTreasure = ListInTypicalTreasure.First();
                    }

                    // With no selection, the state lookup uses the first entry's ID but does not
                    // select that entry. Example: list [id 5, id 7] with SelectedInTreasure null
                    // gives treasureID 5.
                    decimal treasureID = SelectedInTreasure == null ? ListInTypicalTreasure.First().ID : SelectedInTreasure.ID;

                    // FirstOrDefault returns null when no register entry has this treasure with
                    // category state 1.
                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureID && i.TreasureCategoryStateID == 1);
                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    // The outgoing state comes from ListOutTreasureStates and is filtered only by
                    // category state, not by treasure ID.
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            else if (SelectedOperation.ID == 2)
            {
                ClientDoc.SumType = 2;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                objAmType.Add(new RStandardCollectionItem(2, null, null, "Сумма средств в валюте выдачи"));
                SelectedAmType = 2;

                objOutAmountType.Add(new RStandardCollectionItem(0, null, null, "Требуемая валюта"));
                SelectedOutAmountType = 0;

                ListInTypicalTreasure = GetListCurrency(2, 1m);
                ListOutTypicalTreasure = GetListCurrency(0, 1m);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    // In branch 2 the incoming treasure is always the first list entry, and its
                    // state comes from ListInTreasureStates.
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    SelectedInTreasureState = ListInTreasureStates.FirstOrDefault(i => i.TreasureCategoryStateID == 1);

                    // This mirrors branch 1 with the sides swapped. The outgoing treasure is
                    // auto-selected only if it is the sole entry, and otherwise its ID falls back
                    // to the first entry.
                    if (ListOutTypicalTreasure.Count == 1)
                    {
                        SelectedOutTreasure = ListOutTypicalTreasure.First();
                    }

                    decimal treasureID = SelectedOutTreasure == null ? ListOutTypicalTreasure.First().ID : SelectedOutTreasure.ID;
                    SelectedOutTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 3)
            {
                ClientDoc.SumType = 3;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                SelectedAmType = 1;

                objOutAmountType.Add(new RStandardCollectionItem(1, null, null, "Требуемая сумма и валюта"));
                objOutAmountType.Add(new RStandardCollectionItem(2, null, null, "Требуемая валюта и выдаваемая валютная мелочь"));
                objOutAmountType.Add(new RStandardCollectionItem(3, null, null, "Требуемая валюта и вносимая валютная мелочь"));
                // The sign of SmallCurrency.Amount picks the output amount type: positive gives 2,
                // negative gives 3 and zero gives 1. Example: an amount of 0.50 selects 2.
                if (objClientDoc.SmallCurrency.Amount > 0) SelectedOutAmountType = 2;
                else if (objClientDoc.SmallCurrency.Amount < 0) SelectedOutAmountType = 3;
                else SelectedOutAmountType = 1;

                ListInTypicalTreasure = GetListCurrency(0, 1m);
                // Incoming and outgoing are given the same list object.
                ListOutTypicalTreasure = ListInTypicalTreasure;

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    // This branch assigns no treasure itself. It uses the current selections, and
                    // when one is null it uses the fixed treasure ID written in the expression.
                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == (SelectedInTreasure == null ? 3 : SelectedInTreasure.ID) && i.TreasureCategoryStateID == 1);
                    SelectedOutTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == (SelectedOutTreasure == null ? 2 : SelectedOutTreasure.ID) && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 4)
            {
                ClientDoc.SumType = 4;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                SelectedAmType = 1;

                // Branches 4 and 5 set InOutTreasureEqual to true.
                InOutTreasureEqual = true;

                ListInTypicalTreasure = GetListCurrency(0, 1m);
                ListOutTypicalTreasure = ListInTypicalTreasure;

                // Only the incoming list is checked because the outgoing list is the same object.
                if (ListInTypicalTreasure.Count != 0)
                {
                    if (ListInTypicalTreasure.Count == 1)
                    {
                        SelectedInTreasure = ListInTypicalTreasure.First();
                    }

                    decimal treasureID = SelectedInTreasure == null ? ListInTypicalTreasure.First().ID : SelectedInTreasure.ID;

                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureID && i.TreasureCategoryStateID == 1);
                    // The outgoing state is the same object as the incoming state.
                    SelectedOutTreasureState = SelectedInTreasureState;
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 21)
            {
                // Only branches 21, 5, 6 and 7 assign AdjustmentTreasure, and they always set it
                // to true.
                AdjustmentTreasure = true;

                ClientDoc.SumType = 8;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                SelectedAmType = 1;

                // The incoming list is loaded with 2m and the outgoing list with 1m, and the state
                // lookups below use category 2 and category 1 to match.
                ListInTypicalTreasure = GetListCurrency(2, 2m);
                ListOutTypicalTreasure = GetListCurrency(2, 1m);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // Here the states are matched on the currency short name "RUR" rather than on
                    // the selected treasure's ID.
                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.Currency.ShortName == "RUR" && i.TreasureCategoryStateID == 2);

                    // The outgoing treasure is the same entry as the incoming one, which is the
                    // first in the incoming list.
                    SelectedOutTreasure = SelectedInTreasure;
                    SelectedOutTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.Currency.ShortName == "RUR" && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 5)
            {
                AdjustmentTreasure = true;

                ClientDoc.SumType = 5;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                SelectedAmType = 1;

                InOutTreasureEqual = true;

                // Incoming entries come from (0, 2m) with category state 2, and outgoing entries
                // come from (0, 1m) with category state 1.
                ListInTypicalTreasure = GetListCurrency(0, 2m);
                ListOutTypicalTreasure = GetListCurrency(0, 1m);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    if (ListInTypicalTreasure.Count == 1)
                    {
                        SelectedInTreasure = ListInTypicalTreasure.First();
                    }

                    decimal treasureInID = SelectedInTreasure == null ? ListInTypicalTreasure.First().ID : SelectedInTreasure.ID;

                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureInID && i.TreasureCategoryStateID == 2);

                    // This branch never auto-selects the outgoing treasure, so with none selected
                    // the first outgoing entry's ID is used only for the state lookup.
                    decimal treasureOutID = SelectedOutTreasure == null ? ListOutTypicalTreasure.First().ID : SelectedOutTreasure.ID;

                    SelectedOutTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureOutID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 6)
            {
                AdjustmentTreasure = true;

                ClientDoc.SumType = 6;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                SelectedAmType = 1;

                objOutAmountType.Add(new RStandardCollectionItem(1, null, null, "Требуемая сумма и валюта"));
                objOutAmountType.Add(new RStandardCollectionItem(2, null, null, "Требуемая валюта и выдаваемая валютная мелочь"));
                objOutAmountType.Add(new RStandardCollectionItem(3, null, null, "Требуемая валюта и вносимая валютная мелочь"));

                SelectedOutAmountType = 1;
                // The sign test decides the final value, so the assignment of 1 just above is
                // always replaced.
                if (objClientDoc.SmallCurrency.Amount > 0) SelectedOutAmountType = 2;
                else if (objClientDoc.SmallCurrency.Amount < 0) SelectedOutAmountType = 3;
                else SelectedOutAmountType = 1;

                ListInTypicalTreasure = GetListCurrency(0, 2m);
                ListOutTypicalTreasure = GetListCurrency(0, 1m);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    // Unlike branches 5 and 7, branch 6 does not auto-select a single incoming
                    // entry. It relies on the current selection or falls back to the first entry's
                    // ID.
                    decimal treasureInID = SelectedInTreasure == null ? ListInTypicalTreasure.First().ID : SelectedInTreasure.ID;

                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureInID && i.TreasureCategoryStateID == 2);

                    decimal treasureOutID = SelectedOutTreasure == null ? ListOutTypicalTreasure.First().ID : SelectedOutTreasure.ID;

                    SelectedOutTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureOutID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 7)
            {
                AdjustmentTreasure = true;

                ClientDoc.SumType = 7;

                objAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма средств в валюте внесения"));
                SelectedAmType = 1;

                objOutAmountType.Add(new RStandardCollectionItem(1, null, null, "Требуемая валюта"));
                SelectedOutAmountType = 1;

                ListInTypicalTreasure = GetListCurrency(0, 2m);
                ListOutTypicalTreasure = GetListCurrency(2, 1m);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    if (ListInTypicalTreasure.Count == 1)
                    {
                        SelectedInTreasure = ListInTypicalTreasure.First();
                    }

                    decimal treasureInID = SelectedInTreasure == null ? ListInTypicalTreasure.First().ID : SelectedInTreasure.ID;

                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == treasureInID && i.TreasureCategoryStateID == 2);
                    // The outgoing list is known to be non-empty here, so SelectedOutTreasure gets
                    // its first entry and is not null on the next line.
                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            // Assigning new collections replaces the options left by the previously selected
            // operation.
            ListAmType = objAmType;
            ListOutAmountType = objOutAmountType;
        }
    }
}
