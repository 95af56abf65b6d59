/*
 * Three levels, All, Warning and Error, take the default values 0, 1 and 2.
 */
using System.Windows;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Converter
{
    public enum RErrorLavel
    {
        All,
        Warning,
        Error
    }
}
