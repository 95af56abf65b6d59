/*
 * Maps an attribute to a field of a table realization of its type, keeping the field's Oracle data
 * type and a link to that table realization. The link is kept as a numeric ID after loading from a
 * data record or XML, and is resolved to an object on first access through TypeRealization. The
 * class then saves the field through an insert or update service, copies or merges it into related
 * types, and builds an SQL query that checks whether a field value is unique.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.Schema;
using QUARATOR.Business.Scripting;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Database;
using QUARATOR.Core.ExpressionProcessor;
using QUARATOR.Core.Expressions;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.TypeManager;


namespace QUARATOR.TypeManager
{
	[RSavedClassProperty("P14EXPR", "Name")]
	[RSavedProcedure("DUMMY")]
	internal class RAttributeTableFieldRealization :
		RAttributeRealization,
		IAttributeRealizationTableField
	{
		private OracleDataType	m_OracleDataType;
		/// <summary>
		/// Holds the ID until the object is resolved; the TypeRealizationID getter returns the
		/// resolved object's ID in preference to this value.
		/// </summary>
		private Int64			m_nTypeRealizationID; // для сохранения в Xml
		private ITypeRealization m_TypeRealization;
		#region Конструкторы
		public RAttributeTableFieldRealization(IAttribute attribute, Boolean editMode) :
			base(attribute, editMode)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			TypeID = -11;
			// Zero means no table realization, and then a failed lookup in ForceSetTypeRealization
			// leaves the link null instead of throwing.
			m_nTypeRealizationID = 0;
		}
		public static Array OracleDataTypes
		{
			get { return Enum.GetValues(typeof(OracleDataType)); }
		}
		/// <summary>
		/// Also counts as deleted when the attribute has the type-ID role and its domain is not an
		/// object; the attribute is cast to IDomain for this check.
		/// </summary>
		protected override Boolean IsDeleted()
		{
			return
				base.IsDeleted() ||
				this.IsTypeIDRole && !((IDomain)Attribute).IsObject;
		}

		/// <summary>
		/// A standard owner also requires the linked table realization, if there is one, to be
		/// standard; reading TypeRealization here can trigger resolution and its exception.
		/// </summary>
		protected override Boolean IsStandardOwners
		{
			get
			{
				var result = base.IsStandardOwners;
				if (result && TypeRealization != null)
				{
					result = TypeRealization.IsStandard;
				}
				return result;
			}
		}
		#endregion

		#region TypeRealizationID
		[RSavedProperty("P14TBID")]
		public Int64 TypeRealizationID
		{
			get
			{
				if (m_TypeRealization != null)
				{
					return (Int64)m_TypeRealization.ID;
				}
				return m_nTypeRealizationID;
			}
			// Only the stored ID changes; an object that is already resolved is kept, so the
			// getter still reports that object's ID.
			private set
			{
				m_nTypeRealizationID = value;
				NotifyPropertyChanged(() => TypeRealizationID);
			}
		}

		/// <summary>
		/// Uses double-checked locking on SyncObject, re-reading the field inside the lock so only
		/// one thread performs the lookup. A missing realization with a non-zero ID throws. With ID
		/// 0 the field stays null, so every later call looks it up again.
		/// </summary>
		private void ForceSetTypeRealization()
		{
			var typeRealization = m_TypeRealization;
			if (typeRealization == null)
			{
				lock (SyncObject)
				{
					typeRealization = m_TypeRealization;
					if (typeRealization == null)
					{
						typeRealization = TypeDeclaration.Realizations.FindByID(TypeRealizationID);
						if (typeRealization == null && TypeRealizationID != 0)
						{
							throw new RGeneralException(String.Format("Для атрибута '{0}, {1}' не найдена табличная реализация по идентификатору '{2}' для выражения '{3}'",
								(Int64)Attribute.ID, Attribute.Name, TypeRealizationID, Expression));
						}
						m_TypeRealization = typeRealization;
					}
				}
			}
		}
		public ITypeRealization TypeRealization
		{
			get
			{
				ForceSetTypeRealization();
				return m_TypeRealization;
			}
			// The stored ID is left untouched; IsStandard is also notified because
			// IsStandardOwners depends on this link.
			set
			{
				m_TypeRealization = value;
				NotifyPropertyChanged(() => TypeRealization);
				NotifyPropertyChanged(() => IsStandard);
			}
		}
		#endregion

		#region GetLanguage, GetExpression
		protected override LanguagesOfScript GetLanguage()
		{
			return LanguagesOfScript.TSQL;
		}
		/// <summary>
		/// The expression of a table field is its name, interpreted as TSQL.
		/// </summary>
		protected override String GetExpression()
		{
			return Name;
		}
		#endregion

		/// <summary>
		/// Тип данных поля таблицы
		/// </summary>
		[RSavedProperty("P14ORTP")]
		public OracleDataType OracleDataType
		{
			get { return m_OracleDataType; }
			set
			{
				m_OracleDataType = value;
				NotifyPropertyChanged(() => OracleDataType);
			}
		}

		/// <summary>
		/// Reads fixed column ordinals: 0 type, 1 ID, 4 parent realization, 5 table realization ID,
		/// 6 name, 7 flags, 8 Oracle type; columns 2 and 3 are not read. Only the ID is set here,
		/// and the object is resolved on first access.
		/// </summary>
		protected override void VirtLoad(IDataRecord reader)
		{
			SetTypeID(reader.GetInt64(0));
			SetID(reader.GetDecimal(1));
			ParentRealizationID = reader.GetInt64(4);
			TypeRealizationID = reader.GetInt64(5);
			Name = reader.GetString(6);
			Flags = (RAttributeRealizationFlags)reader.GetInt32(7);
			IsVisibilityRestrictionsSupported = true;
			OracleDataType = (OracleDataType)reader.GetInt32(8);
			if (IsEditMode)
			{
				// сохраняет обычные значения в пом-й коллекции для того, чтобы
				// по нажату кн. canceledit значения св-в востановить, при этом вызывать пользерский код.
				SavedPropColl.SetDinProp(this);
			}
		}
		/// <summary>
		/// The destination must be an RField. Its type must contain exactly one realization whose
		/// ParentRealizationID equals this TypeRealizationID: none throws
		/// InvalidOperationException, and more than one makes SingleOrDefault throw.
		/// </summary>
		protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
		{
			var result = (RAttributeTableFieldRealization)base.VirtCreateInheritedCopyFor(dest);
			result.OracleDataType = OracleDataType;

			if (TypeRealization != null)
			{
				var destAttr = (RField)dest;
				var destClass = destAttr.TypeDeclaration;
				var destRealiz = destClass.Realizations.SingleOrDefault(e => (e as RTypeRealization).ParentRealizationID == TypeRealizationID);
				if (destRealiz == null)
				{
					throw new InvalidOperationException(String.Format(
						"В типе '{0}' не найдена реализация, у которой идентификатор базовой реализации равен {1}", destClass.Name, TypeRealizationID));
				}
				result.TypeRealization = destRealiz;
			}

			return result;
		}
		/// <summary>
		/// Resolving straight after XML loading makes a dangling ID fail here rather than at some
		/// later read.
		/// </summary>
		protected override void VirtRestoreReferencesAfterXMLLoading()
		{
			base.VirtRestoreReferencesAfterXMLLoading();
			ForceSetTypeRealization();
		}
		/// <summary>
		/// Looks up the source's table realization by ID in this type, then by name. If the source
		/// has none, or neither lookup finds one, this link becomes null.
		/// </summary>
		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			base.VirtMerge(source, mode);
			var src = (RAttributeTableFieldRealization)source;
			OracleDataType = src.OracleDataType;
			ITypeRealization typeRealiz = null;
			if(src.TypeRealization != null)
			{
				typeRealiz = this.TypeDeclaration.Realizations.FindByID(src.TypeRealizationID);
				if(typeRealiz == null)
				{
					// в дочернем наследнике будет в отличавющейся ветки
					typeRealiz = this.TypeDeclaration.Realizations.FindByName(src.TypeRealization.Name);
				}
			}
			TypeRealization = typeRealiz;
		}

		/// <summary>
		/// Does nothing unless the object is new or changed. A new object takes the ID that the
		/// insert service returns; ForwardToChildren is 1 when the object is not merged.
		/// </summary>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			if (New || Changed)
			{
				RAttributeRealizationInsertService service;

				if (New)
				{
					service = new RAttributeRealizationInsertService();
				}
				else
				{
					service = new RAttributeRealizationUpdateService();
				}
				service.AttributeRealizationID = (Int64)ID;
				service.AttributeID = (Int64)this.Attribute.ID;
				service.ClassID = (Int64)this.TypeDeclaration.ID;
				service.ClassRealizationID = TypeRealizationID;
				service.ParentAttributeRealizationID = ParentRealizationID;
				service.Expression = Name;
				var flags = Flags.SetFlag(RAttributeRealizationFlags.Standard, IsStandard);
				service.Flags = (Int32)flags;
				service.ORACLEDataType = (Int32)OracleDataType;
				service.TypeID = TypeID;
				service.ForwardToChildren = Convert.ToInt32(!IsMerged);
				service.Execute(pConnection);
				if (New)
				{
					SetID(service.AttributeRealizationID);
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the expression is blank. For table T with field CODE on a
		/// non-key attribute, the result is "SELECT 1 FROM DUAL WHERE EXISTS (SELECT 1 FROM T WHERE
		/// CODE = :CODE AND &lt;id field&gt; &lt;&gt; :id", plus the type clause when that field
		/// exists. The value parameter is named after the field itself.
		/// </summary>
		protected override String VirtGetSQLCheckUnique()
		{
			var result = String.Empty;
			var self = (IAttributeRealizationTableField)this;

			// для ключа
			if (!String.IsNullOrWhiteSpace(self.Expression))
			{
				var objIdAttr = TypeDeclaration.ObjectIDAttribute;
				var typeIdAttr = TypeDeclaration.ObjectTypeIDAttribute;

				// для этой реализации ключевого поля
				var idAttrInTableRealiz = objIdAttr.Realizations.FindByTypeRealization(TypeRealization);
				// для этой реализации поля типа для ключа
				IAttributeRealization typeIdAttrInTblRealiz = null;
				if (typeIdAttr != null)
				{
					typeIdAttrInTblRealiz = typeIdAttr.Realizations.FindByTypeRealization(TypeRealization);
				}

				var sb = new StringBuilder(200);
				sb.Append("SELECT 1 FROM DUAL WHERE EXISTS (");
				
				// существует запись с таким ключом
				sb.Append(String.Format("SELECT 1 FROM {0} WHERE {1} = :{2}", TypeRealization.Name, self.Expression, self.Expression));

				// и если ключевой атрибут не равен тегущему атрибуту (т.е. проверяемым является не ключ, а другое поле)
				if (!Attribute.Equals(objIdAttr))
				{
					// то проверяем, чтобы объект не был равен этому объекту
					sb.Append(String.Format(" AND {0} <> :id", idAttrInTableRealiz.Expression));
				}
				// проверка типа
				if (typeIdAttrInTblRealiz != null && !String.IsNullOrWhiteSpace(typeIdAttrInTblRealiz.Expression))
				{
					// The type-ID clause is added only when the type has a type-ID attribute and
					// that attribute has a non-blank field in this table.
					sb.Append(String.Format(" AND {0} = :typeid", typeIdAttrInTblRealiz.Expression));
				}
				sb.Append(")");
				result = sb.ToString();
			}
			return result;
		}
	}
}
