/*
 * Declares two service adapters for password parameters. RGetPasswordParamsService maps each of
 * its properties, through attributes, to an output parameter of the REGSUBJ.GetPasswordParams
 * call, and AutoAddErrorParam is switched off for it. RGetPasswordParamsListService reads
 * REGSUBJ.GetPasswordParamsListCRS as a collection through a cursor.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("REGSUBJ.GetPasswordParams", AutoAddErrorParam = false)]
    internal class RGetPasswordParamsService : RExecServiceAdapter
    {
        /// <summary>
        /// The numeric fields are nullable decimals, so an output that comes back empty can be held
        /// as null instead of a number.
        /// </summary>
        private decimal? nMinLength;
        private decimal? nMinCountLowerLetter;
        private decimal? nMinCountUpperLetter;
        private decimal? nMinCountDigit;
        private decimal? nMinCountSpecialSymbol;
        private string sForbidenList;

        public RGetPasswordParamsService()
        {
        }

        /// <summary>
        /// All six properties are output-only. The count and length limits are declared as Number
        /// parameters, and ForbidenList as an NVarChar of at most 1024 characters.
        /// </summary>
        [RServiceProperty("p_nMinLength", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? MinLength
        {
            get { return nMinLength; }
            set { nMinLength = value; }
        }

        [RServiceProperty("p_nMinCountLowerLetter", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? MinCountLowerLetter
        {
            get { return nMinCountLowerLetter; }
            set { nMinCountLowerLetter = value; }
        }

        [RServiceProperty("p_nMinCountUpperLetter", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? MinCountUpperLetter
        {
            get { return nMinCountUpperLetter; }
            set { nMinCountUpperLetter = value; }
        }

        [RServiceProperty("p_nMinCountDigit", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? MinCountDigit
        {
            get { return nMinCountDigit; }
            set { nMinCountDigit = value; }
        }

        [RServiceProperty("p_nMinCountSpecialSymbol", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? MinCountSpecialSymbol
        {
            get { return nMinCountSpecialSymbol; }
            set { nMinCountSpecialSymbol = value; }
        }

        /// <summary>
        /// A forbidden list longer than the declared size of 1024 does not fit this parameter.
        /// </summary>
        [RServiceProperty("p_sForbidenList", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 1024)]
        public string ForbidenList
        {
            get { return sForbidenList; }
            set { sForbidenList = value; }
        }
    }

    /// <summary>
    /// The class has no members of its own. What it reads and how it reads it come only from the
    /// attribute and the base adapter.
    /// </summary>
    [RReadCollection("REGSUBJ.GetPasswordParamsListCRS", Method = RReadMethod.Cursor)]
    public class RGetPasswordParamsListService : RCollectionServiceAdapter
    {
        public RGetPasswordParamsListService()
        {
        }
    }
}
