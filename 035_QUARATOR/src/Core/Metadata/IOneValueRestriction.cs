namespace QUARATOR.Core.Metadata {

    /// <summary>
    /// A value restriction given by one value.
    /// </summary>
    public interface IOneValueRestriction : IValueRestriction {
    }
}
