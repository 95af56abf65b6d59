namespace QUARATOR.Business.Financial
{
	/// <summary>
	/// Менеджер типовых документов.
	/// </summary>
	public interface ITypicalOperationDocumentManager
	{
		/// <summary>
		/// Пустые типовые операции.
		/// </summary>
		ITypicalOperationDocument Empty { get; }

		/// <summary>
		/// Возвращает типовую операцию по идентификатору. Предполагается использование банковской коллекции типовых операций. Для не банковских типовых операций используется конструктор класса.
		/// </summary>
		ITypicalOperationDocument GetTypicalOperationDocument(decimal nIDTP);
	}
}
