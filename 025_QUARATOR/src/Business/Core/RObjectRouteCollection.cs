/*
 * Holds the route entries of one owner and answers questions about roles. The owner's ID and type
 * ID are exposed as the POWID and POWTP service properties, and RouteRoleCollection supplies the
 * lookup that turns a role ID into an item. FindByRole drops deleted routes, and RoleExecutor and
 * the Operator, Inspector and Cashier shortcuts are all built on it. RObjectRouteCollectionEmpty
 * keeps an owner but has no items, so its queries return an empty list or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using System.Runtime.Serialization;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using System.Collections.ObjectModel;


namespace QUARATOR.Business.Core
{
    public static class RouteRoleCollection
    {
        /// <summary>
        /// Static and shared by all callers; filled on the first read of RoleCollection and reused
        /// afterwards.
        /// </summary>
        static IStandardCollection _RoleCollection;    
        
        static public IStandardCollection RoleCollection
        {
            get
            {
                

                if (_RoleCollection == null)
                {
                    _RoleCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ListRoles);
                    _RoleCollection.Concat(RUserCollectionPull.GetUserCollection(RUserCollectionTypes.UserByOperatingDay));

                }
               

                return _RoleCollection;
            }
        }

      

        /// <summary>
        /// The explicit int cast drops any fraction, so 2.9 becomes 2, and throws OverflowException
        /// outside the int range.
        /// </summary>
        public static IStandardCollectionItem RoleItem(decimal ID)
        {
            
            return RoleCollection.FindByID((int)ID);
        }
    }

    [RReadCollection("ROUTE.GetRouteForObjectCRS", ColID="M03OBID", ColTypeID="M03OBTP", AutoAddErrorParam = false)]
    public class RObjectRouteCollection : RObjectCollection<IObjectRoute>, IObjectRouteCollection
    {
        private IObject _Owner;
        public RObjectRouteCollection()
            : base()
        { }

        public RObjectRouteCollection(IObject objOwner)
            : base()
        {	Owner = objOwner;	}

        public RObjectRouteCollection(decimal pOwnerId, Int64 pOwnerTypeId) : this(new RObject(pOwnerId, pOwnerTypeId)) {   }

        [RServiceProperty("POWID")]
        public decimal OwnerIdD
		{
			get
			{   return Owner.ID;    }
		}

		[RServiceProperty("POWTP")]
        public Int64 OwnerTypeId
		{
			get{    return Owner.TypeID;    }
		}

        [RNonServicePropertyAttribute]
		public IObject Owner
		{
			get
			{
                if (_Owner == null)
                    _Owner = new RObject();

                return _Owner;
			}
			set
			{
				_Owner = value;
			}
		}

        /// <summary>
        /// Comparing decimal? values means a null PRoleID matches routes without a role. Each item
        /// is cast to RObjectRoute, and the result is a new list, so changing it leaves the
        /// collection untouched.
        /// </summary>
        public IList<IObjectRoute> FindByRole(decimal? PRoleID)
        {
            IList<IObjectRoute> objResult = this;

            objResult = objResult.Where(o => !o.Deleted).Where(o => ((RObjectRoute)o).RoleID == PRoleID).ToList();

            return objResult;
        }

        /// <summary>
        /// An executor is returned only when exactly one live route has the role; zero routes, or
        /// two routes with role 2, give null.
        /// </summary>
        public IUser RoleExecutor(decimal? PRoleID)
        {
            IList<IObjectRoute> objWorkerRoles = FindByRole(PRoleID);

            if (objWorkerRoles.Count() == 1)
                return objWorkerRoles[0].Executor;

            return null;
        }

        /// <summary>
        /// Operator, Inspector and Cashier read the single executor for role IDs 1, 2 and 3.
        /// </summary>
        public IUser Operator
        {
            get {
                return RoleExecutor(1);
            }
        }

        public IUser Inspector
        {
            get
            {
                return RoleExecutor(2);
            }
        }

        public IUser Cashier
        {
            get
            {
                return RoleExecutor(3);
            }
        }

    }

	[System.Runtime.Serialization.CollectionDataContract()]
    internal class RObjectRouteCollectionEmpty : ReadOnlyObservableCollection<IObjectRoute>, IObjectRouteCollection
    {
		private IObject _Owner;

        public RObjectRouteCollectionEmpty() :
            base(new ObservableCollection<IObjectRoute>()) { }

		#region RObjectCollection Members

		[RNonServicePropertyAttribute]
		public IObject Owner
		{
			get
			{
                if (_Owner == null)
                    _Owner = new RObject();

                return _Owner;
			}
			set
			{
				_Owner = value;
			}
		}

		public bool Changed
		{
			// The empty collection can never change.
			get { return false; }
		}

		public void Load() { }

		public void Load(IRSaveProvider provider) { }

		public void Load(System.Data.IDataReader reader) { }

		public void Save(IRSaveProvider provider) { }

		public void Delete(IRSaveProvider provider) { }

	    #endregion RObjectCollection Members

        /// <summary>
        /// Returns a new empty list on every call.
        /// </summary>
        public IList<IObjectRoute> FindByRole(decimal? PRoleID)
        {
            return new List<IObjectRoute>();
        }

        public IUser RoleExecutor(decimal? PRoleID)
        {
            return null;

        }

        public IUser Operator
        {
            get { return null; }
        }

        public IUser Inspector
        {
            get { return null; }
        }

        public IUser Cashier
        {
            get { return null; }
        }        
    }
}
