using System.Collections.Generic;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Одна сохраненная пользователем настройка фильтра: значения параметров под именем
    /// (без имени - из списка последних), признак настройки по умолчанию и признак запуска
    /// отчета без показа фильтра.
    /// </summary>
    public class RUserSettingItem : List<INamedValue>
    {
        public string Name { get; set; }

        public bool Default { get; set; }

        public bool RunWithOutFilter { get; set; }
    }
}
