namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Threading;

	/// <summary>
	/// Checks that first child item not already have focused node before focusing.
	/// </summary>
	public class TabControlWithFocusManager : TabControl
	{
		/// <summary>
		/// FocusElement TabItem attached property
		/// </summary>
		public static readonly DependencyProperty FocusElementProperty = DependencyProperty.RegisterAttached("FocusElement", typeof(FrameworkElement),
			typeof(TabControlWithFocusManager), new FrameworkPropertyMetadata((FrameworkElement)null, new PropertyChangedCallback(FocusElementPropertyChanged)));

		/// <summary>
		/// Internal selection changer flag
		/// </summary>
		private bool internalSetter;

		/// <summary>
		/// Initializes a new instance of the <see cref="TabControlWithFocusManager" /> class.
		/// </summary>
        public TabControlWithFocusManager()
            : base()
		{
		}

		/// <summary>
		/// Focus Properties the changed.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void FocusElementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Set the new focus if the control is the selected tab
			var item = d as TabItem;
			if (item != null)
			{
				var owner = item.Parent as TabControlWithFocusManager;
				// Focus moves only when the element changes on the tab that is already selected;
				// other tabs get it when they are selected.
				if (owner != null && owner.SelectedItem == item)
				{
					owner.FocusOnItem(item);
				}
			}
		}

		/// <summary>
		/// Sets the focus element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">The value.</param>
		public static void SetFocusElement(UIElement element, FrameworkElement value)
		{
			element.SetValue(FocusElementProperty, value);
		}

		/// <summary>
		/// Gets the focus element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public static FrameworkElement GetFocusElement(UIElement element)
		{
			return (FrameworkElement)element.GetValue(FocusElementProperty);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Controls.Primitives.Selector.SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">Содержит данные о событии. 
		/// Данные о событии будут сообщаться всем получателям в маршруте события.</param>
		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			// Selections made by OnPreviewGotKeyboardFocus set internalSetter, so focus is not
			// queued a second time here.
			if (!this.internalSetter && e.AddedItems.Count == 1)
			{
				// Set the new focus if it is not an internal switch
				var item = e.AddedItems[0] as TabItem;
				if (item != null)
					this.FocusOnItem(item);
			}

			base.OnSelectionChanged(e);
		}

		/// <summary>
		/// Sets the focus on item.
		/// </summary>
		/// <param name="item">The item to focus on.</param>
		/// <returns></returns>
		private bool FocusOnItem(TabItem item)
		{
			var isFocused = false;
			var focusElement = GetFocusElement(item);
			if (focusElement != null)
			{
				// Focus the element itself or, failing that, its focused child
				var control = focusElement as IInputElement ?? FocusManager.GetFocusedElement(focusElement);
				if (control != null)
				{
					isFocused = true;
					// Focus element in the context idle priority to set the tab contents
					this.Dispatcher.BeginInvoke(new Action(() => control.Focus()), DispatcherPriority.ContextIdle, null);
				}
			}

			return isFocused;
		}

		/// <summary>
		/// Raises the PreviewGotKeyboardFocus event.
		/// </summary>
		/// <param name="e">Содержит данные о событии. 
		/// Данные о событии будут сообщаться всем получателям в маршруте события.</param>
		protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			// Intercept tab focused
			var item = e.NewFocus as TabItem;
			var isFocused = false;

			// FocusOnItem runs only when the tab is not already selected, and it must return true
			// before the tab is selected.
			if (item != null && !e.Handled && !item.IsSelected && this.FocusOnItem(item))
			{
				// Focus only when the tab was not selected
				this.internalSetter = true;
				item.IsSelected = true;
				this.internalSetter = false;

				isFocused = true;
			}

			// When the redirect happened, the base handler is skipped so the tab header does not
			// keep the focus.
			if (!isFocused)
			{
				base.OnPreviewGotKeyboardFocus(e);
			}
		}
	}
}
