/*
 * Describes a typical menu as an object that holds a list of its child menu items.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager
{
    public interface ITypicalMenu : IObject
    {
        List<IMenuItem> ChildrenItems { get; }
    }
}
