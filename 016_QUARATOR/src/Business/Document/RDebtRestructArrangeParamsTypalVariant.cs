/*
 * Holds a named, tunable variant object whose extra attributes are stored as XML in TXML and
 * exposed through a DRAStructObject that is built on demand. SpecialAttributes parses TXML on
 * first access. VirtLoad drops the cached object so it is rebuilt from newly loaded data. VirtSave
 * validates the object and writes it back into TXML before the base save runs. The name must be
 * unique within the type, and this is checked both while editing and before saving through the
 * RExistNameVariant service. GetTypicalVariant fetches instances through the business object
 * factory.
 */
using System.Data;
using System.Xml;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Business;
using QUARATOR.TypeManager.Business.Variables;

namespace QUARATOR.Business.Document
{
    public class RDebtRestructArrangeParamsTypalVariant : RTuneObject, IRDebtRestructArrangeParamsTypalVariant
    {
        private DRAStructObject _specialAttributes;
        private string sSpecialAttributesNodePath = "root";

        public RDebtRestructArrangeParamsTypalVariant() : base(1238)
        {
        }

        /// <summary>
        /// Builds an item already marked as loaded with a given ID and name; the collection uses it
        /// with ID 0 for its placeholder entry.
        /// </summary>
        public RDebtRestructArrangeParamsTypalVariant(int id, string name) : base(1238)
        {
            _IsLoad = true;
            SetID(id);
            Name = name;
        }

        protected long XmlSxemaId => 1198;

        public DRAStructObject SpecialAttributes
        {
            get
            {
                if (_specialAttributes == null)
                {
                    _specialAttributes = new DRAStructObject(XmlSxemaId, default(ObjectUsingMode));
                    _specialAttributes.PropertyChanged +=
                        _specialAttributes.SpecialAttributesOnPropertyChanged;

                    _specialAttributes.Load(TXML);
                }
                return _specialAttributes;
            }
            set
            {
                _specialAttributes = value;
                // The handler is removed before it is added so that assigning the same object
                // again leaves a single subscription.
                _specialAttributes.PropertyChanged -= _specialAttributes.SpecialAttributesOnPropertyChanged;
                _specialAttributes.PropertyChanged +=
                        _specialAttributes.SpecialAttributesOnPropertyChanged;
                NotifyPropertyChanged(() => SpecialAttributes);
            }
        }

        /// <summary>
        /// Because of the as cast, this returns null when the factory yields an object that does
        /// not implement IRDebtRestructArrangeParamsTypalVariant.
        /// </summary>
        public static IRDebtRestructArrangeParamsTypalVariant GetTypicalVariant(decimal nOBID)
        {
            return RBusinessObjectFactory.Current.GetObject(nOBID, typeof(IRDebtRestructArrangeParamsTypalVariant)) as IRDebtRestructArrangeParamsTypalVariant;
        }

        protected override void Initialize()
        {
            if (this.TypeID == 0)
                this.TypeID = 1238;
            base.Initialize();
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Any error other than a warning aborts the save with an RGeneralException that
            // carries the whole collection; warnings alone let the save proceed.
            var ext = SpecialAttributes.Validate(pConnection);
            if (ext.ContainsOnlyWarnings)
            {
                if (SpecialAttributes != null)
                {
                    XmlNode node = SpecialAttributes.AppendToXML(null);

                    // TXML is refreshed before base.VirtSave so the saved record carries the
                    // current attributes.
                    TXML = node.OuterXml;
                }

                base.VirtSave(pConnection);
                pConnection.HistoryObjects.Add(this);
            }
            else
            {
                throw new RGeneralException(ext);
            }
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            _specialAttributes = null;
        }

        public override bool NeedToSave
        {
            // Reading SpecialAttributes here builds it from TXML if it was not created yet.
            get { return base.NeedToSave || SpecialAttributes.NeedToSave; }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(Name))
                    {
                        var notValid = new RError("TEXT", "Не задано наименование варианта");
                        errors.Add(notValid);
                    }
                    else
                    {
                        var check = new RExistNameVariant(this.TypeID, this.Name);
                        check.Execute();

                        // The code treats a nonzero Exist as the ID of a variant that already uses
                        // the name. Editing saved variant 5 named "A" gets 5 back and passes,
                        // while a new object that gets 5 back fails.
                        if (check.Exist != 0 && (check.Exist != this.ID || this.New))
                        {
                            var notValid = new RError("TEXT", "Вариант с таким названием уже существует");
                            errors.Add(notValid);
                        }
                    }

                    break;

                default:
                    break;
            }

            return errors;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

            // Runs the same duplicate-name check as VirtCheckValue, but on every save whichever
            // property changed; this method adds no empty-name error itself.
            var check = new RExistNameVariant(this.TypeID, this.Name);
            check.Execute();

            if (check.Exist != 0 && (check.Exist != this.ID || this.New))
            {
                var notValid = new RError("TEXT", "Вариант с таким названием уже существует");
                errors.Add(notValid);
            }

            return errors;
        }
    }
}
