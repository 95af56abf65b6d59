/*
 * Describes a call to FIN.GETSUMAGID that passes one value and reads back a numeric return value.
 */
using QUARATOR.Common;
using System.Data;


namespace QUARATOR.Business.Document
{
	#region Read
    [RServiceName("FIN.GETSUMAGID", AutoAddErrorParam = false)]
    public class ReadTempAgreeBalans : RExecServiceAdapter
    {
		/// <summary>
        ///Идентификатор договора
        /// </summary>
        [RServiceProperty("nagid")]
		public decimal PAGID { get; set; }

        /// <summary>
        /// PAGID is bound under the attribute name nagid rather than its own name. Being
        /// non-nullable, it holds 0 if never set.
        /// </summary>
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
