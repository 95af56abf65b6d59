/*
 * Wraps one product-report link for data binding. It exposes the linked report's name, a document
 * type short name looked up in the standard report-type dictionary, and a printing group chosen
 * from a list. That list is built once from the user product-report groups plus a placeholder
 * entry with ID 0. The placeholder stands for "no group": the getter shows it when the link holds
 * no group, and the setter stores null when an item with ID 0 or below is picked. The view model
 * subscribes to the wrapped object's PropertyChanged and re-raises DocumentType when its Report
 * changes; both flags are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Вью-модель документа, связанного с банковским продуктом.
    /// </summary>
    public class RProductReportVM : INotifyPropertyChanged
    {
        #region Поля

        /// <summary>
        /// Документ.
        /// </summary>
        RProductReports objProductReport;


        /// <summary>
        /// Флаг режима работы объекта.
        /// </summary>
        bool bIsEditOrNewObject;

        /// <summary>
        /// Флаг признака банковского продукта для юридических лиц.
        /// </summary>
        bool bIsLegalPersonBankProduct;

        /// <summary>
        /// Список возможных группировок печати.
        /// </summary>
        List<IStandardCollectionItem> objPrintingGroupList;
        #endregion

        #region Конструкторы

        /// <summary>
        /// Assigns through the ProductReport property rather than the field, so the change
        /// subscription is attached from the start.
        /// </summary>
        internal RProductReportVM(RProductReports p_objProductReport, bool p_bIsEditOrNewObject, 
            bool p_bIsLegalBankProduct)
        {
            ProductReport = p_objProductReport;
            IsEditOrNewObject = p_bIsEditOrNewObject;
            IsLegalPersonBankProduct = p_bIsLegalBankProduct;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Документ, связанный с банковским продуктом.
        /// </summary>
        public RProductReports ProductReport
        {
            get
            {
                return objProductReport;
            }
            private set
            {
                // Detaches the handler from the previous object before replacing it, so that
                // object's later changes no longer raise DocumentType here.
                if (objProductReport != null)
                    ((ObservableObject)objProductReport).PropertyChanged -= ProductReport_PropertyChanged;

                objProductReport = value;

                if ((objProductReport != null))
                    ((ObservableObject)objProductReport).PropertyChanged += ProductReport_PropertyChanged;
            }
        }

        /// <summary>
        /// Имя документа.
        /// </summary>
        public string ReportName
        {
            get
            {
                // Either a missing link or a link without a report yields an empty name instead of
                // an exception.
                if ((this.ProductReport != null) && (this.ProductReport.Report != null))
                {
                    return this.ProductReport.Report.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Свойство, определяющее тип документа по ReportType.
        /// </summary>
        public string DocumentType
        {
            get
            {
                if (this.ProductReport.Report != null)
                {
                    // The report type enum is converted to its integer value and used as the
                    // dictionary ID; an unknown ID gives a null item, and an empty string is
                    // returned for it.
                    IStandardCollectionItem item = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ReportTypeDict).FindByID((int)this.ProductReport.Report.ReportType);
                    if (item == null)
                    {
                        return string.Empty;
                    }
                    return QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ReportTypeDict).FindByID((int)this.ProductReport.Report.ReportType).ShortName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Группировка печати.
        /// </summary>
        public IStandardCollectionItem PrintingGroup
        {
            get
            {
                IStandardCollectionItem objPrintingGroup = null;

                if (this.ProductReport != null)
                {
                    // A stored group is returned as is; only a null group falls through to the
                    // placeholder lookup.
                    objPrintingGroup = ProductReport.PrintingGroup;
                    if (objPrintingGroup == null)
                    {
                        // Takes the first list entry with ID 0, which is the placeholder added
                        // when PrintingGroupList is built, so the selector always shows an entry
                        // for "no group".
                        objPrintingGroup = this.PrintingGroupList.Where(entry => entry.ID == 0).ToList()[0];
                    }
                }

                return objPrintingGroup;
            }
            set
            {
                // Without a product report the assignment is ignored and no notification is
                // raised.
                if (this.ProductReport != null)
                {
                    //Проверка на выбор пустой связки в выпадающем списке
                    if (value.ID > 0)
                    {
                        this.ProductReport.PrintingGroup = value;
                    }
                    else
                    {
                        // The placeholder has ID 0, so choosing it clears the stored group, and
                        // the getter then shows the placeholder again.
                        this.ProductReport.PrintingGroup = null;
                    }
                    NotifyPropertyChanged("PrintingGroup");
                }
            }
        }

        /// <summary>
        /// Объект режима работы объекта.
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

        /// <summary>
        /// Объект признака банковского продукта для юридических лиц.
        /// </summary>
        public bool IsLegalPersonBankProduct
        {
            get
            {
                return bIsLegalPersonBankProduct;
            }
            private set
            {
                bIsLegalPersonBankProduct = value;
            }
        }

        /// <summary>
        /// Список возможных группировок печати.
        /// </summary>
        public List<IStandardCollectionItem> PrintingGroupList
        {
            get
            {
                if (objPrintingGroupList == null)
                {
                    // Built on first access and cached for the life of this instance, so later
                    // changes to the user collection are not picked up here.
                    objPrintingGroupList = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.ProductReportGroups).ToList();
                    RStandardCollectionItem objNewPrintingGroup = new RStandardCollectionItem();

                    objNewPrintingGroup.Name = "Открытие договора";
                    objNewPrintingGroup.ID = 0;

                    objNewPrintingGroup.New = true;
                    objNewPrintingGroup.Deleted = true;

                    objPrintingGroupList.Add(objNewPrintingGroup);
                    // Sorting by ID puts the placeholder first among positive IDs; for example,
                    // user groups with IDs 3 and 1 give the order 0, 1, 3, with ties broken by
                    // name.
                    objPrintingGroupList = objPrintingGroupList.OrderBy(entry => entry.ID).ThenBy(entry => entry.Name).ToList();

                }

                return objPrintingGroupList;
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

        #region Обработчики событий

        /// <summary>
        /// Only a change of the Report property matters, because DocumentType is derived from the
        /// report's type.
        /// </summary>
        private void ProductReport_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Report")
                NotifyPropertyChanged("DocumentType");
        }

        #endregion

        #endregion
    }
}
