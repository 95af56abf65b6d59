/*
 * Provider service whose source document is a remittance. On first read, Remittance builds an
 * RServerMigomRemittance from the base source document ID and type. The overridden SourceDocID
 * reads its value back from that object, and setting it drops the cached remittance. NeedToSave
 * and VirtSave include the remittance only once it exists, saving it before the service itself and
 * collecting warnings from both saves.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Предоставление сервиса "Мигом Перевод"
    /// </summary>
    public class RServiceMigomRemittance : RBaseProviderService
    {
        /// <summary>
        /// Null until Remittance is first read, and null again after SourceDocID is set. NeedToSave
        /// and VirtSave test this field rather than the property, so they never create the
        /// remittance.
        /// </summary>
        RServerMigomRemittance objRemit = null;

        #region Constructors
        public RServiceMigomRemittance(decimal p_nID, string p_sName)
            : base(p_nID, p_sName)
        {
            this.Initialization();
        }

        public RServiceMigomRemittance(decimal p_nID, long p_nType)
            : base(p_nID, p_nType)
        {
            this.Initialization();
        }

        public RServiceMigomRemittance(decimal p_nID)
            : base(p_nID)
        {
            this.Initialization();
        }

        public RServiceMigomRemittance()
            : base(false)
        {
            this.Initialization();
        }

        public RServiceMigomRemittance(bool bNew)
            : base(bNew)
        {
            this.Initialization();
        }
        #endregion

        private void Initialization()
        {
            this.Name = string.Empty;
        }

        /// <summary>
        /// Перевод
        /// </summary>
        public RServerMigomRemittance Remittance
        {
            get
            {
                this.CheckLoad();
                // Reads base.SourceDocID and base.SourceDocTypeID because the SourceDocID override
                // reads Remittance; calling it here would recurse until the stack overflows.
                if (this.objRemit == null)
                    this.objRemit = new RServerMigomRemittance(base.SourceDocID, base.SourceDocTypeID);
                return this.objRemit;
            }
            private set
            {
                this.objRemit = value;
                NotifyPropertyChanged("Remittance");
            }
        }

        protected override decimal SourceDocID
        {
            get
            {
                // Returns the remittance's current ID, which can differ from the base field. For
                // example, after OnNewChanged sets the remittance ID to 0, this reads 0 while the
                // base field keeps the old value.
                return this.Remittance.ID;
            }
            set
            {
                base.SourceDocID = value;
                this.objRemit = null;  // объект перевода теперь не актуален, берем заново при следующем обращении
            }
        }

        public override bool NeedToSave
        {
            get
            {
                if (this.objRemit == null)
                    return base.NeedToSave;  // объект перевода не создавался, незачем его и обращением создавать
                else
                    return base.NeedToSave || this.objRemit.NeedToSave;  // объект перевода должен быть загружен и учтен в NeedToSave
            }
        }

        protected override void OnNewChanged()
        {
            base.OnNewChanged();

            // Acts only when the object is loaded and marked new. The remittance is then also
            // marked new with ID 0, so its next save treats it as a new record. Reading Remittance
            // here creates it if it is not cached yet.
            if (IsLoad && this.Remittance != null && this.New)
            {
                this.Remittance.New = this.New;
                this.Remittance.ID = 0;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Warnings from both saves are gathered here and rethrown together at the end, so a
            // warning-only failure of the remittance save does not stop the main save.
            RErrorCollection oWarnings = new RErrorCollection();

            // The remittance is saved first, after it receives PaymentSum. The explicit cast to
            // RSum throws InvalidCastException when PaymentSum holds a different non-null ISum
            // implementation.
            if (this.objRemit != null)
            {
                // передаем сумму для внутренней обработки перевода
                this.objRemit.Sum = (RSum)this.PaymentSum;

                // вызываем сохранение перевода, если нужно. Если есть только предупреждения в исключении (RInfoError), берем их на добавку к другим предупреждениям
                try { this.objRemit.Save(pConnection); }
                catch (RGeneralException ex) { if (!ex.ErrorCollection.ContainsOnlyWarnings) throw ex; oWarnings.AddRange(ex.ErrorCollection); }
            }

            // NeedToSave is evaluated after the remittance save, so it includes the remittance's
            // state at that point. Any exception whose collection holds more than warnings is
            // rethrown at once, skipping what follows.
            if (this.NeedToSave == true)
            {
                // вызываем сохранение основного объекта, собирая предупреждения
                try { base.VirtSave(pConnection); }
                catch (RGeneralException ex) { if (!ex.ErrorCollection.ContainsOnlyWarnings) throw ex; oWarnings.AddRange(ex.ErrorCollection); }
            }

            // если накопились предупреждения
            if (oWarnings.Count > 0) throw new RGeneralException(oWarnings);
        }
    }
}
