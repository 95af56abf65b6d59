/*
 * Runs a typical operation in selection mode when the templated button is clicked, and turns the
 * ID it returns into an object stored in SelectedObject. The click copies the bound parameters,
 * adds a SelectObject flag, resolves an operation engine activity, subscribes to its end, locks
 * the parent form through IsParentFormEnabled and starts the activity. When the activity ends, the
 * rest runs on the UI dispatcher: a successful result with a value is converted to a decimal ID
 * and loaded as ObjectType. The form is unlocked whatever happened.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Lets the user choose one object inside the typical operation named by TypicalOperation and
    /// keeps it in SelectedObject, of the type ObjectType names. The parent form stays locked while
    /// the operation runs.
    /// </summary>
    [TemplatePart(Name = "PART_btn", Type = typeof(Button))]
    public class ObjectSelector : RObservableContentControl
    {
        #region properties

        public static readonly DependencyProperty ButtonObjectSelectStyleProperty = DependencyProperty.Register("ButtonObjectSelectStyle", typeof(Style), typeof(ObjectSelector));
        public Style ButtonObjectSelectStyle
        {
            get { return (Style)GetValue(ButtonObjectSelectStyleProperty); }
            set { SetValue(ButtonObjectSelectStyleProperty, value); }
        }

        /// <summary>
        /// The typical operation inside which the object is chosen
        /// </summary>
        public static readonly DependencyProperty TypicalOperationProperty = DependencyProperty.Register("TypicalOperation", typeof(ITypicalOperation), typeof(ObjectSelector));
        public ITypicalOperation TypicalOperation
        {
            get { return (ITypicalOperation)GetValue(TypicalOperationProperty); }
            set { SetValue(TypicalOperationProperty, value); }
        }

        public static readonly DependencyProperty TypicalOperationParametersProperty = DependencyProperty.Register("TypicalOperationParameters", typeof(INamedNullableValueList), typeof(ObjectSelector));
        public INamedNullableValueList TypicalOperationParameters
        {
            get { return (INamedNullableValueList)GetValue(TypicalOperationParametersProperty); }
            set { SetValue(TypicalOperationParametersProperty, value); }
        }

        /// <summary>
        /// The type the chosen ID is made into: the operation's result carries the ID alone
        /// </summary>
        public static readonly DependencyProperty ObjectTypeProperty = DependencyProperty.Register("ObjectType", typeof(Type), typeof(ObjectSelector));
        public Type ObjectType
        {
            get { return (Type)GetValue(ObjectTypeProperty); }
            set { SetValue(ObjectTypeProperty, value); }
        }

        /// <summary>
        /// Two-way by default so a bound view model receives the chosen object.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(object), typeof(ObjectSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        //while the operation runs the top level control is blocked
        public static readonly DependencyProperty IsParentFormEnabledProperty = DependencyProperty.Register("IsParentFormEnabled", typeof(bool), typeof(ObjectSelector),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsParentFormEnabled
        {
            get { return (bool)GetValue(IsParentFormEnabledProperty); }
            set { SetValue(IsParentFormEnabledProperty, value); }
        }

        #endregion
        #region controls
        /// <summary>
        /// Points the default style key at this type, so the control takes its template from the
        /// style keyed by ObjectSelector.
        /// </summary>
        static ObjectSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectSelector), new FrameworkPropertyMetadata(typeof(ObjectSelector)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without a Button named PART_btn leaves the selector with no way to start
            // the operation.
            Button btn = Template.FindName("PART_btn", this) as Button;
            if (btn != null)
                btn.Click += btn_Click;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Without an operation the click does nothing, and the form stays enabled.
            if (TypicalOperation == null)
                return;
            // The view models cache their parameter lists, so the flag goes on a copy.
            RNamedNullableValueList inputParams = new RNamedNullableValueList();
            if (TypicalOperationParameters != null)
                inputParams.AddRange(TypicalOperationParameters);
            inputParams.Add(new RNamedNullableValue("SelectObject", new BoolWrapper(true)));

            IOperationEngineActivity operationActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            // The handler is subscribed and the form locked before Start, so an operation that
            // ends during Start still unlocks the form.
            operationActivity.Terminated += new TerminateEventHandler(OperationActivity_Terminated);
            IsParentFormEnabled = false;
            operationActivity.Start(TypicalOperation, inputParams);
        }

        void OperationActivity_Terminated(IActivity sender)
        {
            // Unsubscribed first so this handler runs once per start and the activity keeps no
            // reference back to the selector.
            sender.Terminated -= OperationActivity_Terminated;
            // The activity may end off the UI thread, so the dependency properties are set through
            // the application dispatcher.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        // A cancelled operation, or one that chose nothing, leaves the object as it was.
                        IBankOperationResult result = sender.Result == null ? null : sender.Result.ResultObject as IBankOperationResult;
                        // All four checks must pass: a result exists, its status is Ok, it is a
                        // bank operation result, and its Value is not null.
                        if (sender.Result != null && sender.Result.Status == ActivityResultStatus.Ok && result != null && result.Value != null)
                        {
                            // The value is converted to a decimal ID whatever its numeric type
                            // (long 42 becomes 42m), and the factory loads it as ObjectType.
                            SelectedObject = RBusinessObjectFactory.Current.GetObject(Convert.ToDecimal(result.Value), ObjectType);
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failed conversion or load is shown to the user and leaves
                        // SelectedObject unchanged.
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка установки выбранного объекта", exception));
                    }
                    // Sits outside the try, so the form is unlocked after success, no selection
                    // and failure alike.
                    IsParentFormEnabled = true;
                }));
        }
        #endregion
    }
}
