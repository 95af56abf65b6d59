/*
 * Part of the cash-operation view model that fills the operation menu and sets up the form for the
 * inkasso, expertise and authenticity-check operations (IDs 14 to 20). CreateOperationList
 * registers each operation with a command that calls SetOperation. SetOperationInkasso then reads
 * SelectedOperation.ID and sets the assignment templates, ClientDoc.SumType, the amount-type list
 * and the incoming or outgoing treasure choices. Those treasure lists come from the
 * GetListCurrency and GetListCheck filters over RegistersTreasureStates. Each filter returns the
 * distinct RTypicalTreasure objects whose state rows match a category, a state ID set and, for
 * currency, a resident or non-resident rule.
 */
using System.Collections.Generic;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Assignment;
using QUARATOR.Business.Financial.KindOfOperations;
using QUARATOR.Business.Financial.PayDoc;
using QUARATOR.Business.Financial.TaxPaym;
using QUARATOR.Business.Financial.TreasuryOperations;
using QUARATOR.Business.Money;
using QUARATOR.Business.CreditMan;
using QUARATOR.Business.Financial.Limit;
using QUARATOR.View.Core;
using QUARATOR.Business.Payment;
using QUARATOR.ViewModel.Core;
using System.Linq;
using QUARATOR.Business.Financial.Client;
using QUARATOR.Common.Core;
using QUARATOR.Collection;
using QUARATOR.Core;
using System.Windows.Input;
using QUARATOR.Business.Core;
using QUARATOR.Core.Annotations;
using QUARATOR.Controls;
using QUARATOR.Core.Tools;



namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Each branch below is a separate if, but SelectedOperation.ID matches at most one. For an
        /// ID outside 14 to 20 no branch runs: the templates and treasure selections keep their
        /// values, and ListAmType and ListOutAmountType are still replaced with empty collections
        /// at the end.
        /// </summary>
        private void SetOperationInkasso()
        {
            // col collects the amount-type items for ListAmType; each branch adds exactly one
            // item, so the amount-type list offered has a single entry.
            var col = new RStandardCollection();
            var outCol = new RStandardCollection();
            RaisePropertyChanged(() => AssignmentTemplateCollection);
            
            // Operations 14, 16, 17 and 20 are incoming ones: they fill the In treasure lists, use
            // amount type 1, and load the UserOperationEditorCard templates for the client scope
            // action.
            if (SelectedOperation.ID == 14)
            {
                // The collection is cleared before refilling, so switching operations does not mix
                // template sets.
                AssignmentTemplateCollection.Clear();
                AssignmentTemplateCollection.AddRange(
                    RBaseAssignmentTemplate.GetTemplates(RAssignmentTemplateClassification.UserOperationEditorCard,
                        RAssignmentTemplateScopeActionClient.GetInstance(), false));
                // SumType is a plain number written into the client document; each branch sets its
                // own value (14→1, 15→4, 16→2, 17→2, 18→5, 19→5, 20→3).
                ClientDoc.SumType = 1;
                col.Add(new RStandardCollectionItem(1, null, null, "Сумма вносимых средств"));
                SelectedAmType = 1;
                // Mode 1 keeps category-1 treasures of any currency whose state row has ID 3 or 4.
                // For example, a rouble and a dollar row both in state 3 yield both treasures,
                // each listed once.
                ListInTypicalTreasure = GetListCurrency(1, new decimal[] {3, 4});
                if (ListInTypicalTreasure.Count > 0)
                {
                    // The first distinct treasure becomes the default, and the matching state row
                    // for that treasure with state ID 3 is chosen; if the treasure has only a
                    // state-4 row, FirstOrDefault yields null.
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    SelectedInTreasureState =
                        RegistersTreasureStates.FirstOrDefault(
                           i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 3);

                }
                else
                {
                    // On an empty list the message is shown and the In selections keep whatever
                    // they held before.
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            // Operations 15, 18 and 19 are outgoing: they use amount type 2, fill the Out treasure
            // lists and load only the single template with ID 97 instead of the scoped set.
            if (SelectedOperation.ID == 15)
            {
                AssignmentTemplateCollection.Clear();
                // GetTemplate returns one template, which is added as is; the collection then
                // holds that single entry.
                var templ = RBaseAssignmentTemplate.GetTemplate(97);
                AssignmentTemplateCollection.Add(templ);

                ClientDoc.SumType = 4;
                col.Add(new RStandardCollectionItem(2, null, null, "Сумма возвращаемых средств"));
                SelectedAmType = 2;
                // new decimal(2) picks the single-state overload, so only state-2 category-1 rows
                // of any currency count.
                ListOutTypicalTreasure = GetListCurrency(1, new decimal(2));
                if (ListOutTypicalTreasure.Count > 0)
                {
                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    // Unlike the incoming branches, the Out state is taken as the first entry of
                    // ListOutTreasureStates rather than being matched to the selected treasure
                    // here.
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault();
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            // Operation 16 works with checks (category 2) rather than currency; the check list
            // accepts state rows 5 or 6.
            if (SelectedOperation.ID == 16)
            {
                AssignmentTemplateCollection.Clear();
                AssignmentTemplateCollection.AddRange(
                    RBaseAssignmentTemplate.GetTemplates(RAssignmentTemplateClassification.UserOperationEditorCard,
                        RAssignmentTemplateScopeActionClient.GetInstance(), false));

                ClientDoc.SumType = 2;
                col.Add(new RStandardCollectionItem(1, null, null, "Сумма принимаемых чеков"));
                SelectedAmType = 1;

                ListInTypicalTreasure = GetListCheck(new decimal[] { 5, 6 });
                if (ListInTypicalTreasure.Count > 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // The default state is the row for the selected check treasure with state ID
                    // 5; a treasure known only in state 6 leaves this null.
                    SelectedInTreasureState =
                        RegistersTreasureStates.FirstOrDefault(
                        i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 5);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            // Operation 17 is like 14 but uses mode 0, so resident-currency treasures are excluded
            // and only foreign currency in state 3 or 4 is offered.
            if (SelectedOperation.ID == 17)
            {
                AssignmentTemplateCollection.Clear();
                AssignmentTemplateCollection.AddRange(
                    RBaseAssignmentTemplate.GetTemplates(RAssignmentTemplateClassification.UserOperationEditorCard,
                        RAssignmentTemplateScopeActionClient.GetInstance(), false));
            
                ClientDoc.SumType = 2;
                col.Add(new RStandardCollectionItem(1, null, null, "Сумма вносимых средств"));
                SelectedAmType = 1;

                ListInTypicalTreasure = GetListCurrency(0, new decimal[] { 3, 4 });
                if (ListInTypicalTreasure.Count > 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    SelectedInTreasureState =
                        RegistersTreasureStates.FirstOrDefault(
                        i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 3);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            // Operation 18 returns checks: category-2 treasures in state 4, with the same Out
            // defaulting as 15.
            if (SelectedOperation.ID == 18)
            {
                AssignmentTemplateCollection.Clear();
                var templ = RBaseAssignmentTemplate.GetTemplate(97);
                AssignmentTemplateCollection.Add(templ);

                ClientDoc.SumType = 5;
                col.Add(new RStandardCollectionItem(2, null, null, "Сумма возвращаемых чеков"));
                SelectedAmType = 2;

                ListOutTypicalTreasure = GetListCheck(new decimal(4));
                if (ListOutTypicalTreasure.Count > 0)
                {
                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault();
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            // Operation 19 mirrors 15 except for SumType 5 and is also filled from state-2
            // currency of any kind.
            if (SelectedOperation.ID == 19)
            {
                AssignmentTemplateCollection.Clear();
                var templ = RBaseAssignmentTemplate.GetTemplate(97);
                AssignmentTemplateCollection.Add(templ);

                ClientDoc.SumType = 5;
                col.Add(new RStandardCollectionItem(2, null, null, "Сумма возвращаемых средств"));
                SelectedAmType = 2;
                ListOutTypicalTreasure = GetListCurrency(1, new decimal(2));
                if (ListOutTypicalTreasure.Count > 0)
                {
                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault();
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            // Operation 20 offers only foreign currency (mode 0) in state 3.
            if (SelectedOperation.ID == 20)
            {
                AssignmentTemplateCollection.Clear();
                AssignmentTemplateCollection.AddRange(
                    RBaseAssignmentTemplate.GetTemplates(RAssignmentTemplateClassification.UserOperationEditorCard,
                        RAssignmentTemplateScopeActionClient.GetInstance(), false));

                ClientDoc.SumType = 3;
                col.Add(new RStandardCollectionItem(1, null, null, "Сумма проверяемой валюты"));
                SelectedAmType = 1;
                ListInTypicalTreasure = GetListCurrency(0, new decimal(3));
                if (ListInTypicalTreasure.Count > 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // Here the In state is the first entry of ListInTreasureStates, not a lookup
                    // in RegistersTreasureStates as in 14, 16 and 17.
                    SelectedInTreasureState = ListInTreasureStates.FirstOrDefault();
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка",
                        MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            // Both lists are assigned after the branches so bindings see one replacement each;
            // outCol is never added to, so ListOutAmountType is always set to an empty collection.
            ListAmType = col;
            ListOutAmountType = outCol;
            
        }


        /// <summary>
        /// Items are appended to ListOfOperation, so calling this twice would add every operation
        /// again.
        /// </summary>
        private void CreateOperationList()
        {
            ListOfOperation.Add(new COperation(1, "Покупка наличной иностранной валюты за наличную валюту Российской Федерации"));
            ListOfOperation.Add(new COperation(2, "Продажа наличной иностранной валюты за наличную валюту Российской Федерации"));
            ListOfOperation.Add(new COperation(3, "Продажа наличной иностранной валюты за наличную иностранную валюту"));
            ListOfOperation.Add(new COperation(4, "Размен денежных знаков иностранных государств"));
            ListOfOperation.Add(new COperation(5, "Замена поврежд. ден. знаков иностр. государства на неповрежденные ден. знаки этого же госуд."));
            ListOfOperation.Add(new COperation(6, "Замена поврежд. ден. знаков иностр. государств на неповрежденные ден. знаки других иност. госуд."));
            ListOfOperation.Add(new COperation(7, "Покупка поврежденных денежных знаков иностранных государств за наличную валюту РФ"));
            // Operation 21 is inserted here, so the display order is by topic rather than by ID.
            ListOfOperation.Add(new COperation(21, "Замена поврежд. ден. знаков Российской Федерации на неповрежденные ден. знаки"));
            ListOfOperation.Add(new COperation(8, "Покупка чеков за наличную валюту Российской Федерации"));
            ListOfOperation.Add(new COperation(9, "Покупка чеков за наличную иностранную валюту"));
            ListOfOperation.Add(new COperation(10, "Продажа чеков за наличную валюту Российской Федерации"));
            ListOfOperation.Add(new COperation(11, "Продажа чеков за наличную иностранную валюту"));
            ListOfOperation.Add(new COperation(12, "Оплата чеков наличной валютой Российской Федерации"));
            ListOfOperation.Add(new COperation(13, "Оплата чеков наличной иностранной валютой"));
            ListOfOperation.Add(new COperation(14, "Приём валюты и рублей на экспертизу"));
            ListOfOperation.Add(new COperation(15, "Возврат валюты и рублей с экспертизы"));
            ListOfOperation.Add(new COperation(16, "Прием чеков для направления на инкассо"));
            ListOfOperation.Add(new COperation(17, "Прием валюты для направления на инкассо"));
            ListOfOperation.Add(new COperation(18, "Возврат чеков с инкассо"));
            ListOfOperation.Add(new COperation(19, "Возврат валюты с инкассо"));
            ListOfOperation.Add(new COperation(20, "Приём валюты, вызывающей сомнение в её подлинности, для проверки её подлинности"));
            
            // Each command captures its own rlco, because C# gives the foreach variable a fresh
            // binding per iteration; invoking a command passes that operation to SetOperation.
            foreach (var rlco in ListOfOperation)
            {
                rlco.Command = new RDelegateCommand(() => SetOperation(rlco));
            }
        }

        /// <summary>
        /// Returns distinct category-1 treasures that have a state row with the given state ID,
        /// keyed by the RTypicalTreasure object so each appears once.
        /// </summary>
        private List<RTypicalTreasure> GetListCurrency(int currencyMode, decimal TreasureStateID)
        {
            // Mode 0 keeps non-resident currencies only, comparing against
            // RCurrency.ResidentCurrency.ID.
            if (currencyMode == 0)
                return RegistersTreasureStates.Where(
                    z =>
                        z.TreasureCategoryStateID == TreasureStateID &&
                        z.TypicalTreasure.Category.ID == 1 &&
                        z.TypicalTreasure.Currency.ID != RCurrency.ResidentCurrency.ID)
                    .GroupBy(i => i.TypicalTreasure)
                    .Select(s => s.Key).ToList();
            // Mode 1 applies no currency filter.
            if (currencyMode == 1)
                return RegistersTreasureStates.Where(
                    z =>
                        z.TreasureCategoryStateID == TreasureStateID &&
                        z.TypicalTreasure.Category.ID == 1)
                    .GroupBy(i => i.TypicalTreasure)
                    .Select(s => s.Key).ToList();

            // Any mode other than 0 or 1 filters on state 1 and the resident currency, and
            // TreasureStateID is not used in that case.
            return RegistersTreasureStates.Where(
                    z =>
                        z.TreasureCategoryStateID == 1 &&
                        z.TypicalTreasure.Category.ID == 1 &&
                        z.TypicalTreasure.Currency.ID == RCurrency.ResidentCurrency.ID)
                .GroupBy(i => i.TypicalTreasure)
                .Select(s => s.Key).ToList();
        }

        /// <summary>
        /// Same three modes as the single-state overload, but a row matches when its state ID is
        /// any element of TreasureStatesID; an empty array yields an empty list.
        /// </summary>
        private List<RTypicalTreasure> GetListCurrency(int currencyMode, decimal[] TreasureStatesID)
        {
            if (currencyMode == 0)
                return RegistersTreasureStates.Where(
                    z =>
                        TreasureStatesID.Contains(z.TreasureCategoryStateID) &&
                        z.TypicalTreasure.Category.ID == 1 &&
                        z.TypicalTreasure.Currency.ID != RCurrency.ResidentCurrency.ID)
                    .GroupBy(i => i.TypicalTreasure)
                    .Select(s => s.Key).ToList();
            if (currencyMode == 1)
                return RegistersTreasureStates.Where(
                    z =>
                        TreasureStatesID.Contains(z.TreasureCategoryStateID) &&
                        z.TypicalTreasure.Category.ID == 1)
                    .GroupBy(i => i.TypicalTreasure)
                    .Select(s => s.Key).ToList();

            // Unlike the single-state overload, the fallback mode here still uses the given state
            // IDs and keeps only the resident currency.
            return RegistersTreasureStates.Where(
                    z =>
                        TreasureStatesID.Contains(z.TreasureCategoryStateID) &&
                        z.TypicalTreasure.Category.ID == 1 &&
                        z.TypicalTreasure.Currency.ID == RCurrency.ResidentCurrency.ID)
                .GroupBy(i => i.TypicalTreasure)
                .Select(s => s.Key).ToList();
        }

        /// <summary>
        /// Checks are category-2 treasures; no currency filter is applied. Grouping by treasure
        /// turns several matching state rows for one treasure into one list entry.
        /// </summary>
        private List<RTypicalTreasure> GetListCheck(decimal TreasureStateID)
        {
            return RegistersTreasureStates.Where(
                        z =>
                            z.TreasureCategoryStateID == TreasureStateID &&
                            z.TypicalTreasure.Category.ID == 2)
                    .GroupBy(i => i.TypicalTreasure)
                    .Select(s => s.Key).ToList();
        }
        
        /// <summary>
        /// Array form of the check filter: a row matches when its state ID appears in
        /// TreasureStatesID, for example 5 or 6 for operation 16.
        /// </summary>
        private List<RTypicalTreasure> GetListCheck(decimal[] TreasureStatesID)
        {
            return RegistersTreasureStates.Where(
                        z =>
                            TreasureStatesID.Contains(z.TreasureCategoryStateID) &&
                            z.TypicalTreasure.Category.ID == 2)
                    .GroupBy(i => i.TypicalTreasure)
                    .Select(s => s.Key).ToList();
        }

   }
}
