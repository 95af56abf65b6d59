/*
 * Base for XML-backed GCAS query documents. The request body is an XML string in the inherited
 * XMLInfo field. It is parsed lazily into an XmlDocument and then into an RStructureBaseObject
 * built with the schema ID from d_shemaIdFromMetadata. Typed getters and setters reach values by
 * dotted paths: each one serialises the structure object and reparses it, and setters store the
 * edited XML through XMLShema, which drops both caches. VirtSave writes the structure into XMLInfo
 * before the base save, and GetQuery picks the subclass from a stored type ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using System.Xml;
using System.Xml.Linq;
using QUARATOR.Business.Document;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Legal
{
   /// <summary>
   /// Базовый класс для запросов в систему GCAS;
   /// Класс реализует работу с полем XMLInfo таблицы N42, и предоставляет сам документ класса, как структуру XML.
   /// </summary>
   public class RBaseGCASQuery : RDocument<GCASQueryState>
   {
      /// <summary>Строчное представление загружаемой XMLStructure файла</summary>
      private XmlDocument xml_XMLShemaAttributes;

      /// <summary>Xml-представление загружаемого объекта </summary>
      private RStructureBaseObject u_xmlStructureObject;

      /// <summary>
      /// ID загружаемого подтипа.
      /// </summary>
      protected virtual long d_shemaIdFromMetadata
      {
         // Subclasses override this to choose the metadata schema that XmlStructureObject is built
         // from. The value is read each time the structure object is rebuilt.
         get { return 961; }
      }
    
    #region Конструкторы

      /// <summary>
      /// Конструктор запроса
      /// </summary>
      public RBaseGCASQuery(decimal id) : base(id) {}

      /// <summary>
      /// Конструктор запроса
      /// </summary>
      public RBaseGCASQuery(bool isNew)
      {
         // Only a new query gets the operating date, the current user as creator in OIDS, and the
         // Created state. With isNew false, those stay as the base constructor left them.
         New = isNew;
         if (New)
         {
            StartDate = REnvironment.Current.OperDate;
            OIDS = REnvironment.Current.User.ID;
            ApplicationState = GCASQueryState.Created;
         }
      }
        /// <summary>
        /// Конструктор запроса
        /// </summary>
        public RBaseGCASQuery()
        {
            // Unlike the bool constructor, this one always stamps the operating date, current user
            // and Created state. The subclasses' bool and parameterless constructors chain here
            // implicitly.
            StartDate = REnvironment.Current.OperDate;
            OIDS = REnvironment.Current.User.ID;
            ApplicationState = GCASQueryState.Created;
        }

    #endregion /Конструкторы
        
    #region Свойства

    /// <summary>
    /// XML представление полей 
    /// </summary>
      public string XMLShema
      {
         get
         {
            // CheckLoad runs first, so a lazily loaded document has XMLInfo filled before it is
            // read. A null value is normalised to an empty string and stored back, so this getter
            // returns "" rather than null.
            CheckLoad();
            if (string.IsNullOrEmpty(XMLInfo))
               XMLInfo = "";
            return XMLInfo;
         }
         set 
         {
            // Writing the XML drops both the parsed XmlDocument and the structure object, so the
            // next read of XmlStructureObject reparses the new text. Both change notifications
            // fire because both views changed.
            XMLInfo = value;
            xml_XMLShemaAttributes = null;
            u_xmlStructureObject = null;
            RaisePropertyChanged(() => XMLShema);
            RaisePropertyChanged(() => XmlStructureObject);
         } 
      }

      /// <summary>
      /// Проперти для XMLShemaAttributes
      /// <para>Если значение не было загружено - грузит его</para>
      /// </summary>
      protected XmlDocument XMLShemaAttributes
      {
         get
         {
            CheckLoad();
            // The text is parsed only when the cache is empty and XMLShema is non-empty. Empty XML
            // leaves this null, and XmlStructureObject then builds a structure without loading
            // anything into it.
            if (xml_XMLShemaAttributes == null && !string.IsNullOrEmpty(XMLShema))
            {
               xml_XMLShemaAttributes = new XmlDocument();
               // With XmlResolver set to null, LoadXml does not resolve external DTDs or entities
               // referenced in the stored text.
               xml_XMLShemaAttributes.XmlResolver = null;
               xml_XMLShemaAttributes.LoadXml(XMLShema);
            }
            return xml_XMLShemaAttributes;
         }
      }
      
      /// <summary>
      /// Режим RBase объекта
      /// </summary>
      public ObjectUsingMode XMLUsingMode { get; set; }
      
      /// <summary>
      /// Структурируемый Xml объект
      /// )
      /// </summary>
      public RStructureBaseObject XmlStructureObject
      {
         get
         {
            // The structure object is built on the first read after construction or after XMLShema
            // was assigned. It is created from the schema ID, then loaded from the parsed document
            // when one exists.
            if (u_xmlStructureObject == null)
            {
               string xp = this["XMLShemaType"]?.Value as string;
               long? tID = d_shemaIdFromMetadata;
               if (tID != null)
               {
                  u_xmlStructureObject = new RStructureBaseObject(tID.Value, XMLUsingMode);
                  if (XMLShemaAttributes != null)
                  {
                     XmlNodeList lst = XMLShemaAttributes.ChildNodes;
                     // ChildNodes counts every top-level node. Text with an XML declaration or a
                     // leading comment before the root has two or more nodes and raises an
                     // exception; a bare root element is accepted.
                     if (lst.Count == 1)
                     {
                        XmlNode node = lst[0];
                        u_xmlStructureObject.LoadFromXML(XMLShemaAttributes);
                     }
                     else
                        throw new Exception("не распознаный XML ");
                  }
               }
               else
                  throw new Exception("В метаданных не найдена схема XML представления атрибутов запроса");
            }
            return u_xmlStructureObject;
         }
      }

      /// <summary>
      /// Проперти, показывающиее, необходимо ли документ перезаписать
      /// </summary>
      public override bool NeedToSave
      {
         get
         {
            // Reading this builds XmlStructureObject if needed, so unparseable XML surfaces here
            // as an exception. The document needs saving when either the base fields or the
            // structure object report changes.
            bool xRes = false;
            if (XmlStructureObject != null)
               xRes = XmlStructureObject.NeedToSave;
            return (base.NeedToSave || xRes);
         }
      }
        /// <summary>
        /// Код поиска в ЭПС
        /// </summary>
        [RValidateProperty]
        public string PSFL
        {
            get
            {
                // PSFL is stored in the inherited DOCA field. P002 is also notified because P002
                // validation reads PSFL.
                return DOCA;
            }
            set
            {
                DOCA = value;
                RaisePropertyChanged(() => PSFL);
                RaisePropertyChanged(() => P002);
            }
        }

        /// <summary>
        /// Код поиска в ЭПС
        /// </summary>
        [RValidateProperty]
        public string P002
        {
            get
            {
                // The card number is read from RequestInfo.OperationInfo.CardNumber on every
                // access, which re-serialises the structure object each time. A missing path
                // returns an empty string.
                return GetCardNumber();
            }
            set
            {
                // pr_SetXMLValue replaces XMLShema, so this write also resets the cached structure
                // object.
                SetCardNumber(value);
                RaisePropertyChanged(() => P002);
            }
        }

        /// <summary>
        /// Filled only through the card property. Assigning P002 directly does not update it, yet
        /// P002 validation depends on it.
        /// </summary>
        private ICard _card = null;


        [RValidateProperty]
        public decimal? Amount
        {
            get
            {
                // Amount is null whenever Sum is null, which holds while no sum was assigned and
                // no currency is known.
                if (Sum != null)
                    return Sum.Amount;
                
                return null;
            }
            set
            {
                // The amount goes into the RSum, and its minimal-unit value is then written to
                // RequiredSum, so the XML holds the stored form. A non-null Sum, and so a known
                // currency, is required here.
                Sum.Amount = value;
                SetRequiredSum(_sum.AmountInMinimalUnit);
                RaisePropertyChanged(() => Amount);
            }
        }

        public RSum Sum
        {
            get
            {
                // The sum is built lazily from Currency and the stored RequiredSum, with a missing
                // value counting as zero. The minimal-unit amount is written straight back, so the
                // first read of Sum edits the XML and resets the structure object.
                if (_sum == null && Currency != null)
                {
                    decimal? requiredSum = GetRequiredSum();
                    if (requiredSum == null)
                        requiredSum = new decimal(0);
                    _sum = new RSum(Currency, requiredSum.Value);
                    SetRequiredSum(_sum.AmountInMinimalUnit);
                }
                return _sum;
            }
            set
            {
                _sum = value;
                // Assigning Sum overwrites RequiredSum in the XML at once. A null value cannot be
                // assigned, because AmountInMinimalUnit is read from it.
                SetRequiredSum(_sum.AmountInMinimalUnit);
            }
        }

        private RSum _sum;

        /// <summary>
        /// Cached currency, loaded from the RequiredSumCur code on first read and replaced by the
        /// Currency setter.
        /// </summary>
        private RCurrency _currency;

        [RValidateProperty]
        public RCurrency Currency
        {
            get
            {
                // A missing or empty RequiredSumCur leaves the cache null, so the lookup repeats
                // on each read until a code is stored. A present code creates an RCurrency with
                // that ID and loads it.
                if (_currency == null)
                {
                    int? curID = GetRequiredSumCur();
                    if (curID != null)
                    {
                        _currency = new RCurrency();
                        _currency.ID = curID.Value;
                        _currency.Load();
                    }
                }
                return _currency;
            }
            set
            {
                // The code is written to the XML before the cache changes. An existing sum is
                // moved to the new currency, while clearing the currency also drops the sum, so
                // Sum reads as null.
                SetREquiredSumCur(value != null ? value.ID : (decimal?)null);
                _currency = value;
                if (value != null && _sum != null)
                    _sum.Currency = value;
                else
                    _sum = null;
                RaisePropertyChanged(() => Currency);
                RaisePropertyChanged(() => Sum);

            }
        }
        
        /// <summary>
      /// Код карты
      /// </summary>
      public ICard card
      {
         get
         {
            return _card;
         }
         set
         {
            // Assigning a card copies its PAN into P002 and so into the XML. Assigning null clears
            // only this field and leaves the stored number as it was.
            _card = value;
            if (_card != null)
            {
                P002 = _card.PAN;
                RaisePropertyChanged(() => P002);
            }
         }
      }
    #endregion

    #region Метод проверки значения

    /// <summary>
    /// Проверка
    /// </summary>
    /// <param name="propName">Наименование свойства</param>
    /// <param name="propValue">Значение свойства</param>
    /// <returns>Коллекция ошибок</returns>
      protected override IErrorCollection VirtCheckValue(string propName, object propValue)
      {
         IErrorCollection errors = base.VirtCheckValue(propName, propValue);
         // Only PSFL and P002 are checked here; other names get the base errors unchanged.
         // Subclasses call this first and add their own checks.
         switch (propName)
         {
            case "PSFL":
                // PSFL passes only when it is non-empty and differs from the name of
                // GSPaymentSystems.NONE. Any other value falls through to the error.
                if (!string.IsNullOrEmpty(PSFL) && !PSFL.Equals(GSPaymentSystems.NONE.ToString()))
                    break;

                IError err = new RError("TEXT", "Не указана система, для которой регистрируется запрос");
                errors.Add(err);
                break;

            case "P002":
                // With PSFL empty, the card check is skipped; that case is reported under PSFL
                // itself.
                if (string.IsNullOrEmpty(PSFL))
                    break;

                if (card == null)
                {
                    IError errCard = new RError("TEXT", "Карта с указанным номером не найдена");
                    errors.Add(errCard);
                    break;
                }

                // System codes are compared exactly and case-sensitively. One code requires the
                // card's membership check plus a PAN of exactly 16 characters beginning with 5, so
                // a 19-character PAN fails even if the card belongs to that system. The other code
                // checks membership only, and any other code adds no card error.
                if (PSFL == "MCI")
                {
                    if (!card.IsMCICard())
                    {
                        IError errsys = new RError("TEXT", "В системе MasterCard Global Service карты с указанным номером не обслуживаются (карта не принадлежит платежной системе MCI)");
                        errors.Add(errsys);
                    }
                    else if (card.PAN.Length != 16 || !card.PAN.StartsWith("5"))
                    {
                        IError errsys = new RError("TEXT", "В системе MasterCard Global Service карты с указанным номером не обслуживаются (номер карты должен начинаться на цифру 5 и состоять из 16 цифр)");
                        errors.Add(errsys);
                    }
                }
                else if (PSFL == "VISA")
                {
                    if (!card.IsVisaCard())
                    {
                        IError errsys = new RError("TEXT", "В системе VISA Global Customer Assistance Services карты с указанным номером не обслуживаются (карта не принадлежит платежной системе VISA)");
                        errors.Add(errsys);
                    }
                }
                break;


         }
         return errors;
      }
    #endregion

    #region Виртуальные методы (Сохранение, перезагрузка)
      /// <summary>
      /// Виртуальный метод сохранение объекта
      /// </summary>
      protected override void VirtSave(IRSaveProvider pConnection)
      {
         try
         {
               // The structure object is serialised onto a fresh root document, and its inner XML
               // replaces XMLInfo before the base save. Edits made through the structure object
               // are therefore stored even if XMLShema was never assigned.
               XDocument newXml = new XDocument(new XElement("root"));
               XmlDocument xmlDoc = newXml.ToXmlDocument();

               XmlNode bufXmlNode = XmlStructureObject.AppendToXML(xmlDoc);
               // Only the content of the node returned by AppendToXML is kept, not the node
               // itself.
               string xmlShem = bufXmlNode.InnerXml;
               XMLInfo = xmlShem;
               base.VirtSave(pConnection);
         }
         catch (RGeneralException rEx)
         {
            throw rEx;
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }
    #endregion /Виртуальные методы (Сохранение, перезагрузка)

    #region Работа с XML представлением

      /// <summary>
      /// Возвращает XML, представленный в виде строки
      /// </summary>
      /// <returns>XML, представленный в виде строки</returns>
      protected string pr_getXMLStringFromXMLStructure()
      {
         // This is the same serialisation as in VirtSave, without storing the result. A structure
         // that appends nothing yields an empty string, which the value accessors treat as not
         // found.
         XDocument newXml = new XDocument(new XElement("root"));
         XmlDocument xmlDoc = newXml.ToXmlDocument();


         XmlNode bufXmlNode = XmlStructureObject.AppendToXML(xmlDoc);
         string xmlShem = bufXmlNode.InnerXml;

         return xmlShem;
      }

      /// <summary>
      /// Получить значение XML-схемы(значение параметра или атрибута операции)
      /// </summary>
      /// <param name="basePath">Путь элемента, <example>RequestInfo.OperationInfo</example></param>
      /// <param name="attributeName">Имя атрибута, <example>SenderDate</example></param>
      /// <param name="val">Выходящее значение.</param>
      /// <returns></returns>
      protected bool pr_GetXMLValue(string basePath, string attributeName, out object val)
      {
         bool result = false;
         // val starts as a non-null placeholder, so callers must check the returned flag rather
         // than test val for null.
         val = new object();

         //Формируем строчное значение из СДО-шных объектов
         string xmlSchem = pr_getXMLStringFromXMLStructure();
         if (string.IsNullOrEmpty(xmlSchem))
            return false;
         //Получаем объекты XML для работы
         XmlDocument lclSaveXml = new XmlDocument();
         lclSaveXml.XmlResolver = null;
         lclSaveXml.LoadXml(xmlSchem);

         //преобразуем XMLDoc в XDoc LinQ
         XDocument doc = lclSaveXml.ToXDocument();
         // The path is resolved against the root of a reparsed copy, so a read never changes the
         // cached XmlDocument or structure object.
         XElement bufXEnb = pr_getElemByPath(basePath, doc.Root);
         if (bufXEnb == null)
            return false;

         // With an attribute name, the first attribute whose name matches is returned, and a
         // missing attribute gives false. With an empty name, the element's Value is returned: the
         // joined text of all its descendants.
         if (!string.IsNullOrEmpty(attributeName))
         {
            foreach (XAttribute attr in bufXEnb.Attributes())
            {
               if (attr.Name == attributeName)
               {
                  val = attr.Value;
                  result = true;
                  break;
               }
            }
         }
         else
         {
            val = bufXEnb.Value;
            result = true;
         }

         return result;
      }

      /// <summary>
      /// Задать значение XML-схемы(значение параметра или атрибута операции)
      /// </summary>
      /// <param name="basePath">Путь элемента, <example>RequestInfo.OperationInfo</example></param>
      /// <param name="attributeName">Имя атрибута, <example>SenderDate</example></param>
      /// <param name="val">Выходящее значение.</param>
      /// <returns></returns>
      protected bool pr_SetXMLValue(string basePath, string attributeName, object val)
      {
         // Edits a reparsed copy of the XML. When the path resolves, the copy is written back even
         // if the named attribute was absent; nothing then changes and the method returns false.
         bool result = false;

         //Формируем строчное значение из СДО-шных объектов
         string xmlSchem = pr_getXMLStringFromXMLStructure();
         if (string.IsNullOrEmpty(xmlSchem))
            return false;
         //Получаем объекты XML для работы
         XmlDocument lclSaveXml = new XmlDocument();
         lclSaveXml.XmlResolver = null;
         lclSaveXml.LoadXml(xmlSchem);

         //преобразуем XMLDoc в XDoc LinQ
         XDocument doc = lclSaveXml.ToXDocument();
         XElement bufXEnb = pr_getElemByPath(basePath, doc.Root);
         if (bufXEnb == null)
            return false;

         if (!string.IsNullOrEmpty(attributeName))
         {
            foreach (XAttribute attr in bufXEnb.Attributes())
            {
               if (attr.Name == attributeName)
               {
                  // A null value is written as an empty string. Other values use SetValue's XML
                  // formatting, so decimals and dates come out in invariant XML form.
                  attr.SetValue(val ?? "");
                  result = true;
                  break;
               }
            }
         }
         else
         {
            bufXEnb.SetValue(val ?? "");
            result = true;
         }
         // doc.ToString() writes no XML declaration, so the stored text still meets
         // XmlStructureObject's one-child rule. Assigning XMLShema also drops both caches.
         XMLShema = doc.ToString();
         return result;
      }

      /// <summary>
      /// Внутренний метод, который устанавливает значение в XML по указанному пути ноды xElem
      /// </summary>
      /// <param name="basePath">Путь</param>
      /// <param name="xElem">бьекта XML, у которого необходимо задать значение</param>
      /// <param name="val">Задаваемое значение</param>
      /// <returns>Результат выполнения</returns>
      private bool pr_setElemValue(string basePath, XElement xElem, object val)
      {
         bool result = false;
         // Walks the same dotted path as pr_getElemByPath and sets the found element's value. It
         // returns false on a root-name mismatch or an unparseable index. Unlike pr_SetXMLValue, a
         // null val is not mapped to an empty string here.
         string[] xPath = basePath.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

         XElement bufXel = xElem;

         if (bufXel.Name != xPath[0])
            return false;

         for (int i = 1; i < xPath.Length; i++)
         {
            int ind = -1;
            string pathNode = xPath[i];
            #region Выделяем индекс элемента
            if (pathNode.Contains("["))
            {
               StringBuilder xSB = new StringBuilder(pathNode);
               for (int k = 0; k < xSB.Length; k++)
               {
                  char xChar = xSB[k];
                  if (xChar.ToString() == "[")
                  {
                     string xStr = "";
                     try
                     {
                        while (true)
                        {
                           k++;
                           char cChar = xSB[k];
                           if (cChar.ToString() != "]")
                              xStr += xSB[k].ToString();
                           else
                           {
                              ind = Convert.ToInt32(xStr);
                              break;
                           }
                        }

                     }
                     catch (Exception)
                     {
                        return false;
                     }
                  }
               }
            }
            #endregion
            if (ind == -1)
            {
               bool findNode = false;
               foreach (XElement xEl in bufXel.Elements())
               {
                  if (xEl.Name == xPath[i])
                  {
                     bufXel = xEl;
                     findNode = true;
                     break;
                  }
               }
               if(!findNode)
                  bufXel = null;
            }
            else
            {
               List<XElement> xListXel = bufXel.Elements().ToList();
               bufXel = xListXel[ind];
            }
         }
         if (bufXel != null)
         {
            bufXel.SetValue(val);
            return true;
         }


         return result;
      }

      /// <summary>
      /// метод получения элемента по строковому пути относительно переданного элемента
      /// </summary>
      /// <param name="basePath">Путь</param>
      /// <param name="xElem">объекта XML, который является корнем относительного пути</param>
      /// <returns>Результат выполнения</returns>
      private XElement pr_getElemByPath(string basePath, XElement xElem)
      {
         // The first segment must equal xElem's own name. For example,
         // "RequestInfo.OperationInfo.CardNumber" starts at a RequestInfo root, takes its first
         // child named OperationInfo, then that element's first child named CardNumber. A last
         // segment with no matching child yields null.
         string[] xPath = basePath.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

         XElement bufXel = xElem;

         if (bufXel.Name != xPath[0])
            return null;

         for (int i = 1; i < xPath.Length; i++)
         {
            int ind = -1;
            string pathNode = xPath[i];
            #region Выделяем индекс элемента
            // A segment with [n] selects the child element at zero-based position n whatever its
            // name, so "RequestInfo.X[2]" returns the third child of RequestInfo. With several
            // bracket groups in one segment, the last one wins.
            if (pathNode.Contains("["))
            {
               StringBuilder xSB = new StringBuilder(pathNode);
               for (int k = 0; k < xSB.Length; k++)
               {
                  char xChar = xSB[k];
                  if (xChar.ToString() == "[")
                  {
                     string xStr = "";
                     try
                     {
                        while (true)
                        {
                           k++;
                           char cChar = xSB[k];
                           if (cChar.ToString() != "]")
                              xStr += xSB[k].ToString();
                           else
                           {
                              ind = Convert.ToInt32(xStr);
                              break;
                           }
                        }

                     }
                     catch (Exception)
                     {
                        // The text between the brackets goes through Convert.ToInt32. A
                        // non-numeric index, or a missing closing bracket that makes the scan read
                        // past the end, makes the whole lookup return null.
                        return null;
                     }
                  }
               }
            }
            #endregion
            if (ind == -1)
            {
               bool findNode = false;
               foreach (XElement xEl in bufXel.Elements())
               {
                  if (xEl.Name == xPath[i])
                  {
                     bufXel = xEl;
                     findNode = true;
                     break;
                  }
               }
               if (!findNode)
                  bufXel = null;
            }
            else
            {
               List<XElement> xListXel = bufXel.Elements().ToList();
               bufXel = xListXel[ind];
            }
         }
         return bufXel;
      }
      #endregion /Работа с XML представлением

      #region Методы для работы с атрибутами запроса 

   #region GetMethods
      /// <summary>
      /// Получить Код карты
      /// </summary>
      public string GetCardNumber()
      {
         string xVal = "";
         object val = null;
         // An empty attribute name selects the element text, and a missing path gives an empty
         // string rather than null.
         if(pr_GetXMLValue("RequestInfo.OperationInfo.CardNumber", "", out val))
            xVal = val.ToString();
         return xVal;
      }

      /// <summary>
      /// Получить номер запроса
      /// </summary>
      public string GetRequestNumber()
      {
         string xVal = "";
         object val = null;
         if(pr_GetXMLValue("RequestInfo.RequestNumber", "", out val))
            xVal = val.ToString();
         return xVal;
      }

      /// <summary>
      /// Возвращает код валюты требуемой суммы
      /// </summary>
      public int? GetRequiredSumCur()
      {
         string xVal = "";
         object val = null;
         // SetREquiredSumCur writes a whole decimal such as 5 as "5", which Convert.ToInt32 reads
         // back as 5. Non-integer text throws here.
         if (pr_GetXMLValue("RequestInfo.OperationInfo.RequiredSumCur", "", out val))
            xVal = val.ToString();

         if (string.IsNullOrEmpty(xVal))
            return null;
         else
            return Convert.ToInt32(xVal);
      }

      /// <summary>
      /// Возвращает требуемую сумму в минимальных единицах валюты.
      /// </summary>
      public decimal? GetRequiredSum()
      {
         string xVal = "";
         object val = null;
         // The value is in minimal currency units, as SetRequiredSum stores it. An empty element
         // returns null, which the Sum getter treats as zero.
         if (pr_GetXMLValue("RequestInfo.OperationInfo.RequiredSum", "", out val))
            xVal = val.ToString();
         if (string.IsNullOrEmpty(xVal))
            return null;
         else
            return Convert.ToDecimal(xVal);
      }

      /// <summary>
      /// Получить код причины отказа в выполнении запроса
      /// </summary>
      public decimal? GetRejectStatus()
      {
         string xVal = "";
         object val = null;
         // Parsed the same way as the required sum: null when the element is absent or empty.
         if (pr_GetXMLValue("RequestInfo.RejectStatus", "", out val))
            xVal = val.ToString();
         if (string.IsNullOrEmpty(xVal))
            return null;
         else
            return Convert.ToDecimal(xVal);
      }

      /// <summary>
      /// Получить дату входящей операции
      /// </summary>
      /// <returns></returns>
      public DateTime? GetCommingDate()
      {
         DateTime xRes;
         string xVal = null;
         object val = null;
         if (pr_GetXMLValue("RequestInfo.RegDate", "", out val))
            xVal = val.ToString();
         // DateTime.TryParse turns unparseable text into null instead of throwing. SetCommingDate
         // writes dates in XML round-trip form, which TryParse reads back.
         if (!string.IsNullOrEmpty(xVal) && DateTime.TryParse(xVal, out xRes))
            return xRes;
         else
            return null;
      }

      #endregion /GetMethods

      #region SetMethods
      /// <summary>
      /// задать требуемую сумму
      /// </summary>
      public void SetRequiredSum(decimal? requredSummInMinimalunits)
      {
         // A missing sum is written as an empty string, which leaves an empty element that
         // GetRequiredSum reads as null.
         if (requredSummInMinimalunits != null)
            pr_SetXMLValue("RequestInfo.OperationInfo.RequiredSum", "", requredSummInMinimalunits);
         else
            pr_SetXMLValue("RequestInfo.OperationInfo.RequiredSum", "", "");
      }

      /// <summary>
      /// задать код валюты 
      /// </summary>
      public void SetREquiredSumCur(decimal? requiredSumCur)
      {
         if (requiredSumCur != null)
            pr_SetXMLValue("RequestInfo.OperationInfo.RequiredSumCur", "", requiredSumCur);
         else
            pr_SetXMLValue("RequestInfo.OperationInfo.RequiredSumCur", "", "");
      }

      /// <summary>
      /// задать дату входящей операции
      /// </summary>
      public void SetCommingDate(DateTime? date)
      {
         // A null date is written as an empty value.
         pr_SetXMLValue("RequestInfo.RegDate", "", date);
      }

      /// <summary>
      /// задать номер карты 
      /// </summary>
      public void SetCardNumber(string CardNumber)
      {
         // The P002 setter and the card property both end here. Writing the number this way leaves
         // the card field as it was.
         pr_SetXMLValue("RequestInfo.OperationInfo.CardNumber", "", CardNumber);
      }

      /// <summary>
      /// задать номер карты, указанный в пуле.
      /// </summary>
      public void SetPullCardNumber(string CardNumber)
      {
         // PullCardNumber sits directly under RequestInfo, one level above CardNumber.
         pr_SetXMLValue("RequestInfo.PullCardNumber", "", CardNumber);
      }
      #endregion /SetMethods
      #endregion /Методы для работы с атрибутами запроса 

      #region Статические методы, вызываемые из фобрики

      /// <summary>
      /// Метод, создающий для переданного ID - нужный объект
      /// </summary>
      /// <param name="id">идентификатор полученного востребования из ЭПС</param>
      /// <returns>Запрос GCAS</returns>
      public static RBaseGCASQuery GetQuery(decimal id)
      {
         RBaseGCASQuery qResult = null;
         decimal qTypeId = -1;
         try
         {
            // Reads the stored object type for the document ID. Any exception during the read,
            // including a database null that Convert.ToDecimal cannot convert, returns null.
            string cmdTxt = "select N42OBTP from N42 where N42DOID=:DocID";
            RBaseCommand cmd = new RBaseCommand(cmdTxt);
            cmd.Parameters.Add("DocID", id);
            using (IRSaveProvider pProv = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            using (IDataReader reader = pProv.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
               if (reader.Read())
               {
                  object obj = reader[0];
                  if (obj != null)
                     qTypeId = Convert.ToDecimal(obj);
               }
            }
         }
         catch (RGeneralException)
         {
            return null;
         }
         catch (Exception)
         {
            return null;
         }

         // Only types 964, 965, 968 and 969 produce a query, each built from the ID and marked not
         // new. No row leaves qTypeId at -1, and that or any other type returns null.
         if (qTypeId == 964)
            qResult = new RGCASQueryForCash(id) { New = false };
         else if (qTypeId == 965)
            qResult = new RGCASReplacmentCardQuery(id) { New = false };
         else if (qTypeId == 968)
            qResult = new RGCASReplacmentCardFromPullQuery(id) { New = false };
         else if (qTypeId == 969)
            qResult = new RGCASQueryForCashFromPull(id){New = false};

         return qResult;
      }
      #endregion

   }
}
