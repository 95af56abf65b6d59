/*
 * Reserves funds by keeping the amount and restriction type on the order itself and pushing them
 * onto each live restriction when it saves. A loaded order has no stored amount or type of its own
 * here, so both are read back lazily from the first restriction that is not deleted. Each lazy
 * getter calls CheckLoad before building its cached value. The manual-control flag is one bit of
 * BitMask, and the creator is kept as the user ID in OIDS.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Заявка на резервирование средств: reserves an amount on the client's accounts through one
    /// object restriction per account, all of one restriction type and for the order's amount.
    /// </summary>
    public class RReservFundsOrder : RDocument<RReservFundsOrderStates>
    {
        /// <summary>
        /// Cached amount, built once; VirtSave hands this same value to every live restriction.
        /// </summary>
        private RSum m_Sum;
        private ITypicalRestriction m_TypicalRestriction;
        private IUser m_CreationUser;

        public RReservFundsOrder()
        {
        }

        public RReservFundsOrder(decimal id)
            : base(id)
        {
        }

        protected override void Initialize()
        {
            // The default type is set only when none was set, and before base.Initialize runs.
            if (TypeID == 0)
            {
                TypeID = (long)RObjectStandardTypes.ReservFundsOrder;
            }
            base.Initialize();
        }

        /// <summary>
        /// Ручное управление приостановкой исполнения
        /// </summary>
        public bool IsManualControl
        {
            get
            {
                // A null BitMask counts as no flags set, so the flag reads false.
                return (((RReservFundsOrderProperties)(long)(BitMask ?? 0)) & RReservFundsOrderProperties.IsManualControl) != 0;
            }
            set
            {
                RReservFundsOrderProperties flags = (RReservFundsOrderProperties)(long)(BitMask ?? 0);
                // Only this bit changes; every other bit of BitMask is kept.
                flags = value ? flags | RReservFundsOrderProperties.IsManualControl : flags & ~RReservFundsOrderProperties.IsManualControl;
                BitMask = (decimal)flags;
                NotifyPropertyChanged(() => IsManualControl);
            }
        }

        /// <summary>
        /// Ограничения, которыми резервируются средства на счетах
        /// </summary>
        public RObjectRestrictionCollection Restrictions
        {
            get { return ObjectRestrictionCollection; }
        }

        /// <summary>
        /// Резервируемая сумма; a loaded order takes it from its first restriction.
        /// </summary>
        public ISum Sum
        {
            get
            {
                CheckLoad();
                if (m_Sum == null)
                {
                    // Deleted restrictions are skipped. With no live one, the amount is zero in
                    // the resident currency, and a null amount in minimal units also gives zero.
                    RObjectRestriction first = Restrictions.FirstOrDefault(restriction => !restriction.Deleted);
                    m_Sum = first != null && first.SourceSum != null
                        ? new RSum(first.SourceSum.Currency, first.SourceSum.AmountInMinimalUnit ?? 0)
                        : new RSum(RCurrency.ResidentCurrency, 0);
                    // Changes inside the sum surface as a change of Sum. The handler is attached
                    // once, because the sum is cached.
                    m_Sum.PropertyChanged += (sender, e) => NotifyPropertyChanged(() => Sum);
                }
                return m_Sum;
            }
        }

        /// <summary>
        /// Вид ограничения; a loaded order takes it from its first restriction.
        /// </summary>
        public ITypicalRestriction TypicalRestriction
        {
            get
            {
                CheckLoad();
                if (m_TypicalRestriction == null)
                {
                    RObjectRestriction first = Restrictions.FirstOrDefault(restriction => !restriction.Deleted);
                    // With no live restriction the type stays null, and the next read tries again.
                    if (first != null)
                    {
                        m_TypicalRestriction = first.RestrictionType;
                    }
                }
                return m_TypicalRestriction;
            }
            set
            {
                m_TypicalRestriction = value;
                NotifyPropertyChanged(() => TypicalRestriction);
            }
        }

        /// <summary>
        /// Пользователь, создавший заявку
        /// </summary>
        public IUser CreationUser
        {
            get
            {
                CheckLoad();
                // There is no creator while OIDS is null; the user is loaded once and then cached.
                if (m_CreationUser == null && OIDS != null)
                {
                    m_CreationUser = RBusinessObjectFactory.Current.CreateObject<RUser>(OIDS.Value);
                }
                return m_CreationUser;
            }
            set
            {
                m_CreationUser = value;
                // Setting null clears OIDS as well.
                OIDS = m_CreationUser != null ? m_CreationUser.ID : (decimal?)null;
                NotifyPropertyChanged(() => CreationUser);
            }
        }

        /// <summary>
        /// Every live restriction follows the order's amount, type and dates before the save.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Deleted restrictions keep their old values. Each live one, new ones included, gets
            // the same type, amount and dates before the base save writes them.
            foreach (RObjectRestriction restriction in Restrictions.Where(restriction => !restriction.Deleted))
            {
                restriction.RestrictionType = TypicalRestriction;
                restriction.SourceSum = Sum;
                restriction.BeginDate = StartDate;
                restriction.EndDate = FinishDate;
            }
            base.VirtSave(pConnection);
        }
    }
}
