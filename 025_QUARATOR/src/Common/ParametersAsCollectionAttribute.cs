/*
 * Marks a method with one flag, AsCollection, which can be read back through a get-only property.
 * The attribute applies only to methods, is not inherited and is marked obsolete.
 */
using System;

namespace QUARATOR.Common
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    [Obsolete]
    public sealed class ParametersAsCollectionAttribute : Attribute
    {
        private bool m_bAsCollection;
        public ParametersAsCollectionAttribute(bool bAsCollection)
        {
            m_bAsCollection = bAsCollection;
        }

        public bool AsCollection
        {
            get { return m_bAsCollection; }
        }
    }
}
