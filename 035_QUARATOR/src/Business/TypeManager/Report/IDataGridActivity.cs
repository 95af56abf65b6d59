using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using System.Windows;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Интерфейс вывода отчета в форме.
    /// </summary>
    public interface IDataGridActivity : IActivity, INotifyPropertyChanged
    {
        /// <summary>
        /// Implementers also raise PropertyChanged from INotifyPropertyChanged, so bindings on the
        /// report form see changes to the settable properties below.
        /// </summary>
        void SetScriptState(IScriptState ss); 

        /// <summary>
        /// Основной отчет.
        /// </summary>
        string Report_Name { get; set; }

        /// <summary>
        /// Форма отчета.
        /// </summary>
        string TableForm_Name { get; set; }

        /// <summary>
        /// Форма редактирования подстановочных параметров.
        /// </summary>
        string FilterForm_Name { get; set; }

        /// <summary>
        /// Параметры отчета.
        /// </summary>
        string Report_Parameters { get; set; }

        /// <summary>
        /// Разрешен выбор объектов из табличной формы на которую выводится отчет.
        /// </summary>
        bool Select_Object { get; set; }

        /// <summary>
        /// Возвращает список выбранных объектов.
        /// </summary>
        IList SelectedItems { get; }

        /// <summary>
        /// Разрешен выбор только одного объекта из SelectedItems.
        /// </summary>
        bool SelectOnlyOneObject { get; set; }

        /// <summary>
        /// A WPF element belongs to the dispatcher thread that created it, so read and use it only
        /// on that UI thread.
        /// </summary>
        FrameworkElement FilterElement { get; }
    }
}
