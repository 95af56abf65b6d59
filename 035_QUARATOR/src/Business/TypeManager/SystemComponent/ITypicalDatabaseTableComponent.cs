/*
 * A typical system component that is a database table, which may be temporary.
 */
namespace QUARATOR.Business.TypeManager.SystemComponent
{
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Core.AdditionalInfo;

	public interface ITypicalDatabaseTableComponent : ITypicalSystemComponent
	{
		bool IsTemporary { get; }
	}
}
