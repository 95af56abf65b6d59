/*
 * Wraps one typical operation as a read-only system component with the operation's ID, name,
 * description and standard flag, and with no subcomponents. Its dependency links point at
 * TypicalPhaseGroup components whose IDs equal the phase IDs listed in the operation's
 * TypicalPhasesInOperation. While building links it subscribes to change notifications on the
 * subcomponent collections of TypicalPhaseGroup groups in the pool, and any change there sets
 * DependsOnLinks to null.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Системный компонент, отображающий типовую операцию
    /// </summary>
    internal class RTypicalOperationComponent : RTypicalSystemComponent
    {
        /// <summary>
        /// Инициализирует новый экземпляр <see cref="RTypicalOperationComponent"/>
        /// </summary>
        /// <param name="typicalOperation">Экземпляр типовой операции</param>
        protected internal RTypicalOperationComponent(ITypicalOperation typicalOperation)
            : base(true)
        {
            // Keeps the operation so TypicalOperation can expose it and VirtGetDependsOnLinks can
            // read its phases.
            m_TypicalOperation = typicalOperation;
            this.SetID(typicalOperation.ID);
            this.Name = typicalOperation.Name;
            this.Description = typicalOperation.Description;
            this.IsStandard = typicalOperation.IsStandard;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Sets _IsLoad to true, then fixes the type ID to TypicalOperation whatever the
            // operation itself holds.
            this._IsLoad = true;

            this.SetTypeID(RObjectStandardTypes.TypicalOperation);
        }

        private ITypicalOperation m_TypicalOperation;
        /// <summary>
        /// Возвращает типовую операцию
        /// </summary>
        public ITypicalOperation TypicalOperation { get { return m_TypicalOperation; } }


        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                // A new list is built on each read. Its single entry decides which pool groups are
                // watched, and the same type is used below for link targets.
                return new List<RObjectStandardTypes>() { RObjectStandardTypes.TypicalPhaseGroup };
            }
        }


        public override bool IsReadOnly { get { return true; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }


        protected override RTypicalSystemComponentLinkCollection VirtGetDependsOnLinks(ICollection<ITypicalSystemComponent> componentsPool)
        {
            //Техническое решение: построить отношение зависимости на объекты только на указанные группы компонентов. 
            HashSet<string> checkDuplicateObjectsSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            RTypicalSystemComponentLinkCollection col_ret = new RTypicalSystemComponentLinkCollection();

            // Each pool group of a listed type has its SubComponents watched. Groups whose
            // collection does not implement INotifyCollectionChanged are skipped.
            foreach (var dept in this.DependsOnTypesCollection)
            {
                foreach (var dependsFrom in componentsPool)
                {
                    if ((decimal)dependsFrom.TypeID == (decimal)dept)
                    {
                        INotifyCollectionChanged collctionNotification = dependsFrom.SubComponents as INotifyCollectionChanged;
                        if (collctionNotification != null)
                        {
                            // The handler is removed before it is added, so repeated calls keep
                            // one handler on the same collection.
                            collctionNotification.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
                            collctionNotification.CollectionChanged += NotifyCollectionChanged_CollectionChanged;
                        }
                    }
                }
            }

            // Each entry is cast to RTypicalPhaseInOperation, so the operation's phase list is
            // expected to hold only that type.
            foreach (RTypicalPhaseInOperation phaseInOperation in TypicalOperation.TypicalPhasesInOperation)
            {
                RObjectStandardTypes depType = RObjectStandardTypes.TypicalPhaseGroup;

                // Phase IDs are deduplicated as strings. An operation that lists phase 7 twice
                // gets at most one search and one set of links for 7.
                if (checkDuplicateObjectsSet.Add(phaseInOperation.TypicalPhaseID.ToString()))
                {
                    foreach (var compGroup in componentsPool)
                    {
                        if ((decimal)compGroup.TypeID == (decimal)depType)
                        {
                            // The search goes two levels deep: TypicalPhaseGroup groups in the
                            // pool hold subgroups, and each subgroup holds the phase components.
                            // Each first-level subcomponent is cast to
                            // ITypicalSystemComponentGroup.
                            foreach (ITypicalSystemComponentGroup subGroups in compGroup.SubComponents)
                            {
                                foreach (ITypicalSystemComponent subComp in subGroups.SubComponents)
                                {
                                    // A match needs both the phase ID and the TypicalPhaseGroup
                                    // type, so a component of another type with the same ID is not
                                    // linked.
                                    if (subComp.ID == phaseInOperation.TypicalPhaseID && (decimal)subComp.TypeID == (decimal)depType)
                                    {
                                        // Each link takes this component's edit mode and standard
                                        // flag, and is marked existing, not deleted and disabled.
                                        RTypicalSystemComponentLink link = new RTypicalSystemComponentLink(this, subComp, this.IsEditMode);
                                        link.New = false;
                                        link.Deleted = false;
                                        link.IsStandard = this.IsStandard;
                                        link.IsEnabled = false;
                                        col_ret.Add(link);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return col_ret;
        }

        private void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on any change in a watched phase collection.
            this.DependsOnLinks = null;
        }
    }
}
