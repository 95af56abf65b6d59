/*
 * View model for choosing a new local operation date. OperDate starts from the environment's
 * operation date and is validated in VirtCheckValue against per-user day limits from the two
 * CALENDAR services. On OK, the date is either sent as an XML request to the main window when
 * GuptaInteropHelper.WorkInGupta is set, or applied directly to the environment. Closing without
 * OK replaces any non-warning errors with USER_CANCEL.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Protocol.Core;
using QUARATOR.WindowsAPI;
using QUARATOR.ViewModel.Core.Internal.Service;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace QUARATOR.ViewModel.Core
{
    internal class RSetLocalOperDateViewModel : RBaseEditablePhaseViewModel
    {
		public RSetLocalOperDateViewModel(QUARATOR.Activity.Core.IActivity activity)
    		: base(activity)
        {
			// The OK confirmation question and the standard confirm framework are both switched
			// off here, although the question title is still set.
			ConfirmQuestionOnOk = false;
			QuestionTitleOnOk = "Установить дату опердня?";
			UseStandardUserConfirmFramework = false;

			// The dialog opens with the environment's current operation date preselected.
			m_OperDate = REnvironment.Current.OperDate;
        }

        DateTime m_OperDate;
        [RValidateProperty]
        public DateTime OperDate
        {
            get { return m_OperDate; }
            set
            {
                m_OperDate = value;
                RaisePropertyChanged(() => OperDate);
            }
        }

		/// <summary>
		/// Unless every error is a warning, the collection is replaced by USER_CANCEL, so closing
		/// reports a user cancel instead of validation errors.
		/// </summary>
		protected override void OnClose()
		{
			if (!ErrorCollection.ContainsOnlyWarnings)
			{
				ErrorCollection.Clear();
				ErrorCollection.Add(RError.USER_CANCEL);
			}

			base.OnClose();
		}

        protected override void OnOkCommand()
        {
			// In interop mode, the date is not set here: an XML request holding the date in
			// dd.MM.yyyy form is sent to the main window. Otherwise, choosing the session's own
			// date clears the local date, and any other date becomes the local date.
			// base.OnOkCommand runs after either path.
			if (GuptaInteropHelper.WorkInGupta)
			{
				StringBuilder sb = new StringBuilder(200);
				bool runInDebugMode = REnvironment.Current.IsDebug; 
				sb.AppendLine(@"<?xml version=""1.0"" encoding=""windows-1251""?>");
				sb.Append(string.Format(@"<SetLocalOperDateRq date=""{0}""/>", this.OperDate.ToString("dd.MM.yyyy")));

				string strCommand = sb.ToString();

				// Посылаем сообщение главному окну.
				Message comm = new Message();
				comm.Msg = 34359;
				comm.HWnd = GuptaInteropHelper.GuptaMDI;

				// The XML is copied to unmanaged ANSI memory and its pointer is placed in LParam.
				// That memory is released in finally after the send returns, including when
				// sending throws.
				comm.LParam = Marshal.StringToHGlobalAnsi(strCommand);


				try
				{
					// In debug mode, the outgoing XML and the end of sending are written to the
					// script's protocol.
					if (runInDebugMode)
					{
						sb.Clear();
						sb.Append(this.ToString());
						sb.AppendLine(": Посылка XML-сообщения главному окну RWS.EXE");
						sb.AppendLine(strCommand);
						string debugMsg = sb.ToString();
						((IProtocol)base.ScriptState).PutDebugMessage(debugMsg);
					}

					NativeMethods.SendMessage(ref comm);

					if (runInDebugMode)
					{
						sb.Clear();
						sb.Append(this.ToString());
						sb.Append(": Завершена посылка XML-сообщения главному окну RWS.EXE");
						string debugMsg = sb.ToString();
						((IProtocol)base.ScriptState).PutDebugMessage(debugMsg);
					}
				}
				finally
				{
					Marshal.FreeHGlobal(comm.LParam);
				}
			}
			else if (this.OperDate == this.CurrentOperDate)
				REnvironment.Current.ClearLocalOperDate();
			else
				REnvironment.Current.SetLocalOperDate(this.OperDate);

            base.OnOkCommand();
        }

		/// <summary>
		/// Session operation date, read from the environment on each access; both validation and OK
		/// compare OperDate with it.
		/// </summary>
		public DateTime CurrentOperDate
		{
			get
			{
                return REnvironment.Current.GetSessionOperDate();
			}
		}

		/// <summary>
		/// Shows the local date as dd.MM.yyyy, or a placeholder text meaning it is not set.
		/// </summary>
		public string CurrentLocalOperDateText
		{
			get
			{
				string strResult = "<Не установлен>";

				if (REnvironment.Current.LocalOperDate != null)
					strResult = REnvironment.Current.LocalOperDate.Value.ToString("dd.MM.yyyy");

				return strResult;
			}
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errColl = base.VirtCheckValue(propName, propValue);

			// Only OperDate is checked here, using a case-insensitive name compare, and only for
			// Filial, VspCc and Bank users. Other users get just the base checks, and an unchanged
			// date calls no service.
			if (string.Compare(propName, GetPropertyName(() => this.OperDate), true) == 0)
			{
				if (((RUserType)(ScriptState as QUARATOR.Core.OperationEngine.ScriptState).User.UserType == RUserType.Filial)
					|| ((RUserType)(ScriptState as QUARATOR.Core.OperationEngine.ScriptState).User.UserType == RUserType.VspCc)
					|| ((RUserType)(ScriptState as QUARATOR.Core.OperationEngine.ScriptState).User.UserType == RUserType.Bank))
				{
					if (this.OperDate > this.CurrentOperDate)
					{
						RGetMaxDayIncreaseLocalOperDateService srvGet =
							new RGetMaxDayIncreaseLocalOperDateService((long)ScriptState.OWID, ScriptState.User.UserType);
						srvGet.Execute();
						int intDaysInc = srvGet.MaxDaysIncrease;
						// A negative limit skips the check. With a limit of 3, dates up to three
						// days after the current date pass, and a fourth day adds an error.
						if (intDaysInc >= 0)
						{
							if (this.OperDate > this.CurrentOperDate.AddDays(intDaysInc))
							{
								errColl.Add(new RError(
									RError.TEXT,
									string.Format(
										"Превышено максимальное число дней ({0}), на которое можно увеличивать опердень рабочего места",
										intDaysInc)
								));
							}
						}
					}
					else if (this.OperDate < this.CurrentOperDate)
					{
						RGetMaxDayDecreaseLocalOperDateService srvGet =
							new RGetMaxDayDecreaseLocalOperDateService((long)ScriptState.OWID, ScriptState.User.UserType);
						srvGet.Execute();
						int intDaysDec = srvGet.MaxDaysDecrease;
						// This mirrors the forward case: with a limit of 2, the date may be at
						// most two days before the current one, and a negative limit skips the
						// check.
						if (intDaysDec >= 0)
						{
							if (this.OperDate < this.CurrentOperDate.AddDays(-intDaysDec))
							{
								errColl.Add(new RError(
									RError.TEXT,
									string.Format(
										"Превышено максимальное число дней ({0}), на которое можно уменьшать опердень рабочего места",
										intDaysDec)
								));
							}
						}
					}
				}
			}

			return errColl;
		}
	}
}
