using System.Windows;
using System.Windows.Input;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Routed commands shared by the forms (editing and form settings) and the helper that binds
    /// a command's handlers to a form.
    /// </summary>
    public static class QUARATORCommands
    {
        public static readonly RoutedUICommand Add = new RoutedUICommand("Добавить", "Add", typeof(QUARATORCommands));
        public static readonly RoutedUICommand Save = new RoutedUICommand("Сохранить", "Save", typeof(QUARATORCommands));
        public static readonly RoutedUICommand Delete = new RoutedUICommand("Удалить", "Delete", typeof(QUARATORCommands));
        public static readonly RoutedUICommand Cancel = new RoutedUICommand("Отмена", "Cancel", typeof(QUARATORCommands));

        public static readonly RoutedUICommand SaveSetting = new RoutedUICommand("Сохранить настройку", "SaveSetting", typeof(QUARATORCommands));
        public static readonly RoutedUICommand SettingChanged = new RoutedUICommand("Настройка изменена", "SettingChanged", typeof(QUARATORCommands));
        public static readonly RoutedUICommand ApplySetting = new RoutedUICommand("Применить настройку", "ApplySetting", typeof(QUARATORCommands));
        public static readonly RoutedUICommand ShowSettingDialog = new RoutedUICommand("Настройки", "ShowSettingDialog", typeof(QUARATORCommands));
        public static readonly RoutedUICommand ResetSetting = new RoutedUICommand("Сбросить настройку", "ResetSetting", typeof(QUARATORCommands));

        /// <summary>
        /// Binds the command to the element; with no canExecute handler the command is always enabled.
        /// </summary>
        public static void AddCommand(UIElement element, ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBinding binding = canExecute == null
                ? new CommandBinding(command, executed)
                : new CommandBinding(command, executed, canExecute);
            element.CommandBindings.Add(binding);
        }
    }
}
