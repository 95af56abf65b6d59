namespace QUARATOR.TypeManager.Report
{
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Тип определения значений колонки для получения валидных значений колонки
    /// </summary>
    public enum RSetOfValuesType
    {
        /// <summary>
        /// Стандартный запрос
        /// </summary>
        [DisplayString("Стандартный запрос")]
        standart,

        /// <summary>
        /// Набор возможных значений колонки отчета
        /// </summary>
        [DisplayString("Набор возможных значений колонки отчета")]
        ReportColumnPossibleValues,
    }

    /// <summary>
    /// Column control kind emitted into the report XAML.
    /// </summary>
    public enum ColumnXamlType
    {
        TextBoxColumn,
        CheckBoxColumn,
        ComboBoxColumn,
    }

    /// <summary>
    /// Container element that groups report controls; None means no grouping container.
    /// </summary>
    public enum GroupControlName
    {
        None,
        StackPanel,
        Grid,
        TabItem,
        TabControl,
        GroupBox,
    }
}
