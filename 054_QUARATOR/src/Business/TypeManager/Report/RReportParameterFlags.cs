/*
 * Option bits for a report parameter, one bit each from 0x1 to 0x4000 over a uint. NoBits is
 * marked NoDisplay, VisibleIDColumn has no attribute, and every other member has a DisplayString.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Unlike the column flags, this set has no AllBits member. A typical value such as Mandatory |
    /// OnlyOneValue is 0x6.
    /// </summary>
    [Flags]
	public enum RReportParameterFlags : uint
	{
        [NoDisplay]
        NoBits						= 0x0,

		VisibleIDColumn				= 0x1,

		[DisplayString( "Только одно значение" )]
		OnlyOneValue				= 0x2,

		[DisplayString( "Обязательный" )]
		Mandatory					= 0x4,

		[DisplayString( "Содержит идентификатор объекта" )]
		ObjectID					= 0x8,

		[DisplayString( "Содержит Тип объекта" )]
		ObjectType					= 0x10,

		[DisplayString( "Скрытый" )]
		Hidden						= 0x20,

		[DisplayString( "Создан разработчиками" )]
		IsDevelopers				= 0x40, 

		[DisplayString( "В XAML фильтра разрешить ввод только большими буквами(для строк)" )]
		FindOnlyUpperCase			= 0x80,

		/// <summary>
		/// UseRange, IsCacheable and LateLoadPossibleValues each concern the parameter's allowed
		/// values, but they are independent bits.
		/// </summary>
		[DisplayString( "Допустимые значения задаются как диапазон" )]
		UseRange					= 0x100,

		[DisplayString( "Список допустимых значений и значение по умолчанию кэшируются" )]
		IsCacheable					= 0x200,

		[DisplayString( "Использовать AutoComplitBox" )]
		UseAutoComplitBox			= 0x400, 

		[DisplayString( "Использовать Тип как параметр" )]
		TypeAsParameter				= 0x800,

		[DisplayString( "Может быть пользовательский знак сравнения" )]
		EnableUserSign				= 0x1000,

		[DisplayString( "Нельзя сохранять значения параметра в пользовательских настройках" )]
		NotCanSaveUserSetting		= 0x2000,

		[DisplayString( "Отложенная загрузка списка допустимых значений" )]
		LateLoadPossibleValues		= 0x4000,
    }
}
