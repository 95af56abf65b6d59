/*
 * Loads a stored text record by the id the activity supplies, parses it as an XML message with an
 * ED244 root, and exposes its answer details as bindable properties for a read-only form. The
 * constructor is the only place that parses: it fixes the record id, calls ParseXMLFile, and then
 * copies TypeTitle into Title. ParseXMLFile reads the text through ClobObjectValue, which in turn
 * loads ClobObject lazily. It accepts the message either without a namespace or in the
 * urn:cbr-ru:ed:v2.0 namespace. Every detail property is set only when its attribute or element is
 * present in the message.
 */
using System;
using System.Linq;
using System.Windows.Input;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.DataExport.DALDAVEL.Applications.Views.Windows;
using QUARATOR.Collection;
using System.Xml;
using System.Xml.Linq;


namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public class RUFEBMSpecificationOfRequisitesShowViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Id of the stored text record, or -1 when the activity gives none; it is read only by the
        /// first access to ClobObject.
        /// </summary>
        private decimal m_ClobId;
        private RLargeStringObject m_ClobObject;
        public RUFEBMSpecificationOfRequisitesShowViewModel(IActivity activity)
            : base(activity)
        {
            // The id falls back to -1 when ClobId is null or holds no value, and otherwise takes
            // the wrapped decimal.
            decimal id = (decimal)(((RUFEBMSpecificationOfRequisitesShowActivity)Activity).ClobId == null || !((RUFEBMSpecificationOfRequisitesShowActivity)Activity).ClobId.Value.HasValue ? -1 : ((RUFEBMSpecificationOfRequisitesShowActivity)Activity).ClobId.Value.Value);
            m_ClobId = id;
            // This must follow the assignment to m_ClobId, because parsing reads ClobObject, which
            // loads the record by that id. Title is set afterwards so that it gets the TypeTitle
            // chosen from the answer code; for a code outside the four handled ones, Title stays
            // null.
            ParseXMLFile();
            Title = TypeTitle;
        }
        /// <summary>
        /// хранилище
        /// </summary>
        public RLargeStringObject ClobObject
        {
            get
            {
                // The record is fetched from the factory once, on first read, and cached.
                // Assigning through the setter replaces it, but the detail properties are not
                // re-parsed, because parsing happens only in the constructor.
                if (m_ClobObject == null)
                {
                    m_ClobObject = RBusinessObjectFactory.Current.GetObject(m_ClobId, typeof(RLargeStringObject)) as RLargeStringObject;
                }
                return m_ClobObject;
            }
            set
            {
                m_ClobObject = value;
                RaisePropertyChanged(() => ClobObject);
            }
        }
        public string ClobObjectValue
        {
            get
            {
                // The text is recomputed on every read: it is pretty-printed when it parses as XML
                // and otherwise kept raw, and it is trimmed past any "?>" marker.
                string ClobValue = string.Empty;
                try
                {
                    // XElement.ToString re-indents the element and drops any XML declaration. If
                    // the text is not well-formed, the exception is swallowed and ClobValue stays
                    // empty, so the raw text is used below.
                    ClobValue = XElement.Parse(ClobObject.Value).ToString();
                }
                catch (Exception)
                {
                    ;
                }
                // This falls back to the raw stored text; an empty stored value stays empty here.
                if (ClobValue == string.Empty)
                    ClobValue = ClobObject.Value.ToString();
                // Example: the raw text "<?xml version=\"1.0\"?><ED244 .../>" becomes "<ED244
                // .../>".
                if (ClobValue.Contains(@"?>"))
                    ClobValue = cutOperands(ClobValue);
                return ClobValue;
            }
        }
        /// <summary>
        /// урезание комментариев из-за порчи кириллицы при выводе клоб-объекта
        /// </summary>
        /// <param name="cut">текст для урезания</param>
        /// <returns>слегка урезанный текст</returns>
        private string cutOperands(string cut)
        {
            // Split keeps every piece, so ms[1] is the text between the first and the second "?>",
            // or everything after the first one when only one is present. The Contains check
            // before the call guarantees that at least two pieces exist.
            string[] ms = cut.Split(new string[] { "?>" }, StringSplitOptions.None);
            return ms[1];
        }

        private DateTime m_AccDocDate;
        public DateTime AccDocDate
        {
            get
            {
                return m_AccDocDate;
            }
            set
            {
                m_AccDocDate = value;
                RaisePropertyChanged(() => AccDocDate);
            }
        }
        private string m_AccDocNo;
        public string AccDocNo
        {
            get
            {
                return m_AccDocNo;
            }
            set
            {
                m_AccDocNo = value; 
                RaisePropertyChanged(() => AccDocNo);
            }
        }
        private string m_PayerAcc;
        public string PayerAcc
        {
            get
            {
                return m_PayerAcc;
            }
            set 
            {
                m_PayerAcc = value;
                RaisePropertyChanged(() => PayerAcc);
            }
        }
        private string m_PayeeAcc;
        public string PayeeAcc
        {
            get
            {
                return m_PayeeAcc;
            }
            set
            {
                m_PayeeAcc = value;
                RaisePropertyChanged(() => PayeeAcc);
            }
        }
        private string m_PayerINN;
        public string PayerINN
        {
            get
            {
                return m_PayerINN;
            }
            set
            {
                m_PayerINN = value;
                RaisePropertyChanged(() => PayerINN);
            }
        }
        private string m_PayeeINN;
        public string PayeeINN
        {
            get
            {
                return m_PayeeINN;
            }
            set
            {
                m_PayeeINN = value;
                RaisePropertyChanged(() => PayeeINN);
            }
        }
        private string m_Sum;
        public string Sum
        {
            get
            {
                return m_Sum;
            }
            set
            {
                m_Sum = value;
                RaisePropertyChanged(() => Sum);
            }
        }
        private string m_PayerLongName;
        public string PayerLongName
        {
            get
            {
                return m_PayerLongName;
            }
            set
            {
                m_PayerLongName = value;
                RaisePropertyChanged(() => PayerLongName);
            }
        }
        private string m_PayeeLongName;
        public string PayeeLongName
        {
            get
            {
                return m_PayeeLongName;
            }
            set
            {
                m_PayeeLongName = value;
                RaisePropertyChanged(() => PayeeLongName);
            }
        }
        private string m_Purpose;
        public string Purpose
        {
            get
            {
                return m_Purpose;
            }
            set
            {
                m_Purpose = value;
                RaisePropertyChanged(() => Purpose);
            }
        }
        private string m_Address;
        public string Address
        {
            get
            {
                return m_Address;
            }
            set
            {
                m_Address = value;
                RaisePropertyChanged(() => Address);
            }
        }
        private string m_Header;
        public string Header
        {
            get
            {
                return m_Header;
            }
            set
            {
                m_Header = value;
                RaisePropertyChanged(() => Header);
            }
        }
        private string m_TypeHeader;
        public string TypeHeader
        {
            get
            {
                return m_TypeHeader;
            }
            set
            {
                m_TypeHeader = value;
                RaisePropertyChanged(() => TypeHeader);
            }
        }
        private string m_TypeTitle;
        public string TypeTitle
        {
            get
            {
                return m_TypeTitle;
            }
            set
            {
                m_TypeTitle = value;
                RaisePropertyChanged(() => TypeTitle);
            }
        }
        #region Команда закрытия формы
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    closeForm();
                });
            }
        }

        #endregion
        #region Закрытие формы
        private void closeForm()
        {
            CloseCommand.Execute(null);
        }
        #endregion

        private void ParseXMLFile()
        {
            // A message whose root is not ED244, or that lacks EDDefineAnswerInfo, returns early,
            // and every property keeps its default.
            XmlDocument xml_document = new XmlDocument();
            // With a null resolver, LoadXml does not fetch external DTDs or entities that the
            // document references.
            xml_document.XmlResolver = null;
            XmlNode node = null;
            XmlNamespaceManager manager = null;
            xml_document.LoadXml(ClobObjectValue);
            // The unprefixed path matches only elements in no namespace. A document declaring
            // urn:cbr-ru:ed:v2.0 as its default namespace is found by the prefixed query below
            // instead.
            node = xml_document.SelectSingleNode("ED244/EDDefineAnswerInfo");
            if (node == null)
            {
                manager = new XmlNamespaceManager(xml_document.NameTable);
                manager.AddNamespace("ed", "urn:cbr-ru:ed:v2.0");
                node = xml_document.SelectSingleNode("ed:ED244/ed:EDDefineAnswerInfo", manager);
            }
            // When neither form is found, the method stops: Header, TypeTitle and the detail
            // properties all stay unset.
            if (node == null) return;

            // A null manager means the unprefixed form matched, so each later query uses the same
            // form as the one that found the answer node.
            XmlAttributeCollection collection_0 = manager == null ? xml_document.SelectSingleNode("ED244/InitialED").Attributes : xml_document.SelectSingleNode("ed:ED244/ed:InitialED", manager).Attributes;
            // Example: EDNo="123" and EDDate="X" give "Ответ на исходное сообщение № 123 от X";
            // the date text is shown exactly as stored.
            Header = "Ответ на исходное сообщение № " + collection_0["EDNo"].Value + " от " + collection_0["EDDate"].Value;
            XmlAttribute typeCode = manager == null ? xml_document.SelectSingleNode("ED244").Attributes["EDDefineAnswerCode"] : xml_document.SelectSingleNode("ed:ED244", manager).Attributes["EDDefineAnswerCode"];
            // Only the codes 01, 02, 05 and 08 set a title; any other code leaves TypeTitle as it
            // was.
            switch (typeCode.InnerText)
            {
                case "01":
                    TypeTitle = @"Уточнение номера счета получателя (счет отсутствует)";
                    break;
                case "02":
                    TypeTitle = @"Уточнение номера счета и наименования получателя";
                    break;
                case "05":
                    TypeTitle = @"Подтверждение наименования получателя";
                    break;
                case "08":
                    TypeTitle = @"Подтверждение значений полей расчетного документа";
                    break;
                default:
                    break;
            }
            // TypeHeader always shows the raw code, so unknown codes are still visible, for
            // example "Тип: 07".
            TypeHeader = @"Тип: " + typeCode.InnerText;

            // Dates, numbers, accounts, tax ids and the sum are attributes of EDDefineAnswerInfo,
            // while names, purpose and address are child elements of it.
            XmlAttribute att_AccDocDate = node.Attributes["AccDocDate"];
            XmlAttribute att_AccDocNo = node.Attributes["AccDocNo"];
            XmlAttribute att_PayerAcc = node.Attributes["PayerAcc"];
            XmlAttribute att_PayeeAcc = node.Attributes["PayeeAcc"];
            XmlAttribute att_PayerINN = node.Attributes["PayerINN"];
            XmlAttribute att_PayeeINN = node.Attributes["PayeeINN"];
            XmlAttribute att_Sum = node.Attributes["Sum"];
            XmlNode node_PayerLongName = manager != null ? node.SelectSingleNode("ed:PayerLongName", manager) : node.SelectSingleNode("PayerLongName");
            XmlNode node_PayeeLongName = manager != null ? node.SelectSingleNode("ed:PayeeLongName", manager) : node.SelectSingleNode("PayeeLongName");
            XmlNode node_Purpose = manager != null ? node.SelectSingleNode("ed:Purpose", manager) : node.SelectSingleNode("Purpose");
            XmlNode node_Address = manager != null ? node.SelectSingleNode("ed:Address", manager) : node.SelectSingleNode("Address");
            // DateTime.Parse uses the current culture. Text it cannot read throws an exception,
            // which leaves the constructor.
            if (att_AccDocDate != null) AccDocDate = DateTime.Parse(att_AccDocDate.InnerText);
            if (att_AccDocNo != null) AccDocNo = att_AccDocNo.InnerText;
            if (att_PayerAcc != null) PayerAcc = att_PayerAcc.InnerText;
            if (att_PayeeAcc != null) PayeeAcc = att_PayeeAcc.InnerText;
            if (att_PayerINN != null) PayerINN = att_PayerINN.InnerText;
            if (att_PayeeINN != null) PayeeINN = att_PayeeINN.InnerText;
            // Sum is kept as the attribute text, with no numeric conversion.
            if (att_Sum != null) Sum = att_Sum.InnerText;
            if (node_PayerLongName != null) PayerLongName = node_PayerLongName.InnerText;
            if (node_PayeeLongName != null) PayeeLongName = node_PayeeLongName.InnerText;
            if (node_Purpose != null) Purpose = node_Purpose.InnerText;
            if (node_Address != null) Address = node_Address.InnerText;
        }
    }
}
