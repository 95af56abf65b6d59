using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Protocol.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Core.AdditionalInfo
{
	/// <summary>
	/// Класс, обеспечивающий работу с динамическими свойствами объекта
	/// </summary>
	internal class DynamicPropertiesProvider : AttributeSingleValueStructure
	{


		#region Внутренние типы
		
		/// <summary>
		/// Описывает порядок колонок в результирующем наборе данных, используемом для получения значений атрибутов
		/// </summary>
		private enum ColumnPosition
		{
			/// <summary>
			/// The member order must match the column order of the RDopInfoValues_LoadService
			/// result set, because each member is cast to int and used as a column index (P14APID =
			/// 0, B88RECN = 5, B88PRCN = 6); reordering or inserting a member shifts every read
			/// that follows it.
			/// </summary>
			P14APID,
			B88INCD,
			B88MBID,
			B88INFO,
			B88MCOD,
			B88RECN,
			B88PRCN,
			VALUE_PATH
		}

		#endregion


		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="owner">Хозяин объекта</param>
		/// <param name="attributes">Атрибуты, для которых нужно получить динамические свойства</param>
		internal DynamicPropertiesProvider(IObjectReference owner, IAttributeCollection attributes)
			: base(owner, null, null)
		{
			m_Attributes = attributes;
		}

		internal override AttributeValueCollection AttributeValues
		{
			get
			{
				// Double-checked lazy creation: the field is read once outside the lock and again
				// inside it, so concurrent callers share a single collection and only one of them
				// builds it.
				AttributeValueCollection temp = this.m_Children;
				if (temp == null)
				{
					lock (this)
					{
						temp = this.m_Children;
						if (temp == null)
						{
							temp = new AttributeValueCollection(this.Owner, this.m_Attributes, null);
							m_Children = temp;
						}
					}
				}
				return temp;
			}
		}


		bool m_IsTableLoading;

		/// <summary>
		/// Как только значение загружается, возвращается в false
		/// Определяет, должны ли будут эти данные догреблены при вызове запроса
		/// </summary>
		private bool IsTableLoading
		{
			get
			{
				return this.m_IsTableLoading;
			}
			set
			{
				this.m_IsTableLoading = value;
			}
		}

		bool m_IsDopInfoLoading;

		/// <summary>
		/// Как только значение загружается, возвращается в false
		/// Определяет, должны ли будут эти данные догреблены при вызове запроса
		/// </summary>
		private bool IsDopInfoLoading
		{
			get
			{
				return this.m_IsDopInfoLoading;
			}
			set
			{
				this.m_IsDopInfoLoading = value;
			}
		}

		/// <summary>
		/// Метод, который нужно переопределить в производном классе, чтобы определить, как происходит
		/// загрузка данных для переданного объекта
		/// </summary>
		/// <param name="provider">Провайдер, использующийся для обращения к источнику данных</param>
		protected override void VirtLoad(IRSaveProvider provider)
		{
			// The load is driven by one attribute: FillAttributeValueAndHisFriends2 fills every
			// value that comes from the same queries, so one representative attribute is enough.
			// An attribute with a dop-info realization is preferred over one with a table-field
			// realization.
			IAttribute attributeForFillAllChain = this.Attribute;

			if (attributeForFillAllChain == null)
			{
				foreach (AttributeValue value in this.AttributeValues)
				{
					if (value.Attribute.IsHasDopInfoRealization)
					{
						attributeForFillAllChain = value.Attribute;
						break;
					}
				}
			}

            if (attributeForFillAllChain == null)
            {
                foreach (AttributeValue value in this.AttributeValues)
                {
                    if (value.Attribute.IsHasTableFieldRealization)
                    {
                        attributeForFillAllChain = value.Attribute;
                        break;
                    }
                }
            }

			// With no own attribute and no attribute having a dop-info or table-field realization,
			// nothing is loaded and the values keep their current state.
			if (attributeForFillAllChain != null)
			{
				this.FillAttributeValueAndHisFriends2(attributeForFillAllChain, provider);
			}
		}

		/// <summary>
		/// Метод, который нужно переопределить в производном классе, чтобы определить, как происходит 
		/// сериализация данных для переданного объекта
		/// </summary>
		/// <param name="parent">Элемент XML куда должна быть произведена сериализация</param>
		/// <returns>Возвращает parent с добавленными дочерними элементами, описывающими сериализуемый объект</returns>
		protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
		{
			// Сериализация всех динамических свойств объекта
			AttributeValueCollection valuesCol = this.AttributeValues;

			foreach (AttributeValue value in valuesCol)
			{
				value.AppendToXML(parent);
			}

			return parent;
		}

		/// <summary>
		/// Метод, который нужно переопределить в производном классе, чтобы определить, как происходит
		/// удаление объекта
		/// </summary>
		/// <param name="provider">Провайдер, использующийся для обращения к источнику данных</param>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			IType ownerMetadata = this.Owner.MetadataObject;

			// Обрабатываем все таблицы
			foreach (ITypeRealization tRealization in ownerMetadata.Realizations)
			{
				ITypeTableRealization tableRealization = tRealization as ITypeTableRealization;

				if (tableRealization != null)
				{
					// Only rows of non-standard root realizations are deleted here. Standard
					// tables are left to the owner's own delete.
					if (tableRealization.RootRealization.IsStandard == false)
					{
						string sql = tableRealization.SQLDelete;
						RBaseCommand cmd = new RBaseCommand(sql);
						cmd.Parameters.Add("id", this.Owner.ID);

						// The typeid parameter is bound only when the statement text uses it, so
						// statements without :typeid do not receive an extra bind variable.
						if (sql.Contains(":typeid"))
						{
							cmd.Parameters.Add("typeid", this.Owner.TypeID);
						}

						provider.ExecuteDml(cmd.SQL, cmd.Parameters);
					}
				}
			}

			// Обрабатываем все доп. инфо
			RDopInfoObjectDeleteService srvc = new RDopInfoObjectDeleteService(this.Owner);
			// Dop-info values are deleted after all table rows.
			srvc.Execute(provider);
		}

		/// <summary>
		/// Имеет ли объект значения динамиечских свойств
		/// </summary>
		public override bool IsVisible
		{
			get
			{
				// Visible when at least one attribute is visible, is not a C# property, and has an
				// access right. An empty attribute set gives false.
				bool visible = false;

				foreach (IAttribute attribute in this.m_Attributes)
				{
					if (attribute.IsVisible && attribute.IsHasCSharpPropertyRealization == false && attribute.IsHasRightOnAccessTag)
					{
						visible = true;
						break;
					}
				}

				return visible;
			}
		}

		/// <summary>
		/// Признак того, что хотя бы одно значение динамического свойства видимо в заданном контексте
		/// </summary>
		public override bool GetVisibleDynamic(Object context)
		{
			bool isVisible = false;

			foreach (AttributeValue value in this.AttributeValues)
			{
				// The loop stops at the first visible value. With no values the result is false.
				isVisible = value.GetVisibleDynamic(context);

				if (isVisible == true)
				{
					break;
				}
			}

			return isVisible;
		}


		/// <summary>
		/// Records queries already run for this object, including the marker "DOP_INFO_SELECT", so
		/// the dop-info set is read at most once per provider instance. The set is never cleared.
		/// </summary>
		HashSet<string> m_NonFetchedSQLList;

		HashSet<string> UsedSQLList
		{
			get
			{
				if (this.m_NonFetchedSQLList == null)
				{
					this.m_NonFetchedSQLList = new HashSet<string>();
				}

				return this.m_NonFetchedSQLList;
			}
		}

		/// <summary>
		/// Метод, который нужно переопределить в производном классе, чтобы определить, как происходит
		/// сохранение данных для переданного объекта
		/// </summary>
		/// <param name="provider">Провайдер, использующийся для обращения к источнику данных</param>
		protected override void VirtSave(IRSaveProvider provider)
		{
			// If the values were never created, nothing was loaded or edited, so nothing is saved.
			if (this.m_Children!=null)
			{

			IType ownerMetadata = this.Owner.MetadataObject;

			IAttribute idAttribute = ownerMetadata.ObjectIDAttribute;
			IAttribute typeIDAttribute = ownerMetadata.ObjectTypeIDAttribute;

			// Обрабатываем все таблицы
			foreach (ITypeRealization tRealization in ownerMetadata.Realizations)
			{
				ITypeTableRealization tableRealization = tRealization as ITypeTableRealization;

				if (tableRealization != null)
				{
					AttributeValueCollection valuesCol = this.AttributeValues.SelectByTypeRealization(tableRealization);
					List<AttributeValue> valuesColForSave = new List<AttributeValue>();
					RFieldCollection attributesToUpdate = new RFieldCollection();

					bool isSomethingWasChanged = false;

					foreach (AttributeValue attrValue in valuesCol)
					{
						// Only writable values that are new or changed mark the table as dirty.
						if (attrValue.Attribute.IsReadOnly == false && (attrValue.New == true || attrValue.Changed == true))
						{
							valuesColForSave.Add(attrValue);
							attributesToUpdate.Add(attrValue.Attribute);

							isSomethingWasChanged = true;
						}
						else if(idAttribute != null && attrValue.Attribute.Equals(idAttribute) == true)
						{
							valuesColForSave.Add(attrValue);
							attributesToUpdate.Add(attrValue.Attribute);
						}
						else if(typeIDAttribute != null && attrValue.Attribute.Equals(typeIDAttribute) == true)
						{
							// Условие для обновления записей А2ТЫСЯЧИ - так как он ошибочно не ReadOnly
							valuesColForSave.Add(attrValue);
							attributesToUpdate.Add(attrValue.Attribute);
						}
					}

					if (isSomethingWasChanged == true)
					{
						// The save statement is built only from the collected fields. A blank
						// statement is skipped without error.
						string oraSQL = tableRealization.GetSQLSave(attributesToUpdate);
						if (String.IsNullOrWhiteSpace(oraSQL) == false)
						{
							RSavedParamCollection param = new RSavedParamCollection();
							foreach (AttributeValue attrValue in valuesColForSave)
							{
								IAttributeRealizationTableField attrTabReal = attrValue.Attribute.Realizations.FindByTypeRealization(tableRealization) as IAttributeRealizationTableField;
								// Id and typeid are bound under the fixed names "id" and "typeid".
								// Every other field is bound by its realization expression.
								if (attrTabReal.Attribute.Equals(idAttribute) == true)
								{	
									param.Add(new RSavedParam("id", attrValue.Value));
								}
								else if (attrTabReal.Attribute.Equals(typeIDAttribute) == true)
								{
									param.Add(new RSavedParam("typeid", attrValue.Value));
								}
								else
								{
									param.Add(new RSavedParam(attrTabReal.Expression, attrValue.Value));
								}
							}

							// The statement reports failures through the output parameters
							// "errors" (buffer of 1000) and "errorparams" (buffer of 2000) instead
							// of raising a database exception. Both are pre-set to empty.
							RSavedParam errParameter = new RSavedParam("errors", DbParameterType.VarChar, 1000 /*размер буфера*/, System.Data.ParameterDirection.Output);
							errParameter.Value = string.Empty;
							RSavedParam errParamsParameter = new RSavedParam("errorparams", DbParameterType.VarChar, 2000 /*размер буфера*/, System.Data.ParameterDirection.Output);
							errParamsParameter.Value = string.Empty;

							param.Add(errParameter);
							param.Add(errParamsParameter);

							provider.ExecuteDml(oraSQL, param);

							string dbErr = Convert.ToString(errParameter.Value);
							// A non-blank error text is turned into RDBSavedException, and the
							// rest of the save is aborted.
							if (!string.IsNullOrWhiteSpace(dbErr))
							{
								string dbErrParam = Convert.ToString(errParamsParameter.Value);
								throw new RDBSavedException("Ошибка сохранения атрибутов объекта", new RErrorCollection(dbErr, dbErrParam));
							}
						}
					}
				}
			}

			// Обрабатываем доп. инфо и не трогаем записи А2ТЫСЯЧИ
			AttributeValues.Save(provider, 0, 0);

			}
		}

		/// <summary>
		/// Перекрытый метод для добавления запланированных к установке Атрибутов
		/// </summary>
		/// <returns>свойства объекта</returns>
		protected internal override System.ComponentModel.PropertyDescriptorCollection VirtGetProperties(Attribute[] attributes)
		{
			System.ComponentModel.PropertyDescriptorCollection standardProps = base.VirtGetProperties(attributes);
			if (this.AttributeValues != null)
			{
				IType ownerMetadata = this.Owner.MetadataObject;
				foreach (IAttribute attribute in ownerMetadata.AllAttributes)
				{
					// Attributes that have a system name get an extra descriptor, added to the
					// base properties.
					if (attribute.SystemName != AttributeSystemName.Nothing)
					{
						System.ComponentModel.PropertyDescriptor attributeProperty = AttributeSystemNamePropertyDescriptor.GetAttributeSystemNamePropertyDescriptor(attribute);
						standardProps.Add(attributeProperty);
					}
				}
			}

			return standardProps;
		}

		#region методы загрузки

		/// <summary>
		/// редмайн-версия метода FillAttributeValueAndHisFriends, приведённая к редмайн-среде
		/// метод доливает в уже имеющийся набор значения атрибутов, если какие-то значения атрибутов уже были загружены 
		/// </summary>
		/// <param name="attribute"></param>
		internal void FillAttributeValueAndHisFriends2(IAttribute attribute)
		{
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				this.FillAttributeValueAndHisFriends2(attribute, provider);
			}
		}

		/// <summary>
		/// редмайн-версия метода FillAttributeValueAndHisFriends, приведённая к редмайн-среде
		/// метод доливает в уже имеющийся набор значения атрибутов, если какие-то значения атрибутов уже были загружены 
		/// </summary>
		/// <param name="attribute"></param>
		internal void FillAttributeValueAndHisFriends2(IAttribute attribute, IRSaveProvider provider)
		{
			// Не нужно хранить ссылку, так как при вызове CallContextPool у объекта может помениться ссылка (транзакционные объекты)
			IObjectReference ownerObj = this.Owner;            
            // Assumes the metadata object is an RType. Otherwise ownerType is null and the table
            // or dop-info branches fail when they reach it.
            RType ownerType = ownerObj.MetadataObject as RType;
            bool isHistoryMode = ownerObj.IsHistoryMode;
			// эта переменная примерно сообщает о том, что для объекта доп. инфо были получены значения для данного атрибута
			bool noNeedToLoad = false;

			if (attribute == null)
			{
				throw new ArgumentNullException("attribute");
			}

			// A new object with ID 0 has nothing in the database, so no query is made.
			if (ownerObj.ID != 0 || ownerObj.New == false)
			{
				#region Догружаем значения для полей таблиц
			
				if (attribute.IsHasTableFieldRealization == true)
				{
					// The flag blocks re-entry when loading a value triggers another fill for the
					// same object. It is reset in finally even if a query throws.
					if (this.IsTableLoading == false)
					{
						this.IsTableLoading = true;

						try
						{
							IList<AttributeSelectRealization> allQueries = ownerType.GetTableFieldSQLAttributeValue(attribute, isHistoryMode);

							foreach (AttributeSelectRealization selectRealization in allQueries)
							{
								if (!String.IsNullOrWhiteSpace(selectRealization.SQL))
								{
									this.UsedSQLList.Add(selectRealization.SQL);

									RBaseCommand parserCmd = new RBaseCommand(selectRealization.SQL);
									parserCmd.Parameters.Add("nObjectID", ownerObj.ID);
									// Optional parameters are bound only when the statement text
									// references them.
									if (selectRealization.SQL.Contains(":nObjectTypeID"))
									{
										parserCmd.Parameters.Add("nObjectTypeID", ownerObj.TypeID);
									}

									if (selectRealization.SQL.Contains(":nHistoryID"))
									{
										parserCmd.Parameters.Add("nHistoryID", ownerObj.HistoryID);
									}

									using (System.Data.IDataReader reader = provider.ExecuteReader(parserCmd.SQL, parserCmd.Parameters))
									{
										bool isRowRead = false;
										while (reader.Read())
										{
											// Each table query must return at most one row. A
											// second row throws InvalidOperationException.
											if (isRowRead)
											{
												throw new InvalidOperationException("Для запроса " + parserCmd.SQL + " получено более одной записи");
											}
											isRowRead = true;
											noNeedToLoad = true;

											foreach (RField field in selectRealization.Attributes)
											{
												AttributeUserValue val = this.AttributeValues.FindByAttribute(field, 0, 0) as AttributeUserValue;

												// Changed values are not overwritten, so unsaved
												// edits survive a reload.
												if (val != null && val.Changed == false)
												{
													val.Load(reader);
												}
											}
										}
									}
								}
							}
						}
						finally
						{
							this.IsTableLoading = false;
						}
					}
				}

				#endregion

				#region Догружаем значения дополнительной информации

					if (IsDopInfoLoading == false)
					{
						IsDopInfoLoading = true;

						try
						{
							// Dop-info is skipped once a table query has returned a row for this
							// fill.
							if (noNeedToLoad == false)
							{
								// из-за того, что при сохранении заново объекта, сначала сохраняется объект, а только потом
								// таблицы, получается что теряются связи Attribute для AttributeValue и т.п.
								// там, как можно заметить, в конце делается Undo всех AttributeValue
								// поэтому идет вычитка еще раз сразу после сохранения объекта (так как он New = true)
								// до загрузки DIP повторно (при условии, что DIP не грузилась, 
								// что сделало невозможным обновление значений встроено в RDopInfoValues_LoadService)
								if (attribute.IsHasDopInfoRealization || (attribute.IsCollection && attribute.IsStructure))
								{
									// The marker makes dop-info load only once. Later fills for
									// other attributes do not read it again.
									if (this.UsedSQLList.Contains("DOP_INFO_SELECT") == false)
									{
										this.UsedSQLList.Add("DOP_INFO_SELECT");

										// This cast throws if the owner is not an
										// RObjectReference.
										RObjectReference ownerRObj = (RObjectReference)ownerObj;
										RDopInfoValues_LoadService srvc = new RDopInfoValues_LoadService(ownerRObj.ID, ownerRObj.TypeID, ownerRObj.B88TypeID, ownerRObj.HistoryID);
										using (IRDataReader reader = srvc.GetDataReader(provider))
										{
											while (reader.Read())
											{
												long attributeId = reader.GetInt64((int)ColumnPosition.P14APID);
												IAttribute currentAttribute = ownerType.AllAttributes.FindByID(attributeId);
												int? schemaID=null;
												// A NULL record or position number is passed as null
												// to FindByAttribute instead of 0.
												if (reader.IsDBNull((int)ColumnPosition.B88RECN)==false)
												{
													schemaID = (int?)reader.GetInt32((int)ColumnPosition.B88RECN);
												}
												int? realizationPosition = null;
												if (reader.IsDBNull((int)ColumnPosition.B88PRCN) == false)
												{
													realizationPosition= (int?)reader.GetInt32((int)ColumnPosition.B88PRCN);
												}
												
												AttributeValue val = this.AttributeValues.FindByAttribute(currentAttribute, schemaID, realizationPosition);
												if (val != null)
												{
														if ((val is AttributeUserValue) && (val.Changed == false))
														{
															val.Load(reader);
														}
												}
												else
												{
													// Rows that have no matching value are only written
													// to the protocol and are otherwise skipped.
													REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Information, 
														string.Format("Метаданные: Для атрибута '{0}' не нашлось значения", currentAttribute));
												}
											}
										}
									}
								}
							}
						}
						finally
						{
							IsDopInfoLoading = false;
						}
					}

				#endregion
			}
		}

		internal void DisplayAttributeCollection()
		{
			// Exceptions are swallowed, so this walk never fails the caller.
			try
			{
				AttributeValueCollection attrCol = this.AttributeValues;

				DisplayAttributeCollection(attrCol, 0);
			}
			catch (Exception)
			{
			}
		}

		private void DisplayAttributeCollection(AttributeValueCollection valCol, int level)
		{
			string str = new string(' ', level);

			object val;

			// Every element is cast to AttributeUserValue, and a value of another kind throws
			// InvalidCastException. Nested collections are walked one level deeper each time.
			foreach (AttributeUserValue attrVal in valCol)
			{
				val = attrVal.Value;

				AttributeValueCollection datasetAttrCol = ((IDynamicTypeDescriptor)attrVal).AttributeValues as AttributeValueCollection;
				if (datasetAttrCol != null)
				{
					DisplayAttributeCollection(datasetAttrCol, level + 1);
				}
			}
		}

		/// <summary>
		/// Загружает все значения динамических атрибутов из базы данных (доп. инфо и значения таблиц)
		/// </summary>
		internal void LoadAllItems()
		{
			this.ForceLoad();
		}

		#endregion

		private IAttributeCollection m_Attributes;
		
	}
}
