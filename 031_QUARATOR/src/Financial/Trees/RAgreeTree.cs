/*
 * Represents an agreement tree. Its attributes load it with RFEE.AgreeTree_GetCRS, passing ID as
 * p_nMAGR, and bind delete and the attribute-driven save to RFEE.Empty. Its XML content is read
 * and saved through the GetXML and SaveFromXML overrides, which hand off to RAgreeTreeXML. The
 * private BACP, BJID and JPID properties are the saved columns. Each one reads a backing field
 * after CheckLoad. The public ProductType, SettlementLegalPerson and ContragentLegalPerson setters
 * write into those same fields, so setting a public property changes what gets saved.
 */
using System.Xml.Serialization;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Core;
using QUARATOR.Commissions;
using QUARATOR.Financial.Trees.Services;


namespace QUARATOR.Financial.Trees
{
    [RLoadProcedure("RFEE.AgreeTree_GetCRS", AutoAddErrorParam=false)]
    [RSavedClassProperty("p_nMAGR", "p_nMAGR", "ID", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("NAME", "", "Name")]
    [RDeleteProcedure("RFEE.Empty", AutoAddErrorParam = true)]
    [RSavedProcedure("RFEE.Empty", ThisOnly = true, CallLoad = false)]
    public class RAgreeTree : ROverloadedOnServerObject
    {
        #region - Constructors -

        public RAgreeTree()
            : base()
        { 
        }

        public RAgreeTree(decimal iD)
            : base(iD)
        {
        }

        public RAgreeTree(bool isNew)
            : base(isNew)
        {
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// Saved as column C44BACP and parameter p_nBACP. Reads call CheckLoad first.
        /// </summary>
        [RSavedProperty("C44BACP", "p_nBACP")]
        private int? BACP
        {
            get
            {
                CheckLoad();
                return nBACP;
            }
            set
            {
                nBACP = value;
            }
        }

        private RAgreeTreeProduct? productType;
        public RAgreeTreeProduct? ProductType
        {
            get
            {
                CheckLoad();

                // The enum is built from the loaded number once and then cached. For example,
                // nBACP 2 becomes (RAgreeTreeProduct)2. A later change to nBACP alone does not
                // change the cached value.
                if (productType == null && nBACP != null)
                    productType = (RAgreeTreeProduct)nBACP.Value;

                return productType;
            }
            set
            {
                productType = value;

                RaisePropertyChanged<RAgreeTreeProduct?>(()=> ProductType);
                // A null product clears the saved code; otherwise the enum's number is stored.
                nBACP = productType == null ? (int?)null : (int)productType.Value;
            }
        }

        private int? nBACP;

        [RSavedProperty("C44BJID", "p_nBJID")]
        private decimal? BJID
        {
            get
            {
                CheckLoad();
                return nBJID;
            }
            set
            {
                nBJID = value;
            }
        }

        private decimal? nBJID;
        private ILegal settlementLegalPerson;

        /// <summary>
        /// Only the legal person's ID goes to BJID, which is what gets saved; a null person clears it.
        /// </summary>
        public ILegal SettlementLegalPerson
        {
            // Returns only what was assigned. The getter does not rebuild a person from a loaded
            // BJID, so it stays null until set.
            get { return settlementLegalPerson; }
            set
            {
                settlementLegalPerson = value;

                RaisePropertyChanged<ILegal>(() => SettlementLegalPerson);
                nBJID = (settlementLegalPerson == null) ? (decimal?)null : settlementLegalPerson.ID;
            }
        }

        [RSavedProperty("C44JPID", "p_nJPID")]
        private decimal? JPID
        {
            get
            {
                CheckLoad();
                return nJPID;
            }
            set
            {
                nJPID = value;
            }
        }

        private decimal? nJPID;
        private ILegal contragentLegalPerson;

        /// <summary>
        /// Like the settlement person, only the ID goes to JPID.
        /// </summary>
        public ILegal ContragentLegalPerson
        {
            // As with the settlement person, a loaded JPID does not fill this in; only the setter
            // does.
            get { return contragentLegalPerson; }
            set
            {
                contragentLegalPerson = value;

                RaisePropertyChanged<ILegal>(() => ContragentLegalPerson);
                nJPID = (contragentLegalPerson == null) ? (decimal?)null : contragentLegalPerson.ID;
            }
        }

        #endregion

        #region - Overrides -

        /// <summary>
        /// Asks the database for the tree's XML by its ID. See RAgreeTreeXML.GetXMLClobContent.
        /// </summary>
        protected override string GetXML()
        {
            RAgreeTreeXML xmlTree = new RAgreeTreeXML(this);
            return xmlTree.GetXMLClobContent();
        }

        /// <summary>
        /// Sends the node to the save service and returns the tree id that the service reports.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, System.Xml.XmlNode loadedFromXMLDocument)
        {
            RAgreeTreeXML xmlTree = new RAgreeTreeXML(this);           
            return xmlTree.SaveFromXML(loadedFromXMLDocument, pConnection);
        }

        #endregion
    }
}
