using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BankProduct.DALDAVEL.Classes;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels {
    /// <summary>
    /// Коллекция прокси классов подчиненного/-ых продукта
    /// </summary>
    [RReadCollection("PRODUCT.ProductLinkProxy_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.None)]
    public class RSubordinatesProductProxyCollection : RBaseObjectCollection<RSubordinatesProductProxy> {
        /// <summary>
        /// Главный продукта с которым будем "связывать" подчиненный/-ые продукт(-и)
        /// </summary>
        private RProductBase objMainProduct;

        /// <summary>
        /// коллекция идентификаторов доступных категорий
        /// </summary>
        private List<INamedValue> objCategoryList;

        /// <summary>
        /// Инициализация объекта RSubordinatesProductProxyCollection
        /// </summary>
        /// <param name="p_objMainProduct">Главный продукта с которым будем "связывать" подчиненный/-ые продукт(-и)</param>
        /// <param name="p_objCategoryList">Коллекция идентификаторов доступных категорий</param>
        public RSubordinatesProductProxyCollection(RProductBase p_objMainProduct, List<INamedValue> p_objCategoryList) {
            // Both values are kept only to build the service parameters below; either may be null.
            MainProduct = p_objMainProduct;
            CategoryList = p_objCategoryList;
        }

        /// <summary>
        /// идентификатор главного продукта
        /// </summary>
        private RProductBase MainProduct {
            get { return objMainProduct; }
            set { objMainProduct = value; }
        }

        /// <summary>
        /// идентификатор главного продукта
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        private decimal? MainProductID {
            // A missing main product passes null as the product ID instead of failing.
            get { return MainProduct == null ? (decimal?) null : MainProduct.ID; }
        } 

        /// <summary>
        /// идентификатор валюты выбранного продукта 
        /// </summary>
        [RServiceProperty("p_nACUR")]
        private decimal? MainProductCurrencyID {
            // Null is passed when either the product or its currency is missing.
            get { return MainProduct == null || MainProduct.Currency == null ? (decimal?) null : MainProduct.Currency.ID; }
        }

        /// <summary>
        /// идентификатор типа выбранного объекта
        /// </summary>
        [RServiceProperty("p_nOBTP")]
        private decimal? MainProductTypeID {
            get { return MainProduct == null ? (decimal?)null : MainProduct.TypeID; }
        } 
        #region Получение коллекции для сервиса
        /// <summary>
        /// коллекция идентификаторов доступных категорий
        /// </summary>
        private List<INamedValue> CategoryList {
            get { return objCategoryList; }
            set { objCategoryList = value; }
        }

        /// <summary>
        /// коллекция идентификаторов доступных категорий
        /// </summary>
        [RServiceProperty("p_sBACPs")]
        private string Categories {
            // Joins the category values with commas and no spaces, for example values 3, 7 and 12
            // give "3,7,12".
            get {
                var sb = new StringBuilder();
                // A null or empty category list gives an empty string, not null.
                if (CategoryList != null && CategoryList.Count() > 0) {
                    for (int i = 0; i < CategoryList.Count(); i++) {
                        if (i > 0) {
                            sb.Append(",");
                        }
                        sb.Append(CategoryList[i].Value);
                    }
                }
                return sb.ToString();
            }
        }
        #endregion


    }

}
