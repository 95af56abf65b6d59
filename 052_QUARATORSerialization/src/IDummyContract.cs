/*
 * Declares a WCF service contract whose two operations return the save and delete envelopes,
 * exposing both types in its metadata.
 */
using System.ServiceModel;


namespace QUARATOR.Serialization
{
	[ServiceContract(Namespace = "http://vendor.example/xsd/contracts/dummy")]
	public interface IDummyContract
	{
		/// <summary>
		/// Черновой вариант запроса
		/// </summary>
		/// <returns></returns>
		[OperationContract]
		SaveEnvelope getSaveEnvelope();

		[OperationContract]
		DeleteEnvelope getDeleteEnvelope();
	}
}
