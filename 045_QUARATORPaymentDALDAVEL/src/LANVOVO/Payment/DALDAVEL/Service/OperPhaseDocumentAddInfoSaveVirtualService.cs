/*
 * Supplies the parameters for one call of the service that adds an additional-info record to the
 * virtual tables. Owner is fixed at construction and gives the entity type and ID. The caller sets
 * Attr before each Execute, as SaveInVirtualTables does in its loop over attributes, so one
 * instance serves many attributes. INFO turns the current value into text.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace LANVOVO.Payment.DALDAVEL.Service
{
    /// <summary>
    /// Сервис сохранения документов доп. информации в вирутальных таблицах B88
    /// </summary>
	[RServiceNameAttribute("VIRTUAL_TABLES.ADD_VIRTUAL_B88", AutoAddErrorParam = false)]
	internal class OperPhaseDocumentAddInfoSaveVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="owner">Объект - владелец документа доп. информации</param>
        public OperPhaseDocumentAddInfoSaveVirtualService(RObject owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Атрибут доп.информации
        /// </summary>
        [RNonServiceProperty]
		public IAttributeValue Attr { get; set; }

        /// <summary>
        /// Объект - владелец документа доп. информации
        /// </summary>
        [RNonServiceProperty]
		RObject Owner { get; set; }

        /// <summary>
        /// Идентификатор категории признака доп. информации 
        /// </summary>
        [RServiceProperty("INCD")]
        decimal? INCD 
        {
            get
            {
                // Reads the category from the attribute's realization, so Attr must be assigned
                // before Execute; SaveInVirtualTables assigns only attributes flagged
                // IsHasDopInfoRealization.
                return Attr.Attribute.DopInfoRealization.CategoryID;
            }
        }

        /// <summary>
        /// Идентификатор типа сущности
        /// </summary>
        [RServiceProperty("MBST")]
        decimal? MBST
        {
            get
            {
                return Owner.TypeID;
            }
        }

        /// <summary>
        /// Идентификатор сущности
        /// </summary>
        [RServiceProperty("MBID")]
        decimal? MBID
        {
            get
            {
                return Owner.ID;
            }
        }

        /// <summary>
        /// Информация документа
        /// </summary>
        [RServiceProperty("INFO")]
        string INFO 
        {
            get
            {
                // A list value is joined item by item; any other value is written as its own text.
                var listValue = Attr as IAttributeListValue;
                string listInfo = string.Empty;
                if (listValue != null)
                {
                    var listInfos = new System.Text.StringBuilder();
                    foreach (IAttributeValue val in listValue.AttributeValues)
                    {
                        var info = val.Value != null ? val.Value.ToString() : string.Empty;
                        // Items whose value is null or has empty text are skipped, so three items
                        // with one null give two entries, each followed by a semicolon, the last
                        // one included.
                        if (!string.IsNullOrEmpty(info))
                        {
                            listInfos.Append(val); 
                            listInfos.Append(";");
                        }
                    }

                    listInfo = listInfos.ToString();
                }
                else
                {
                    // A null value yields an empty string.
                    listInfo = Attr.Value != null ? Attr.Value.ToString() : string.Empty; 
                }

                return listInfo;
            }
        }
    }
}
