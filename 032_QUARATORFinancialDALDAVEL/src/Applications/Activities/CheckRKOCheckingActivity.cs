/*
 * Checks whether an account still has unused checks and, if it does, blocks closing the account.
 * All the work happens in OnStarting, which never calls base.OnStarting and always ends with
 * Terminate. With no account ID it records an error. Otherwise it runs
 * RAnyAvailableChecksByAccount, and when the result is 1 it warns the user and adds USER_BREAK to
 * the script's errors. When ShowChecks allows it, the warning offers to open typical operation
 * 2323, passing the account ID and a flag that hides the filter panel.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.Core.UserMessage;
using QUARATOR.Business.Financial.Services;
using QUARATOR.Common;
using QUARATOR.BankOperation.Interface;
using System.Windows;
using QUARATOR.Activity.OperationEngine;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	public class CheckRKOCheckingActivity : RBasePhaseActivity
	{
		public CheckRKOCheckingActivity(IScriptState scriptState) : base(scriptState)
		{ }

		protected override void OnStarting(IActivityParameters activityParameters)
		{
			if (ACNC.Value != null)
			{
				// The account ID is rounded to a whole number before the query, so 1001.4 is
				// looked up as 1001.
				RAnyAvailableChecksByAccount chk = new RAnyAvailableChecksByAccount(Math.Round((decimal)ACNC.Value));
				chk.Execute();

				if (chk.Result == 1)
				{
					// Only a ShowChecks value equal to false gives the plain warning. Any other
					// value takes the branch that offers to show the checks.
					if (ShowChecks.Value == false)
					{
						MessageBox.Show("Клиент имеет неиспользованные чеки. Закрытие счета невозможно.", "Закрытие счета", MessageBoxButton.OK, MessageBoxImage.Warning);
					}
					else
					{
						//Для отображения страницы отчета.
						if (MessageBox.Show("Клиент имеет неиспользованные чеки. Закрытие счета невозможно. Показать неиспользованные чеки?", "Закрытие счета", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
						{
							var typOp = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(2323);
							RNamedNullableValueList lst = new RNamedNullableValueList();

							RNamedNullableValue ACNCParam = new RNamedNullableValue("ИдСчета", ACNC);
							lst.Add(ACNCParam);

							ACNCParam = new RNamedNullableValue("ПоказыватьФильтр", 0);	//Для того чтобы при отображении отчета не была загружена панель фильтра.
							lst.Add(ACNCParam);

							// The report starts as its own operation through the engine taken from
							// the service locator. This activity still records USER_BREAK and
							// terminates afterwards.
							var activity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
							activity.Start(typOp, lst);
						}
					}
					// USER_BREAK is added whether or not the user chose to view the checks, so the
					// block is signalled to the script whenever checks remain.
					ScriptState.ErrorCollection.Add(RError.USER_BREAK);
				}
			}
			else
			{
				ScriptState.AddError("CB005", string.Empty);
			}

			// This runs on every path, including the successful check with no unused checks.
			this.Terminate();
		}


		[ActivityParameter(AlternativeName = "ИдСчета")]
		public NumberWrapper ACNC
		{
			get
			{
				if (objACNC == null)
				{
					objACNC = new NumberWrapper();
				}
				return objACNC;
			}
			set
			{
				objACNC = value;
			}
		}

		[ActivityParameter(AlternativeName = "ПоказатьЧеки")]
		public BoolWrapper ShowChecks
		{
			get
			{
				if (showChecks == null)
				{
					showChecks = new BoolWrapper();
				}
				return showChecks;
			}
			set
			{
				showChecks = value;
			}
		}

		private NumberWrapper objACNC;
		private BoolWrapper showChecks;
	}
}
