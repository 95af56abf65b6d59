/*
 * Holds the card-statement templates of a scheme. Its view lists only entries that are not marked
 * deleted, and GetNextTemplateNumber proposes a number for a new template.
 */
using System;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
	/// <summary>
	/// Шаблоны формирования реквизитов карточки
	/// </summary>
	internal class RCardDetailTemplateCollection
		:RBaseObjectCollection<RCardDetailTemplate>
	{
		public RCardDetailTemplateCollection()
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

		/// <summary>
		/// Returns one more than the highest number among entries not marked deleted. For example,
		/// live numbers 1 and 4 with a deleted 7 give 5, and an empty collection gives 1.
		/// </summary>
		internal int GetNextTemplateNumber()
		{
			int newID = 0;
			for (Int32 i = 0; i < this.Count; i++)
			{
				if (!this[i].Deleted)
				{
					newID = Math.Max(newID, this[i].TemplateNumber);
				}
			}

			return ++newID;
		}
	}
}
