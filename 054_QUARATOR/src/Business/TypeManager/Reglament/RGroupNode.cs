/*
 * Diagram node whose constructor gives it the NodeRole.GROUP role.
 */
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.Reglament
{
	public class RGroupNode : RReglamentDiagramNode
	{
		public RGroupNode()
		{
			this.Role = NodeRole.GROUP;
		}
	}
}
