using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A client organization (legal) as the matching screens list it, with its structural units.
    /// </summary>
    public class CutClientOrganization : CutObject
    {
        /// <summary>
        /// Object type of a legal unit, as a folder's owner is set to it.
        /// </summary>
        public const long LegalUnitTypeID = 150;

        public CutClientOrganization(decimal id, string name)
            : base(id, (long)RObjectStandardTypes.rotLegal, null)
        {
            Name = name;
        }

        private List<CutObject> _unitCollection;

        /// <summary>
        /// The organization's structural units, read once.
        /// </summary>
        public List<CutObject> UnitCollection
        {
            get
            {
                if (_unitCollection == null)
                {
                    _unitCollection = new List<CutObject>();
                    foreach (INamedValue value in new RLegalUnitCollection(ID))
                        _unitCollection.Add(new CutObject(Convert.ToDecimal(value.Value), LegalUnitTypeID, null) { Name = value.Name });
                }
                return _unitCollection;
            }
        }
    }

    /// <summary>
    /// The client organizations a new document may be made for.
    /// </summary>
    public static class CutClientOrganizationList
    {
        /// <summary>
        /// Read anew on each call, as the client organizations of a new agreement (id 0).
        /// </summary>
        public static List<CutClientOrganization> LegalsList
        {
            get
            {
                var result = new List<CutClientOrganization>();
                foreach (INamedValue value in new QUARATOR.Business.Legal.RLegalsForAgree(0))
                    result.Add(new CutClientOrganization(Convert.ToDecimal(value.Value), value.Name));
                return result;
            }
        }
    }
}
