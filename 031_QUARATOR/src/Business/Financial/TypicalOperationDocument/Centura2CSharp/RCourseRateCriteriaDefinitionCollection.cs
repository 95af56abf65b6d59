/*
 * Holds the course-rate criteria rules of a financial accounting scheme as a typed collection
 * whose view, built in VirtCreateView, lists only entries not marked deleted.
 */
using System.ComponentModel;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
	internal class RCourseRateCriteriaDefinitionCollection
		:RBaseObjectCollection<RCourseRateCriteriaDefinition>
	{
		public RCourseRateCriteriaDefinitionCollection()
			: base()
		{
		}

		/// <summary> 
		/// Представление коллекции - показывает не удаленные объекты
		/// </summary>
		protected override ICollectionView VirtCreateView()
		{
			return new RBaseObjectNonDeletedCollectionView(this);
		}
	}
}
