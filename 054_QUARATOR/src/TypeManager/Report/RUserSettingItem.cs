using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Одна сохраненная пользователем настройка фильтра: значения параметров под именем
    /// (без имени - из списка последних), признак настройки по умолчанию и признак запуска
    /// отчета без показа фильтра.
    /// </summary>
    public class RUserSettingItem : List<INamedValue>, IUserSettingItem
    {
        public string Name { get; set; }

        public bool Default { get; set; }

        public bool RunWithOutFilter { get; set; }

        /// <summary>
        /// The values as "name=value" pairs joined by ';', as the adapter splits them to restore a screen.
        /// </summary>
        public string PersentationValue
        {
            get { return string.Join(";", this.Select(v => v.Name + "=" + v.Value)); }
        }
    }
}
