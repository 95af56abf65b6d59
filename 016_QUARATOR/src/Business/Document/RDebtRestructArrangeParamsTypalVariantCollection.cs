/*
 * Defines a collection of RDebtRestructArrangeParamsTypalVariant items and a static pull that
 * caches all variants and derives filtered lists from that cache. AllTypalVariants loads the
 * shared collection on first read, and refresh reloads that same instance. The two Avaiable
 * properties build a new collection from the cache on every call.
 */
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.TypeManager.Business;

namespace QUARATOR.Business.Document
{
    public class RDebtRestructArrangeParamsTypalVariantCollection : RTuneObjectCollection<
        RDebtRestructArrangeParamsTypalVariant>
    {
        public RDebtRestructArrangeParamsTypalVariantCollection() : base(1238)
        {
		}

        public RDebtRestructArrangeParamsTypalVariantCollection(bool addEmptyItem, string emptyName) : base(1238)
        {
            // The placeholder has ID 0 and is added in the constructor, so any items added
            // afterwards follow it.
            if (addEmptyItem)
            {
                var emptyObj = new RDebtRestructArrangeParamsTypalVariant(0, emptyName);
                this.Add(emptyObj);
            }
        }
    }

    public class RDebtRestructArrangeParamsTypalVariantCollectionPull
    {
        private static RDebtRestructArrangeParamsTypalVariantCollection _allTypalVariants;

        public static RDebtRestructArrangeParamsTypalVariantCollection AllTypalVariants
        {
            get
            {
                if (_allTypalVariants == null)
                    refresh();
                return _allTypalVariants;
            }
        }

        public static RDebtRestructArrangeParamsTypalVariantCollection AvaiableTypalVariants
        {
            get
            {
                var col = new RDebtRestructArrangeParamsTypalVariantCollection();

                // Filtering runs in memory over the cached list, so a variant changed in storage
                // shows up here only after refresh.
                col.AddRange(
                    from v in AllTypalVariants
                    where v.State.ApplicationStateID == 1
                    orderby v.Name
                    select v);

                return col;
            }
        }

        public static RDebtRestructArrangeParamsTypalVariantCollection AvaiableTypalVariantsForView
        {
            get
            {
                // "<не задан>" is the empty choice and is listed first, ahead of the available
                // variants.
                var col = new RDebtRestructArrangeParamsTypalVariantCollection(true, "<не задан>");

                col.AddRange(AvaiableTypalVariants);

                return col;
            }
        }

        public static void refresh()
        {
            if (_allTypalVariants == null)
            {
                _allTypalVariants = new RDebtRestructArrangeParamsTypalVariantCollection();
            }

            _allTypalVariants.Load();
        }
    }
}
