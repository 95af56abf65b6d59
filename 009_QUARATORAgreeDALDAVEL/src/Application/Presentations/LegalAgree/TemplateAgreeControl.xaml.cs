using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using System.Windows.Automation.Peers;
using QUARATOR.ViewModel;
using QUARATOR.SpecialControl.Core;
using QUARATOR.CoreActivity.Core;
using QUARATOR.View;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
using QUARATOR.Business.Core;
using QUARATOR.BankProduct.DALDAVEL;
using QUARATOR.Interfaces.Core;
using QUARATOR.Business.Client;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// Логика взаимодействия для TemplateAgreeControl.xaml
    public partial class TemplateAgreeControl : RContentControl  
    {
    }
}
