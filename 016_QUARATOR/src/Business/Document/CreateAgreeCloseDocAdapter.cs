/*
 * Describes a call to the DOCUMENTS.AgreeCloseDoc_CREATE routine. Each attributed property maps to
 * a named parameter: the inputs are set before the call, and PNEW and RetValue are filled from the
 * output and return value afterwards.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial;
using System.Data;

namespace QUARATOR.Business.Document
{
	#region Create
    [RServiceName("DOCUMENTS.AgreeCloseDoc_CREATE", AutoAddErrorParam = true)]
    public class CreateAgreeCloseDocAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// PAGID is nullable, so it can be left unset. PEMID, PGENNUM and PDREG always hold a
        /// value, which is 0 or DateTime.MinValue if never assigned.
        /// </summary>
        [RServiceProperty("PAGID")]
		public decimal? PAGID { get; set; }

		[RServiceProperty("PDREG")]
		public DateTime PDREG { get; set; }

        [RServiceProperty("PWAIT")]
		public decimal? PWAIT { get; set; }

        [RServiceProperty("PEMID")]
		public decimal PEMID { get; set; }

        [RServiceProperty("PGENNUM")]
		public int PGENNUM { get; set; }

        private int _pnew;
        /// <summary>
        /// PNEW is declared as an Output parameter, so it is read back after the call instead of
        /// being supplied.
        /// </summary>
        [RServiceProperty("PNEW", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
		public int PNEW
        {
            get { return _pnew; }
            set { _pnew = value; }
        }

        private decimal _RetValue = default(decimal);
        /// <summary>
        ///Результат
        /// </summary>		
        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        public decimal RetValue
        {
            get { return _RetValue; }
            set { _RetValue = value; }
        }		
	}
	#endregion
}
