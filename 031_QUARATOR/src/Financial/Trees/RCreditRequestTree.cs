/*
 * Business object for a credit request tree whose content travels as XML. It loads its header
 * through RFEE.RequestTree_GetCRS with ID bound to p_nTRGR, while the regular save and delete
 * procedures point to RFEE.Empty. The tree body is read by GetXML and written by SaveFromXML, and
 * both delegate to RCreditRequestTreeXML. SettlementBank exposes the stored settlement-bank id as
 * a bank object.
 */
using QUARATOR.Common;
using System.Linq.Expressions;
using System.Xml;
using System.Data;
using QUARATOR.Financial.Trees.Services;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Financial.Trees
{
    [RSavedProcedure("RFEE.Empty", CallLoad = false, ThisOnly = true)]
    [RLoadProcedure("RFEE.RequestTree_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nTRGR", "p_nTRGR", "ID", LoadOraType = DbParameterType.Integer,
        LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Integer,
        SavedDirection = System.Data.ParameterDirection.InputOutput)]  
    [RSavedClassProperty("NAME", "", "Name")]
    [RDeleteProcedure("RFEE.Empty", AutoAddErrorParam = true)]
    public class RCreditRequestTree : ROverloadedOnServerObject   
    {
        public RCreditRequestTree() : base() { }

        public RCreditRequestTree(decimal iD) : base(iD) { }

        public RCreditRequestTree(bool isNew) : base(isNew) { }

        [RSavedProperty("C48SBCD","p_nSBCD")]
        private decimal? SBCD
        {
            get { CheckLoad(); return nSBCD; }
            set { nSBCD = value; }
        }

        /// <summary>
        /// Cache for the resolved bank. The getter looks the bank up only while this field is null,
        /// and the setter replaces it together with nSBCD.
        /// </summary>
        private IBank settlementBank;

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
                        // A null SBCD leaves the bank null. An id that the factory does not
                        // resolve to an IBank also yields null through the as-cast.
                        settlementBank = RBusinessObjectFactory.Current.GetObject(SBCD.Value, typeof(IBank)) as IBank;
                    }
                }

                return settlementBank;
            }
            set
            {
                settlementBank = value;
                nSBCD = (settlementBank != null) ? settlementBank.ID : (decimal?)null;
                RaisePropertyChanged(() => SettlementBank);
            }
        } 

        protected override string GetXML()
        {
            RCreditRequestTreeXML connected = new RCreditRequestTreeXML(this);
            return connected.GetXMLClobContent();
        }

        /// <summary>
        /// Returns the tree id that the save procedure reports back, or throws if the procedure
        /// reports an error.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            RCreditRequestTreeXML connected = new RCreditRequestTreeXML(this);
            return connected.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
    }

}
