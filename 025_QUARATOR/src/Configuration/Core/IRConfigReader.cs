/*
 * Contract for reading application settings by group and for naming the local configuration file;
 * the report and common getters return RApplicationDirectoriesSection, the same type as the
 * directories getter.
 */
namespace QUARATOR.Configuration.Core
{
    /// <summary>
    /// Чтение групп настроек приложения
    /// </summary>
    public interface IRConfigReader
    {
        string LocalConfigFileName { get; set; }

        RConnectionParametersSection GetConnectionParametersSection();

        RApplicationDirectoriesSection GetApplicationDirectoriesSection();

        RApplicationDirectoriesSection GetReportSection();

        RApplicationDirectoriesSection GetCommonSection();

        RProtocolSection GetProtocolSection();
    }
}
