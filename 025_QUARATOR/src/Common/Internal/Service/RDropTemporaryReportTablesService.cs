/*
 * Declares the SERV.DropTemporaryReportTables service call, with an owner and a nullable day count
 * as inputs and two output strings for error codes and their parameters.
 */
namespace QUARATOR.Common.Internal.Service
{
    [RServiceName("SERV.DropTemporaryReportTables",AutoAddErrorParam=false)]  
    internal class RDropTemporaryReportTablesService : RExecServiceAdapter
    {
        [RServiceProperty("p_sOwner")]
        public string Owner { get; set; }

        [RServiceProperty("p_nDays")]
        public int? Days { get; set; }

        /// <summary>
        /// Output parameter typed LongAnsiString, with a size of 32000 for the returned text;
        /// ErrorParameters below is declared the same way.
        /// </summary>
        [RServiceProperty("p_sErrors", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.LongAnsiString, Size = 32000)]
        public string Errors { get; set; }

        [RServiceProperty("p_sErrorParams", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.LongAnsiString, Size = 32000)]
        public string ErrorParameters { get; set; }
    }
}
