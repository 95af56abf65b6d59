/*
 * Describes a call to the AUDIT_OBJECTS.SaveAuditObjectsCollection service through the
 * RExecServiceAdapter base, with AutoAddErrorParam set on the service attribute. Its only input is
 * ObjectsString, passed as p_ObjectsString.
 */
using System.Data;
using System.Windows;
using System.Windows.Markup;
using QUARATOR.BankTopology;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.Localization;
using QUARATOR.DataAccess;
using QUARATOR.Financial;
using QUARATOR.Interfaces;
using QUARATOR.Money;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Misc;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager.DALDAVEL.Common.BusinessRulesEngine.Result.Objects;
using QUARATOR.TypeManager.DALDAVEL.Common.BusinessRulesEngine.Templates.Objects;
using QUARATOR.PresentationCore.BusinessControls.QUARATORAttribute.ComparisonCondition;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
	[RServiceNameAttribute("AUDIT_OBJECTS.SaveAuditObjectsCollection", AutoAddErrorParam = true)]
	public class RSaveAuditObjectsCollectionAdapter :  RExecServiceAdapter
	{
		#region Constructors
		public RSaveAuditObjectsCollectionAdapter()
		{
		}
		#endregion

		private string m_ObjectsString;
		/// <summary>
		/// Declared as a CLOB input with a size of 100000000, not as an ordinary string parameter.
		/// </summary>
		[RServicePropertyAttribute("p_ObjectsString", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Clob, Size = 100000000)]
		public string ObjectsString
		{
			get { return m_ObjectsString; }
			set { m_ObjectsString = value; }
		}
	}
}
