/*
 * Wraps one credit-line tranche-schedule entry for editing. Its properties read from and write
 * through to the wrapped object and raise change notifications. It also checks that the planned
 * amount is positive. Every wrapper built for the same agreement can hold the same subproduct
 * collection instance, which it keeps by reference. Equality is delegated to the wrapped tranche.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
  public class _rTranshGraphWrapper
    : RBaseObject
  {
    public _rTranshGraphWrapper(RTranshGraphForCreditLineAgree creditLineTranshGraphic, bool createFromInterface, ObservableCollection<RProductBase> subProducts)
    {
      TranshGraphic = creditLineTranshGraphic;
      CreateFromInterface = createFromInterface;
      // The collection reference is kept as is, so changes made elsewhere appear in SubProducts.
      _subProducts = subProducts;
    }


    ObservableCollection<RProductBase> _subProducts;
    RProductBase _subProduct;


    /// <summary>
    /// Транш по этапам выдачи кредитной линии
    /// </summary>
    public RTranshGraphForCreditLineAgree TranshGraphic { get; private set; }


    public bool CreateFromInterface { get; private set; }


    /// <summary>
    /// Планируемая сумма выдачи для транша
    /// </summary>
    [RValidateProperty]
    public decimal PlanedTranshSumm
    {
      get 
      {
        // A missing sum or amount reads as 0, which the validation below then reports.
        if (TranshGraphic.TranshSum != null && TranshGraphic.TranshSum.Amount != null)
          return (decimal)TranshGraphic.TranshSum.Amount; 
        else
          return 0; 
      }
      set
      {
        // The input is divided by the agreement currency's CRCF before storing, e.g. 1000 with
        // CRCF 100 stores 10; a CRCF of zero throws DivideByZeroException.
        TranshGraphic.TranshSumm = value / TranshGraphic.BaseAgree.AgreeCurrency.CRCF;
        RaisePropertyChanged<decimal>(() => PlanedTranshSumm);
      }
    }


    /// <summary>
    /// Дата окончания выдачи суммы транша
    /// </summary>
    public DateTime? EndDate
    {
      get { return TranshGraphic.EndDate; }
    }


    /// <summary>
    /// Дата начала выдачи суммы транша
    /// </summary>
    public DateTime? EffectiveDate
    {
      get { return TranshGraphic.DateEffective; }
      set
      {
        TranshGraphic.DateEffective = value;
        RaisePropertyChanged<DateTime?>(() => EffectiveDate);
      }
    }


    /// <summary>
    /// Список возможных подпродуктов КЛ
    /// </summary>
    public ObservableCollection<RProductBase> SubProducts { get { return _subProducts; } }


    public RProductBase SubProduct
    {
      get { return TranshGraphic.SubProduct; }
      set 
      {
        // A null selection clears the product code; otherwise the subproduct's ID is stored, and
        // the getter reads SubProduct back from the wrapped tranche.
        if (value == null)
          TranshGraphic.ProductCode = null;
        else
          TranshGraphic.ProductCode = value.ID; 
        RaisePropertyChanged<RProductBase>(() => SubProduct);
      }
    }


    protected override IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      IErrorCollection Errors = base.VirtCheckValue(propName, propValue);
      switch (propName)
      {
        case "PlanedTranshSumm":
          // Zero or negative amounts, including the 0 returned for a missing sum, add an error.
          if (PlanedTranshSumm <= 0)
            Errors.Add(new RError("TEXT", "Не задана планируемая сумма выдачи для транша"));
          break;
        default:
          break;
      }
      return Errors;
    }


    public override bool Equals(object obj)
    {
      _rTranshGraphWrapper W = obj as _rTranshGraphWrapper;
      if (W == null)
        return false;
      // Two wrappers are equal when their wrapped tranches are equal; anything that is not a
      // wrapper is unequal.
      return TranshGraphic.Equals(W.TranshGraphic);
    }
  }
}
