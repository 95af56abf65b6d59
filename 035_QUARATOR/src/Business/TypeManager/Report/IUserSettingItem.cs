/*
 * A named user setting with a default flag and a presentation string.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public interface IUserSettingItem
    {
        bool Default { get; set; }
        string Name { get; set; }
        string PersentationValue { get; }
    }
}
