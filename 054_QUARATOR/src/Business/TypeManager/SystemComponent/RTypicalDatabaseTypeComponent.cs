/*
 * Models one database user-defined type as a read-only leaf component whose dependency links are
 * built on demand. While building links, it subscribes to the child collections of pool entries
 * whose type is a declared dependency, so that any change there clears its links. It then asks the
 * database which objects this type references. Each referenced TYPE that matches a component in
 * the pool by name becomes a disabled link.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Collection;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Типовая обьект системы, реализующий тип базы данных (user defined type: EQ_OBJECT_TYPE).
    /// </summary>
    [Serializable]
    class RTypicalDatabaseTypeComponent : RTypicalSystemComponent
    {
        #region Constructors

        protected internal RTypicalDatabaseTypeComponent(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        public RTypicalDatabaseTypeComponent()
        {
            /* Nothing. */
        }
        #endregion
        #region HelperMethods
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalDatabaseTypeComponent);
        }
        #endregion
        #region PublicProperties
        /// <summary>
        /// Only other database types are listed, so only pool entries with that type ID are watched
        /// and searched.
        /// </summary>
        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                return new List<RObjectStandardTypes>() {
                    RObjectStandardTypes.TypicalDatabaseTypeComponent
                };
            }
        }
        public override bool IsDatabaseType { get { return true; } }
        /// <summary>
        /// Reported as read-only whatever the edit mode is.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region ProtectedMethods

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }
        /// <summary>
        /// Runs in two passes. First it wires change notifications for the dependency types, then
        /// it reads the referenced objects. Pool entries whose TypeID equals a dependency type have
        /// their SubComponents scanned. A name present under two such entries yields two links. The
        /// result is a new collection on each call.
        /// </summary>
        protected override RTypicalSystemComponentLinkCollection VirtGetDependsOnLinks(ICollection<ITypicalSystemComponent> componentsPool)
        {
            RTypicalSystemComponentLinkCollection ret = new RTypicalSystemComponentLinkCollection();
            //Для того, чтобы сократить расход памяти
            //Компоненты участвующие в связных элементах не загружаются сразу а загружаются по требованию
            foreach (RObjectStandardTypes dependsOnType in this.DependsOnTypesCollection)
            {
                foreach (ITypicalSystemComponent item in componentsPool)
                {
                    // Type IDs are compared as decimals, so the enum value and the stored ID must
                    // match numerically.
                    if ((decimal)item.TypeID == (decimal)dependsOnType)
                    {
                        // The handler is removed before it is added, so repeated calls keep one
                        // subscription.
                        INotifyCollectionChanged notifyCC = item.SubComponents as INotifyCollectionChanged;
                        if (notifyCC != null)
                        {
                            notifyCC.CollectionChanged -= new NotifyCollectionChangedEventHandler(NotifyCollectionChanged_CollectionChanged);
                            notifyCC.CollectionChanged += new NotifyCollectionChangedEventHandler(NotifyCollectionChanged_CollectionChanged);
                        }
                    }
                }
            }
            #region Получение доп. зависимостей
            // A provider is taken from the shared pool for this call only; it and the reader are
            // disposed even if matching throws. The query is keyed by the current user login and
            // this component's name.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetOracleTypeAutoDependenciesLoadService svc = new RGetOracleTypeAutoDependenciesLoadService(REnvironment.Current.UserLogin, this.Name);
                using (IRDataReader reader = svc.GetDataReader(provider))
                {
                    while (reader.Read())
                    {
                        string name = Convert.ToString(reader["REFERENCED_NAME"]);
                        string stype = Convert.ToString(reader["REFERENCED_TYPE"]);
                        RObjectStandardTypes type = RObjectStandardTypes.None;
                        // Only "TYPE" maps to a component type; any other referenced kind maps to
                        // None and the row is skipped.
                        switch (stype)
                        {
                            case "TYPE": type = RObjectStandardTypes.TypicalDatabaseTypeComponent; break;
                            default: type = RObjectStandardTypes.None; break;
                        }
                        if (type != RObjectStandardTypes.None)
                        {
                            foreach (ITypicalSystemComponent item in componentsPool)
                            {
                                if ((decimal)item.TypeID == (decimal)type)
                                {
                                    foreach (ITypicalSystemComponent depComponent in item.SubComponents)
                                    {
                                        // Names are compared ignoring case, and a component is
                                        // never linked to itself. Example: a referenced "addr_t"
                                        // matches a component named "ADDR_T".
                                        if (this != depComponent && string.Compare(depComponent.Name, name, true) == 0)
                                        {
                                            // The link takes this component's edit mode and
                                            // standard flag. It is marked not new, not deleted and
                                            // disabled.
                                            RTypicalSystemComponentLink link = new RTypicalSystemComponentLink(this, depComponent, this.IsEditMode);
                                            link.New = false;
                                            link.Deleted = false;
                                            link.IsStandard = this.IsStandard;
                                            link.IsEnabled = false;
                                            ret.Add(link);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            return ret;
        }

        /// <summary>
        /// Any change in a watched collection, whatever its kind or sender, sets DependsOnLinks to
        /// null on this component.
        /// </summary>
        void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.DependsOnLinks = null;
        }

        #endregion		
    }
}
