/*
 * Implements the dummy contract; each operation returns a new envelope with no script state or
 * objects set.
 */
using System.ServiceModel;


namespace QUARATOR.Serialization
{
	/// <summary>
	/// Сервисный контракт.
	/// </summary>
	public class DummyServiceContract : IDummyContract
	{
		public SaveEnvelope getSaveEnvelope()
		{
			return new SaveEnvelope();
		}

		public DeleteEnvelope getDeleteEnvelope()
		{
			return new DeleteEnvelope();
		}
	}
}
