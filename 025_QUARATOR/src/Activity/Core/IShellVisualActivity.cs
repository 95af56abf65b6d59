namespace QUARATOR.Activity.Core
{
    /// <summary>
    /// Деятельность-оболочка (главное окно), под которой запускаются деятельности операций
    /// </summary>
    public interface IShellVisualActivity : IVisualActivity
    {
    }
}
