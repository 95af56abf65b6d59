/*
 * Defines the two service calls behind the FIAS lookups. RGetFIAS_SCDEAdapter calls
 * FIAS.GetCurrentSCDE and exposes its decimal return value, which RAddressFIAS.CanUseFIAS only
 * tests for null. RGetFIASByAddressParametersService sends the parts of an RAddress to
 * FIAS.GetByAddressParam and reads back an ID and a type, from which it builds the matching
 * RAddressFIAS.
 */
using System;
using System.Data;
using QUARATOR.Business.Address;
using QUARATOR.Common;

namespace QUARATOR.Address.FIAS.Services
{
    [RServiceName("FIAS.GetCurrentSCDE", AutoAddErrorParam = false)]
    internal class RGetFIAS_SCDEAdapter : RExecServiceAdapter
    {
        public RGetFIAS_SCDEAdapter()
            : base()
        {
        }

        /// <summary>
        /// Return value of the call, read as a nullable decimal; CanUseFIAS treats any non-null
        /// value, including 0, as true.
        /// </summary>
        [RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal? Result { get; set; }
    }

    [RServiceName("FIAS.GetByAddressParam", AutoAddErrorParam = false)]
    internal class RGetFIASByAddressParametersService : RExecServiceAdapter
    {
        private RAddress address;
        private RAddressFIAS findResult;

        public RGetFIASByAddressParametersService()
            : base()
        {
        }

        public RGetFIASByAddressParametersService(RAddress address)
            : this()
        {
            Address = address;
        }

        /// <summary>
        /// The address is the source of all input parameters and is not sent itself; it can be set
        /// after construction through this setter, since the parameterless constructor leaves it
        /// null.
        /// </summary>
        [RNonServiceProperty]
        public RAddress Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Built on first read from the output ID and TypeID, then cached, so repeated reads return
        /// the same instance. It stays null while ID is null, for example before the service has
        /// filled it.
        /// </summary>
        [RNonServiceProperty]
        public RAddressFIAS FindResult
        {
            get
            {
                if (findResult == null && ID != null)
                {
                    findResult = new RAddressFIAS(ID.Value, (long)TypeID.Value);
                }

                return findResult;
            }
        }
        /// <summary>
        /// Each input reads one address part; with no address every input is sent as an empty
        /// string, not null. With an address, the values come straight from its Region, Area, City,
        /// PopulationAggregate, Plan and Street objects.
        /// </summary>
        [RServiceProperty("P_RGNM")]
        private string RegionName { get { return Address != null ? Address.Region.Name : string.Empty; } }

        [RServiceProperty("P_TRNM")]
        private string RegionType { get { return Address != null ? Address.Region.Type : string.Empty; } }

        [RServiceProperty("P_AREA")]
        private string AreaName { get { return Address != null ? Address.Area.Name : string.Empty; } }

        [RServiceProperty("P_TARE")]
        private string AreaType { get { return Address != null ? Address.Area.Type : string.Empty; } }

        [RServiceProperty("P_CITY")]
        private string CityName { get { return Address != null ? Address.City.Name : string.Empty; } }

        [RServiceProperty("P_TCIT")]
        private string CityType { get { return Address != null ? Address.City.Type : string.Empty; } }

        [RServiceProperty("P_PNNM")]
        private string PopulationAggregateName { get { return Address != null ? Address.PopulationAggregate.Name : string.Empty; } }

        [RServiceProperty("P_PNTP")]
        private string PopulationAggregateType { get { return Address != null ? Address.PopulationAggregate.Type : string.Empty; } }

        [RServiceProperty("P_PLAN")]
        private string PlanName { get { return Address != null ? Address.Plan.Name : string.Empty; } }

        [RServiceProperty("P_PLNT")]
        private string PlanType { get { return Address != null ? Address.Plan.Type : string.Empty; } }

        [RServiceProperty("P_STNM")]
        private string StreetName { get { return Address != null ? Address.Street.Name : string.Empty; } }

        [RServiceProperty("P_STTP")]
        private string StreetType { get { return Address != null ? Address.Street.Type : string.Empty; } }

        [RServiceProperty("P_HOUS")]
        private string House { get { return Address != null ? Address.House : string.Empty; } }

        [RServiceProperty("p_BLDN")]
        private string Building { get { return Address != null ? Address.Building : string.Empty; } }

        [RServiceProperty("p_COMP")]
        private string Structure { get { return Address != null ? Address.Structure : string.Empty; } }

        /// <summary>
        /// Output parameters written by the service; FindResult is built from these two values
        /// alone.
        /// </summary>
        [RServiceProperty("p_OBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        private decimal? ID { get; set; }

        [RServiceProperty("p_OBTP", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        private decimal? TypeID { get; set; }
    }
}
