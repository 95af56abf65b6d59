using System.Windows;
using System.Windows.Markup;
using QUARATOR.ViewModel.Core;
using System.ComponentModel;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Представляет контроллируемое окно с данными в приложении.
    /// </summary>
    public interface IView : INotifyPropertyChanged
    {
        /// <summary>
        /// Closes this view
        /// </summary>
        void Close();

        void Show();

        void Hide();

        /// <summary>
        /// Typed as IViewModel rather than object, so a view can only be bound to a view model.
        /// </summary>
        IViewModel DataContext { get; set; }

        /// <summary>
        /// Gets or sets ViewContainer which contain this view
        /// </summary>
        IAddChild ViewContainer { set; get; }

        void Activate();

        /// <summary>
        /// While true the view shows its busy state with LongActionText as the message.
        /// </summary>
        bool IsLongAction { set; get; }

        string LongActionText { set; get; }

        /// <summary>
        /// Get-only; a caller can read how the window sizes itself but cannot change it.
        /// </summary>
        SizeToContent SizeToContent { get; }

        /// <summary>Возвращает XAML текст представления</summary>
        string GetXAML();
    }
}
