/*
 * Represents a consolidated account tree. Its attributes load it with RFEE.SvodAccountTree_GetCRS,
 * passing ID as p_nACGR, and bind delete and the attribute-driven save to RFEE.Empty. The XML
 * overrides hand off to RConsolidatedAccountTreeXML. Three saved codes back public objects: SBCD
 * backs the settlement bank, MBST the object type, and ACRC the currency. Each getter builds its
 * object from the code and caches it, and each setter writes the object's ID back. For the bank
 * and the currency, code -1 stands for "not used" and maps to a placeholder object with ID -1, so
 * choosing the placeholder saves -1 again.
 */
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Commissions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Competition;
using QUARATOR.BusinessFactory;
using QUARATOR.Financial.Trees.Services;

namespace QUARATOR.Financial.Trees
{
    [RLoadProcedure("RFEE.SvodAccountTree_GetCRS", AutoAddErrorParam=false)]
    [RSavedClassProperty("p_nACGR", "p_nACGR", "ID", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("NAME", "", "Name")]
    [RDeleteProcedure("RFEE.Empty", AutoAddErrorParam = true)]
    [RSavedProcedure("RFEE.Empty", ThisOnly = true, CallLoad = false)]
    public class RConsolidatedAccountTree : ROverloadedOnServerObject
    {
        #region - Constructors -

        public RConsolidatedAccountTree()
            : base()
        { 
        }

        public RConsolidatedAccountTree(decimal iD)
            : base(iD)
        {
        }

        public RConsolidatedAccountTree(bool isNew)
            : base(isNew)
        {
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// Saved as column C46SBCD and parameter p_nSBCD. Reads call CheckLoad first.
        /// </summary>
        [RSavedProperty("C46SBCD", "p_nSBCD")]
        private decimal? SBCD
        {
            get
            {
                CheckLoad();
                return nSBCD;
            }
            set
            {
                nSBCD = value;
            }
        }

        private decimal? nSBCD;
        private IBank settlementBank;

        public IBank SettlementBank
        {
            get
            {
                CheckLoad();

                // A null SBCD leaves the bank null. -1 gives the placeholder bank. Any other code
                // is fetched through the factory, so 15 gives GetObject(15, IBank). The result is
                // cached until the setter replaces it.
                if (settlementBank == null)
                {
                    if (SBCD != null)
                    {
                        if(SBCD == (decimal)-1 && SBCD != null)
                        {
                            settlementBank = EmptySettlementBank;
                        }
                        else
                        {
                            settlementBank = RBusinessObjectFactory.Current.GetObject(SBCD.Value, typeof(IBank)) as IBank;
                        }
                    }
                }

                return settlementBank;
            }
            set
            {
                settlementBank = value;

                // Assigning EmptySettlementBank stores -1, which the getter maps back to the
                // placeholder. Null clears the code.
                nSBCD = settlementBank == null ? (decimal?)null : settlementBank.ID;
                RaisePropertyChanged<IBank>(() => SettlementBank);
            }
        }

        /// <summary>
        /// Each tree makes its own placeholder, the first time it is read. It is a new bank object
        /// with ID -1 and a display name that means "not used".
        /// </summary>
        private RBank emptySettlementBank;
        public RBank EmptySettlementBank
        {
            get
            {
                if (emptySettlementBank == null)
                {
                    emptySettlementBank = new RBank(true);
                    emptySettlementBank.ID = (decimal)-1;
                    emptySettlementBank.Name = "<Не используется>";
                }

                return emptySettlementBank;
            }
        }

        [RSavedProperty("C46MBST", "p_nMBST")]
        private decimal? MBST
        {
            get
            {
                CheckLoad();
                return nMBST;
            }
            set
            {
                nMBST = value;
            }
        }

        private decimal? nMBST;
        private IStandardCollectionItem objectType;

        public IStandardCollectionItem ObjectType
        {
            get
            {
                CheckLoad();

                if (objectType == null)
                {
                    // The stored decimal is cast to int before the lookup in ObjectTypes. A code
                    // with no match leaves the field null, and the lookup runs again on the next
                    // read.
                    if(MBST != null)
                        objectType = ObjectTypes.FindByID((int)MBST.Value);
                }

                return objectType;
            }
            set
            {
                objectType = value;

                RaisePropertyChanged<IStandardCollectionItem>(() => ObjectType);
                // Stores the item's ID. Null clears the code.
                nMBST = (objectType == null) ? (decimal?)null : (decimal)objectType.ID;
            }
        }

        private RStandardCollection objectTypes;

        public RStandardCollection ObjectTypes
        {
            get
            {
                CheckLoad();

                if (objectTypes == null)
                {
                    // Fetched once per tree from the standard collection of account tree types.
                    objectTypes = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AccountTreeTypes);
                }

                return objectTypes;
            }
        }

        [RSavedProperty("C46ACRC", "p_nACRC")]
        private decimal? ACRC
        {
            get
            {
                CheckLoad();
                return nACRC;
            }
            set
            {
                nACRC = value;
            }
        }

        private decimal? nACRC;
        private ICurrency currency;

        public ICurrency Currency
        {
            get
            {
                CheckLoad();

                if (currency == null)
                {
                    if (ACRC != null)
                    {
                        // This follows the same rules as the bank. Null stays null, -1 gives the
                        // placeholder, and any other code is looked up in the shared currency
                        // collection. A code with no match leaves the field null, so it is looked
                        // up again on the next read.
                        if (ACRC == (decimal)-1 && ACRC != null)
                        {
                            currency = EmptyCurrency;
                        }
                        else
                        {
                            currency = RCurrencyCollection.CurrencyCollection.Find(ACRC.Value);
                        }
                    }
                }

                return currency;
            }
            set
            {
                currency = value;

                RaisePropertyChanged<ICurrency>(() => Currency);
                // Assigning EmptyCurrency stores -1. Null clears the code.
                nACRC = currency == null ? (decimal?)null : currency.ID;
            }
        }

        /// <summary>
        /// A per-tree placeholder currency with ID -1. It is marked New and created the first time
        /// it is read.
        /// </summary>
        private RCurrency emptyCurrency;
        public RCurrency EmptyCurrency
        {
            get
            {
                if (emptyCurrency == null)
                {
                    emptyCurrency = new RCurrency();
                    emptyCurrency.New = true;
                    emptyCurrency.ID = (decimal)-1;
                    emptyCurrency.Name = "<Не используется>";
                }

                return emptyCurrency;
            }
        }

        #endregion

        #region - Overrides -

        /// <summary>
        /// Reads the tree's XML from the database. See RConsolidatedAccountTreeXML.
        /// </summary>
        protected override string GetXML()
        {
            RConsolidatedAccountTreeXML xmlTree = new RConsolidatedAccountTreeXML(this);
            return xmlTree.GetXMLClobContent();
        }

        /// <summary>
        /// Sends the node to the save service and returns the tree id that it reports.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, System.Xml.XmlNode loadedFromXMLDocument)
        {
            RConsolidatedAccountTreeXML xmlTree = new RConsolidatedAccountTreeXML(this);           
            return xmlTree.SaveFromXML(loadedFromXMLDocument, pConnection);
        }

        #endregion
    }
}
