/*
 * Runs a data-grid list of legal entities in selection mode and writes the chosen entity's id back
 * into the bank operation's parameters. On start it sets the report name if none was passed,
 * builds the report parameter string from the GL_AGTP value and the "Подразделение" filter, and
 * only then calls the base start. On termination the base class finishes first; a non-null
 * selected id is then added as a new GL_JPID parameter, and the parameter set is saved in one
 * transaction.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Assert;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Collections;
using System.Data;
using QUARATOR.Collection.Builder.Database.SparseModel.Select;
using QUARATOR.Collection.Builder.General.Conditions;
using QUARATOR.Staff;
using QUARATOR.BankOperation;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Client;
using QUARATOR.Collection;
using QUARATOR.Collection.Expressions.Database.SparseModel.Select;
using QUARATOR.DataAccess;
using QUARATOR.Operation.Metacloud.Client.Implementation.MetaTemplate;
using QUARATOR.TypeManager.Client;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collection.Builder;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Legal.Applications.Activities
{
	/// <summary>
	/// Класс программного интерфейса прикладного кода, который отвечает за порождение 
	/// списка юридических лиц.
	/// </summary>
	public class LegalSelectActivity : DataGridActivity
	{
		/// <summary>
		/// Конструктор объекта LegalSelectActivity.
		/// </summary>
		/// <param name="scriptState">Состояние скрипт-процесса, на котором выполняется активность.</param>
		public LegalSelectActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		/// <summary>
		/// Выполняет зависимые действия после запуска активности.
		/// </summary>
		/// <param name="parameters">Параметры активности.</param>
		protected override void OnStarting(IActivityParameters parameters)
		{
			Select_Object = true;
			// The default report name applies only when the "ИмяОтчета" parameter is absent.
			if (parameters["ИмяОтчета"].IsNull)
			{
				Report_Name = "LegalList";
			}

			string parAGTP = string.Empty;

			// The activity parameter takes precedence, and the bank operation's GL_AGTP is read
			// only when it is null; if neither exists, parAGTP stays empty and no AGTP pair is
			// added.
			if (parameters["GL_AGTP"].IsNull)
			{
				var agtpBO = ScriptState.BankOperation.Parameters.Find("GL_AGTP");
				if (agtpBO != null)
					parAGTP = agtpBO.Value;
			}
			else
				parAGTP = Convert.ToString(parameters["GL_AGTP"].Value.GetValue());
					
			// Appends NAME=value pairs, separated by semicolons, to any existing report
			// parameters. With existing "X=1", AGTP "5" and unit "7" the result is
			// "X=1;AGTP=5;OWID=7"; with nothing existing it is "AGTP=5;OWID=7".
			string addParam = Report_Parameters;
			if (parAGTP != string.Empty)
			{
				// A separator is added only when something comes before, so the string never
				// starts with a semicolon.
				addParam = addParam == string.Empty ? addParam : addParam + ";";
				addParam = addParam + "AGTP=" + parAGTP;
			}

			// Фильтруем список по подразделению, заданному параметром "Подразделение".
			if (!parameters["Подразделение"].IsNull)
			{
				var parLegalUnitID = parameters["Подразделение"].Value;
				string parOWID = Convert.ToString(parLegalUnitID.GetValue());

				addParam = addParam == string.Empty ? addParam : addParam + ";";
				addParam = addParam + "OWID=" + parOWID;						
			}
			
			Report_Parameters = addParam;
			// Any non-empty string, including one made only of the existing report parameters,
			// sets FilterBehavior to 0; an empty string keeps its current value.
			FilterBehavior = addParam == string.Empty ? FilterBehavior : new NumberWrapper(0);

			// Called last, so the base start sees the final report name, parameters and filter
			// behaviour.
			base.OnStarting(parameters);
		}


		/// <summary>
		/// Выполняет зависимые действия перед завершением активности.
		/// </summary>
		protected override void OnTerminating()
		{
			base.OnTerminating();

			NumberWrapper idSelectedObject = IdSelectedObject;
			// With no selection nothing is added or saved.
			if (idSelectedObject.IsNull)
				return;

			// The id is stored as a string in a parameter marked New.
			var param = new RBankOperationParameter(ScriptState.BankOperation, "GL_JPID");

			param.New = true;
			param.Value = Convert.ToString(idSelectedObject.Value.Value);

			ScriptState.BankOperation.Parameters.Add(param);
			// The provider comes from the shared pool and is disposed at the end of the using
			// block; the lock keeps other threads off this provider instance while the transaction
			// is open.
			using (Common.IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				lock (saveProvider)
				{
					saveProvider.BeginTransaction(ScriptState);
					// On any failure the transaction is rolled back and the exception rethrown;
					// the parameter has already been added to the in-memory list, but nothing is
					// committed.
					try
					{
						ScriptState.BankOperation.Parameters.Save(saveProvider);
						saveProvider.Commit();
					}
					catch
					{
						saveProvider.Rollback();
						throw;
					}
				}
			}	
		}
	}
}
