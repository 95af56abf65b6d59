/*
 * Diagram node whose constructor gives it the NodeRole.START role.
 */
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.Reglament
{
	public class REntryNode : RReglamentDiagramNode
	{
		public REntryNode()
		{
			this.Role = NodeRole.START;
		}
	}
}
