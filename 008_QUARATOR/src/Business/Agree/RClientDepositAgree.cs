/*
 * Sets default values of a new deposit agreement with an individual from its bank product. The
 * base class's BankProduct property calls SetProduct after the product is loaded or assigned.
 * After the base defaults, this override sets the opening amount, then the minimum balance derived
 * from that amount, then the code of the next product.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Business.AccountManage;
using QUARATOR.Business.Agree;
using QUARATOR.Business.CalculateInterest;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Exceptions;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// предоставляет тип данных для таких бизнес-сущностей как Договор вклада с физ. лицом.
    /// </summary>
    [RLoadProcedure("Agreend.getAgreeCRS", ThisOnly = true, AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nAGID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    public class RClientDepositAgree : RDepositAgreeBase
    {
        public RClientDepositAgree(bool isNew = true)
            : base(isNew)
        {
        }

        public RClientDepositAgree(decimal ID)
            : base(ID)
        {
        }

        internal override void SetProduct()
        {

            base.SetProduct();

            if (_bankProdict != null && this.New)
            {
                // The opening amount is the larger of the minimum deposit and the minimum balance,
                // with null read as 0: 10000 and 5000 give 10000.
                Summ.Amount = Math.Max(_bankProdict.DepositProductPart.MinDepositAmount, _bankProdict.DepositProductPart.MinBallanceAmount ?? 0);
                    

                // This depends on Summ being set above: 10000 at 10% gives 1000, which is lifted
                // to a minimum balance of 5000.
                MinimumBalance.Amount = Math.Max((Summ.Amount ?? 0) * (_bankProdict.DepositProductPart.MaintenanceMarginRequirementPercentage ?? 0) / 100, _bankProdict.DepositProductPart.MinBallanceAmount ?? 0);



                // инициализация пролонгируемого продукта - по дефолту 
                if ((_bankProdict.DepositProductPart.ProlongMaxCount??0) == 0)
                {
                    // With no prolongation count, the renew product's ID is used if it differs
                    // from this product, otherwise this product's ID; a positive count keeps this
                    // product.
                    if (_bankProdict.DepositProductPart.RenewProduct != null)
                    {
                        if (_bankProdict.DepositProductPart.RenewProduct.ID != this.BankProduct.ID)
                            this.AgreementProductNextCode = _bankProdict.DepositProductPart.RenewProduct.ID;
                        else
                            this.AgreementProductNextCode = _bankProdict.ID;
                    }
                    else
                    {
                        this.AgreementProductNextCode = 0;
                    }
                }
                else
                    this.AgreementProductNextCode = _bankProdict.ID;
            }
        }

    }
}
