/*
 * The ListCollectionView that the other list views here derive from. Through reflection, it asks
 * CollectionView to accept source changes from other threads, and it sends refreshes made off the
 * view's thread to the application dispatcher. Errors from creating the view off the UI thread, or
 * from refreshing, are written to the protocol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading;

using QUARATOR.Common;

namespace QUARATOR.Collection
{
    public class RListCollectionView : ListCollectionView
    {
        /// <summary>
        /// Both overloads pass the source on as IList, copying it into a list when it is not one.
        /// </summary>
        public RListCollectionView(ICollection collection)
            : this(AsList(collection))
        { }

        public RListCollectionView(IEnumerable collection)
            : this(AsList(collection))
        { }

        /// <summary>
        /// Returns the same object when it is already an IList, and null for null. Any other
        /// sequence is copied into an ArrayList once, so the view does not see later changes to it.
        /// </summary>
        private static IList AsList(IEnumerable collection)
        {
            IList list = collection as IList;
            if (list != null || collection == null) return list;
            ArrayList result = new ArrayList();
            foreach (object item in collection) result.Add(item);
            return result;
        }

        public RListCollectionView(IList collection)
            : base(collection)
        {
            // VerifyAccess throws when the current thread is not the application's dispatcher
            // thread. The exception is only logged, so the view is still created.
            if (System.Windows.Application.Current != null)
            {
                if (!System.Windows.Application.Current.CheckAccess())
                {
                    try
                    {
                        System.Windows.Application.Current.VerifyAccess();
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(e);
                    }
                }
            }
            
            // Tries the non-public SetAllowsCrossThreadChanges(true) first, then SetFlag with the
            // arguments RCollectionView uses. If neither is found, the view keeps its default.
            Type typeOfThis = typeof(CollectionView);
            MethodInfo method = typeOfThis.GetMethod("SetAllowsCrossThreadChanges", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, new object[] { true });
            }
            else
            {
                method = typeOfThis.GetMethod("SetFlag", BindingFlags.Instance | BindingFlags.NonPublic);
                if (method != null) method.Invoke(this, new object[] { 256, true });
            }
        }

        #region Override
        public override void Refresh()
        {
            IEnumerable src = SourceCollection;
            try
            {
                // Off the view's own thread, the refresh is queued asynchronously on the
                // application dispatcher, so it runs later and its exceptions are not caught here.
                if (CheckAccess())
                {
                    base.Refresh();
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(delegate()
                        {
                            base.Refresh();
                        }));
                }
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
            }
        }
        #endregion

    }


}
