using System;
using System.ComponentModel;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Класс, представляющий связь с группой типовых параметров карт для продукта
    /// </summary>
    [RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedProcedure("PRODUCT.GroupCardParamLink_Save", AutoAddErrorParam = true)]
    [RDeleteProcedure("PRODUCT.GroupCardParamLink_Delete", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "p_bNew", "New")]
    public class RGroupCardParamLink : RBaseObject
    {
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// </summary>
        public RGroupCardParamLink()
        { }

        /// <summary>
        /// Конструктор БЕЗ загрузки/который уже загрузил свои данные
        /// </summary>
        /// <param name="p_bNew">Новый</param>
        public RGroupCardParamLink(bool p_bNew)
            : base(p_bNew)
        { }

        /// <summary>
        /// Конструктор связи продукта с группой
        /// </summary>
        /// <param name="p_bNew">Новый</param>
        /// <param name="p_objProduct">Продукт</param>
        /// <param name="p_objGroupTypicalCardParams">Группа типовых параметров для карт</param>
        /// <param name="p_bDeleted">Удален</param>
        public RGroupCardParamLink(bool p_bNew, RProductBase p_objProduct, ICardGroup p_objGroupTypicalCardParams, bool p_bDeleted)
            : base(p_bNew)
        {
            // The product is set before the group, and both setters throw on null.
            Product = p_objProduct;
            GroupTypicalCardParam = p_objGroupTypicalCardParams;
            // The flag is set last so that the Deleted value passed in wins over anything the
            // product setter copied.
            Deleted = p_bDeleted;
        }

        #region Присвоенные поля

        #region ID продукта

        /// <summary>
        /// ID продукта
        /// </summary>
        private decimal nAGRC = 0;

        /// <summary>
        /// ID продукта
        /// </summary>
        [RSavedProperty("b32agrc", "p_nAGRC", DeleteName = "p_nAGRC")]
        private decimal ProductID
        {
            get
            {
                // CheckLoad runs before the field is read so a lazily loaded link returns its
                // stored product ID.
                CheckLoad();
                return nAGRC;
            }
            set
            {
                nAGRC = value;
                // The cached product is dropped so the next read of Product fetches the object
                // matching the new ID.
                objProduct = null;
                NotifyPropertyChanged(() => Product);//WS
            }
        }

        #endregion ID продукта

        #region Продукт банка

        /// <summary>
        /// Продукт банка
        /// </summary>
        private RProductBase objProduct = null;
        /// <summary>
        /// Продукт банка
        /// </summary>
        public RProductBase Product
        {
            get
            {
                // An ID of 0 or below means no product, and the getter then returns null.
                if (objProduct == null && ProductID > 0)
                {
                    objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(ProductID);
                    // The product is watched so that its ID, New and Deleted changes are copied
                    // onto this link.
                    objProduct.PropertyChanged += Product_PropertyChanged;
                }
                return objProduct;
            }
            set
            {
                // Null is refused; the link needs a product for its save and delete keys.
                if (value != null)
                {
                    // The old subscription is removed first so the replaced product can no longer
                    // change this link's flags.
                    if (objProduct != null) objProduct.PropertyChanged -= Product_PropertyChanged; //Удаляем подписку на старый объект
                    objProduct = value; //Присваиваем новый объект
                    if (objProduct != null) objProduct.PropertyChanged += Product_PropertyChanged; //Подписываемся на новый объект новый

                    // The field is set directly so the cache that was just assigned is not
                    // cleared.
                    nAGRC = objProduct.ID; //Обновляем cтарое поле объекта
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса 'Связь с группой типовых параметров карт'");
                NotifyPropertyChanged(() => Product);//WS
            }
        }

        #endregion Продукт банка

        /// <summary>
        /// Обработчик события изменения св-в Продукта
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ID":
                    nAGRC = Product.ID;
                    break;
                case "New":
                    New = Product.New;
                    break;
                // Deleting the product also marks this link as deleted, so the delete procedure is
                // run for it.
                case "Deleted":
                    Deleted = Product.Deleted;
                    break;
            }
        }

        /// <summary>
        /// ID группы типовых параметров для карт
        /// </summary>
        private decimal nGroupTypicalCardParamID = 0;

        /// <summary>
        /// ID группы типовых параметров для карт
        /// </summary>
        [RSavedProperty("b32cgcd", "p_nCGCD", DeleteName = "p_nCGCD")]
        private decimal GroupTypicalCardParamID
        {
            get
            {
                CheckLoad();
                return nGroupTypicalCardParamID;
            }
            set
            {
                nGroupTypicalCardParamID = value;
                objGroupTypicalCardParam = null;
                NotifyPropertyChanged(() => GroupTypicalCardParam);//WS
            }
        }

        /// <summary>
        /// Кэш для группы типовых параметров для карт
        /// </summary>
        private ICardGroup objGroupTypicalCardParam = null;
        /// <summary>
        /// Группа типовых параметров для карт
        /// </summary>
        public ICardGroup GroupTypicalCardParam
        {
            get
            {
                // A group ID of 0 means no group is linked, and the getter then returns null.
                if (objGroupTypicalCardParam == null && GroupTypicalCardParamID > 0)
                {
                    objGroupTypicalCardParam = (ICardGroup)RBusinessObjectFactory.Current.GetObject(GroupTypicalCardParamID, typeof(ICardGroup));
                }

                return objGroupTypicalCardParam;
            }
            set
            {
                // Null is refused because the group ID is part of the delete key p_nCGCD.
                if (value == null)
                    throw new ArgumentNullException("Не допустимое значение для свойства GroupTypicalCardParam объекта класса 'Связь с группой типовых параметров карт'");

                objGroupTypicalCardParam = value;
                nGroupTypicalCardParamID = objGroupTypicalCardParam.ID;
                NotifyPropertyChanged(() => GroupTypicalCardParam);//WS
            }
        }

        /// <summary>
        /// ARCHIVE
        /// </summary>
        private decimal nARH = 0;

        /// <summary>
        /// ARCHIVE
        /// </summary>
        [RSavedProperty("b32_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get
            {
                CheckLoad();
                return nARH;
            }
            set
            {
                nARH = value;
            }
        }

        #endregion Присвоенные поля

        #region Переопределенные методы

        /// <summary>
        /// Метод необхотим для правильной работы метода Contains() для коллекции по нескольким критериям
        /// </summary>
        /// <param name="p_objGroupCardParamLink">Объект, с которым сравнивают</param>
        /// <returns></returns>
        public override bool Equals(object p_objGroupCardParamLink)
        {
            if (p_objGroupCardParamLink == null) return false;
            RGroupCardParamLink l_objGroupCardParamLink = p_objGroupCardParamLink as RGroupCardParamLink;
            if (l_objGroupCardParamLink == null) return false;
            if (object.ReferenceEquals(this, l_objGroupCardParamLink)) return true;//Если ссылки равны

            // Auto-load is turned off on both objects so the comparison does not read from the
            // database.
            bool s = this.DisableAutoLoad;
            bool t = l_objGroupCardParamLink.DisableAutoLoad;
            this.DisableAutoLoad = true;
            l_objGroupCardParamLink.DisableAutoLoad = true;

            // The other link's product and group objects are compared, not its raw IDs, so a link
            // with either object missing is never equal.
            if ((l_objGroupCardParamLink.Product != null && ProductID == l_objGroupCardParamLink.Product.ID) &&
                (l_objGroupCardParamLink.GroupTypicalCardParam != null && GroupTypicalCardParamID == l_objGroupCardParamLink.GroupTypicalCardParam.ID))
            {
                // Each object's previous auto-load setting is restored on both paths.
                this.DisableAutoLoad = s;
                l_objGroupCardParamLink.DisableAutoLoad = t;
                return true;
            }

            this.DisableAutoLoad = s;
            l_objGroupCardParamLink.DisableAutoLoad = t;

            return false;
        }

        #endregion
    }
}
