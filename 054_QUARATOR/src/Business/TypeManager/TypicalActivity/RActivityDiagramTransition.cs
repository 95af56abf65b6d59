/*
 * Concrete relation type for activity diagrams that adds nothing to RDiagramRelation.
 */
#region

using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using QUARATOR.Common;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	#region Class:RActivityDiagramTransition

	public class RActivityDiagramTransition : RDiagramRelation
	{
	}

	#endregion
}
