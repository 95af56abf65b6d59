namespace QUARATOR.Common
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using System.Data;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using dbii = QUARATOR.Common;
	using tm = QUARATOR.Business.TypeManager;

	/// <summary>
	/// Определяет базовый класс для всех сохраняемых объектов, идентифицируемых по ID
	/// </summary>
	[DataContract]
	public abstract class RObjectReference : RBaseObject, QUARATOR.Business.Core.IObjectReference, QUARATOR.Business.Core.IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor
	{
		// fields
		private long _nID = 0;

		private long _typeID = 0;
#region Runtime полей объекта для работы со строковыми атрибутами

		/// <summary>
		/// Ключ для юнипулов
		/// </summary>
		private static readonly object KEY_DYNAMICPROPERTIESPROVIDER = new object ();
		/// <summary>
		/// Ключ для юнипулов
		/// </summary>
		private static readonly object KEY_CUTOFHISTORYCOLLECTION = new object();
		/// <summary>
		/// Ключ для юнипулов
		/// </summary>
		private static readonly object KEY_HISTORYID = new object();
		/// <summary>
		/// Ключ для юнипулов
		/// </summary>
		private static readonly object KEY_SIMPLEMETADATA = new object();

#endregion

		private long m_HistoryID
		{
			get { return GetFieldLong(KEY_HISTORYID); }
			set { SetFieldLong(KEY_HISTORYID, value); }
		}


		/// <summary>
		/// Режим для работы без обязательный атрибутов и валидацмонных правил
		/// </summary>
		private bool m_SimpleMetadata
		{
			get { return GetFieldBool(KEY_SIMPLEMETADATA); }
			set { SetFieldBool(KEY_SIMPLEMETADATA, value); }
		}
		
#region Инициализация строк

		///<summary>
		///  Конструктор
		///</summary>
		///<param name="id">id объекта</param>
		///<param name="typeID">TypeID объекта</param>
		public RObjectReference(decimal id, long typeID)
			: this(id, typeID, ObjectUsingMode.View)
		{
		}

		///<summary>
		///  Конструктор
		///</summary>
		///<param name="id">id объекта</param>
		public RObjectReference(decimal id)
			: this(id, ObjectUsingMode.View)
		{
		}

		///<summary>
		///  Конструктор
		///</summary>
		public RObjectReference()
			: this(ObjectUsingMode.View)
		{
		}

		///<summary>
		///  Конструктор
		///</summary>
		///<param name="id">id объекта</param>
		///<param name="usingMode">используемое состояние атрибутов</param>
		///<param name="typeID">TypeID объекта</param>
		public RObjectReference(decimal id, long typeID, ObjectUsingMode usingMode)
			: base(usingMode)
		{
			SetID(id);
			SetTypeID(typeID);
		}

		///<summary>
		///  Конструктор
		///</summary>
		///<param name="id">id объекта</param>
		///<param name="usingMode">используемое состояние атрибутов</param>
		public RObjectReference(decimal id, ObjectUsingMode usingMode)
			: base(usingMode)
		{
			SetID(id);
		}

		///<summary>
		///  Конструктор
		///</summary>
		///<param name="usingMode">используемое состояние атрибутов</param>
		public RObjectReference(ObjectUsingMode usingMode)
			: base(usingMode)
		{
		}
#endregion

#region Получение следующего ID

		/// <summary>
		/// Получение следующего ID для таблицы
		/// </summary>
		/// <param name="standard">стандартный диапазон</param>
		/// <param name="tableName">имя таблицы</param>
		/// <param name="idColumnName">имя колонки идентификатора</param>
		/// <param name="standardRangeThreshold">граница стандартного диапазона</param>
		/// <returns>Следующий ID</returns>
		public static decimal GetNextID(bool standard, string tableName, string idColumnName, int standardRangeThreshold)
		{
			QUARATOR.Core.Internal.Service.RGetNextIDServiceAdapter adapter = new QUARATOR.Core.Internal.Service.RGetNextIDServiceAdapter(standard, tableName, idColumnName, standardRangeThreshold);
			adapter.Execute();
			return adapter.Result;
		}

		/// <summary>
		/// Получение следующего ID для типа объекта
		/// </summary>
		/// <param name="standard">стандартный диапазон</param>
		/// <returns>Следующий ID</returns>
		public virtual decimal GetNextID(bool standard)
		{
			return (decimal)ObjectHelper.GuidServ.GetNextId(TypeID, standard);
		}
#endregion

#region IDynamicTypeDescriptor

		/// <summary>
		/// Возвращает true, если у объекта есть значения дополнительных атрибутов
		/// </summary>
		[XmlIgnore]
		public bool HasAttributeValues
		{
			get { return DynamicPropertiesProvider != null && DynamicPropertiesProvider.HasAttributeValues; }
		}

		ICollection<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.AttributeValues
		{
			get
			{
				if (DynamicPropertiesProvider != null)
				{
					return DynamicPropertiesProvider.AttributeValues;
				}
				return null;
			}
		}

		/// <summary>
		/// Значение атрибута по имени
		/// </summary>
		/// <param name="attributeName">имя атрибута</param>
		public QUARATOR.Business.Core.AdditionalInfo.IAttributeValue this[string attributeName]
		{
			get
			{
				QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
				if (descriptor != null)
				{
					return descriptor[attributeName];
				}
				return null;
			}
		}

		QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.this[tm.IAttribute attribute]
		{
			get
			{
				QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
				if (descriptor != null)
				{
					return descriptor[attribute];
				}
				return null;
			}
		}

		/// <summary>
		/// Значение атрибута по системному имени
		/// </summary>
		/// <param name="systemName">системное имя атрибута</param>
		public QUARATOR.Business.Core.AdditionalInfo.IAttributeValue this[tm.AttributeSystemName systemName]
		{
			get
			{
				QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
				if (descriptor != null)
				{
					return descriptor[systemName];
				}
				return null;
			}
		}

		IList<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.FindValuesByAttribute(tm.IAttribute attr, bool ifLoaded)
		{
			IList<QUARATOR.Business.Core.AdditionalInfo.IAttributeValue> values = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				values = descriptor.FindValuesByAttribute(attr, ifLoaded);
			}
			return values;
		}

		QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.GetAttributeValueByPath(string[] paths)
		{
			QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				value = descriptor.GetAttributeValueByPath(paths);
			}
			return value;
		}

		QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.GetAttributeValueByPath(string path, char separator)
		{
			QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				value = descriptor.GetAttributeValueByPath(path, separator);
			}
			return value;
		}

		QUARATOR.Business.Core.AdditionalInfo.IAttributeValue QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.GetAttributeValueByPath(string path)
		{
			QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				value = descriptor.GetAttributeValueByPath(path);
			}
			return value;
		}

		/// <summary>
		/// Получение значения атрибута по системному имени
		/// </summary>
		public bool TryGetValue(tm.AttributeSystemName systemName, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
		{
			bool res = false;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			value = null;
			if (descriptor != null)
			{
				res = descriptor.TryGetValue(systemName, out value);
			}
			return res;
		}

		/// <summary>
		/// Получение значения атрибута по пути из имен
		/// </summary>
		public bool TryGetValue(string[] attributesNamePath, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
		{
			bool res = false;
			value = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				res = descriptor.TryGetValue(attributesNamePath, out value);
			}
			return res;
		}

		/// <summary>
		/// Получение значения атрибута по имени
		/// </summary>
		public bool TryGetValue(string attributeName, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
		{
			bool res = false;
			value = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				res = descriptor.TryGetValue(attributeName, out value);
			}
			return res;
		}

		/// <summary>
		/// Получение значения атрибута
		/// </summary>
		public bool TryGetValue(tm.IAttribute attribute, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
		{
			bool res = false;
			value = null;
			QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
			if (descriptor != null)
			{
				res = descriptor.TryGetValue(attribute, out value);
			}
			return res;
		}

		/// <summary>
		/// Получение значения атрибута, только если дополнительные атрибуты уже загружены
		/// </summary>
		public bool TryGetValueIfLoaded(tm.IAttribute attribute, out QUARATOR.Business.Core.AdditionalInfo.IAttributeValue value)
		{
			bool res = false;
			value = null;
			// Checking the backing field first keeps this method from creating the provider, which
			// could mean loading the object and its metadata.
			if (m_DynamicPropertiesProvider != null)
			{
				QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor descriptor = DynamicPropertiesProvider;
				if (descriptor != null)
				{
					res = descriptor.TryGetValueIfLoaded(attribute, out value);
				}
			}
			return res;
		}

		ICollection<QUARATOR.Core.INamedValue> QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor.Values
		{
			get
			{
				if (DynamicPropertiesProvider != null)
				{
					return DynamicPropertiesProvider.Values;
				}
				return null;
			}
		}

		/// <summary>
		/// Возможные значения атрибута
		/// </summary>
		/// <param name="attributeName">имя атрибута</param>
		public ICollection<QUARATOR.Core.INamedValue> GetPossibleValues(string attributeName)
		{
			ICollection<QUARATOR.Core.INamedValue> values = null;
			QUARATOR.Business.Core.AdditionalInfo.IAttributeValue attrValue = null;
			if (TryGetValue(attributeName, out attrValue))
			{
				// The cast assumes the found value supports possible values; a value that does not
				// throws InvalidCastException. An unknown name or a missing provider gives null.
				values = ((tm.IHavePossibleValues)attrValue).PossibleValues;
			}
			return values;
		}
#endregion

#region Контроль и исправление ошибок

		/// <summary>Переопределение базового метода</summary>
		protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			QUARATOR.Core.IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			//Если проверяемый атрибут реализован как свойство,
			//автоматически вызываем проверку метаданных атрибутов
			tm.IType curType = this.MetadataObject;
			if (curType != (tm.IType)null)
			{
				// The field is searched by expression first, then by any name among own
				// attributes, then among all attributes including inherited ones.
				QUARATOR.TypeManager.RField curField = curType.Attributes.FindByExpression(propName) as QUARATOR.TypeManager.RField;
				if (curField == (QUARATOR.TypeManager.RField)null)
				{
					curField = curType.Attributes.FindByAnyName(propName) as QUARATOR.TypeManager.RField;
					//проверяем быстрые атрибуты
					if (curField == (QUARATOR.TypeManager.RField)null)
					{
						curField = curType.AllAttributes.FindByAnyName(propName) as QUARATOR.TypeManager.RField;
					}
				}

				//если есть явные ограничения ссылки - проверяем их
				if (curField != (QUARATOR.TypeManager.RField)null && curField.IsHasAnyValueRestriction)
				{
					System.Collections.IList ValuesList = QUARATOR.TypeManager.RField.ConvertObjectToList(propValue);

					errors.AddRange(curField.TryCheckValueBeforeSaving(this, (QUARATOR.Business.Core.AdditionalInfo.IAttributeValue)null, ValuesList, null));
				}
			}
			return errors;
		}

		/// <summary>
		/// Загружает динамические атрибуты
		/// </summary>
		/// <param name="node"></param>
		public void LoadFromXMLDynamicsAttributes(XmlNode node)
		{
			// node может быть root узлом
			XmlNode dopInfo = node;

			XmlNodeList addInfoList = node.SelectNodes("AddInfo");

			// An object node with exactly one AddInfo child is read from that child. Otherwise,
			// with none or several, the node itself is treated as the container.
			if (addInfoList.Count == 1)
			{
				dopInfo = addInfoList[0];
			}

			if (DynamicPropertiesProvider != null)
			{
				DynamicPropertiesProvider.LoadFromXML(dopInfo);
			}
		}

#endregion

		// virtual methods

		/// <summary>
		/// Получение свойств для транспортных сервисов
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		protected internal sealed override System.ComponentModel.PropertyDescriptorCollection VirtGetProperties(Attribute[] attributes)
		{
			// получаем реализованные свойства
			System.ComponentModel.PropertyDescriptorCollection props = base.VirtGetProperties(attributes);

			//получение доступа к атрибутам типа
			tm.IType curType = MetadataObject;
			if (curType != (tm.IType)null)
			{
				//Проверяем те атрибуты, для которых проверяются значения по списку

				//список атрибутов типа с учетом наследования
				tm.IAttributeCollection attrs = curType.AllAttributes;
				System.ComponentModel.PropertyDescriptorCollection typeProps = null;

				foreach (tm.IAttribute attr in attrs)
				{
					// добавляем дополнительные свойства которые нужно проверить (но которых нет в объекте)
					// это свойства атрибутов у которых есть реализация на уровне свойства
					// и есть ограничения на значения
					if (attr.IsHasCSharpPropertyRealization && attr.IsHasAnyValueRestriction)
					{
						if (typeProps == (System.ComponentModel.PropertyDescriptorCollection)null)
						{
							// The reflected property list is fetched once, at the first attribute
							// that needs it.
							typeProps = System.ComponentModel.TypeDescriptor.GetProperties(GetType(), attributes);
						}
						if (typeProps != (System.ComponentModel.PropertyDescriptorCollection)null)
						{
							// по имени атрибута
							System.ComponentModel.PropertyDescriptor desc = typeProps.Find(attr.CSharpPropertyRealization.PropertyInfo.Name, false);
							if (desc != (System.ComponentModel.PropertyDescriptor)null)
							{
								//только если там не стоит валидация
								if (!desc.Attributes.Contains(new QUARATOR.Core.Metadata.Reflection.RValidatePropertyAttribute()))
								{
									props.Add(new QUARATOR.Core.Metadata.Reflection.ViewModelPropertyDescriptor(desc));
								}
							}
						}
					}
				}
			}
			//добавляем динамические атрибуты
			if (CustomTypeDescriptor != null)
			{
				foreach (System.ComponentModel.PropertyDescriptor p in CustomTypeDescriptor.GetProperties(attributes)) props.Add(p);
			}
			return props;
		}

#region IStateManagedObject

		/// <summary>
		/// Signals the instance to clear all properties
		/// to which state change requests are delegated
		/// </summary>
		protected override void OnRefresh()
		{
			base.OnRefresh();

			// Both cached collections are dropped so they are rebuilt from fresh data on next
			// access.
			m_DynamicPropertiesProvider = (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider) null;
			m_CutOfHistoryCollection = (QUARATOR.Business.Core.ICutOfHistoryCollection)null;
		}

		/// <summary>
		/// Возвращает true, если для объекта нужно выполнить процедуру сохранения
		/// </summary>
		[XmlIgnore]
		public override bool NeedToSave
		{
			get
			{
				bool save = base.NeedToSave;

				if (!save)
				{
					// The backing field is read instead of the property so that asking whether to
					// save never builds the provider. Only additional attributes that were
					// actually touched can make a clean object need saving.
					if (m_DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
					{
						save = DynamicPropertiesProvider.NeedToSave;
					}
				}
				return save;
			}
		}
#endregion

		/// <summary>
		/// Бизнес-ключ
		/// </summary>
		[DataMember]
		public virtual decimal ID
		{
			get { return _nID; }
			set
			{
				// Once an object has a non-zero ID and is no longer new, the ID may only be set
				// again to the same value; any other value throws. A new object or one with ID 0
				// may take any value.
				if (_nID != 0 && !New && _nID != value)
				{
					throw new RGeneralException(GetType().FullName + ": ID объекта нельзя изменять");
				}
				SetID(value);
			}
		}

		private decimal ObjectID
		{
			get { return ID; }
		}

		/// <summary>
		/// Строковый идентификатор объекта
		/// </summary>
		[XmlIgnore]
		public virtual string StringID
		{
			// The decimal ID is converted to long and written as a plain integer string, for
			// example 42 gives "42".
			get { return Convert.ToInt64(ID).ToString(); }
		}

		private decimal ObjectType
		{
			get { return TypeID; }
		}

		/// <summary>
		/// Ссылка на метаданные типа объекта
		/// </summary>
		public tm.IType MetadataObject
		{
			get { return VirtGetMetadataObject();  }
		}

		/// <summary>
		/// Режим работы только с основными атрибутами и методами
		/// </summary>
		[XmlIgnore]
		public bool IsSimpleMetadata
		{
			get { return m_SimpleMetadata; }
			set { m_SimpleMetadata = value; }
		}

		/// <summary>
		/// Получение метаданных
		/// </summary>
		protected virtual tm.IType VirtGetMetadataObject()
		{
			bool needCheckCustom = false;
			tm.IType dataType = null;
			// Metadata is looked up only for a positive TypeID; with 0 or a negative value the
			// method returns null and nothing is cached as failed.
			if (TypeID > 0)
			{
				// After one failed lookup the flag stays set, so later calls return null at once
				// instead of repeating the type search and its exception.
				if (!MetadataObjectInitializedFailed)
				{
					try
					{
						// A saved object is loaded first, so TypeID and the data used by the
						// custom-attribute check reflect stored values.
						if (ID != 0)
						{
							CheckLoad();
						}

						if (IsSimpleMetadata)
						{
							dataType = QUARATOR.TypeManager.RTypePull.GetTypeDeclarationWithoutValidationRules(TypeID) as tm.IType;
						}
						else
						{
							dataType = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(TypeID);
						}

						if (dataType != (tm.IType)null)
						{
							// The cast assumes every type the type pull returns is an
							// RMetadataType; any other type makes this line throw, and that
							// exception is not caught here.
							needCheckCustom = (dataType as QUARATOR.TypeManager.RMetadataType).IsExistsCustomAttributes;
							if (needCheckCustom)
							{
								QUARATOR.Core.Metadata.Internal.Service.RCheckCustomObjectAttributesService checkCustomObjectAttributesService = new QUARATOR.Core.Metadata.Internal.Service.RCheckCustomObjectAttributesService((long)ID, TypeID);
								checkCustomObjectAttributesService.Execute();
								// A per-object custom type replaces the shared declaration only
								// when the object actually has custom attributes stored; otherwise
								// the shared type is used.
								if (checkCustomObjectAttributesService.IsExist)
								{
									var customType = new QUARATOR.TypeManager.RCustomObjectType((long)ID, TypeID);
									// In simple mode the custom type is loaded and switched to run
									// without mandatory attributes and validation rules, so it
									// matches the shared declaration loaded without validation
									// rules above.
									if (IsSimpleMetadata)
									{
										customType.Load();
										customType.IsWithoutMandatoryAndValidationRulesMode = true;
									}
									dataType = customType;
								}
							}
						}
						// A null result from either lookup is treated the same as a missing
						// declaration, so the lookup is not retried.
						if (dataType == (tm.IType)null)
						{
							MetadataObjectInitializedFailed = true;
						}

					}
					catch (QUARATOR.TypeManager.RTypeDeclarationNotFoundException)
					{
						MetadataObjectInitializedFailed = true;
					}
				}
			}
			return dataType;
		}

		/// <summary>
		/// возвращает true, если к объекту относятся видимые атрибуты
		/// </summary>
		[XmlIgnore]
		public bool IsHasVisibleAttributeValues
		{
			get
			{
				bool isHasVisible = false;
				if (DynamicPropertiesProvider != null)
				{
					isHasVisible = DynamicPropertiesProvider.IsVisible;
				}
				return isHasVisible;
			}
		}

		/// <summary>
		/// Определяет необходимость аудита
		/// </summary>
		/// <param name="provider">провайдер для сохранения</param>
		protected override bool VirtCheckToAudit(IRSaveProvider provider)
		{
			bool toAudit = base.VirtCheckToAudit(provider);
			tm.IType _metadataObject = MetadataObject;
			// Parent-type audit rules are checked only when the base has not already asked for an
			// audit. Checking stops at the first enabled rule that asks for an audit.
			if ((toAudit == false) & (_metadataObject != null))
			{
				//проверяем родительские типы
				foreach (tm.IType parentType in (_metadataObject).AllParentTypes)
				{
					foreach (QUARATOR.Core.Metadata.Audit.AuditRule auditRule in parentType.AuditRules)
					{
						if (auditRule.IsEnabled)
						{
							toAudit = auditRule.CheckObject(this, provider);
							if (toAudit == true)
							{
								break;
							}
						}
					}
					if (toAudit == true)
					{
						break;
					}
				}
			}
			return toAudit;
		}

		/// <summary>
		/// Контроль перед сохранением
		/// </summary>
		/// <param name="provider">провайдер для сохранения</param>
		protected override QUARATOR.Core.IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			QUARATOR.Core.IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

			tm.IType _metadataObject = MetadataObject;

			if (DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
			{
				errors.AddRange(DynamicPropertiesProvider.ValidateBeforeSaving_Internal(provider));
			}
			if (_metadataObject != (tm.IType)null)
			{
				errors.AddRange(_metadataObject.CheckObject(this, provider));
			}

			return errors;
		}

		/// <summary>
		/// Контроль после сохранения
		/// </summary>
		/// <param name="provider">провайдер для сохранения</param>
		protected override QUARATOR.Core.IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
		{
			QUARATOR.Core.IErrorCollection errors = base.VirtValidateAfterSaving(provider);

			tm.IType _metadataObject = MetadataObject;

			if (DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
			{
				errors.AddRange(DynamicPropertiesProvider.ValidateAfterSaving_Internal(provider));
			}
			if (_metadataObject != (tm.IType)null)
			{
				//переводим все ограничения для объекта под родительские типы
				foreach (tm.IType parentType in (_metadataObject).AllParentTypes)
				{
					foreach (QUARATOR.Core.Metadata.ValidationRule.ValidationRule validateRule in parentType.ValidationRules)
					{
						// Only enabled rules marked to run after saving are applied here; the
						// other rules run in the pre-save metadata check.
						if (validateRule.IsEnabled && validateRule.IsCheckAfterSavingDynamic)
						{
							QUARATOR.Core.IErrorCollection errs = validateRule.CheckObject(this, provider);
							if (errs != (QUARATOR.Core.IErrorCollection)null)
							{
								errors.AddRange(errs);
							}
						}
					}
				}
			}

			return errors;
		}
#region Расчет значений
		/// <summary>
		/// Расчет значения атрибута
		/// </summary>
		/// <param name="attributeName">системное имя</param>
		/// <param name="operDate">дата</param>
		/// <param name="hashAnalyticTokens">словарь токенов типов аналитики в </param>
		/// <returns>Значение</returns>
		public string EvaluateDefaultValue(string attributeName, DateTime operDate, IDictionary<string, string> hashAnalyticTokens)
		{
			string val = string.Empty;
			if (string.IsNullOrWhiteSpace(attributeName))
			{
				throw new ArgumentException("Не передано имя атрибута");
			}
			tm.IType typ = MetadataObject;
			if (typ == (tm.IType)null)
			{
				throw new InvalidOperationException("Не найдены метаданные для объекта");
			}

			tm.IAttribute attribute = typ.AllAttributes.FindByAnyName(attributeName);
			if (attribute == (tm.IAttribute)null)
			{
				throw new ArgumentException(string.Format("В описании типа '{0}' не найден атрибут с именем '{1}'", typ.Name, attributeName)
					);
			}

			val = EvaluateDefaultValue(attribute, operDate, hashAnalyticTokens);
			return val;
		}
		/// <summary>
		/// Расчет значения атрибута
		/// </summary>
		/// <param name="attributeSystemName">системное имя</param>
		/// <param name="operDate">дата</param>
		/// <param name="hashAnalyticTokens">словарь токенов типов аналитики в </param>
		/// <returns>Значение</returns>
		public string EvaluateDefaultValue(tm.AttributeSystemName attributeSystemName, DateTime operDate, IDictionary<string, string> hashAnalyticTokens)
		{
			string val = string.Empty;
			if (attributeSystemName == tm.AttributeSystemName.None)
			{
				throw new ArgumentException("Не передано системное имя атрибута");
			}
			tm.IType typ = MetadataObject;
			if (typ == (tm.IType)null)
			{
				throw new InvalidOperationException("Не найдены метаданные для объекта");
			}

			tm.IAttribute attribute = typ.AllAttributes.FindBySystemName(attributeSystemName);
			if (attribute == (tm.IAttribute)null)
			{
				throw new ArgumentException(string.Format("В описании типа '{0}' не найден атрибут с системным именем '{1}'", typ.Name, attributeSystemName)
					);
			}
			val = EvaluateDefaultValue(attribute, operDate, hashAnalyticTokens);
			return val;
		}

		/// <summary>
		/// Расчет значения атрибута
		/// </summary>
		/// <param name="attribute">атрибут</param>
		/// <param name="operDate">дата</param>
		/// <param name="hashAnalyticTokens">словарь токенов типов аналитики в </param>
		/// <returns>Значение</returns>
		public string EvaluateDefaultValue(tm.IAttribute attribute, DateTime operDate, IDictionary<string, string> hashAnalyticTokens)
		{
			string val = string.Empty;
			if (attribute == (tm.IAttribute)null)
			{
				throw new ArgumentNullException("Не передан атрибут");
			}
			// An empty or whitespace expression gives an empty string without resolving a
			// template.
			if (!string.IsNullOrWhiteSpace(attribute.DefaultValueExpression))
			{
				var template = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Business.Financial.ITemplate>();
				((RObject)template).DisableAutoLoad = true;
				template.Template = attribute.DefaultValueExpression;
                QUARATOR.Business.Financial.IAssignment ass = template.Interpret(operDate, hashAnalyticTokens);
				val = ass.Value;
			}
			return val;
		}

		/// <summary>
		/// Пересчитать значение выражения
		/// </summary>
		/// <param name="valueExpression">Выражение</param>
		/// <returns>Значение</returns>
		public object EvaluateExpressionValue(string valueExpression)
		{
			object res = valueExpression;
			// The raw expression string is returned unchanged when the metadata is missing or is
			// not an RMetadataType.
			QUARATOR.TypeManager.RMetadataType _metadataObject = MetadataObject as QUARATOR.TypeManager.RMetadataType;
			if (_metadataObject != null)
			{
				res = _metadataObject.EvaluateExpressionValueForObject(this, valueExpression, null);
			}
			return res;
		}
#endregion

		#region Динамические атрибуты

		/// <summary>
		/// Дополнительные атрибуты
		/// </summary>
		private System.ComponentModel.ICustomTypeDescriptor CustomTypeDescriptor
		{
			get
			{
				return (System.ComponentModel.ICustomTypeDescriptor)DynamicPropertiesProvider;
			}
		}

		/// <summary>
		/// Поставщик дополнительных атрибутов объекта
		/// </summary>
		[QUARATOR.Core.Relationship(QUARATOR.Core.RelationshipType.Aggregation)]
		private QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider m_DynamicPropertiesProvider
		{
			get { return GetField<QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider>(KEY_DYNAMICPROPERTIESPROVIDER); }
			set { SetField(KEY_DYNAMICPROPERTIESPROVIDER, value); }
		}

		/// <summary>
		/// Объединение информации об объектах
		/// </summary>
		/// <param name="source">объект</param>
		/// <param name="mode">режим объединения</param>
		protected void MergeDynamicProperties(QUARATOR.Business.Core.IBaseObject source, QUARATOR.Business.Core.MergeMode mode)
		{
			if (DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
			{
				RObjectReference reference = source as RObjectReference;
				if (reference != (RObjectReference)null)
				{
					QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider source_DynamicPropertiesProvider = reference.DynamicPropertiesProvider;
					if (source_DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
					{
						DynamicPropertiesProvider.Merge(source_DynamicPropertiesProvider, mode);
					}
				}
			}
		}

		/// <summary>
		/// Объединение информации об объектах
		/// </summary>
		/// <param name="source"></param>
		/// <param name="mode">параметры объединения</param>
		protected override void VirtMerge(QUARATOR.Business.Core.IBaseObject source, QUARATOR.Business.Core.MergeMode mode)
		{
			base.VirtMerge(source, mode);

			MergeDynamicProperties(source, mode);
		}

		/// <summary>
		/// Поставщик дополнительных атрибутов объекта
		/// </summary>
		internal QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider DynamicPropertiesProvider
		{
			get
			{
				// Double-checked lazy creation under SyncObject: the outer check avoids taking the
				// lock on every access, and the inner check stops two threads from each building a
				// provider.
				if (m_DynamicPropertiesProvider == null)
				{
					lock (SyncObject)
					{
						if (m_DynamicPropertiesProvider == null)
						{
							if (ID != 0)
							{
								CheckLoad();
							}
							tm.IType metadataObject = this.MetadataObject;
							if (metadataObject != (tm.IType)null)
							{
								tm.IAttributeCollection attrs = (metadataObject).Attributes;
								// A type with no own attributes gets no provider, so this property
								// stays null and every attribute accessor in this class returns
								// null or false.
								if (attrs.Count > 0)
								{
									var value = new QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider(this, attrs);
									
									// The handler is attached only for types with dependent
									// attributes, so changing a CLR property can reset values that
									// depend on it. It is attached each time a provider is
									// created, for example after a refresh or a TypeID change.
									if (metadataObject.IsHasAnyDependencedAttribute)
									{
										this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ObjectReference_PropertyChanged);
									}
									// The field is assigned last, after the handler is attached,
									// so another thread never sees the provider before it is fully
									// set up.
									m_DynamicPropertiesProvider = value;
								}
							}
						}
					}
				}
				return m_DynamicPropertiesProvider;
			}
		}

		/// <summary>
		/// сброс связанных значений доп. атрибутов
		/// </summary>
		private static void ObjectReference_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RObjectReference parent = (RObjectReference)sender;
			// Changes made while an attribute value is writing back to its property are ignored,
			// so resetting dependent values does not run again during that write.
			if (parent.ValueChangingByAttributeValue == false)
			{
				tm.IAttribute attribute = ((tm.IMetadataType)parent.MetadataObject).AllAttributes.FindByPropertyName(e.PropertyName);
				if (attribute != (tm.IAttribute)null)
				{
					QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor dynamicDescriptor = (QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor)parent;
					if (dynamicDescriptor != null)
					{
						QUARATOR.Business.Core.AdditionalInfo.IAttributeValue attVal;
						// Only values that are already loaded are reset; this never forces the
						// additional attributes to load.
						if (dynamicDescriptor.TryGetValueIfLoaded(attribute, out attVal) == true)
						{
							if (attVal != (QUARATOR.Business.Core.AdditionalInfo.IAttributeValue)null)
							{
								((QUARATOR.Business.Core.AdditionalInfo.AttributeValue)attVal).ResetPossibleDependsOnValues();
								((QUARATOR.Business.Core.AdditionalInfo.AttributeValue)attVal).ResetVisibilityDependsOnValues();
								((QUARATOR.Business.Core.AdditionalInfo.AttributeValue)attVal).ResetDefaultValueDependsOnValues();
                            } 
						}
                    }
				}
			}
		}

		/// <summary>
		/// Сохранение доп. атрибутов
		/// </summary>
		/// <param name="pConnection"></param>
		protected void SaveDynamicProperties(IRSaveProvider pConnection)
		{
			// Only a provider that already exists is saved; additional attributes that were never
			// accessed cannot have changed.
			if (m_DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
			{
				DynamicPropertiesProvider.Save(pConnection);
			}
		}
		/// <summary>
		/// Удаление доп. атрибутов
		/// </summary>
		/// <param name="pConnection"></param>
		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			base.VirtDelete(pConnection);
			
			// Here the property is used, so deletion builds the provider if needed and removes
			// stored additional attributes even when they were never accessed.
			if (DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
			{
				DynamicPropertiesProvider.Delete(pConnection);
			}
		}
#endregion

		#region Работа с ID

		/// <summary>
		/// Установка ID c оповещением
		/// </summary>
		/// <param name="id">Идентификатор</param>
		protected internal void SetID(decimal id)
		{
			long oldValue = _nID;
			// The decimal is cast to long, so any fractional part is dropped; the change
			// notifications below compare the truncated values, so setting 5.7 when the ID is
			// already 5 raises nothing.
			_nID = (long)id;

			if (oldValue != _nID)
			{
				this.NotifyPropertyChanged(() => ID);
				this.NotifyPropertyChanged(() => ObjectID);
				this.NotifyPropertyChanged(() => StringID);
			}
		}

		/// <summary>
		/// Возвращает идентификатор объекта, согласно модели данных
		/// </summary>
		public virtual object IdentifierObject
		{
			get { return ID; }
		}

		/// <summary>
		/// Hashcode
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			int res = 0;
			// A saved object with an ID hashes by ID, in line with Equals. A new object or one
			// without an ID uses the base hash. An object's hash changes when it stops being new
			// or gets an ID, so it should not sit in a hashed collection across a save.
			if (ID != 0 && !New)
			{
				res = ID.GetHashCode();
			}
			else
			{
				res = base.GetHashCode();
			}
			return res;
		}

		/// <summary>
		/// Сравнение с другим объектом
		/// </summary>
		/// <param name="obj">Объект для сравнения</param>
		public override bool Equals(object obj)
		{
			bool res = false;
			if (obj != null)
			{
				// Only exactly the same runtime type can be equal; a subclass instance with the
				// same ID is not equal.
				if (GetType() == obj.GetType())
				{
					RObjectReference other = obj as RObjectReference;
					// Two saved objects with the same ID are equal. If either is new, equality
					// falls back to the base comparison.
					if (ID == other.ID && !New && !other.New)
					{
						res = true;
					}
					else
					{
						res = base.Equals(obj);
					}
				}
			}
			return res;
		}
		#endregion

		#region Работа с TypeID

		/// <summary>
		/// Ссылка на тип объекта (B90)
		/// </summary>
		[DataMember]
		public long TypeID
		{
			get
			{
				return VirtGetTypeID();
			}
			set
			{
				this.SetTypeID(value);
				this.OnTypeIDChanged();
			}
		}

		/// <summary>
		/// Загрузка через провайдер
		/// </summary>
		/// <param name="pConnection">провайдер</param>
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			try
			{
				// A new object that has no ID yet has nothing to load from storage, so the base
				// load is skipped for it.
				if (!(New && _nID == 0))
				{
					base.VirtLoad(pConnection);
				}
			}
			catch (dbii.RDBNotFoundException objEx)
			{
				// The exception is rethrown with the object's ID and TypeID in the message and the
				// original kept as the inner exception, so a lookup failure can be traced to a
				// concrete object.
				throw new dbii.RDBNotFoundException(string.Format("{0} (ID = {1:#}, TypeID = {2:#}): {3}", objEx.Message, ID, TypeID, objEx.ProcName), objEx);
			}
			catch (dbii.RDBTooManyRowsException objEx)
			{
				throw new dbii.RDBTooManyRowsException(string.Format("{0} (ID = {1:#}, TypeID = {2:#}): {3}", objEx.Message, ID, TypeID, objEx.ProcName), objEx);
			}
		}

		/// <summary>
		/// Получить TypeID
		/// </summary>
		/// <returns></returns>
		protected virtual long VirtGetTypeID()
		{
			return _typeID;
		}

		/// <summary>
		/// Получить B88TypeID - реализация само класса, определен в подклассах
		/// </summary>
		[XmlIgnore]
		internal long B88TypeID
		{
			get { return VirtGetB88TypeID(); }
		}

		/// <summary>
		/// Получить B88TypeID (для произвольных объектов реализован)
		/// </summary>
		/// <returns></returns>
		protected virtual long VirtGetB88TypeID()
		{
			return TypeID;
		}

		/// <summary>
		/// Делегат изменения базового TypeID
		/// </summary>
		protected virtual void OnTypeIDChanged()
		{
			// The provider was built from the previous type's attribute list, so it is discarded
			// and rebuilt for the new type on next access.
			m_DynamicPropertiesProvider = (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null;
		}

		/// <summary>
		/// Установка TypeID
		/// </summary>
		/// <param name="typeID">значение TypeID</param>
		protected internal void SetTypeID(QUARATOR.Core.RObjectStandardTypes typeID)
		{
			SetTypeID((long)typeID);
		}

		/// <summary>
		/// Установка TypeID
		/// </summary>
		/// <param name="typeID">значение TypeID</param>
		protected internal void SetTypeID(long typeID)
		{
			long old = _typeID;
			_typeID = typeID;

			// The change notification fires only when a non-zero TypeID is replaced by a different
			// value, so the first assignment from 0 (as in the constructors) raises no event.
			if (old != 0 && old != typeID)
			{
				this.NotifyPropertyChanged(() => TypeID);
			}
		}
		#endregion

		#region Остальные методы

		/// <summary>
		/// Глубоко компирует значения из переданного объекта
		/// Делает полный 
		/// </summary>
		/// <param name="obj">Ссылка на объект с атрибутами</param>
		public void Assign(QUARATOR.Business.Core.IObjectReference obj)
		{
			this.Assign(obj, QUARATOR.Business.Core.AssignOptions.UserAttributesTableField | QUARATOR.Business.Core.AssignOptions.UserAttributesB88Record | QUARATOR.Business.Core.AssignOptions.ClassProperties);
		}

		/// <summary>
		/// Копирует значения из переданного объекта
		/// </summary>
		/// <param name="obj">Ссылка на объект с атрибутами</param>
		/// <param name="options">Параметры копирования</param>
		public void Assign(QUARATOR.Business.Core.IObjectReference obj, QUARATOR.Business.Core.AssignOptions options)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			tm.IType assignObjType = null;
			if (obj != null)
			{
				assignObjType = obj.MetadataObject;
			}

			tm.IType curType = null;
			if (this != null)
			{
				curType = ((QUARATOR.Business.Core.IObjectReference)this).MetadataObject;
			}

			// Metadata-based copying runs only when both objects have metadata and at least one of
			// the two attribute-copy flags is set.
			if ((curType != (tm.IType)null) & (assignObjType != (tm.IType)null) && ((options & (QUARATOR.Business.Core.AssignOptions.UserAttributesB88Record | QUARATOR.Business.Core.AssignOptions.UserAttributesTableField)) > 0))
			{
				tm.IAttributeCollection curTypeAttrs = (curType).AllAttributes;

				foreach (tm.IAttribute curAttr in curTypeAttrs)
				{
					bool allowAttributeCopying = false;

					if (!curAttr.IsReadOnly)
					{
						// A read-only attribute is never copied. The additional-attribute flag is
						// checked first; the table-field flag applies only when the first branch
						// did not allow the copy.
						if (((options & QUARATOR.Business.Core.AssignOptions.UserAttributesB88Record) > 0) && (curAttr.DopInfoRealization != (tm.IAttributeRealizationDopInfo)null))
						{
							allowAttributeCopying = true;
						}
						else
						{
							if (((options & QUARATOR.Business.Core.AssignOptions.UserAttributesTableField) > 0) && curAttr.TableFieldRealization != (tm.IAttributeRealizationTableField)null)
							{
								allowAttributeCopying = true;
							}
						}
					}

					if (allowAttributeCopying)
					{
						//Получим идентификатор атрибута из того типа, из которого нужно скопировать свойства
						tm.IAttribute curObjAttr = assignObjType.AllAttributes.FindByAnyName(curAttr.Name);

						if (curObjAttr != (tm.IAttribute)null)
						{
							QUARATOR.Business.Core.AdditionalInfo.IAttributeValue curObjAttrValue = null;
							QUARATOR.Business.Core.AdditionalInfo.IAttributeValue curAttrValue = null;

							if ((((QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor)obj).TryGetValue((tm.IAttribute)curObjAttr, out curObjAttrValue)) && (((QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor)this).TryGetValue((tm.IAttribute)curAttr, out curAttrValue)))
							{
								// List values are skipped; only single values are copied.
								if (!(curAttrValue is QUARATOR.Business.Core.AdditionalInfo.AttributeListValue))
								{
									curAttrValue.Value = curObjAttrValue.Value;
								}
							}
						}
					}
				}
			}

			if ((options & QUARATOR.Business.Core.AssignOptions.ClassProperties) > 0)
			{
				//Теперь, если поддержка интерфейсов есть, обрабатываем для предустановленной реализации объекта и для наследников
				Type interfaceCanWriteType = this.GetType();

				//Получить тип, в котором размещена интерфейсная реализация объекта
				Type sourceType = obj.GetType();

				System.Reflection.PropertyInfo[] writeProperties = interfaceCanWriteType.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

				for (int i = 0; i < writeProperties.Length; i++)
				{
					// The source property is matched by name without regard to case, and
					// non-public ones count too. It is read even when the target cannot be
					// written.
					System.Reflection.PropertyInfo sourcePI = sourceType.GetProperty(writeProperties[i].Name, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

					if (sourcePI != (System.Reflection.PropertyInfo)null && sourcePI.CanRead)
					{
						object sourceValue = sourcePI.GetValue(obj, null);
						if (writeProperties[i].CanWrite)
						{
							writeProperties[i].SetValue(this, sourceValue, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Добавление динамических атрибутов
		/// </summary>
		/// <param name="parent"></param>
		public void AppendToXMLDynamicsAttributes(XmlNode parent)
		{
			if (DynamicPropertiesProvider != (QUARATOR.Business.Core.AdditionalInfo.DynamicPropertiesProvider)null)
			{
				DynamicPropertiesProvider.AppendToXML(parent);
			}
		}

		#endregion

		#region Работа с историей
		/// <summary>
		/// Идентификатор среза истории объекта
		/// </summary>
		[XmlIgnore]
		public decimal HistoryID
		{
			get { return m_HistoryID; }
			set
			{
				// The value is converted to long, so a fractional history ID is rounded to an
				// integer. Zero means not in history mode.
				SetHistoryID(System.Convert.ToInt64(value));
				this.RaisePropertyChanged(() => IsHistoryMode);
			}
		}

		/// <summary>
		/// Метод для установки HistoryID
		/// </summary>
		protected void SetHistoryID(long historyID)
		{
			m_HistoryID = historyID;
		}

		/// <summary>
		/// Исторический режим (задан срез истории)
		/// </summary>
		[XmlIgnore]
		public bool IsHistoryMode
		{
			get { return (HistoryID != 0); }
		}
		/// <summary>
		/// Поставщик истории объекта
		/// </summary>
		private QUARATOR.Business.Core.ICutOfHistoryCollection m_CutOfHistoryCollection
		{
			get { return GetField<QUARATOR.Business.Core.ICutOfHistoryCollection> (KEY_CUTOFHISTORYCOLLECTION); }
			set { SetField (KEY_CUTOFHISTORYCOLLECTION, value); }
		}

		/// <summary>
		/// Свойство для доступа к коллекции для работы с историей объекта
		/// </summary>
		[XmlIgnore]
		public QUARATOR.Business.Core.ICutOfHistoryCollection CutOfHistoryCollection
		{
			get
			{
				// The history is loaded lazily once under SyncObject and cached until OnRefresh
				// clears it.
				if (m_CutOfHistoryCollection == null)
				{
					lock (SyncObject)
					{
						if (m_CutOfHistoryCollection == null)
						{
							m_CutOfHistoryCollection = GetCutOfHistoryCollection();
						}
					}
				}

				return m_CutOfHistoryCollection;
			}
		}
		
		/// <summary>
		/// Функция для получения коллекции истории текущего объекта
		/// </summary>
		/// <returns>Коллекция</returns>
		private QUARATOR.Business.Core.ICutOfHistoryCollection GetCutOfHistoryCollection()
		{
			QUARATOR.Business.Core.CutOfHistoryCollection res = new QUARATOR.Business.Core.CutOfHistoryCollection ();

			// A pooled save provider is used for the read and released when the using block ends.
			using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
			{

				const string sql = "select * from table(cast(OBJECT_HISTORY.GetHistoryForObject(:id, :typeid) as M10_T))";

				RBaseCommand cmd = new RBaseCommand(sql);

				cmd.Parameters.Add("id", ID);
				cmd.Parameters.Add("typeid", TypeID);

				IDataReader reader = sp.ExecuteReader(cmd.SQL, cmd.Parameters);

				try
				{
					while (reader.Read())
					{
						// Each row becomes one history slice bound to this object, added in the
						// order the reader returns rows.
						QUARATOR.Business.Core.ICutOfHistory cutOfHistory = new Business.Core.RCutOfHistory(this);

						cutOfHistory.Load(reader);


						res.Add(cutOfHistory);
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}

			}

			return res;
		}

		#endregion
	}
}
