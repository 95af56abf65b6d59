/*
 * Wraps a subordinate-product link proxy for data binding. It maps the proxy's Deleted flag to an
 * inverted IsUsing flag and keeps IsDefault consistent with it. Turning usage off also clears the
 * default, and turning the default on also turns usage on. The two setters call each other, so one
 * change can raise two notifications, with the nested property reported first.
 */
using System;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Financial;
using QUARATOR.Collection;
using QUARATOR.BankProduct.DALDAVEL.Common;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Вью-модель подчиненных банковских продуктов, выпускаемых с последующим скорингом.
    /// </summary>
    public class RSubordinatesProductsVM : INotifyPropertyChanged
    {
        #region Поля

        /// <summary>
        /// Объект-связка подчиненного банковского продукта , выпускаемого с последующим скорингом (дополнительный).
        /// </summary>
        RSubordinatesProductProxy objProductLink;

        /// <summary>
        /// Флаг режима работы объекта.
        /// </summary>
        bool bIsEditOrNewObject;

        #endregion

        #region Конструкторы

        /// <summary>
        /// The link is stored as given; IsUsing and IsDefault read it directly, so they require a
        /// non-null link.
        /// </summary>
        internal RSubordinatesProductsVM(RSubordinatesProductProxy p_objProductLink, bool p_bIsEditOrNewObject)
        {
            ProductLink = p_objProductLink;
            IsEditOrNewObject = p_bIsEditOrNewObject;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Объект-связка подчиненного банковского продукта , выпускаемого с последующим скорингом (дополнительный).
        /// </summary>
        public RSubordinatesProductProxy ProductLink
        {
            get
            {
                return objProductLink;
            }
            private set
            {
                objProductLink = value;
            }
        }

        /// <summary>
        /// Флаг признака использования.
        /// </summary>
        public bool IsUsing
        {
            get
            {
                // IsUsing is simply the inverse of the proxy's Deleted flag.
                if (this.ProductLink.Deleted)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value)
                    this.ProductLink.Deleted = false;
                else
                {
                    this.ProductLink.Deleted = true;
                    // A product that is not used cannot stay the default. The nested call passes
                    // false, so it does not call back into IsUsing.
                    this.IsDefault = false;
                }
                NotifyPropertyChanged("IsUsing");
            }
        }

        /// <summary>
        /// Флаг признака использования по умолчанию.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return ProductLink.IsDefault;
            }
            set
            {
                // The proxy is written before usage is forced on. For example, setting IsDefault
                // to true on a deleted link sets Deleted to false, raises IsUsing, and then raises
                // IsDefault. No loop occurs because IsUsing(true) does not touch IsDefault.
                ProductLink.IsDefault = value;
                if (value)
                    this.IsUsing = true;
                NotifyPropertyChanged("IsDefault");
            }
        }

        /// <summary>
        /// Режим работы объекта.
        /// </summary>
        public bool IsEditOrNewObject
        {
            get
            {
                return bIsEditOrNewObject;
            }
            private set
            {
                bIsEditOrNewObject = value;
            }
        }

        #endregion

        #region События

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Методы

        #region NotifyPropertyChanged

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #endregion
    }
}
