/*
 * Models one PL/SQL package as a read-only leaf component whose dependency links are computed on
 * demand. It declares dependencies on packages, tables and database types. While building links,
 * it subscribes to the child collections of pool entries of those types so that any change drops
 * its links. It then asks the database which objects the package references. Each referenced TYPE,
 * PACKAGE or TABLE is matched by name, ignoring case, against pool components, looking one level
 * into groups, and each match becomes a disabled link.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Типовая обьект системы, реализующий пакет PL/SQL.
    /// </summary>
    [Serializable]
    class RTypicalPLSQLPackageComponent : RTypicalSystemComponent
    {
        #region Constructors

        protected internal RTypicalPLSQLPackageComponent(bool editMode)
            : base(editMode)
        {
            /* Nothing. */
        }

        public RTypicalPLSQLPackageComponent()
        {
            /* Nothing. */
        }
        #endregion
        #region HelperMethods
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(RObjectStandardTypes.TypicalPLSQLPackageComponent);
        }
        #endregion
        #region PublicProperties
        /// <summary>
        /// The list is built anew on each read. These three types decide which pool entries are
        /// watched, and they are the three kinds the reference switch below handles.
        /// </summary>
        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                return new List<RObjectStandardTypes>() {
                    RObjectStandardTypes.TypicalPLSQLPackageComponent,
                    RObjectStandardTypes.TypicalDatabaseTableComponent,
                    RObjectStandardTypes.TypicalDatabaseTypeComponent
                };
            }
        }
        public override bool IsPLSQLPackage { get { return true; } }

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
        /// Runs in two passes. First it wires change notifications for every dependency type, then
        /// it reads the referenced objects. A row is matched against every pool entry of the mapped
        /// type, so a name present under two such entries yields two links. The result is a new
        /// collection on each call.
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
                        // subscription to the same collection.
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
            // the package name.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetPLSQLPackageAutoDependenciesLoadService svc = new RGetPLSQLPackageAutoDependenciesLoadService(REnvironment.Current.UserLogin, this.Name);
                using (IRDataReader reader = svc.GetDataReader(provider))
                {
                    while (reader.Read())
                    {
                        string name = Convert.ToString(reader["REFERENCED_NAME"]);
                        string stype = Convert.ToString(reader["REFERENCED_TYPE"]);
                        RObjectStandardTypes type = RObjectStandardTypes.None;
                        // Maps the referenced kind to the component type whose pool entries hold
                        // such objects; any other value maps to None and the row is skipped.
                        switch (stype)
                        {
                            case "TYPE": type = RObjectStandardTypes.TypicalDatabaseTypeComponent; break;
                            case "PACKAGE": type = RObjectStandardTypes.TypicalPLSQLPackageComponent; break;
                            case "TABLE": type = RObjectStandardTypes.TypicalDatabaseTableComponent; break;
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
                                        // Tables sit one level deeper, in the letter groups the
                                        // tables group builds. So a group's children are matched,
                                        // never the group itself.
                                        ITypicalSystemComponentGroup ccompGroup = depComponent as ITypicalSystemComponentGroup;
                                        if (ccompGroup != null)            //Это может быть группа наименований
                                        {
                                            foreach (ITypicalSystemComponent groupedComponent in ccompGroup.SubComponents)
                                            {
                                                // Example: a referenced name "orders" links to a
                                                // component named "ORDERS" under group "O". The
                                                // package is never linked to itself, even when it
                                                // references its own name.
                                                if (this != groupedComponent && string.Compare(groupedComponent.Name, name, true) == 0)
                                                {
                                                    // The link takes the package's edit mode and
                                                    // standard flag. It is marked not new, not deleted
                                                    // and disabled.
                                                    RTypicalSystemComponentLink link = new RTypicalSystemComponentLink(this, groupedComponent, this.IsEditMode);
                                                    link.New = false;
                                                    link.Deleted = false;
                                                    link.IsStandard = this.IsStandard;
                                                    link.IsEnabled = false;
                                                    ret.Add(link);
                                                }
                                            }
                                        }
                                        else            //Это может быть простой компонент
                                        {
                                            // Matching here is the same as inside a group:
                                            // case-insensitive, and the package itself is
                                            // excluded.
                                            if (this != depComponent && string.Compare(depComponent.Name, name, true) == 0)
                                            {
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
            }
            #endregion
            return ret;
        }

        /// <summary>
        /// Any change in a watched collection, whatever its kind or sender, sets DependsOnLinks to
        /// null on this package.
        /// </summary>
        void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.DependsOnLinks = null;
        }

        #endregion		
    }
}
