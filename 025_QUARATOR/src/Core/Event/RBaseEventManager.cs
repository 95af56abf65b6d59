/*
 * Routes change notifications to subscribers. Outgoing text and incoming network messages are
 * parsed from an Events XML envelope, or from a MESG wrapper around one, and filtered by schema,
 * database name and optional recipient lists. The surviving events are grouped into IEvent objects
 * and raised in three passes: deletions, then additions, then everything else. Every raised event
 * goes through SetEvent and then VirtSetEvent, which calls the general OnEvent subscribers first
 * and then the one typed event that matches the event type. General and operation subscribers live
 * in a lazily created shared handler list that VirtUnregister disposes; typed subscribers live in
 * plain delegate fields updated without a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.Event.JMSBridge;
using QUARATOR.Protocol.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.Core.Event
{
	/// <summary>
	/// Holds the subscriber lists and the parsing and dispatch logic, while derived classes
	/// override the Virt* hooks to attach a transport. The base hooks send messages straight back
	/// into local dispatch.
	/// </summary>
	internal class RBaseEventManager : MultiThreadCompatibleObject, IEventManager
	{
		/// <summary>
		/// Keys for the two handler chains in the shared list. Lookups use reference identity, so
		/// each key must be its own distinct object.
		/// </summary>
		private static readonly object EVENT_ONEVENT = new object();
		private static readonly object EVENT_ONOPERATIONEVENT = new object();

		/// <summary>
		/// Created on first access by GetEvents. Always reach it through the Events property so
		/// that it exists before use.
		/// </summary>
		private RWeakEventHandlerList m_Events;
		/// <summary>
		/// Filter values compared against the Schema and DBName attributes of incoming messages.
		/// Null reads back as empty, and empty accepts any value.
		/// </summary>
		private string m_SchemaName;
		private string m_DBName;

		#region IEventManager Members

		/// <summary>
		/// General subscribers receive every event that VirtSetEvent raises, before the typed event
		/// for that type. Removal is skipped once VirtUnregister has disposed the list, so
		/// unsubscribing after Unregister never touches a disposed list.
		/// </summary>
		public event OnEventHandler OnEvent
		{
			#region Encapsulated Fields

			add { Events.AddHandler(EVENT_ONEVENT, value); }
			remove
			{
				if (!Events.IsDisposed)
				{
					Events.RemoveHandler(EVENT_ONEVENT, value);
				}
			}

			#endregion Encapsulated Fields
		}
		/// <summary>
		/// A subscriber added here is stored under both keys. Under the operation key it keeps the
		/// operation channel registered, and under the general key it receives every raised event
		/// through RaiseEvent.
		/// </summary>
		public event OnEventHandler OnOperationEvent
		{
			#region Encapsulated Fields

			add
			{
				// The chain is read before the add, so a null result marks the first operation
				// subscriber. VirtRegisterOperations then runs when the chain goes from empty to
				// non-empty.
				var onOperationEvents = (OnEventHandler) Events[EVENT_ONOPERATIONEVENT];
				Events.AddHandler(EVENT_ONOPERATIONEVENT, value);
				if (onOperationEvents == null)
				{
					RegisterOperations();
				}
				var onEvents = (OnEventHandler) Events[EVENT_ONEVENT];
				Events.AddHandler(EVENT_ONEVENT, value);
			}
			remove
			{
				if (!Events.IsDisposed)
				{
					// The operation chain is checked after this handler is removed. That way the
					// last operation subscriber to leave triggers VirtUnregisterOperations before
					// it is also dropped from the general chain.
					Events.RemoveHandler(EVENT_ONOPERATIONEVENT, value);
					var onOperationEvents = (OnEventHandler) Events[EVENT_ONOPERATIONEVENT];
					if (onOperationEvents == null)
					{
						UnregisterOperations();
					}
					Events.RemoveHandler(EVENT_ONEVENT, value);
				}
			}

			#endregion Encapsulated Fields
		}

		/// <summary>
		/// The base VirtRegister does nothing; a derived manager connects its transport there.
		/// </summary>
		public void Register()
		{
			VirtRegister();
		}
		/// <summary>
		/// Runs VirtUnregister, whose base version disposes the handler list, and then
		/// VirtUnregisterOperations unconditionally. That hook must therefore cope with being
		/// called when no operation subscriber was ever registered.
		/// </summary>
		public void Unregister()
		{
			VirtUnregister();
			UnregisterOperations();
		}
		#region Protected Virtual Методы Для Переопределения Наследными Классами
		#region Техническое Событие Warning
		private void RegisterOperations()
		{
			VirtRegisterOperations();
		}
		private void UnregisterOperations()
		{
			VirtUnregisterOperations();
		}
		/// <summary>
		/// Hook run when the first OnOperationEvent subscriber arrives; empty in the base class.
		/// </summary>
		protected virtual void VirtRegisterOperations()
		{
		}
		/// <summary>
		/// Hook run when the last OnOperationEvent subscriber leaves and again on every Unregister;
		/// empty in the base class.
		/// </summary>
		protected virtual void VirtUnregisterOperations()
		{
		}
		#endregion
		#region События Таблицы Classes
		/// <summary>
		/// Typed chains for class changes. VirtSetEvent raises them for ClassAdded, ClassDeleted
		/// and ClassModified, after the general OnEvent chain has run.
		/// </summary>
		private OnEventHandler m_ClassAdded;

		private OnEventHandler m_ClassDeleted;

		private OnEventHandler m_ClassModified;

		/// <summary>
		/// Typed events are kept in plain delegate fields and updated without a lock. Each accessor
		/// reads the current chain, builds a new chain, and swaps it in with CompareExchange only
		/// if the field still holds what was read; otherwise the loop rereads and retries. Because
		/// delegates are immutable, a reader holding an older chain always sees a complete list.
		/// </summary>
		public event OnEventHandler OnClassAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ClassAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					// Example: two threads both read null and each builds a one-handler chain. The
					// first swap succeeds; the second gets back a non-null previous value, loops,
					// and combines with the first thread's chain, so both handlers end up stored.
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ClassAdded, updated, initial);
				} while(previous != initial);
			}
			// Same retry loop using Delegate.Remove. Removing a handler that is not in the chain
			// leaves the chain unchanged, and removing the last handler stores null.
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ClassAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ClassAdded, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnClassDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ClassDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ClassDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ClassDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ClassDeleted, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnClassModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ClassModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ClassModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ClassModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ClassModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#region События Таблицы DictionaryInfo
		/// <summary>
		/// Typed chains for attribute changes, updated by the same retry pattern and raised for the
		/// AttributeAdded, AttributeDeleted and AttributeModified cases.
		/// </summary>
		private OnEventHandler m_AttributeAdded;

		private OnEventHandler m_AttributeDeleted;

		private OnEventHandler m_AttributeModified;

		public event OnEventHandler OnAttributeAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AttributeAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AttributeAdded, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AttributeAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AttributeAdded, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnAttributeDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AttributeDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AttributeDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AttributeDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AttributeDeleted, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnAttributeModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AttributeModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AttributeModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AttributeModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AttributeModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#region События Таблицы Methods
		/// <summary>
		/// Typed chains for method changes, raised for the MethodAdded, MethodDeleted and
		/// MethodModified cases.
		/// </summary>
		private OnEventHandler m_MethodAdded;

		private OnEventHandler m_MethodDeleted;

		private OnEventHandler m_MethodModified;

		public event OnEventHandler OnMethodAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_MethodAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_MethodAdded, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_MethodAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_MethodAdded, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnMethodDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_MethodDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_MethodDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_MethodDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_MethodDeleted, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnMethodModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_MethodModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_MethodModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_MethodModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_MethodModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#region События Таблицы States
		/// <summary>
		/// Typed chains for state changes, raised for the StateAdded, StateDeleted and
		/// StateModified cases.
		/// </summary>
		private OnEventHandler m_StateAdded;

		private OnEventHandler m_StateDeleted;

		private OnEventHandler m_StateModified;

		public event OnEventHandler OnStateAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_StateAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_StateAdded, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_StateAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_StateAdded, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnStateDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_StateDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_StateDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_StateDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_StateDeleted, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnStateModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_StateModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_StateModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_StateModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_StateModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#region События Таблицы Transitions
		/// <summary>
		/// Typed chains for transition changes, raised for the TransitionAdded, TransitionDeleted
		/// and TransitionModified cases.
		/// </summary>
		private OnEventHandler m_TransitionAdded;

		private OnEventHandler m_TransitionDeleted;

		private OnEventHandler m_TransitionModified;

		public event OnEventHandler OnTransitionAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_TransitionAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_TransitionAdded, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_TransitionAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_TransitionAdded, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnTransitionDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_TransitionDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_TransitionDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_TransitionDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_TransitionDeleted, updated, initial);
				} while(previous != initial);
			}
		}

		public event OnEventHandler OnTransitionModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_TransitionModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_TransitionModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_TransitionModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_TransitionModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#region События Таблицы ValidationRules
		/// <summary>
		/// Typed chains for validation rule changes, raised for the three ValidationRule event
		/// types.
		/// </summary>
		private OnEventHandler m_ValidationRuleAdded;
		private OnEventHandler m_ValidationRuleDeleted;
		private OnEventHandler m_ValidationRuleModified;

		public event OnEventHandler OnValidationRuleAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ValidationRuleAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ValidationRuleAdded, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ValidationRuleAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ValidationRuleAdded, updated, initial);
				} while(previous != initial);
			}
		}
		public event OnEventHandler OnValidationRuleDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ValidationRuleDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ValidationRuleDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ValidationRuleDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ValidationRuleDeleted, updated, initial);
				} while(previous != initial);
			}
		}
		public event OnEventHandler OnValidationRuleModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ValidationRuleModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ValidationRuleModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_ValidationRuleModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_ValidationRuleModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#region События Таблицы AuditRules
		/// <summary>
		/// Typed chains for audit rule changes, raised for the three AuditRule event types.
		/// </summary>
		private OnEventHandler m_AuditRuleAdded;
		private OnEventHandler m_AuditRuleDeleted;
		private OnEventHandler m_AuditRuleModified;

		public event OnEventHandler OnAuditRuleAdded
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AuditRuleAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AuditRuleAdded, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AuditRuleAdded;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AuditRuleAdded, updated, initial);
				} while(previous != initial);
			}
		}
		
		public event OnEventHandler OnAuditRuleDeleted
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AuditRuleDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AuditRuleDeleted, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AuditRuleDeleted;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AuditRuleDeleted, updated, initial);
				} while(previous != initial);
			}
		}
		
		public event OnEventHandler OnAuditRuleModified
		{
			add
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AuditRuleModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Combine(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AuditRuleModified, updated, initial);
				} while(previous != initial);
			}
			remove
			{
				OnEventHandler initial;
				OnEventHandler previous;
				do
				{
					initial = this.m_AuditRuleModified;
					OnEventHandler updated = (OnEventHandler) Delegate.Remove(initial, value);
					previous = System.Threading.Interlocked.CompareExchange<OnEventHandler>(ref this.m_AuditRuleModified, updated, initial);
				} while(previous != initial);
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// Builds an event with source workstation 0 and no AddInfo node, but does not raise it.
		/// The protected SetEvent overloads, by contrast, fill in the current workstation ID.
		/// </summary>
		public IEvent CreateEvent(object sender, REventType eventType, long objectID, long parentObjectID, long objectTypeID)
		{
			var result = REvent.CreateEvent(sender, eventType, objectID, 
				parentObjectID, objectTypeID, 0, null);
			return result;
		}
		/// <summary>
		/// Runs SetEvent on a thread-pool thread through the delegate's BeginInvoke. Exceptions
		/// thrown by subscribers surface when the returned result is passed to EndSetEvent.
		/// </summary>
		public IAsyncResult BeginSetEvent(IEvent ev, AsyncCallback callback, Object state)
		{
			OnEventHandler caller = this.SetEvent;
			return caller.BeginInvoke(ev, callback, state);
		}
		public void EndSetEvent(IAsyncResult ar)
		{
			// The cast expects a result from a delegate BeginInvoke whose delegate is an
			// OnEventHandler, as BeginSetEvent produces. A result from BeginSendMessage or
			// BeginSendOperationMessage carries a SendMessageHandler, and the cast on the next
			// line then fails.
			AsyncResult result = (AsyncResult) ar;
			OnEventHandler caller = (OnEventHandler) result.AsyncDelegate;
			caller.EndInvoke(ar);
		}
		/// <summary>
		/// Every raising path passes through here, including events parsed from incoming messages.
		/// </summary>
		public void SetEvent(IEvent ev)
		{
			// OperationPhase events are left out of the debug trace; all other events are logged
			// with their ToString text before being raised.
			if (RProtocolManager.Current.DebugMode && ev.ObjectType != RObjectStandardTypes.OperationPhase)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
				                                    String.Format("Event Manager: разослано сообщение - {0}", ev.ToString()));
			}
			VirtSetEvent(ev);
		}
		/// <summary>
		/// Asynchronous wrapper over SendMessage using the delegate's BeginInvoke. The callback and
		/// state are passed through unchanged.
		/// </summary>
		public IAsyncResult BeginSendMessage(String message, AsyncCallback callback, Object state)
		{
			SendMessageHandler caller = this.SendMessage;
			return caller.BeginInvoke(message, callback, state);
		}
		/// <summary>
		/// In the base class VirtSendMessage dispatches the text locally, as though it had arrived.
		/// </summary>
		public void SendMessage(String message)
		{
			VirtSendMessage(message);
		}
		public IAsyncResult BeginSendOperationMessage(String message, AsyncCallback callback, Object state)
		{
			SendMessageHandler caller = this.SendOperationMessage;
			return caller.BeginInvoke(message, callback, state);
		}
		/// <summary>
		/// Goes through VirtSendOperationMessage, which derived classes can override separately
		/// from VirtSendMessage; the two base versions behave the same.
		/// </summary>
		public void SendOperationMessage(String message)
		{
			VirtSendOperationMessage(message);
		}

		#endregion
		/// <summary>
		/// Создает новый объект класса <see cref="RBaseEventManager"/> - Базовый класс для Event Manager clients и server
		/// </summary>
		public RBaseEventManager()
		{
			// Both timestamps are stamped at construction. Since send is stamped first, the
			// balance starts at zero or a tiny negative value.
			this.NetworkFixSendLastDate();
			this.NetworkFixReceiveLastDate();
		}

		/// <summary>
		/// Double-checked lazy creation. The unlocked test keeps the common path free of locking.
		/// The second test under SyncObject stops two threads that both saw null from each creating
		/// a list, which would lose handlers added to the discarded one.
		/// </summary>
		private RWeakEventHandlerList GetEvents()
		{
			if (m_Events == null)
			{
				lock (this.SyncObject)
				{
					if (m_Events == null)
					{
						m_Events = new RWeakEventHandlerList();
					}
				}
			}
			return m_Events;
		}

		private RWeakEventHandlerList Events
		{
			#region Encapsulated Fields

			get { return GetEvents(); }

			#endregion Encapsulated Fields
		}

		#region Protected Методы, Предназначенные Для Переопределения Наследными Классами

		/// <summary>
		/// Метод, вызываемый при регистрации менеджера событий
		/// </summary>
		protected virtual void VirtRegister()
		{
		}

		/// <summary>
		/// Метод, вызываемый при отмене регистрации менеджера событий
		/// </summary>
		protected virtual void VirtUnregister()
		{
			// Disposal takes SyncObject, the same lock GetEvents uses for creation. Afterwards
			// OnEvent and OnOperationEvent removals are skipped, and VirtSetEvent raises nothing,
			// typed events included. An override that does not call this base version leaves the
			// list live.
			lock (this.SyncObject)
			{
				Events.Dispose();
			}
		}
		#endregion

		#region Public Свойства
		/// <summary>
		/// Null is reported as empty, and an empty value disables the DBName check in
		/// DispatchSingleMessage.
		/// </summary>
		public String DBName
		{
			#region Encapsulated Fields

			get
			{
				if (m_DBName != null)
				{
					return m_DBName;
				}
				return String.Empty;
			}
			set { m_DBName = value; }

			#endregion Encapsulated Fields
		}
		/// <summary>
		/// Null is reported as empty, and an empty value disables the Schema check in
		/// DispatchSingleMessage.
		/// </summary>
		public String SchemaName
		{
			#region Encapsulated Fields

			get
			{
				if (m_SchemaName != null)
				{
					return m_SchemaName;
				}
				return String.Empty;
			}
			set { m_SchemaName = value; }

			#endregion Encapsulated Fields
		}
		#endregion

		#region Protected Свойства&Методы
		/// <summary>
		/// Local times of the last send and the last receive. DispatchSingleMessage refreshes the
		/// receive stamp when a message is flagged as received from the network.
		/// </summary>
		private DateTime m_NetworkSendLastDate;
		private DateTime m_NetworkReceiveLastDate;

		/// <summary>
		/// Protected so a derived transport can record a send; it stores DateTime.Now.
		/// </summary>
		protected void NetworkFixSendLastDate()
		{
			m_NetworkSendLastDate = DateTime.Now;
		}
		protected void NetworkFixReceiveLastDate()
		{
			m_NetworkReceiveLastDate = DateTime.Now;
		}
		/// <summary>
		/// Last send time minus last receive time. A send 5 s after the last receive gives +5 s; a
		/// receive 2 s after the last send gives -2 s.
		/// </summary>
		protected TimeSpan NetworkSendAndReceiveBalance
		{
			get
			{
				TimeSpan result;
				lock (this)
				{
					result = m_NetworkSendLastDate - m_NetworkReceiveLastDate;
				}
				return result;
			}
		}

		/// <summary>
		/// Метод, вызываемый для передачи сообщения сервером в режиме Server
		/// </summary>
		/// <param name="message">Текст сообщения</param>
		protected virtual void VirtSendMessage(String message)
		{
			// The base behaviour loops the message back into local dispatch. receivedFromNetwork
			// is false, so the receive timestamp is left alone.
			DispatchSingleMessage(message, false);
		}
		protected virtual void VirtSendOperationMessage(String message)
		{
			DispatchSingleMessage(message, false);
		}
		/// <summary>
		/// Handles the raw text of one message, choosing the path by a case-insensitive prefix. An
		/// Events XML envelope is filtered and dispatched, a MESG wrapper is unwrapped and
		/// dispatched again, and anything else is only traced in debug mode. Null or empty text
		/// does nothing beyond the timestamp update.
		/// </summary>
		protected internal void DispatchSingleMessage(String message, bool receivedFromNetwork)
		{
			if (receivedFromNetwork)
			{
				// Stamped before any parsing, so a message that is later dropped or malformed
				// still counts as traffic received.
				NetworkFixReceiveLastDate();
			}
			if (message != null && message.Length > 0)
			{
				if (message.StartsWith("<Events", StringComparison.InvariantCultureIgnoreCase))
				{
					String schema = null;
					String dbName = null;
					Int64 sourceWorkstationID = 0;
					XmlDocument doc = new XmlDocument();
					// With no resolver set, LoadXml does not fetch external DTDs or entities named
					// in the message. Malformed XML makes LoadXml throw, and nothing here catches
					// it, so the exception reaches the caller.
					doc.XmlResolver = null;
					doc.LoadXml(message);
					if (doc != null)
					{
						Boolean matches = false;
						XmlElement root = doc.DocumentElement;
						// The absolute path matches only a root element named exactly Events,
						// because XPath is case-sensitive while the prefix test is not. A root
						// named events leaves this null and matches false, so the message is
						// dropped as filtered.
						XmlNode events = root.SelectSingleNode("/Events");
						if (events != null)
						{
							matches = true;
							// Attribute names are matched case-insensitively. Each Schema or
							// DBName attribute recomputes matches, and the loop stops at the first
							// mismatch, so no later attribute can undo a failure. Example: with
							// SchemaName A, Schema="a" matches, while Schema="B" sets matches to
							// false and breaks.
							foreach (XmlAttribute att in events.Attributes)
							{
								if (String.Compare(att.Name, "Schema", true) == 0)
								{
									schema = att.Value;
									// параметры DBName и Schema должны присутствовать в сообщении, и должны быть эквивалентны конфигурационным параметрам
									// при разборе сообщения клиентом - или пустота в этих параметрах должна означать "принимать все"
									matches = String.IsNullOrEmpty(this.SchemaName) || String.IsNullOrEmpty(schema) || String.Compare(this.SchemaName, schema, true) == 0;
								}
								else if (String.Compare(att.Name, "DBName", true) == 0)
								{
									dbName = att.Value;
									// параметры DBName и Schema должны присутствовать в сообщении, и должны быть эквивалентны конфигурационным параметрам
									// при разборе сообщения клиентом - или пустота в этих параметрах должна означать "принимать все"
									matches = String.IsNullOrEmpty(this.DBName) || String.IsNullOrEmpty(dbName) || String.Compare(this.DBName, dbName, true) == 0;
								}
								else if (String.Compare(att.Name, "SourceWorkstationID", true) == 0)
								{
									// A non-numeric SourceWorkstationID throws FormatException
									// here, which stops the dispatch of the whole message.
									sourceWorkstationID = Int64.Parse(att.Value);
								}
								if (!matches)
								{
									break;
								}
							}
						}
						// если в парсинге тега <Events> все совпало - 
						if (matches)
						{
							Boolean present202TypeIDEvents;
							// Grouping, recipient filtering and raising all happen inside this
							// call. The flag it returns reports whether any Event carried object
							// type 202.
							DispatchSingleXMLMessage(root, sourceWorkstationID, out present202TypeIDEvents);
							if (!present202TypeIDEvents)
							{
								return;
							}
						}
						else
						{
							if (RProtocolManager.Current.DebugMode)
							{
								RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
								                                    String.Format("Event Manager: Сообщение отброшено по условию фильтра\n{0}", message));
							}
							return;
						}
					}
				}
				else if (message.StartsWith("MESG", StringComparison.InvariantCultureIgnoreCase))
				{
					// пришло сообщение, доставленное по JMS шлюзом
					RRESStyleMessage rresMessage = new RRESStyleMessage(message);
					// The wrapper's body goes back through this method with the same network flag,
					// so a MESG wrapper around an Events envelope ends in the XML branch. An empty
					// body leaves the message undispatched.
					if (!String.IsNullOrEmpty(rresMessage.Body))
					{
						DispatchSingleMessage(rresMessage.Body, receivedFromNetwork);
						return;
					}
				}
				else
				{
					// Unrecognised text is dropped and is traced only when debug mode is on.
					if (RProtocolManager.Current.DebugMode)
					{
						RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
						                                    String.Format("Event Manager: Неизвестное сообщение\n{0}", message));
					}
				}
			}
		}
		/// <summary>
		/// Turns each Event element under root into events grouped by event type and object type,
		/// applies the recipient filters, and raises the results through SetEvent in three passes.
		/// Parse errors are logged rather than thrown, and the whole document is then written to
		/// the error log.
		/// </summary>
		private void DispatchSingleXMLMessage(XmlElement root, Int64 sourceWorkstationID, out Boolean present202TypeIDEvents)
		{
			present202TypeIDEvents = false;
			Dictionary<String, IEvent> dispatchedEvents = new Dictionary<String, IEvent>();
			Boolean printDocument = false;
			try
			{
				// .//Event finds Event elements at any depth below root, not only direct children.
				XmlNodeList nodes = root.SelectNodes(".//Event");
				foreach (XmlNode node in nodes)
				{
					// Missing attributes leave these at zero. An Event with no EVENTTYPE therefore
					// becomes event type 0 and is raised in the final pass.
					REventType eventType = 0;
					Int64 objectID = 0;
					Int64 parentObjectID = 0;
					Int64 objectTypeID = 0;
					foreach (XmlAttribute att in node.Attributes)
					{
						String tagName = att.Name;
						if (String.Compare(tagName, "EVENTTYPE", true) == 0)
						{
							// The text must parse as an Int32. The number is cast to REventType
							// without checking that it names a defined value, and a non-numeric
							// value throws and is caught below.
							eventType = (REventType) Int32.Parse(att.Value);
						}
						else if (String.Compare(tagName, "OBJECTTYPEID", true) == 0)
						{
							// A bad ObjectTypeID does not stop parsing. TryParse leaves the value
							// at 0, the error is logged, the document is marked for printing, and
							// the event is still built.
							if (!Int64.TryParse(att.Value, out objectTypeID))
							{
								printDocument = true;

								RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Error,
																	String.Format("Event Manager: Тэг ObjectTypeID содержит неверное значение: {0}",
																					att.Value));
							}
							else if ((Decimal) objectTypeID == 202)
							{
								present202TypeIDEvents = true;
							}
						}
						else if (String.Compare(tagName, "OBJECTID", true) == 0)
						{
							// OBJECTID uses Parse, so a bad value throws to the outer catch and
							// skips all remaining Event elements. Events gathered before it are
							// still raised.
							objectID = Int64.Parse(att.Value);
						}
						else if (String.Compare(tagName, "PARENTOBJECTID", true) == 0 && !String.IsNullOrEmpty(att.Value))
						{
							// An empty PARENTOBJECTID is skipped, so it stays 0 instead of failing
							// the parse.
							parentObjectID = Int64.Parse(att.Value);
						}
					}
					// AddInfo is an optional child element. It is null when absent and is passed
					// on as it is.
					XmlNode addInfo = node.SelectSingleNode("AddInfo");
					IEvent currentEvent = null;
					// Example: EVENTTYPE=5 and OBJECTTYPEID=12 give the key "5;12". Every later
					// Event with the same pair is appended to that event's Objects rather than
					// producing a new event. Object and parent IDs take no part in the key.
					String key = String.Format("{0};{1}", (Int32) eventType, objectTypeID);
					if (dispatchedEvents.TryGetValue(key, out currentEvent))
					{
						// Appended objects skip the recipient check; only the first Event of a
						// group decides it.
						currentEvent.Objects.Add(new REventObject(objectID, parentObjectID, addInfo));
					}
					else
					{
						Boolean destinationMatches = true;
						currentEvent = REvent.CreateEvent(null,
							eventType,
							objectID,
							parentObjectID,
							objectTypeID,
							sourceWorkstationID, addInfo);
						// Only events that implement ITargetingEvent carry recipient lists, and an
						// empty list places no restriction.
						ITargetingEvent targeting = currentEvent as ITargetingEvent;
						if (targeting != null)
						{
							// When SQL is not initialized, the current login is taken as empty
							// text, so any non-empty login list rejects the event.
							String logon = REnvironment.Current.IsSQLInitialized ? REnvironment.Current.User.Login : String.Empty;
							if (destinationMatches && targeting.DestinationLogins.Count > 0 && !targeting.DestinationLogins.Contains(logon))
							{
								// пользователь текущего сеанса не содержится в списке получателей сообщения
								destinationMatches = false;
								if (RProtocolManager.Current.DebugMode)
								{
									RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
																		String.Format("Event Manager: Сообщение отброшено по условию списка пользователей-получателей\n{0}", addInfo.InnerXml));
								}
							}
							// The computer check runs only if the login check passed. The event is
							// kept only when both lists admit the current session.
							if (destinationMatches && targeting.DestinationComputers.Count > 0 && !targeting.DestinationComputers.Contains(REnvironment.Current.ComputerName))
							{
								// рабочее место текущего сеанса не содержится в списке получателей сообщения
								destinationMatches = false;
								if (RProtocolManager.Current.DebugMode)
								{
									RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
																		String.Format("Event Manager: Сообщение отброшено по условию списка рабочих мест-получателей\n{0}", addInfo.InnerXml));
								}
							}
						}
						if (destinationMatches)
						{
							// A rejected event is not stored. A later Event with the same key
							// therefore creates a fresh event and is checked again.
							dispatchedEvents.Add(key, currentEvent);
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Any exception ends the parsing loop, but events gathered before it are still
				// dispatched below.
				printDocument = true;
				RProtocolManager.Current.PutExceptionMessage(exc);
			}
			if (printDocument)
			{
				RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Error,
			                                    String.Format("Event Manager: {0}", root.OuterXml));
			}
			// сначала рассылаются события удаления, затем события добавления, затем все остальные
			foreach (IEvent e in dispatchedEvents.Values)
			{
				switch (e.EventType)
				{
					case REventType.ObjectDeleted:
					case REventType.ClassDeleted:
					case REventType.AttributeDeleted:
					case REventType.MethodDeleted:
					case REventType.StateDeleted:
					case REventType.TransitionDeleted:
					case REventType.ValidationRuleDeleted:
					case REventType.AuditRuleDeleted:
						// Each raise has its own try block, so one failing subscriber does not
						// stop the remaining events in any pass.
						try
						{
							SetEvent(e);
						}
						catch (Exception exc)
						{
							RProtocolManager.Current.PutExceptionMessage(exc);
						}
						break;
				}
			}
			foreach (IEvent e in dispatchedEvents.Values)
			{
				switch (e.EventType)
				{
					case REventType.ObjectAdded:
					case REventType.ClassAdded:
					case REventType.AttributeAdded:
					case REventType.MethodAdded:
					case REventType.StateAdded:
					case REventType.TransitionAdded:
					case REventType.ValidationRuleAdded:
					case REventType.AuditRuleAdded:
						// Additions are raised only after every deletion in the message has been
						// raised.
						try
						{
							SetEvent(e);
						}
						catch (Exception exc)
						{
							RProtocolManager.Current.PutExceptionMessage(exc);
						}
						break;
				}
			}
			foreach (IEvent e in dispatchedEvents.Values)
			{
				// The third pass skips every type handled by the first two and raises the rest,
				// such as the Modified types and any type in neither list.
				switch (e.EventType)
				{
					case REventType.ObjectDeleted:
					case REventType.ClassDeleted:
					case REventType.AttributeDeleted:
					case REventType.MethodDeleted:
					case REventType.StateDeleted:
					case REventType.TransitionDeleted:
					case REventType.ValidationRuleDeleted:
					case REventType.AuditRuleDeleted:
					case REventType.ObjectAdded:
					case REventType.ClassAdded:
					case REventType.AttributeAdded:
					case REventType.MethodAdded:
					case REventType.StateAdded:
					case REventType.TransitionAdded:
					case REventType.ValidationRuleAdded:
					case REventType.AuditRuleAdded:
						break;
					default:
						try
						{
							SetEvent(e);
						}
						catch (Exception exc)
						{
							RProtocolManager.Current.PutExceptionMessage(exc);
						}
						break;
				}
			}
		}

		#region RaiseEvents Methods
		/// <summary>
		/// Invokes each general subscriber separately, so an exception from one is logged and the
		/// rest still run. The typed chains raised after this in VirtSetEvent have no such guard.
		/// </summary>
		private void RaiseEvent(IEvent e)
		{
			OnEventHandler onEvents = (OnEventHandler) Events[EVENT_ONEVENT]; 
			if (onEvents != null)
			{
				foreach (OnEventHandler handler in onEvents.GetInvocationList())
				{
					try
					{
						handler(e);
					}
					catch(Exception exc)
					{
						QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(exc);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Метод, вызываемый для передачи события всем подписчикам
		/// </summary>
		/// <param name="e">Передаваемое событие</param>
		protected virtual void VirtSetEvent(IEvent e)
		{
			// Nothing is raised once VirtUnregister has disposed the list, including the typed
			// events, whose delegates live outside that list.
			if (!Events.IsDisposed)
			{
				// The general chain always runs first, then at most one typed chain chosen by
				// event type. ObjectAdded, ObjectDeleted and other types without a case reach only
				// the general subscribers.
				RaiseEvent(e);
				switch (e.EventType)
				{
					case REventType.ClassAdded:
						{
							// The field is copied to a local before the null check, so a
							// concurrent removal cannot null it between the check and the call. A
							// typed subscriber that throws stops later handlers in its chain, and
							// the exception propagates to the SetEvent caller.
							var onEvents = this.m_ClassAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.ClassDeleted:
						{
							var onEvents = this.m_ClassDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.ClassModified:
						{
							var onEvents = this.m_ClassModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.AttributeDeleted:
						{
							var onEvents = this.m_AttributeDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.AttributeAdded:
						{
							var onEvents = this.m_AttributeAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.AttributeModified:
						{
							var onEvents = this.m_AttributeModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.MethodAdded:
						{
							var onEvents = this.m_MethodAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.MethodDeleted:
						{
							var onEvents = this.m_MethodDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.MethodModified:
						{
							var onEvents = this.m_MethodModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.StateDeleted:
						{
							var onEvents = this.m_StateDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.StateAdded:
						{
							var onEvents = this.m_StateAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.StateModified:
						{
							var onEvents = this.m_StateModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.TransitionDeleted:
						{
							var onEvents = this.m_TransitionDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.TransitionAdded:
						{
							var onEvents = this.m_TransitionAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.TransitionModified:
						{
							var onEvents = this.m_TransitionModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.ValidationRuleDeleted:
						{
							var onEvents = this.m_ValidationRuleDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.ValidationRuleAdded:
						{
							var onEvents = this.m_ValidationRuleAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.ValidationRuleModified:
						{
							var onEvents = this.m_ValidationRuleModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.AuditRuleAdded:
						{
							var onEvents = this.m_AuditRuleAdded;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.AuditRuleDeleted:
						{
							var onEvents = this.m_AuditRuleDeleted;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
					case REventType.AuditRuleModified:
						{
							var onEvents = this.m_AuditRuleModified;
							if (onEvents != null)
							{
								onEvents(e);
							}
						}
						break;
				}
			}
		}
		/// <summary>
		/// Raises an event stamped with the current workstation, which is resolved through the
		/// service locator and whose ID becomes the source workstation. The object type is 0 and
		/// there is no AddInfo.
		/// </summary>
		protected void SetEvent(Object sender, REventType eventType, Int64 objectID, Int64 parentObjectID)
		{
			var environment = ServiceLocator.Instance.Resolve<QUARATOR.Application.IEnvironment>();
			IEvent e = REvent.CreateEvent(sender, eventType, objectID, parentObjectID, 0, (Int64)((IBDObjectReference)environment.Workstation).ID, null);
			this.SetEvent(e);
		}
		/// <summary>
		/// Shortcut for events with no parent object; it passes 0 as the parent ID.
		/// </summary>
		protected void SetEvent(Object sender, REventType eventType, Int64 objectID)
		{
			this.SetEvent(sender, eventType, objectID, 0);
		}

		#endregion
	}
}
