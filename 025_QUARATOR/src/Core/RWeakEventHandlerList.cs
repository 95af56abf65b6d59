/*
 * Keeps event handlers per key while holding each subscriber only through a weak reference, so a
 * subscriber that never unsubscribes can still be collected. AddHandler splits a delegate into its
 * single handlers and stores each one as method, delegate type and weak target. The indexer
 * rebuilds one combined delegate from the entries that are still alive. Every access goes through
 * a single lock on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QUARATOR.Core
{
	/// <summary>
	/// Список обработчиков событий по ключу, который держит подписчиков слабыми ссылками:
	/// подписчик, забывший отписаться, не удерживается списком и выбывает из него после сборки мусора
	/// </summary>
	public sealed class RWeakEventHandlerList : IDisposable
	{
		/// <summary>
		/// Holds one single-method handler. A static method has no target and so is always alive.
		/// </summary>
		private sealed class WeakHandler
		{
			private readonly WeakReference m_Target;
			private readonly MethodInfo m_Method;
			private readonly Type m_DelegateType;

			public WeakHandler(Delegate handler)
			{
				m_Target = handler.Target == null ? null : new WeakReference(handler.Target);
				m_Method = handler.Method;
				m_DelegateType = handler.GetType();
			}

			public bool IsAlive
			{
				get { return m_Target == null || m_Target.IsAlive; }
			}

			public bool Matches(Delegate handler)
			{
				// The target is compared by reference, so a handler whose subscriber was collected
				// no longer matches any delegate.
				return m_Method.Equals(handler.Method) && m_DelegateType == handler.GetType()
					&& (m_Target == null ? handler.Target == null : ReferenceEquals(m_Target.Target, handler.Target));
			}

			public Delegate CreateDelegate()
			{
				if (m_Target == null)
				{
					return Delegate.CreateDelegate(m_DelegateType, m_Method);
				}

				object target = m_Target.Target;
				// This is null when the target died after the liveness check. Delegate.Combine
				// skips a null, so the combined result leaves that handler out.
				return target == null ? null : Delegate.CreateDelegate(m_DelegateType, target, m_Method);
			}
		}

		private readonly Dictionary<object, List<WeakHandler>> m_Handlers = new Dictionary<object, List<WeakHandler>>();
		private bool m_IsDisposed;

		public bool IsDisposed
		{
			get { return m_IsDisposed; }
		}

		/// <summary>
		/// Живые обработчики ключа одним делегатом либо null
		/// </summary>
		public Delegate this[object key]
		{
			get
			{
				lock (m_Handlers)
				{
					List<WeakHandler> list;
					if (m_IsDisposed || !m_Handlers.TryGetValue(key, out list))
					{
						return null;
					}

					Delegate result = null;
					// Dead entries are pruned only here, on read. Lists of keys that are never
					// read keep their dead entries.
					list.RemoveAll(h => !h.IsAlive);
					foreach (WeakHandler handler in list)
					{
						result = Delegate.Combine(result, handler.CreateDelegate());
					}

					return result;
				}
			}
		}

		public void AddHandler(object key, Delegate value)
		{
			if (value == null)
			{
				return;
			}

			lock (m_Handlers)
			{
				CheckNotDisposed();
				List<WeakHandler> list;
				if (!m_Handlers.TryGetValue(key, out list))
				{
					list = new List<WeakHandler>();
					m_Handlers.Add(key, list);
				}

				foreach (Delegate handler in value.GetInvocationList())
				{
					list.Add(new WeakHandler(handler));
				}
			}
		}

		/// <summary>
		/// Убирает последнюю подписку каждого из обработчиков, как Delegate.Remove
		/// </summary>
		public void RemoveHandler(object key, Delegate value)
		{
			if (value == null)
			{
				return;
			}

			lock (m_Handlers)
			{
				CheckNotDisposed();
				List<WeakHandler> list;
				if (!m_Handlers.TryGetValue(key, out list))
				{
					return;
				}

				foreach (Delegate handler in value.GetInvocationList())
				{
					// Only the last matching entry for each single handler is removed. A handler
					// added twice needs two removals, and one that is not found is ignored.
					int index = list.FindLastIndex(h => h.Matches(handler));
					if (index >= 0)
					{
						list.RemoveAt(index);
					}
				}
			}
		}

		public void Dispose()
		{
			lock (m_Handlers)
			{
				// After this the indexer returns null, and AddHandler and RemoveHandler throw
				// ObjectDisposedException.
				m_Handlers.Clear();
				m_IsDisposed = true;
			}
		}

		private void CheckNotDisposed()
		{
			if (m_IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}
	}
}
