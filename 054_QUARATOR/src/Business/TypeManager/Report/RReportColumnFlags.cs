/*
 * Option bits for a report column, stored as uint with one bit each from 0x1 to 0x4000. NoBits is
 * 0 and AllBits sets all 32 bits.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// With [Flags], Visible | Editable is 0x9 and prints both names.
    /// </summary>
    [Flags]
	public enum RReportColumnFlags : uint
	{
		NoBits					= 0x0,

		[DisplayString("Видимость колонок")]
		Visible							= 0x1,

		/// <summary>
		/// ByPosition, UseInTransitions and FormParameter keep their bits even though their display
		/// texts mark them as outdated, so values that already hold them still map to names.
		/// </summary>
		[DisplayString("Биндинг по позиции(устарело)")]
		ByPosition						= 0x2,

		[DisplayString("Можно использовать в переходах на отчет или операцию(устарело)")]
		UseInTransitions				= 0x4,

		[DisplayString("Редактируемая")]
		Editable						= 0x8,

		[DisplayString("Параметр формы(устарело)")]
		FormParameter					= 0x10,

		/// <summary>
		/// ObjectID (0x20) and ObjectType (0x40) are separate bits, so a column may be marked as
		/// either, both or neither.
		/// </summary>
		[DisplayString("Идентификатор объекта")]
		ObjectID						= 0x20,

		[DisplayString("Тип объекта")]
		ObjectType						= 0x40,

        [DisplayString("Имя файла")]
        FileName                        = 0x80,

		[DisplayString("Цвет")]
		Color							= 0x100,

		/// <summary>
		/// InternalPossibleValues and NotCachePossibleValues both concern a column's possible-value
		/// list, but they are independent bits.
		/// </summary>
		[DisplayString( "Индивидуальный запрос на начитку списка возможных значений" )]
		InternalPossibleValues			= 0x200,

		[DisplayString( "Внутренний домен" )]
		InnerDomain						= 0x400,

		[DisplayString( "Имя шаблона" )]
		TemplateName					= 0x800,

		[DisplayString( "Изображение" )]
		Image							= 0x1000,

		[DisplayString( "Не кешировать возможные значения" )]
		NotCachePossibleValues			= 0x2000,

		[DisplayString( "Переносить по словам" )]
		WrapWithOverflow				= 0x4000,

		AllBits							= 0xffffffff
            
	}
}
