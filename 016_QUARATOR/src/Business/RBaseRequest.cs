/*
 * Represents a request document whose body is an XML structure held in XMLInfo. The structure is
 * parsed lazily, first into an XmlDocument and then into an RStructureBaseObject chosen by
 * StructId. On save the structure is validated. If it passes, it is serialized back to XMLInfo
 * with MappingId and StructId stamped as attributes before the base save; otherwise the errors go
 * to the connection and nothing is saved. On load both caches are dropped, and the two IDs are
 * read back from those attributes.
 */
#region Using

using System;
using System.Data;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Business.Document;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;

#endregion

namespace QUARATOR.Business
{
    public class RBaseRequest : RDocument<RFMRequestState>
    {
        public RBaseRequest()
        {
            this.ApplicationState = RFMRequestState.Created;
        }

        public RBaseRequest(bool bNew)
            : this()
        {
            New = bNew;
        }

        private long _structId;
        private decimal _mappingId;

        /// <summary>
        /// Ид объекта Обменного пространства (соответствует ид. Mapping.ID). 
        /// Определяет тип заявки, который описывается в xml-структуре.
        /// </summary>
        public long StructId
        {
            get { return _structId; }
            set { _structId = value; }
        }

        /// <summary>
        /// Определяет открытую xml-структуру в конектной базе (коннектная заявка). 
        /// В таблице RS0PES каждому типу заявки (StructId) сопоставлен конкретная структура mapping. 
        /// </summary>
        public decimal MappingId
        {
            get { return _mappingId; }
            set { _mappingId = value; }
        }
        
        [RValidateProperty]
        public string DocNumber
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Дата регистрации
        /// </summary>
        [RValidateProperty]
        public DateTime? DateRegistration
        {
            get { return DateNotaryRegistration; }
            set { DateNotaryRegistration = value; }
        }

        /// <summary>
        /// Кем создана (ссылка на пользователя)
        /// </summary>
        public IUser DocumentCreator
        {
            get
            {
                // A user is resolved only for a positive OIDS, and null or non-positive values
                // yield null. Nothing is cached, so each read calls RUser.GetUser again.
                if (OIDS > 0 && OIDS != null)
                    return RUser.GetUser((decimal)OIDS);
                else
                    return null;
            }
        }

        /// <summary>
        /// Кем закрыта (ссылка на пользователя)
        /// </summary>
        public IUser CompleteUser
        {
            get
            {
                if (OIDC != null && OIDC > 0)
                    return RUser.GetUser((decimal)OIDC);
                else
                    return null;
            }
        }

        /// <summary>
        /// Филиал-обработчик заявки
        /// </summary>
        public IBank Filial
        {
            get
            {
                if (OIDB != null && OIDB > 0)
                    return RBank.GetBank((decimal)OIDB);
                else
                    return null;
            }
        }

        private XmlDocument _xmlDocument;

        public XmlDocument XmlDocument
        {
            get
            {
                // The document is parsed once from XMLInfo and cached until VirtLoad clears it.
                // LoadXml throws if XMLInfo is not well-formed XML, including when it is empty.
                if (_xmlDocument == null)
                {
                    _xmlDocument = new XmlDocument();
                    _xmlDocument.LoadXml(this.XMLInfo);
                }
                return _xmlDocument;
            }
        }

        private RStructureBaseObject _xmlObj;

        public RStructureBaseObject XmlObj
        {
            get
            {
                if (_xmlObj == null)
                {
                    _xmlObj = new RStructureBaseObject(StructId);

                    // An empty XMLInfo leaves a blank structure and never reaches the XmlDocument
                    // getter, which could not parse an empty string.
                    if (!string.IsNullOrEmpty(this.XMLInfo))
                        _xmlObj.LoadFromXML(XmlDocument.DocumentElement);
                }
                return _xmlObj;
            }
        }

        protected override void Initialize()
        {
            if (TypeID == 0)
                TypeID = 999;
            base.Initialize();
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Validation needs the connection. Any error skips both serialization and the base
            // save, so the document is not written while the structure is invalid.
            var errors = XmlObj.Validate(pConnection);
            if (errors.Count == 0)
            {
                var xmlNode = XmlObj.AppendToXML(null);
                // The IDs are stamped onto the root node so that VirtLoad can recover MappingId
                // and StructId from the saved XML alone.
                XMLHelper.SetOrCreateAttr(xmlNode, "MappingId", this.MappingId.ToString());
                XMLHelper.SetOrCreateAttr(xmlNode, "StructId", this.StructId.ToString());

                // The owning document's full XML, not just this node, replaces XMLInfo before
                // base.VirtSave persists it.
                this.XMLInfo = xmlNode.OwnerDocument.InnerXml;

                base.VirtSave(pConnection);
            }
            else
                pConnection.ErrorCollection.AddRange(errors);
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // The structure cache is dropped so the next XmlObj access rebuilds it with the
            // StructId read below; the parsed XmlDocument cache is dropped as well.
            _xmlObj = null;
            _xmlDocument = null;
            // Missing attributes fall back to the 0 passed as the default, and StructId is
            // narrowed from decimal to long.
            this.MappingId = XMLHelper.GetAttrDecimal(XmlDocument.DocumentElement, "MappingId", 0);
            this.StructId = (long)XMLHelper.GetAttrDecimal(XmlDocument.DocumentElement, "StructId", 0);
        }

        public override bool NeedToSave
        {
            get
            {
                // Reading XmlObj here builds and parses the structure if it is not cached yet. As
                // a result, a change inside the XML alone also makes the request need saving.
                return base.NeedToSave || XmlObj.NeedToSave;
            }
        }
    }
}
