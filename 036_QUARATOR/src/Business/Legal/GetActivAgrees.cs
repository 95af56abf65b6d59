/*
 * Declares an executable service, bound by its attribute to a procedure name. It carries one
 * decimal identifier, tagged as the PJpid parameter, and an integer Result tagged as the return
 * value. A caller fills the identifier through the constructor.
 */
using System;
using System.Data;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Common.ExecService;
using QUARATOR.Common.LoadService;
using QUARATOR.Core;

namespace QUARATOR.Business.Legal
{
    #region RGetActivAgreesService
    /// <summary>
    /// Декларация сервиса
    /// </summary>
    [RServiceName("LEGAL.GetActivAgreesCount", AutoAddErrorParam = false)]
    public class GetActivAgrees : RExecServiceAdapter
    {
         /// <summary>
         /// This is the only declared constructor, so no instance can be created without an
         /// identifier.
         /// </summary>
         public GetActivAgrees(decimal jpid)
         {
              Jpid = jpid;
         }
         /// <summary>
         /// Идентификатор
         /// </summary>
         [RServiceProperty("PJpid")]
         public decimal Jpid { get; set; }
         /// <summary>
         /// Возвращаемый результат
         /// </summary>
         [RServiceProperty("RET", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
         public int Result { get; set; }
    }
    #endregion
}
