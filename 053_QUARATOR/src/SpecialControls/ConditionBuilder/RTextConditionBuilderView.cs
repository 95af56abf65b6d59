/*
 * A WPF control whose appearance comes from a style keyed by its type. It exposes dependency
 * properties for result visibility and for read-only state, plus a RootFunction property. When
 * RootFunction changes, its callback builds an RTextConditionModel from the new function and that
 * function's AvailableVariables and stores it in Model, which the template can bind to. Setting
 * RootFunction to null leaves the previous Model in place.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls;
using QUARATOR.TypeManager.Common;
using QUARATOR.View.Core;
using QUARATOR.Wpf.DragDrop;
using Visibility = System.Windows.Visibility;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// Визуализация условия
    /// </summary>
	public class RTextConditionBuilderView : Control
	{
        /// <summary>
        /// Видимость окна обработки резлуьтата
        /// </summary>
        public static readonly DependencyProperty ShowResultProperty =
            DependencyProperty.Register("ShowResult",
                typeof(Visibility), 
                typeof(RTextConditionBuilderView),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Видимость окна обработки резлуьтата
        /// </summary>
        public Visibility ShowResult
        {
            get { return (Visibility)GetValue(ShowResultProperty); }
            set { SetValue(ShowResultProperty, value); }
        }

        /// <summary>
        /// Возможность редактирования условия
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly",
                typeof(bool), 
                typeof(RTextConditionBuilderView),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Возможность редактирования условия
        /// </summary>
        public bool IsReadOnly
        {
            // Defaults to false, so the condition can be edited unless a caller sets this.
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Основная функция
        /// </summary>
        public static readonly DependencyProperty RootFunctionProperty =
            DependencyProperty.Register("RootFunction",
                typeof(RFunction), 
                typeof(RTextConditionBuilderView),
                new FrameworkPropertyMetadata(OnRootFunctionChanged));

        /// <summary>
        /// Основная функция
        /// </summary>
        public RFunction RootFunction
        {
            get { return (RFunction)GetValue(RootFunctionProperty); }
            set { SetValue(RootFunctionProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when RootFunction actually changes value. Each non-null new function
        /// replaces Model with a fresh RTextConditionModel, so any state held by the old model is
        /// dropped.
        /// </summary>
        private static void OnRootFunctionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RTextConditionBuilderView control = sender as RTextConditionBuilderView;
            if (e.NewValue != null)
            {
                RFunction func = e.NewValue as RFunction;
                // The variables passed to the model come from the function being shown, not from
                // the control.
                control.Model = new RTextConditionModel(func, func.AvailableVariables);
            }
        }

        /// <summary>
        /// Модель
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model",
            typeof(RTextConditionModel), 
            typeof(RTextConditionBuilderView),
            new FrameworkPropertyMetadata(OnModelChanged));

        /// <summary>
        /// Модель
        /// </summary>
        public RTextConditionModel Model
        {
            get { return (RTextConditionModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        private static void OnModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RTextConditionBuilderView control = sender as RTextConditionBuilderView;
        }

      #region Constructor


        static RTextConditionBuilderView()
        {
            // As with RConstantView, this makes WPF apply the theme style keyed by this type;
            // without it no template is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RTextConditionBuilderView), new FrameworkPropertyMetadata(typeof(RTextConditionBuilderView)));
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RTextConditionBuilderView()
           : base()
        {
		}
   
        #endregion //Constructor

        #region Overrides

        /// <summary>
        /// Событие применения стиля
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Only defers to the base class and fetches no named template parts, so the template
            // works through bindings alone.
            base.OnApplyTemplate();
        }
        #endregion
    }
}
