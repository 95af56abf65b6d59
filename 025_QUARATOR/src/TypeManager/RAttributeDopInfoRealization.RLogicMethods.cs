/*
 * Gives the dop-info realization its behaviour: loading from a data record, saving, deletion
 * checks, merging and copying, and building the SQL expression that reads the value.
 * SyncWithAttribute copies the owning attribute's settings into the flags and tags, both on
 * construction and on every PropertyChanged event from the attribute. VirtLoad reads columns at
 * fixed ordinals and, in edit mode, records the loaded values in SavedPropColl so that OldB87PROC
 * can later compare against them. VirtSave writes the main row first, then deletes and rewrites
 * the possible-values rows, and finally marks the RField so its B88 trigger is rebuilt when the
 * procedure changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Metadata.ValueRestriction;

namespace QUARATOR.TypeManager
{
	partial class RAttributeDopInfoRealization
	{
		/// <summary>
		/// Reports a change even when the base sees none, provided the attribute is an RField whose
		/// Changed flag is set. Attributes of any other type add nothing to the result.
		/// </summary>
		protected override bool IsChanged()
		{
			bool res = base.IsChanged();
			if (res == false)
			{
				var field = this.Attribute as RField;
				if (field != null)
				{
					res = field.Changed;
				}
			}
			return res;
		}

		protected override void OnOwnedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnOwnedObject_PropertyChanged(sender, e);
			var attr = sender as IAttribute;
			// sender may not be an IAttribute, in which case attr is null and no sync is done.
			if (attr != null)
				SyncWithAttribute(attr, e.PropertyName);
		}

		/// <summary>
		/// A null or empty propName means a full sync, which is what the constructor passes. For
		/// example, an attribute named Price gives the name "Price.TypeID" in the TypeID role.
		/// </summary>
		private void SyncWithAttribute(IAttribute attribute, string propName)
		{
			if (string.IsNullOrEmpty(propName) || propName == nameof(Name))
			{
				Name = IsTypeIDRole ? attribute.Name + ".TypeID" : attribute.Name;

			}

			// Every property name other than Changed, including null, reapplies all the copied
			// values. The attribute's own Changed notification therefore leaves them untouched.
			if (propName != nameof(Changed))
			{
				// In the TypeID role, the flags, tags and default expression keep their own
				// values. Only the B87SUSE default and the B87PROC notification still apply.
				if (IsTypeIDRole == false)
				{
					DefaultValueExpression = attribute.DefaultValueExpression;
					ReadOnly = attribute.IsReadOnly;
					Mandatory = attribute.IsMandatory;
					UniqueValue = attribute.IsUniqueValue;
					MultipleValues = attribute.IsOnlyOneValue == false;
					ChangeMonitoring = attribute.IsSetEvent;
					// The value is cleared first, so it stays false outside edit mode. Note that
					// the check reads this.Attribute's restriction, not the attribute parameter.
					UseSameEditorWindow = false;
					B87TAGO = attribute.AccessTag;
					B87TAGE = attribute.EditTag;

					if (IsEditMode)
					{
						if (this.Attribute.Restriction is IEditorValueRestriction editabName)
							UseSameEditorWindow = editabName.IsOnlyOneInstance;
					}
				}

				// A new realization with an empty B87SUSE receives "RMA", while a loaded one keeps
				// its stored value.
				if (New && string.IsNullOrEmpty(B87SUSE)) B87SUSE = "RMA";

				// B87PROC's getter depends on Attribute.IsSetEvent, so listeners are told to
				// re-read it after any sync.
				this.RaisePropertyChanged(() => B87PROC);
			}
		}
		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.AttributeDopInfo);
		}


		/// <summary>
		/// Possible values are fetched only in edit mode, only for a realization that already
		/// exists, and only when B87INTP is neither "S" nor "M". For example, an editable
		/// single-choice list restriction gives "L", so its values are loaded.
		/// </summary>
		protected override void VirtLoad(IDataRecord reader)
		{
			m_PossibleValuesB94Loaded = false;

			// Реализуем так, чтобы конструктор не пробрасывал читателя, чтобы всё читалось отдельно
			SetTypeID(reader.GetInt64(0));
			// Column ordinals are fixed by the load query; columns 14, 12, 21 and 22 are read as
			// strings, with DBNull read as an empty string.
			SetID(reader.GetDecimal(1));
			this.Name = reader.GetString(10);
			// Сразу - Атрибут
			Flags = (RAttributeRealizationFlags)Convert.ToInt32(reader.GetDecimal(7));

			IsVisibilityRestrictionsSupported = true;

			ParentRealizationID = reader.GetInt64(4);
			CategoryID = Convert.ToInt32(reader.GetDecimal(9));
			PRNT = reader.GetInt32(19);
			CRNT = reader.GetInt32(20);


			DefaultValueExpression = reader.IsDBNull(14) ? string.Empty : reader.GetString(14);
			B87INTM = reader.IsDBNull(12) ? string.Empty : reader.GetString(12);
			B87PROC = reader.IsDBNull(21) ? string.Empty : reader.GetString(21);
			B87SUSE = reader.IsDBNull(22) ? string.Empty : reader.GetString(22);

			// A null in column 15 leaves the flags at None instead of failing the conversion.
			DopInfoFlags = RDopInfoFlags.None;
			if (reader.IsDBNull(15) == false)
			{
				DopInfoFlags = (RDopInfoFlags)Convert.ToInt32(reader.GetDecimal(15));
			}
			B87TAGO = reader.IsDBNull(16) ? (long?)null : reader.GetInt64(16);
			B87TAGE = reader.IsDBNull(18) ? (long?)null : reader.GetInt64(18);
			B87INGR = reader.IsDBNull(17) ? (long?)null : reader.GetInt64(17);


			// Получение списка возможных значений атрибута
			// Нужно только для редактора, для обычной загрузки типа не надо
			PossibleValuesSerialized = string.Empty;

			if (IsEditMode &&
				B87INTP != "S" &&
				B87INTP != "M")
			{
				if (New == false)
				{
					// Each row's column 1 is appended with a trailing ';', so rows "A" and "B"
					// produce "A;B;". The provider is disposed in the finally block even if
					// reading fails.
					var sb = new StringBuilder();
					var provider = REnvironment.Current.SaveProviderPool.GetProvider();
					try
					{
						var srv = new RDopInfoPossiableValuesLoadService(TypeDeclaration.ID, CategoryID);
						using (IRDataReader dr = srv.GetDataReader(provider))
						{
							while (dr.Read())
							{
								string val = dr.GetString(1);
								sb.Append(val);
								sb.Append(';');
							}
						}
					}
					finally
					{
						if (provider != null)
							provider.Dispose();
					}
					PossibleValuesSerialized = sb.ToString();
				}
			}

			// From here on, PossibleValuesSerialized recomputes its value from the attribute, and
			// the string loaded above is no longer returned.
			m_PossibleValuesB94Loaded = true;

			if (IsEditMode)
			{
				// These recorded load values are what OldB87PROC reads when VirtSave and
				// VirtDelete decide on the trigger rebuild.
				SavedPropColl.SetDinProp(this);
			}
		}


		/// <summary>
		/// Looks for another row, with a different id, that has the same type, category and info.
		/// ROWNUM = 1 stops the search at the first match, so any returned row means a duplicate.
		/// </summary>
		protected override string VirtGetSQLCheckUnique()
		{
			var sb = new StringBuilder(100);
			sb.Append("SELECT B88MBID FROM B88 WHERE B88MBID <> :id");
			sb.AppendLine(" AND B88MBST = :typeid");
			sb.AppendLine(" AND B88INCD = :INCD");
			sb.AppendLine(" AND B88INFO = :B88INFO AND ROWNUM = 1");

			return sb.ToString();
		}

		/// <summary>
		/// The getters of B87INTM, B87PROC and B87SUSE can return derived or empty values: the
		/// restriction's mask, the date format, or an empty string when there is no set-event or
		/// the realization is not standard. The copy therefore stores those visible values, not the
		/// raw fields. The cast assumes the base returns this type.
		/// </summary>
		protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
		{
			RAttributeDopInfoRealization res = (RAttributeDopInfoRealization)base.VirtCreateInheritedCopyFor(dest);
			res.B87INGR = B87INGR;
			res.B87INTM = B87INTM;
			res.B87PROC = B87PROC;
			res.B87SUSE = B87SUSE;
			res.B87TAGE = B87TAGE;
			res.B87TAGO = B87TAGO;
			res.CategoryID = CategoryID;
			res.DefaultValueExpression = DefaultValueExpression;
			res.DopInfoFlags = DopInfoFlags;

			return res;
		}


		#region IBaseObject Members

		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			base.VirtMerge(source, mode);

			// Copies the same members, in the same order, as VirtCreateInheritedCopyFor, so the
			// getter-derived values are taken from the source here as well.
			RAttributeDopInfoRealization src = (RAttributeDopInfoRealization)source;

			B87INGR = src.B87INGR;
			B87INTM = src.B87INTM;
			B87PROC = src.B87PROC;
			B87SUSE = src.B87SUSE;
			B87TAGE = src.B87TAGE;
			B87TAGO = src.B87TAGO;
			CategoryID = src.CategoryID;
			DefaultValueExpression = src.DefaultValueExpression;
			DopInfoFlags = src.DopInfoFlags;
		}
		#endregion

		/// <summary>
		/// Adds one warning for each row whose count in column 0 is above zero; a count of 3 for
		/// attribute X yields a warning naming X and 3. These are appended to the base result as
		/// warnings, not errors.
		/// </summary>
		protected override IErrorCollection VirtValidateBeforeDeleting(IRSaveProvider provider)
		{
			var result = base.VirtValidateBeforeDeleting(provider);

			const string sSQL =
				"select ATTR, TEXT from table(ADDINFO.CategoryGetWarningsOnDelete(:nTYPE, :nINCD))";

			RBaseCommand command = new RBaseCommand(sSQL);

			command.Parameters.Add("nTYPE", TypeDeclaration.ID);
			command.Parameters.Add("nINCD", CategoryID);

			using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
			{
				while (reader.Read())
				{
					decimal valueCount = reader.GetDecimal(0);
					string sTXT = reader.GetString(1);
					if (valueCount > 0)
					{
						result.Add(new RWarning(null, string.Format("Для атрибута '{0}' существует {1} значений в таблице B88", sTXT, valueCount)));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// If a procedure was stored at load time, the field is marked to rebuild its B88 trigger
		/// before the base deletion runs.
		/// </summary>
		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			if (string.IsNullOrWhiteSpace(OldB87PROC) == false)
				(this.Attribute as RField).CallMakeB88Trigger = true;

			base.VirtDelete(pConnection);
		}


		protected override void VirtSave(IRSaveProvider pConnection)
		{
			{
				//Для синхронизации с экземпляром объекта
				if (New || Changed)
				{
					string sHeadName = Name;

					RDopInfoInsertService srv;
					// When a new realization has no category yet, one is obtained by name first.
					// The insert and the value rows below both depend on that CategoryID.
					if (New)
					{
						//Если это векторный атрибут и присоединяется дополнительное значение или
						//не сохраняется из связанного объекта
						if (CategoryID == 0)
						{
							//Создаем новое значение категории
							RDopInfoGetNextIDService srvGetCRNT
								= new RDopInfoGetNextIDService(TypeDeclaration.ID, Attribute.ID, sHeadName);
							srvGetCRNT.Execute(pConnection);
							//По указанному имени находим значение CategoryID для дальнейших редактировании
							//и сохранить его, чтобы не даблировать
							CategoryID = srvGetCRNT.DopInfoCategoryID;
						}
						srv = new RDopInfoInsertService();
					}
					else
					{
						srv = new RDopInfoUpdateService();
					}
					srv.AttributeRealizationID = (long)ID;
					srv.AttributeID = (long)Attribute.ID;
					srv.ClassID = (long)TypeDeclaration.ID;

					srv.ParentAttributeRealizationID = ParentRealizationID;
					{
						// The Standard bit is set or cleared from IsStandard just before sending,
						// whatever the stored Flags hold.
						var val = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.Standard, IsStandard);
						srv.Flags = (int)val;
					}
					srv.TypeID = TypeID;
					srv.CategoryID = CategoryID;
					srv.CategoryName = sHeadName;
					srv.CategorySystemName = SystemName;
					srv.DefaultValueExpression = DefaultValueExpression;

					// The flags are sent as int, so under the default unchecked conversion AllBits
					// arrives as -1.
					srv.B87IMIC = (int)DopInfoFlags;
					srv.B87INGR = B87INGR;
					srv.B87INTM = B87INTM;
					srv.B87INTP = B87INTP;
					srv.B87PROC = B87PROC;
					srv.B87SUSE = B87SUSE;
					srv.B87TAGE = B87TAGE;
					srv.B87TAGO = B87TAGO;
					// Sends 1 when the realization is not merged and 0 when it is.
					srv.ForwardToChildren = Convert.ToInt32(!IsMerged);

					srv.Execute(pConnection);
					if (New)
					{
						// A new realization takes the ID produced by the insert.
						SetID(srv.AttributeRealizationID);
					}
					// All value rows for this type and category are deleted and then rebuilt from
					// the current source. The sources are tried in order: SQL restriction, then
					// list restriction, then domain SQL. When none applies, or the list is null,
					// no rows remain.
					var prmDel = new RDopInfoValuesDeleteService();
					prmDel.TypeDeclarationID = (long)TypeDeclaration.ID;
					prmDel.CategoryID = CategoryID;
					prmDel.Execute(pConnection);
					{
						if (Attribute.Restriction is SQLRestriction sql)
						{
							var prmADD = new RDopInfoValuesInsertService();
							prmADD.CategoryID = CategoryID;
							prmADD.TypeDeclarationID = TypeDeclaration.ID;

							// A computed source is stored as one row, "CALCULATE:" followed by the
							// SQL, with MCOD set to -1.
							prmADD.Value = "CALCULATE:" + sql.SQL;
							prmADD.MCOD = -1;
							prmADD.Execute(pConnection);
						}
						else
						{
							var list = Attribute.Restriction as ListRestriction;
							if (list != null)
							{
								var val = list.List;
								if (val != null)
								{
									var prmADD = new RDopInfoValuesInsertService();
									prmADD.CategoryID = CategoryID;
									prmADD.TypeDeclarationID = TypeDeclaration.ID;
									foreach (var item in val)
									{
										// One service instance is reused for every item, so MCOD
										// and Value are reset on each pass to stop the previous
										// item's values carrying over. Items without an MCOD get
										// 0, and null values are stored as an empty string.
										prmADD.MCOD = 0;
										if (item is MCODNamedValue mcod)
										{
											prmADD.MCOD = mcod.MCOD;
										}
										prmADD.Value = string.Empty;
										if (item.Value != null)
										{
											prmADD.Value = Convert.ToString(item.Value);
										}
										prmADD.Execute(pConnection);
									}
								}
							}
							else
							{
								var domain = Attribute.Domain as RDomain;

								if (domain != null && string.IsNullOrWhiteSpace(domain.SQL) == false)
								{
									var prmADD = new RDopInfoValuesInsertService();
									prmADD.CategoryID = CategoryID;
									prmADD.TypeDeclarationID = TypeDeclaration.ID;

									prmADD.Value = "CALCULATE:" + domain.SQL;
									prmADD.MCOD = -1;
									prmADD.Execute(pConnection);
								}
							}
						}
					}

					// A trigger rebuild is requested when the procedure changed and either the old
					// or the new value is non-blank, for example "" to "P1" or "P1" to "".
					if (B87PROC != OldB87PROC)
					{
						if (string.IsNullOrWhiteSpace(OldB87PROC) == false ||
								string.IsNullOrWhiteSpace(B87PROC) == false)
							(this.Attribute as RField).CallMakeB88Trigger = true;
					}
					// For a new realization OldB87PROC equals B87PROC, so the check above never
					// fires. This separate check covers a new realization that has a procedure.
					if (New && string.IsNullOrWhiteSpace(B87PROC) == false)
						(this.Attribute as RField).CallMakeB88Trigger = true;

				}
			}
		}

		#region expression
		protected override LanguagesOfScript GetLanguage()
		{
			return LanguagesOfScript.SQL;
		}


		/// <summary>
		/// With CategoryID 42 and a number domain, this yields
		/// "to_number(REGISTR.Get_Info([ObjectType],[ObjectID],NULL,42))". A date domain is wrapped
		/// in to_date, and any other domain returns the call unwrapped. The number check is made
		/// first.
		/// </summary>
		protected override string GetExpression()
		{
			string expr = string.Format("REGISTR.Get_Info([ObjectType],[ObjectID],NULL,{0})", CategoryID);
			var dom = Attribute.Domain;
			if (dom.IsNumber)
			{
				expr = "to_number(" + expr + ")";
			}
			else if (dom.IsDate)
			{
				expr = "to_date(" + expr + ")";
			}
			return expr;
		}
		#endregion
	}
}
