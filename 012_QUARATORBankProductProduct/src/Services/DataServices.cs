/*
 * Declares database service calls through attributes: a period-type list read as a collection,
 * deleting a product's group card parameter links, serializing a product to XML text, and
 * restoring a product from such text. Each bound property maps to the named parameter in its
 * RServicePropertyAttribute. Inputs are set only through constructors because setters are private,
 * and outputs are declared with Direction Output.
 */
using System;
using System.Data;
using System.Xml;

using QUARATOR.Common;

namespace QUARATOR.BankProduct.Product.Services
{
	#region Загрузка коллекций сервисов
	[RReadCollection("PRODUCT.PeriodType_GetListCRS", Method = RReadMethod.ChildEndpoint, AutoAddErrorParam = false)]
	class RPeriodType_GetAvailListService
		:
		RCollectionServiceAdapter
	{
		/// <summary>
		/// Internal and parameterless, so only code in this assembly can create it, and it binds no
		/// parameters of its own.
		/// </summary>
		internal RPeriodType_GetAvailListService()
		{
		}
	}
	#endregion

	#region Обработка продукта
    [RServiceName("PRODUCT.GroupCardParamLink_DeleteList", AutoAddErrorParam = true)]
    class RGroupCardParamLinkListClearService
		:
		RExecServiceAdapter
    {
        #region Конструктор
        /// <summary>
        /// The product id passed here is the only value the delete call sends.
        /// </summary>
        public RGroupCardParamLinkListClearService(decimal p_nProductID)
        {
            ProductID = p_nProductID;
        }
        #endregion

        #region Свойства
        private decimal nProductID;
        [RServicePropertyAttribute("p_nAGRC")]
        public decimal ProductID
        {
            get { return nProductID; }
            private set { nProductID = value; }
        }
        #endregion
    }

    #region Сериализация в/десериализация из XML
    [RServiceName("PRODUCT.Product_SerializeToXML", AutoAddErrorParam = true)]
    class RSerializeProductToXMLService
		:
		RExecServiceAdapter
    {
        #region Конструктор
        public RSerializeProductToXMLService(decimal p_nProductID)
        {
            ProductID = p_nProductID;
        }
        #endregion

        #region Свойства
        private decimal nProductID;
        /// <summary>
        /// Same parameter name as the delete service, so both calls identify the product the same
        /// way.
        /// </summary>
        [RServicePropertyAttribute("p_nAGRC")]
        public decimal ProductID
        {
            get { return nProductID; }
            private set { nProductID = value; }
        }

        private string sProductXML;
        /// <summary>
        /// Declared as a Clob output, so the serialized product comes back as one string of any
        /// length.
        /// </summary>
        [RServicePropertyAttribute("p_sProduct",
            Direction = ParameterDirection.Output, OutDbType = DbParameterType.Clob)]
        public string ProductString
        {
            get { return sProductXML; }
            private set { sProductXML = value; }
        }

        private XmlDocument xmlProduct;
        [RNonServicePropertyAttribute]
        public XmlDocument ProductXML
        {
            get
            {
                // Parses once and caches the result in xmlProduct; returns null while
                // ProductString is null or empty.
                if (xmlProduct == null && !String.IsNullOrEmpty(ProductString))
                {
                    xmlProduct = new XmlDocument();
                    xmlProduct.LoadXml(ProductString);
                }

                return xmlProduct;
            }
        }
        #endregion
	}

	[RServiceName("PRODUCT.Product_RestoreFromXML", AutoAddErrorParam = true)]
	class RRestoreProductFromXMLService
		:
		RExecServiceAdapter
	{
		#region Конструкторы
		public RRestoreProductFromXMLService(string p_sProductXML)
		{
			ProductXML = p_sProductXML;
		}
		#endregion

		#region Свойства
		private string sProductXML;
		/// <summary>
		/// Takes text in the same p_sProduct shape that the serialize service returns, here as
		/// input.
		/// </summary>
		[RServicePropertyAttribute("p_sProduct",
			Direction = ParameterDirection.Input, OutDbType = DbParameterType.Clob)]
		public string ProductXML
		{
			get { return sProductXML; }
			private set { sProductXML = value; }
		}

		/// <summary>
		/// Nullable, so it stays null until the call fills the output parameter.
		/// </summary>
		private Nullable<decimal> nProductID;
		[RServicePropertyAttribute("p_nAGRC",
			Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
		public Nullable<decimal> ProductID
		{
			get { return nProductID; }
			private set { nProductID = value; }
		}

		private string sProtocol;
		[RServicePropertyAttribute("p_sProtocol",
			Direction = ParameterDirection.Output, OutDbType = DbParameterType.Clob)]
		public string Protocol
		{
			get { return sProtocol; }
			private set { sProtocol = value; }
		}
		#endregion
	}
    #endregion
    #endregion
}
