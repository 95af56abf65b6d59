/*
 * Declares the agreement type for physical services, plus three agreement kinds derived from it:
 * purchase and sale of precious metal ingots, safe custody of ingots, and rent of a bank cell.
 * Only the bool constructor of RPhysicAgree sets a type ID, Service, and each subclass's bool
 * constructor passes through it. So a new instance of any subclass starts with the Service type.
 * The decimal constructors forward an existing ID to the base, and the (id, typeId) overload lets
 * a caller give the type explicitly.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal.Entity;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Common.ExceptionProcessing;
using QUARATOR.Core;
using QUARATOR.Core.ExceptionManager;
using QUARATOR.Interfaces;
namespace QUARATOR.Business.Agree
{
    // Договоры на оказание физических услуг
    public class RPhysicAgree : RBaseAgree
    {
        /// <summary>
        /// bNew defaults to true. SetTypeID runs after the base constructor whatever bNew is.
        /// </summary>
        public RPhysicAgree(bool bNew = true)
            : base(bNew)
        {
            SetTypeID(RObjectStandardTypes.Service);
        }

        public RPhysicAgree(decimal p_nID)
            : base(p_nID)
        {
        }

        public RPhysicAgree(decimal p_nID, long p_nTypeID)
            : base(p_nID, p_nTypeID)
        {
        }
    }
    
    // договор купли-продажи драг.металлов
    public class RPurchaseAndSalePreciousIngotsAgree : RPhysicAgree
    {
        public RPurchaseAndSalePreciousIngotsAgree(bool bNew = true)
            : base(bNew)
        {

        }

        /// <summary>
        /// Forwards the ID through RPhysicAgree(decimal), which sets no type ID itself.
        /// </summary>
        public RPurchaseAndSalePreciousIngotsAgree(decimal Id)
            : base(Id)
        {
        }
    }

    // договор ответственного хранения слитков драг.металлов
    public class RSafeCustodyPreciousIngotsAgree:RPhysicAgree
    {
        public RSafeCustodyPreciousIngotsAgree(bool bNew = true)
            : base(bNew)
        {

        }

        public RSafeCustodyPreciousIngotsAgree(decimal Id)
            : base(Id)
        {
        }
    }

    // договор аренды банковской ячейки
    public class RRentBankCellAgree : RPhysicAgree
    {
        public RRentBankCellAgree(bool bNew = true)
            : base(bNew)
        {

        }

        public RRentBankCellAgree(decimal Id)
            : base(Id)
        {
        }
    }
}
