/*
 * Option enums for the filter controls: how numbers are entered, whether a filter is shown, which
 * scroll bar style is used, and how a collection is filled or opened.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.DataAccess;
using QUARATOR.Dll.Model.Data;
using QUARATOR.Dll.DataWork;
using QUARATOR.Dll.Common.Data;
using QUARATOR.Dll.Common;

namespace QUARATOR.Controls.Xaml
{
    public enum NumberAttachedMode
    {
        None,
        IntegerT,
        DecimalT,
        IntegerList,
        DecimalList
    }
    public enum FilterBehavior
    {
        Show = 0,
        DoNotShow
    }

    public enum DataGridViewScrollBarMode
    {
        /// <summary>
        /// Light and EnableWithoutBindingOnConnectedDataSource share one underlying value, so the
        /// two compare equal.
        /// </summary>
        Normal,
        Light,
        /// <summary>The light scroll bar under the name the remote-session set-up uses.</summary>
        EnableWithoutBindingOnConnectedDataSource = Light
    }

    public enum CollectionBehavior
    {
        ShowFilterBeforeFull,
        Fill,
        DoNotFill,
        LoadOnlyChangedParamaters,
        MainWindow,
        PopupWindow
    }
}
