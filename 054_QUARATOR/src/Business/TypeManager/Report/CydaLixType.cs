/*
 * Value kinds with display texts. Numbers 0 to 3 match RReportParameterType, which adds Report and
 * Type after them.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    public enum CydaLixType
    {
		[DisplayString( "Число" )]
        Number = 0,
		[DisplayString( "Дата" )]
        Date = 1,
		[DisplayString( "Строка" )]
        String = 2,
		[DisplayString( "Логический" )]
        Bool = 3,
    }
}
