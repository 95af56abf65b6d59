/*
 * Models a request document whose type-specific data is kept as XML text in XMLInfo and edited
 * through an RFMStructObject created on demand. XmlObj is parsed from XMLInfo on first access, and
 * VirtLoad discards it so it is rebuilt after a reload. VirtSave validates the object and
 * serializes it back into XMLInfo before the base save. Several properties map request fields onto
 * inherited ones or resolve stored IDs into user and bank objects. IsNewTypeInfo and ClientType
 * read XMLInfo directly, and GetClientId calls a separate service.
 */
using System;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using System.Xml;
using System.Collections.Generic;
using System.IO;

namespace QUARATOR.Business.Document
{
    /// <summary>
    ///     Запрос для ФМ
    /// </summary>
    public class RFMRequest : RDocument<RFMRequestState>, IDocument
    {
        private RFMStructObject _XmlObj;

        /// <summary>
        ///     конструктор
        /// </summary>
        public RFMRequest()
        {
            ApplicationState = RFMRequestState.Created;
        }

        /// <summary>
        ///     конструктор с инициализацией состояния объекта
        /// </summary>
        /// <param name="bNew"></param>
        public RFMRequest(bool bNew) : this()
        {	
            New = true;
        }

        protected long XmlSxemaId { get { return 971; } }


        /// <summary>
        /// Номер запроса
        /// </summary>
        [RValidateProperty]
        public string DocNumber
        {
            // The request number is stored in the inherited Name.
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Дата запроса
        /// </summary>
        [RValidateProperty]
        public DateTime? RFMDate
        {
            // The request date is stored in the inherited DateNotaryRegistration field.
            get { return DateNotaryRegistration; }
            set { DateNotaryRegistration = value; }
        }

        /// <summary>
        /// Сотрудник создавший запрос
        /// </summary>
        public IUser DocumentCreator
        {
            get
            {
                // A null or non-positive OIDS means no creator, so null is returned instead of
                // looking up a user.
                if (this.OIDS != null && this.OIDS > 0)
                {
                    return RUser.GetUser((decimal)this.OIDS);
                }
                return null;
            }
        }

        /// <summary>
        /// Сотрудник получивший ответ на запрос
        /// </summary>
        public IUser CompleteUser
        {
            get
            {
                // Same rule as DocumentCreator, applied to OIDC.
                if (this.OIDC != null && this.OIDC > 0)
                {
                    return RUser.GetUser((decimal)this.OIDC);
                }

                return null;
            }
        }

        /// <summary>
        /// Филиал
        /// </summary>
        public IBank Filial
        {
            get
            {
                // Same rule, using OIDB to look up the bank.
                if (this.OIDB != null && this.OIDB > 0)
                {
                    return RBank.GetBank((decimal)this.OIDB);
                }

                return null;
            }
        }

        /// <summary>
        ///     объект, содержащий структруные атрибуты и массивы
        /// </summary>
        public RFMStructObject XmlObj
        {
            get
            {
                if (_XmlObj == null)
                {
                    _XmlObj = new RFMStructObject(XmlSxemaId, default(ObjectUsingMode));
                    // When XMLInfo is empty, the object keeps its defaults and nothing is parsed.
                    if (!string.IsNullOrEmpty(XMLInfo))
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(XMLInfo);
                        _XmlObj.LoadFromXML(doc);
                    }
                }
                return _XmlObj;
            }
        }

        /// <summary>
        ///     Инициализация - задание типа, если он не задан
        /// </summary>
        protected override void Initialize()
        {
            if (TypeID == 0)
            {
                TypeID = 970;
            }
            base.Initialize();
        }

        /// <summary>
        ///     Виртуальный метод сохранения данных в БД
        /// </summary>
        /// <param name="pConnection">pConnection - коннектор для сохранения</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            var errors = XmlObj.Validate(pConnection);
            // Any entry at all blocks the save. The errors go into the provider's ErrorCollection
            // instead of being thrown, and base.VirtSave is skipped.
            if (errors.Count == 0)
            {
                var node = XmlObj.AppendToXML(null);

                using (var writer = new StringWriter())
                {
                    using (var xml = new RXmlTextWriter(writer) { LongFormat = true })
                    {
                        // Only the first child of the node returned by AppendToXML is written, so
                        // XMLInfo holds that element without the wrapper node.
                        node.FirstChild.WriteTo(xml);
                    }
                    XMLInfo = writer.ToString();
                }

                base.VirtSave(pConnection);
            }
            else
                pConnection.ErrorCollection.AddRange(errors);
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);

            // Dropping the cache makes XmlObj reparse the freshly loaded XMLInfo on next access.
            _XmlObj = null;
        }

        public override bool NeedToSave
        {
            // Reading XmlObj here creates it from XMLInfo if it does not exist yet.
            get { return base.NeedToSave || XmlObj.NeedToSave; }
        }

        /// <summary>
        /// Проверка на наличие неопределившейся информации
        /// </summary>
        /// <returns></returns>
        public bool IsNewTypeInfo()
        {
            // Reads the saved XMLInfo rather than XmlObj, so edits that VirtSave has not
            // serialized yet are not seen. Returns true when any TypeInfo element has a Status
            // child equal to 0.
            if (string.IsNullOrEmpty(XMLInfo))
                return false;
            var doc = new XmlDocument();
            doc.LoadXml(XMLInfo);
            XmlNodeList nodeList = doc.SelectNodes("RequestInfo/TypeInfoList/TypeInfo[Status=0]");
            if (nodeList.Count != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Получает тип клиента
        /// </summary>
        /// <returns>Тип клиента</returns>
        public int ClientType()
        {
            // Returns 0 when there is no XML; otherwise the RequestInfo/ClientType value is
            // converted to int. The XML is parsed anew on every call.
            if (string.IsNullOrEmpty(XMLInfo))
                return 0;
            var doc = new XmlDocument();
            doc.LoadXml(XMLInfo);
            return Convert.ToInt32(GetParamValueXML(doc, "RequestInfo/ClientType"));
        }

        /// <summary>
        /// Получить ID физического лица
        /// </summary>
        /// <returns></returns>
        public decimal GetClientId(decimal pjpid)
        {
            // Runs the RFM.GetClientId service with pjpid as PJPID and returns its decimal return
            // value.
            var client = new GetClientIPAdapter(pjpid);
            client.Execute();

            return client.Result;
        }
    }
}
