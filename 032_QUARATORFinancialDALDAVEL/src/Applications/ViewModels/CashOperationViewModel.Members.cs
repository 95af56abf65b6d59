using System.Collections.Generic;
using QUARATOR.Business.Financial;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The kinds and codes the cash operation screen compares its selections with
    /// </summary>
    public partial class CashOperationViewModel
    {
        /// <summary>
        /// Which sum the client gives: the amount type keys of ListAmType (1 moves the amount into
        /// ClientDocSum, 2 into ClientDocExchangeSum)
        /// </summary>
        internal static class AmountType
        {
            public const int CurrencyAccount = 1;
            public const int ValueTREASURE = 2;
        }

        /// <summary>
        /// Buying and selling foreign cash: the IDs of the first two entries of ListOfOperation
        /// </summary>
        internal enum OperationType
        {
            Buy = 1,
            Sale = 2
        }

        /// <summary>
        /// The operations whose IDs SetVisualProperty tells apart. Buying, selling and changing
        /// foreign cash are entries 1, 2 and 4 of ListOfOperation; the others' IDs are not given in
        /// the code.
        /// </summary>
        internal enum EOperation
        {
            BuyCur = 1,
            SaleCur = 2,
            Change = 4,
            OtFiz = -23952,
            IzFiz = -23953,
            RepSymbols = -23954,
            SwapFitTreasure = -23955,
            Visit = -23956,
            In = -23957,
            Out = -23958,
            InTreasure = -23959,
            OutTreasure = -23960,
            FitInputTreasure = -23961,
            FitOutputTreasure = -23962,
            InkassaTreasure = -23963,
            FitTreasure = -23964,
            FitTreasureRep = -23965,
            FitTreasureWithOwner = -23966,
            FitOutputOutTreasure = -23967
        }

        /// <summary>
        /// Typical operation documents (IDTP) the screen serves; their database IDs are not given in the code
        /// </summary>
        internal enum ETypicalOperation
        {
            Exchange = -23968,
            Treasure = -23969,
            Kass = -23970
        }

        /// <summary>
        /// Typical operation documents of the cashier's phases; their database IDs are not given in the code
        /// </summary>
        internal enum EPhaseOperationType
        {
            ClosingCashier = -23971,
            CustomerServes = -23972,
            Operational = -23973
        }

        /// <summary>
        /// Category of a cash valuable; its database ID is not given in the code
        /// </summary>
        internal enum ETreasureCategory
        {
            Currency = -23974
        }

        /// <summary>
        /// State of a valuable in the register; its database ID is not given in the code
        /// </summary>
        internal enum ETANominalEnumeration
        {
            CASH = -23975
        }

        /// <summary>
        /// Storing place of a valuable taken in on a sale; its database ID is not given in the code
        /// </summary>
        internal enum TreasureStoringPlaceValue
        {
            SALE_INPUT = -23976
        }
    }

    /// <summary>
    /// Classification of the accounting assignment templates (T64 type)
    /// </summary>
    public enum RAssignmentTemplateClassification
    {
        /// <summary>
        /// Templates a user picks on the operation editor card; its type code is not given in the code
        /// </summary>
        UserOperationEditorCard = -23977
    }

    /// <summary>
    /// The scope of templates offered for actions with a client
    /// </summary>
    public class RAssignmentTemplateScopeActionClient
    {
        private static readonly RAssignmentTemplateScopeActionClient instance = new RAssignmentTemplateScopeActionClient();

        private RAssignmentTemplateScopeActionClient()
        {
        }

        /// <summary>
        /// Typical document the scope's templates belong to; its ID is not given in the code
        /// </summary>
        public decimal IDTP
        {
            get { return -23978; }
        }

        public static RAssignmentTemplateScopeActionClient GetInstance()
        {
            return instance;
        }
    }

    /// <summary>
    /// Reads the accounting assignment templates (T64) by classification and scope, or one by ID
    /// </summary>
    public static class RBaseAssignmentTemplate
    {
        /// <param name="p_bOnlyFirst">true: only the template of the highest priority</param>
        public static List<IAssignmentTemplate> GetTemplates(RAssignmentTemplateClassification p_classification,
            RAssignmentTemplateScopeActionClient p_scope, bool p_bOnlyFirst)
        {
            List<IAssignmentTemplate> result = new List<IAssignmentTemplate>();
            RBaseCommand command = new RBaseCommand(
                "SELECT * FROM t64 where t64type=:nType and t64fhtp=:nIDTP order by t64prio,t64fdtt");
            command.Parameters.Add("nType", (decimal)p_classification);
            command.Parameters.Add("nIDTP", p_scope.IDTP);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    RAssignmentTemplate template = new RAssignmentTemplate();
                    template.Load(reader);
                    result.Add(template);
                    if (p_bOnlyFirst)
                        break;
                }
            }
            return result;
        }

        public static IAssignmentTemplate GetTemplate(decimal p_nID)
        {
            return new RAssignmentTemplate(p_nID);
        }
    }
}
