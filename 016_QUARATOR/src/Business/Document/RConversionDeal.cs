using System;
using System.Xml;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Interfaces;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Общий класс документов, в котором реализуется общий механизм записи и чтения из таблицы дополнительных параметров.
    /// </summary>
    public class RConversionDeal : RDocument<StandartConversionDealState>
    {
        //Для подготовки особых аттрибутов документа
        private RStructureBaseObject objSpecialAttributes;
        private XmlDocument objXmlDoc;
        private string sSpecialAttributesNodePath = "AdditionParameters/SpecialAttributes";

        /// <summary>
        /// Конструктор по умолчанию. Так делать нельзя
        /// </summary>
        public RConversionDeal()
            : base()
        {
        }


        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="ID">ID документа из таблицы DD_OPER_DBT</param>
        public RConversionDeal(decimal ID)
            : base()
        {
            // A missing document surfaces from Load as RDBSavedException and is rethrown as a
            // plain Exception carrying the ID.
            try
            {
                this.ID = ID;
                Load();
            }
            catch (RDBSavedException)
            {
                throw new Exception("Документ ИД" + ID.ToString() + " не найден");
            }
        }

        /// <summary>
        /// Специальные аттрибуты документа
        /// </summary>
        public decimal? SpecialAttributesStructID
        {
            get
            {
                decimal? retVal = null;
                // The structure ID is the default value of the "XmlShemaID" attribute; with no
                // such attribute the property is null and SpecialAttributes stays null.
                IAttribute specAttr = this.MetadataObject.Attributes.FindByAnyName("XmlShemaID");
                if (specAttr != null)
                    retVal = (decimal?)specAttr.GetDefaultValue(this);
                return retVal;
            }
        }

        /// <summary>
        /// Структура этого документа, которую мы генерим динамически, чтобы подставить в нее необходимые кредитные параметры.
        /// Храняться в соответствующих графах с именем NAME "файл" и самим XML в СLOB в таблице DD_OPER_DBT
        /// </summary>
        public RStructureBaseObject SpecialAttributes
        {
            get
            {
                // Rebuilds the structure when none exists yet or when the structure ID has
                // changed, so edits made to an old structure are discarded on a type change.
                if ((this.objSpecialAttributes == null && this.SpecialAttributesStructID != null)
                    || (this.SpecialAttributesStructID != null
                        && this.objSpecialAttributes.TypeID != this.SpecialAttributesStructID.Value))
                //если пока еще не создали аттрибутов для кредитной структуры, а ID какой-то из структуры получили,
                //или получили ID структуры, отличный от текущего
                {
                    this.objSpecialAttributes = new RStructureBaseObject((long)this.SpecialAttributesStructID.Value, ObjectUsingMode.Edited);

                    // With empty XMLInfo there is nothing to parse, so the structure is marked New
                    // instead.
                    if (!string.IsNullOrEmpty(this.XMLInfo))
                    {
                        //если информация в XML точно заполнена (например может быть условие несостоявшейся трансформации XML,
                        // т.е. одного из XML оказался пустым, хотя небыло свойства false у данного объекта)
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(this.XMLInfo);

                        // Находим соответствующую ноду
                        XmlNode xmlNode = xmlDoc.SelectSingleNode(this.sSpecialAttributesNodePath);
                        this.objSpecialAttributes.LoadFromXML(xmlNode);
                    }
                    else
                    {
                        this.objSpecialAttributes.New = true;
                    }
                }
                return this.objSpecialAttributes;
            }
            set
            {
                this.objSpecialAttributes = value;
                NotifyPropertyChanged(() => SpecialAttributes);
            }
        }

        /// <summary>
        /// XmlDoc 
        ///     Структура этого документа, которую мы генерим динамически, чтобы подставить в нее необходимые кредитные параметры.
        ///     Храняться в соответствующих графах с именем NAME "файл" и самим XML в СLOB в таблице DD_OPER_DBT
        /// </summary>
        private XmlDocument XmlDoc
        {
            get
            {
                // Parsed once and cached; later changes to XMLInfo are not reflected until the
                // setter replaces the document.
                if (this.objXmlDoc == null)
                {
                    this.objXmlDoc = new XmlDocument();
                    if (!string.IsNullOrEmpty(this.XMLInfo))
                        this.objXmlDoc.LoadXml(this.XMLInfo);
                }
                return this.objXmlDoc;
            }

            set
            {
                this.objXmlDoc = value;
                // Setting the document writes its serialized form back to XMLInfo, keeping the two
                // in step.
                this.XMLInfo = this.objXmlDoc.OuterXml;
                NotifyPropertyChanged(() => XmlDoc);
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (this.SpecialAttributes != null)
            {
                // Создаем или подготавливаем документ
                RObject.SetParamValuesXML(XmlDoc, sSpecialAttributesNodePath, new System.Collections.Generic.List<string>() { string.Empty });

                // Находим соответствующую ноду
                XmlNode xmlNode = this.XmlDoc.SelectSingleNode(this.sSpecialAttributesNodePath);
                this.SpecialAttributes.AppendToXML(xmlNode);
                // Stores only the root element's XML, which drops anything before the root element,
                // such as an XML declaration.
                this.XMLInfo = XmlDoc.DocumentElement.OuterXml;
            }

            // The base save runs after XMLInfo has been refreshed, so the persisted XML includes
            // the current special attributes.
            base.VirtSave(pConnection);
        }

    }
}
