/*
 * Wraps a call to the TUNE_OBJECTS.GetExistNameForOBTP service. It passes a type ID and a variant
 * name as POBTP and PNAME, and reads the return value into Exist after Execute.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    ///     Проверка существования варианта с заданным наименованием
    /// </summary>
    [RServiceNameAttribute("TUNE_OBJECTS.GetExistNameForOBTP", AutoAddErrorParam = false)]
    internal class RExistNameVariant : RExecServiceAdapter
    {
        public RExistNameVariant(decimal OBTP, string VariantName)
        {
            this.OBTP = OBTP;
            this.VariantName = VariantName;
        }

        /// <summary>
        ///     ID
        /// </summary>
        [RServicePropertyAttribute("POBTP")]
        public decimal OBTP { get; set; }

        [RServicePropertyAttribute("PNAME")]
        public string VariantName { get; set; }

        /// <summary>
        /// Callers treat zero as no match; any other value is compared with the object's own ID.
        /// </summary>
        [RServicePropertyAttribute("exist", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal Exist { get; set; }
    }
}
