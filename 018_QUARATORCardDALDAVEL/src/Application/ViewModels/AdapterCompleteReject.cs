using System;
using System.Data;
using QUARATOR.Annotations;
using QUARATOR.Business;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	/// <summary>
	/// Завершение формирования отказа
	/// </summary>
	[RServiceName("TRANZ.CreateReject", AutoAddErrorParam = true, ThisOnly = true)]
	public class AdapterCompleteReject : RExecServiceAdapter
	{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="strf">Идентификатор сообщения отказа</param>
		/// <param name="createNew">Создать новое сообщение при невозможности коррекции</param>
		/// <param name="errs">Код ошибки</param>
		/// <param name="idOperator">Ид оператора</param>
		public AdapterCompleteReject(decimal strf, bool createNew, string errs, decimal idOperator)
    {
			STRF = strf;
			CreateNew = createNew ? 1 : 0;
			Errs = errs;
			IdOperator = idOperator;
		}

    /// <summary>
    /// Получает/устанавливает входной параметр
    /// </summary>
    [RServiceProperty("pSTRF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
    public decimal STRF
    {
      get;
      set;
    }

		/// <summary>
		/// Создать новое сообщение
		/// </summary>
		[RServiceProperty("pNEW", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal CreateNew
		{
			get;
			set;
		}

		/// <summary>
		/// Получает/устанавливает входной параметр
		/// </summary>
		[RServiceProperty("pERRS", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
		public string Errs
		{
			get;
			set;
		}

		/// <summary>
		/// Operator id, passed from ScriptState.EMID.
		/// </summary>
		[RServiceProperty("pIDOPERATOR", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal IdOperator
		{
			get;
			set;
		}

    /// <summary>
    /// Пишет/читает возвращаемое значение
    /// </summary>
    [RServiceProperty("RET", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
    public int Return
    {
      get;
      set;
    }
  }
}
