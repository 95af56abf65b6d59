using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;

using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Metadata.Structures;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Metadata.ValueRestriction;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Internal.Service;

namespace QUARATOR.Business.Core.AdditionalInfo
{
	/// <summary>
	/// Атрибут, который может содержать только единственное значение
	/// </summary>
	internal abstract class AttributeSingleValue : AttributeUserValue, IAttributeSingleValue
	{

        /// <summary>
        /// Ключ хранения умолчальных значений атрибута
        /// </summary>
        private static readonly Object KEY_DEFAULTVALUE = new Object();
        /// <summary>
        /// Умолчальное значение атрибута
        /// </summary>
        private Object m_DefaultValue
        {
            get
            {
                return GetField(KEY_DEFAULTVALUE);
            }
            set
            {
                SetField(KEY_DEFAULTVALUE, value);
            }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="owner">Владелец атрибута, ссылка на объект</param>
        /// <param name="attribute">Имя атрибута</param>
        /// <param name="parentAttributeValue"></param>
        internal AttributeSingleValue(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
			: base(owner, attribute, parentAttributeValue)
        {
       		
        }

        /// <summary>
        /// Возвращает указанное значение, сериализованное в строку
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected abstract String GetSerializedValueForValue(Object val);
               
        /// <summary>
        /// Возвращает признак множественности значений для данного атрибута
        /// </summary>
        public override sealed bool IsCollection
        {
            get
            {
                return false;
            }
        }

		/// <summary>
		/// Сброс умолчальных значений
		/// </summary>
		internal override void ResetDefaultValue()
		{
			m_DefaultValue = null;
			base.ResetDefaultValue();
		}

        /// <summary>
        /// Возвращает умолчальное проинициализированное значение указанного атрибута для указанной связи
        /// </summary>
        /// <returns></returns>
        protected Object GetDefaultValue()
        {
            Object defaultVal = m_DefaultValue;
            if (defaultVal == null && !String.IsNullOrEmpty(Attribute.DefaultValueExpression))
            {
                using (Lock())
                {
					defaultVal = m_DefaultValue;
					if (defaultVal == null)
					{
						defaultVal = Attribute.GetDefaultValue(Owner, this);
						m_DefaultValue = defaultVal;
					}
                }
            }
            return defaultVal;
        }

        /// <summary>
        /// Возвращает признак незаполненности атрибута
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                bool empty = base.IsEmpty;
                if (!empty)
                {
                    empty = true;
                    object val = this.CurrentValue;
                    IList lst = val as IList;
                    if (lst == null)
                    {
                        lst = new List<Object>();
                        if (val != null)
                            lst.Add(val);
                    }
                    String str;
                    foreach (object item in lst)
                    {
                        str = Convert.ToString(item);
                        empty = String.IsNullOrEmpty(str);
                        if (!empty)
                            break;
                    }
                }
                return empty;
            }
        }

        /// <summary>
        /// Возвращает значение атрибута
        /// </summary>
        protected override Object GetValue()
        {
            Object val = base.GetValue();

            if (New || val == null || Attribute.IsReadOnly)
            {
                //пользователь инициализировал значение
                String curValStr = null;
                if (val != null)
                    curValStr = Convert.ToString(val);

                if (String.IsNullOrEmpty(curValStr))
                {
                    if (NeedUserValidate)
                    {
                        //если требуется проверять введенные пользователем значения
                        //проинициализируем значение из умолчального выражения
                        Object defVal = GetDefaultValue();
                        if (defVal != null)
                        {
                            curValStr = Convert.ToString(defVal);
							if (!String.IsNullOrEmpty(curValStr))
							{
								SetValue(defVal);
								val = base.GetValue();
							}
                        }
                    }
                }
				if ((val == null) && IsMultiSelection)
				{
					val = new List<Object>();
					SetValue(val);
					val = base.GetValue();
				}
			}
            return val;
        }
               
