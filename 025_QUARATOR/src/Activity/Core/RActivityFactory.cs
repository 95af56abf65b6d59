/*
 * Creates activities by type and keeps them in one tree rooted at a single application activity.
 * Interface types are resolved through ServiceLocator, and other types are built with a public
 * parameterless constructor. The first activity created must be an IApplicationActivity, which
 * becomes RootActivity, and a second one is rejected while a root exists. The root slot is cleared
 * when the root raises Terminated. Operation-engine activities are attached under the first
 * IShellVisualActivity in the tree instead of the requested parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.Unity.Core;
namespace QUARATOR.Activity.Core
{
    public class RActivityFactory : MultiThreadCompatibleObject, IActivityFactory
    {
		private delegate IActivity CreateActivityHandler(Type objectType);

        #region Variables

        /// <summary>
        /// Shared instance behind Current; it is created on first read and then reused.
        /// </summary>
        private static RActivityFactory m_Current = null;
   

        #endregion Variables

        #region Properties

		/// <summary>
		/// Creates the factory on first access and returns the same instance afterwards.
		/// </summary>
		public static RActivityFactory Current
		{
			get
			{
				
				RActivityFactory current = m_Current;
				
				if ( current == null )
				{
				
					current = new RActivityFactory();
				
					m_Current = current;
				
				}
				
				return current;
			}
		}

        /// <summary>
        /// Backing field for RootActivity. It is null before the first application activity is
        /// created and again after that activity terminates.
        /// </summary>
        private IApplicationActivity m_ApplicationActivity;

        #endregion Properties




        #region Constructors

		/// <summary>
		/// Private, so instances come only through Current; a new factory starts without a root.
		/// </summary>
		private RActivityFactory()
			: base()
		{

            this.RootActivity = null;

		}

        #endregion Constructors





        #region Methods

        public QUARATOR.Activity.Core.IActivity CreateActivity(Type objectType)
        {

            // The root is read before the activity is created. When the application activity
            // itself is being created, this is still null, so the new root gets no parent.
            IActivity rootActivity = this.RootActivity;
            IActivity resultActivity = null;

            resultActivity = this.CreateChildActivity(objectType, rootActivity);

            return resultActivity;
          
        }

         /// <summary>
         /// The caller's parent is used except for operation-engine activities. A null parent
         /// leaves the activity detached.
         /// </summary>
         public QUARATOR.Activity.Core.IActivity CreateChildActivity(Type objectType, IActivity parentActivity)
         {
             IActivity activity = null;
          
             activity = CreateActivityPrimitive(objectType);


            // The search runs in the depth-first order of GetAllActivities and takes the first
            // IShellVisualActivity found. If there is none, the caller's parent is kept.
            if (activity is IOperationEngineActivity)
            {
                IShellVisualActivity rootConsoleActivity = null;
                ReadOnlyActivityCollection activities = this.GetAllActivities();

                foreach (IActivity iActivity in activities)
                {
                    rootConsoleActivity = iActivity as IShellVisualActivity;

                    if (rootConsoleActivity != null)
                    {
                        parentActivity = rootConsoleActivity;
                        break;
                    }
                }
            }
        



            if (parentActivity != null)
            {
                parentActivity.AddChildActivity(activity);
            }


            return activity;


         }

        public QUARATOR.Activity.Core.IActivity RootActivity
		{
            get
            {
                return m_ApplicationActivity;
            }

            private set
            {
               
                // Any value that is not an IApplicationActivity is stored as null.
                m_ApplicationActivity = value as IApplicationActivity;
               
            }
		}

        
        

        public T CreateActivity<T>()
            where T : class
        {

            // The as-cast yields null instead of throwing when the created activity is not a T.
            return this.CreateActivity(typeof(T)) as T;
        }


        public T CreateActivity<T>(IActivity parentActivity)
            where T : class
        {


            IActivity _activity = this.CreateChildActivity(typeof(T), parentActivity);

            return _activity as T;

        }

        /// <summary>
        /// Instantiates the type and enforces the single-root rule. GetConstructor with
        /// Type.EmptyTypes finds only a public parameterless constructor; without one,
        /// RNotFoundEmptyContructorException is thrown.
        /// </summary>
        private IActivity CreateActivityPrimitive(Type objectType)
        {

            IActivity activity = null;
            object activityObject = null;

            if (objectType.IsInterface)
            {
                activityObject = ServiceLocator.Instance.Resolve(objectType);
            }
            else
            {
                ConstructorInfo constructor = objectType.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                {
                    activityObject = constructor.Invoke(new object[] { });
                }
                else
                {
                    throw new RNotFoundEmptyContructorException(objectType);

                }
            }

            // Whether the object was resolved or constructed, it must implement IActivity, and the
            // exception names its runtime type.
            activity = activityObject as IActivity;

            if (activity == null)
            {
                throw new RTypeIsNotActivityException(activityObject.GetType());
            }

            //Получаем IApplicationActivity

            IApplicationActivity appActivity = activity as IApplicationActivity;

            //Проверяем, что если не создавать IApplicationActivity, рутовой IApplicationActivity не существует
            //Т.е. этот метод не может быть первым вызван, если не создавать на входе appActivity;

            if (appActivity == null && this.RootActivity == null)
            {
                throw new RActivityManagerException("Первым должен быть создан объект, реализующий интерфейс QUARATOR.Activity.Core.IApplicationActivity");
            }



            if (appActivity != null)
            {

                // Inside SyncObject, a second application activity is rejected while a root
                // exists. Otherwise the new one becomes the root and the factory subscribes to its
                // Terminated event so the slot can be freed.
                lock (SyncObject)
                {

                    if (appActivity != null && this.RootActivity != null)
                    {
                        throw new RActivityManagerException("Может существовать только один объект, реализующий интерфейс QUARATOR.Activity.Core.IApplicationActivity");
                    }

                    if (appActivity != null && this.RootActivity == null)
                    {
                        this.RootActivity = appActivity;
                    }
                    


                    appActivity.Terminated += new TerminateEventHandler(Activity_Terminated);
                }

            }

            return activity;
        }

        /// <summary>
        /// Only the current root is handled. The handler is detached and the root cleared, so the
        /// next created activity must again be an IApplicationActivity.
        /// </summary>
        private void Activity_Terminated(IActivity activity)
        {
            IApplicationActivity appActivity = activity as IApplicationActivity;

            if (appActivity != null && appActivity == this.RootActivity && this.RootActivity != null)
            {
                lock (SyncObject)
                {

                    activity.Terminated -= new TerminateEventHandler(Activity_Terminated);

                    RootActivity = null;


                    
                }
            }
        }


   public ReadOnlyActivityCollection AllActivities
   {
       get
       {
           return this.GetAllActivities();

       }
   }

   /// <summary>
   /// Returns a new snapshot on each call, empty when there is no root. Capacity 30 is only an
   /// initial size.
   /// </summary>
   private ReadOnlyActivityCollection GetAllActivities()
   {
       List<IActivity> all = new List<IActivity>(30);

       if (this.RootActivity != null)
       {
           AddChildActivitiesToList(all, this.RootActivity);
       }


       return new ReadOnlyActivityCollection(all);
   }


   /// <summary>
   /// Uses the same traversal filtered with `is T`, keeping tree order. T is unconstrained, so it
   /// may be an interface.
   /// </summary>
   public ReadOnlyActivityCollection GetAllActivities<T>()
   {
       List<IActivity> all = new List<IActivity>(30);
       List<IActivity> typedActivities = new List<IActivity>(30);

       if (this.RootActivity != null)
       {
           AddChildActivitiesToList(all, this.RootActivity);
       }


       foreach (IActivity Activity in all)
       {
           if (Activity is T)
           {
               typedActivities.Add(Activity);
           }
       }

       return new ReadOnlyActivityCollection(typedActivities);
   }

   /// <summary>
   /// Recursive pre-order walk, parent before children. Example: root R with children A (which has
   /// child A1) and B yields R, A, A1, B.
   /// </summary>
   private void AddChildActivitiesToList(List<IActivity> coll, IActivity activity)
   {
       coll.Add(activity);
       foreach (IActivity activ in activity.ChildActivities)
       {
           AddChildActivitiesToList(coll, activ);
       }

   }

        #endregion Methods















    }
}
