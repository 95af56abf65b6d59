/*
 * Declares a form class whose parameterless constructor only calls the RXAMLFixedForm base
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
namespace QUARATOR.Controls.Xaml
{
    public class NewSettingDialogForm_g : RXAMLFixedForm
    {
        public NewSettingDialogForm_g()
            : base()
        {
        }
    }
}