        /// <summary>
        /// Возвращает значение, сериализованное в строку
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected virtual String GetSerializedValueFor(Object val)
        {
            if (val != null)
                return Convert.ToString(val);
            else
                return null;
        }

		internal string GetSerializedValueForValueInternal(Object val)
		{
			return GetSerializedValueForValue(val);
		}

        /// <summary>
        /// Возвращает значение атрибута сериализованным в строку
        /// </summary>
        /// <returns></returns>
		internal sealed override String GetSerializedValue()
        {
            return GetSerializedValueForValue(this.Value);
        }
        /// <summary>
        /// Возвращает возвращает признак изменения объекта
        /// </summary>
        protected override bool IsChanged()
        {
            bool changed = IsLoaded && (base.IsChanged() || (m_DefaultValue != null));
            if (!changed)
                if (!changed && Attribute != null && !(this is AttributeSingleValueStructure))
                {
                    //если отсутствуют признаки изменения
                    //то ситуацию осложняет механизм распаковки значения из сериализованного,
                    //так как у строкового и числового атрибутов в сериализованной строке содержатся
                    //'пустые'  значения "0" и "", поэтому отдельно проверим признак загрузки значения из сериализованного
                    Object val = this.CurrentValue;
                    if (!IsLoadedFromSerializedValue && (val != null))
                    {
                        String serVal = GetSerializedValueForValue(val);
                        changed = !String.IsNullOrEmpty(serVal);
                    }
                }
            return changed;
        }
        /// <summary>
        /// Возвращает коллекцию сообщений о результатах проверки корректности изменения указанного свойства
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection temp = base.VirtCheckValue(propName, propValue);
            if (!Deleted && propName == "Value" && Attribute.IsHasAnyValueRestriction)
                temp = (Attribute as RField).TryCheckValueBeforeSaving(this.Owner, this, RField.ConvertObjectToList(propValue), null);
            return temp;
        }

