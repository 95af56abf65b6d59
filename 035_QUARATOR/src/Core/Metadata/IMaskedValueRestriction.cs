/*
 * Single-value restriction that exposes an input mask string.
 */
namespace QUARATOR.Core.Metadata {
	public interface IMaskedValueRestriction : IOneValueRestriction{
	 	string InputMask { get;}
	}
}
