using System.Collections.ObjectModel;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Business.TypeManager.TypicalActivity;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
    /// Коллекция элементов диаграммы
	/// </summary>
    public class DiagramItemCollection : ObservableCollection<IDiagramItem>
	{
		/// <summary>
		/// Поиск вершины диаграммы по номеру в диаграмме
		/// </summary>
        /// <param name="applicationNodeID"></param>
        /// <returns>Найденная вершина</returns>
        public IDiagramNode FindNode(int applicationNodeID)
		{
            // The loop does not stop at the first match, so with duplicate numbers the last
            // matching node wins; null means nothing matched.
            IDiagramNode retval = null;
            IDiagramNode node = null;		//Текущая вершина
			foreach (IDiagramItem item in Items)
			{
                // Items that are not nodes, such as relations, are skipped.
                node = item as IDiagramNode;
                if (node != null)
                {
                    if (node.ApplicationNodeID == applicationNodeID)
                    {
                        retval = node;
                    }
                }
			}
			return retval;
		}
	}
}
