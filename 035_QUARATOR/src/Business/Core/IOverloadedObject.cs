using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.Core
{

    /// <summary>
    /// Возможности работы с перегружаемыми метаданными
    /// </summary>
    public interface IOverloadedObject : IObject
    {
        /// <summary>
        /// Guid is writable so that an overloaded object can take the identity of the incoming
        /// copy.
        /// </summary>
        string Guid { get; set; }
        /// <summary>
        /// GetName and SetName read and write the name used when resolving naming conflicts on
        /// overload.
        /// </summary>
        string GetName();
        void SetName(string name);
        /// <summary>
        /// Conflicts of this object with objects already present, described by ConflictStruct.
        /// </summary>
        List<ConflictStruct> GetConflicts();
        /// <summary>
        /// Restores references to used objects from the full set of loaded objects, saving through
        /// prov.
        /// </summary>
        void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov);
        /// <summary>
        /// Same contract as IBaseObject.Merge; MergeMode decides whether user metadata survives.
        /// </summary>
        void Merge(IBaseObject mergedObject, MergeMode mode);
        /// <summary>
        /// References to the objects this object uses, the input to recovery after a load.
        /// </summary>
        IList<IBDObjectReference> GetReferencesOnUsedObjects();
        /// <summary>
        /// Устанавливает идентификатор объекта при его перегрузке в отличный от имеющегося
        /// </summary>
        void SetNewIdentifier();
        /// <summary>
        /// Moves the object to the next free name; returns false when no name could be set.
        /// </summary>
        bool SetNextName();
    }

}
