using System.Windows;
using System.Windows.Markup;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core {
    /// <summary>
    /// Временный класс отображения, необходимый для работы ConcreteSelector
    /// и для выполнения команд без открытия формы.
    /// </summary>
    internal class RStubView : RBaseView {
        /// <summary>
        /// A view with no visual content, used where a view object is required but no form is
        /// opened.
        /// </summary>
        internal RStubView() {
        }
    }
}
