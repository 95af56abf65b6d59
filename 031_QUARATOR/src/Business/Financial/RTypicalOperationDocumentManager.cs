using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Common;
using QUARATOR.TypeManager.Operation;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Доменный объект типа, управляющий созданием доменных объектов типов типовых операционных документов
    /// </summary>
    public class RTypicalOperationDocumentManager : ITypicalOperationDocumentManager
    {
        #region  Конструктор
        /// <summary>
        /// Доменный объект типа, управляющий созданием доменных объектов типов типовых операционных документов
        /// </summary>
        public RTypicalOperationDocumentManager()
        {
            // Each manager instance subscribes to the environment events and is never
            // unsubscribed, so every instance resets the list cache.
            REnvironment.Current.EventManager.OnEvent += new OnEventHandler(EventManager_OnEvent);
        }

        void EventManager_OnEvent(IEvent e)
        {
            // The cache is dropped only for delete and update events on object type 952; other
            // event types leave it in place.
            if (e.ObjectType == RObjectStandardTypes.TypicalOperationDocument)
            {
                switch (e.EventType)
                {
                    case REventType.ObjectDeleted:
                    case REventType.ObjectModified:
                        {
                            RTypicalOperationDocumentCollection.Reset();
                            break;
                        }
                }
            }
        }
        #endregion
        #region ITypicalOperationDocumentManager Members
        /// <summary>
        /// Пустой доменный объект ТОД
        /// </summary>
        public ITypicalOperationDocument Empty
        {
            get
            {
                return (ITypicalOperationDocument)RBusinessObjectFactory.Current.GetEmptyObject(typeof(ITypicalOperationDocument));
            }
        }
        /// <summary>
        /// Загружает ТОД
        /// </summary>
        /// <param name="nIDTP">Идентификатор ТОД</param>
        /// <returns>Доменный объект ТОД</returns>
        public ITypicalOperationDocument GetTypicalOperationDocument(decimal nIDTP)
        {
            ITypicalOperationDocument retval = Empty;
            // ID 0 always yields the factory's empty object and never reaches the database.
            if (nIDTP != 0)
            {
                retval = RBusinessObjectFactory.Current.GetObject<ITypicalOperationDocument>(nIDTP);
            }

            return retval;
        }
        #endregion
    }
}
