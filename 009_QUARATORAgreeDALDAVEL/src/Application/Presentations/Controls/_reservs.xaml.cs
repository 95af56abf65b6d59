/*
 * A WPF control whose dependency properties receive an agreement and a parent activity from the
 * host. Coercion callbacks react to each: a non-null agreement creates a fresh _RSVAgreeWrapper
 * around the agreement and this control. A non-null activity is stored privately. ErrorsExist and
 * ModeOfWork are plain dependency properties with defaults false and 1. The inner grid binds
 * against the control itself, so XAML bindings can reach AgreeWrapper.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Core.Validator;
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Controls;
using QUARATOR.Business.Agree;
using QUARATOR.Data.Registers;
using QUARATOR.Financial.Enumerator;
using QUARATOR.Financial.Account;
using QUARATOR.Financial.Setting;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Financial.Controls;
using QUARATOR.Business.Legal;
using QUARATOR.Common;
using QUARATOR.Business.Payment;
using QUARATOR.BankProduct.Product;
using QUARATOR.Financial;
using QUARATOR.Financial.Document;
using QUARATOR.Agree;
using QUARATOR.Business.Component;
using QUARATOR.ViewModel.Core.WorkingPlace;
using QUARATOR.ViewModel.WorkingPlace.Controls;
using QUARATOR.Business.Core;
using QUARATOR.Business.Component.Agree;
using QUARATOR.Specification.Validate;
using QUARATOR.Specification;
using QUARATOR.Data;
using QUARATOR.Core.Specification;
using QUARATOR.Business.Financial;

using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;


namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{                             
	public partial class _reservs : RObservableContentControl 
	{
        #region Нефункциональное

        /// <summary>
        /// This is written only by pr_setActivity when ParentActivity receives a non-null value.
        /// </summary>
        private IActivity _activity;

        #endregion

        #region Публичные свойства


        #region Кредитный договор

        public RCreditAgreeBase Agree
        {
            get { return (RCreditAgreeBase)GetValue(AgreeProperty); }
            set { SetValue(AgreeProperty, value); }
        }
        /// <summary>
        /// A coerce callback is used instead of a change callback. It runs each time a value is set
        /// or coerced, even when the value is unchanged.
        /// </summary>
        public static readonly DependencyProperty AgreeProperty = DependencyProperty.Register
        (
            "Agree",
            typeof(RCreditAgreeBase),
            typeof(_reservs),
            new FrameworkPropertyMetadata()
            {
                CoerceValueCallback = new CoerceValueCallback(pr_AgreeSet)
            }
        );

        /// <summary>
        /// A non-null agreement replaces AgreeWrapper with a new wrapper. A null value or a foreign
        /// object leaves the previous wrapper in place. The value is returned unchanged, so
        /// coercion only causes that side effect.
        /// </summary>
        private static object pr_AgreeSet(DependencyObject d, object value)
        {
            RCreditAgreeBase agree = value as RCreditAgreeBase;
            if (agree != null)
            {
                _reservs _rSVAgree = d as _reservs;
                if (_rSVAgree != null)
                {
                    _rSVAgree.AgreeWrapper = new _RSVAgreeWrapper(agree, _rSVAgree);
                }
            }
            return value;
        }


        #endregion

        #region Активность-контейнер

        public IActivity ParentActivity
        {
            get { return (IActivity)GetValue(ParentActivityProperty); }
            set { SetValue(ParentActivityProperty, value); }
        }
        public static readonly DependencyProperty ParentActivityProperty = DependencyProperty.Register
        (
            "ParentActivity",
            typeof(IActivity),
            typeof(_reservs),
            new FrameworkPropertyMetadata()
            {
                CoerceValueCallback = new CoerceValueCallback(pr_ParentActivitySet)
            }
        );

        /// <summary>
        /// Only non-null activities reach pr_setActivity, so a null assignment keeps the last
        /// stored activity.
        /// </summary>
        private static object pr_ParentActivitySet(DependencyObject d, object value)
        {
            IActivity parentActivity = value as IActivity;
            if (parentActivity != null)
            {
                _reservs _rSVAgree = d as _reservs;
                if (_rSVAgree != null)
                {
                    _rSVAgree.pr_setActivity(parentActivity);
                }
            }
            return value;
        }

        #endregion

        #region Ошибки ввода
        /// <summary>
        /// показывает есть ли ошибки в данных
        /// </summary>
       
        public bool ErrorsExist
        {
            get { return (bool)GetValue(ErrorsExistProperty); }
            set { SetValue(ErrorsExistProperty, value); }
        }
        /// <summary>
        /// This defaults to false and has no callbacks, so whatever sets it is the only source of
        /// its value.
        /// </summary>
        public static readonly DependencyProperty ErrorsExistProperty = DependencyProperty.Register
        (
            "ErrorsExist",
            typeof(bool),
            typeof(_reservs),
				 new FrameworkPropertyMetadata
				 (
					  false          
				 )
        );
        #endregion

        #region Тип работы контрола
        public int ModeOfWork
        {
            get { return (int)GetValue(ModeOfWorkProperty); }
            set { SetValue(ModeOfWorkProperty, value); }
        }
        /// <summary>
        /// This defaults to 1, the same mode value that _KDAgreeWrapper checks before seeding dates
        /// and sums.
        /// </summary>
        public static readonly DependencyProperty ModeOfWorkProperty = DependencyProperty.Register
        (
            "ModeOfWork", 
            typeof(int), 
            typeof(_reservs),
            new FrameworkPropertyMetadata
            (
                1
            )
        );
        #endregion

        #region Свойства-обёртки
        /// <summary>
        /// The change notification lets bindings under InnerGrid pick up a wrapper replaced by the
        /// Agree coercion.
        /// </summary>
        public _RSVAgreeWrapper AgreeWrapper
        {
            get
            {
                return _agreeWrapper;
            }
            set
            {
                _agreeWrapper = value;
                RaisePropertyChanged(() => AgreeWrapper);
            }
        }


        #endregion

        #endregion

        #region Зависимые поля
        private _RSVAgreeWrapper _agreeWrapper;
        #endregion

		#region ctor

		public _reservs()
        {
            // InnerGrid exists only after InitializeComponent has loaded the XAML, so this call
            // must come first.
            InitializeComponent();

            // This makes bindings inside the grid resolve against the control rather than any
            // inherited DataContext.
            InnerGrid.DataContext = this;
        }

        #endregion ctor

        #region Методы
        private void pr_setActivity(IActivity activity)
        {
            _activity = activity;
        }
		 #endregion


	}
}
