/*
 * Flattens one RHistoricalAddress into the named parameters of the
 * VIRTUAL_TABLES.ADD_VIRTUAL_H_N40 service call. Each parameter is a private read-only getter, so
 * its value reflects the address as it stands whenever the parameters are read. Owner, address
 * type and country go through null checks that turn a missing object into a null parameter, while
 * region, area, city, population aggregate, street and plan are read directly. The only value not
 * taken from the address is the history identifier passed to the constructor.
 */
using System;
using QUARATOR.Business.Address;
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_H_N40", AutoAddErrorParam = false)]
    internal class SaveVirtualH_N40Service : RExecServiceAdapter
    {
        /// <summary>
        /// tmpHTID may be null; HTID uses it only when Address.CutOfHistory equals 0.
        /// </summary>
        public SaveVirtualH_N40Service(RHistoricalAddress address, decimal? tmpHTID)
        {
            Address = address;
            TmpHTID = tmpHTID;
        }

        /// <summary>
        /// Source of every parameter below; unlike them it carries RNonServiceProperty, as does
        /// TmpHTID.
        /// </summary>
        [RNonServiceProperty]
        public RHistoricalAddress Address { get; set; }

        [RNonServiceProperty]
        private decimal? TmpHTID { get; set; }

        /// <summary>
        /// The owner's ID here and its TypeID in MBST are sent as null when the address has no
        /// owner.
        /// </summary>
        [RServiceProperty("MBID")]
        private decimal? MBID { get { return Address.Owner == null ? (decimal?)null : Address.Owner.ID; } }

        [RServiceProperty("MIDS")]
        private string MIDS { get { return Address.StringID; } }

        [RServiceProperty("MBST")]
        private decimal? MBST { get { return Address.Owner == null ? (decimal?)null : Address.Owner.TypeID; } }

        [RServiceProperty("ADRT")]
        private decimal? ADRT { get { return Address.AddressType == null ? (decimal?)null : Address.AddressType.Type; } }

        [RServiceProperty("CNTR")]
        private decimal? CNTR { get { return Address.Country == null ? (decimal?)null : Address.Country.ID; } }

        [RServiceProperty("INDX")]
        private string INDX { get { return Address.PostCode; } }

        [RServiceProperty("TRNM")]
        private string TRNM { get { return Address.Region.Type; } }

        [RServiceProperty("RGNM")]
        private string RGNM { get { return Address.Region.Name; } }

        [RServiceProperty("TARE")]
        private string TARE { get { return Address.Area.Type; } }

        [RServiceProperty("AREA")]
        private string AREA { get { return Address.Area.Name; } }

        [RServiceProperty("TSIT")]
        private string TSIT { get { return Address.City.Type; } }

        [RServiceProperty("SITY")]
        private string SITY { get { return Address.City.Name; } }

        [RServiceProperty("PNTP")]
        private string PNTP { get { return Address.PopulationAggregate.Type; } }

        [RServiceProperty("PNNM")]
        private string PNNM { get { return Address.PopulationAggregate.Name; } }

        [RServiceProperty("STTP")]
        private string STTP { get { return Address.Street.Type; } }

        [RServiceProperty("STNM")]
        private string STNM { get { return Address.Street.Name; } }

        [RServiceProperty("HOUS")]
        private string HOUS { get { return Address.House; } }

        [RServiceProperty("BLDN")]
        private string BLDN { get { return Address.Building; } }

        [RServiceProperty("COMP")]
        private string COMP { get { return Address.Structure; } }

        [RServiceProperty("APRT")]
        private string APRT { get { return Address.Apartment; } }

        [RServiceProperty("CODE")]
        private string CODE { get { return Address.OKATO; } }

        [RServiceProperty("KLAD")]
        private string KLAD { get { return Address.CLADR; } }

        [RServiceProperty("NPAD")]
        private string NPAD { get { return Address.Name; } }

        [RServiceProperty("EDID")]
        private string EDID { get { return Address.CodeInExternalDirectory; } }

        [RServiceProperty("EDST")]
        private string EDST { get { return Address.ExternalDirectory; } }

        /// <summary>
        /// Worked example: CutOfHistory 0 with tmpHTID 17 sends 17; CutOfHistory 5 sends 5 whatever
        /// tmpHTID holds. CutOfHistory 0 with a null tmpHTID sends null.
        /// </summary>
        [RServiceProperty("HTID")]
        private decimal? HTID { get { return Address.CutOfHistory == 0 ? TmpHTID : Address.CutOfHistory; } }

        [RServiceProperty("OBID")]
        private decimal? OBID { get { return Address.ID; } }

        [RServiceProperty("PLAN")]
        private string PLAN { get { return Address.Plan.Name; } }

        [RServiceProperty("PLNT")]
        private string PLNT { get { return Address.Plan.Type; } }

        /// <summary>
        /// The attribute names OKTM and FIASC differ from the property names OKTMO and FIAS; the
        /// attribute string is the one to match against the service.
        /// </summary>
        [RServiceProperty("OKTM")]
        private string OKTMO { get { return Address.OKTMO; } }

        [RServiceProperty("FIASC")]
        private string FIAS { get { return Address.FIAS; } }

        [RServiceProperty("FIVR")]
        private string FIVR { get { return Address.FIASVersion; } }

        [RServiceProperty("FICT")]
        private decimal? FICT { get { return Address.FIASType; } }
    }
}
