/*
 * Loads a deposit agreement's bank product on first access and then calls SetProduct so derived
 * agreements can fill in their defaults. The product comes from AGTP and is built with the
 * agreement's option XML when there is any. A new agreement takes that XML from XMLOptionString; a
 * saved one reads its BankProductOptional attribute and caches the result in XMLOptionString.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.AccountManage;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Exceptions;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// предоставляет обший базовый тип данных для таких бизнес-сущностей как Договор банковского обслуживания, Договор кредита, Договор вклада.
    /// </summary>
    public class RDepositAgreeBase : RBaseAgree
    {
        public RDepositAgreeBase(bool isNew = true)
            : base(isNew)
        {
        }

        public RDepositAgreeBase(decimal ID)
            : base(ID)
        { }

        public override RProductBase BankProduct
        {
            get
            {
                // The load runs only while no product is cached and AGTP is positive; otherwise
                // the cached value, or null, is returned.
                if (_bankProdict == null && AGTP > 0)
                {
                    try
                    {
                        base.CheckLoad();
                        _bankProdict = pr_GetProductWithOptions();
                        if (_bankProdict == null)
                            _bankProdict = RBusinessObjectFactory.Current.GetObject<RProductBase>((int)AGTP);

                        // A product built without options in pr_GetProductWithOptions arrives
                        // unloaded and is loaded here.
                        if (!_bankProdict.IsLoaded)
                            _bankProdict.Load();
                    }
                    catch (RDBNotFoundException)
                    {
                        // The log message names the agreement ID, while the rethrown exception
                        // names only the product ID.
                        REnvironment.Current.Protocol.PutDebugMessage("Банковский продукт c идентификатором " + AGTP + " не найден. ID договора " + this.ID);
                        throw new RDBNotFoundException("Банковский продукт c идентификатором " + AGTP + " не найден.");
                    }
                    SetProduct();
                }
                return _bankProdict;
            }
            
            set {
                // Assigning a product also reruns SetProduct for the new product.
                base.BankProduct = value;
                SetProduct();
            }
        }


        protected RProductBase pr_GetProductWithOptions()
        {
            RProductBase bankProduct = null;

            string optstr = pr_getXmlOptionString();
            // Without options, the product is built from AGTP only and is returned unloaded.
            if (string.IsNullOrEmpty(optstr))
                return new RProductBase(AGTP);

            // The options are wrapped in one root element unless the text already contains that
            // name, so "<A/><B/>" becomes "<BANKPRODUCT_OPTIONS><A/><B/></BANKPRODUCT_OPTIONS>".
            optstr = optstr.Contains(@"BANKPRODUCT_OPTIONS") ? optstr : "<BANKPRODUCT_OPTIONS>" + optstr + "</BANKPRODUCT_OPTIONS>"; 

            bankProduct = new RProductBase(this.AGTP, optstr);

            try
            {
                bankProduct.Load();
            }
            catch (RGeneralException e)
            {
                throw e;
            }
            return bankProduct;
        }


        /// <summary>
        /// Формирование строки с xml-описанием опций договора.
        /// </summary>
        /// <returns>Строка с xml-описанием опций договора.</returns>
        private string pr_getXmlOptionString()
        {
            RProductBase product = null;

            // Options already set on a new agreement are used as they are; a new agreement without
            // them, or one with ID 0 or less, gets null.
            if (this.New && !string.IsNullOrEmpty(XMLOptionString))
            {
                return XMLOptionString;
            }

            if (!this.New && (this.ID > 0))
            {
                _subOPtionObj subOpt = null;
                // The options object is keyed by agreement ID and ProductTpid, or by the AGTP
                // product's metadata ID when ProductTpid is not positive.
                if (ProductTpid <= 0)
                {
                    product = new RProductBase(AGTP);
                    subOpt = new _subOPtionObj(ID, product.MetaDataID, ObjectUsingMode.UsingObjectManager) { New = false };
                }
                else
                {
                    subOpt = new _subOPtionObj(ID, ProductTpid, ObjectUsingMode.UsingObjectManager) { New = false };
                }
                IAttributeValue ret = null;

                if (!subOpt.TryGetValue(AttributeSystemName.BankProductOptional, out ret))
                    return null;

                XDocument xdoc = new XDocument(new XElement("root"));
                XmlDocument doc = xdoc.ToXmlDocument();
                // The attribute writes itself under a scratch "root" element, and the inner XML of
                // the node it returns becomes the option string.
                XmlNode parentNode = ((IXmlSerialaze)ret).AppendToXML(doc);


                XMLOptionString = parentNode.InnerXml;

                return XMLOptionString;
            }
            else return null;
        }

    }
}
