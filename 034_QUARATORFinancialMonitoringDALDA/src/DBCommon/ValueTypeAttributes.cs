using System;

namespace QUARATOR.DBCommon
{
    /// <summary>
    /// Marks a view model property that holds a date.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DateTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a view model property that holds a money amount.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CurrencyTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a view model property that holds a currency; CurrencyTypes lists the kinds of
    /// currency it may take.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class EquivalentCurrencyTypeAttribute : Attribute
    {
        public EquivalentCurrencyTypeAttribute(int[] currencyTypes)
        {
            CurrencyTypes = currencyTypes;
        }

        public int[] CurrencyTypes { get; private set; }
    }
}
