/*
 * Grid view model for picking a legal entity, its unit and an agreement. When OK is pressed it
 * copies the three ids from the first selected row into the owning ChooseLegalUnitActivity's
 * output parameters, then runs the base OK handling. The typed activity reference is captured
 * once, in the constructor.
 */
using System;
using System.Security.Policy;
using System.Windows;
using QUARATOR.Collection.Builder.Database.SparseModel.Select;
using QUARATOR.Collection.Builder.General.Conditions;
using QUARATOR.Collection.Expressions.Database.SparseModel.Select;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.ApplicationEnvironment.Domain;
using QUARATOR.Legal.DALDAVEL.Applications.Activities;
using QUARATOR.Legal.DALDAVEL.Applications.UserControls;
using QUARATOR.Common;
using QUARATOR.BackOffice;
using QUARATOR.BackOffice.PaymentSystem.BankApplication;
using QUARATOR.BackOffice.PaymentSystem.BankApplications.Views;
using QUARATOR.SWIFTII.DirectoryService.Activities;
using System.Runtime.Versioning;
using QUARATOR.Collection;
using QUARATOR.Operation.Metacloud.Client.Implementation;
using QUARATOR.Operation.Metacloud.Client.Implementation.MetaTemplate;
using QUARATOR.DataAccess;
using QUARATOR.TypeManager.Client;
using QUARATOR.Core.Attributes;
using QUARATOR.Legal;
using QUARATOR.Controls.Xaml.EnterValueControl;
using QUARATOR.Controls;
using QUARATOR.BankOperation.Client;
using QUARATOR.XamlControls.EnterValueControl;
using QUARATOR.Client;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.View.Core;
using QUARATOR.Collection.Builder;
using QUARATOR.Address;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder.Sql.Expressions;
using QUARATOR.Activity.Core;

namespace QUARATOR.Legal.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Класс, содержащий реализацию модели представления, для представления, предназначенного для выбора юр. лица,
	/// организации и договора.
	/// </summary>
	public class ChooseLegalUnitViewModel : DataGridViewModel
	{
		/// <summary>
		/// Typed reference to the owning activity, used to reach its output parameters.
		/// </summary>
		private DALDAVEL.Applications.Activities.ChooseLegalUnitActivity vMactivity;
		/// <summary>
		/// Создает новый экземпляр класса ChooseLegalUnitViewModel.
		/// </summary>
		/// <param name="activity">Активность, с которой ассоциируется модель.</param>
        /// <param name="sqlCollection">Коллекция данных</param>
        /// <param name="report">Отчет</param>
        public ChooseLegalUnitViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
			: base(activity, sqlCollection, report)
		{
            // Uses an as-cast, so the field is null when the activity is of another type.
            vMactivity = activity as DALDAVEL.Applications.Activities.ChooseLegalUnitActivity;
		}

		/// <summary>
		/// Выполняет действия, вызываемые при нажатии на кнопку "ОК".
		/// </summary>
		protected override void OnOkCommand()
		{
			// Only the first selected row is used; with no selection the outputs are left
			// unchanged and only the base handling runs.
			var sel = SelectedItems;
			if (sel.Count > 0)
			{
				var row = sel[0] as CYDALIXDataRowWrapper;

				// Each column feeds its own output, and a null column leaves that output null. A
				// row with no N30AGID therefore sets OutLegalAgreeID to null. Values pass through
				// Int64 conversion, so every output that is set is a whole number.
				decimal? jpid = null, cmpc = null, agid = null;
				if (row["T84JPID"] != null)
					jpid = (decimal)Convert.ToInt64(row["T84JPID"]);
				if (row["B61CMPC"] != null)
					cmpc = (decimal)Convert.ToInt64(row["B61CMPC"]);
				if (row["N30AGID"] != null)
					agid = (decimal)Convert.ToInt64(row["N30AGID"]);

				// The outputs are written before base.OnOkCommand, so they are already set when
				// the base OK handling runs.
				vMactivity.OutLegalID.Value = jpid;
				vMactivity.OutLegalUnitID.Value = cmpc;
				vMactivity.OutLegalAgreeID.Value = agid;

			}


			// Runs whether or not a row was selected.
			base.OnOkCommand();
		}
	}
}
