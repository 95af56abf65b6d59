/*
 * Declares LoadedObjectsType, ConflictResult, ConflictSolution with DisplayString texts, and the
 * internal NextIdFunctionTypes, all with implicit values from 0.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager
{
    public enum LoadedObjectsType
    {
        Report,
        Operation,
        Phase,
        Action,
        Constant
    }

    public enum ConflictResult
    {
        ChangeExisting,
        MadeNew,
        Cancel,
        // The choices of the operation, phase and condition tree load dialogs
        Reload,
        Ok,
        definit
    }

    /// <summary>
    /// ConflictSolution takes 0 to 3 in declared order, so None is the default value of a field of
    /// this type.
    /// </summary>
    public enum ConflictSolution 
    {
        [DisplayString("Нет")] 
        None,

        [DisplayString("Перезагрузить")]
        Reload,

        [DisplayString("Переименовать")]
        Rename,
        
        [DisplayString("Пропустить")]
        Ignore
    }

    internal enum NextIdFunctionTypes
    {
        Sequence,
        Function
    }
}
