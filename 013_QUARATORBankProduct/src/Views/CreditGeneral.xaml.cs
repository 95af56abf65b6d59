/*
 * Code-behind for a WPF content control based on RObservableContentControl; its constructor runs
 * the base constructor and then InitializeComponent, which loads the XAML markup and wires its
 * named elements.
 */
using System.Windows.Controls;
using System.Windows;
using QUARATOR.Utility;
using QUARATOR.View.Core;
using QUARATOR.View.FormsControls;
using QUARATOR.Core.ValidationRules;
using QUARATOR.View.Validation;
using QUARATOR.Util;
using QUARATOR.XamlControls;
using QUARATOR.Business.Metric;
using QUARATOR.Business.Financial;

namespace QUARATOR.BankProduct.Views
{
    public partial class CreditGeneral : RObservableContentControl
    {
        public CreditGeneral()
            : base()
        {
            InitializeComponent();
        }
    }
}
