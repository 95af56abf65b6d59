/*
 * Calls a procedure that checks a country's parameters. The constructor stores the country ID that
 * is sent as input, and the procedure's numeric output comes back in IsFound.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
    [RServiceName("ADRESS.CountryParametersCheck", AutoAddErrorParam = false)]
    public class RCountryParamsValidationService : RExecServiceAdapter
    {
        private decimal idCountry;

        private decimal isfound;

        public RCountryParamsValidationService(decimal p_idCountry)
        {
            idCountry = p_idCountry;
        }

		/// <summary>
		/// Because this property is private, the ID is set through the constructor, while the
		/// attribute still binds it as the input parameter.
		/// </summary>
		[RServiceProperty("p_nCNTR", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        private decimal ID
        {
            get { return idCountry; }
            
			set { idCountry = value; }
        }

        [RServiceProperty("p_isfound", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal IsFound
        {
            get { return isfound; }
            set { isfound = value; }
        }
    }
}
