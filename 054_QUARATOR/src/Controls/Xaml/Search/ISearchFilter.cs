/*
 * Contract for a named filter whose FilterMetod takes any object and returns a bool.
 */
namespace QUARATOR.Controls.Xaml.Search
{
    using System;
    using System.Windows.Controls;
    using QUARATOR.ViewModel.Core;

    public interface ISearchFilter
    {
        string Name { get; }
        bool FilterMetod(Object obj);
    }
}
