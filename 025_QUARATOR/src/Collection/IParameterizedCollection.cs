using QUARATOR.Collection.Builder;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Collection that can be read through a report: with parameters enabled, its rows come from
	/// the report's query with the values of the report's parameters.
	/// </summary>
	public interface IParameterizedCollection
	{
		/// <summary>
		/// True when the collection is built on a report and reads through it.
		/// </summary>
		bool IsParametersEnabled { get; }

		/// <summary>
		/// Parameters of the report's query; null while parameters are not enabled.
		/// </summary>
		CydaLixParameterCollection Parameters { get; }
	}
}
