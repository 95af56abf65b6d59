/*
 * Relation type for links between regulation diagram nodes, adding nothing to RDiagramRelation.
 */
namespace QUARATOR.Business.TypeManager.Reglament
{
	public class RReglamentDiagramTransition : RDiagramRelation
	{
		public RReglamentDiagramTransition()
		{
		}
	}
}
