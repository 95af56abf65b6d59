/*
 * Describes the database calls that read and edit the correctness rules of a typical operation: a
 * collection reader keyed by a typical-operation identifier, plus delete, insert and update
 * commands. The commands form an inheritance chain. Insert carries the delete keys (document ID
 * and rule number) plus message, condition and error level. Update carries exactly the insert set
 * and differs only in the procedure it names.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
	/// <summary>
	/// Сервис чтения правил проверки типовой операции
	/// </summary>
	[RReadCollection("FINANCIALSHEMA.GetTypicalDocumentCheckers", Method = RReadMethod.DataReader)]
	internal class RTypicalDocumentCheckersLoadService : RCollectionServiceAdapter
	{
		private decimal m_IDTP;
		public RTypicalDocumentCheckersLoadService(decimal nIDTP)
		{
			m_IDTP = nIDTP;
		}


		/// <summary>
		/// Идентификатор типовой операции
		/// </summary>
		[RServiceProperty("p_nIDTP")]
		public decimal IDTP
		{
			get { return m_IDTP; }
		}
	} // RTypicalDocumentCheckersLoadService
	///<summary>
	/// Сервис базового удаления правил проверки
	/// </summary>
	[RServiceName("FINANCIALSHEMA.ValidationRule_Delete", AutoAddErrorParam = true)]
	internal class RValidationRuleDeleteService : RExecServiceAdapter
	{

		[RServiceProperty("p_nTypicalDocumentID")]
		public decimal TypicalDocumentID { get; set; }

		/// <summary>
		/// The rule number is exposed under the parameter name p_nTemplateNumber.
		/// </summary>
		[RServiceProperty("p_nTemplateNumber")]
		public int RuleNumber { get; set; }

	} //RValidationRuleDeleteService
	///<summary>
	/// Сервис базового вставления правил проверки
	/// </summary>
	[RServiceName("FINANCIALSHEMA.ValidationRule_Insert", AutoAddErrorParam = true)]
	internal class RValidationRuleInsertService : RValidationRuleDeleteService
	{
		[RServiceProperty("p_sMessage")]
		public string Message { get; set; }

		[RServiceProperty("p_sCondition")]
		public string Condition { get; set; }

		[RServiceProperty("p_nErrorLevel")]
		public int ErrorLevel { get; set; }

	} //RValidationRuleInsertService

	/// <summary>
	/// Inherits every parameter from the insert service and differs only in the procedure name, so
	/// a caller can hold either one in an insert-typed variable.
	/// </summary>
	[RServiceName("FINANCIALSHEMA.ValidationRule_Update", AutoAddErrorParam = true)]
	internal class RValidationRuleUpdateService : RValidationRuleInsertService
	{

	} //RValidationRuleUpdateService
}//QUARATOR.Business.Financial.Internal.Service
