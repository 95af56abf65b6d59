/*
 * Provides the typed collection of typical restrictions plus static queries over the shared
 * instance kept in REnvironment.Current.SystemPreferences. Both filters start from
 * AllTypicalRestrictions and return lazily evaluated sequences, so the predicate runs only when
 * the caller enumerates the result. RTypicalRestrictNotFoundException passes code LIM10 and the
 * missing ID as text to its base exception.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.Cache;
using System.Linq;
using System.Collections.Generic;
using QUARATOR.Core.SessionBinding;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.Core
{
    [RReadCollection("OBJECT_LINK.GetTypicalRestrictionsCRS", ColID = "c05ltyp", Method = RReadMethod.Individual, AutoAddErrorParam = false)]
    public class RTypicalRestrictCollection :
        RObjectCollection<ITypicalRestriction>, ITypicalRestrictionCollection
    {
        public RTypicalRestrictCollection()
        { }

        public RTypicalRestrictCollection(IEnumerable<ITypicalRestriction> coll)
            : base(coll)
        { }
        
        #region Statics

        /// <summary>
        /// Все ограничения
        /// </summary>
        public static RTypicalRestrictCollection AllTypicalRestrictions
        {
            get
            {
                // The cast throws InvalidCastException if the preference holds a collection of
                // another type; callers receive the shared instance itself, not a copy.
                return (RTypicalRestrictCollection)REnvironment.Current.SystemPreferences.TypicalRestrictionCollection;
            }
        }

        public static IEnumerable<ITypicalRestriction> GetTypicalRestrictForObjectType(decimal typeID)
        {
            // Keeps a restriction when at least one member has exactly typeID: for typeID 5, a
            // restriction with member types 3 and 5 is kept, and one with only 3 is dropped.
            IEnumerable<ITypicalRestriction> retVal = AllTypicalRestrictions.Where((typicalRestrict) =>
            {
                return typicalRestrict.Members.Where((member) =>
                {
                    return member.MemberTypeID == typeID;
                }).Count() > 0;
            });

            return retVal;
        }

        public static IEnumerable<ITypicalRestriction> GetTypicalRestrictForUsedFor(RRestrictUsedFor usedFor)
        {
            IEnumerable<ITypicalRestriction> retVal;

            // NotUsed acts as no filter and returns the whole shared collection, not only
            // restrictions marked NotUsed.
            if (usedFor == RRestrictUsedFor.NotUsed)
            {
                retVal = AllTypicalRestrictions;
            }
            else
            {
                retVal = AllTypicalRestrictions.Where((typicalRestrict) =>
                {
                    return typicalRestrict.UsedFor == usedFor;
                });
            }

            return retVal;
        }

        #endregion
    }

    public class RTypicalRestrictNotFoundException : RGeneralException
    {
        /// <summary>
        /// The long ID is converted to text and passed with code LIM10 to the base exception.
        /// </summary>
        public RTypicalRestrictNotFoundException(long nTypicalRestrictID)
            : base("LIM10", nTypicalRestrictID.ToString())
        { }
    }
}
