/*
 * Holds one part of an address as a name string and a type string. A null name or type reads back
 * as an empty string, and the setters raise property-change notices. FillMode decides whether an
 * empty name or type counts as a validation error. Clone copies or clears the pair, and ClearInfo
 * is Clone with null.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Interfaces;
using QUARATOR.Core.Constants;
using QUARATOR.Business.Address.Services;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Компонент адреса 
    /// [Имя, Тип]
    /// </summary>
    public class RAddressField : RBaseObject, IAddressField
    {

        public RAddressField() { }

        /// <summary>
        /// Only FillMode is set here; Name and Type start null and read back as empty.
        /// </summary>
        public RAddressField(AddressFieldFillingMode fillMode)
        {
            FillMode = fillMode;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="type">Тип</param>
        public RAddressField(string name, string type)
        {
            // The fields are written directly, so unlike the setters no change notice is raised
            // here.
            this.sName = name;
            this.sType = type;

        }

        /// <summary>
        /// Имя
        /// </summary>
        private string sName;
        [RValidateProperty]
        public string Name
        {
            get
            {
                // A null is replaced by an empty string and stored, so Name never returns null,
                // even right after being set to null.
                if (this.sName == null)
                    this.sName = string.Empty;
                return this.sName;
            }
            set
            {
                this.sName = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Тип
        /// </summary>
        private string sType;
        [RValidateProperty]
        public string Type
        {
            get
            {
                if (this.sType == null)
                    this.sType = string.Empty;
                return this.sType;
            }
            set
            {
                this.sType = value;
                this.NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Пусто ли поле
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True only when both parts are empty: a field with type "st" and an empty name is
                // not empty.
                return (this.Name == string.Empty && this.Type == string.Empty);
            }
        }

        /// <summary>
        /// Defaults to FillRecommended, under which VirtCheckValue adds no emptiness errors.
        /// </summary>
        AddressFieldFillingMode fillMode = AddressFieldFillingMode.FillRecommended;
        public AddressFieldFillingMode FillMode
        {
            get
            {
                return fillMode;
            }
            set { fillMode = value; }
        }

        public override string ToString()
        {
            // Joins the parts with a single space, so Name "Main" and Type "st" give "Main st",
            // and an empty field gives " ".
            return this.Name + " " + this.Type;
        }

        /// <summary>
        /// Клонирование
        /// </summary>
        /// <param name="field"></param>
        public void Clone(RAddressField field)
        {
            // Goes through the setters, so each copied value raises its notice. FillMode is not
            // copied, and a null source clears both parts.
            if (field != null)
            {
                this.Name = field.Name;
                this.Type = field.Type;
            }
            else
            {
                this.Name = string.Empty;
                this.Type = string.Empty;
            }
        }

        /// <summary>
        /// Очистка филда
        /// </summary>
        public void ClearInfo()
        {
            Clone(null);
        }

        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var result = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Name":
                    // Checks the current Name rather than propValue. The error is added only under
                    // FillMandatory; because the getter never returns null, it fires exactly when
                    // the name is empty.
                    if (string.IsNullOrEmpty(this.Name) && FillMode == AddressFieldFillingMode.FillMandatory)
                    {
                        RError l_objError = new RError("TEXT", "Не заполнено поле");
                        result.Add(l_objError);
                    }
                    break;

                case "Type":
                    // Applies the same rule to Type: an error is added only when Type is empty and
                    // FillMode is FillMandatory.
                    if (string.IsNullOrEmpty(this.Type) && FillMode == AddressFieldFillingMode.FillMandatory)
                    {
                        RError l_objError = new RError("TEXT", "Не заполнено поле");
                        result.Add(l_objError);
                    }
                    break;
            }


            return result;
        }
    }
}
