/*
 * Calls the database function TYPE_MANAGER.GetNextRECN for one object: the constructor fills the
 * object ID, object type ID and category ID, which go in as p_nObjectID, p_nObjectTypeID and
 * p_nINCD, and RECN receives the function's integer return value.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceName("TYPE_MANAGER.GetNextRECN", AutoAddErrorParam = false)]
    internal class RGetNextRECNService : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objectID">ID объекта</param>
        /// <param name="objectTypeID">Тип объекта</param>
        /// <param name="categoryID">ID категории</param>
        public RGetNextRECNService(long objectID, long objectTypeID, int categoryID)
        {
            this.ObjectID = objectID;
            this.ObjectTypeID = objectTypeID;
            this.CategoryID = categoryID;
        }

        #region Свойства

        // Id-шник объекта
        [RServiceProperty("p_nObjectID")]
        public long ObjectID
        {
            get;
            set;
        }

        // Тип объекта
        [RServiceProperty("p_nObjectTypeID")]
        public long ObjectTypeID
        {
            get;
            set;
        }

        // ID категории
        [RServiceProperty("p_nINCD")]
        public int CategoryID
        {
            get;
            set;
        }

        // Результат
        [RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Integer)]
        public int RECN
        {
            get;
            set;
        }


        #endregion

    }
}
