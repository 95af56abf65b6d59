/*
 * Gives derived objects exclusive access through a per-instance sync object. Lock() returns a
 * disposable helper that takes the monitor and releases it when disposed. While it waits, the
 * helper polls every 10 ms and logs a warning every 10 seconds. The sync object is recreated
 * before deserialization, because the data contract does not restore it and constructors do not
 * run then.
 */
using System;
using System.Threading;
using System.Runtime.Serialization;
using System.Diagnostics;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Core
{
	/// <summary>
	/// Представляет основу класса, объекты которого поддерживают монопольный доступ из нескольких потоков.
	/// </summary>
	[DataContract]
	public abstract class MultiThreadCompatibleObject : ObservableObject
	{
		#region SyncObjectImpl

		/// <summary>
		/// Instances of this empty private type serve only as lock targets, and no code outside
		/// this class can create one.
		/// </summary>
		private class SyncObjectImpl 
		{ 
		} 

		#endregion

		#region Fields

		/// <summary>
		/// Объект синхронизации
		/// </summary>
		protected object SyncObject = new SyncObjectImpl();

		#endregion
		#region Constructors

		protected MultiThreadCompatibleObject()
		{
		}

		[OnDeserializing]
		private void OnDeserializingSyncObject(StreamingContext context)
		{
			SyncObject = new SyncObjectImpl();
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Callers must dispose the result, usually with using, or the monitor stays held.
		/// </summary>
		protected IDisposable Lock()
		{
			return new LockHelper(this);
		}

		#endregion

		#region LockHelper

		#region LockHelper
		class LockHelper : RDisposableObject
		{
			private object m_SyncObject;

			public LockHelper(MultiThreadCompatibleObject ownerObject)
			{
				m_SyncObject = ownerObject.SyncObject;
				// A free lock is taken at once; otherwise the loop below polls instead of
				// blocking, so that long waits can be reported.
				bool lockResult=Monitor.TryEnter(m_SyncObject);
				if (!lockResult)
				{
					bool maxTimeElapsed=false;
					// This is the threshold for the next warning, and it grows by 10 s after each
					// one, so warnings come at about 10, 20 and 30 s of waiting.
					TimeSpan elapsedTime=new TimeSpan(0, 0, 10);
					Stopwatch sw=new Stopwatch();
					sw.Start();

					while(!lockResult)
					{
						Thread.Sleep(10);
						lockResult = Monitor.TryEnter(m_SyncObject);
						if (!lockResult)
						{
							TimeSpan ts=sw.Elapsed;
							if (ts>elapsedTime)
							{
								REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, string.Format("CORE: Ожидание монопольного доступа к объекту {0} более 10 сек.", ownerObject));
								// The stack trace is logged only with the first warning.
								if (!maxTimeElapsed)
								{
									StackTrace st = new StackTrace();
									REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, string.Format("CORE: Ожидание монопольного доступа к объекту {0}\nStack trace:\n{1}", ownerObject, st.ToString()));
									maxTimeElapsed=true;
								}
								elapsedTime+=new TimeSpan(0, 0, 10);
							}
						}
					}
					sw.Stop();
				}
			}

			protected override void Disposing(bool bDirectlyDispose)
			{
				// The exchange clears the field, so a second Dispose finds null and does not exit
				// the monitor twice.
				object obj=Interlocked.Exchange(ref m_SyncObject, null);
				if (obj != null)
					Monitor.Exit(obj);

				base.Disposing(bDirectlyDispose);
			}
		}

		#endregion


		#endregion
	}
}
