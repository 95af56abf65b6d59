/*
 * Describes a call to DOCUMENTS.GET_3026Y_EXTPAY_ID that takes POWID and yields two results:
 * ACCNAME as an output parameter and RetValue as the routine's return value.
 */
using QUARATOR.Common;
using System.Data;


namespace QUARATOR.Business.Document
{
	#region Read
    [RServiceName("DOCUMENTS.GET_3026Y_EXTPAY_ID", AutoAddErrorParam = false)]
    public class ReadCBAccountAdapter : RExecServiceAdapter
    {
		/// <summary>
        ///ИД операции в которой создается присоединенный документ 
        /// </summary>
        [RServiceProperty("POWID")]
		public decimal? POWID { get; set; }

        /// <summary>
        /// ACCNAME is an output Varchar2 parameter, and Size 2000 sets the length declared for the
        /// returned string.
        /// </summary>
        private string _accname;
        /// <summary>
        ///Наименование внешнего счета застройщика
        /// </summary>
        [RServiceProperty("ACCNAME", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 2000)]
        public string ACCNAME
        {
            get { return _accname; }
            set { _accname = value; }
        }

        /// <summary>
        /// RetValue holds the routine's return value and stays 0 until the call sets it.
        /// </summary>
        private decimal _RetValue = default(decimal);
        /// <summary>
        ///Идентификатор расчетного счета              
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
