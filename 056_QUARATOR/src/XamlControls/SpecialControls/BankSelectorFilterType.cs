/*
 * Lists the two dictionary kinds a bank selector filter uses, as uint values 1 and 2.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Model;
using Microsoft.Win32;

namespace QUARATOR.XamlControls.SpecialControls
{
    public enum  BankSelectorFilterType : uint
    {
        BIKDictinary = 1,
        SWIFTDictinary = 2
    }
}