        /// <summary>
        /// Производит запись в БД внутренних и внешних свойств объекта
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
			if (New || Changed)
			{
				IAttributeRealizationDopInfo dopInfoRealization = Attribute.DopInfoRealization;
				if (dopInfoRealization != null)
				{
					bool visible = GetVisibleDynamic(null);
					if (visible)
					{
						String str = GetSerializedValue();
						if (String.IsNullOrEmpty(str))
						{
							VirtDelete(pConnection);
							return;
						}

						bool addPoss = (!(this.Attribute.Restriction is ListRestriction) && !ValueID.HasValue) &&
							(!ValueID.HasValue && ((IHavePossibleValues)this.Attribute).HasPossibleValues);
						RDopInfoValueInsertService insertService = new RDopInfoValueInsertService(
							this.Owner, dopInfoRealization, str, addPoss, IsMultiSelection);
						insertService.RECN = this.RECN;
						insertService.PRCN = this.PRCN;
						insertService.MCOD = this.ValueID;
						insertService.Execute(pConnection);
						this.ValueID = insertService.MCOD;
					}
                }
            }
        }
        /// <summary>
        /// Производит удаление данных объекта из БД
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            if (!New)
            {
                IAttributeRealizationDopInfo dopInfoRealization = this.Attribute.DopInfoRealization;
                if (dopInfoRealization != null)
                {
                    RDopInfoValueDeleteService deleteService =
                        new RDopInfoValueDeleteService(this.Owner, dopInfoRealization);
                    deleteService.PRCN = this.PRCN;
                    deleteService.RECN = this.RECN;
                    deleteService.Execute(pConnection);
                }
			}
        }

        /// <summary>
        /// Осуществляет слияние объекта с объектом, задаваемым в параметре
        /// </summary>
        /// <param name="source"></param>
        /// <param name="mode"></param>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            if (Attribute != null && !Attribute.IsReadOnly)
            {
                AttributeValue attributeValue = source as AttributeValue;
                this.ValueInternal = attributeValue.ValueInternal;
            }
        }
        /// <summary>
        /// Добавляет внутренние и внешние атрибуты объекта в параметер node
        /// </summary>
        /// <param name="parent"></param>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlElement attributeElement = null;
            if (!Attribute.IsReadOnly)
            {
                XmlDocument doc = parent.OwnerDocument;
                attributeElement = doc.CreateElement(Name.MakeXMLTag());

                String str = this.SerializedValue;
                if (!String.IsNullOrWhiteSpace(str))
                {
                    XmlText propText = doc.CreateTextNode(str);
                    attributeElement.AppendChild(propText);
                }

                parent.AppendChild(attributeElement);
            }
            return attributeElement;
        }
        /// <summary>
        /// Производит загрузку внутренних и внешних атрибутов объекта из параметра node
        /// </summary>
        /// <param name="node"></param>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            LoadFromSerializedValue(node.InnerText);
            if (Owner.IsEditMode)
                SetDinProp();
        }
	}

	/// <summary>
	/// Атрибут типа 'Строка'
	/// </summary>
	internal class AttributeSingleValueString : AttributeSingleValue
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="owner">Владелец атрибута, ссылка на объект</param>
		/// <param name="attribute">Имя атрибута</param>
		/// <param name="parentAttributeValue"></param>
		internal AttributeSingleValueString(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
			: base(owner, attribute, parentAttributeValue)
		{

		}

		/// <summary>
		/// Возвращает коллекцию значений из указанного объекта
		/// </summary>
		/// <param name="coll"></param>
		/// <returns></returns>
		private List<string> GetStringCollection(IEnumerable coll)
		{
			List<String> lst = new List<string>();
			String val;
			foreach (Object item in coll)
			{
				val = Convert.ToString(item);
				lst.Add(val);
			}
			return lst;
		}
		/// <summary>
		/// Возвращает коллекцию значений, поулченных из указанного сериализованного значения
		/// </summary>
		/// <param name="serializedValue"></param>
		/// <returns></returns>
		private List<String> GetCollectionFromSerializedValue(String serializedValue)
		{
			List<String> lst = null;
			if (!String.IsNullOrWhiteSpace(serializedValue))
			{
				String[] arrStr = new String[] { serializedValue };
				if (this.Attribute.IsMultiSelection)
				{
					arrStr = serializedValue.Split(AttributeValue.ValuesSeparator);
				}
				lst = GetStringCollection(arrStr);
			}
			return lst;
		}
		/// <summary>
		/// Возвращает коллекцию значений из указанного объекта
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private List<String> GetStringCollectionFromValue(Object val)
		{
			List<String> lst = null;
			if (val != null)
			{
				IList lst2 = val as IList;
				if (lst2 == null)
				{
					lst2 = new List<Object>();
					lst2.Add(val);
				}
				lst = GetStringCollection(lst2);
			}
			return lst;
		}
		/// <summary>
		/// Возвращает значение, сериализованное в строку
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		protected override string GetSerializedValueForValue(object val)
		{
			StringBuilder result = new StringBuilder();
			if (val != null)
			{
				List<String> lst = GetStringCollectionFromValue(val);
				if (lst != null)
				{
					foreach (var item in lst)
					{
						if (result.Length > 0)
							result.Append(AttributeValue.ValuesSeparator);
						result.Append(item);
					}
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Производит инициализацию значения из сериализованного значения
		/// </summary>
		/// <param name="val"></param>
		protected override void VirtLoadFromSerializedValue(Object val)
		{
			String serializedValue = Convert.ToString(val);
			List<String> lst = GetCollectionFromSerializedValue(serializedValue);
			if (lst != null && lst.Count > 0)
			{
				if (IsMultiSelection)
				{
					InternalSetValue(lst);
				}
				else
				{
					InternalSetValue(lst[0]);
				}
			}
		}

		/// <summary>
		/// Устанавливает заданное значение
		/// </summary>
		/// <param name="val"></param>
		protected override void SetValue(Object val)
		{
			String actVal = null;
			List<String> lst = null;
			if (val != null)
			{
				lst = GetStringCollectionFromValue(val);
			}
			if (IsMultiSelection)
			{
				base.SetValue(lst);
			}
			else
			{
				if (lst != null && lst.Count > 0)
				{
					actVal = lst[0];
				}
				base.SetValue(actVal);
			}
		}
	}

	/// <summary>
	/// Атрибут типа 'Число'
	/// </summary>
	internal class AttributeSingleValueNumber : AttributeSingleValue
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="owner">Владелец атрибута, ссылка на объект</param>
		/// <param name="attribute">Имя атрибута</param>
		/// <param name="parentAttributeValue"></param>
		internal AttributeSingleValueNumber(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
			: base(owner, attribute, parentAttributeValue)
		{
		}

		/// <summary>
		/// Вызывается после установки признака загрузки значения из БД
		/// </summary>
		protected override void OnSetLoaded(Boolean val)
		{
		}

		/// <summary>
		/// Возвращает значение, сериализованное в строку
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		protected override string GetSerializedValueForValue(object val)
		{

			StringBuilder result = new StringBuilder();
			if (val != null)
			{
				List<Decimal> lst = GetDecimalCollectionFromValue(val);
				if (lst != null)
				{
					foreach (decimal item in lst)
					{
						if (result.Length > 0)
							result.Append(AttributeValue.ValuesSeparator);
						result.Append(item.OracleToChar());
					}
				}
			}
            return result.ToString();
		}

        /// <summary>
        /// Возвращает значение атрибута
        /// </summary>
        protected override object GetValue()
        {
            return base.GetValue();
        }
		/// <summary>
		/// Возвращает коллекцию значений из указанного объекта
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private List<Decimal> GetDecimalCollectionFromValue(Object val)
		{
			List<Decimal> lst = null;
			if (val != null)
			{
                IList lst2 = val as IList;
                if (lst2 == null)
                {
                    lst2 = new List<Object>();
                    lst2.Add(val);
                }
                lst = GetDecimalCollection(lst2);
            }
			return lst;
		}

		/// <summary>
		/// Возвращает коллекцию значений из указанного объекта
		/// </summary>
		/// <param name="coll"></param>
		/// <returns></returns>
		private List<decimal> GetDecimalCollection(IEnumerable coll)
		{
			List<decimal> lst = new List<decimal>();
			decimal itemDec;
			String itemStr;
			bool parsed;
			foreach (Object item in coll)
			{
				itemStr = Convert.ToString(item);
				parsed = Decimal.TryParse(itemStr, out itemDec);
                if (!parsed)
                {
                    itemStr = itemStr.Replace(',', '.');
                    parsed = Decimal.TryParse(itemStr, out itemDec);
                }

				if (!parsed)
				{
                    itemStr = itemStr.Replace('.', ',');
                    parsed = Decimal.TryParse(itemStr, out itemDec);
                }
                
				if (parsed)
				{
					lst.Add(itemDec);
				} else
				{
					String warning = String.Format("Метаданные: Для атрибута '{0}' типа '{1}' невозможно преобразовать значение '{2}' к числовому типу",
						this.Attribute.ShortestName, this.Attribute.TypeDeclaration.Name, itemStr);
					REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, warning);
				}
			}
			return lst;
		}
		/// <summary>
		/// Возвращает коллекцию значений, поулченных из указанного сериализованного значения
		/// </summary>
		/// <param name="serializedValue"></param>
		/// <returns></returns>
		private List<Decimal> GetCollectionFromSerializedValue(String serializedValue)
		{
			List<Decimal> lst = null;
			if (!String.IsNullOrWhiteSpace(serializedValue))
			{
				String[] arrStr = serializedValue.Split(AttributeValue.ValuesSeparator);
				lst = GetDecimalCollection(arrStr);
			}

			return lst;
		}
		/// <summary>
		/// Производит инициализацию значения из сериализованного значения
		/// </summary>
		/// <param name="val"></param>
		protected override void VirtLoadFromSerializedValue(Object val)
		{
			List<Decimal> decList = null;

			if (val is decimal || val is double || val is float)
			{
				decList = new List<decimal>();
				decList.Add(Convert.ToDecimal(val));
			}
			else
			{
				String serializedValue = Convert.ToString(val);
				decList = GetCollectionFromSerializedValue(serializedValue);
			}

			if (decList != null && decList.Count > 0)
			{
				if (IsMultiSelection)
				{
					this.InternalSetValue(decList);
				}
				else
				{
					InternalSetValue(decList[0]);
				}
			}
		}
		/// <summary>
		/// Устанавливает заданное значение
		/// </summary>
		/// <param name="val"></param>
		protected override void SetValue(Object val)
		{
            bool flag = true;
#if !BEFORE_4_0
            decimal? actVal = null;
#else
            decimal? actVal = new decimal?();
#endif
            List<Decimal> decList = null;

            if (val != null)
            {
                decList = GetDecimalCollectionFromValue(val);
            }

			if (flag)
			{
				if (IsMultiSelection)
				{
					base.SetValue(decList);
				}
				else
				{
					if (decList != null && decList.Count > 0)
					{
						actVal = decList[0];
					}
					base.SetValue(actVal);
				}
			}
		}
	}
	/// <summary>
	/// Атрибут типа 'Логический'
	/// </summary>
	internal class AttributeSingleValueBoolean : AttributeSingleValue
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="owner">Владелец атрибута, ссылка на объект</param>
		/// <param name="attribute">Имя атрибута</param>
		/// <param name="parentAttributeValue"></param>
		internal AttributeSingleValueBoolean(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
			: base(owner, attribute, parentAttributeValue)
		{
		}

		/// <summary>
		/// Возвращает коллекцию значений из указанного объекта
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private List<bool> GetBooleanCollectionFromValue(Object val)
		{
			List<bool> lst = null;
			if (val != null)
			{
                IList lst2 = val as IList;
                if (lst2 == null)
                {
                    lst2 = new List<Object>();
                    lst2.Add(val);
                }
                lst = GetBooleanCollection(lst2);
            }
			return lst;
		}

		/// <summary>
		/// Возвращает коллекцию значений из указанного объекта
		/// </summary>
		/// <param name="coll"></param>
		/// <returns></returns>
		private List<bool> GetBooleanCollection(IEnumerable coll)
		{
			List<bool> lst = new List<bool>();
			String itemStr;
			bool item, parsed;
			foreach (Object tmp in coll)
			{
                if (tmp != null)
                {
                    itemStr = tmp.ToString().Trim();
                    if (!String.IsNullOrWhiteSpace(itemStr))
                    {
                        parsed = Boolean.TryParse(itemStr, out item);
                        if (parsed)
                        {
                            lst.Add(item);
                        }
                    }
                }
			}
			return lst;
		}

		/// <summary>
		/// Возвращает коллекцию значений, поулченных из указанного сериализованного значения
		/// </summary>
		/// <param name="serializedValue"></param>
		/// <returns></returns>
		private List<Boolean> GetCollectionFromSerializedValue(String serializedValue)
		{
			List<Boolean> lst = null;
			if (!String.IsNullOrWhiteSpace(serializedValue))
			{
				String[] arrStr = serializedValue.Split(AttributeValue.ValuesSeparator);
				lst = GetBooleanCollection(arrStr);
			}

			return lst;
		}

		/// <summary>
		/// Возвращает значение, сериализованное в строку
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		protected override string GetSerializedValueForValue(object val)
		{
			StringBuilder result = new StringBuilder();
			if (val != null)
			{
				List<Boolean> lst = GetBooleanCollectionFromValue(val);
				if (lst != null)
				{
					foreach (var item in lst)
					{
						if (result.Length > 0)
							result.Append(AttributeValue.ValuesSeparator);
						result.Append(item);
					}
				}
			}
			return result.ToString();
		}

        /// <summary>
        /// Производит инициализацию значения из сериализованного значения
        /// </summary>
        /// <param name="val"></param>
        protected override void VirtLoadFromSerializedValue(Object val)
        {
            String serializedValue = Convert.ToString(val);
            List<Boolean> decList = GetCollectionFromSerializedValue(serializedValue);
            if (decList != null && decList.Count > 0)
            {
                if (IsMultiSelection)
                {
                    this.InternalSetValue(decList);
                }
                else
                {
                    InternalSetValue(decList[0]);
                }
            }
        }

		/// <summary>
		/// Устанавливает заданное значение
		/// </summary>
		/// <param name="val"></param>
		protected override void SetValue(Object val)
		{
#if !BEFORE_4_0
            bool? actVal = null;
#else
            bool? actVal = new bool?();
#endif
            List<Boolean> lst = null;

            if (val != null)
            {
                lst = GetBooleanCollectionFromValue(val);
            }

            if (IsMultiSelection)
            {
                base.SetValue(lst);
            } else
            {
                if (lst != null && lst.Count > 0)
                {
                    actVal = lst[0];
                }
                base.SetValue(actVal);
            }
		}
	}

    /// <summary>
    /// Атрибут типа 'Дата'
    /// </summary>
    internal class AttributeSingleValueDate : AttributeSingleValue
    {
        public const String DATE_FORMAT = "dd.MM.yyyy";

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="owner">Владелец атрибута, ссылка на объект</param>
        /// <param name="attribute">Имя атрибута</param>
        /// <param name="parentAttributeValue"></param>
        internal AttributeSingleValueDate(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
			: base(owner, attribute, parentAttributeValue)
        {
        }

        /// <summary>
        /// Возвращает значение, сериализованное в строку
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected override string GetSerializedValueForValue(object val)
        {
            StringBuilder result = new StringBuilder();
            if (val != null)
            {
                List<DateTime> lst = GetDateTimeCollectionFromValue(val);
                if (lst != null)
                {
                    foreach (DateTime item in lst)
                    {
                        if (result.Length > 0)
                            result.Append(AttributeValue.ValuesSeparator);
                        result.Append(item.ToString(DATE_FORMAT));
                    }
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Возвращает коллекцию значений из указанного объекта
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private List<DateTime> GetDateTimeCollectionFromValue(Object val)
        {
            List<DateTime> lst = null;

            if (val != null)
            {
                IList lst2 = val as IList;
                if (lst2 == null)
                {
                    lst2 = new List<Object>();
                    lst2.Add(val);
                }
                lst = GetDateTimeCollection(lst2);
            }
            return lst;
        }

        /// <summary>
        /// Возвращает коллекцию значений из указанного объекта
        /// </summary>
        /// <param name="coll"></param>
        /// <returns></returns>
		private List<DateTime> GetDateTimeCollection(IEnumerable coll)
        {
            List<DateTime> lst = new List<DateTime>();
            DateTime item;
			bool addIt;
			String itemStr;
            foreach (Object itemObj in coll)
			{
				addIt = true;
				if (itemObj is DateTime)
				{
					item = (DateTime)itemObj;
				}
				else
				{
					itemStr = Convert.ToString(itemObj);
					addIt = DateTime.TryParseExact(itemStr, DATE_FORMAT, null, System.Globalization.DateTimeStyles.None, out item);

					if (!addIt)
					{
						String warning = String.Format("Метаданные: Для атрибута '{0}' типа '{1}' невозможно преобразовать значение '{2}' к типу 'Дата'",
							this.Attribute.ShortestName, this.Attribute.TypeDeclaration.Name, itemStr);
						REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, warning);
					}
				}
				if (addIt)
				{
					lst.Add(item);
				}
			}
			return lst;
        }

        /// <summary>
        /// Возвращает коллекцию значений, поулченных из указанного сериализованного значения
        /// </summary>
        /// <param name="serializedValue"></param>
        /// <returns></returns>
        private List<DateTime> GetCollectionFromSerializedValue(String serializedValue)
        {
            List<DateTime> lst = null;
            if (!String.IsNullOrWhiteSpace(serializedValue))
            {
                String[] arrStr = serializedValue.Split(AttributeValue.ValuesSeparator);
                lst = GetDateTimeCollection(arrStr);
            }
            return lst;
        }
        /// <summary>
        /// Производит инициализацию значения из сериализованного значения
        /// </summary>
        /// <param name="val"></param>
		protected override void VirtLoadFromSerializedValue(Object val)
        {
            List<DateTime> dtList = null;
            
            if (val is DateTime)
            {
                dtList = new List<DateTime>();
                dtList.Add(Convert.ToDateTime(val));
            }
            else
            {
                String serializedValue = Convert.ToString(val);
                dtList = GetCollectionFromSerializedValue(serializedValue);
            }
            if (dtList != null && dtList.Count > 0)
            {
                if (IsMultiSelection)
                {
                    this.InternalSetValue(dtList);
                }
                else
                {
                    InternalSetValue(dtList[0]);
                }
            }
        }
		/// <summary>
		/// Устанавливает заданное значение
		/// </summary>
		/// <param name="val"></param>
		protected override void SetValue(Object val)
		{
            bool flag = true;
#if !BEFORE_4_0
            DateTime? actVal = null;
#else
            DateTime? actVal = new DateTime?();
#endif
            List<DateTime> dtList = null;

            if (val != null)
            {
                dtList = GetDateTimeCollectionFromValue(val);
            }

			if (flag)
			{
				if (IsMultiSelection)
				{
					base.SetValue(dtList);
				}
				else
				{
					if (dtList != null && dtList.Count > 0)
					{
						actVal = dtList[0];
					}
					base.SetValue(actVal);
				}
			}
		}

        /// <summary>
        /// Производит загрузку внутренних и внешних атрибутов объекта из параметра node
        /// </summary>
        /// <param name="node"></param>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            if (!String.IsNullOrEmpty(node.InnerText))
            {
                String[] parts = node.InnerText.Split(AttributeValue.ValuesSeparator);
                if (parts.Length > 1)
                {
                    List<DateTime> dts = new List<DateTime>();
                    foreach (String part in parts)
                        dts.Add(XmlConvert.ToDateTime(part));
                    LoadFromSerializedValue(GetSerializedValueForValue(dts));
                }
                else
                {
                    DateTime dt = XmlConvert.ToDateTime(node.InnerText);
                    LoadFromSerializedValue(dt);
                }
            }
            if (Owner.IsEditMode)
			{
				SetDinProp();
			}
        }
        /// <summary>
        /// Добавляет внутренние и внешние атрибуты объекта в параметер node
        /// </summary>
        /// <param name="parent"></param>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement attributeElement = doc.CreateElement(Name.MakeXMLTag());

            String str = String.Empty;
            Object val = this.Value;
            DateTime? dt = val as DateTime?;
            if (dt.HasValue)
            {
                str = XmlConvert.ToString(dt.Value, "yyyy-MM-ddTHH:mm:ss");
            }
            else if (val is IList)
            {
                StringBuilder sb = new StringBuilder();
                foreach (DateTime item in GetDateTimeCollectionFromValue(val))
                {
                    if (sb.Length > 0)
                        sb.Append(AttributeValue.ValuesSeparator);
                    sb.Append(XmlConvert.ToString(item, "yyyy-MM-ddTHH:mm:ss"));
                }
                str = sb.ToString();
            }

            if (!String.IsNullOrWhiteSpace(str))
            {
                XmlText propText = doc.CreateTextNode(str);
                attributeElement.AppendChild(propText);
            }

            parent.AppendChild(attributeElement);
            return attributeElement;
        }
    }
}
