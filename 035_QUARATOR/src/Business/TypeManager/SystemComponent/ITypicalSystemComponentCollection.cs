/*
 * A component collection whose FindByName hides the base lookup so that it returns a typed
 * component.
 */
namespace QUARATOR.Business.TypeManager.SystemComponent
{
	using QUARATOR.Collection;

	public interface ITypicalSystemComponentCollection : IRCollection<ITypicalSystemComponent>
	{
		new ITypicalSystemComponent FindByName(string componentName);
	}	
}
