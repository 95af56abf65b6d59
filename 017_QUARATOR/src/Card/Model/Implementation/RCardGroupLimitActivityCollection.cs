/*
 * Holds a group's limit activities and loads them from the database as soon as the collection is
 * created. The variant values 0 and 1 count as the full set: GetEmptyCollection and
 * FillToFullVariants add empty new items for them. IsEmpty reports whether any real data exists.
 */
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollectionAttribute("rcard_net.GET_CARD_GROUPSLimitActCol", RReadMethod.Proc)]
    public class RCardGroupLimitActivityCollection : RBaseObjectCollection<ICardGroupLimitActivity>, ICardGroupLimitActivityCollection
    {
        [RServicePropertyAttribute("GroupID")]
        public decimal GroupID { get; private set; }

        public RCardGroupLimitActivityCollection(decimal groupID)
        {
            this.GroupID = groupID;

            // The read runs in the constructor, so every instance, including the one
            // GetEmptyCollection builds, costs one database call.
            Load();
        }

        public static RCardGroupLimitActivityCollection GetEmptyCollection(decimal groupID)
        {
            RCardGroupLimitActivityCollection coll = new RCardGroupLimitActivityCollection(groupID);

            // Appends empty items for variants 0 and 1 after the load without checking what the
            // load returned; FillToFullVariants is the form that adds only the missing variants.
            for (int i = 0; i < 2; i++)
            {
                RCardGroupLimitActivity item = new RCardGroupLimitActivity();
                item.New = true;
                item.CardGroupeTypeCode = groupID;
                item.ActivityVariant = (LimitActivityVariants)i;
                item.SetEmpty();
                coll.Add(item);
            }
            return coll;
        }

        public ICardGroupLimitActivity FindByVariant(LimitActivityVariants variant)
        {
            return (this.Where(v => v.ActivityVariant == variant)).FirstOrDefault();
        }

        public void FillToFullVariants()
        {
            for (int i = 0; i < 2; i++)
            {
                LimitActivityVariants var = (LimitActivityVariants)i;
                ICardGroupLimitActivity res = this.FindByVariant(var);
                if (res == null)
                {
                    res = new RCardGroupLimitActivity();
                    res.New = true;
                    res.CardGroupeTypeCode = GroupID;
                    res.ActivityVariant = var;
                    ((RCardGroupLimitActivity)res).SetEmpty();
                    this.Add(res);
                }
            }
        }

        /// <summary>
        /// True when every item is new and still empty; an existing item, or a new one holding
        /// data, makes it false, and a collection with no items counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get 
            {
                bool res = true;
                foreach (RCardLimitActivityBase item in this)
                {
                    if (!item.New)
                        res = false;
                    else if (item.New && !RCardLimitActivityBase.IsEmptyLimitActivity(item))
                        res = false;
                    if (!res)
                        break;
                }
                return res;
            }
        }
    }
}
