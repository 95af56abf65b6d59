using System.Windows.Data;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Описание привязки элемента формы отчета: the path that a binding of the form reads.
    /// </summary>
    public class RBindingDescr
    {
        public RBindingDescr(BindingExpression bindingExpression)
        {
            Binding binding = bindingExpression.ParentBinding;
            BidingPath = binding.Path != null ? binding.Path.Path : string.Empty;
        }

        /// <summary>
        /// Путь привязки
        /// </summary>
        public string BidingPath { get; private set; }
    }
}
