/*
 * Extends the credit agreement view model for an agreement with tranches in a credit line and
 * exposes its opened tranche and tranche amount for binding. The typed agreement and its tranche
 * graph are fetched on first access and cached. On that first access the graph is stamped with the
 * script state's document id and its planned issue date is recorded, and every change notification
 * from the graph is passed on as a TranshSum change. TranshSum converts between the stored tranche
 * amount and the shown value through the agreement currency factor CRCF, and it also writes the
 * shown value to the credit line sum. Saving sets the tranche's effective date before the base
 * save runs.
 */
using System;
using System.ComponentModel;

using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Asset;
using QUARATOR.Business.Core;
using QUARATOR.Business.Deal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.SecBook;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.client;
using QUARATOR.Common;
using QUARATOR.Controls; 
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager;
using QUARATOR.XamlControls;
using QUARATOR.SpecialControls;

using QUARATOR.Client.DALDAVEL.BusinessView;
using QUARATOR.Agree.DALDAVEL;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Модель представления кредитного договора с траншами в кредитной линии
    /// </summary>
    public class RCreditTranshLineAgreeBaseViewModel : RCreditAgreeViewModel
    {

        #region Конструкторы класса
        /// <summary>
        /// Конструктор модели представления кредитного договора с траншами.
        /// </summary>
        public RCreditTranshLineAgreeBaseViewModel(IActivity activity, RCreditTranshLineAgreeBase agree)
            : base(activity, agree)
        {
        }
        #endregion //Конструкторы

        #region Свойства класса
        #region TranshAgree
        /// <summary>
        /// Cached result of casting AgreeVM. It stays null while AgreeVM is null or is not an
        /// RCreditTranshLineAgreeBase, so the cast is tried again on later reads.
        /// </summary>
        private RCreditTranshLineAgreeBase u_transhAgree;
        /// <summary>
        /// Договор Кредита в кредитной линии
        /// </summary>
        public virtual RCreditTranshLineAgreeBase TranshAgree
        {
            get
            {
                if (u_transhAgree == null && AgreeVM != null)
                {
                    u_transhAgree = AgreeVM as RCreditTranshLineAgreeBase;
                }
                return u_transhAgree;
            }
        }
        #endregion //TranshAgree

        #region OpendTransh
        /// <summary>
        /// Assigned only on the first read of OpendTransh and not reset in this class, so the
        /// handler below is attached once per instance.
        /// </summary>
        RTranshGraphForCreditLineAgree u_OpendTransh;
        /// <summary>
        /// Открытые транши по кредитной линии
        /// </summary>
        public RTranshGraphForCreditLineAgree OpendTransh
        {
            get
            {
                if (u_OpendTransh == null)
                {
                    // TranshAgree is dereferenced here without a check, so AgreeVM must already be
                    // an RCreditTranshLineAgreeBase. The planned issue date and the operation
                    // document id are taken from the script state at the moment of this first
                    // read.
                    u_OpendTransh = TranshAgree.TrushForCreditLine;
                    PlanedTranshGivenDate = ScriptState.ODDT;
                    u_OpendTransh.OperationDocumentID = ScriptState.OPID;
                    u_OpendTransh.PropertyChanged += new PropertyChangedEventHandler(u_OpendTransh_PropertyChanged);
                    
                }
                return u_OpendTransh;
            }
        }

        /// <summary>
        /// Every property change on the tranche graph, not just its amount, is reported as a
        /// TranshSum change, so bound views re-read the converted amount.
        /// </summary>
        void u_OpendTransh_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged<decimal>(() => this.TranshSum);
        }
        #endregion //OpendTransh

        #region PlanedTranshGivenDate
        /// <summary>
        /// Запланированная дата выдачи транша
        /// </summary>
        protected DateTime? PlanedTranshGivenDate
        {
            get;
            private set;
        }
        #endregion

        #region TranshSum
        /// <summary>
        /// Сумма транша
        /// </summary>
        public decimal TranshSum
        {
            get
            {
                if (OpendTransh != null)
                {
                    // The stored amount is scaled by the currency factor. For example, TranshSumm
                    // 12.5 with CRCF 100 gives 1250. With no stored amount, 0 is returned.
                    if (OpendTransh.TranshSumm != null)
                        return decimal.Parse(OpendTransh.TranshSumm.Value.ToString()) * TranshAgree.AgreeCurrency.CRCF;
                }
                return 0;
            }
            set
            {
                if (OpendTransh != null)
                {
                    // This is the inverse of the getter: setting 1250 with CRCF 100 stores 12.5 in
                    // the tranche.
                    OpendTransh.TranshSumm = (value / TranshAgree.AgreeCurrency.CRCF);

                }
                // The credit line sum receives the unscaled value as entered, not the value
                // divided by CRCF.
                AgreeVM.CreditLineSum = value;
                RaisePropertyChanged<decimal>(() => this.TranshSum);
            }
        }
        #endregion

        #region TrunshSumIsCorrect
        /// <summary>
        /// A plain notified value that nothing in this class assigns. Its setter only stores the
        /// value and raises the change.
        /// </summary>
        private decimal d_TrunshSumIsCorrect;
        /// <summary>
        /// Лимит кред. линии коректно введены суммы в транши
        /// </summary>
        public decimal TrunshSumIsCorrect
        {
            get { return d_TrunshSumIsCorrect; }
            set
            {
                d_TrunshSumIsCorrect = value;
                RaisePropertyChanged<decimal>(() => TrunshSumIsCorrect);
            }
        }
        #endregion //TrunshSumIsCorrect

        #region TrunshDateIsCorrect
        /// <summary>
        /// Same pattern as TrunshSumIsCorrect: the value is stored and the change is raised.
        /// </summary>
        private decimal d_TrunshDateIsCorrect;
        /// <summary>
        /// Лимит кред. линии коректно введены даты выдачи трушей
        /// </summary>
        public decimal TrunshDateIsCorrect
        {
            get { return d_TrunshDateIsCorrect; }
            set
            {
                d_TrunshDateIsCorrect = value;
                RaisePropertyChanged<decimal>(() => TrunshDateIsCorrect);
            }
        }
        #endregion //TrunshDateIsCorrect

        #endregion //Свойства
        #region Методы класса
        #region SaveAgree
        /// <summary>
        /// Сохранение договора.
        /// </summary>
        /// <param name="provider">Коннектор к БД</param>
        public override void SaveAgree(IRSaveProvider provider)
        {
            // Reading OpendTransh here also initializes it if the view never did. The effective
            // date is set from the script state before the base save runs.
            OpendTransh.DateEffective = ScriptState.ODDT;
            base.SaveAgree(provider);
        }
        #endregion //SaveAgree

        #endregion //Методы
    }
}
