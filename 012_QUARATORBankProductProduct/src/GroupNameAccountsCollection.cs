/*
 * Defines a loadable record with IDAccount, Auto and Comment, a collection of such records read by
 * PRODUCT.GET_GROUP_NAMES_ACCOUNTS, and a static holder that loads that collection once and then
 * serves the same instance to every caller. Each record getter calls CheckLoad before returning
 * its field, while setters only store the value. After loading, the holder rewrites each comment
 * so that line feeds become spaces.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Data.SQL;
using QUARATOR.Common;
using QUARATOR.Business.Demand;
using QUARATOR.Business.Core;
using QUARATOR.Collection;


namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Объект для передачи групповых имен счетов
    /// </summary>
    [RLoadProcedureAttribute("PRODUCT.GET_GROUP_NAMES_ACCOUNT")]
    public class GroupNameAccount : RBaseObject 
    {
        #region Private variables
        private decimal _IDAccount;
        private decimal _Auto;
        private string _Comment;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public GroupNameAccount() { }

        /// <summary>
        /// IDAccount
        /// </summary>
        [RSavedPropertyAttribute("N66ACGN")]
        public decimal IDAccount 
        {
            get
            {
                // Every getter calls CheckLoad first; the setters do not, so writing a value never
                // triggers it.
                CheckLoad();
                return _IDAccount;
            }
            set
            {
                _IDAccount = value;
            }
        }

        /// <summary>
        /// Auto
        /// </summary>
        [RSavedPropertyAttribute("N66AUTO")]
        public decimal Auto
        {
            get
            {
                CheckLoad();
                return _Auto;
            }
            set
            {
                _Auto = value;
            }
        }

        /// <summary>
        /// Comment
        /// </summary>
        [RSavedPropertyAttribute("COMM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return _Comment;
            }
            set
            {
                _Comment = value;
            }
        }
    }


    /// <summary>
    /// Кллекция с короткими групповыми имен счетов
    /// </summary>
    [RReadCollectionAttribute("PRODUCT.GET_GROUP_NAMES_ACCOUNTS", ThisOnly = true)]
    public class GroupNameAccountsCollection : RBaseObjectCollection<GroupNameAccount>
    {
        public GroupNameAccountsCollection()
        {
        }
    }

    /// <summary>
    /// Для обеспечения быстрого доступа один раз создается коллекция
    /// всех групповых имен счетов, переводы строк в комментариях заменяются пробелами.
    /// </summary>
    public static class GroupNameAccountsCollectionStatic
    {
        /// <summary>
        /// Public and writable, so any caller can read the shared collection or replace it for
        /// everyone.
        /// </summary>
        public static GroupNameAccountsCollection AllCollection;
        /// <summary>
        /// The static constructor runs once, before the first use of AllCollection; if Load throws
        /// here, later accesses to the type raise TypeInitializationException.
        /// </summary>
        static GroupNameAccountsCollectionStatic()
        {
            AllCollection = new GroupNameAccountsCollection();
            AllCollection.Load();
            foreach (GroupNameAccount objGroupName in AllCollection)
            {
                // Null comments are skipped; only '\n' is replaced, so a comment "a\r\nb" becomes
                // "a\r b".
                if (objGroupName.Comment != null)
                    objGroupName.Comment = objGroupName.Comment.Replace("\n", " ");
            }
        }
    }
}
