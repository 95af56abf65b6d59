/*
 * Holds the payout settings of a top-up agreement as an RObject whose loading, saving and deletion
 * go through the database procedures named in the class attributes. The p_nAGID parameter carries
 * the ID as input on load and as input-output on save, and p_bNew passes the New flag on save.
 * Each saved property is tied by its attribute to a column name and a procedure parameter name.
 * The payment mode is kept as a nullable decimal, and an enum view over it translates between the
 * stored number and RPaymentModes, with NoSet standing for no value.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Настройки на выплаты по договору на пополнение
    /// </summary>
    [RSavedClassProperty( "p_nAGID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, 
        SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput )]
    [RLoadProcedure( "Agreend.PaymentSettingsGetCRS", AutoAddErrorParam = false, ThisOnly = false )]
    [RSavedProcedure( "Agreend.PaymentSettingsSave", AutoAddErrorParam = true, ThisOnly = false )]
    [RDeleteProcedure( "Agreend.PaymentSettingsDelete", AutoAddErrorParam = false, ThisOnly = false )]
    [RSavedClassProperty( "", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input )]
    public class RPaymentSettingsLegalAgree : RObject
    {
        #region Свойства-параметры

        /// <summary>
        /// Способ выплат (RPaymentModes)
        /// </summary>
        public decimal? paymentMode = null;
        [RSavedProperty( "n57pmod", "p_nPMOD" )]
        public decimal? PaymentMode
        {
            get
            {
                // CheckLoad is called before each read of the backing field; the auto-properties
                // further down make no such call.
                CheckLoad();
                return this.paymentMode;
            }
            set
            {
                this.paymentMode = value;
                // Both notifications are raised because PaymentModeEnum is computed from this
                // value, so bindings to either property are refreshed.
                NotifyPropertyChanged( () => this.PaymentMode );
                NotifyPropertyChanged( () => this.PaymentModeEnum );
            }
        }

        public RPaymentModes PaymentModeEnum
        {
            get
            {
                // A null mode maps to NoSet, so the enum view always returns a member even when
                // nothing is stored.
                if ( !this.PaymentMode.HasValue )
                    return RPaymentModes.NoSet;
                // Otherwise the stored decimal is cast to the enum; for example, a stored 2 yields
                // the RPaymentModes member whose value is 2.
                return (RPaymentModes)this.PaymentMode.Value;
            }
            set
            {
                // NoSet is stored as null rather than as its numeric value, so a round trip
                // through PaymentMode and back gives NoSet again.
                if ( value == RPaymentModes.NoSet )
                    this.PaymentMode = null;
                else
                    this.PaymentMode = (decimal)value;
                // The PaymentMode setter has already raised this notification, so listeners
                // receive it twice for each enum assignment.
                NotifyPropertyChanged( () => this.PaymentModeEnum );
            }
        }

        /// <summary>
        /// Cписок Способов выплат
        /// </summary>
        public IDictionary<RPaymentModes, string> RPaymentModeList
        {
            get
            {
                // The list is fetched from EnumUtility on every read rather than held by the
                // object.
                return EnumUtility.GetDictionary<RPaymentModes>();
            }
        }


        /// <summary>
        /// Передавать ли данные для выплаты
        /// </summary>
        [RSavedProperty( "N57DP00", "p_nDP00" )]
        public decimal? DataPaymentY
        {
            get;
            set;
        }

        /// <summary>
        /// Передавать ли данные для выплаты
        /// </summary>
        [RSavedProperty( "N57DP01", "p_nDP01" )]
        public decimal? DataPaymentN
        {
            get;
            set;
        }

        /// <summary>
        /// Суммa от
        /// </summary>
        [RSavedProperty( "N57SMIN", "p_nSMIN" )]
        public decimal? SummMin
        {
            get;
            set;
        }

        /// <summary>
        /// Сумма до
        /// </summary>
        [RSavedProperty( "N57SMAX", "p_nSMAX" )]
        public decimal? SummMax
        {
            get;
            set;
        }

        /// <summary>
        /// Код формы документа
        /// </summary>  
        [RSavedProperty( "N57DCFC", "p_nDCFC" )]
        public string DocumentFormCode
        {
            get;
            set;
        }

        /// <summary>
        /// Комментарии по выплате
        /// </summary>
        [RSavedProperty( "N57COMM", "p_nCOMM" )]
        public string PaymentComment
        {
            get;
            set;
        }

        /// <summary>
        /// Тема выплаты
        /// </summary>
        [RSavedProperty( "N57TEMP", "p_nTEMP" )]
        public decimal? Template
        {
            get;
            set;
        }

        /// <summary>
        /// Mерчант код в Банке
        /// </summary>
        [RSavedProperty( "N57MRBR", "p_nMRBR" )]
        public decimal? MerchantBranchCode
        {
            get;
            set;
        }

        /// <summary>
        /// Направление выплаты на комиссию выплаты
        /// </summary>
        [RSavedProperty( "N57DFEE", "p_nDFEE" )]
        public decimal? DirectionFee
        {
            get;
            set;
        }

        /// <summary>
        /// Направление выплаты на Период выплат в случае минимальной суммы выплат
        /// </summary>
        [RSavedProperty( "N57PMIN", "p_nPMIN" )]
        public decimal? PeriodPaymentMin
        {
            get;
            set;
        }

        #endregion

        #region Конструкторы

        /// <summary>
        /// The three constructors only forward to RObject: with no arguments, with an existing ID,
        /// or with the isNew flag.
        /// </summary>
        public RPaymentSettingsLegalAgree()
            : base()
        {
        }

        public RPaymentSettingsLegalAgree( decimal ID )
            : base( ID )
        {
        }

        public RPaymentSettingsLegalAgree( bool isNew )
            : base( isNew )
        {
        }

        #endregion

        /// <summary>
        /// This override and VirtLoad below only call the base implementation, so initialisation
        /// and loading behave as in RObject.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void VirtLoad( IRSaveProvider pConnection )
        {
            base.VirtLoad( pConnection );
        }

    }
}
