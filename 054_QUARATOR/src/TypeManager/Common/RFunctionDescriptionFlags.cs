/*
 * Flags enum over UInt32 giving each member a DisplayString text; the Flags attribute lets members
 * combine with bitwise OR, with single bits from 1 to 0x10 and three combined values.
 */
namespace QUARATOR.TypeManager.Common
{
    using System;
    using ICSharpCode.AvalonEdit.Document;
    using Microsoft.Build.BuildEngine;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.CollectionBuilder;
    using QUARATOR.Business.Core.DataAccess;
    using QUARATOR.Controls.Xaml;
    using QUARATOR.Core;
    using QUARATOR.Core.Model;
    using QUARATOR.Core.RunTime;
    using QUARATOR.DataExportManager;
    using QUARATOR.Interface.C_Sharp;
    using QUARATOR.TypeManager.Compiler;
    using QUARATOR.TypeManager.Overloader;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ViewModel.Metadata;
    using System.Xml.XPath;

    [Flags]
    public enum RFunctionDescriptionFlags : UInt32
    {
        [DisplayString("Поставляемая функция")]
        IsStandart = 1,

        [DisplayString("Последний из коллекции параметров может быть повторен")]
        IsParams = 2,

        [DisplayString("Первый аргрумент показывается слева")]
        IsFirstArgumentOnLeft = 4,

        [DisplayString("Используется только для финансового этапа")]
        ForFinancial = 8,

        [DisplayString("Общие функции")]
        ForCommon = 0x10,

        /// <summary>
        /// Report is 0x11, the bits of ForCommon (0x10) and IsStandart (1), so any value holding
        /// both tests true for HasFlag(Report).
        /// </summary>
        [DisplayString("Функции используемые в отчетах")]
        Report = 0x11,

        /// <summary>
        /// Metadata is 0x12, i.e. ForCommon plus IsParams (2).
        /// </summary>
        [DisplayString("Функции используемые в метаданных")]
        Metadata = 0x12,

        /// <summary>
        /// FinancialOld is 0x13, i.e. ForCommon, IsStandart and IsParams together, so it also
        /// contains Report and Metadata.
        /// </summary>
        [DisplayString("Используется только для старого финансового этапа")]
        FinancialOld = 0x13
    }
}
