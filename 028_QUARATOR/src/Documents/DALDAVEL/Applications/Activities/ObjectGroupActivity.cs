/*
 * Exposes the object-group stage parameters to its view model as typed values. These are a
 * two-state work mode, the link and group ids, and the group member as an object reference. The
 * group id can be written back into its parameter wrapper; the other values are read straight from
 * their wrappers on each access.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для операции Группа объектов
    /// </summary>
    public class ObjectGroupActivity : RBasePhaseActivity
    {
        #region Конструктор
        public ObjectGroupActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModeParam { get; set; }
        public ViewModelEditMode WorkingMode
        {
            get
            {
                // An empty parameter counts as 0. Every result other than emForReadOnly is turned
                // into emForEditing, so only these two modes are returned.
                ViewModelEditMode mode = (ViewModelEditMode)(int)(WorkingModeParam.Value ?? 0);
                if (mode != ViewModelEditMode.emForReadOnly)
                    return ViewModelEditMode.emForEditing;
                return mode;
            }
        }
        [ActivityParameter(AlternativeName = "ИдСвязи")]
        public NumberWrapper PLinkIdParam { get; set; }
        public decimal? PLinkId { get { return PLinkIdParam.Value; } }
        [ActivityParameter(AlternativeName = "ИдГруппы")]
        public NumberWrapper GroupIdParam { get; set; }
        /// <summary>
        /// The setter writes into the existing wrapper instead of replacing it, so the stage
        /// parameter sees the new id.
        /// </summary>
        public decimal? GroupId { get { return GroupIdParam.Value; } set { GroupIdParam.Value = value; } }
        [ActivityParameter(AlternativeName = "ИдУчастника")]
        public NumberWrapper MemberIdParam { get; set; }
        [ActivityParameter(AlternativeName = "ТипУчастника")]
        public NumberWrapper MemberTypeParam { get; set; }
        public IObjectReference Member
        {
            // A reference is built only when both member id and member type are present. The type
            // is truncated to long; for example, id 42 with type 3 gives RObject(42, 3).
            get { return MemberIdParam.Value == null || MemberTypeParam.Value == null ? null : new RObject(MemberIdParam.Value.Value, (long)MemberTypeParam.Value.Value); }
        }

        protected override IView OnGetView()
        {
            return new ObjectGroupView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new ObjectGroupViewModel(this);
        }
    }
}
