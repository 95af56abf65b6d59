/*
 * Defines six menu and toolbar template kinds with explicit values 0 through 5, so each name keeps
 * a fixed number.
 */
namespace QUARATOR.Controls.Xaml.Selectors
{
    /// <summary>
    /// Тип шаблона, используемый MenuItemTemlateSelector/UserSettingsTemplateSelector
    /// </summary>
    public enum MenuItemsTemplate
    {
        ToolBarSeparatorTemplate = 0,
        ToolBarButtonTextTemplate = 1,
        ToolBarButtonTemplate = 2,
        ToolBarCombBoxTemplate = 3,
        ButtonWithMenuItems = 4,
        UserSettingForDataGrid = 5
    }
}
