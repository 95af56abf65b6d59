/*
 * Backs a currency filter in which each currency from
 * RCurrencyCollection.CurrencyServicingCollection, sorted by ShortName, is wrapped in a
 * CurrencyViewer with a check flag. Setting IsAll rebuilds the whole viewer list with every box
 * set to that value. Ticking a single box flows back through ViewerOnPropertyChanged, which
 * recomputes isAll as whether every box is checked. SelectedCurrencyCollection is derived from the
 * checked viewers on each read, so both paths raise its change notice. The constructor sets IsAll
 * to true, so the list starts fully checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

public class FilterByCurrency : RBaseObject
{
    private bool isAll;
    private CurrencyViewerCollection selectedCurrencyCollection;
    private CurrencyViewerCollection allCurrencyCollection;
    private IList<ICurrency> currencyServicingCollection;

    public FilterByCurrency()
    {
      // Goes through the setter, so the first viewer list is built here with every currency
      // checked.
      this.IsAll = true;
    }

    public bool IsAll
    {
      get
      {
        return this.isAll;
      }
      set
      {
        this.isAll = value;
        // Reads the new IsAll value, so each rebuilt viewer takes that state; the previous viewers
        // are replaced, not updated.
        this.AllCurrencyCollection = this.GetCurrencyViewerCollection(this.IsAll);
        this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<System.Func<bool>>) (() => this.IsAll));
        // Raised because the selection is derived from the check flags that were just reset.
        this.RaisePropertyChanged<CurrencyViewerCollection>((System.Linq.Expressions.Expression<System.Func<CurrencyViewerCollection>>) (() => this.SelectedCurrencyCollection));
      }
    }

    public CurrencyViewerCollection SelectedCurrencyCollection
    {
      get
      {
        // A fresh collection is built on every read, so the getter never returns what the setter
        // stored; it reflects the checked viewers at the moment of reading.
        this.selectedCurrencyCollection = new CurrencyViewerCollection();
        this.selectedCurrencyCollection.AddRange(
            this.AllCurrencyCollection.Where<CurrencyViewer>((Func<CurrencyViewer, bool>) (viewer => viewer.IsChecked)));
        return this.selectedCurrencyCollection;
      }
      set
      {
        this.selectedCurrencyCollection = value;
        this.RaisePropertyChanged<CurrencyViewerCollection>((System.Linq.Expressions.Expression<System.Func<CurrencyViewerCollection>>) (() => this.SelectedCurrencyCollection));
      }
    }

    public CurrencyViewerCollection AllCurrencyCollection
    {
      get
      {
        if (this.allCurrencyCollection == null)
        {
          this.allCurrencyCollection = this.GetCurrencyViewerCollection(true);
        }
        return this.allCurrencyCollection;
      }
      set
      {
        this.allCurrencyCollection = value;
        this.RaisePropertyChanged<CurrencyViewerCollection>((System.Linq.Expressions.Expression<System.Func<CurrencyViewerCollection>>) (() => this.AllCurrencyCollection));
      }
    }

    private void ViewerOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // Only check-flag changes affect the filter; other property notices from a viewer are
      // ignored.
      if (!(propertyChangedEventArgs.PropertyName == "IsChecked"))
      {
        return;
      }
      // Writes the field, not the property, because the setter would rebuild the list and
      // overwrite every box. Example: with three currencies all checked, unchecking one gives
      // false, and checking it again gives true.
      this.isAll = this.AllCurrencyCollection.All<CurrencyViewer>((Func<CurrencyViewer, bool>) (viewer => viewer.IsChecked));
      this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<System.Func<bool>>) (() => this.IsAll));
      this.RaisePropertyChanged<CurrencyViewerCollection>((System.Linq.Expressions.Expression<System.Func<CurrencyViewerCollection>>) (() => this.SelectedCurrencyCollection));
    }

    public IList<ICurrency> CurrencyServicingCollection
    {
      get
      {
        if (this.currencyServicingCollection == null)
        {
          // Built once on first read; later reads return the same sorted list until the setter
          // replaces it.
          this.currencyServicingCollection = ((IEnumerable<ICurrency>) RCurrencyCollection.CurrencyServicingCollection).OrderBy<ICurrency, string>(
              (Func<ICurrency, string>) (x => x.ShortName)).ToList<ICurrency>();
        }
        return this.currencyServicingCollection;
      }
      set
      {
        this.currencyServicingCollection = value;
        this.RaisePropertyChanged<IList<ICurrency>>((System.Linq.Expressions.Expression<System.Func<IList<ICurrency>>>) (() => this.CurrencyServicingCollection));
      }
    }

    public CurrencyViewerCollection GetCurrencyViewerCollection(bool status)
    { CurrencyViewerCollection currencyViewerCollection = new CurrencyViewerCollection();
        foreach (ICurrency currency in (IEnumerable<ICurrency>) this.CurrencyServicingCollection)
      {
        // IsChecked is set in the constructor before the handler is attached, so building the list
        // raises no filter updates.
        CurrencyViewer currencyViewer = new CurrencyViewer(currency, status);
        ((ObservableObject) currencyViewer).PropertyChanged += new PropertyChangedEventHandler(this.ViewerOnPropertyChanged);
        ((ICollection<CurrencyViewer>) currencyViewerCollection).Add(currencyViewer);
      }
      return currencyViewerCollection;
    }
}

public class CurrencyViewer : RBaseObject
{
    private ICurrency currency;
    private bool isChecked;

    public CurrencyViewer(ICurrency currency, bool isChecked)
    {
      this.Currency = currency;
      this.IsChecked = isChecked;
    }

    public ICurrency Currency
    {
      get
      {
        return currency;
      }
      set
      {
        currency = value;
        RaisePropertyChanged<ICurrency>((System.Linq.Expressions.Expression<System.Func<ICurrency>>) (() => Currency));
      }
    }

    /// <summary>
    /// Read from Currency each time; values assigned to it are discarded.
    /// </summary>
    public string CurrencyName
    {
      get
      {
        return Currency.Name;
      }
      set
      {
      }
    }

    public bool IsChecked
    {
      get
      {
        return isChecked;
      }
      set
      {
        isChecked = value;
        RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<System.Func<bool>>) (() => IsChecked));
      }
    }
}

public class CurrencyViewerCollection : RBaseObjectCollection<CurrencyViewer>
{
}
