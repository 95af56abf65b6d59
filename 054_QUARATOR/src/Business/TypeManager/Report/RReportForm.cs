/*
 * Base class for the forms of a report. It holds the name, sort key, XAML or instruction text,
 * template file name and one RReportFormFlags bit set that encodes the form kind and its options.
 * Most boolean properties are views over that bit set: the getter tests one bit, and the setter
 * rewrites Flags through BitUtility. Some setters clear competing bits, so that through them only
 * one XAML kind or file template is on, and only one of Word, Excel, Crystal and Gupta. Rows are
 * read by VirtLoad and getMask, XML by SetSpecialAttribute and SetNodes; saving and deleting go
 * through SaveReportFormAdapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using System.Xml;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Reports;
using System.Linq.Expressions;

namespace QUARATOR.Business.TypeManager.Report
{
	[DebuggerDisplay("RReportForm «{ID}» «{Name}» ")]
	public abstract class RReportForm : RReportChildObject
	{
		/// <summary>
		/// Set by SetSpecialAttribute and SetNodes; VirtSave keeps an existing Guid only while this
		/// is true.
		/// </summary>
		private bool _loadedFromXml;
		private string sort;
		private string _xamlOrInstr;
		internal string templateFileName;
		protected RReportFormFlags _flags;
		private ReadOnlyCollection<RAvailableExportFormats> _availableExportFormats;
		/// <summary>
		/// Идентификатор формы. Для каждой новой формы при сохранении генерится новый, искусственный
		/// </summary>
		public string Guid { get; private set; }

		/// <summary>
		/// Установить новый Guid
		/// </summary>
		private void SetNewGuid()
		{
			// Only VirtSave calls this, so a form gets its Guid at save time.
			Guid = System.Guid.NewGuid().ToString();
		}

		[RSavedProperty("", "Name")]
		public new string Name
		{
			get { return base.Name; }
			set
			{
				// Writes to the base first, so TestName checks the new value. VirtLoad assigns
				// base.Name directly, which skips this check while loading.
				base.Name = value;
				TestName();
			}
			
		}
		private void TestName()
		{
			if (ForEdit)
			{
				// Runs TestField on Name against the owning report's AllForms, and only for forms
				// opened for editing.
				TestField<RReportForm>("Name", _report.AllForms, true, 254);
			}
		}
		public override void ValidateProp()
		{
			if (ForEdit)
			{
				TestName();
			}
		}

		[RSavedProperty("", "Sort")]
		public string Sort
		{
			get
			{
				return sort;
			}
			set
			{
				sort = value; 
				NotifyPropertyChanged("Sort");
			}
		}

		[RSavedProperty("", "XAML")]
		internal string XamlOrInstr
		{
			get 
			{ 
				// Only XAML forms carry this text; every other form type reads null.
				if(this is RReportXamlForm)
				{
					// Null or blank text becomes an empty string, so the Split below never
					// receives null.
					if (string.IsNullOrWhiteSpace(_xamlOrInstr))
						_xamlOrInstr = string.Empty;
					// Without instructions, only the part before the first '¤' is kept, and it is
					// written back into the field. For example, "A¤B" becomes "A" for this read
					// and all later ones.
					if ((this as RReportXamlForm).UsingInstruction == false)
						_xamlOrInstr = _xamlOrInstr.Split('¤')[0];
					return _xamlOrInstr;
				}
				return null; 
			}
			set { _xamlOrInstr = value; }
		}

		/// <summary>
		/// Template file name assigned to the form.
		/// </summary>
		[RSavedProperty("", "TemplateFileName")]
		public string TemplateFileName
		{
			get { return templateFileName; }
			set
			{
				templateFileName = value; 
				NotifyPropertyChanged("TemplateFileName");
				NotifyPropertyChanged("Changed");
			}
		}

		public FormUsing Using { get; protected set; }

		[RSavedProperty("", "Flags")]
		public RReportFormFlags Flags
		{
			get { return _flags; }
			set
			{
				// Notifies only on a real change, so the setters below that route through Flags
				// raise no Flags event when the bit already has the requested value.
				if (_flags != value)
				{
					_flags = value;
					NotifyPropertyChanged(() => Flags);
				}
			}
		}

		public bool IsForFile
		{
			get { return BitUtility.BitGet(Flags, RReportFormFlags.ForFile); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, RReportFormFlags.ForFile, value);
				NotifyPropertyChanged("IsForFile");
			}
		}
		public bool IsForPrint
		{
			get { return BitUtility.BitGet(Flags, RReportFormFlags.ForPrint); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, RReportFormFlags.ForPrint, value);
				NotifyPropertyChanged("IsForPrint");
			}
		}
		public bool IsXamlTable
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.XamlTable); }
			protected set
			{
				// Turning this on first clears the other XAML kinds and the file-template bit,
				// then sets its own bit. Turning it off clears only its own bit. The other XAML
				// and file-template setters follow the same pattern.
				if (value)
				{
					IsXamlFilter = false;
					IsXamlForm = false;
					IsFileTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.XamlTable, value);
				NotifyPropertyChanged("IsXamlTable");
			}
		}
		public bool IsXamlFilter
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.XamlFilter); }
			protected set
			{
				if (value)
				{
					IsXamlTable = false;
					IsXamlForm = false;
					IsFileTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.XamlFilter, value);
				NotifyPropertyChanged("IsXamlFilter");
			}
		}
		/// <summary>
		/// Определяет, является ли форма формой, для редактирования данных
		/// </summary>
		public bool IsXamlForm
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.XamlForm); }
			protected set
			{
				if (value)
				{
					IsXamlFilter = false;
					IsXamlTable = false;
					IsFileTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.XamlForm, value);
				NotifyPropertyChanged("IsXamlForm");
			}
		}
		public bool UseAutogeneratedXaml
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.UseAutogeneratedXaml); }
			set
			{
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.UseAutogeneratedXaml, value);
				NotifyPropertyChanged(() => UseAutogeneratedXaml);
			}
		}

		public bool IsFileTemplate
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.FileTemplate); }
			protected set
			{
				if (value)
				{
					IsXamlFilter = false;
					IsXamlTable = false;
					IsXamlForm = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.FileTemplate, value);
				NotifyPropertyChanged("IsFileTemplate");
			}
		}
		public bool IsWordTemplate
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.WordTemplate); }
			protected set
			{
				// Choosing Word also marks the form as a file template, which in turn clears the
				// XAML kinds. It then clears the Excel, Crystal and Gupta bits.
				if (value)
				{
					IsFileTemplate = true;
					IsExcelTemplate = false;
					IsCrystalTemplate = false;
					IsGuptaTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.WordTemplate, value);
				NotifyPropertyChanged("IsWordTemplate");
			}
		}
		public bool IsGuptaTemplate
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.GuptaTemplate); }
			protected set
			{
				if (value)
				{
					IsFileTemplate = true;
					IsExcelTemplate = false;
					IsCrystalTemplate = false;
					IsWordTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.GuptaTemplate, value);
				NotifyPropertyChanged("IsGuptaTemplate");
			}
		}

		/// <summary>
		/// Определяет, будет ли отчет выгружаться в формат OpenOffice?
		/// </summary>
		public bool IsOpenOfficeTemplate
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.OpenOfficeTemplate); }
			protected set
			{
				if (value)
				{
					IsFileTemplate = true;
					IsExcelTemplate = false;
					IsCrystalTemplate = false;
					IsWordTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.OpenOfficeTemplate, value);
				NotifyPropertyChanged("IsOpenOfficeTemplate");
			}
		}

		public bool IsCrystalTemplate
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.CrystalTemplate); }
			protected set
			{
				if (value)
				{
					IsFileTemplate = true;
					IsExcelTemplate = false;
					IsWordTemplate = false;
					IsGuptaTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.CrystalTemplate, value);
				NotifyPropertyChanged(() => IsCrystalTemplate);
			}
		}
		public bool IsExcelTemplate
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.ExcelTemplate); }
			protected set
			{
				if (value)
				{
					IsFileTemplate = true;
					IsCrystalTemplate = false;
					IsWordTemplate = false;
					IsGuptaTemplate = false;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.ExcelTemplate, value);
				NotifyPropertyChanged("IsExcelTemplate");
			}
		}

		public bool IsDefault
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.Default); }
			set
			{
				// An inactive form cannot become the default; the request is dropped and no
				// notification is raised.
				if (value && IsInactive)
				{
					return;
				}
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.Default, value);
				// Only when editing and after the report's forms are loaded: any other default
				// form with the same Using is switched off, leaving one default per usage.
				// Switching them off re-enters their setter with false, which touches no further
				// forms. The notification is raised only on this path.
				if (ForEdit && _report.formsLoaded)
				{
					foreach (RReportForm form in _report.AllForms)
					{
						if (form.Using == Using)
						{
							if (value && !TrueEquals(form) && form.IsDefault)
							{
								form.IsDefault = false;
							}
						}
					}
					NotifyPropertyChanged(() => IsDefault);
				}
			}
		}

		public bool IsInactive
		{
			get { return BitUtility.BitGet(Flags, RReportFormFlags.IsInactive); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, RReportFormFlags.IsInactive, value);
				NotifyPropertyChanged(() => IsInactive);
				// Deactivating also drops the default bit, so an inactive form never stays default
				// through these setters.
				if (IsInactive)
				{
					IsDefault = false;
				}
			}
		}


		public bool UseWinForm
		{
			get { return BitUtility.BitGet(_flags, RReportFormFlags.UseWinForm); }
			set
			{
				Flags = BitUtility.SetFlag(_flags, RReportFormFlags.UseWinForm, value);
				NotifyPropertyChanged(() => UseWinForm);
			}
		}

		/// <summary>
		/// Возвращает доступные формы экспорта данных.
		/// </summary>
		public virtual ReadOnlyCollection<RAvailableExportFormats> AvailableExportFormats
		{
			get
			{
				// Base forms offer no export formats. An empty read-only list is created once and
				// cached; template subclasses override this property with their own lists.
				if (_availableExportFormats == null)
				{
					_availableExportFormats =
						new ReadOnlyCollection<RAvailableExportFormats>(new List<RAvailableExportFormats>());
				}
				return _availableExportFormats;
			}
		}

		/// <summary>
		/// Holds the value exposed by RReportCrystalTemplateForm as PreferredCrystalVersion.
		/// </summary>
		internal string m_sPreferredCrystalVersion = "";

		public RReportForm(CydaLixReport report) : base(report)
		{
			this.New = true;
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			// Deletion runs the save adapter with Deleted set to true.
			new SaveReportFormAdapter(this) {Deleted = true}.Execute(provider);
		}

		protected override void VirtLoad(IDataRecord row)
		{
			// Each column is applied only when it is not DBNull. Name and template file go
			// straight to their fields, which skips validation and notifications; Sort goes
			// through its property and does notify.
			object value;
			value = row["R05FRID"];
			if (value != DBNull.Value)
				SetID(Convert.ToDecimal(value));
			value = row["R05NAME"];
			if (value != DBNull.Value)
				base.Name = (string) value;
			value = row["R05RTFN"];
			if (value != DBNull.Value)
				this.templateFileName = (string) value;
			try
			{
				// Any exception while reading this column is caught and ignored, so the remaining
				// columns still load.
				value = row["R05XAML"];
				if (value != DBNull.Value)
					this.XamlOrInstr = value.ToString();
			}
			catch
			{
			}
			value = row["R05SORT"];
			if (value != DBNull.Value)
				this.Sort = value.ToString();

			New = false;
			if (ForEdit)
			{
				SavedPropColl.SetDinProp(this);
			}
		}


		/// <summary>
		/// Converts the stored flags column and forces the FileTemplate bit: it is set when none of
		/// XamlFilter, XamlTable or XamlForm is present, and cleared otherwise. For example, DBNull
		/// or 0 both give NoBits plus FileTemplate. If the conversion fails, an error message is
		/// shown and NoBits is returned.
		/// </summary>
		internal static RReportFormFlags getMask(object columnValue)
		{
			RReportFormFlags result = RReportFormFlags.NoBits;
			if (columnValue != DBNull.Value)
			{
				try
				{
					long base_result = Convert.ToInt64(columnValue);
					result = (RReportFormFlags)base_result;
					
					//default is FileTemplate
					bool xamlFilter = BitUtility.BitGet(result, RReportFormFlags.XamlFilter);
					bool xamlTable = BitUtility.BitGet(result, RReportFormFlags.XamlTable);
					bool xamlForm = BitUtility.BitGet(result, RReportFormFlags.XamlForm);
					if (xamlFilter == false && xamlTable == false && xamlForm == false)
					{
						result = BitUtility.SetFlag(result, RReportFormFlags.FileTemplate, true);
					}
					else
					{
						result = BitUtility.SetFlag(result, RReportFormFlags.FileTemplate, false);
					}
				}
				catch
				{
					REnvironment.Current.ShowExceptionMessage(new Exception("Не корректный флаг при чтении формы " + columnValue));
				}
			}
			else
			{
				result = BitUtility.SetFlag(result, RReportFormFlags.FileTemplate, true);
			}
			return result;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			if (New || Changed)
			{
				var sqlad = new SaveReportFormAdapter(this);
				// A form read from XML keeps its Guid if it already has one. Every other save,
				// including a re-save of a form loaded from the database, generates a fresh Guid.
				if (!_loadedFromXml || string.IsNullOrEmpty(Guid))
				{
					SetNewGuid();
				}
				sqlad.Execute(pConnection);
				ID = sqlad.ID;
			}
		}

		protected override void SetSpecialAttribute(string name, string TypeName, string val)
		{
			// Any special attribute marks the form as loaded from XML. Only an attribute typed
			// RReportFormFlags is applied; it is parsed with Enum.Parse, which throws on an
			// unknown value.
			_loadedFromXml = true;
			if (TypeName == "RReportFormFlags")
			{
				Flags = (RReportFormFlags) Enum.Parse(typeof (RReportFormFlags), val);
			}
		}

		protected override void SetNodes(XmlNode Node)
		{
			_loadedFromXml = true;
			if (Node.Name == "XAML")
			{
				// The node text goes straight into the field, so the getter's trimming is applied
				// only at the next read.
				_xamlOrInstr = Node.InnerText;
			}
		}

		/// <summary>
		/// Метод поведения сравнения простых свойств без учета ID
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <returns></returns>
		public override bool SimpleEquals(object obj)
		{
			// Objects of different runtime types never match. Forms of the same type match when
			// their names are equal, with null treated as an empty string; otherwise base.Equals
			// decides.
			bool result = false;
			if (obj != null && GetType() == obj.GetType())
			{
				RReportForm formToCompare = obj as RReportForm;

				if ((Name ?? string.Empty) == (formToCompare.Name ?? string.Empty))
				{
					result = true;
				}
				else
				{
					result = base.Equals(obj);
				}
			}
			return result;
		}

		/// <summary>
		/// Метод поведения сравнения (без ID)
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <returns></returns>
		protected override ICompareResult VirtCompare(IComparableObject obj)
		{
			// ID is excluded, so two forms that differ only by ID compare as equal.
			List<string> list = new List<string> {"ID"};
			return VirtCompare(obj, list);
		}


		/// <summary>
		/// Returns the string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			// For example, a form named Summary with ID 12 gives "Summary-12".
			return String.Format("{0}-{1}", Name, ID);
		}
	}
}
