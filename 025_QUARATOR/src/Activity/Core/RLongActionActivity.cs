/*
 * Runs a long-running Process override on its own background thread once the activity has started,
 * then terminates the activity when Process returns. Outcomes are recorded as the result: normal
 * completion leaves the result to Process, an exception becomes the result, and an abort becomes
 * Cancel. OnTerminating aborts that thread if it is still running, and the thread field is swapped
 * atomically so the worker and the terminator never both act on it.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Деятельность, производящая выполнение длительной операции
	/// </summary>
	public class RLongActionActivity : RBaseActivity
	{
		#region Конструкторы

		/// <summary>
		/// Инициализация новый экземпляр класса RLongActionActivity
		/// </summary>
		public RLongActionActivity(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Инициализация нового экземпляра класса RLongActionActivity
		/// </summary>
		public RLongActionActivity()
			: base()
		{
		}

		#endregion Конструкторы

		/// <exclude />
		protected override void OnStarted()
		{
			// The started event is raised first, then Process is launched, so subscribers see
			// Started before any work begins.
			base.OnStarted();
			ParameterizedThreadStart d = new ParameterizedThreadStart(ExecuteProcess);
			Thread thread = new Thread(d);
			thread.IsBackground = true;
			thread.Start(Parameters);
		}

		private delegate void LongActionDelegate(IActivityParameters parameters);

		private Thread m_ExecuteProcessThread;

		private void ExecuteProcess(object obj)
		{
			try
			{
				bool bDebugMode = RProtocolManager.Current.DebugMode;
				IActivityParameters paramters = (IActivityParameters)obj;
				// Published so OnTerminating can abort this thread. The finally block below clears
				// it when Process ends.
				m_ExecuteProcessThread = Thread.CurrentThread;
				string message = null;
				try
				{
					if (bDebugMode)
					{
						message = "Long Action Start: " + ToString();
						RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, message);
					}

					try
					{
						Process(paramters);
						if (bDebugMode)
						{
							message = "Long Action Finished: " + ToString() + " with result: " + GetResult().Status;
							RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, message);
						}
					}
					catch (ThreadAbortException)
					{
						// Termination aborted the thread, so the result becomes Cancel. The
						// runtime raises ThreadAbortException again after this catch, but the
						// finally blocks still run.
						SetResult(RActivityResult.Cancel);
						if (bDebugMode)
						{
							message = "Long Action Aborted And Finished: " + ToString();
							RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, message);
						}
					}
					catch (Exception e)
					{
						SetResult(new RActivityResult(e));
						if (bDebugMode)
						{
							message = "Long Action Finished By Exception: " + ToString() + "\n" + e.Message;
							RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, message);
						}
					}
				}
				finally
				{
					m_ExecuteProcessThread = null;
				}
			}
			finally
			{
				// When Process finishes by itself the activity terminates itself, also while it is
				// still starting (the request is then carried out once it has started); when
				// termination is already under way nothing more happens.
				if (State == ActivityState.Starting || State == ActivityState.Started)
				{
					Terminate();
				}
			}
		}

		/// <steps_exclude/>
		protected virtual void Process(IActivityParameters parameters)
		{
		}

		/// <exclude />		
		protected override void OnTerminating()
		{
			// Takes the thread and clears the field in one step, so only one caller gets a
			// non-null thread, and a thread that has already finished and cleared the field is not
			// aborted.
			Thread th = Interlocked.Exchange(ref m_ExecuteProcessThread, null);
			if (th != null)
			{
				th.Abort();
			}

			base.OnTerminating();
		}

		private void EndOfProcess(IAsyncResult ar)
		{
			AsyncResult asyncResult = ar as AsyncResult;
			LongActionDelegate d = (LongActionDelegate)asyncResult.AsyncDelegate;
			d.EndInvoke(ar);

			if (State == ActivityState.Started)
			{
				Terminate();
			}
		}
	}
}
