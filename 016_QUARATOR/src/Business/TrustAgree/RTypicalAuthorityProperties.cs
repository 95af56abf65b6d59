/*
 * Keeps the editable properties of a typical authority, which are stored as one XML string in the
 * authority's XINF, and maps them to bindable objects and back. The constructor parses XINF
 * through Init into a restriction kind, a list of restricted objects, a report with parameter
 * values, and a lazily created set of recipient and bank parameters. ToString rebuilds the XML
 * from that state. A snapshot of ToString taken right after parsing is what NeedToSave compares
 * against, so any edit that changes the generated XML counts as unsaved. The other classes are the
 * restriction item, the report parameter row, and a compatibility record whose flag setters switch
 * each other off.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;

using Core = QUARATOR.Core;
using Common = QUARATOR.Common;
using Collection = QUARATOR.Collection;
using Interfaces = QUARATOR.Interfaces;
using TypeManager = QUARATOR.Business.TypeManager;
using BusinessFactory = QUARATOR.BusinessFactory;

namespace QUARATOR.Business.TrustAgree
{
    /// <summary>
    /// Устанавливает Ограничения объектов и Список получателей выплаты по сертификату в типовом полномочии. 
    /// Представление данных в виде XML:
    /// <Prop> 
    ///     <ObjRestriction Type="TypeObjRestriction"> - Этот узел есть всегда
    ///         <List> - Этот узел есть если Type="List"
    ///             <Item id="3297" typeid="24" /> - Записи о ограничениях
    ///         </List> 
    ///         <Report shortname="ReportShortName">     - Этот узел есть если Type="Report"
    ///             <Params> 
    ///                 <Param name="P1" value="Value" /> - Записи о параметрах отчета
    ///             </Params> 
    ///         </Report> 
    ///     </ObjRestriction> 
    ///     <ExtParams> - Этот узел появляется при наличии записей в БД!!
    ///         атрибуты - список атрибутов данного узла
    ///     </ExtParams> 
    /// </Prop>
    /// </summary>
    public class RTypicalAuthorityProperties : QUARATOR.Core.ObservableObject
    {
        #region Имена узлов/атрибутов

        /// <summary>
        /// Node and attribute names used by both the writer (_createXmlDocument and its helpers)
        /// and the reader (_ReadXmlDocument and its helpers). Changing one changes the stored
        /// format. Because the reader creates missing nodes and skips missing attributes instead of
        /// failing, strings written under the old name would load as empty values rather than raise
        /// an error.
        /// </summary>
        private const string cRootName = "Prop";
        private const string cObjRestrictionName = "ObjRestriction";
        private const string cObjRestrictionTypeName = "Type";
        private const string cObjRestrictionListName = "List";
        private const string cObjRestrictionListItemName = "Item";
        private const string cObjRestrictionListItemIdName = "id";
        private const string cObjRestrictionListItemTypeIdName = "typeid";
        private const string cObjRestrictionReportName = "Report";
        private const string cObjRestrictionReportShortNameName = "shortname";
        private const string cObjRestrictionReportParamListName = "Params";
        private const string cObjRestrictionReportParamItemName = "Param";
        private const string cObjRestrictionReportParamNameName = "name";
        private const string cObjRestrictionReportParamValueName = "value";

        // Родительский узел
        private const string cExtParamNodeName = "ExtParams";

        // PaymentType
        private const string cExtParamPaymentTypeAttrName = "paymentType";

        // RecipType
        private const string cExtParamRecipTypeAttrName = "recipType";

        // RecipVid
        private const string cExtParamRecipVidAttrName = "recipVid";
        // RecipId
        private const string cExtParamRecipIdAttrName = "recipId";

        // RecipName
        private const string cExtParamRecipNameAttrName = "recipName";
        // RecipINN
        private const string cExtParamRecipINNAttrName = "recipINN";
        // RecipKPP
        private const string cExtParamRecipKPPAttrName = "recipKPP";
        // RecipAcc
        private const string cExtParamRecipAccAttrName = "recipAcc";

        // Bank
        private const string cExtParamBankIdAttrName = "bankId";
        // BankName
        private const string cExtParamBankNameAttrName = "bankName";
        // BankBIK
        private const string cExtParamBankBIKAttrName = "bankBIK";
        // BankAcc
        private const string cExtParamBankAccAttrName = "bankAccount"; 

        #endregion

        #region Fields

        /// <summary>
        /// Current restriction kind. It decides which of the List or Report sections ToString
        /// writes; the other section is left out of the XML even if its data is still held.
        /// </summary>
        private EObjRestrictionType _objectRestrictionType;
        /// <summary>
        /// Serialized state captured at the end of the constructor. It stays empty when no
        /// authority was passed, and because ToString never returns an empty string, NeedToSave
        /// then reports true.
        /// </summary>
        private string _xinf = string.Empty;
        private Collection.ObservableCollectionAdv<RRestrictionObject> _objRestrictionList = new Collection.ObservableCollectionAdv<RRestrictionObject>();
        /// <summary>
        /// Public field behind RestrictionObjectReport. Writing it directly skips the setter, so
        /// the parameter list is not rebuilt and no change notifications are raised.
        /// </summary>
        public TypeManager.Report.CydaLixReport _restrictionObjectReport;

        /// <summary>
        /// Parameter rows of the selected report. They are rebuilt with empty values whenever the
        /// report changes; the reader or the user fills the values in afterwards.
        /// </summary>
        private ObservableCollection<ParamItem> _restrictionObjectReportParamList = new ObservableCollection<ParamItem>();

        /// <summary>
        /// Created on the first read of ExtParams, and only when TypicAuthority is set.
        /// </summary>
        private RExtParameters _extParams;

        #endregion

        #region .ctors

        /// <summary>
        /// Parsing happens only for a non-null authority. With null, every field keeps its default
        /// and ExtParams stays null.
        /// </summary>
        public RTypicalAuthorityProperties(RTypicalTrustAgreeAuthority typicAuth)
        {
            TypicAuthority = typicAuth;
            if (TypicAuthority != null)
            {
                XmlDocument tmpDoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the stored string.
                tmpDoc.XmlResolver = null;
                // An empty or malformed XINF makes LoadXml throw an XmlException, so the object is
                // never built.
                tmpDoc.LoadXml(TypicAuthority.XINF);
                Init(tmpDoc);
                // Taken after Init so the snapshot matches the parsed state and NeedToSave starts
                // false. Taken before Init, it would hold the defaults, and NeedToSave would
                // report the freshly loaded data as a change.
                _xinf = ToString();
            }
        }
        /// <summary>
        /// Accepts a null document by substituting a skeleton that holds only the Prop root and an
        /// ObjRestriction child with Type set to None, so the reader still has a root to work on.
        /// </summary>
        protected void Init(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
                xmlDoc = _createXmlDocument(true);

            // Reading changes the passed document: any missing Prop, ObjRestriction, List, Report,
            // Params or ExtParams node is appended to it.
            _ReadXmlDocument(xmlDoc);
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Serializes the whole state on each call and compares strings, so it costs as much as
        /// ToString. Edits that the writer drops, such as list items with a zero ID or parameters
        /// with empty values, do not make it true.
        /// </summary>
        public bool NeedToSave
        {
            get { return _xinf != ToString(); }
        }

        /// <summary>Типовое полномочие</summary>
        public RTypicalTrustAgreeAuthority TypicAuthority { get; set; }
        /// <summary>Тип Ограничения объектов</summary>
        public EObjRestrictionType ObjectRestrictionType
        {
            get { return _objectRestrictionType; }
            set
            {
                // There is no equality check, so assigning the same value still raises both
                // notifications.
                _objectRestrictionType = value;
                NotifyPropertyChanged(() => ObjectRestrictionType);
                NotifyPropertyChanged(() => NeedToSave);
            }
        }

        /// <summary>
        /// Only a getter is exposed. Adding or removing items does not make this class re-notify
        /// NeedToSave.
        /// </summary>
        public Collection.ObservableCollectionAdv<RRestrictionObject> ObjRestrictionList
        {
            get { return _objRestrictionList; }
        }

        public TypeManager.Report.CydaLixReport RestrictionObjectReport
        {
            get { return _restrictionObjectReport; }
            set
            {
                // This is a reference comparison. Assigning the report already held leaves the
                // parameter values untouched; any other report, including null, wipes them.
                if (_restrictionObjectReport != value)
                {
                    _restrictionObjectReport = value;

                    // Runs before the notifications, so handlers of RestrictionObjectReport
                    // already see the rebuilt parameter rows.
                    _fillRestrictionObjectReportParamList(_restrictionObjectReport);

                    NotifyPropertyChanged(() => RestrictionObjectReport);
                    NotifyPropertyChanged(() => NeedToSave);
                }
            }
        }

        public ObservableCollection<ParamItem> RestrictionObjectReportParamList
        {
            get { return _restrictionObjectReportParamList; }
        }

        /// <summary>
        /// Clears the rows even for a null report, then adds one row per report parameter with its
        /// name, caption, type name and an empty value. Values entered earlier are lost.
        /// </summary>
        private void _fillRestrictionObjectReportParamList(TypeManager.Report.CydaLixReport rep)
        {
            // The lock is taken on the collection instance itself, so other code locking the same
            // instance is kept out while it is cleared and refilled.
            lock (RestrictionObjectReportParamList)
            {
                RestrictionObjectReportParamList.Clear();
                
                if (rep == null)
                    return;
                
                foreach (TypeManager.Report.RReportParameter parm in rep.Parameters)
                {
                    // ParameterType is kept as its ToString text. The value starts empty, which
                    // means the writer skips the parameter until a value is entered.
                    var tmpObj = new ParamItem(parm.Name, parm.Caption, parm.ParameterType.ToString(), "");
                    RestrictionObjectReportParamList.Add(tmpObj);
                }
            }
            // Raised outside the lock, and also when rep is null, because the list was cleared in
            // that case too.
            NotifyPropertyChanged(() => RestrictionObjectReportParamList);
        }

        public RExtParameters ExtParams
        {
            get
            {
                // Without an authority there is nothing to build from, so the property returns
                // null and the writer leaves out the ExtParams section.
                if (_extParams == null && TypicAuthority != null)
                {
                    _extParams = new RExtParameters(TypicAuthority);
                    // Subscribed once, at creation, so every property change of the extended
                    // parameters re-notifies NeedToSave.
                    _extParams.PropertyChanged += new PropertyChangedEventHandler(_extParams_PropertyChanged);
                }
                return _extParams;
            }
        }

        void _extParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name in the event is ignored; any change is treated as a possible
            // change of the serialized XML.
            NotifyPropertyChanged(() => NeedToSave);
        }

        #endregion

        #region Работа с XML

        /// <summary>
        /// With isEmpty true, it produces only the Prop root with an ObjRestriction whose Type is
        /// None, and it does not touch ExtParams. Otherwise, Type carries the current kind, the
        /// matching section follows, and ExtParams is appended when available. For example, with
        /// kind Report and no report selected, the output has the Type attribute but no Report
        /// node, so the reader later finds no short name and leaves the report null.
        /// </summary>
        private XmlDocument _createXmlDocument(bool isEmpty = false)
        {
            // Создаем новый XML-документ
            XmlDocument doc = new XmlDocument();

            // Формируем структуры
            XmlNode rootNode = doc.CreateElement(cRootName);
            doc.AppendChild(rootNode);

            XmlNode objRestrictionNode = doc.CreateElement(cObjRestrictionName);
            rootNode.AppendChild(objRestrictionNode);

            // Создаем необходимые атрибуты
            XmlAttribute objRestrictionTypeAttr = doc.CreateAttribute(cObjRestrictionTypeName);

            // The enum name is written as text, for example EObjRestrictionType.List becomes
            // "List". The reader matches these names exactly.
            objRestrictionTypeAttr.Value = isEmpty ? EObjRestrictionType.None.ToString() :
                                                     ObjectRestrictionType.ToString();
            objRestrictionNode.Attributes.Append(objRestrictionTypeAttr);

            if (!isEmpty && ObjectRestrictionType == EObjRestrictionType.List)
            {
                // The List node is written even when no item qualifies, which gives an empty List
                // element.
                _createXmlDocumentRestrictionList(objRestrictionNode);
            }
            if (!isEmpty && ObjectRestrictionType == EObjRestrictionType.Report
               && RestrictionObjectReport != null)
            {
                _createXmlDocumentRestrictionReport(objRestrictionNode);
            }

            // Reading ExtParams here can create the RExtParameters instance and subscribe to it,
            // as a side effect of serialization.
            if (!isEmpty && ExtParams != null)
                _createXmlDocumentExtParams(rootNode);

            return doc;
        }

        private void _createXmlDocumentRestrictionReport(XmlNode restrictionNode)
        {
            // Nodes must be created by the document that owns restrictionNode; otherwise
            // AppendChild rejects them.
            var xmlDoc = restrictionNode.OwnerDocument;

            XmlNode objRestrictionReportNode = xmlDoc.CreateElement(cObjRestrictionReportName);
            restrictionNode.AppendChild(objRestrictionReportNode);

            XmlAttribute shortNameAttr = xmlDoc.CreateAttribute(cObjRestrictionReportShortNameName);
            // RestrictionObjectReport is non-null here because _createXmlDocument checks it before
            // calling.
            shortNameAttr.Value = RestrictionObjectReport.ShortName;
            objRestrictionReportNode.Attributes.Append(shortNameAttr);


            // The Params node is always present under Report, even when every value is empty.
            XmlNode restrictionReportParamList = xmlDoc.CreateElement(cObjRestrictionReportParamListName);
            objRestrictionReportNode.AppendChild(restrictionReportParamList);

            foreach (var param in RestrictionObjectReportParamList)
            {
                // Parameters with a null or empty value are left out. After a reload they keep the
                // empty value given by _fillRestrictionObjectReportParamList, so the round trip is
                // consistent.
                if (!string.IsNullOrEmpty(param.Value))
                {
                    XmlNode restrictionReportParam = xmlDoc.CreateElement(cObjRestrictionReportParamItemName);
                    
                    XmlAttribute paramName = xmlDoc.CreateAttribute(cObjRestrictionReportParamNameName);
                    paramName.Value = param.Name;
                    restrictionReportParam.Attributes.Append(paramName);

                    XmlAttribute paramValue = xmlDoc.CreateAttribute(cObjRestrictionReportParamValueName);
                    paramValue.Value = param.Value;
                    restrictionReportParam.Attributes.Append(paramValue);

                    restrictionReportParamList.AppendChild(restrictionReportParam);
                }
            }
        }

        /// <summary>
        /// Writes one Item per restriction object whose ID and TypeID are both non-zero, in
        /// collection order.
        /// </summary>
        private void _createXmlDocumentRestrictionList(XmlNode restrictionNode)
        {
            var xmlDoc = restrictionNode.OwnerDocument;

            XmlNode restrictionListNode = xmlDoc.CreateElement(cObjRestrictionListName);
            restrictionNode.AppendChild(restrictionListNode);

            // Добавляем записи об ограничениях объектов
            foreach (var obj in ObjRestrictionList)
            {
                // Items with a zero in either field are dropped silently. Since the reader turns
                // empty id or typeid attributes into 0, such entries disappear on the next save.
                if (obj.ID != 0 && obj.TypeID != 0)
                {
                    XmlNode objNode = xmlDoc.CreateElement(cObjRestrictionListItemName);

                    XmlAttribute idAttr = xmlDoc.CreateAttribute(cObjRestrictionListItemIdName);
                    idAttr.Value = obj.ID.ToString();
                    objNode.Attributes.Append(idAttr);

                    XmlAttribute typeIdAttr = xmlDoc.CreateAttribute(cObjRestrictionListItemTypeIdName);
                    typeIdAttr.Value = obj.TypeID.ToString();
                    objNode.Attributes.Append(typeIdAttr);

                    restrictionListNode.AppendChild(objNode);
                }
            }
        }

        /// <summary>
        /// The ExtParams node is appended even when every field is empty, leaving a bare element.
        /// Numeric codes are written only when non-zero, and strings only when non-empty. The
        /// recipient id depends on RecipType: the Client's ID for a person, the Legal object's ID
        /// for a legal entity, and nothing otherwise. Bank details are written only under the
        /// payment-type or recipient-type condition below, so for other combinations they are
        /// dropped even if filled in.
        /// </summary>
        private void _createXmlDocumentExtParams(XmlNode rootNode)
        {
            var xmlDoc = rootNode.OwnerDocument;

            XmlNode extParamNode = xmlDoc.CreateElement(cExtParamNodeName);
            rootNode.AppendChild(extParamNode);


            // PaymentType
            if (ExtParams.PaymentType != 0)
            {
                // Zero is treated as unset. Likewise, the reader leaves the value untouched when
                // the attribute is absent.
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamPaymentTypeAttrName);
                tmpAttr.Value = ExtParams.PaymentType.ToString();
                extParamNode.Attributes.Append(tmpAttr);
            }

            // RecipType
            if (ExtParams.RecipType != 0)
            {
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamRecipTypeAttrName);
                tmpAttr.Value = ExtParams.RecipType.ToString();
                extParamNode.Attributes.Append(tmpAttr);
            }

            // RecipVid
            if (ExtParams.RecipVid != 0)
            {
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamRecipVidAttrName);
                tmpAttr.Value = ExtParams.RecipVid.ToString();
                extParamNode.Attributes.Append(tmpAttr);
            }

            // RecipId
            if (ExtParams.RecipType == (int)PaymentTemplate.RPaymentTemplateRecipientTypes.Person && ExtParams.Client != null)
            {
                // Both branches use the same recipId attribute. The reader uses RecipType to
                // decide which object type to load for it, so RecipType has to agree with the
                // object chosen here.
                XmlAttribute recipIdAttr = xmlDoc.CreateAttribute(cExtParamRecipIdAttrName);
                recipIdAttr.Value = ExtParams.Client.ID.ToString();
                extParamNode.Attributes.Append(recipIdAttr);
            }
            else if (ExtParams.RecipType == (int)PaymentTemplate.RPaymentTemplateRecipientTypes.Legal && ExtParams.Legal != null)
            {
                XmlAttribute recipIdAttr = xmlDoc.CreateAttribute(cExtParamRecipIdAttrName);
                recipIdAttr.Value = ExtParams.Legal.ID.ToString();
                extParamNode.Attributes.Append(recipIdAttr);
            }

            // RecipName
            if (!string.IsNullOrEmpty(ExtParams.RecipName))
            {
                // Name, INN, KPP and account are written even when a Client or Legal object is
                // linked; the reader ignores them in that case.
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamRecipNameAttrName);
                tmpAttr.Value = ExtParams.RecipName;
                extParamNode.Attributes.Append(tmpAttr);
            }

            // RecipINN
            if (!string.IsNullOrEmpty(ExtParams.RecipINN))
            {
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamRecipINNAttrName);
                tmpAttr.Value = ExtParams.RecipINN;
                extParamNode.Attributes.Append(tmpAttr);
            }
            // RecipKPP
            if (!string.IsNullOrEmpty(ExtParams.RecipKPP))
            {
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamRecipKPPAttrName);
                tmpAttr.Value = ExtParams.RecipKPP;
                extParamNode.Attributes.Append(tmpAttr);
            }
            // RecipAcc
            if (!string.IsNullOrEmpty(ExtParams.RecipAcc))
            {
                XmlAttribute tmpAttr = xmlDoc.CreateAttribute(cExtParamRecipAccAttrName);
                tmpAttr.Value = ExtParams.RecipAcc;
                extParamNode.Attributes.Append(tmpAttr);
            }

            // Реквизиты банка записываем только в случае перечисления или при определенном типе получателя
            if (ExtParams.PaymentType == (int)EPaymentType.ViaBank || ExtParams.PaymentType == (int)EPaymentType.Other || ExtParams.RecipType == 4)
            {
                // Bank
                if (ExtParams.Bank != null)
                {
                    // For a linked bank, only its ID is stored. The reader loads the bank object
                    // from it and skips the textual bank fields when that load succeeds.
                    XmlAttribute bankIdAttr = xmlDoc.CreateAttribute(cExtParamBankIdAttrName);
                    bankIdAttr.Value = ExtParams.Bank.ID.ToString();
                    extParamNode.Attributes.Append(bankIdAttr);
                }
                // BankName
                if (!string.IsNullOrEmpty(ExtParams.BankName))
                {
                    XmlAttribute bankNameAttr = xmlDoc.CreateAttribute(cExtParamBankNameAttrName);
                    bankNameAttr.Value = ExtParams.BankName;
                    extParamNode.Attributes.Append(bankNameAttr);
                }
                // BankBIK
                if (!string.IsNullOrEmpty(ExtParams.BankBIK))
                {
                    XmlAttribute bankBikAttr = xmlDoc.CreateAttribute(cExtParamBankBIKAttrName);
                    bankBikAttr.Value = ExtParams.BankBIK;
                    extParamNode.Attributes.Append(bankBikAttr);
                }

                // BankAccount
                if (!string.IsNullOrEmpty(ExtParams.BankAcc))
                {
                    XmlAttribute bankAccAttr = xmlDoc.CreateAttribute(cExtParamBankAccAttrName);
                    bankAccAttr.Value = ExtParams.BankAcc;
                    extParamNode.Attributes.Append(bankAccAttr);
                }
            }
        }

        /// <summary>
        /// Restrictions are read before ExtParams. Because _GetNode is called with createNode left
        /// true, missing nodes are added to doc instead of being reported, so a partial document
        /// reads as defaults.
        /// </summary>
        private void _ReadXmlDocument(XmlDocument doc)
        {
            XmlNode rootNode = _GetNode(doc, cRootName);

            XmlNode objRestrictionNode = _GetNode(rootNode, cObjRestrictionName);
            _ReadXmlDocumentObjRestriction(objRestrictionNode);

            XmlNode objExtParamsNode = _GetNode(rootNode, cExtParamNodeName);
            _ReadXmlDocumentExtParams(objExtParamsNode);
        }

        ///<summary>Поиск дочерних дополнительных реквизитов объекта.</summary>
        private void _ReadXmlDocumentExtParams(XmlNode objExtParamsNode)
        {
            // PaymentType
            XmlAttribute tmpAttr = _GetAttribute(objExtParamsNode, cExtParamPaymentTypeAttrName, false, false);
            // Every attribute here is looked up without being created and without failing, so an
            // absent or empty attribute leaves the current ExtParams value as it is. A non-numeric
            // value makes Convert.ToInt32 throw a FormatException out of the constructor.
            if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                ExtParams.PaymentType = Convert.ToInt32(tmpAttr.Value);

            // RecipType
            tmpAttr = _GetAttribute(objExtParamsNode, cExtParamRecipTypeAttrName, false, false);
            // RecipType is read before the recipient id because it chooses between loading a
            // client and a legal entity.
            if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                ExtParams.RecipType = Convert.ToInt32(tmpAttr.Value);

            // RecipVid
            tmpAttr = _GetAttribute(objExtParamsNode, cExtParamRecipVidAttrName, false, false);
            if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                ExtParams.RecipVid = Convert.ToInt32(tmpAttr.Value);

            // Процессинг информации о клиенте или юр.лице
            decimal id = 0;
            // The id is parsed as a decimal and used only when positive. Zero, a negative value or
            // a missing attribute means no object lookup.
            XmlAttribute recipIdAttr = _GetAttribute(objExtParamsNode, cExtParamRecipIdAttrName, false, false);
            if (recipIdAttr != null && !string.IsNullOrEmpty(recipIdAttr.Value))
                id = Convert.ToDecimal(recipIdAttr.Value);
            if (id > 0)
            {
                try
                {
                    // With a RecipType that is neither Person nor Legal, the id is read but
                    // ignored.
                    if (ExtParams.RecipType == (int)PaymentTemplate.RPaymentTemplateRecipientTypes.Person)
                    {
                        // Any exception from the factory is swallowed below, leaving Client or
                        // Legal as they were. The textual recipient fields can then be read
                        // instead.
                        ExtParams.Client = BusinessFactory.RBusinessObjectFactory.Current.GetObject<Business.Client.RClient>(id);
                    }
                    else if (ExtParams.RecipType == (int)PaymentTemplate.RPaymentTemplateRecipientTypes.Legal)
                    {
                        ExtParams.Legal = BusinessFactory.RBusinessObjectFactory.Current.GetObject<Business.Legal.RLegal>(id);
                    }
                }
                catch (Exception)
                {
                    // При ошибке загрузки - скипуем
                }
            }

            // Заполнение расчетных реквизитов при условии отсутствия связи с клиентом
            if (ExtParams.Client == null && ExtParams.Legal == null)
            {
                // RecipName
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamRecipNameAttrName, false, false);
                // These textual fields are read only when neither a client nor a legal entity
                // ended up linked, so a failed lookup falls back to the stored name, INN, KPP and
                // account.
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.RecipName = tmpAttr.Value;

                // RecipINN
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamRecipINNAttrName, false, false);
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.RecipINN = tmpAttr.Value;

                // RecipKPP
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamRecipKPPAttrName, false, false);
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.RecipKPP = tmpAttr.Value;

                // RecipAcc
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamRecipAccAttrName, false, false);
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.RecipAcc = tmpAttr.Value;
            }

            // Bank
            decimal bankId = 0;
            // The bank follows the same pattern: a positive bankId triggers a factory lookup, and
            // a failure is swallowed.
            XmlAttribute bankAttr = _GetAttribute(objExtParamsNode, cExtParamBankIdAttrName, false, false);
            if (bankAttr != null && !string.IsNullOrEmpty(bankAttr.Value))
                bankId = Convert.ToDecimal(bankAttr.Value);
            if (bankId > 0)
            {
                try
                {
                    ExtParams.Bank = BusinessFactory.RBusinessObjectFactory.Current.GetObject<Business.BankTopology.RBank>(bankId);
                }
                catch (Exception)
                {
                    // При ошибке загрузки - скипуем
                }
            }
            // Заполнение расчетных реквизитов при условии отсутствия информации о банке
            if (ExtParams.Bank == null)
            {
                // BankName
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamBankNameAttrName, false, false);
                // Textual bank details are read only when no bank object is linked after the
                // lookup, whatever the payment type is.
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.BankName = tmpAttr.Value;

                // BankBIK
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamBankBIKAttrName, false, false);
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.BankBIK = tmpAttr.Value;

                // BankAcc
                tmpAttr = _GetAttribute(objExtParamsNode, cExtParamBankAccAttrName, false, false);
                if (tmpAttr != null && !string.IsNullOrEmpty(tmpAttr.Value))
                    ExtParams.BankAcc = tmpAttr.Value;
            }
        }
        /// <summary>
        /// Fills the restriction kind, the restricted-object list, and the report with its
        /// parameter values from the ObjRestriction node. Each setter used here raises
        /// notifications. The report setter also rebuilds the parameter list, which is why values
        /// are applied only after the report has been loaded.
        /// </summary>
        private void _ReadXmlDocumentObjRestriction(XmlNode objRestrictionNode)
        {
            // Чтение типа идентификации
            var objTypeAttr = _GetAttribute(objRestrictionNode, cObjRestrictionTypeName);

            // The Type attribute is fetched with createAttr true, so a missing one is added with
            // an empty value and lands in the None branch. Matching is exact and case-sensitive;
            // for example "list" also gives None.
            if (objTypeAttr.Value.Equals(EObjRestrictionType.List.ToString()))
            {
                ObjectRestrictionType = EObjRestrictionType.List;
            }
            else if (objTypeAttr.Value.Equals(EObjRestrictionType.Report.ToString()))
            {
                ObjectRestrictionType = EObjRestrictionType.Report;
            }
            else
            {
                ObjectRestrictionType = EObjRestrictionType.None;
            }

            // Looked up before the kind is checked, so a List node is added to the document even
            // when the kind is not List.
            XmlNode restrictionListNode = _GetNode(objRestrictionNode, cObjRestrictionListName);
            
            // Заполняем список ограничений объектов
            ObjRestrictionList.Clear();
            // The list has just been cleared, so for any kind other than List it stays empty.
            // Items are added in document order, and duplicates are not merged.
            if (ObjectRestrictionType == EObjRestrictionType.List && restrictionListNode != null && restrictionListNode.HasChildNodes)
            {
                foreach (XmlNode restrictionNode in restrictionListNode.ChildNodes)
                {
                    // Child nodes other than Item, including comments and text, are skipped.
                    if (restrictionNode.Name.Equals(cObjRestrictionListItemName))
                    {
                        XmlAttribute objIdAttr = restrictionNode.Attributes[cObjRestrictionListItemIdName];
                        XmlAttribute typeIdAttr = restrictionNode.Attributes[cObjRestrictionListItemTypeIdName];

                        // An Item lacking either attribute is skipped, while an empty attribute
                        // becomes 0. A non-numeric value makes Convert.ToInt64 throw.
                        if(objIdAttr != null && typeIdAttr != null)
                        {
                            var tmpObj = new RRestrictionObject(string.IsNullOrEmpty(objIdAttr.Value) ? 0 : Convert.ToInt64(objIdAttr.Value),
                                                                string.IsNullOrEmpty(typeIdAttr.Value) ? 0 : Convert.ToInt64(typeIdAttr.Value));
                            ObjRestrictionList.Add(tmpObj);
                        }
                    }
                }
            }

            // Заполняем информацию об отчете
            XmlNode objRestrictionReportNode = _GetNode(objRestrictionNode, cObjRestrictionReportName);

            // Cleared first so that a missing or empty short name leaves no report. When a report
            // was already held, this also empties the parameter list.
            RestrictionObjectReport = null;

            // The short name is read whatever the kind is. A report can therefore be loaded while
            // the kind is List, although the writer will not emit it then.
            XmlAttribute shortNameAttr = _GetAttribute(objRestrictionReportNode, cObjRestrictionReportShortNameName, false, false);
            if (shortNameAttr != null && !string.IsNullOrEmpty(shortNameAttr.Value))
            {
                try
                {
                    // Through the setter, this also rebuilds RestrictionObjectReportParamList with
                    // empty values from the report definition.
                    RestrictionObjectReport = TypeManager.Report.CydaLixReport.GetReport(shortNameAttr.Value);
                }
                catch (Exception)
                {
                    RestrictionObjectReport = null;
                    // Any lookup failure becomes an RGeneralException carrying the short name and
                    // is not swallowed, so a stored report that cannot be found stops the
                    // constructor. The original exception is not attached.
                    throw new Common.RGeneralException(string.Format("Ошибка загрузки отчета. Краткое имя '{0}'", shortNameAttr.Value));
                }
            }


            // Заполняем список ограничений отчета
            XmlNode restrictionReportParamList = _GetNode(objRestrictionReportNode, cObjRestrictionReportParamListName);
            // Values are applied only when the kind is Report, the report loaded and it has
            // parameters. Each Param is matched to the first row with an equal name, and names not
            // in the report are ignored. As a result, parameters no longer in the report
            // definition drop out on the next save.
            if (ObjectRestrictionType == EObjRestrictionType.Report && restrictionReportParamList != null && restrictionReportParamList.HasChildNodes
                                && RestrictionObjectReport != null && RestrictionObjectReportParamList != null && RestrictionObjectReportParamList.Count > 0)
            {
                foreach (XmlNode paramNode in restrictionReportParamList.ChildNodes)
                {
                    if (paramNode.Name.Equals(cObjRestrictionReportParamItemName))
                    {
                        string paramName = string.Empty;
                        string paramValue = string.Empty;

                        XmlAttribute paramNameAttr = paramNode.Attributes[cObjRestrictionReportParamNameName];
                        XmlAttribute paramValueAttr = paramNode.Attributes[cObjRestrictionReportParamValueName];
                        // A Param missing either its name or its value attribute is skipped.
                        if (paramNameAttr != null && paramValueAttr != null)
                        {
                            paramName = paramNameAttr.Value;
                            paramValue = paramValueAttr.Value;

                            var tmpParam = RestrictionObjectReportParamList.FirstOrDefault(itm => itm.Name.Equals(paramName));
                            if (tmpParam != null) tmpParam.Value = paramValue;
                        }
                    }
                }
            }
        }

        #endregion

        // Методы вспомогательной обработки XML. Для работы с ReadOnly-объектом

        #region Методы вспомогательной обработки XML. Для работы с ReadOnly-объектом

        public XmlNode _GetNode(XmlNode parentNode, string name, bool createNode = true, bool checkAttributes = false)
        {
            // Finds the first child matching name through SelectSingleNode, which treats name as
            // an XPath expression relative to parentNode. When createNode is true, a missing node
            // is built with XMLHelper.CreateXmlNode and appended. When it is false,
            // _throwException raises an XmlSyntaxException. checkAttributes additionally requires
            // the node to have an attribute collection.
            if (parentNode == null)
                throw new ArgumentNullException("parentNode", "Для получения XML-узла необходимо передать родительский узел.");

            XmlNode tmpNode = parentNode.SelectSingleNode(name);
            if (tmpNode == null)
            {
                if (createNode)
                    tmpNode = parentNode.AppendChild(QUARATOR.Core.XMLHelper.CreateXmlNode(parentNode, name));
                else
                    _throwException(string.Format(@"Невозможно найти узел с именем '{0}'", name));
            }

            if (checkAttributes && tmpNode.Attributes == null)
                _throwException(string.Format(@"У узла с именем '{0}' ожидается список атрибутов", name));

            return tmpNode;
        }

        public XmlAttribute _GetAttribute(XmlNode parentNode, string name, bool createAttr = true, bool checkNull = false)
        {
            // Looks the attribute up by name in parentNode's attribute collection. When createAttr
            // is true and the attribute is missing, a new attribute is created and appended. When
            // createAttr is false, a missing attribute gives null, unless checkNull is set; then
            // _throwException raises an XmlSyntaxException naming the attribute and the node.
            if (parentNode == null)
                throw new ArgumentNullException("parentNode", "Для получения XML-атрибута необходимо передать родительский узел.");

            XmlAttribute tmpNode = parentNode.Attributes[name];
            if (tmpNode == null)
            {
                if (createAttr)
                {
                    var doc = parentNode.OwnerDocument;
                    tmpNode = doc.CreateAttribute(cObjRestrictionTypeName);
                    parentNode.Attributes.Append(tmpNode);
                }
            }

            if (checkNull && tmpNode == null)
                _throwException(string.Format(@"Невозможно найти атрибут с именем '{0}', узел '{1}'", name, parentNode.Name));

            return tmpNode;
        }

        public void _throwException(string mess)
        {
            // Always throws. The message gets a fixed prefix saying that the XML description of
            // the typical authority's properties has a bad format.
            throw new System.Security.XmlSyntaxException(string.Format("XML-описание свойств типового полномочия имеет некорректный формат. {0}.", mess));
        }
        #endregion

        /// <summary>
        /// Returns the full XML built from the current state, not a short description. The
        /// constructor snapshot and NeedToSave both depend on it, so any change to its output
        /// format affects change tracking.
        /// </summary>
        public override string ToString()
        {
            XmlDocument xmlDoc = _createXmlDocument(false);
            return xmlDoc.OuterXml;
        }
    }

    /// <summary>Класс описывает ограничение объекта в типовом полномочии.</summary>
    public class RRestrictionObject : QUARATOR.Core.ObservableObject
    {
        #region Fields

        /// <summary>
        /// ID and TypeID are the two values written to and read from the Item node. Name, TypeName
        /// and MCod are not serialized by RTypicalAuthorityProperties.
        /// </summary>
        private long _id;
        private long _typeID;
        private int _mCod;

        /// <summary>
        /// Placeholder text returned until Name or TypeName is assigned.
        /// </summary>
        private string _name = " - нет данных - ";
        private string _typeName = " - нет данных - ";

        #endregion

        #region Свойства

        /// <summary>Уникальный идентификатор объекта.</summary>
        public long ID
        {
            get { return _id; }
            set
            {
                // Notifies only on an actual change, unlike the Name and TypeName setters, which
                // notify on every assignment.
                if (_id != value)
                {
                    _id = value;
                    NotifyPropertyChanged(() => ID);
                }
            }
        }
        /// <summary>Наименование объекта.</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged(() => Name); }
        }
        public long TypeID
        {
            get { return _typeID; }
            set
            {
                if (_typeID != value)
                {
                    _typeID = value;
                    NotifyPropertyChanged(() => TypeID);
                }
            }
        }
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; NotifyPropertyChanged(() => TypeName); }
        }
        /// <summary>МНЕМОКОД объекта</summary>
        public int MCod
        {
            get { return _mCod; }
            set
            {
                if (_mCod != value)
                {
                    _mCod = value;
                    NotifyPropertyChanged(() => MCod);
                }
            }
        }

        #endregion

        #region .ctors

        /// <summary>
        /// The values go through the setters. Since the fields start at 0, a notification is raised
        /// only for each non-zero argument.
        /// </summary>
        public RRestrictionObject(long id, long typeid, int mcod = 0)
        {
            ID = id;
            TypeID = typeid;
            MCod = mcod;
        }

        #endregion
    }

    /// <summary>Класс представляет запись о параметре</summary>
    public class ParamItem : QUARATOR.Core.ObservableObject
    {
        /// <summary>
        /// Fields start empty rather than null, so the Equals checks in the setters have an
        /// instance to call on.
        /// </summary>
        private string _name = string.Empty;
        private string _caption = string.Empty;
        private string _type = string.Empty;
        private string _value = string.Empty;

        /// <summary>
        /// Assigned through the setters, so each non-empty argument raises a notification during
        /// construction. value defaults to empty, which the XML writer treats as no value.
        /// </summary>
        public ParamItem(string name, string caption, string type, string value = "")
        {
            Name = name;
            Caption = caption;
            Type = type;
            Value = value;
        }

        /// <summary>наименование параметра.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal string comparison; the notification is raised only when the text
                // actually changes.
                if (!_name.Equals(value))
                {
                    _name = value;
                    NotifyPropertyChanged(() => Name);
                }
            }
        }
        /// <summary>Заголовок параметра.</summary>
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (!_caption.Equals(value))
                {
                    _caption = value;
                    NotifyPropertyChanged(() => Caption);
                }
            }
        }
        /// <summary>Тип параметра.</summary>
        public string Type
        {
            get { return _type; }
            set
            {
                if (!_type.Equals(value))
                {
                    _type = value;
                    NotifyPropertyChanged(() => Type);
                }
            }
        }
        /// <summary>Значение параметра.</summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // Besides Name, which is the key used to match Param nodes, Value is the only
                // member that the XML writer and reader touch.
                if (!_value.Equals(value))
                {
                    _value = value;
                    NotifyPropertyChanged(() => Value);
                }
            }
        }
    }

    /// <summary>Класс описывает О С Н О В Н У Ю совместимость двух типовых полномочий.</summary>
    public class RTypicalAuthorityCompatibility : QUARATOR.Core.ObservableObject
    {
        /// <summary>
        /// Default flag string with every flag cleared.
        /// </summary>
        public const string FLAG_EMPTY = "0000";

        private decimal _poid;
        private decimal _soid;
        private string _snam = string.Empty;
        private string _compFlag = RTypicalAuthorityCompatibility.FLAG_EMPTY;

        /// <summary>
        /// Snapshot of the flag string taken in the constructor, which NeedToSave compares against.
        /// </summary>
        private string _compFlagDef = RTypicalAuthorityCompatibility.FLAG_EMPTY;

        public RTypicalAuthorityCompatibility(decimal mainObj)
        {

        }
        /// <summary>
        /// Writes the flag string straight into the field, bypassing the setters. No exclusivity is
        /// enforced on the passed value, and the snapshot equals it, so NeedToSave starts false.
        /// </summary>
        public RTypicalAuthorityCompatibility(decimal poid, decimal soid, string snam, string compFlag = RTypicalAuthorityCompatibility.FLAG_EMPTY)
        {
            POID = poid;
            SOID = soid;
            SNAM = snam;
            _compFlag = compFlag;
            _compFlagDef = _compFlag;
        }

        /// <summary>ИД полномочия, к которому добавляется</summary>
        public decimal POID
        {
            get { return _poid; }
            set
            {
                // The POID and SOID setters store the value without raising PropertyChanged.
                if (_poid != value)
                {
                    _poid = value;
                }
            }
        }
        /// <summary>ИД объекта, который добавляется</summary>
        public decimal SOID
        {
            get { return _soid; }
            set
            {
                if (_soid != value)
                {
                    _soid = value;
                }
            }
        }
        /// <summary>Б/у имя ОБЪЕКТА типового полномочия, которое добавляется</summary>
        public string SNAM
        {
            get { return _snam; }
            internal set { _snam = value; }
        }
        /// <summary>Строка описывает объект: {SecObj_ID,SecObj_COD}</summary>
        public string SecObjFullName
        {
            // Joins SOID and SNAM with a comma; for example, SOID 15 and SNAM "ABC" give "15,ABC".
            get { return string.Format("{0},{1}", SOID, SNAM); }
        }

        /// <summary>Флажок совместимости</summary>
        /// <remarks>Описывает характе совместимости полномочий. 
        /// Для текущей версии действуют ограничения, что 4-ре этих флажка являются 
        /// взаимоисключающими, т.е. должен быть установлен только один флажок.
        /// Структура строки флагов: '4 цифры'. Например, FTA_CompRht = '0010'
        /// Формат позиций строки:
        /// 0 - [0|1] - Нет/Есть связь объекта родителя с объектом ребенка 
        /// 1 - [0|1] - При наличии объекта-родителя у объекта-ребенка - иметь возможность автоматической привязки.
        /// 2 - [0|1] - Объект родителя, и объект ребенка полностью независимы, но совместимы.
        /// 3 - [0|1] - Объект родителя, и объект ребенка независимы, но совместимы с ограничениями параметров.
        ///             Например, перечень параметров будет совместим если наименьшее значение параметра FTA_Limit1,общее для обоих, объекта-ребенка меньше текущего, 
        ///             а наибольшее значение параметра FTA_Limit1 объекта-родителя больше текущего.
        /// 4 - [0|1] - Объект родителя, с объектом ребенка полностью независимы, несовместимы
        /// 5-15 - Резервные</remarks>
        public string CompFlag
        {
            get { return _compFlag; }
        }

        /// <summary>Данный признак является основным при установке компатибельности. Если проставлен, то связи с полномочием объекта-родителя жестко связаны.</summary>
        public bool IsDependet
        {
            // Reads and writes flag position 1 through ByteGet and ByteSet. Setting it true also
            // sets IsCompatible, so marking a pair dependent marks it compatible too. Setting it
            // false touches nothing else.
            get { return _compFlag.ByteGet(1).Equals("1"); }
            set
            {
                if (value)
                {
                    _compFlag = _compFlag.ByteSet(1, "1");
                    // Trace: position 1 is set, then IsCompatible sets position 2 and clears
                    // positions 3 and 4, which leaves positions 1 and 2 set.
                    IsCompatible = true;
                }
                else
                {
                    _compFlag = _compFlag.ByteSet(1, "0");
                }
                NotifyPropertyChanged(() => IsDependet);
            }
        }
        public bool IsCompatible
        {
            get { return _compFlag.ByteGet(2).Equals("1"); }
            set
            {
                // Setting true clears IsCompatibleWithParam and IsInCompatible; setting false
                // clears IsDependet. The cascades stop there because the false branches of those
                // setters call no further setters.
                if (value)
                {
                    _compFlag = _compFlag.ByteSet(2, "1");
                    IsCompatibleWithParam = false;
                    IsInCompatible = false;
                }
                else
                {
                    _compFlag = _compFlag.ByteSet(2, "0");
                    IsDependet = false;
                }
                NotifyPropertyChanged(() => IsCompatible);
            }
        }
        public bool IsCompatibleWithParam
        {
            get { return _compFlag.ByteGet(3).Equals("1"); }
            set
            {
                if (value)
                {
                    // Setting true clears IsCompatible, which in turn clears IsDependet, and
                    // clears IsInCompatible, so only the parameter-limited flag remains among the
                    // four.
                    _compFlag = _compFlag.ByteSet(3, "1");
                    IsCompatible = false;
                    IsInCompatible = false;
                }
                else
                {
                    _compFlag = _compFlag.ByteSet(3, "0");
                }
                NotifyPropertyChanged(() => IsCompatibleWithParam);
            }
        }
        /// <summary>Показывает признак аносовместимости типовых полномочий.</summary>
        public bool IsInCompatible
        {
            get { return _compFlag.ByteGet(4).Equals("1"); }
            set
            {
                if (value)
                {
                    // Setting true clears the other three flags. IsDependet is cleared twice: once
                    // through IsCompatible and once directly. Each cascaded setter raises its own
                    // PropertyChanged, so one assignment produces several notifications, but
                    // neither CompFlag nor NeedToSave is notified.
                    _compFlag = _compFlag.ByteSet(4, "1");
                    IsCompatible = false;
                    IsDependet = false;
                    IsCompatibleWithParam = false;
                }
                else
                {
                    _compFlag = _compFlag.ByteSet(4, "0");
                }
                NotifyPropertyChanged(() => IsInCompatible);
            }
        }

        public bool NeedToSave
        {
            // Ordinal comparison with the constructor snapshot. A cascade can make a change
            // one-way: with IsDependet and IsCompatible set, setting IsCompatible false and then
            // true leaves IsDependet cleared, so NeedToSave stays true.
            get { return !_compFlagDef.Equals(_compFlag); }
        }
    }
}
