/*
 * Holds one cached business object either strongly (active) or through a WeakReference (inactive),
 * so the factory can let idle objects be collected while still finding those that are alive.
 * Activate stores the object strongly and stamps the change time, Inactivate swaps in a weak
 * reference, and GetBusinessObject reads through either form. State changes lock on the plane
 * object, which the factory keeps one of per type, so all elements of a type share that lock.
 * Equality and hashing go through the wrapped object's Equals and ID, so a throwaway element
 * around a search object finds the stored element in a hash set.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.BusinessFactory {
    /// <summary>
    /// Класс хранения ссылки на объект в фабрике.
    /// Класс имеет реализацию внутренних членов Equals и GetHashCode, переопределяющих члены RObject.
    /// </summary>
    internal class RBusinessFactoryElement {

        public RBusinessFactoryElement(IObject obj, RBusinessFactoryPlane planeObject) {
            m_PlaneObject = planeObject;
            Activate(obj);
        }

        public RBusinessFactoryPlane PlaneObject {
            get { return m_PlaneObject; }
        }

        public IObject BusinessObject {
            // The as cast yields null while m_Object holds a WeakReference, so IsActive means
            // strongly held, not merely still alive.
            get { return m_Object as IObject; }
        }

        public bool IsActive {
            get { return BusinessObject != null; }
        }

        public object SyncObject {
            get { return m_PlaneObject; }
        }

        public void Activate(IObject obj) {
            // A null argument leaves the stored reference untouched; because BusinessObject is
            // null when inactive, the parameterless Activate only refreshes the timestamp of an
            // element that is already active.
            if (obj != null) {
                lock (SyncObject) {
                    m_Object = obj;
                    m_TimeLastChange = DateTime.Now;
                }
            }
        }

        public void Activate() {
            Activate(BusinessObject);
        }

        /// <summary>
        /// The change time is not touched here, so an element that is revived later gets a fresh
        /// time only through Activate.
        /// </summary>
        public void Inactivate() {
            lock (SyncObject) {
                IObject obj = BusinessObject;
                if (obj != null) {
                    m_Object = new WeakReference(obj);
                }
            }
        }

        public IObject ActiveObject {
            get {
                return this.GetActiveObject();
            }
        }

        /// <summary>
        /// Reads through the weak reference if needed and, when the object is still alive, stores
        /// it strongly again with a new timestamp; an inactive element whose target was collected
        /// returns null and stays inactive.
        /// </summary>
        private IObject GetActiveObject() {
            IObject result = null;
            lock (SyncObject) {
                result = this.GetBusinessObject();
                if (result != null) {
                    this.Activate(result);
                }
            }
            return result;
        }

        private DateTime m_TimeLastChange;

        private Object m_Object;

        /// <summary>
        /// Last seen ID hash, kept so the element hashes the same after its weak target is
        /// collected and can still be found and removed from the factory set.
        /// </summary>
        private int m_HashCode;

        private RBusinessFactoryPlane m_PlaneObject;

        internal IObject GetBusinessObject() {
            IObject result = null;
            // Это нужно, что бы не ссылаться лишний раз на weakReference.
            result = BusinessObject;
            if (result == null) {
                WeakReference weakReference = m_Object as WeakReference;
                if (weakReference != null) {
                    result = weakReference.Target as IObject;
                }
            }
            return result;
        }

        public DateTime TimeLastChange {
            get { return m_TimeLastChange; }
        }

        #region Переопределяемые члены

        /// <summary>
        /// Two elements match by the objects' own Equals only when both objects are reachable; if
        /// either is gone, the comparison falls back to reference equality of the elements.
        /// </summary>
        public override bool Equals(object obj) {
            bool result = false;

            RBusinessFactoryElement element = obj as RBusinessFactoryElement;
            if (element != null) {
                IObject localObj = null;
                IObject externalObj = null;

                localObj = this.GetBusinessObject();
                externalObj = element.GetBusinessObject();

                if (localObj != null && externalObj != null) {
                    result = localObj.Equals(externalObj);
                }
                else {
                    result = base.Equals(obj);
                }
            }
            else {
                result = base.Equals(obj);
            }

            return result;
        }

        /// <summary>
        /// The hash comes from the object's ID, so a search element and a stored element for the
        /// same ID land in the same bucket; it is refreshed on every call while the object is
        /// reachable.
        /// </summary>
        public override int GetHashCode() {
            int result = 0;
            IObject obj = this.GetBusinessObject();
            if (obj != null) {
                result = obj.ID.GetHashCode();
                m_HashCode = result;
            }
            else {
                result = m_HashCode;
            }

            // A zero hash, from no object ever seen or a zero ID hash, falls back to the identity
            // hash, so objects with ID 0 never match a cached entry.
            if (result == 0) {
                result = base.GetHashCode();
            }

            return result;
        }

        #endregion
    }
}
