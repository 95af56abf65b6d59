/*
 * Turns a collection of object references into two parallel arrays, one of IDs and one of type
 * IDs, and exposes them as properties bound by attribute to the parameters of the
 * STATE_MACHINE.FillSelectedObjects service. The same properties also supply the element count and
 * a delete-previous flag whose getter is fixed at 1. The arrays are filled once, in the
 * constructor, and are read-only afterwards.
 */
using System.Collections.Generic;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Сервис заполнения выбранных объектов
    /// </summary>
    [RServiceName("STATE_MACHINE.FillSelectedObjects", AutoAddErrorParam = false)]
    internal class RFillSelectedService : RExecServiceAdapter
    {
        /// <summary>
        /// Parallel to m_narrTypeID: index i in both arrays comes from the same reference, so the
        /// two must stay the same length.
        /// </summary>
        private long[] m_narrID;
        private long[] m_narrTypeID;

        /// <summary>
        /// Метод заполнения выбранных объектов в операции
        /// </summary>
        /// <param name="selectedObjects"> Коллекция выбранных объектов</param>
        public RFillSelectedService(ICollection<QUARATOR.Business.Core.IBDObjectReference> selectedObjects)
        {
            // Both arrays are sized from Count before the collection is enumerated. A null
            // collection throws here. An empty one yields zero-length arrays and a count of 0.
            m_narrID = new long[selectedObjects.Count];
            m_narrTypeID = new long[selectedObjects.Count];
            int i = 0;
            foreach (var obj in selectedObjects)
            {
                m_narrID[i] = (long)obj.ID;
                m_narrTypeID[i] = obj.TypeID;
                // i advances once per element, so the arrays follow enumeration order; for
                // example, three references fill indexes 0, 1 and 2.
                i++;
            }
        }

        /// <summary>
        /// Признак удаления ранее выбранных объектов
        /// </summary>
        [RServicePropertyAttribute("p_nDeletePrev", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.Int)]
        private int DeletePreviousObjects
        {
            get
            {
                // The getter has no other branch, so this parameter is always sent as 1.
                return 1;
            }
        }

        /// <summary>
        /// Количество объектов
        /// </summary>
        [RServicePropertyAttribute("p_nCount", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.Int)]
        public int ObjectsCount
        {
            get
            {
                // The count is taken from the ID array, so it always equals the length of both
                // arrays; for example, three references give 3.
                return this.m_narrID.Length;
            }
        }

        /// <summary>
        /// Массив идентификаторов объектов
        /// </summary>
        [RServicePropertyAttribute("p_Objects", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.NumberArray)]
        public long[] ObjectsID
        {
            get
            {
                // Returns the field itself, not a copy, so changes made by a caller reach what is
                // sent.
                return this.m_narrID;
            }
        }

        /// <summary>
        /// Массив идентификаторов объектов-типов
        /// </summary>
        [RServicePropertyAttribute("p_Types", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.NumberArray)]
        public long[] ObjectsTypeID
        {
            get
            {
                return this.m_narrTypeID;
            }
        }

    }
}
