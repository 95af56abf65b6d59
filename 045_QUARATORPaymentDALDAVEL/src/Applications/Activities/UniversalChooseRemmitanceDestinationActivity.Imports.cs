using System.Windows;

using QUARATOR.Core;
using QUARATOR.Controls;
using QUARATOR.Business.External_System;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Business.BankTopology;
using QUARATOR.Activity.Core;
using QUARATOR.External_System;
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Money;
using QUARATOR.Business.Address;
using QUARATOR.Core_Properties.Macros;
using QUARATOR.Collection;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.LegalPayment;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public partial class UniversalChooseRemmitanceDestinationActivity
    {
    }
}
