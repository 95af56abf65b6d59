/*
 * A read-only collection of account types, loaded through the list procedure named in the
 * RReadCollection attribute and keyed by N66ACGN. AccountTypeCollection creates and loads one
 * shared instance on first use. It uses a lock and a second null check so that concurrent first
 * callers load it once. AccountTypeCollectionWithEmpty is a separate shared instance: it starts
 * with RAccountType.Empty and then copies the items of the loaded collection.
 */
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    [RReadCollection(
        "AC.AccountType_GetListCRS",
        ColID = "N66ACGN",
        ThisOnly = true, PartialLength = 10)]
    public class RAccountTypeCollection : RObjectCollection<IAccountType>
    {
        private static RAccountTypeCollection m_AccountTypeCollection;

        public RAccountTypeCollection()
        {
        }

        private static RAccountTypeCollection _accountTypeCollectionWithEmpty;

        public static RAccountTypeCollection AccountTypeCollection
        {
            get
            {
                if (m_AccountTypeCollection == null)
                {
                    lock (typeof(RAccountTypeCollection))
                    {
                        if (m_AccountTypeCollection == null)
                        {
                            RAccountTypeCollection collection = new RAccountTypeCollection();
                            collection.Load();
                            // The field is assigned only after Load returns, so the outer null
                            // check passes only for a collection that has finished loading.
                            m_AccountTypeCollection = collection;
                        }
                    }
                }
                return m_AccountTypeCollection;
            }
        }

        public static RAccountTypeCollection AccountTypeCollectionWithEmpty
        {
            get
            {
                if (_accountTypeCollectionWithEmpty == null)
                {
                    _accountTypeCollectionWithEmpty = new RAccountTypeCollection();
                    // Empty goes first so it is the first item. The rest follow in the order of
                    // AccountTypeCollection, which is loaded here if it was not already.
                    _accountTypeCollectionWithEmpty.Add(RAccountType.Empty);
                    _accountTypeCollectionWithEmpty.AddRange(AccountTypeCollection.AsEnumerable());
                }
                return _accountTypeCollectionWithEmpty;
            }
        }

    }
}
