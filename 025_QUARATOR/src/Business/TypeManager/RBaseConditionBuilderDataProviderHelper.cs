/*
 * Adapts a subclass to IConditionBuilderDataProvider: each explicitly implemented interface
 * property forwards to a protected virtual hook or a protected count property. Subclasses override
 * the hooks to supply variables, functions, objects and the condition tree, and set MinObjectCount
 * and MaxObjectCount. Setting either count raises PropertyChanged, so bound views see the change.
 * Without overrides, the provider offers empty lists and no tree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Реализация базового класса для поставщика данных для условий запросов.
    /// </summary>
    public abstract class RBaseConditionBuilderDataProviderHelper : ObservableObject, IConditionBuilderDataProvider
    {
        private int m_MinObjectCount;
        /// <summary>
        /// Nullable upper bound; it stays null until a subclass assigns it, while the minimum
        /// starts at 0.
        /// </summary>
        private int? m_nMaxObjectCount;

        public RBaseConditionBuilderDataProviderHelper()
        {

        }

        /// <summary>
        /// Получить доступные переменные.
        /// </summary>
        ICollection<IVariableDescription> IConditionBuilderDataProvider.AvailableVariables
        {
            // The hook is called on every read, so with the default implementation each read gets
            // a fresh empty collection, and items added to it are not kept.
            get { return this.VirtGetAvailableVariables(); }
        }

        /// <summary>
        /// Получить доступные функции.
        /// </summary>
        ICollection<IFunctionDescription> IConditionBuilderDataProvider.AvailableFunctions
        {
            get { return this.VirtGetAvailableFunctions(); }
        }

        ICollection<IBDObjectReference> IConditionBuilderDataProvider.AvailableObjects
        {
            get { return this.VirtGetAvailableObjects(); }
        }

        /// <summary>
        /// Дерево условий.
        /// </summary>
        IConditionTree IConditionBuilderDataProvider.ConditionTree
        {
            get { return this.VirtGetConditionTree(); }
        }

        int IConditionBuilderDataProvider.MinObjectCount
        {
            get { return this.MinObjectCount; }
        }

        int? IConditionBuilderDataProvider.MaxObjectCount
        {
            get { return this.MaxObjectCount; }
        }

        /// <summary>
        /// Минимальное количество объектов.
        /// </summary>
        protected int MinObjectCount
        {
            get
            {
                return m_MinObjectCount;
            }
            set
            {
                this.m_MinObjectCount = value;
                // The lambda lets the base class take the property name from the expression, so
                // the name in the notification follows renames of the property.
                this.RaisePropertyChanged(()=> this.MinObjectCount);
            }
        }

        /// <summary>
        /// Максимальное количество объектов.
        /// </summary>
        protected int? MaxObjectCount
        {
            get
            {
                return this.m_nMaxObjectCount;
            }
            set
            {
                this.m_nMaxObjectCount = value;
                this.RaisePropertyChanged(()=> this.MaxObjectCount);
            }
        }

        protected virtual ICollection<IVariableDescription> VirtGetAvailableVariables()
        {
            return new ObservableCollection<IVariableDescription>();
        }

        protected virtual ICollection<IFunctionDescription> VirtGetAvailableFunctions()
        {
            return new ObservableCollection<IFunctionDescription>();
        }

        protected virtual ICollection<IBDObjectReference> VirtGetAvailableObjects()
        {
            return new ObservableCollection<IBDObjectReference>();
        }

        protected virtual IConditionTree VirtGetConditionTree()
        {
            // A null tree is the default; subclasses that have conditions must override this hook.
            return null;
        }
    }
}
