/*
 * Holds the numeric identifier sent to TAX_DATA_EXCHANGE.GetTaxExClobName, together with the
 * FileName parameter that goes with it.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
	[RServiceName("TAX_DATA_EXCHANGE.GetTaxExClobName", AutoAddErrorParam = true)]
	public class GetTaxExchangeClobNameAdapter: RExecServiceAdapter
	{
		private decimal m_ClobId;
        /// <summary>
        /// The constructor does not set this field, so it stays null until it is assigned.
        /// </summary>
        private string m_FileName;

		public GetTaxExchangeClobNameAdapter(decimal clobId)
		{
			m_ClobId = clobId;
        }

        [RServiceProperty("p_b98RND3", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal ClobId
        {
            get { return m_ClobId; }
            set { m_ClobId = value; }
        }

		/// <summary>
		/// Size sets the declared length of the VarChar2 parameter at 32000.
		/// </summary>
		[RServiceProperty("p_FileName", Size = 32000, Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.VarChar2)]
		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value; }
		}
    }
}
