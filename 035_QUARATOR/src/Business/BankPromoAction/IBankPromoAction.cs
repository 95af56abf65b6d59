using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
namespace QUARATOR.Business.BankPromoAction
{
    /// <summary>
    /// Errand parameter: a fixed code plus an expression evaluated before the typical operation is
    /// created.
    /// </summary>
    public interface IRErrandParameter
    {
        String Code
        {
            get;
        }

        String Expression
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Типовое поручение
    /// Тип плагиноили процесса, которые предопределены системой и предназначены для обработки
    /// типизованого пакета документов.
    /// </summary>
    public interface ITypicalBankPromoAction : IBusinessObject, IName
    {
        /// <summary>
        /// Типовая операция, создаваемая при поступлении документов в пакете
        /// </summary>
        QUARATOR.Business.TypeManager.ITypicalOperation ExecutionTypicalOperation
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор типовой операции, создаваемой при поступлении документов 
        /// в пакете
        /// </summary>
        Nullable<Decimal> ExecutionTypicalOperationID
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор типовой операции, в которую запрещено включать документы,
        /// поступившие согласно поручению
        /// </summary>
        Nullable<Decimal> ExclusionTypicalOperationID
        {
            get;
            set;
        }

        /// <summary>
        /// The typical operation into which documents received under this errand must not be
        /// included; pairs with ExclusionTypicalOperationID.
        /// </summary>
        QUARATOR.Business.TypeManager.ITypicalOperation ExclusionTypicalOperation
        {
            get;
            set;
        }

        /// <summary>
        /// Коллекция описателей параметров поручения
        /// Параметр представляет собой выражение, которое запускается на 
        /// выполнение перед созданием типовой операции
        /// B if =“Pack.Type_Code=42” 
        ///    then B=B+’/VUM’ 
        /// else B=B+’/VS1’ 
        /// endif
        /// </summary>
        IEnumerable<IRErrandParameter> Parameters
        {
            get;
        }

    }
}
