using System;
using System.Collections.Generic;
using QUARATOR.Business;
using QUARATOR.Business.TypeManager;
using System.ComponentModel;
using QUARATOR.Collection;
using QUARATOR.Collection.Index;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Коллекция состояний
    /// </summary>
    public class RStateCollection : ObservableCollectionWithViewFactory<IState>, IStateCollection
    {
        /// <summary>
        /// Each item is added through an "as RState" cast, so an IState that is not an RState is
        /// added as null rather than rejected.
        /// </summary>
        public RStateCollection(IEnumerable<IState> coll)
        {
            foreach (IState st in coll)
                Add(st as RState);
        }

        public RStateCollection() : base()
        {
        }

        /// <summary>
        /// Поиск состояния по его идентификатору
        /// </summary>
        /// <param name="id">Идентификатор состояния</param>
        /// <returns>состояние с заданным идентификатором</returns>
        public IState FindByID(decimal id)
        {
            // Returns the first state whose ID matches, or null when none does.
            IState iec = null;
            foreach (IState infoEvCl in this)
            {
                if (infoEvCl.ID == id)
                {
                    iec = infoEvCl;
                    break;
                }
            }
            return iec;
        }

        /// <summary>
        /// Поиск состояния по его системному имени
        /// </summary>
        /// <param name="systemName">Системное имя состояния</param>
        /// <returns>состояние с заданным системным именем</returns>
        public IState FindBySystemName(StateSystemName systemName)
        {
            IState iec = null;
            // StateSystemName.None is rejected because many states may carry no system name, so a
            // match on it would be arbitrary.
            if (systemName == StateSystemName.None)
            {   // если системное имя пустое
                throw new System.ArgumentException();
            }
            foreach (IState infoEvCl in this)
            {
                // Only the first state with the given system name is returned; null when none
                // matches.
                if (infoEvCl.SystemName == systemName)
                {
                    iec = infoEvCl;
                    break;
                }
            }
            return iec;
        }

        /// <summary>
        /// Поиск по идентификатору состояния в приложении
        /// </summary>
        /// <returns>состояние</returns>
        public IState FindByApplicationStateID(int id)
        {
            // The first state with the given application code wins; null when there is no match.
            IState foundState = null;
            foreach (IState state in this)
            {
                if (state.ApplicationStateID == id)
                {
                    foundState = state;
                    break;
                }
            }
            return foundState;
        }

        /// <summary>
        /// Clearing CustomSort keeps the view in insertion order, because states are ordered by
        /// position rather than by a comparer.
        /// </summary>
        protected override ICollectionView VirtCreateView()
        {
            // убираем пользовательский компаратор, т.к. все состояния сортируются по порядку
            ICollectionView view = base.VirtCreateView();
            (view as System.Windows.Data.ListCollectionView).CustomSort = null; 
            return view;
        }
    }
}
