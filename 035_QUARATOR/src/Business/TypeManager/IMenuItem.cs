/*
 * Describes a menu entry for display, including an arbitrary parameter object and child entries,
 * so items form a tree.
 */
namespace QUARATOR.Business.TypeManager
{
    using System.Collections.Generic;

    public interface IMenuItem
    {
        string HotKey { get; }

        string Header { get; }

        string ImageName { get; }

        object ParamObject { get; }

        bool Enabled { get; }

        bool Separator { get; }

        string ToolTip { get; }

        List<IMenuItem> ChildrenItems { get; }
    }
}
