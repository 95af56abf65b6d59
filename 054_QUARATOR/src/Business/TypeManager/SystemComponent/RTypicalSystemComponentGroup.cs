/*
 * Provides the shared base for component groups. A group is a system component that can have
 * children and allows manual addition by default. It reports auto-filling as unavailable unless a
 * subclass overrides that. Whether a group needs saving depends on its children and dependency
 * links, not on its own fields. Auto-filling goes through an internal method that forwards to a
 * virtual hook, which each auto-filling group overrides.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Представляет абстрактную группу типовых объектов системы (ITypicalSystemComponent)
    /// </summary>
    [Serializable]
    abstract class RTypicalSystemComponentGroup : RTypicalSystemComponent, ITypicalSystemComponentGroup
    {
        protected internal RTypicalSystemComponentGroup(bool editMode)
            : base(editMode)
        {
        }
        protected override void Initialize()
        {
            base.Initialize();
            _IsLoad = true;
        }

        #region PublicMembers
        /// <summary>
        /// A subclass that returns true must also override VirtAutoFillSubComponets; otherwise
        /// auto-filling throws.
        /// </summary>
        public virtual bool CanAutoFilling
        {
            get
            {
                return false;
            }
        }
        public override bool IsCanAddChild
        {
            get
            {
                return true;
            }
        }
        public override bool IsCanHaveChildren
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Only the children's Changed flag and the dependency links' Changed flag are checked.
        /// Children are consulted only when SubComponentsIsLoaded is true, and links only when they
        /// are not null. If neither applies, the result is false.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool ret = false;
                //Если есть новый или помеченный к удалению компонент в подкомпонентах
                if (!ret && this.SubComponentsIsLoaded)
                    ret = this.SubComponents.Changed;
                //Если есть новый или помеченный к удалению элемент в связях по зависимости
                if (!ret && this.DependsOnLinks != null)
                    ret = this.DependsOnLinks.Changed;
                return ret;
            }
        }
        public override bool IsGroup { get { return true; } }
        /// <summary>
        /// Forwards to the virtual hook. Each subclass decides what baseCreator means: the DLL
        /// group reads it as a semicolon-separated list of file names, and the database groups pass
        /// it to their load services.
        /// </summary>
        internal void AutoFillSubComponets(IRSaveProvider provider,string baseCreator)
        {
            this.VirtAutoFillSubComponets(provider, baseCreator);
        }
        #endregion

        #region ProtectedMembers
        /// <summary>
        /// Метод должен быть реализован в каждом конкретном типизированном классе.
        /// </summary>
        protected virtual void VirtAutoFillSubComponets(IRSaveProvider provider,string baseCreator)
        {
             // Every group here that reports CanAutoFilling as true overrides this method, so the
             // exception is reached only when auto-filling is requested on a group that does not
             // support it.
             throw new System.InvalidOperationException("Метод VirtAutoFillSubComponets должен быть переопределен в дочернем классе");
        }
        #endregion
    }
}
