/*
 * Business object for a port tree keyed by settlement bank: its ID is bound to p_nSBCD on both
 * load and save. The load procedure is RFEE.PortTree_GetCRS, while save and delete point to
 * RFEE.Empty. The tree body is exchanged as XML through RPortTreeXML. SettlementBank turns the
 * stored SBCD into a bank object and uses a placeholder bank with ID -1 for the bank as a whole.
 */
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Financial.Trees.Services;
using System.Xml;
using System.Linq.Expressions;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Financial.Trees
{
    [RSavedProcedure("RFEE.Empty", CallLoad = false, ThisOnly = true)]
    [RLoadProcedure("RFEE.PortTree_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("NAME", "", "Name")]
    [RDeleteProcedure("RFEE.Empty",   AutoAddErrorParam = true)]
    [RSavedClassProperty("p_nSBCD", "p_nSBCD", "ID", LoadOraType = DbParameterType.Integer,
        LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Integer,
        SavedDirection = System.Data.ParameterDirection.InputOutput)]  
    public class RPortTree : ROverloadedOnServerObject   
    {
        public RPortTree() : base() { }

        public RPortTree(decimal iD) : base(iD) { }

        public RPortTree(bool isNew) : base(isNew) { }
   

        private IBank settlementBank;

        [RSavedProperty("C45SBCD","p_nSBCD")]
        private decimal? SBCD
        {
            get { CheckLoad(); return nSBCD; }
            set { nSBCD = value; }
        }

        private decimal? nSBCD;//Счет БС
        public IBank SettlementBank
        {
            get
            {
                CheckLoad();
                if (settlementBank == null)
                {
                    if (SBCD != null)
                    {
                        // For example, SBCD = -1 returns the EmptySettlementBank placeholder
                        // without querying the factory, and SBCD = 42 asks the factory for bank
                        // 42. A null SBCD leaves the bank null.
                        if (SBCD == -1)//Если задан банк в целом
                        {
                            settlementBank = EmptySettlementBank;
                        }
                        else
                        {                        
                            settlementBank = RBusinessObjectFactory.Current.GetObject(SBCD.Value, typeof(Business.BankTopology.IBank)) as IBank;
                        }
                    }
                }

                return settlementBank;
            }
            set
            {
                settlementBank = value;
                // Assigning EmptySettlementBank stores -1 in nSBCD, and the getter maps -1 back to
                // the placeholder, so the whole-bank choice survives a round trip.
                nSBCD = (settlementBank != null) ? settlementBank.ID : (decimal?)null;
                RaisePropertyChanged(() => SettlementBank);
            }
        }

        //Объект для хранения пустого банка
        private Business.BankTopology.RBank emptySettlementBank;

        /// <summary>
        /// Created lazily once per tree instance, with ID -1 and a display name. Repeated reads
        /// return the same object that the -1 branch of SettlementBank uses.
        /// </summary>
        public Business.BankTopology.RBank EmptySettlementBank
        {
            get
            {
                if (emptySettlementBank == null)
                {
                    emptySettlementBank = new Business.BankTopology.RBank(true);
                    emptySettlementBank.ID = -1;
                    emptySettlementBank.Name = "<Банк в целом>";
                }
                return emptySettlementBank;
            }
        }

        protected override string GetXML()
        {
            RPortTreeXML connected = new RPortTreeXML(this);
            return connected.GetXMLClobContent();
        }

        /// <summary>
        /// Returns the SBCD value that the save procedure reports, which is this tree's key.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            RPortTreeXML connected = new RPortTreeXML(this);
            return connected.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
    }
}
