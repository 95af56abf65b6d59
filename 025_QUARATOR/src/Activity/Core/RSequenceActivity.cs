/*
 * Runs its children one at a time instead of all at once. At start they are moved out of the child
 * collection into a private list. Each one is then added back, started, and on termination
 * replaced by the next. The container takes the result of each finished child and ends after the
 * last child succeeds, or as soon as any child finishes with a status other than Ok.
 */
using System;
using System.Windows;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Реализация деятельности, производящий последовательный запуск деятельностей - переход к следующей деятельности после выполнения предидущей
	/// </summary>
	public class RSequenceActivity : RContainerActivity
	{
		#region Конструкторы

		/// <summary>
		/// создать экземпляр класса RSequenceActivity
		/// </summary>
		public RSequenceActivity() : base()
		{
			m_nCurrentIndex = 0;
		}

		#endregion Конструкторы

		private ActivityCollection SequenceList { get { return m_SequenceList; } }
		/// <exclude />
		protected override void OnStarting(IActivityParameters parameters)
		{
			lock (SyncObject)
			{
				// The children are taken out here, so RContainerActivity.OnStarted, which starts
				// every current child, finds none. RemoveChildActivity also clears their parent
				// link until each one is added back.
				m_SequenceList = new ActivityCollection(ChildActivities);
				foreach (IActivity cont in m_SequenceList)
				{
					RemoveChildActivity(cont);
				}
			}
			base.OnStarting(parameters);
		}

		/// <exclude />
		protected override void OnStarted()
		{
			base.OnStarted();
			if (SequenceList.Count > 0)
			{
				// Only the first child is started here; the rest wait in SequenceList.
				IActivity current = SequenceList[m_nCurrentIndex];
				AddChildActivity(current);
				current.Start(null);
			}
		}

		/// <exclude />
		protected override void OnTerminatingChildActivity(IActivity cont)
		{
			if (SequenceList.Count > 0)
			{
				lock (SyncObject)
				{
					if (SequenceList[m_nCurrentIndex] == cont)
					{
						IActivity current = null;

						// The container's result always follows the last finished child, so a
						// failure is passed up as the container's own result.
						SetResult(cont.Result);

						if (cont.Result.Status == ActivityResultStatus.Ok)
						{
							try
							{
								// The finished slot is cleared and the index advanced. For
								// example, with three children, the first finishing Ok starts the
								// second, the third finishing Ok sets the flag, and the base then
								// terminates the container.
								SequenceList[m_nCurrentIndex] = null;
								m_nCurrentIndex++;
								if (m_nCurrentIndex < SequenceList.Count)
								{
									current = SequenceList[m_nCurrentIndex];
									AddChildActivity(current);
									current.Start(null);
								}
								else
								{
									m_bCanTerminate = true;
								}
							}
							catch (Exception ex)
							{
								QUARATOR.Protocol.Core.RProtocolManager.Current.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Debug, "SequenceActivity DUMP: m_nCurrentIndex=" + m_nCurrentIndex.ToString() + ", cont=" + cont.ToString());
								// The index and the child are logged and the exception text is
								// shown in a message box. The exception is then rethrown to the
								// code that raised the child's termination.
								MessageBox.Show(ex.Message);
								throw;
							}

						}
						else
						{
							// A status other than Ok ends the sequence, and the remaining children
							// are never started.
							m_bCanTerminate = true;
						}
					}
				}
			}
			base.OnTerminatingChildActivity(cont);
		}

		/// <exclude />
		protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
		{
			// Replaces the base rule of no remaining children, because between two steps the
			// collection is briefly empty while later steps are still pending.
			return m_bCanTerminate;
		}

		private ActivityCollection m_SequenceList;
		int m_nCurrentIndex;
		private bool m_bCanTerminate;
	}
}
