using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Annotations;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	/// <summary>
	/// назначение или снятие с процессинга отказов
	/// </summary>
	[RServiceName("TRANZ_PROCESS.ChangeProcStateReject", AutoAddErrorParam = false, ThisOnly = true)]
	internal class ChangeProcStateRejectAdapter : RExecServiceAdapter
	{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="strf">Транзакция, для которой меняется значение TPRZ</param>
		/// <param name="opid">id оператора</param>
		/// <param name="mode">Режим действия</param>
		internal ChangeProcStateRejectAdapter(decimal strf, decimal opid, int mode)
    {
			// strf is 0 at construction and is set for each row before execution.
			this.strf = strf;
			this.mode = mode;
			this.opid = opid;
		}

    /// <summary>
    /// Получает/устанавливает входной параметр
    /// </summary>
    [RServiceProperty("P_STRF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
    internal decimal strf
    {
      get;
      set;
    }

		/// <summary>
		/// id оператора
		/// </summary>
		[RServiceProperty("P_OPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		internal decimal opid
		{
			get;
			set;
		}


    /// <summary>
    /// Получает/устанавливает входной параметр
    /// </summary>
    [RServiceProperty("P_MODE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
    internal int mode
    {
      get;
      set;
    }
  }
}
