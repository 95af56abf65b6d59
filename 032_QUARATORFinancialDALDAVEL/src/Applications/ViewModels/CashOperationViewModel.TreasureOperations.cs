/*
 * Sets up the treasure-exchange form for the operation in SelectedOperation, handling IDs 8
 * through 13. Each branch sets ClientDoc.SumType and builds the amount-type choices. It then loads
 * the incoming and outgoing typical-treasure lists and preselects the first entry of each,
 * together with a state record matched by treasure ID and category state. The choice lists are
 * built locally and published to ListAmType and ListOutAmountType only at the end. Any other
 * operation ID publishes two empty lists and leaves SumType and the selections unchanged.
 */
#region ----------------- Using -----------------
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

using QUARATOR.Common;
using QUARATOR.Utils;
using QUARATOR.Threading;
using QUARATOR.Business.Core;
using QUARATOR.Business.Journal;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;

using QUARATOR.Business.Payment;
using QUARATOR.Business.Financial;

using QUARATOR.Collection;
using QUARATOR.Database;
using QUARATOR.Framework.Behaviors;
using QUARATOR.SystemMessages;
using QUARATOR.Types.Basic;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Workflow.HostingRT.Core;
#endregion

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        #region ----------------- Методы -----------------
        /// <summary>
        /// Takes no arguments and works through view-model state. It reads SelectedOperation,
        /// objClientDoc.SmallCurrency and the state collections, and writes the Selected*
        /// properties. SelectedOperation and ClientDoc are dereferenced without null checks, so
        /// both must be set before the call.
        /// </summary>
        private void SetOperationTreasure()
        {
            // Both collections start empty and are filled by at most one branch. They replace the
            // bound lists whole on every call, so earlier choices never carry over.
            RStandardCollection listAmType = new RStandardCollection();
            RStandardCollection listOutAmountType = new RStandardCollection();

            // Raised first, before the operation ID is examined, so it fires for every call,
            // including unmatched IDs.
            RaisePropertyChanged(() => AssignmentTemplateCollection);

            // The six IDs come in pairs: 8/9, 10/11 and 12/13. The even member of each pair offers
            // one output choice (ID 0). The odd member offers two choices (IDs 2 and 3) and
            // preselects one from the small-currency amount.
            if (SelectedOperation.ID == 8) // обмен чеков на валюту
            {
                // Across all branches SumType equals the operation ID minus 7: 8 gives 1, 9 gives
                // 2, and 13 gives 6.
                ClientDoc.SumType = 1;
                listAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма покупаемых чеков"));
                SelectedAmType = 1;

                listOutAmountType.Add(new RStandardCollectionItem(0, null, null, "Требуемая валюта"));
                SelectedOutAmountType = 0;

                // Checks come in and currency goes out. The arguments to GetListCheck and
                // GetListCurrency differ per branch and decide which treasures each side offers.
                ListInTypicalTreasure = GetListCheck(3);
                ListOutTypicalTreasure = GetListCurrency(2, 1);

                // Selections change only when both lists have entries. Otherwise an error window
                // is shown, and the previous Selected* values stay in place while the amount-type
                // lists are still replaced below.
                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // Looked up in RegistersTreasureStates, keyed on the first incoming treasure's
                    // ID and category state ID 3. FirstOrDefault yields null if no record matches.
                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 3);
                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    // The outgoing state is matched with category state ID 1 in every branch.
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            else if (SelectedOperation.ID == 9) // размен чеков на валюту и мелочь
            {
                ClientDoc.SumType = 2;
                listAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма покупаемых чеков"));
                SelectedAmType = 1;

                // The two output choices use IDs 2 and 3. The 0 set just below is replaced at once
                // by the small-currency check.
                listOutAmountType.Add(new RStandardCollectionItem(2, null, null, "Требуемая валюта и выдаваемая валютная мелочь"));
                listOutAmountType.Add(new RStandardCollectionItem(3, null, null, "Требуемая валюта и вносимая валютная мелочь"));
                SelectedOutAmountType = 0;

                // Only a strictly positive amount selects 2. For example, 0.50 gives 2, while 0 or
                // any negative amount gives 3.
                if(objClientDoc.SmallCurrency.Amount > 0)
                {
                    SelectedOutAmountType = 2;
                }
                else
                {
                    SelectedOutAmountType = 3;
                }

                ListInTypicalTreasure = GetListCheck(3);
                // Branches that involve small change (9, 11 and 13) call GetListCurrency with 0 as
                // the first argument. Branches 8, 10 and 12 use 2.
                ListOutTypicalTreasure = GetListCurrency(0, 1);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // This branch reads the incoming state from ListInTreasureStates, still with
                    // category state ID 3.
                    SelectedInTreasureState = ListInTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 3);

                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            else if (SelectedOperation.ID == 10) // обмен валюты на чеки
            {
                // The direction reverses: currency comes in and checks go out. The amount type is
                // ID 2, labelled as checks being sold.
                ClientDoc.SumType = 3;
                listAmType.Add(new RStandardCollectionItem(2, null, null, "Сумма продаваемых чеков"));
                SelectedAmType = 2;

                listOutAmountType.Add(new RStandardCollectionItem(0, null, null, "Требуемая валюта"));
                SelectedOutAmountType = 0;

                ListInTypicalTreasure = GetListCurrency(2, 1);
                // The outgoing checks come from GetListCheck(1), whereas the check-in branches use
                // 3 or 2.
                ListOutTypicalTreasure = GetListCheck(1);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // Incoming currency is matched with category state ID 1, the same state used
                    // for outgoing currency.
                    SelectedInTreasureState = ListInTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 1);

                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            else if (SelectedOperation.ID == 11) // обмен валюты с мелочью на чеки
            {
                ClientDoc.SumType = 4;
                listAmType.Add(new RStandardCollectionItem(2, null, null, "Сумма продаваемых чеков"));
                SelectedAmType = 2;           

                listOutAmountType.Add(new RStandardCollectionItem(2, null, null, "Требуемая валюта и выдаваемая валютная мелочь"));
                listOutAmountType.Add(new RStandardCollectionItem(3, null, null, "Требуемая валюта и вносимая валютная мелочь"));
                SelectedOutAmountType = 0;

                // Same preselection rule as operation 9: a positive small-currency amount selects
                // 2, anything else selects 3.
                if (objClientDoc.SmallCurrency.Amount > 0)
                {
                    SelectedOutAmountType = 2;
                }
                else
                {
                    SelectedOutAmountType = 3;
                }

                // This is operation 10 with small change: the incoming currency list uses first
                // argument 0, and checks still go out via GetListCheck(1).
                ListInTypicalTreasure = GetListCurrency(0, 1);
                ListOutTypicalTreasure = GetListCheck(1);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    SelectedInTreasureState = ListInTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 1);

                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }
            else if (SelectedOperation.ID == 12) // обмен чеков с сотрудником на валюту
            {
                // This mirrors operation 8, but the checks come from GetListCheck(2) and are
                // labelled as checks being paid.
                ClientDoc.SumType = 5;
                listAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма оплачиваемых чеков"));
                SelectedAmType = 1;

                listOutAmountType.Add(new RStandardCollectionItem(0, null, null, "Требуемая валюта"));
                SelectedOutAmountType = 0;

                ListInTypicalTreasure = GetListCheck(2);
                ListOutTypicalTreasure = GetListCurrency(2, 1);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // Like operation 8, the state is read from RegistersTreasureStates, but with
                    // category state ID 2 to match GetListCheck(2).
                    SelectedInTreasureState = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 2);

                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            else if (SelectedOperation.ID == 13) // обмен чеков с сотрудником на валюту и мелочь
            {
                ClientDoc.SumType = 6;
                listAmType.Add(new RStandardCollectionItem(1, null, null, "Сумма оплачиваемых чеков"));
                SelectedAmType = 1;

                listOutAmountType.Add(new RStandardCollectionItem(2, null, null, "Требуемая валюта и выдаваемая валютная мелочь"));
                listOutAmountType.Add(new RStandardCollectionItem(3, null, null, "Требуемая валюта и вносимая валютная мелочь"));
                SelectedOutAmountType = 0;

                // Same positive-amount rule as operations 9 and 11.
                if (objClientDoc.SmallCurrency.Amount > 0)
                {
                    SelectedOutAmountType = 2;
                }
                else
                {
                    SelectedOutAmountType = 3;
                }

                ListInTypicalTreasure = GetListCheck(2);
                ListOutTypicalTreasure = GetListCurrency(0, 1);

                if (ListInTypicalTreasure.Count != 0 && ListOutTypicalTreasure.Count != 0)
                {
                    SelectedInTreasure = ListInTypicalTreasure.FirstOrDefault();
                    // The incoming state comes from ListInTreasureStates with category state ID 2,
                    // pairing with GetListCheck(2) above.
                    SelectedInTreasureState = ListInTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedInTreasure.ID && i.TreasureCategoryStateID == 2);

                    SelectedOutTreasure = ListOutTypicalTreasure.FirstOrDefault();
                    SelectedOutTreasureState = ListOutTreasureStates.FirstOrDefault(i => i.TypicalTreasure.ID == SelectedOutTreasure.ID && i.TreasureCategoryStateID == 1);
                }
                else
                {
                    ShowMessageWindow("Не заданы доступные типы ценностей для рабочего места или сотрудника", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                }
            }

            // Runs after every branch, including those that showed the error window and unmatched
            // IDs. The amount-type choices therefore always follow the current operation, even
            // when no treasure was selected.
            ListAmType = listAmType;
            ListOutAmountType = listOutAmountType;
        }

        #endregion
    }
}
