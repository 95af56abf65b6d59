using System;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Annotations;
using System.Data;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	/// <summary>
	/// установка нового значения оригинальногой транзакции и записи в ней признака "Отказанная транзакция"
	/// </summary>
	[RServiceName("TRANZ.SetTransRcvRejectOrig", AutoAddErrorParam = false, ThisOnly = true)]
	public class AdapterSetOrigTranz : RExecServiceAdapter
	{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="strf">Идентификатор сообщения-отказа</param>
		/// <param name="ostr">Идентификатор оригинального сообщения</param>
		public AdapterSetOrigTranz(decimal strf, decimal ostr)
    {
			STRF = strf;
			OSTR = ostr;
		}

    /// <summary>
    /// Получает/устанавливает входной параметр
    /// </summary>
    [RServiceProperty("P_STRF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
    public decimal STRF
    {
      get;
      set;
    }

    /// <summary>
    /// Получает/устанавливает входной параметр
    /// </summary>
    [RServiceProperty("P_OSTR", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
    public decimal OSTR
    {
      get;
      set;
    }
  }
}
