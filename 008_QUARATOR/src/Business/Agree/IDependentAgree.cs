using QUARATOR.Business.Core;
using QUARATOR.Business.Client.ErrorAgree;
using QUARATOR.Business.Agree.Service;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Business.Customer.Errand;
using QUARATOR.Business.Bank;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Agree.LegalAgree.PortfolioAgree;
using QUARATOR.Collection;
using QUARATOR.Business.Agree.BankingDevice;
using QUARATOR.BankProduct;
using QUARATOR.Business.Agree.CategoryAccessPlan;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankProduct.BoundaryPackage.Deposit;
using QUARATOR.BankProduct.Boundary;
using QUARATOR.BankProduct.Boundary.Deposit;
using QUARATOR.BankProduct.Boundary.Deposit.Interface;
using QUARATOR.BankProduct.BoundaryPackage.Contract;
using QUARATOR.BankProduct.Boundary.Contract;
using QUARATOR.BankProduct.BoundaryPackage.CustomerDevice;
using QUARATOR.BankProduct.Boundary.CustomerDevice;
using QUARATOR.BankProduct.BoundaryPackage.PledgeContract;

namespace QUARATOR.Business.Agree
    {
    /// <summary>
    /// Интерфейс с расширением договора
    /// </summary>
    public interface IDependentAgree
        {
        /// <summary>
        /// Базовый договор банка
        /// </summary>
        RBaseAgree BaseAgree { get; }

        /// <summary>
        /// Вид банковского обслуживания
        /// </summary>
        decimal BankingAccomodationType { get; set; }

        /// <summary>
        /// Код банковского продукта
        /// </summary>
        decimal ProductCode { get; set; }

        /// <summary>
        /// Банковский продукт договора
        /// </summary>
        QUARATOR.BankProduct.Product.RProductBase BankProduct { get; }
        }
    }
