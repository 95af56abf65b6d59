/*
 * Sends one additional-info attribute value of an owner object to VIRTUAL_TABLES.ADD_VIRTUAL_B88.
 * The owner comes in through the constructor and the value through the settable Attr property. The
 * private getters work out the INCD, MBST, MBID and INFO parameters from these two each time they
 * are read. So Attr must be assigned before the parameters are read, and Owner must be an
 * RObjectReference.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Добавление ЭС ВЗ ДопИнформации
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_B88", AutoAddErrorParam = false)]
    internal class AddInfoSaveVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Owner is kept only to supply the owner's type and ID, and it is not exposed outside the
        /// class.
        /// </summary>
        public AddInfoSaveVirtualService(RObject owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Атрибут значение ДопИнформации
        /// </summary>
        [RNonServiceProperty]
        public IAttributeValue Attr
        {
            get;
            set;
        }

        [RNonServiceProperty]
        private RObject Owner
        {
            get;
            set;
        }


        /// <summary>
        /// Категория ДопИнформации
        /// </summary>
        [RServiceProperty("INCD")]
        private decimal? INCD
        {
            get
            {
                // Reads the category through Attr.Attribute.DopInfoRealization, so every link in
                // that chain must be non-null when the parameter is read.
                return Attr.Attribute.DopInfoRealization.CategoryID;
            }
        }


        /// <summary>
        /// Тип владельца
        /// </summary>
        [RServiceProperty("MBST")]
        private decimal? MBST
        {
            get
            {
                // The cast throws InvalidCastException for any owner that is not an
                // RObjectReference, so no null is sent in that case.
                return ((RObjectReference)Owner).TypeID;
            }
        }


        /// <summary>
        /// Код владельца
        /// </summary>
        [RServiceProperty("MBID")]
        private decimal? MBID
        {
            get
            {
                return ((RObjectReference)Owner).ID;
            }
        }


        /// <summary>
        /// Значение
        /// </summary>
        [RServiceProperty("INFO")]
        private string INFO
        {
            get
            {
                // For a list value, each entry whose Value has non-empty text adds its own string
                // form followed by ";". For example, entries with values 5, null and "" give a
                // single piece ending in ";", and an empty list gives "".
                var va = Attr as IAttributeListValue;
                string info = string.Empty;
                if (va != null)
                {
                    StringBuilder sb = new StringBuilder();
                    string infovalue;
                    foreach (var s in va.AttributeValues)
                    {
                        infovalue = s.Value != null ? s.Value.ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(infovalue))
                        {
                            sb.Append(s);
                            sb.Append(";");
                        }
                    }
                    info = sb.ToString();
                }
                else
                {
                    // A single value is sent as its text, or as "" when it is null.
                    info = Attr.Value != null ? Attr.Value.ToString() : string.Empty;
                }
                
                return info;
            }
        }

    }
}
