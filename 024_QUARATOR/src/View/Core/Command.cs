/*
 * Hooks a named event of a target object to an ICommand and runs the command with CommandParameter
 * when CanExecute allows. Changes to the target (the internal DependencyObject property) or to any
 * of the three dependency properties go through ParameterChanged. ParameterChanged detaches the
 * current handler and reattaches only when a command, a target and an event name are all set.
 * Events are found by reflection on the target's runtime type.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace QUARATOR.View.Core
{
	public class Command : FrameworkElement
	{
		public static DependencyProperty CommandParameterProperty
			= DependencyProperty.Register("CommandParameter", typeof(object), typeof(Command),
			new PropertyMetadata(OnCommandParameterChanged));

		public static DependencyProperty ICommandProperty
			= DependencyProperty.Register("ICommand", typeof(ICommand), typeof(Command),
			new PropertyMetadata(OnICommandChanged));

		public static DependencyProperty EventNameProperty
			= DependencyProperty.Register("EventName", typeof(string), typeof(Command),
			new PropertyMetadata(OnEventNameChanged));

		/// <summary>
		/// Target whose event is hooked; set it through the DependencyObject property so that
		/// reconnection happens.
		/// </summary>
		private DependencyObject _object;

		/// <summary>
		/// True only after ConnectHandler succeeded; tells later changes that they must detach
		/// first.
		/// </summary>
		private bool _isConnected;

		public Command() { }

		private void ConnectHandler()
		{
			EventInfo eventInfo = GetEventInfo(EventName);

			// An unknown name fails here, before any handler is added, so _isConnected stays
			// false.
			if (eventInfo == null)
			{
				// Event name is wrong
				throw new Exception("Cannot find event: " + EventName);
			}

			eventInfo.AddEventHandler(DependencyObject, GetDelegate());
		}

		private void DisconnectHandler()
		{
			EventInfo eventInfo = GetEventInfo(EventName);

			if (eventInfo != null)
			{
				eventInfo.RemoveEventHandler(DependencyObject, GetDelegate());
			}
		}

		public void Handler(object sender, EventArgs e)
		{
			// Sender and args are ignored; the parameter used is the one current when the event
			// fires.
			if (ICommand != null && ICommand.CanExecute(CommandParameter))
			{
				ICommand.Execute(CommandParameter);
			}
		}

		/// <summary>
		/// Type.GetEvent finds public events only and returns null when the runtime type has none
		/// of that name.
		/// </summary>
		private EventInfo GetEventInfo(string eventName)
		{
			// Get the Type for the underlying object
			Type type = _object.GetType();

			// Lets figure out if eventname is correct
			return type.GetEvent(eventName);
		}

		private Delegate GetDelegate()
		{
			EventInfo eventInfo = GetEventInfo(EventName);

			// The (object, EventArgs) signature of Handler binds to any event whose args derive
			// from EventArgs; a fresh delegate made on each call still matches on removal, because
			// delegates compare by target and method.
			return Delegate.CreateDelegate(eventInfo.EventHandlerType, this, this.GetType().GetMethod("Handler"), true);
		}

		public static void OnCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Command io = (Command)obj;
			io.ParameterChanged();
		}

		public static object GetCommandParameter(DependencyObject obj)
		{
			return obj.GetValue(CommandParameterProperty);
		}

		public static void SetCommandParameter(DependencyObject obj, object commandParameter)
		{
			obj.SetValue(CommandParameterProperty, commandParameter);
		}

		public static void OnICommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Command io = (Command)obj;
			io.ParameterChanged();
		}

		public static ICommand GetICommand(DependencyObject obj)
		{
			return (ICommand)obj.GetValue(ICommandProperty);
		}

		public static void SetICommand(DependencyObject obj, ICommand icommand)
		{
			obj.SetValue(ICommandProperty, icommand);
		}

		public static void OnEventNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Command io = (Command)obj;
			io.ParameterChanged();
		}

		public static string GetEventName(DependencyObject obj)
		{
			return (string)obj.GetValue(EventNameProperty);
		}

		public static void SetEventName(DependencyObject obj, string eventName)
		{
			obj.SetValue(EventNameProperty, eventName);
		}

		private void ParameterChanged()
		{
			// Detach first so that at most one handler stays attached, even when the event name or
			// target has changed.
			if (_isConnected)
			{
				DisconnectHandler();
				_isConnected = false;
			}

			if (ICommand != null && DependencyObject != null && !string.IsNullOrEmpty(EventName))
			{
				ConnectHandler();
				_isConnected = true;
			}
		}

		internal DependencyObject DependencyObject
		{
			get { return _object; }
			set
			{
				if (_object == value)
				{
					return;
				}

				// Detach before replacing _object, since DisconnectHandler resolves the event on
				// the current _object.
				if (_isConnected)
				{
					DisconnectHandler();
					_isConnected = false;
				}

				_object = value;
				ParameterChanged();
			}
		}

		public object CommandParameter
		{
			get { return GetCommandParameter(this); }
			set
			{
				if (CommandParameter == value)
				{
					return;
				}

				SetCommandParameter(this, value);
				ParameterChanged();
			}
		}

		public ICommand ICommand
		{
			get { return GetICommand(this); }
			set
			{
				if (ICommand == value)
				{
					return;
				}

				SetICommand(this, value);
				ParameterChanged();
			}
		}

		public string EventName
		{
			get { return GetEventName(this); }
			set
			{
				if (EventName == value)
				{
					return;
				}

				SetEventName(this, value);
				ParameterChanged();
			}
		}
	}
}
