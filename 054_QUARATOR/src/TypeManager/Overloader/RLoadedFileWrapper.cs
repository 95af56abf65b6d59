/*
 * Reads an import file into XML and splits it into RLoadedItem entries. The XmlNode property loads
 * lazily: it parses a file ending in XML directly, or a ZIP archive whose entries are each XML.
 * Any failure is recorded as a data error under the key XmlNode instead of being thrown.
 * ItemCollection then picks items out of that XML by one of three layouts. The static
 * InfoCollection and XPath are built once from RObjectStandardTypes and shared by all instances;
 * they tell ItemCollection which element names are objects and what type id each has.
 * RLoadedItemCollection links every item put into it back to its owning wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using System.Xml;
using System.ComponentModel;
using QUARATOR.Core;
using System.Data.SqlClient;
using Ionic.Zip;
using System.Windows;
using QUARATOR.Protocol.Core;
using QUARATOR.Core.Log;
using System.IO;
using System.IO.Compression;
using ZipFile = Ionic.Zip.ZipFile;

namespace QUARATOR.TypeManager.Overloader
{
    #region class LoadFileWrapper
    public class RLoadedFileWrapper : RBusinessObject
    {
        /// <summary>
        /// Cached list of (type id, enum name, XPath) tuples, built on first use, shared by every
        /// instance and never rebuilt.
        /// </summary>
        private static List<Tuple<Int64, string, string>> _infoCollection;
        internal static string XPath
        {
            get
            {
                if (_xPath == null)
                {
                    StringBuilder xPath = new StringBuilder();
                    foreach (Tuple<Int64, string, string> item in InfoCollection)
                    {
                        if (xPath.Length > 0)
                        {
                            xPath.Append("|");
                        }
                        xPath.Append(item.Item3);
                    }
                    _xPath = xPath.ToString();
                }
                return _xPath;
            }
        }
        static List<Tuple<Int64, string, string>> InfoCollection
        {
            get
            {
                if (_infoCollection == null)
                {
                    _infoCollection = new List<Tuple<long, string, string>>();
                    foreach (var typ in Enum.GetValues(typeof(RObjectStandardTypes)))
                    {
                        Int64 intTypeId = Convert.ToInt64(typ);
                        // Enum values below 3 and the value 700 get no entry.
                        if (intTypeId >= 3 && intTypeId != 700)
                        {
                            // A failure while building one entry is swallowed, so only that entry
                            // is missing.
                            try
                            {
                                // The XPath chosen here decides what counts as an object. By
                                // default it is an element of that name with a Name child; for 154
                                // and 616 it needs a Name attribute; for 102 and 103 either form
                                // matches; 155 gets no entry. Because typ is boxed, concatenating
                                // it yields the enum member name, which ItemCollection later
                                // compares with node.Name.
                                switch (intTypeId)
                                {
                                    case 154:
                                    case 616:
                                        {
                                            _infoCollection.Add(
                                                new Tuple<Int64, string, string>(Convert.ToInt64(typ), ((RObjectStandardTypes)typ).ToString(), "//" + typ + "[@Name]"));
                                            break;
                                        }
                                    case 102:
                                    case 103:
                                        {
                                            _infoCollection.Add(
                                                new Tuple<Int64, string, string>(Convert.ToInt64(typ), ((RObjectStandardTypes)typ).ToString(), "//" + typ + "[Name]|//" + typ + "[@Name]"));
                                            break;
                                        }
                                    case 155:
                                        {
                                            break;
                                        }
                                    default:
                                        {
                                            _infoCollection.Add(
                                                new Tuple<Int64, string, string>(intTypeId, ((RObjectStandardTypes)typ).ToString(), "//" + typ + "[Name]"));
                                            break;
                                        }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }



                }
                return _infoCollection;
            }
        }

        string _fileName;
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }
        public RLoader Loader { get; internal set; }
        /// <summary>
        /// Returns the combined error text of the object's IDataErrorInfo implementation, which
        /// AddError in the XmlNode getter feeds.
        /// </summary>
        public string Error
        {
            get
            {
                return DataErrorInfo.Error;
            }
        }
        IDataErrorInfo _dei;
        /// <summary>
        /// Casts this to IDataErrorInfo once and caches it, so the interface's members, including
        /// the indexer, can be called on the object itself.
        /// </summary>
        private IDataErrorInfo DataErrorInfo
        {
            get
            {
                if (_dei == null)
                {
                    _dei = this;
                }
                return _dei;
            }
        }

        XmlNode _xmlNode;
        static string _xPath;

        public XmlNode XmlNode
        {
            get
            {
                // Loading is tried only while nothing is cached and no error is stored under
                // XmlNode. After one failed attempt, the getter returns null without touching the
                // file again.
                if (_xmlNode == null && string.IsNullOrEmpty(DataErrorInfo["XmlNode"]))
                {
                    //Если не zip-файл
                    if (FileName.EndsWith("XML", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            XmlDocument getDoc = new XmlDocument();
                            // A null resolver stops external DTDs and entities referenced by the
                            // file from being fetched.
                            getDoc.XmlResolver = null;
                            getDoc.Load(FileName);
                            _xmlNode = getDoc.DocumentElement;
                        }
                        catch (Exception ex)
                        {
                            AddError("XmlNode", ex.Message);
                        }
                    }
                    // The two extension checks are independent; a name ending in neither XML nor
                    // ZIP leaves the node null with no error recorded.
                    if (FileName.EndsWith("ZIP", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Если zip-файл
                        try
                        {
                            if (ZipFile.IsZipFile(FileName))
                            {
                                // Each archive entry is parsed as its own XML document and copied
                                // under a new Item element, so two entries become
                                // <root><Item>…</Item><Item>…</Item></root>. One entry that fails
                                // to parse sends the whole archive to the catch, and no node is
                                // kept.
                                XmlDocument getDoc = new XmlDocument();
                                getDoc.LoadXml("<root/>");
                                ZipFile zipFile = ZipFile.Read(FileName);
                                foreach (ZipEntry e in zipFile)
                                {
                                    Ionic.Crc.CrcCalculatorStream s = e.OpenReader();
                                    XmlNode itemNode = XMLHelper.CreateXmlNode(getDoc.DocumentElement, "Item");
                                    var sr = new StreamReader(s);
                                    string contt = sr.ReadToEnd();
                                    XmlDocument bufDoc = new XmlDocument();
                                    bufDoc.XmlResolver = null;
                                    bufDoc.LoadXml(contt);
                                    itemNode.InnerXml = bufDoc.DocumentElement.OuterXml;
                                    sr.Close();
                                    s.Close();
                                }
                                zipFile.Dispose();
                                _xmlNode = getDoc.DocumentElement;
                            }
                            else
                            {
                                AddError("XmlNode", FileName + " Поврежден формат");
                            }
                        }
                        catch (Exception ex)
                        {
                            AddError("XmlNode", ex.Message);
                        }
                    }
                }
                return _xmlNode;
            }
            set
            {
                _xmlNode = value;
            }
        }

        RLoadedItemCollection _itemCollection;
        public RLoadedItemCollection ItemCollection
        {
            get
            {
                // Built once, and only after XmlNode has loaded; while loading fails this returns
                // null. Layouts are tried in order. First, any XmlWrapper element anywhere in the
                // document makes each one an item. Failing that, a /Types/RType path yields a
                // single type item. Otherwise every node matched by the XPath union becomes an
                // item.
                if (_itemCollection == null && XmlNode != null)
                {
                    _itemCollection = new RLoadedItemCollection(this);
                    XmlNodeList allNodes = XmlNode.SelectNodes("//XmlWrapper");
                    if (allNodes == null || allNodes.Count == 0)
                    {
                        XmlNode rtypeNode = XmlNode.SelectSingleNode("/Types/RType");
                        if (rtypeNode != null)
                        {
                            RLoadedItem info = new RLoadedItem();
                            info.TypeInit(rtypeNode);
                            _itemCollection.Add(info);
                        }
                        else
                        {
                            allNodes = XmlNode.SelectNodes(XPath);
                            if (allNodes != null)
                            {
                                foreach (XmlNode node in allNodes)
                                {
                                    // The type id stays 0 when the element name matches no
                                    // InfoCollection entry; the first match wins.
                                    Int64 thisTypeId = 0;
                                    foreach (var item in InfoCollection)
                                    {
                                        if (item.Item2 == node.Name)
                                        {
                                            thisTypeId = item.Item1;
                                            break;
                                        }
                                    }
                                    // The Guid comes from an attribute first and, when that is
                                    // empty, from a child element of the same name.
                                    string thisGuid = XMLHelper.GetAttrSafety(node, "Guid");
                                    if (string.IsNullOrEmpty(thisGuid))
                                    {
                                        thisGuid = XMLHelper.GetValueSafety(node, "Guid");
                                    }
                                    _itemCollection.Add(new RLoadedItem(node, thisTypeId, thisGuid));
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (XmlNode node in allNodes)
                        {
                            RLoadedItem info = new RLoadedItem(node);
                            _itemCollection.Add(info);
                        }
                    }
                }
                return _itemCollection;
            }
        }
        public RLoadedFileWrapper(string fileName)
        {
            _fileName = fileName;
        }

    }
    #endregion

    /// <summary>
    /// Keeps each item's FileWrapper pointing at the wrapper that owns this collection, whether the
    /// item is inserted or replaced through the indexer.
    /// </summary>
    public class RLoadedItemCollection : QUARATOR.Collection.ObservableCollectionAdv<RLoadedItem>
    {
        private RLoadedFileWrapper _fileWrapper;
        public RLoadedItemCollection(RLoadedFileWrapper fileWrapper)
        {
            this._fileWrapper = fileWrapper;
        }
        protected override void InsertItem(int index, RLoadedItem loadedItem)
        {
            base.InsertItem(index, loadedItem);
            loadedItem.FileWrapper = _fileWrapper;
        }
        protected override void SetItem(int index, RLoadedItem loadedItem)
        {
            base.SetItem(index, loadedItem);
            loadedItem.FileWrapper = _fileWrapper;
        }
    }

}
