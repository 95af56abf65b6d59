/*
 * Visibility modifiers for attributes that each work out one extra numeric key from an object's
 * attribute values and add it to the key list built by the
 * ROldStyleDopInfoRestrictionAttributePropertyModifier base. The key is read directly from a
 * sibling attribute, found with a single-row SQL lookup in table T31 or c02, or, for treasure,
 * combined from two attributes. Each GetValues override first calls base.GetValues, then the
 * class's own helper, and appends the key only when it is nonzero, because 0 means "nothing
 * found". A required attribute missing from the type declaration is logged as an error to
 * REnvironment.Current.Protocol, and the helper returns 0 instead of throwing. The only shared
 * state is ProductGroupAttributePropertyModifier's static cache, which is guarded by a lock.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
	/// <summary>
	/// Модификатор видимости для атрибута "RequestedProductID" (RequestedProductID).
	/// </summary>
	class CreditRequestProductAttributePropertyModifier : ProductAttributePropertyModifier
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CreditRequestProductAttributePropertyModifier"/> class.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		internal CreditRequestProductAttributePropertyModifier(QUARATOR.Business.TypeManager.IAttribute attribute)
			:
			base(attribute)
		{
		}

		#region RAttributePropertyModifierContainer Members

		/// <summary>
		/// Возвращает коллекцию атрибутов, которые определяют множество допустимых значений этого атрибута.
		/// </summary>
		/// <remarks>
		/// Возвращает коллекцию атрибутов, которые определяют множество допустимых значений этого атрибута.
		/// </remarks>
		/// <returns>Коллекция атрибутов.</returns>
		public override QUARATOR.Business.TypeManager.IAttributeCollection GetDependsFromAttributes()
		{
			// A new collection is built on every call, so callers get an empty collection rather
			// than null when the lookup below fails.
			IAttributeCollection result = new QUARATOR.TypeManager.RFieldCollection();

			string searchAttributeName = "RequestedProductID";
			// The search is by short name over the declaring type's AllAttributes, so the result
			// depends on the type this modifier's attribute belongs to.
			IAttribute testedAttribute = Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
			// A missing attribute is only logged, and the method still returns normally with an
			// empty collection.
			if (testedAttribute == null)
			{
				REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
					"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
					this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
			}
			else
			{
				// This is the single dependency returned when the attribute exists.
				result.Add(testedAttribute);
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Модификатор видимости для атрибута с ключом "PRODUCTCATEGORY" (Категория продукта).
	/// </summary>
	class ProductCategoryAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProductCategoryAttributePropertyModifier"/> class.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		internal ProductCategoryAttributePropertyModifier(IAttribute attribute)
			:
			base(attribute)
		{
		}

		/// <summary>
		/// Returns the product category as an int, with 0 meaning unknown. The branch is chosen by
		/// the type that declares this attribute: agreement-rooted types use their own T31BACP
		/// value or look one up through Agtp, product-rooted types use Category, and any other type
		/// gets 0.
		/// </summary>
		private int GetProductCategory(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			int result = 0;
			IType agreeRootType = ROldStyleDopInfoRestrictionAttributePropertyModifier.AgreeRootType;
			// The agreement check runs first, so a type that inherits from both roots takes this
			// branch and never reaches the ProductRootType check.
			if (this.Attribute.TypeDeclaration.IsInheritsFrom(agreeRootType))
			{
				// When the type already carries T31BACP, its value is used directly (else branch
				// below) and no database query is needed.
				string searchAttributeName = "T31BACP";
				IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
				if (testedAttribute == null)
				{
					// Fallback: when T31BACP is absent, the agreement type code in Agtp is used to
					// fetch T31BACP from the database.
					searchAttributeName = "Agtp";
					testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
					if (testedAttribute == null)
					{
						REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
							"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
							this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
					}
					else
					{
						// Resolves the value of the attribute for obj, taking contextValue into
						// account, through RField.
						IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
						// The discarded cast only checks the runtime type: when the attribute has
						// no C# property realization, a value that is not an AttributeUserValue
						// throws InvalidCastException here.
						if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
							_ = (AttributeUserValue)nearestValue;
						NamedValue keyValue = new NamedValue(nearestValue.Value, testedAttribute.Name);
						// Convert.ToDecimal returns 0 for a null value, so an unset Agtp takes the
						// zero path below and skips the query.
						decimal agtp = Convert.ToDecimal(keyValue.Value);
						// Zero is treated as "no agreement type", and result stays 0.
						if (agtp != 0)
						{
							// The code is passed as the bound parameter :nAGTP rather than
							// concatenated into the SQL text.
							const string COMMAND = "SELECT T31BACP FROM T31 WHERE T31AGRC = :nAGTP";
							RBaseCommand command = new RBaseCommand(COMMAND);
							command.Parameters.Add("nAGTP", agtp);
							// The provider comes from the shared pool, and the using block
							// disposes it, together with the reader, even when the query throws.
							using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
							{
								using (System.Data.IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
								{
									// Only the first row is read; if no row matches T31AGRC,
									// result keeps its 0.
									if (reader.Read())
										result = reader.GetInt32(0);
								}
							}
						}
					}
				}
				else
				{
					IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
					if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
						_ = (AttributeUserValue)nearestValue;
					// The value must fit in an int; null converts to 0, which GetValues then
					// ignores.
					result = Convert.ToInt32(nearestValue.Value);
				}
			}
			else
			if (this.Attribute.TypeDeclaration.IsInheritsFrom(ProductRootType))
			{
				// For product-rooted types, the category is taken straight from the Category
				// attribute, with no database access.
				string searchAttributeName = "Category";
				IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
				if (testedAttribute == null)
				{
					REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
						"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
						this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
				}
				else
				{
					IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
					if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
						_ = (AttributeUserValue)nearestValue;
					result = Convert.ToInt32(nearestValue.Value);
				}
			}
			// 0 here means the type matched no branch, an attribute was missing, or the value was
			// empty.
			return result;
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="context">Контекст проверки.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			// The list returned by the base is extended in place, and the category is appended
			// after the base keys.
			IList<long> result = base.GetValues(obj, context, contextValue);

			int productCategory = GetProductCategory(obj, context, contextValue);

			// For example, a category of 7 adds 7 to the list, while a category of 0 adds nothing.
			if (productCategory != 0)
				result.Add(productCategory);

			return result;
		}
	}

	/// <summary>
	/// Модификатор видимости для атрибута с ключом "PRODUCTGROUP" (Группа продукта).
	/// </summary>
	class ProductGroupAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
	{
		/// <summary>
		/// Кеш.
		/// </summary>
		static IDictionary<long, int> g_AGTP2BPGI_Cache;

		/// <summary>
		/// Initializes the <see cref="ProductGroupAttributePropertyModifier"/> class.
		/// </summary>
		static ProductGroupAttributePropertyModifier()
		{
			// The cache maps an agreement type code (Agtp) to its product group (T31BPGI). It is
			// static, so all instances and threads share it for the life of the process, and no
			// entry is removed in this code.
			g_AGTP2BPGI_Cache = new Dictionary<long, int>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductGroupAttributePropertyModifier"/> class.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		internal ProductGroupAttributePropertyModifier(IAttribute attribute)
			:
			base(attribute)
		{
		}

		#region PropertyModifier Members

		/// <summary>
		/// Returns the product group, with 0 meaning unknown. Agreement types map Agtp to T31BPGI
		/// through the cache, product types read Group directly, and credit requests map
		/// RequestedProductID to T31BPGI through an uncached query.
		/// </summary>
		private int GetProductGroup(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			int result = 0;

			IType agreeRootType = ROldStyleDopInfoRestrictionAttributePropertyModifier.AgreeRootType;
			if (this.Attribute.TypeDeclaration.IsInheritsFrom(agreeRootType))
			{
				string searchAttributeName = "Agtp";
				IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
				if (testedAttribute == null)
				{
					REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
						"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
						this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
				}
				else
				{
					IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
					if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
						_ = (AttributeUserValue)nearestValue;
					NamedValue keyValue = new NamedValue(nearestValue.Value, testedAttribute.Name);
					// The code is converted to long so it can key the long-keyed cache.
					long agtp = Convert.ToInt64(keyValue.Value);
					if (agtp != 0)
					{
						// The lock covers the lookup, the query and the Add together, so two
						// threads cannot both miss and then both Add the same key, which would
						// make Dictionary.Add throw on the duplicate. Concurrent callers wait for
						// each other's queries.
						lock (g_AGTP2BPGI_Cache)
						{
							// On a miss, TryGetValue sets result to 0, so when the query finds no
							// row, the value cached below is 0.
							if (!g_AGTP2BPGI_Cache.TryGetValue(agtp, out result))
							{
								const string COMMAND = "SELECT T31BPGI FROM T31 WHERE T31AGRC = :nAGTP";
								RBaseCommand command = new RBaseCommand(COMMAND);
								command.Parameters.Add("nAGTP", agtp);
								using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
								{
									using (System.Data.IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
									{
										if (reader.Read())
											result = reader.GetInt32(0);
									}
								}

								// Zero results are cached as well, so an Agtp with no T31 row is
								// not queried again during the process lifetime.
								g_AGTP2BPGI_Cache.Add(agtp, result);
							}
						}
					}
				}
			}
			else
			if (this.Attribute.TypeDeclaration.IsInheritsFrom(ProductRootType))
			{
				// For product-rooted types, the group is read from the Group attribute and no
				// query is made.
				string searchAttributeName = "Group";
				IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
				if (testedAttribute == null)
				{
					REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
						"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
						this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
				}
				else
				{
					IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
					if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
						_ = (AttributeUserValue)nearestValue;
					result = Convert.ToInt32(nearestValue.Value);
				}
			}
			else
			if (this.Attribute.TypeDeclaration.IsInheritsFrom(CreditRequestRootType))
			{
				// For credit-request types, the requested product value is used as the T31AGRC
				// key; this path does not use g_AGTP2BPGI_Cache, so every call runs the query.
				string searchAttributeName = "RequestedProductID";
				IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
				if (testedAttribute == null)
				{
					REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
						"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
						this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
				}
				else
				{
					IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
					if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
						_ = (AttributeUserValue)nearestValue;
					// Null converts to 0, which skips the query and leaves result at 0.
					decimal agtp = Convert.ToDecimal(nearestValue.Value);
					if (agtp != 0)
					{
						const string COMMAND = "SELECT T31BPGI FROM T31 WHERE T31AGRC = :nAGTP";
						RBaseCommand command = new RBaseCommand(COMMAND);
						command.Parameters.Add("nAGTP", agtp);
						using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
						{
							using (System.Data.IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
							{
								// Only the first row is used; with no row, result stays 0.
								if (reader.Read())
									result = reader.GetInt32(0);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="context">Контекст проверки.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			// The base keys come first, and the group, when nonzero, is appended to that same
			// list.
			IList<long> result = base.GetValues(obj, context, contextValue);

			int productGroup = GetProductGroup(obj, context, contextValue);

			if (productGroup != 0)
				result.Add(productGroup);

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Модификатор видимости для атрибута с ключом "STOPLIST" (Идентификатор типового маршрута продукта).
	/// </summary>
	class StopListAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StopListAttributePropertyModifier"/> class.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		internal StopListAttributePropertyModifier(IAttribute attribute)
			:
			base(attribute)
		{
		}

		#region RAttributePropertyModifierContainer Members

		/// <summary>
		/// Возвращает коллекцию атрибутов, которые определяют множество допустимых значений этого атрибута.
		/// </summary>
		/// <remarks>
		/// Возвращает коллекцию атрибутов, которые определяют множество допустимых значений этого атрибута.
		/// </remarks>
		/// <returns>Коллекция атрибутов.</returns>
		public override QUARATOR.Business.TypeManager.IAttributeCollection GetDependsFromAttributes()
		{
			// A fresh collection is returned on every call; GetStopListID relies on this method to
			// find its source attribute.
			IAttributeCollection result = new QUARATOR.TypeManager.RFieldCollection();

			string searchAttributeName = "StopListID";
			// Unlike the other lookups in this file, this one searches Attributes instead of
			// AllAttributes.
			IAttribute testedAttribute = this.Attribute.TypeDeclaration.Attributes.FindByShortName(searchAttributeName);
			if (testedAttribute == null)
			{
				REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
					"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
					this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
			}
			else
			{
				result.Add(testedAttribute);
			}

			return result;
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected long GetStopListID(IObjectReference obj, IAttributeValue contextValue)
		{
			// 0 is returned when there is no dependency attribute or its value is empty.
			long result = 0;

			// Because this calls GetDependsFromAttributes, a missing StopListID attribute is
			// logged again on every GetValues call.
			IAttributeCollection dependsAttributes = this.GetDependsFromAttributes();
			if (dependsAttributes != null)
				foreach (IAttribute attributeElement in dependsAttributes)
				{
					IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, attributeElement);
					if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
						_ = (AttributeUserValue)nearestValue;
					// Null converts to 0, so an unset stop list adds no key.
					result = Convert.ToInt64(nearestValue.Value);
					// Only the first dependency attribute is used; the loop exists only to take
					// the first element of the collection.
					break;
				}

			return result;
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="context">Контекст проверки.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			IList<long> result = base.GetValues(obj, context, contextValue);

			// For example, a StopListID of 42 appends 42 to the base keys, while 0 appends
			// nothing.
			long stopListID = GetStopListID(obj, contextValue);

			if (stopListID != 0)
				result.Add(stopListID);

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Модификатор видимости для атрибута TYPLINK (Типовой маршрут продукта).
	/// </summary>
	class TypicalLinkAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TypicalLinkAttributePropertyModifier"/> class.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		internal TypicalLinkAttributePropertyModifier(IAttribute attribute)
			:
			base(attribute)
		{
		}

		/// <summary>
		/// Maps the TypicalLinkMemberID attribute value to the C02LTYP column of the c02 row whose
		/// c02obid equals that value. Returns 0 when the attribute is missing, its value is zero,
		/// or no row is found.
		/// </summary>
		private long GetTypicalLink(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			long result = 0;

			string searchAttributeName = "TypicalLinkMemberID";
			IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
			if (testedAttribute == null)
			{
				REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
					"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
					this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
			}
			else
			{
				IAttributeValue nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
				if (!nearestValue.Attribute.IsHasCSharpPropertyRealization)
					_ = (AttributeUserValue)nearestValue;
				// Zero or null means no member is set, and the query is skipped.
				long typicalLinkMemberID = Convert.ToInt64(nearestValue.Value);
				if (typicalLinkMemberID != 0)
				{
					// The member id is bound as :typicalLinkMemberID, and only the first returned
					// row is read.
					const string COMMAND = "select C02LTYP from c02 where c02obid = :typicalLinkMemberID";
					RBaseCommand command = new RBaseCommand(COMMAND);
					command.Parameters.Add("typicalLinkMemberID", typicalLinkMemberID);
					using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						using (System.Data.IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
						{
							// The int column value is widened into the long result.
							if (reader.Read())
								result = reader.GetInt32(0);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="context">Контекст проверки.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			// The looked-up C02LTYP value is appended after the base keys only when it is nonzero.
			IList<long> result = base.GetValues(obj, context, contextValue);

			long typicalLink = GetTypicalLink(obj, context, contextValue);

			if (typicalLink != 0)
				result.Add(typicalLink);

			return result;
		}
	}

	/// <summary>
	/// Модификатор видимости для атрибута treasure (Тип казначейства).
	/// </summary>
	class TreasureAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
	{
		/// <summary>
		/// Initializes new instance of the <see cref="TreasureAttributePropertyModifier"/> class.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		internal TreasureAttributePropertyModifier(IAttribute attribute)
			:
			base(attribute)
		{
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected long GetTreasureID(IObjectReference obj, IAttributeValue contextValue)
		{
			// Builds one combined key from two attributes as TreasureId * 100 + StateID. Each
			// missing attribute is logged and counts as 0, so the other part is still used.
			long result = 0L;
			// Both parts start at 0, so a missing or null attribute contributes nothing to the
			// sum.
			long firstValue = 0L, secondValue = 0L;
			IAttributeValue nearestValue = null;
			string searchAttributeName = "TreasureId"; //Идентификатор казначейства
			IAttribute testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
			if (testedAttribute == null)
			{
				REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
					"Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'",
					this.Attribute.Name, searchAttributeName, this.Attribute.TypeDeclaration.Name));
			}
			else
			{
				nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
				firstValue = Convert.ToInt64(nearestValue.Value);
			}
			// The same variables are reused for the second attribute; the lookup below is
			// independent of whether the first one succeeded.
			searchAttributeName = "StateID"; //Идентификатор состояния казначейства
			testedAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByShortName(searchAttributeName);
			if (testedAttribute == null)
			{
				REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, string.Format(
					"Метаданные: В определении видимости атрибута '{0}' используется атрибут с ролью 'Состояние', который не найден среди атрибутов типа '{1}'",
					this.Attribute.Name, this.Attribute.TypeDeclaration.Name));
			}
			else
			{
				nearestValue = RField.GetNearestAttributeValueFor(obj, contextValue, testedAttribute);
				secondValue = Convert.ToInt64(nearestValue.Value);
			}

			// For example, TreasureId 12 and StateID 5 give 1205. Pairs map to distinct keys only
			// while StateID stays between 0 and 99: (1, 105) and (2, 5) both give 205.
			result = firstValue * 100 + secondValue;

			return result;
		}

		/// <summary>
		/// Gets the internal key.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="context">Контекст проверки.</param>
		/// <param name="contextValue">The context value.</param>
		/// <returns>Значение атрибута по которому пользователь может распространить видимость атрибута.</returns>
		protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
		{
			IList<long> result = base.GetValues(obj, context, contextValue);

			long typicalLink = GetTreasureID(obj, contextValue);

			// The key is added only when nonzero, so it is skipped only when both parts are 0;
			// TreasureId 0 with StateID 3 still adds 3.
			if (typicalLink != 0)
				result.Add(typicalLink);

			return result;
		}
	}
}
