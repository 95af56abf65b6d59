/*
 * Represents a tune object stored and deleted through the procedures named in its attributes and
 * loaded through TuneLoadAdapter. Each mapped getter calls CheckLoad before returning its field,
 * and most setters raise change notifications. The source object is cached and kept in step with
 * the ANID and ANTP pair. The XML parameter text TXML is parsed lazily into an XmlDocument that
 * the parameter helpers read and rewrite.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Xml;

namespace QUARATOR.TypeManager.Business
{
    #region savedclass
    [RSavedClassProperty("", "TYPEID", "TypeID", DeleteName = "POBTP")]    
    [RSavedClassProperty("P15STAT", "PSTAT", "ApplicationStateID")]
    [RSavedProcedure("TUNE_OBJECTS.Save")]
    [RDeleteProcedure("TUNE_OBJECTS.DELETE_P15", AutoAddErrorParam = false)]
    [RSavedClassProperty("POBID", "ID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput, DeleteName = "POBID")]
    [RLoadProcedure(typeof(Business.TuneLoadAdapter))]
    [RSavedClassProperty("P15NAME", "PNAME", "Name", LoadSize = 254)]
    [RSavedClassProperty("", "PNEW", "New")]
	#endregion
	
    public class RTuneObject : RBusinessObject
    {        
        public RTuneObject() : base() { }
        /// <summary>
        /// Sets TypeID for an object of the given type; the parameterless constructor leaves it at
        /// the base default.
        /// </summary>
        public RTuneObject(long ptyp) : base() {            
            this.TypeID = ptyp;
        }

        int _Flags = 0;
        [RSavedProperty("P15FLAG", "FLAG")]
        public int Flags
        {
            get
            {
                CheckLoad();
                return _Flags;
            }

            set
            {
                _Flags = value;
                NotifyPropertyChanged(()=>Flags);
            }
        }

        string _Comment;
        [RSavedProperty("P15COMM", "COMM", LoadSize = 4000)]
        [QUARATOR.Core.Metadata.Reflection.RValidateProperty()]
        public virtual string Comment
        {
            get
            {
                CheckLoad();
                return _Comment;
            }

            set
            {
                _Comment = value;
                NotifyPropertyChanged(() => Comment);
            }
        }

        decimal? nANID;
        [RSavedProperty("P15ANID", "SOURCEID")]
        protected decimal? ANID
        {
            get
            {
                CheckLoad();
                return nANID;
            }

            set
            {
                nANID = value;
                // Clearing the cache makes the next SourceObject read rebuild it from the new ID,
                // which is also why SourceObject listeners are notified.
                _SourceObject = null;
                NotifyPropertyChanged(() => ANID);
                NotifyPropertyChanged(() => SourceObject);
            }
        }

        long? nANTP;
        [RSavedProperty("P15ANTP", "SOURCETYPE")]
        protected long? ANTP
        {
            get
            {
                CheckLoad();
                return nANTP;
            }
            set
            {
                nANTP = value;
                // Same cache reset as for ANID, since the type half of the pair changed.
                _SourceObject = null;
                NotifyPropertyChanged(() => ANTP);
                NotifyPropertyChanged(() => SourceObject);
            }
        }

        RObject _SourceObject = null;
        public virtual RObject SourceObject
        {
            get
            {
                CheckLoad();
                // Built on first read only when ANID is set: with ANTP null the RObject is made
                // from the ID alone, otherwise from ID and type; while ANID is null the result
                // stays null and the check repeats on every read.
                if (_SourceObject == null)
                {
                    if (ANID != null)
                    {
                        if (ANTP == null)
                        {
                            _SourceObject = new RObject(ANID.Value);
                        }
                        else
                        {
                            _SourceObject = new RObject(ANID.Value, ANTP.Value);
                        }
                    }
                }
                return _SourceObject;
            }
            set
            {
                _SourceObject = value;
                // Writes the backing fields directly, because going through the ANID or ANTP
                // setters would null _SourceObject and drop the value just assigned.
                if (_SourceObject == null)
                {
                    nANID = null;
                    nANTP = null;
                }
                else 
                {
                    nANID = _SourceObject.ID;
                    nANTP = _SourceObject.TypeID;
                }
                NotifyPropertyChanged(() => SourceObject);
                NotifyPropertyChanged(() => ANID);
                NotifyPropertyChanged(() => ANTP);
            }
        }        

        string _BLOK = null;
        [RSavedProperty("P15BLOK", "BLOK", LoadSize = 32000, LoadOraType = DbParameterType.NClob)]
        public string BLOK
        {
            get
            {
                CheckLoad();
                return _BLOK;
            }

            set
            {
                _BLOK = value;
            }
        }

        string _TXML = null;
        [RSavedProperty("P15TXML", "EXTPARAM", LoadOraType = DbParameterType.NClob, LoadSize = 32000)]
        protected string TXML
        {
            get
            {
                CheckLoad();
                return _TXML;
            }
            set
            {
                _TXML = value;
                NotifyPropertyChanged(() => TXML);
            }
        }

        XmlDocument _XmlDoc = null;
        protected XmlDocument XmlDoc
        {
            get
            {
                // Parsed once from TXML on first access; a null or empty TXML gives an empty
                // document, malformed text makes LoadXml throw, and later TXML assignments leave
                // this cache as it is.
                if (_XmlDoc == null)
                {                    
                    _XmlDoc = new XmlDocument();
                    // A null resolver stops the parser from fetching external DTDs or entities
                    // referenced by the stored XML.
                    _XmlDoc.XmlResolver = null;
                    if (!String.IsNullOrEmpty(TXML))
                    {
                        _XmlDoc.LoadXml(TXML);
                    }
                }
                return _XmlDoc;
            }
            set
            {
                _XmlDoc = value;
                // Serialises the whole document back into TXML, the persisted form; assigning null
                // throws when OuterXml is read.
                TXML = _XmlDoc.OuterXml;
            }
        }

        decimal? _MAXR = null;
        [RSavedProperty("P15MAXR", "MAXR")]
        public decimal? MAXR
        {
            get
            {
                CheckLoad();
                return _MAXR;
            }

            set
            {
                _MAXR = value;
                NotifyPropertyChanged(() => MAXR);
            }
        }

        decimal? _MINR = null;
        [RSavedProperty("P15MINR", "MINR")]
        public decimal? MINR
        {
            get
            {
                CheckLoad();
                return _MINR;
            }

            set
            {
                _MINR = value;
                NotifyPropertyChanged(() => MINR);
            }
        }

        decimal? _RETT = null;
        [RSavedProperty("P15RETT", "RETTYPE")]
        public decimal? RETT
        {
            get
            {
                CheckLoad();
                return _RETT;
            }

            set
            {
                _RETT = value;
                NotifyPropertyChanged(() => RETT);
            }
        }

        /// <summary>
        /// Evaluates RootNodeName as an XPath from the document node and appends a new element of
        /// that name when nothing matches, so later calls return the same node. The append changes
        /// only the cached document, not TXML, and throws if the document already has a different
        /// root element, since XML allows only one.
        /// </summary>
        public XmlNode RootNode(string RootNodeName)
        {
            XmlNode nodeTunes = XmlDoc.SelectSingleNode(RootNodeName);
            if (nodeTunes == null)
            {             
                nodeTunes = XmlDoc.CreateElement(RootNodeName);                            
                XmlDoc.AppendChild(nodeTunes);
            }
            return nodeTunes;
        }            

        /// <summary>
        /// Reads go against the cached document, so they see edits made through RootNode before
        /// those reach TXML.
        /// </summary>
        public string GetParamValue(string xpath)
        {
            return RObject.GetParamValueXML(XmlDoc, xpath);
        }

        public List<string> GetParamValues(string xpath)
        {
            return RObject.GetParamValuesXML(XmlDoc, xpath);
        }

        /// <summary>
        /// Assigning through the XmlDoc setter is what copies the edited document back into TXML
        /// and raises the change notification.
        /// </summary>
        public void SetParamValues(string xpath, List<string> arrvalues)
        {
            XmlDoc = RObject.SetParamValuesXML(XmlDoc, xpath, arrvalues);
        }
    }
}
