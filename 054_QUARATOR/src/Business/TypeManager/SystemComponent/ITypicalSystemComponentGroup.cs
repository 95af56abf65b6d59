namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа типовых объектов системы: компонент, составные части которого - другие
    /// компоненты (SubComponents).
    /// </summary>
    public interface ITypicalSystemComponentGroup : ITypicalSystemComponent
    {
    }
}
