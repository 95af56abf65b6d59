/*
 * Edits a report on terminating an agreement, keeping its values in the Oes object held by the
 * base class. It follows the same pattern as the other reject-event view models: the date, reason
 * and additional information are read from and written to RejectInfo. Only the reason is validated
 * beyond the base checks, and setters that affect validity run CheckProperty before raising the
 * change.
 */
using System.Collections.Generic;
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	public class OesTerminateAgreementViewModel : OesRejectEventEditViewModel
	{
		#region REGION Constructors

		public OesTerminateAgreementViewModel(IActivity activity)
			: base(activity)
		{
		}

		#endregion

		/// <summary>
		/// The as-cast yields null when the base holds a report of another type.
		/// </summary>
		public new ROesTerminateAgreement Oes
		{
			get { return OesRejectBase as ROesTerminateAgreement; }
			set { OesRejectBase = value; }
		}

		#region REGION Overrides

		/// <summary>
		/// The base runs first, then its report is replaced with one of this type.
		/// </summary>
		protected override void CreateNewOes()
		{
			base.CreateNewOes();

			Oes = new ROesTerminateAgreement(true);
		}

		protected override RObjectStandardTypes OnGetOesType()
		{
			return RObjectStandardTypes.OesTerminateAgreement;
		}

		protected override void CheckProperty()
		{
			base.CheckProperty();

			// NotSet is the unset value of the reason, so leaving it selected is reported as a
			// missing reason.
			if (SelectedRejectReason == TerminateAgreementReason.NotSet)
				AddError("SelectedRejectReason", new RError("TEXT", "Причина отказа должна быть задана"));
			else RemoveError("SelectedRejectReason");
		}

		#endregion

		#region REGION Public Properties

		#region REGION Reject Event Info

		public DateTime RejectDate
		{
			get { return Oes.RejectInfo.RejectDate; }
			set
			{
				Oes.RejectInfo.RejectDate = value;
				
				CheckProperty();
				RaisePropertyChanged(() => RejectDate);
			}
		}

		/// <summary>
		/// Список причин отказа от проведения операции
		/// </summary>
		public IDictionary<TerminateAgreementReason, string> RejectMakeAgreementReasonList
		{
			// Builds the reason dictionary from the enum on every read.
			get { return EnumUtility.GetDictionary<TerminateAgreementReason>(); }
		}

		/// <summary>
		/// Текущая выбранная причина отказа от проведения операции
		/// </summary>
		public TerminateAgreementReason SelectedRejectReason
		{
			get { return Oes.RejectInfo.Reason; }
			// Writing the reason re-runs validation so the missing-reason error clears as soon as
			// a value is chosen.
			set
			{
				Oes.RejectInfo.Reason = value;

				CheckProperty();
				RaisePropertyChanged(() => SelectedRejectReason);
			}
		}

		/// <summary>
		/// Дополнительная информация
		/// </summary>
		public string AdditionalInformation
		{
			get { return ((IRejectEventInfo)Oes.RejectInfo).AdditionalInformation; }
			set
			{
				((IRejectEventInfo)Oes.RejectInfo).AdditionalInformation = value;
				RaisePropertyChanged(() => AdditionalInformation);
			}
		}
		#endregion

		#endregion
	}
}
