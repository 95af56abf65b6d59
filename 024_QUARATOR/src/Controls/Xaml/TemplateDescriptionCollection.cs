using System;
using System.Collections.Generic;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// The descriptions of a tree's data templates, one per type. An object takes the description
    /// of its own type or, failing that, of its nearest base type, as a data template would apply.
    /// </summary>
    public class TemplateDescriptionCollection : List<TemplateBindingDescr>
    {
        /// <summary>
        /// True when the type already has a description (the first one found wins) or is null
        /// (a template without a data type is not described); hasFindedType tells whether a
        /// description of the type itself was found.
        /// </summary>
        public bool ExistType(Type type, out bool hasFindedType)
        {
            hasFindedType = type != null && Exists(d => d.TargetType == type);
            return type == null || hasFindedType;
        }

        /// <summary>
        /// The description for objects of the type, or null.
        /// </summary>
        public TemplateBindingDescr Get(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                TemplateBindingDescr description = Find(d => d.TargetType == t);
                if (description != null)
                    return description;
            }
            return null;
        }

        /// <summary>
        /// The path of the children of objects of the type, or null when their template is not
        /// hierarchical.
        /// </summary>
        public string GetItemSourcePath(Type type)
        {
            TemplateBindingDescr description = Get(type);
            return description == null ? null : description.ItemSourcePath;
        }
    }
}
