namespace QUARATOR.Business.TypeManager.SystemComponent
{
    using System.Collections.Generic;
    using QUARATOR.Core;

    /// <summary>
    /// Типовая подсистема.
    /// </summary>
    internal class RTypicalSubSystemComponent : RTypicalSystemCompoundComponent
    {
        /// <summary>
        /// Конструктор для перечитывания.
        /// </summary>
        /// <param name="parent">Родительский объект.</param>
        /// <param name="editMode">Режим редактирования.</param>
        protected internal RTypicalSubSystemComponent(ITypicalSystemComponent parent, bool editMode)
            : base(parent, editMode)
        {
        }

        /// <summary>
        /// Конструктор для создания нового объекта.
        /// </summary>
        public RTypicalSubSystemComponent()
        {
        }

        #region Initialize

        protected override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, so this type ID is the one that remains.
            this.SetTypeID(RObjectStandardTypes.SubSystemComponent);
        }

        #endregion

        #region Has access

        /// <summary>
        /// Является ли подсистемой.
        /// </summary>
        public override bool IsSubsystem => true;

        /// <summary>
        /// Можно ли добавлять элементы в данный компонент.
        /// </summary>
        public override bool IsCanAddChild => true;

        /// <summary>
        /// Может ли компонент иметь дочерние.
        /// </summary>
        public override bool IsCanHaveChildren => true;

        #endregion

        #region Utils

        /// <summary>
        /// Создает и возвращает экземпляр для добавления.
        /// </summary>
        protected override ITypicalSystemComponent VirtCreateNewComponent()
        {
            // The child goes through the re-read constructor, so it gets this component as its
            // parent and the current edit mode.
            var add = new RTypicalSubSystemComponent(this, this.IsEditMode);
            add.New = true;
            add.IsStandard = true;
            // Every new child gets this same default name, so sibling names can repeat until they
            // are changed.
            add.Name = "<Новая подсистема>";
            // The child is attached to SubComponents before it is returned, so the caller receives
            // a component that is already in the tree.
            this.SubComponents.Add(add);

            return add;
        }

        /// <summary>
        /// Коллекция типов от которых зависит компонент.
        /// </summary>
        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection => new List<RObjectStandardTypes>()
        {
            RObjectStandardTypes.Define,
            RObjectStandardTypes.Reference,
            RObjectStandardTypes.Register,
            RObjectStandardTypes.MetaData,
            RObjectStandardTypes.SubSystemComponent,
            RObjectStandardTypes.Source,
            RObjectStandardTypes.PropertiesAndRestrictions,
            RObjectStandardTypes.CollectionOfConstraints,
        };

        #endregion
    }
}
