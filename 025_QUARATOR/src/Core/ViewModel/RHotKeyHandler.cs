/*
 * Tracks which modifier keys are held on a WPF element or a Windows Forms control, and raises
 * HotKeyPressedEvent when a key press matches one of the registered gestures. The constructor
 * wires the element's key down, key up and focus-loss events. Key down sets the left or right
 * modifier flags, key up clears them, and losing focus clears all six. Gestures must be added
 * through RegisterKey before any can match. Each key press checks them in registration order and
 * raises the event for the first match only.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace QUARATOR.Core.ViewModel
{	
	/// <summary>
	/// Реализация обработки хоткеев
	/// </summary>
	public class RHotKeyHandler
	{		
		/// <summary>
		/// Gestures checked by both key-down paths, in the order RegisterKey added them; duplicates
		/// are kept.
		/// </summary>
		System.Collections.Generic.List<KeyGesture> _keyGestures = new System.Collections.Generic.List<KeyGesture>();
		/// <summary>
		/// Backing delegate for HotKeyPressedEvent; the key-down handlers invoke it directly.
		/// </summary>
		System.EventHandler<KeyGesturePressedEventArg> _hotKeyPressedEvent;

        public event System.EventHandler<KeyGesturePressedEventArg> HotKeyPressedEvent
        {
            // Adds the handler with a compare-and-swap loop: it combines the handler onto a
            // snapshot and publishes the result only if the field still holds that snapshot,
            // otherwise it retries with the newer value, so concurrent subscriptions are not lost.
            add
            {
                System.EventHandler<KeyGesturePressedEventArg> handler2;
                System.EventHandler<KeyGesturePressedEventArg> _hotKeyPressedEvent = this._hotKeyPressedEvent;
                do
                {
                    handler2 = _hotKeyPressedEvent;
                    System.EventHandler<KeyGesturePressedEventArg> handler3 = (System.EventHandler<KeyGesturePressedEventArg>)System.Delegate.Combine(handler2, value);
                    _hotKeyPressedEvent = System.Threading.Interlocked.CompareExchange(ref this._hotKeyPressedEvent, handler3, handler2);
                }
                while (_hotKeyPressedEvent != handler2);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the list unchanged.
            remove
            {
                System.EventHandler<KeyGesturePressedEventArg> handler2;
                System.EventHandler<KeyGesturePressedEventArg> _hotKeyPressedEvent = this._hotKeyPressedEvent;
                do
                {
                    handler2 = _hotKeyPressedEvent;
                    System.EventHandler<KeyGesturePressedEventArg> handler3 = (System.EventHandler<KeyGesturePressedEventArg>)System.Delegate.Remove(handler2, value);
                    _hotKeyPressedEvent = System.Threading.Interlocked.CompareExchange(ref this._hotKeyPressedEvent, handler3, handler2);
                }
                while (_hotKeyPressedEvent != handler2);
            }
        }
				
		/// <summary>
		/// One flag per physical modifier key, so releasing one side while the other is still held
		/// keeps the modifier counted as pressed; the Ctrl, Alt and Shift properties OR each pair.
		/// </summary>
		private bool _leftCtrllPressed=false;
		private bool _leftAltPressed=false;
		private bool _leftShiftPressed=false;
		private bool _rightCtrllPressed=false;
		private bool _rightAltPressed=false;
		private bool _rightShiftPressed=false;

		/// <summary>
		/// WPF path; losing keyboard focus triggers the reset of all modifier flags.
		/// </summary>
		public RHotKeyHandler(System.Windows.FrameworkElement element)
		{
			element.LostKeyboardFocus += Element_LostKeyboardFocus;
			element.KeyDown += Element_KeyDown;
			element.KeyUp += Element_KeyUp;
		}
		/// <summary>
		/// Windows Forms path; only the left-side flags are ever set here, because WinForms
		/// modifiers do not say which side was pressed.
		/// </summary>
		public RHotKeyHandler(System.Windows.Forms.Control element)
		{
			element.LostFocus += Element_LostFocus;
			element.KeyDown += Element_KeyDownWinForm;
			element.KeyUp += Element_KeyUpWinForm;
		}

		/// <summary>
		/// Windows Forms reports modifiers only as a combined flag, so this path can only clear the
		/// left-side fields, based on the key code of the released modifier key.
		/// </summary>
		void Element_KeyUpWinForm(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.ControlKey:
					{
						this._leftCtrllPressed=false;
						break;
					}
				case System.Windows.Forms.Keys.Menu:
					{
						this._leftAltPressed=false;
						break;
					}
				case System.Windows.Forms.Keys.ShiftKey:
					{
						this._leftShiftPressed=false;
						break;
					}
			}
		}
		/// <summary>
		/// e.Modifiers is compared as a whole, so a flag is set only while exactly one modifier is
		/// held. With Ctrl+Shift held the value is Control|Shift, matches no case, and this press
		/// changes no flag.
		/// </summary>
		void Element_KeyDownWinForm(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			System.Windows.Forms.Keys key = e.Modifiers;
			switch (key)
			{
				case System.Windows.Forms.Keys.Control:
				{
					_leftCtrllPressed=true;
					break;
				}
				case System.Windows.Forms.Keys.Alt:
				{
					_leftAltPressed=true;
					break;
				}
				case System.Windows.Forms.Keys.Shift:
				{
					_leftShiftPressed=true;
					break;
				}
			}
			// WinForms Keys and WPF Key are different enums, so keys are compared by name; e.g.
			// Keys.F5 and Key.F5 both give "F5". Keys whose names differ between the enums never
			// match.
			foreach (KeyGesture item in _keyGestures)
			{
                if (item.Key.ToString() == e.KeyCode.ToString())
				{
					// A gesture matches when its modifier is exactly Control, Alt, Shift or None
					// and that state holds. Extra held modifiers do not block a match, e.g. a
					// Control+S gesture fires on Ctrl+Shift+S. Gestures that combine several
					// modifiers, or use Windows, never match.
					if (((item.Modifiers==ModifierKeys.Control)
						&&(CtrlPressed))
						|| ((item.Modifiers==ModifierKeys.Alt)
						&&(AltPressed))
						|| ((item.Modifiers==ModifierKeys.Shift)
						&&(ShiftPressed))
						|| ((item.Modifiers==ModifierKeys.None)
						&&ModifiersNone))
					{
						_hotKeyPressedEvent(this, new KeyGesturePressedEventArg(item));
						// Stop at the first match so one key press raises the event at most once.
						break;
					}
				}
			 }
		}
		/// <summary>
		/// Windows Forms focus loss; same reset as the WPF path.
		/// </summary>
		void Element_LostFocus(object sender, EventArgs e)
		{
			this.LostFocus();
		}

		/// <summary>
		/// Clears the flag of the released modifier. WPF reports Alt releases as Key.System with
		/// the real key in SystemKey, so those are handled under that case.
		/// </summary>
		void Element_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.LeftCtrl:
				{
					this._leftCtrllPressed = false;
					break;
				}
				case Key.LeftAlt:
				{
					this._leftAltPressed = false;
					break;
				}
				case Key.LeftShift:
				{
					this._leftShiftPressed=false;
					break;
				}
				case Key.RightCtrl:
				{
					this._rightCtrllPressed = false;
					break;
				}
				case Key.RightAlt:
				{
					this._rightAltPressed = false;
					break;
				}
				case Key.RightShift:
				{
					_rightShiftPressed = false;
					break;
				}
				case Key.System:
				{
					if (e.SystemKey == Key.LeftAlt)
					{
						this._leftAltPressed = false;
					}
					else if (e.SystemKey == Key.RightAlt)
					{
						this._rightAltPressed = false;
					}
					break;
				}
			}
		}

		#region Private properties

		private bool CtrlPressed
		{
			get
			{
				return (this._leftCtrllPressed || this._rightCtrllPressed);
			}
		}
		private bool AltPressed
		{
			get
			{
				return (this._leftAltPressed || this._rightAltPressed);
			}
		}
		private bool ShiftPressed
		{
			get
			{
				return (this._rightShiftPressed || this._leftShiftPressed);
			}
		}
		/// <summary>
		/// True only when none of the six flags is set; gestures without a modifier match only
		/// then.
		/// </summary>
		private bool ModifiersNone
		{
			get
			{
				return (!this.CtrlPressed && !this.AltPressed && !this.ShiftPressed);
			}
			
		}


		#endregion
		
		
		/// <summary>
		/// Sets flags for pressed Ctrl and Shift keys, then matches the resulting key against the
		/// gestures.
		/// </summary>
		void Element_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
            Key key = e.Key;
			switch (e.Key)
			{
				case Key.LeftCtrl:
				{
					this._leftCtrllPressed = true;
					break;
				}
				case Key.RightCtrl:
				{
					this._rightCtrllPressed = true;
					break;
				}
				case Key.RightShift:
				{
					this._rightShiftPressed = true;
					break;
				}
				case Key.LeftShift:
				{
					this._leftShiftPressed = true;
					break;
				}
				// WPF reports Alt, and any key pressed while Alt is held, as Key.System with the
				// actual key in SystemKey. Alt itself sets an Alt flag. For other keys the real
				// key replaces key: e.g. F4 with Alt held arrives as System/F4, key becomes F4,
				// and an Alt+F4 gesture can match.
				case Key.System:
				{
					if (e.SystemKey == Key.LeftAlt)
					{
						this._leftAltPressed = true;
					}
					else if (e.SystemKey == Key.RightAlt)
					{
						this._rightAltPressed = true;
					}
					else
						key = e.SystemKey;
					break;
				}
			}
			// Runs on every key down, modifier presses included; an Alt press leaves key as
			// Key.System.
			foreach (KeyGesture item in this._keyGestures)
			{
                if (item.Key == key)
				{
					if (((item.Modifiers==ModifierKeys.Control)
						&&(CtrlPressed))
						|| ((item.Modifiers==ModifierKeys.Alt)
						&&(AltPressed))
						|| ((item.Modifiers==ModifierKeys.Shift)
						&&(ShiftPressed))
						|| ((item.Modifiers==ModifierKeys.None)
						&&ModifiersNone))
					{
						_hotKeyPressedEvent (this, new KeyGesturePressedEventArg (item));
						break;
					}
				}
			 }
		}

		void Element_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
		{
			this.LostFocus();
		}

        /// <summary>
        /// Clears all six flags. Otherwise a modifier released while another element has focus
        /// would still count as held, and later presses would match the wrong gestures.
        /// </summary>
        private void LostFocus()
        {
            this._leftCtrllPressed = false;
            this._leftAltPressed = false;
            this._leftShiftPressed = false;

            this._rightCtrllPressed = false;
            this._rightAltPressed = false;
            this._rightShiftPressed = false;
        }

		/// <summary>
		/// Parses the text with CommonExt.KeyGestureParse and appends the result; registration
		/// order decides which of several matching gestures wins.
		/// </summary>
		public void RegisterKey(string hotKey)
		{
			_keyGestures.Add(QUARATOR.Common.CommonExt.KeyGestureParse (hotKey));
		}
		
	}
	
	/// <summary>
	/// Event data carrying the registered gesture that matched the pressed key.
	/// </summary>
	public class KeyGesturePressedEventArg : System.EventArgs
	{
		private KeyGesture _gesture;
		public KeyGesturePressedEventArg (KeyGesture gesture):base()
		{
			_gesture=gesture;
		}
		public KeyGesture Gesture
		{
			get {return _gesture;}
		}
	}
}
