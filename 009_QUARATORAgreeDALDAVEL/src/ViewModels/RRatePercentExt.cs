using System.Linq.Expressions;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Client.DALDAVEL;

using QUARATOR.Agree.Agree;
using QUARATOR.Money;
using Business = QUARATOR.Business.Agree;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    /// <summary>
    /// Ставка продукта с возможностью использования в операции (та, что в базе).
    /// При наличии операции на эту дату ставка доступна только для чтения.
    /// </summary>
    internal class RRatePercentExt : RRatePercent
    {
        private bool _isUsed;
        /// <summary>
        /// Outside the three-argument interface constructor, IsCanChange is always the inverse of
        /// IsUsed.
        /// </summary>
        private bool _isCanChange;
        #region Constructors

        /// <summary>
        /// Создать новую ставку.
        /// </summary>
        public RRatePercentExt()
            : base()
        {
            IsUsed = false;
            // A rate created without an identifier has no operations yet, so it starts unused and
            // editable.
            IsCanChange = !IsUsed;
        }

        /// <summary>
        /// Создать новую ставку для схемы (по счёту).
        /// </summary>
        /// <param name="SchemaId">Уникальный идентификатор схемы для ставки</param>
        public RRatePercentExt(decimal SchemaId)
            : base(SchemaId)
        {
            IsUsed = false;
            IsCanChange = !IsUsed;
        }

        /// <summary>
        /// Создать новую ставку для указанной схемы.
        /// </summary>
        /// <param name="schema">Схема для ставки</param>
        public RRatePercentExt(RShema schema)
            : base(schema)
        {
            IsUsed = false;
            IsCanChange = !IsUsed;
        }

        /// <summary>
        /// Создать экземпляр ставки по идентификаторам схемы и ставки.
        /// </summary>
        /// <param name="SchemaId">Уникальный идентификатор схемы для ставки</param>
        /// <param name="RateId">Уникальный идентификатор ставки</param>
        /// <param name="IsNew">Признак новой ставки</param>
        /// <remarks>
        /// Для существующей ставки ищем операции на дату начала ставки.
        /// </remarks>
        public RRatePercentExt(decimal SchemaId, decimal RateId, bool IsNew)
            : base(SchemaId, RateId, IsNew)
        {
            if (IsNew)
            {
                IsUsed = false;
                IsCanChange = !IsUsed;
            }
            else
            {
                // StartDate is read here after the base constructor has run, so the check uses the
                // start date it set for this RateId, not a default.
                RRateExistAdapter adapter = new RRateExistAdapter(SchemaId, StartDate);
                adapter.Execute();
                // Any positive count of operations on the start date marks the rate as used; zero
                // leaves it editable.
                IsUsed = adapter.Exist > 0;

                IsCanChange = !IsUsed;
            }
        }

        /// <summary>
        /// (Вспомогательный конструктор) Создать экземпляр ставки по схеме и идентификатору ставки.
        /// </summary>
        /// <param name="schema">Схема для ставки</param>
        /// <param name="RateId">Уникальный идентификатор ставки</param>
        /// <param name="IsNew">Признак новой ставки</param>
        /// <remarks>
        /// Для существующей ставки ищем операции на дату начала ставки.
        /// </remarks>
        public RRatePercentExt(RShema schema, decimal RateId, bool IsNew)
            : base(schema, RateId, IsNew)
        {
            if (IsNew)
            {
                IsUsed = false;
                IsCanChange = !IsUsed;
            }
            else
            {
                // Uses schema.ID, so a null schema fails here for an existing rate; for a new rate
                // only the base constructor receives it.
                RRateExistAdapter adapter = new RRateExistAdapter(schema.ID, StartDate);
                adapter.Execute();
                IsUsed = adapter.Exist > 0;

                IsCanChange = !IsUsed;
            }
        }

        /// <summary>
        /// Создать экземпляр существующей ставки.
        /// </summary>
        /// <param name="SchemaId">Уникальный идентификатор схемы для ставки</param>
        /// <param name="RateId">Уникальный идентификатор ставки</param>
        public RRatePercentExt(decimal SchemaId, decimal RateId)
            : this(SchemaId, RateId, false)
        {
        }

        /// <summary>
        /// Создать экземпляр существующей ставки, (вспомогательный конструктор)
        /// </summary>
        /// <param name="schema">Схема для ставки</param>
        /// <param name="RateId">Уникальный идентификатор ставки</param>
        public RRatePercentExt(RShema schema, decimal RateId)
            : this(schema, RateId, false)
        {
        }

        /// <summary>
        /// Создать экземпляр на основании интерфейса.
        /// </summary>
        /// <param name="rate">Исходная ставка</param>
        /// <param name="isNew">Признак новой ставки</param>
        public RRatePercentExt(QUARATOR.Business.Agree.IRatePercent rate, bool isNew)
            : base(isNew)
        {
            base.AccountType = rate.AccountType;
            base.AddRate = rate.AddRate;
            base.AlterationDate = rate.AlterationDate;
            base.Comment = rate.Comment;
            base.ConstantSum = rate.ConstantSum;
            base.EmployerID = rate.EmployerID;
            base.EndDate = rate.EndDate;
            base.FlagSum = rate.FlagSum;
            base.MaxDays = rate.MaxDays;
            base.MaxRest = rate.MaxRest;
            base.MaxSum = rate.MaxSum;
            base.MaxTime = rate.MaxTime;
            base.MinDurationAgr = rate.MinDurationAgr;
            base.MinMultiplePeriodAccrual = rate.MinMultiplePeriodAccrual;
            base.MinPeriodAccrual = rate.MinPeriodAccrual;
            base.MinSumAgr = rate.MinSumAgr;
            base.Rate = rate.Rate;
            base.RateId = rate.RateId;
            base.SchemaCode = rate.SchemaCode;
            base.StartDate = rate.StartDate;
            base.ThresholdPeriod = rate.ThresholdPeriod;
            base.ThresholdSum = rate.ThresholdSum;
            // A new rate has nothing saved yet, so no lookup is done and it starts unused.
            if (isNew)
            {
                IsUsed = false;
            }
            else
            {
                // The lookup runs only after the fields are copied, with the source's SchemaCode
                // and StartDate, so it checks the same schema and date that this instance now
                // holds.
                RRateExistAdapter adapter = new RRateExistAdapter(rate.SchemaCode, rate.StartDate);
                adapter.Execute();
                IsUsed = adapter.Exist > 0;
                
                // Set only on the existing-rate path; a new rate never gets it.
                _IsLoad = true;
            }
            IsCanChange = !IsUsed;
        }

        /// <summary>
        /// Создать экземпляр существующей ставки на основании интерфейса.
        /// </summary>
        /// <param name="rate">Исходная ставка</param>
        public RRatePercentExt(QUARATOR.Business.Agree.IRatePercent rate)
            : this(rate, false)
        {
        }
        /// <summary>
        /// Создать экземпляр ставки на основании интерфейса с возможностью указать активность ставки.
        /// </summary>
        /// <param name="rate">Исходная ставка</param>
        /// <param name="isNew">Признак новой ставки</param>
        /// <param name="isCanChange">Разрешено ли изменение ставки</param>
        public RRatePercentExt(QUARATOR.Business.Agree.IRatePercent rate, bool isNew, bool isCanChange)
            : this(rate, isNew)
        {
            // A rate with operations stays read-only whatever the caller passes, so isCanChange
            // can only take away the right to edit an unused rate and can never grant it to a used
            // one.
            IsCanChange = IsUsed ? false : isCanChange;
        }
        #endregion

        #region Using in operation state

        [RSavedProperty()]
        public bool IsUsed 
        {
            get
            {
                return _isUsed;
            }
            // Private, so only the constructors decide whether the rate is used; nothing outside
            // can clear it after loading.
            private set
            {
                _isUsed = value;
                NotifyPropertyChanged(() => IsUsed);
            }
        }

        public bool IsCanChange
        {
            get
            {
                return _isCanChange;
            }
            // Private, like IsUsed, so editability is fixed when the instance is built.
            private set
            {
                _isCanChange = value;
                NotifyPropertyChanged(()=>_isCanChange);
            }
        }
        #endregion
    }
}
