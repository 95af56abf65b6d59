/*
 * Carries the display data of a subordinate product link: its name, group name and state ID. Each
 * getter calls CheckLoad before returning its field, and each setter assigns the field and raises
 * NotifyPropertyChanged. RSavedProperty attributes give each property a column name and a
 * parameter name, with a matching name used for deletion.
 */
#region

using System.Linq.Expressions;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BankProduct.DALDAVEL.Classes;

#endregion

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Прокси класс подчиненного/-ых продукта
    /// </summary>
    [RSavedClassProperty("New", "", "New")]
    [RSavedClassProperty("Deleted", "", "Deleted")]
    public class RSubordinatesProductProxy : RProductLink {
        private string sSubordinatedProductName;
        private string sSubordinatedProductGroupName;
        private decimal nSubordinatedProductStateID;

        /// <summary>
        /// Fields start at their defaults: null names and a zero state ID.
        /// </summary>
        public RSubordinatesProductProxy() {}

        /// <summary>
        /// Наименование связанного объекта
        /// </summary>
        [RSavedProperty("t58snam", "p_sSNAM", DeleteName = "p_sSNAM")]
        public string SubordinatedProductName {
            get {
                // Reading calls CheckLoad first, while setters skip it and only assign and notify.
                CheckLoad();
                return sSubordinatedProductName;
            }
            set {
                // The setter notifies even when the new value equals the old one.
                sSubordinatedProductName = value;
                NotifyPropertyChanged(()=>SubordinatedProductName);
            }
        }

        /// <summary>
        /// Группа банковских продуктов связанного объекта
        /// </summary>
        [RSavedProperty("t58sgnm", "p_sSGNM", DeleteName = "p_sSGNM")]
        public string SubordinatedProductGroupName {
            get {
                CheckLoad();
                return sSubordinatedProductGroupName;
            }
            set {
                sSubordinatedProductGroupName = value;
                NotifyPropertyChanged(()=>SubordinatedProductGroupName);
            }
        }

        /// <summary>
        /// Состояние связанного объекта
        /// </summary>
        [RSavedProperty("t58spst", "p_nSPST", DeleteName = "p_nSPST")]
        public decimal SubordinatedProductStateID {
            get {
                CheckLoad();
                return nSubordinatedProductStateID;
            }
            set {
                nSubordinatedProductStateID = value;
                NotifyPropertyChanged(()=>SubordinatedProductStateID);
            }
        }
    }
}
