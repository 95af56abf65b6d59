/*
 * Builds the tree branch of typical phases. The root group loads every typical phase from storage
 * and wraps each one in a phase component. It then returns them sorted into subgroups by the
 * phase's group name, numbering the subgroups as it creates them. The subgroup class returns an
 * empty collection from its own sub-component method and is filled by the root group's loading.
 */
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.TypeDeclaration.TypicalPhase;
using QUARATOR.Business.TypeManager.Uwa.ApplicationSystem;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Представляет типовые этапы ИС
    /// </summary>
    internal class RTypicalPhasesGroup : RTypicalSystemComponentGroup
    {
        #region RBaseObject implemantation

        protected internal RTypicalPhasesGroup(bool editMode)
            : base(editMode)
        {
        }

        internal RTypicalPhasesGroup()
            : base(false)
        {
        }

        /// <summary>
        /// Инициализирует членов объекта
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            SetTypeID(RObjectStandardTypes.TypicalPhase);
            Name = "Типовые этапы";
        }

        #endregion

        #region RTypicalSystemComponent implemantation

        public override bool IsTypicalPhase { get { return true; } }
        /// <summary>
        /// Users cannot add children here; the contents come from storage.
        /// </summary>
        public override bool IsCanAddChild { get { return false; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            // The provider and reader are disposed before grouping starts, so the grouping below
            // works only on objects already in memory.
            RTypicalSystemComponentCollection result = new RTypicalSystemComponentCollection();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IRDataReader reader = new RRootComponentsLoadService(RObjectStandardTypes.TypicalPhase).GetDataReader(provider))
                {
                    while (reader.Read())
                    {
                        ITypicalPhase typicalPhase = new RTypicalPhase();
                        typicalPhase.Load(reader);
                        RTypicalPhaseComponent component = new RTypicalPhaseComponent(typicalPhase);
                        result.Add(component);
                    }
                }
            }

            // Группируем по названию группы
            RTypicalSystemComponentCollection typicalPhasesGroups = new RTypicalSystemComponentCollection();
            Dictionary<string, RTypicalPhaseGroupNameGroup> groupsCollection = new Dictionary<string, RTypicalPhaseGroupNameGroup>();
            decimal id = 1;
            // Every item of result is an RTypicalPhaseComponent, so this cast holds.
            foreach (RTypicalPhaseComponent phaseComponent in result)
            {
                RTypicalPhaseGroupNameGroup groupNameGroup = null;
                string groupName = phaseComponent.TypicalPhase.Group;
                // Blank or whitespace group names all share the single bucket named <Нет>.
                if(string.IsNullOrWhiteSpace(groupName))
                    groupName = "<Нет>";
                // Buckets are keyed by exact, case-sensitive name using the dictionary's default
                // comparer, and each new bucket gets the next ID in order of first appearance. For
                // phases with groups A, empty, A, B, the result is A with ID 1 holding two phases,
                // <Нет> with ID 2, and B with ID 3.
                if (!groupsCollection.TryGetValue(groupName, out groupNameGroup))
                {
                    groupNameGroup = new RTypicalPhaseGroupNameGroup(groupName);
                    groupNameGroup.ID = id;
                    groupsCollection.Add(groupName, groupNameGroup);
                    typicalPhasesGroups.Add(groupNameGroup);
                    id++;
                }
                groupNameGroup.SubComponents.Add(phaseComponent);

            }

            // The flat list of phases is not returned; callers see only the subgroups, each
            // holding its phases.
            return typicalPhasesGroups;
        }

        #endregion
    }


    /// <summary>
    /// Представляет подгруппу типовых этапов ИС с определенным заголовком группы
    /// </summary>
    internal class RTypicalPhaseGroupNameGroup : RTypicalSystemComponentGroup
    {
        #region RBaseObject implemantation

        /// <summary>
        /// The name passed in is the bucket key, so it is either a phase group name or &lt;Нет&gt;.
        /// </summary>
        protected internal RTypicalPhaseGroupNameGroup(string name)
            : base(false)
        {
            Name = name;
        }

        /// <summary>
        /// Инициализирует членов объекта
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            SetTypeID(RObjectStandardTypes.TypicalPhase);
        }

        #endregion

        #region RTypicalSystemComponent implemantation

        public override bool IsTypicalPhase { get { return true; } }
        public override bool IsCanAddChild { get { return false; } }

        /// <summary>
        /// Returns no children of its own; its phases are added to SubComponents by the root
        /// group's loading.
        /// </summary>
        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }

        #endregion
    }
}
