/*
 * Holds an agreement's repayment schedule as a list of StreamRepayment rows. The rows are loaded
 * on first access through StreamsRepaymentCollection, and saving deletes the stored schedule and
 * writes every row again. Loading also keeps a snapshot of the rows as read. Before saving,
 * validation checks that every snapshot row that expired before the operating date is still in the
 * current list, and refuses the save if any is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Deletion binds ID to P_AGID, so it targets the whole agreement's schedule rather than single
    /// rows; VirtSave depends on this to clear old rows.
    /// </summary>
    [RDeleteProcedure("CREDIT.DELETE_SCHEDULE", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("", "P_AGID", "ID", DeleteName = "P_AGID",
        SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = QUARATOR.Common.DbParameterType.rInt32)]
    public class RBaseScheduleRepayment : RObject
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public RBaseScheduleRepayment() : base()
        {
            this.SetTypeID(RObjectStandardTypes.RepaymentSchedule);
        }

        public RBaseScheduleRepayment(bool isNew) : base(isNew) 
        {
            this.SetTypeID(RObjectStandardTypes.RepaymentSchedule);
        }

        public RBaseScheduleRepayment(decimal agid) : base(agid) 
        {
            this.SetTypeID(RObjectStandardTypes.RepaymentSchedule);
        }

        /// <summary>
        /// The chained constructor runs base(agid) first, then New is overwritten with isNew, which
        /// decides whether FinancialStreams may load stored rows.
        /// </summary>
        public RBaseScheduleRepayment(decimal agid, bool isNew) : this(agid) { New = isNew; }

        public RBaseScheduleRepayment(decimal agid, bool isNew, IEnumerable<StreamRepayment> repCollection)
            : this(agid, isNew)
        {
            FinancialStreams = repCollection.ToList();
            // The snapshot is a separate list holding the same row objects, so adding or removing
            // rows later leaves it unchanged, but editing a row changes both.
            OrigFinancialStreams = new List<StreamRepayment>(FinancialStreams);
        }

        protected List<StreamRepayment> _financialStreams;

        /// <summary>
        /// Финансовые потоки. В зависимости от типа договора могут быть: 0-Резерв на возможные потери по ссудам, 1-Резерв на возможные потери по начисленным процентам, 2-Резерв на возможные потери по начисленной комиссии.
        /// Ror - проценты. В зависимости от типа договора могут быть следующие значения: 0-Ссуда,  1-Проценты, 2-Комиссия, 3-Просроченный остаток ссудной задолженности
        /// </summary>
        public List<StreamRepayment> FinancialStreams
        {
            get
            {

                // Rows load only for a saved agreement; a new object or ID 0 gets an empty list.
                // With no type passed, rows of every type are read, and the list is cached for
                // later reads.
                if ((_financialStreams == null) && !New && (this.ID != 0))
                {
                    var rstr = new StreamsRepaymentCollection(this.ID);
                    rstr.Load();
                    _financialStreams = new List<StreamRepayment>(rstr);
                    OrigFinancialStreams = new List<StreamRepayment>(rstr);
                }
                else if (_financialStreams == null)
                   _financialStreams = new List<StreamRepayment>();
                return _financialStreams;
            }
            set
            {
                // Assigning a list leaves OrigFinancialStreams alone, so the fixed-period check
                // still compares against the rows first loaded.
                _financialStreams = value;
                NotifyPropertyChanged(() => FinancialStreams);
            }
        }

        /// <summary>
        /// Первоначальная, перед любыми изменениями, коллекция графиков погашений по договору.
        /// </summary>
        private List<StreamRepayment> OrigFinancialStreams { get; set; }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            #region Удаление прежнего графика
            // Clearing the stored schedule first means rows dropped from the list are not left
            // behind when each remaining row is saved below.
            Delete(pConnection);
            #endregion

            foreach(StreamRepayment sr in FinancialStreams)
                sr.Save(pConnection);
            pConnection.HistoryObjects.Add(this);
        }

        /// <summary>
        /// Like the FinancialStreams getter, this also fills OrigFinancialStreams, the snapshot
        /// used by the fixed-period check.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // Skips when rows are already cached, so a list set or edited in memory is not
            // replaced by stored data.
            if ((_financialStreams != null) || New || ID == 0)
                return;
            var rstr = new StreamsRepaymentCollection(this.ID);
            rstr.Load();
            _financialStreams = new List<StreamRepayment>(rstr);
            OrigFinancialStreams = new List<StreamRepayment>(rstr);
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var id = base.VirtValidateBeforeSaving(provider);

            #region Пакт с соисполнителем
            // Every row gets this agreement's ID, so rows created with another or zero ID are
            // saved under this agreement.
            if (FinancialStreams.Any(s => s.AgreementId != this.ID))
                foreach (StreamRepayment s in FinancialStreams.Where(s => s.AgreementId != this.ID))
                    s.AgreementId = this.ID;
            #endregion

            #region Проверка фиксированных строк графика

            // The snapshot is null when rows were never loaded or passed to a constructor, and the
            // check is then skipped.
            if (OrigFinancialStreams != null)
            {
                var opdt = REnvironment.Current.OperDate;

                // A row with no expiration date never compares below the operating date, so it is
                // never treated as fixed.
                var removedRows = OrigFinancialStreams.Where(r => r.ExpirationDate < opdt);
                // Each expired row needs a match under StreamRepayment.Equals, which compares ten
                // fields but not rate, fixation fields or IDs. Removing such a row, or replacing
                // it with one whose sum differs, adds the error. An in-place edit changes the
                // snapshot too and passes.
                if (removedRows.Any(row => !FinancialStreams.Any(r => r.Equals(row))))
                    id.Add(new RError("Text", string.Format(@"Для договора {0}, изменение зафиксированных периодов в графике погашения невозможно", ID)));
            }
            #endregion

            return id;
        }
    }
}
