/*
 * Holds RAccountDefinitionMethod objects. Beyond the base collection, its only behavior is the
 * view it creates for binding.
 */
using System.Windows;
using System.ComponentModel;
using System.Reflection.Emit;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ObjectManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Money;
using QUARATOR.Core;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Core.RInterface;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.BankTopology;
using QUARATOR.Business.Financial;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    class RAccountDefinitionMethodCollection : RBaseObjectCollection<RAccountDefinitionMethod>
    {

        #region Конструктор

        public RAccountDefinitionMethodCollection()
        {
        }

        #endregion
        /// <summary>
        /// Returns an RBaseObjectNonDeletedCollectionView over this collection in place of the base
        /// view, so controls bound to the collection see it through that view. A new view object is
        /// built on every call.
        /// </summary>
        protected override System.ComponentModel.ICollectionView VirtCreateView()
        {
            RBaseObjectNonDeletedCollectionView list = 
                new RBaseObjectNonDeletedCollectionView(this);
            return list;
        }


    }
}
