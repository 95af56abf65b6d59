/*
 * Wraps a loaded typical phase as a read-only system component and works out its dependency links
 * from the phase's realizations. The phase constructor copies identity, name, description and
 * standard flag from the phase, and Initialize fixes the type to TypicalPhase.
 * VirtGetDependsOnLinks matches each realization's language and module name against the
 * sub-components of PL/SQL package and DLL components in the supplied pool. It also subscribes to
 * those sub-component lists, so that any change to them clears DependsOnLinks.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.TypeDeclaration.TypicalPhase;
using QUARATOR.Business.TypeManager.Uwa.ApplicationSystem;
using QUARATOR.Business.TypeManager.TypeDeclaration.TypicalPhaseBody;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Представляет типовой этап ИС
    /// </summary>
    internal class RTypicalPhaseComponent : RTypicalSystemComponent
    {
        #region RBaseObject implemantation

        /// <summary>
        /// Copies the phase's ID, name, description and standard flag into this component, and
        /// keeps the phase so that VirtGetDependsOnLinks can read its Realizations.
        /// </summary>
        protected internal RTypicalPhaseComponent(ITypicalPhase typicalPhase):
            base(true)
        {
            m_TypicalPhase = typicalPhase;
            SetID(typicalPhase.ID);
            Name = typicalPhase.Name;
            Description = typicalPhase.Description;
            IsStandard = typicalPhase.IsStandard;
        }

        public RTypicalPhaseComponent()
        { 
        }

        /// <summary>
        /// Инициализирует членов объекта
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _IsLoad = true;
            SetTypeID(RObjectStandardTypes.TypicalPhase);
        }

        #endregion

        #region RTypicalSystemComponent implemantation

        public ITypicalPhase TypicalPhase { get { return m_TypicalPhase; } }

        private ITypicalPhase m_TypicalPhase;

        /// <summary>
        /// A new list is built on every read. These two types are the only ones whose components
        /// are watched and searched for link targets.
        /// </summary>
        protected override ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get
            {
                return new List<RObjectStandardTypes>() { 
                    RObjectStandardTypes.PLSQLPackage,
                    RObjectStandardTypes.DLL,
                };
            }
        }

        public override bool IsReadOnly { get { return true; } }
        public override bool IsTypicalPhase { get { return true; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }

        protected override RTypicalSystemComponentLinkCollection VirtGetDependsOnLinks(ICollection<ITypicalSystemComponent> componentsPool)
        {
            HashSet<string> languageModulesSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            RTypicalSystemComponentLinkCollection links = new RTypicalSystemComponentLinkCollection();

            // Watches the sub-component lists of every pool component of a watched type, so that a
            // change to the package or DLL lists clears the computed links.
            foreach (RObjectStandardTypes type in DependsOnTypesCollection)
            {
                foreach (ITypicalSystemComponent component in componentsPool)
                {
                    if (component.TypeID == (decimal)type)
                    {
                        System.Collections.Specialized.INotifyCollectionChanged observableCollection = component.SubComponents as System.Collections.Specialized.INotifyCollectionChanged;
                        if (observableCollection != null)
                        {
                            // Unsubscribing before subscribing keeps a single handler per watched
                            // list even when links are rebuilt many times; without it, each
                            // rebuild would add another handler.
                            observableCollection.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(NotifyCollectionChanged_CollectionChanged);
                            observableCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(NotifyCollectionChanged_CollectionChanged);
                        }
                    }
                }
            }

            foreach (ITypicalPhaseBody body in TypicalPhase.Realizations)
            {
                // Zero marks a language with no mapping, and the check below skips such
                // realizations.
                RObjectStandardTypes typeOfLink = 0;
                string impementationTypeName = null;
                switch (body.Language)
                {
                    case LanguagesOfScript.PLSQL:
                        typeOfLink = RObjectStandardTypes.PLSQLPackage;
                        impementationTypeName = body.AssemblyName;
                        break;
                    case LanguagesOfScript.CSharp:
                        typeOfLink = RObjectStandardTypes.DLL;
                        impementationTypeName = body.AssemblyName;
                        break;
                    // Every script realization maps to the DLL sub-component named RWS.EXE rather
                    // than to its own AssemblyName.
                    case LanguagesOfScript.WinScript:
                        typeOfLink = RObjectStandardTypes.DLL;
                        impementationTypeName = "RWS.EXE";
                        break;
                }
                // The key joins the type and the module name, and the set ignores case, so each
                // module is looked up once per phase. For example, two C# bodies with AssemblyName
                // Calc.dll and CALC.DLL both give the key DLL;Calc.dll, so the second Add returns
                // false and is skipped.
                if (typeOfLink != 0 && languageModulesSet.Add(typeOfLink.ToString() + ";" + impementationTypeName))
                {
                    foreach (ITypicalSystemComponent component in componentsPool)
                    {
                        if (component.TypeID == (decimal)typeOfLink)
                        {
                            foreach (ITypicalSystemComponent subComponent in component.SubComponents)
                            {
                                // Matches by name, ignoring case, and skips this component itself.
                                // Each match in each component of the link type yields one link.
                                if (this != subComponent && string.Compare(subComponent.Name, impementationTypeName, true) == 0)
                                {
                                    // Each link is built as existing and not deleted, starts
                                    // disabled, and carries this phase's standard flag.
                                    RTypicalSystemComponentLink newLink = new RTypicalSystemComponentLink(this, subComponent, IsEditMode);
                                    newLink.New = false;
                                    newLink.Deleted = false;
                                    newLink.IsStandard = IsStandard;
                                    newLink.IsEnabled = false;
                                    links.Add(newLink);
                                }
                            }
                        }
                    }
                }
            }

            return links;
        }

        private void NotifyCollectionChanged_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Clearing DependsOnLinks drops the links computed from the old sub-component list.
            DependsOnLinks = null;
        }

        #endregion
    }
}
