/*
 * Represents a link from a main bank product to a subordinated product, along with the
 * subordinated product's category ID, a flag bitmask and an archive ID. Both products are kept as
 * IDs with cached objects that are fetched on first read. The ID setters are private, so outside
 * code sets links through the object properties or through MakeNewProductLink. The flags are held
 * twice, as the decimal nFLAGs and the enum enumFlags, and the FLAGs and IsDefault setters each
 * update both. The main product's PropertyChanged event keeps the link's main product ID and its
 * New state in step.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Класс, представляющий связь банковских продуктов
    /// </summary>
    [RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedProcedure("PRODUCT.ProductLink_Save", AutoAddErrorParam = true)]
    [RDeleteProcedure("PRODUCT.ProductLink_Delete", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "p_bNew", "New")]
    public class RProductLink : RBaseObject
    {
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// </summary>
        public RProductLink() { }

        #region Присвоенные поля

        #region ID главного продукта

        /// <summary>
        /// ID главного продукта
        /// </summary>
        private decimal nMainProductID = 0;

        /// <summary>
        /// ID главного продукта
        /// </summary>
        [RSavedProperty("t58agrc", "p_nAGRC", DeleteName = "p_nAGRC")]
        public decimal MainProductID
        {
            // Calls CheckLoad before returning the field, the same pattern used by every stored
            // property here.
            get
            {
                CheckLoad();
                return nMainProductID;
            }
            // Private, so it is only set from inside the class. It clears the cached main product
            // so the next MainProduct read fetches the object for the new ID.
            private set
            {
                nMainProductID = value;
                objMainProduct = null;
                NotifyPropertyChanged(() => MainProduct);//WS
            }
        }

        #endregion ID главного продукта

        #region Главный продукт БС

        /// <summary>
        /// Главный продукт БС
        /// </summary>
        private IProductBase objMainProduct = null;
        /// <summary>
        /// Главный продукт БС
        /// </summary>
        public IProductBase MainProduct
        {
            get
            {
                // Fetches only when nothing is cached and the ID is positive, then subscribes so
                // MainProduct_PropertyChanged sees the product's ID and New changes.
                if (objMainProduct == null && MainProductID > 0)
                {
                    objMainProduct = RBusinessObjectFactory.Current.GetObject<IProductBase>(MainProductID);
                    objMainProduct.PropertyChanged += MainProduct_PropertyChanged;
                }
                return objMainProduct;
            }
            set
            {
                // A null value throws ArgumentNullException, so a main product can be replaced but
                // not cleared.
                if (value != null)
                {
                    // Removes the handler from the previous main product so its events stop
                    // updating this link.
                    if (objMainProduct != null) objMainProduct.PropertyChanged -= MainProduct_PropertyChanged; //Удаляем подписку на старый объект
                    objMainProduct = value; //Присваиваем новый объект
                    if (objMainProduct != null) objMainProduct.PropertyChanged += MainProduct_PropertyChanged; //Подписываемся на новый объект новый

                    // Writes the field rather than calling the MainProductID setter, which would
                    // clear the object just cached.
                    nMainProductID = objMainProduct.ID; //Обновляем cтарое поле объекта
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства MainProduct объекта класса связи банковских продуктов");
                NotifyPropertyChanged(() => MainProduct);//WS
            }
        }

        #endregion Главный продукт БС# 

        #region ID категории подчиненного продукта

        /// <summary>
        /// ID категории подчиненного продукта
        /// </summary>
        private decimal? nSubordinatedProductCategoryID = null;

        /// <summary>
        /// ID категории подчиненного продукта
        /// </summary>
        [RSavedProperty("t58bacp", "p_nBACP", DeleteName = "p_nBACP")]
        public decimal? SubordinatedProductCategoryID
        {
            // Nullable, starting as null. It is written either here or by the SubordinatedProduct
            // setter, and no change notification is raised for it.
            get
            {
                CheckLoad();
                return nSubordinatedProductCategoryID;
            }
            private set
            {
                nSubordinatedProductCategoryID = value;
            }
        }

        #endregion ID категории подчиненного продукта

        #region ID подчиненного продукта

        /// <summary>
        /// ID подчиненного продукта
        /// </summary>
        private decimal nSubordinatedProductID = 0;

        /// <summary>
        /// ID подчиненного продукта
        /// </summary>
        [RSavedProperty("t58sagr", "p_nSAGR", DeleteName = "p_nSAGR")]
        public decimal SubordinatedProductID
        {
            get
            {
                CheckLoad();
                return nSubordinatedProductID;
            }
            // Clears the cached subordinated product so the next SubordinatedProduct read fetches
            // the object for the new ID.
            private set
            {
                nSubordinatedProductID = value;
                objSubordinatedProduct = null;
                NotifyPropertyChanged(() => SubordinatedProduct);//WS
            }
        }

        #endregion ID подчиненного продукта

        #region Подчиненный продукт

        /// <summary>
        /// Подчиненный продукт
        /// </summary>
        private RProductBase objSubordinatedProduct = null;

        /// <summary>
        /// Подчиненный продукт
        /// </summary>
        public RProductBase SubordinatedProduct
        {
            get
            {
                // Uses the same lazy fetch as MainProduct, but no event subscription is made for
                // the subordinated product.
                if (objSubordinatedProduct == null && SubordinatedProductID > 0)
                {
                    objSubordinatedProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(SubordinatedProductID);
                }

                return objSubordinatedProduct;
            }
            set
            {
                if (value != null)
                {
                    objSubordinatedProduct = value;
                    nSubordinatedProductID = objSubordinatedProduct.ID;
                    // The category comes from the product's TypicalAgreeCategory. Because of "as
                    // decimal?", a Value that is not a boxed decimal gives null instead of
                    // throwing.
                    nSubordinatedProductCategoryID = objSubordinatedProduct.TypicalAgreeCategory.Value as decimal?;
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства SubordinatedProduct объекта класса связи банковских продуктов");
                // One notification is raised after the subordinated product ID and the category
                // have both been updated.
                NotifyPropertyChanged(() => SubordinatedProduct);//WS
            }
        }

        #endregion Подчиненный продукт

        #region Флаги

        /// <summary>
        /// Флаги (битовая маска)
        /// </summary>
        private decimal nFLAGs = 0;

        /// <summary>
        /// Флаги (битовая маска)
        /// </summary>
        [RSavedProperty("t58safl", "p_nSAFL")]
        private decimal FLAGs
        {
            get
            {
                CheckLoad();
                return nFLAGs;
            }
            set
            {
                nFLAGs = value;
                // Converts the stored decimal to the enum so the IsDefault getter, which reads
                // enumFlags and not nFLAGs, reflects the value just set.
                enumFlags = (RProductLinkFlags)nFLAGs;
                NotifyPropertyChanged(() => IsDefault);//WS
            }
        }

        /// <summary>
        /// Флаги
        /// </summary>
        private RProductLinkFlags enumFlags = RProductLinkFlags.NoBits;

        /// <summary>
        /// Признак "По умолчанию продукт или категория"
        /// </summary>
        public bool IsDefault
        {
            get
            {
                CheckLoad();
                // Tests only the Default bit; other bits in the mask do not affect the result.
                return enumFlags.BitGet(RProductLinkFlags.Default);
            }
            set
            {
                // Sets or clears only the Default bit, so any other bits already in enumFlags are
                // kept.
                if (value)
                {
                    enumFlags = enumFlags.BitSet(RProductLinkFlags.Default);
                }
                else
                {
                    enumFlags = enumFlags.BitClear(RProductLinkFlags.Default);
                }
                // Copies the mask back through int into nFLAGs so the saved FLAGs value matches.
                // It writes the field directly rather than the FLAGs setter, which would recast
                // the mask.
                nFLAGs = (decimal)(int)enumFlags;
                NotifyPropertyChanged(() => IsDefault);//WS
            }
        }

        #endregion Флаги

        /// <summary>
        /// ARCHIVE
        /// </summary>
        private decimal nARH = 0;

        /// <summary>
        /// ARCHIVE
        /// </summary>
        [RSavedProperty("t58_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get
            {
                CheckLoad();
                return nARH;
            }
            set
            {
                // Stores the value only, with no change notification.
                nARH = value;
            }
        }

        #endregion Присвоенные поля

        #region Доп. методы

        public static RProductLink MakeNewProductLink(RProductBase p_objMainProduct, RProductBase p_objSubordinatedProduct)
        {
            // The object initializer runs MainProduct, then SubordinatedProduct, then New=true. A
            // null argument therefore throws from the matching setter, and the category is filled
            // from the subordinated product.
            return new RProductLink() { MainProduct = p_objMainProduct, SubordinatedProduct = p_objSubordinatedProduct, New=true };
        }

        #region Обработчики событий классов бизнес-объектов в св-вах данного класса

        /// <summary>
        /// Обработчик события изменения д/данных ГЛАВНОГО ПРОДУКТа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainProduct_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads through MainProduct, the cached object. An ID change is copied into the link.
            // For New, only true is passed on: a main product becoming new marks the link new, but
            // the link's flag is not cleared when the product stops being new. Other property
            // names, including Deleted, are ignored.
            switch (e.PropertyName)
            {
                case "ID":
                    nMainProductID = MainProduct.ID;
                    break;
                case "New":
                    if (MainProduct.New)
                        New = true; //Обновляем cтарое поле объекта, если новый хозяин объекта в новом состоянии (содержит записи)
                    break;
            }
        }

        #endregion Обработчики событий классов бизнес-объектов в св-вах данного класса

        #endregion Доп. методы
    }
}
