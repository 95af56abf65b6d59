/*
 * Holds one restriction, a read-only flag and the move value the restriction applies to, and
 * passes them to a new edit view and view model. Callers set the three properties first, because
 * the view model receives whatever values they hold when OnGetViewModel runs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core.Logging;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	public class ObjectRestrictionEditActivity : RBaseEditableVisualActivity
	{
        #region Синхронизация реализаций интерфейсов

		/// <summary>
		/// Редактируемое ограничение.
		/// </summary>
		public RObjectRestriction Restriction { get; set; }

		/// <summary>
		/// Контролирует доступность данных для редактирования.
		/// </summary>
		public bool IsReadOnly { get; set; }

        /// <summary>
        /// Указывает для какого хода применяются ограничения
        /// </summary>
        public RRestrictUsedFor RestrictionUsedFor { get; set; }
        #endregion

        /// <summary>
        /// Returns a new view instance each time the base class asks for one.
        /// </summary>
        protected override IView OnGetView()
        {
            return new ObjectRestrictionEditView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The values are passed at construction, so reassigning these properties afterwards
            // does not reach a view model that already exists.
            return new ObjectRestrictionEditViewModel(this, Restriction, IsReadOnly, RestrictionUsedFor);
        }

	}
}
