using QUARATOR.Business.TypeManager.Report;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Base for transitions from report rows to an operation or another report.
    /// </summary>
    public interface IReportTransition : IOrderedObject, IBaseTransition
    {
        IReport Report { get; }
        /// <summary>
        /// Image name shown next to the transition in menus and toolbars.
        /// </summary>
        string Picture { get; }

        /// <summary>
        /// Признак необходимости запуска перехода на каждой записи или разово
        /// </summary>
        bool StartOnEachRecord { get; }

        /// <summary>
        /// Признак необходимости выбранного ключевого объекта, для корректного создания связи, по данному отчету
        /// </summary>
        bool SelectedObjectNeeds { get; }

        /// <summary>
        /// True - возможно выполнить данный переход для объекта
        /// </summary>
        bool CanExecute(IScriptState scriptState, System.Collections.IList selectedItems, IList<ICheckedNamedValue> inputParam, IBDObjectReference context);
    }
}
