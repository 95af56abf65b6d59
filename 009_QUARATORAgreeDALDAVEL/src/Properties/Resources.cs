namespace QUARATOR.Agree.DALDAVEL.Properties
{
    /// <summary>
    /// Texts of the agreement screens that attributes name, so they are constants.
    /// </summary>
    internal static class Resources
    {
        public const string Activity_MOP_Schema_AName = "Редактирование схемы";

        public const string Activity_MOP_Schema_Description = "Операция вызова интерфейса редактирования схем расчёта дат выполнения регламентных работ";
    }
}
