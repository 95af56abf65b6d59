/*
 * Deposit overdraft agreement that builds on the client credit agreement, with its own create and
 * modify adapters and amounts filled from the deposit part of the product. The base VirtSave calls
 * these Create and Modify overrides, so the rest of the save order is unchanged.
 */
using System;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Agree.Services;
using QUARATOR.Money;
using QUARATOR.Legal.Services;
using QUARATOR.BankProduct.Services;
using QUARATOR.Financial.Services;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankProduct;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Agree
{
    public class RDepositOverdraftAgree : RClientCreditAgree
    {
        /// <summary>
        /// Конструктор класса ДЕПОЗИТНЫЙ ДОГОВОР О ПРЕДОСТАВЛЕНИИ ОВЕРДРАФТА
        /// </summary>
        /// <param name="isNew">Признак того, что договор новый</param>
        public RDepositOverdraftAgree(bool isNew = true)
            : base(isNew)
        {
        }

        /// <summary>
        /// Конструктор класса ДЕПОЗИТНЫЙ ДОГОВОР О ПРЕДОСТАВЛЕНИИ ОВЕРДРАФТА по его уникальному идентификатору в БД
        /// </summary>
        public RDepositOverdraftAgree(decimal iD) : base(iD) { }

        public override void Create(IRSaveProvider pConnection, bool CreateSubObj)
        {
            // Stamps the current user as operator before the insert, and ID is set only when
            // Execute succeeds.
            this.OperatorID = QUARATOR.Common.REnvironment.Current.User.ID;

            var createDepositOverdraftAgreeAdapter = new CreateDepositOverdraftAgreeAdapter(
                    this,
                    pConnection
                )
            {
                CreateSubObj = CreateSubObj ? 1 : 0
            };

            try
            {
                createDepositOverdraftAgreeAdapter.Execute(pConnection);
                this.ID = (Decimal)(int)createDepositOverdraftAgreeAdapter.ID;
            }
            catch (RDBSavedException ex)
            {
                // A database save failure becomes a plain Exception whose message joins every
                // error text, each followed by a newline; errors A and B give "A\nB\n". Other
                // exception types pass through unchanged.
                String str = "";
                foreach (IError error in ex.ErrorCollection)
                {
                    str += error.Text + "\n";
                }
                throw new Exception(str);
            }
        }

        protected override void Modify(IRSaveProvider pConnection)
        {
            // Unlike the base Modify, this leaves ID as it is instead of reading it back from the
            // adapter.
            var modifyDepositOverdraftAgreeAdapter = new ModifyDepositOverdraftAgreeAdapter(this, pConnection);

            modifyDepositOverdraftAgreeAdapter.Execute(pConnection);
        }

        internal override void SetProduct()
        {
            base.SetProduct();
            if (_bankProdict != null && New)
            {
                // Runs after the base product handling, only for new agreements. Summ becomes the
                // larger of the minimum deposit and the minimum balance, with a null balance
                // counting as 0. MinimumBalance becomes the larger of Summ times the margin
                // percentage over 100 and the minimum balance. For example, a deposit of 1000, a
                // balance of 500 and 10% give Summ 1000 and MinimumBalance max(100, 500) = 500.
                Summ.Amount = Math.Max(_bankProdict.DepositProductPart.MinDepositAmount, _bankProdict.DepositProductPart.MinBallanceAmount ?? 0);
                MinimumBalance.Amount = Math.Max((Summ.Amount ?? 0) * (_bankProdict.DepositProductPart.MaintenanceMarginRequirementPercentage ?? 0) / 100M, _bankProdict.DepositProductPart.MinBallanceAmount ?? 0);
                // When no prolongations are allowed (null or 0), the next product is the renewal
                // product if it differs from the current one, otherwise the current product, and 0
                // when there is no renewal product. When prolongations are allowed, the next
                // product is the current product.
                if ((_bankProdict.DepositProductPart.ProlongMaxCount ?? 0) == 0)
                {
                    if (_bankProdict.DepositProductPart.RenewProduct != null)
                    {
                        if (_bankProdict.DepositProductPart.RenewProduct.ID != this.BankProduct.ID)
                            AgreementProductNextCode = _bankProdict.DepositProductPart.RenewProduct.ID;
                        else
                            AgreementProductNextCode = _bankProdict.ID;
                    }
                    else
                        AgreementProductNextCode = 0;
                }
                else
                    AgreementProductNextCode = _bankProdict.ID;


            }
        }
    }
}
