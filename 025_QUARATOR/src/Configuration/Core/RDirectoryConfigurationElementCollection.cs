/*
 * Maps repeated "directory" entries of a configuration section to RDirectoryConfigurationElement
 * objects, keyed by each element's Name, and offers lookup by position or by name plus adding
 * entries in code.
 */
using System.Configuration;

namespace QUARATOR.Configuration.Core
{
    [ConfigurationCollection(typeof(RDirectoryConfigurationElement))]
    public class RDirectoryConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new RDirectoryConfigurationElement();
        }
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means entries are written directly as "directory" elements rather than
                // through add, remove and clear tags.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }
        protected override string ElementName
        {
            get { return "directory"; }
        }
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Name is the key that the string indexer matches against.
            return ((RDirectoryConfigurationElement)element).Name;
        }
        public new RDirectoryConfigurationElement this[int index]
        {
            get
            {
                return (RDirectoryConfigurationElement)BaseGet(index);
            }
        }
        new public RDirectoryConfigurationElement this[string key]
        {
            // BaseGet returns null when no element has this key, so callers should check before
            // use.
            get { return (RDirectoryConfigurationElement)BaseGet(key); }
        }
        public void Add(RDirectoryConfigurationElement dirElem)
        {
            BaseAdd(dirElem);
        }

    }
}
