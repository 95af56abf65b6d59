/*
 * Describes a system component in a graph: the compound component it belongs to, its
 * subcomponents, the components it depends on and those that use it, with standard and mandatory
 * flags, and a method that returns its dependency links within a given pool of components.
 */
namespace QUARATOR.Business.TypeManager.SystemComponent
{
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Core.AdditionalInfo;

	public interface ITypicalSystemComponent : IObject, IObjectReference, IDynamicTypeDescriptor, IXmlSerialaze, IName
	{
		string Description { get; }
		ITypicalSystemComponent CompoundComponent { get; }
		ITypicalSystemComponentCollection SubComponents { get; }
		ITypicalSystemComponentCollection DependsOnComponents { get; }
		ITypicalSystemComponentCollection UsedByComponents { get; }
		bool IsStandard { get; }
		bool IsMandatory { get; }

		ITypicalSystemComponentLinkCollection GetDependsOnLinks(System.Collections.Generic.ICollection<ITypicalSystemComponent> componentsPool);
	}
}
