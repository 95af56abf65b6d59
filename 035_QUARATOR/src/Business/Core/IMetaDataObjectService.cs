/*
 * Metadata-object service that generates next names, detects conflicts over a list of object
 * tuples, lists objects of a type with an optional count limit and filter, and checks whether an
 * identifier is taken.
 */
using System;
using System.Collections.Generic;

namespace QUARATOR.Business.Core
{
    public interface IMetaDataObjectService
    {
        string GetNextName(string name, long typ, out bool ok);
        List<ConflictStruct> GetObjectConflicts(List<Tuple<object, long, string, string>> obList);
        /// <summary>
        /// Получить все объекты определенного типа
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        List<IBDObjectReference> GetAllObjects(long typeId, int maxCount = 0, string sqlWhere = null);
        bool IsIdBisy(long typeId, long id);        
    }
}
