/*
 * Decides whether a transition condition holds, either by compiling the condition as C# into a
 * generated class or by running it as PL/SQL inside an anonymous block. Column names and types
 * come from a report (kept in step through change events when the report is editable) or from a
 * DataColumnCollection, and parameter descriptions come from the report or from Init. Check
 * expands multi-valued parameters into every combination and accepts on the first combination that
 * passes; within one combination, every selected row must pass. Presheck finds clashes between
 * reserved DopVariables names, columns and parameters. The compiled C# instance is cached until
 * Condition changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using System.ComponentModel;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using System.Text.RegularExpressions;
using System.Data;
using System.Text;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
	/// Тест проверк на уступчивость операции  
	/// </summary>
	public class RTransionChecker : UserDynamicCompiling, INotifyPropertyChanged, IPredicateChecker
	{
		/// <summary>
		/// C# is the default until Init or the IsCSharp setter picks PL.
		/// </summary>
		private LanguagesOfScript _language = LanguagesOfScript.CSharp;
		/// <summary>
		/// Source of columns and parameters for the report constructor; stays null for the other
		/// constructors.
		/// </summary>
		private CydaLixReport _report;
		/// <summary>
		/// Cached instance of the generated class; the Condition setter resets it to null so the
		/// next CSharpObject read recompiles.
		/// </summary>
		private object _cSharpObject;

		/// <summary>
		/// Объект c# код страницы 
		/// </summary>		
		public object CSharpObject
		{
			get
			{
				// Compiles lazily and drops the cached type and property list so ObjectType and
				// ObjectProperties match the new instance. If MadeClass returns null (empty
				// condition or compile errors), every later read tries to compile again.
				if (_cSharpObject == null)
				{
					_cSharpObject = this.MadeClass(Condition);
					this._objectProperties = null;
					this._objectType = null;
				}
				return _cSharpObject;
			}
		}




		public LanguagesOfScript Language
		{
			get { return _language; }
			set
			{
				// IsCSharp is derived from Language, so both names are notified.
				_language = value;
				this.NotifyPropertyChanged("IsCSharp");
				this.NotifyPropertyChanged("Language");
			}
		}

		public bool IsCSharp
		{
			get
			{
				return Language == LanguagesOfScript.CSharp;
			}
			set
			{
				// Any false value selects PL, so this setter only reaches the two languages.
				if (value)
				{
					Language = LanguagesOfScript.CSharp;
				}
				else
				{
					Language = LanguagesOfScript.PL;
				}
			}
		}

		/// <summary>
		/// Parameters that the last MadeClass found in the condition; GetCSharpResult sets only
		/// these properties.
		/// </summary>
		private List<INamedValueDescription> _usedParam = new List<INamedValueDescription>();
		/// <summary>
		/// Column names that the last MadeClass found in the condition and turned into properties.
		/// </summary>
		private List<string> _usedColumn = new List<string>();
		private string _condition;

		/// <summary>
		/// Collects Presheck clash messages and compiler errors; a non-empty buffer with no
		/// compiled object makes CheckCSarp throw.
		/// </summary>
		private StringBuilder _compileError = new StringBuilder(100);


		/// <summary>
		/// Условие перехода 
		/// </summary>
		public string Condition
		{
			get { return _condition; }
			set
			{
				_condition = value;
				// Old errors and the cached object belong to the previous text; clearing both
				// forces a fresh compile on the next evaluation.
				_compileError.Clear();
				this._cSharpObject = null;
				this.NotifyPropertyChanged("Condition");
			}
		}

		/// <summary>
		/// Column name to type. It stays null until SetColumns or setColumnsFromSelect runs, and
		/// IsNeedColumnValues treats null as columns that may be needed.
		/// </summary>
		Dictionary<string, CydaLixType> _columns;

		private IList<INamedValueDescription> _variableDescriptionList;
		/// <summary>
		///Переменные отчета
		/// </summary>
		public IList<INamedValueDescription> VariableDescriptionList
		{
			get { return _variableDescriptionList; }
			set { _variableDescriptionList = value; }
		}

		private Type _objectType;

		private Type ObjectType
		{
			get
			{
				// The type is read once per compiled instance; the CSharpObject getter clears it
				// when it compiles again.
				if (CSharpObject != null && _objectType == null)
				{
					_objectType = CSharpObject.GetType();
				}
				return _objectType;
			}
		}
		private PropertyInfo[] _objectProperties;
		private PropertyInfo[] ObjectProperties
		{
			get
			{
				// Only public properties are returned, which covers every property the generated
				// class declares.
				if (_objectProperties == null && ObjectType != null)
				{
					_objectProperties = ObjectType.GetProperties();
				}
				return _objectProperties;
			}
		}


		string _compilationResult;
		public string CompilationResult
		{
			get { return _compilationResult; }
			set
			{
				_compilationResult = value;
				this.NotifyPropertyChanged("CompilationResult");
			}
		}
		string _compilationError;
		public string CompilationError
		{
			get { return _compilationError; }
			set
			{
				_compilationError = value;
				this.NotifyPropertyChanged("CompilationError");
			}
		}

		/// <summary>
		/// Конструктор объекта проверки переходов над отчетом
		/// </summary>
		/// <param name="report">Отчет</param>
		public RTransionChecker(CydaLixReport report)
		{
			_report = report;
			// Columns and parameters are loaded at once. The events are attached only in edit
			// mode, so later additions or removals rebuild the lists.
			SetColumns();
			SetParameters();
			if (report.ForEdit)
			{
				report.Parameters.CollectionChanged += Parameters_CollectionChanged;
				report.Columns.CollectionChanged += Columns_CollectionChanged;
			}
		}

		void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			SetColumns();
		}

		void Parameters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			SetParameters();
		}
		private void SetParameters()
		{
			// Rebuilds the list from parameters not marked Deleted; in edit mode each parameter is
			// watched so that its later deletion removes it from the list.
			List<INamedValueDescription> list = new List<INamedValueDescription>();
			if (_report != null)
			{
				foreach (RReportParameter pr in _report.Parameters)
				{
					if (!pr.Deleted)
					{
						if (_report.ForEdit)
						{
							pr.PropertyChanged += RepPar_PropertyChanged;
						}
						list.Add(pr);
					}
				}
			}
			// Replaces the list reference, so a list set earlier through VariableDescriptionList
			// is discarded.
			this._variableDescriptionList = list;
		}

		void RepPar_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the Deleted property matters here; the parameter leaves the list only when the
			// flag becomes true, and it is detached at the same time.
			if (e.PropertyName == "Deleted")
			{
				RReportParameter pr = sender as RReportParameter;
				if (pr != null && pr.Deleted)
				{
					pr.PropertyChanged -= RepPar_PropertyChanged;
					_variableDescriptionList.Remove(pr);
				}
			}
		}

		private void SetColumns()
		{

			// On a rebuild, the handler is first detached from every report column so that each
			// call does not stack another subscription on the same column.
			if (_columns != null)
			{
				foreach (RReportColumn prop in _report.Columns)
				{
					prop.PropertyChanged -= Rcolumn_PropertyChanged;
				}
			}

			this._columns = new Dictionary<string, CydaLixType>();
			if (_report != null)
			{
				foreach (RReportColumn prop in _report.Columns)
				{
					if (!prop.Deleted)
					{
						if (_report.ForEdit)
						{
							prop.PropertyChanged += Rcolumn_PropertyChanged;
						}
						// Unnamed columns are skipped; two live columns with the same name make
						// Dictionary.Add throw ArgumentException.
						if (prop.Name != null)
						{
							this._columns.Add(prop.Name, prop.ColumnType);
						}
					}
				}
			}
		}

		void Rcolumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Deleted")
			{
				RReportColumn col = sender as RReportColumn;
				if (col != null && col.Deleted)
				{
					col.PropertyChanged -= Rcolumn_PropertyChanged;
					// The dictionary is keyed by name, so a deleted column is removed by its
					// current name.
					this._columns.Remove(col.Name);
				}
			}
			if (e.PropertyName == "Name")
			{
				// A rename changes the key, so the whole dictionary is rebuilt rather than
				// patched.
				SetColumns();
			}
		}

		/// <summary>
		/// Конструктор объекта проверки переходов на месте запуска операции массовой обработки
		/// Входные параметры задаются потом  как набор параметров для метода Check 
		/// </summary>
		/// <param name="parameters">Выходные параметры</param>
		/// <param name="collection"> Коллекция колонок</param>
		public RTransionChecker(IList<INamedValueDescription> parameters, DataColumnCollection collection)
		{
			// No condition yet and C# by default; Check returns true until a condition is assigned
			// through Init or Condition.
			this.Init(parameters, collection, null, true);
		}


		///<sumary>
		///Проиницилизировать для C#
		///</sumary>
		///<param name="parameters">Выходные параметр</param>
		///<param name="collumns">Возвращаемые колонки</param>
		///<param name="condition">Условие</param>
		///<param name="isCharp">Язык c#</param>
		public void Init(IList<INamedValueDescription> parameters, DataColumnCollection collumns, string condition, bool isCharp)
		{
			// Has an effect only while no columns are known; a second Init keeps the first column
			// set.
			setColumnsFromSelect(collumns);
			_variableDescriptionList = parameters;
			// Assigning Condition drops any compiled instance; compiling waits until the object is
			// first needed.
			Condition = condition;
			IsCSharp = isCharp;
		}


		///<sumary>
		///Проиницилизировать для C#
		///</sumary>
		///<param name="parameters">Выходные параметр</param>
		///<param name="condition">Условие</param>
		///<param name="language">Язык</param>
		public void Init(IList<INamedValueDescription> parameters, string condition, LanguagesOfScript language)
		{
			_variableDescriptionList = parameters;
			Condition = condition;
			// Any language other than the two handled ones throws instead of keeping the previous
			// language.
			switch (language)
			{
				case LanguagesOfScript.CSharp:
					this.IsCSharp = true;
					break;
				case LanguagesOfScript.PL:
					this.IsCSharp = false;
					break;
				default:
					throw new Exception("Язык не поддерживается " + language);
			}
		}


		/// <summary>
		///  Конструктор по умолчанию для проверки выполнения колонки (При работе в отчете ) 
		/// </summary>
		public RTransionChecker()
		{
		}


		/// <summary>
		/// Сканирование кода для поиска переменных (Параметров или полей отчета, или идешников) 
		/// </summary>
		internal void test()
		{
			// Both outputs are cleared first so that a successful run leaves no earlier text
			// behind.
			CompilationResult = string.Empty;
			CompilationError = string.Empty;
			if (Presheck())
			{
				if (IsCSharp)
				{
					try
					{
						// MadeClass does not throw on compile errors; it records them in
						// _compileError, which is copied to CompilationError at the end.
						MadeClass(Condition);
					}
					catch (Exception exc)
					{
						CompilationError = exc.Message;
						return;
					}

				}
				else
				{
					try
					{
						// A dry PL/SQL run binds every known parameter as null, with no row, no
						// script state and a selected count of 0.
						List<INamedValue> par = new List<INamedValue>();						
						foreach (INamedValueDescription nv in VariableDescriptionList)
						{
							par.Add(new NamedValue(null, nv.Name));
						}
						this.GetPLSQLResult(Condition, null, par, 0, null, new CutObject(0, 0x268));
					}
					catch (Exception exc)
					{
						// A failing dry run reports only the exception message and skips the copy
						// of collected errors.
						CompilationError = exc.Message;
						return;
					}
				}
				CompilationError = _compileError.ToString();
			}
		}


		/// <summary>
		/// Предвариательная проверка теста  
		/// </summary>		
		public bool Presheck()
		{
			// Gathers names referenced by the condition in the order reserved variables, columns,
			// parameters; a later name that repeats an earlier one produces a message.
			List<string> lsltNames = new List<string>();
			_compileError.Clear();
			foreach (string se in System.Enum.GetNames(typeof(DopVariables)))
			{
				var doptst = se;
				// PL matching ignores case, so reserved names are compared in upper case for PL.
				if (!IsCSharp) doptst = doptst.ToUpper();
				if (IsExistPatternForParamForBinding(Condition, doptst))
				{
					lsltNames.Add(doptst);
				}
			}
			if (_columns != null)
			{
				foreach (var vl in _columns)
				{
					if (IsExistPatternForParamForBinding(this.Condition, vl.Key))
					{
						// Example: a column named after a DopVariables member that the condition
						// also mentions yields the reserved-variable message for that column.
						if (lsltNames.Exist(vl.Key))
						{
							_compileError.AppendLine("Имя колонки не может совпадать с именем зарезервированной переменной " + vl.Key + " если она исползуется в тексте условия перехода");

						}
						else
						{
							lsltNames.Add(vl.Key);
						}
					}
				}
			}
			string Name;
			DopVariables dopVarType;
			foreach (INamedValueDescription nv in VariableDescriptionList)
			{
				if (IsExistPatternForParamForBinding(this.Condition, nv.Name))
				{
					Name = nv.Name;
					if (!IsCSharp)
					{
						// For PL the parameter name is upper-cased before the clash test, matching
						// the upper-cased reserved names.
						Name = Name.ToUpper();
					}
					if (lsltNames.Exist(Name))
					{
						// Which message is used depends on whether the parameter's own name parses
						// as a DopVariables member; otherwise the clash is taken to be with a
						// column.
						if (Enum.TryParse(nv.Name, out dopVarType))
						{
							_compileError.AppendLine("Имя параметра не может совпадать с именем зарезервированной переменной " + nv.Name + " если она исползуется в тексте условия перехода");

						}
						else
						{
							_compileError.AppendLine("Имя параметра не может совпадать с именем колонки  " + nv.Name + " если она исползуется в тексте условия перехода");
						}
					}
					else
					{
						lsltNames.Add(nv.Name);
					}
				}
			}
			// Publishes the messages and reports success only when none were appended.
			this.CompilationError = _compileError.ToString();
			return _compileError.Length == 0;
		}

		///<summary>
		///Расчитать Значение условия.
		///</summary>	
		///<param name="inputParam">Входные параметры  </param>		
		///<return>Возвращает результат выполнения (результат true -перейти к следующей фазе) </return>		
		public bool Calculate(IList<ICheckedNamedValue> inputParam)
		{
			// Evaluates with no selected rows, no script state and no context, so rows count as 0
			// and the operation and target variables as 0.
			return Check(null, inputParam, null, null);
		}

		///<sumary>
		///Тестировать BBL код.
		///</sumary>
		public void Test()
		{
			this.test();
			// Turns any text collected by test into an exception carrying that text.
			if (!string.IsNullOrWhiteSpace(this.CompilationError))
			{
				throw new Exception(CompilationError);
			}
		}

		/// <summary>
		/// Расчитать значение условия 
		/// </summary>
		/// <param name="selectedItems">Выделенные строки</param>
		/// <param name="inputParam">Входные параметры, в том числе и выделенные колонки </param>
		/// <param name="ss">Операция - может быть равно НУЛЛ</param>
		/// <param name="context">Контекст объекта  по которому выполняется операция, может быть равно НУЛЛ, в этом случае ID= 0 и TYPEID = 0 для contaxt </param>
		/// <returns> Возвращает результат выполнения (результат true -перейти к следующей фазе) </returns>
		public bool Check(IList selectedItems, IList<ICheckedNamedValue> inputParam, IScriptState ss, IBDObjectReference context)
		{
			// An empty or blank condition always allows the transition.
			if (string.IsNullOrWhiteSpace(this.Condition))
			{
				return true;
			}
			bool result = false;
			List<List<INamedValue>> nadApram;
			if (selectedItems == null)
			{
				selectedItems = new List<object>();
			}
			if (inputParam != null)
			{
				List<INamedValue> nl = new List<INamedValue>();
				foreach (ICheckedNamedValue val in inputParam)
				{
					// A disabled input is passed as null instead of its value.
					nl.Add(new NamedValue(val.IsEnabled ? val.Value : null, val.Name));
				}
				// Each inner list is one combination of values for the parameters that the
				// condition mentions.
				nadApram = MadeNadParam(nl, Condition);
			}
			else
			{
				nadApram = new List<List<INamedValue>>();
			}
			if (nadApram.Count > 0)
			{
				// Combinations are alternatives: the first one that passes ends the loop with
				// true.
				foreach (var pe in nadApram)
				{
					if (this.IsCSharp)
					{
						result = this.CheckCSarp(selectedItems, pe, ss, context);
					}
					else
					{
						result = this.CheckPL(selectedItems, pe, ss, context);
					}
					if (result)
					{
						break;
					}
				}
			}
			else
			{
				// With no input parameters, or none mentioned in the condition, a single
				// evaluation runs with null parameters, which sets every used parameter property
				// to null in the C# path.
				if (this.IsCSharp)
				{
					result = this.CheckCSarp(selectedItems, null, ss, context);
				}
				else
				{
					result = this.CheckPL(selectedItems, null, ss, context);
				}
			}
			return result;
		}




		/// <summary>
		/// Сырые колонки SQL возвращаемые SELECTом 
		/// </summary>
		/// <remarks> Сырые колонки SQL возвращаемые SELECTом, типизация в этом случае приблизительная </remarks>
		private void setColumnsFromSelect(DataColumnCollection columns)
		{
			// Runs only once: columns already known, from a report or an earlier call, are kept.
			if (_columns == null && columns != null)
			{
				_columns = new Dictionary<string, CydaLixType>();
				CydaLixType type;
				foreach (DataColumn col in columns)
				{
					// Types are approximate. Types accepted by IsNumericType become Number,
					// DateTime becomes Date and all others String, so Bool is never assigned here.
					type = CydaLixType.String;
					if (col.DataType.IsNumericType())
					{
						type = CydaLixType.Number;
					}
					else if (col.DataType == typeof(DateTime))
					{
						type = CydaLixType.Date;
					}
					_columns.Add(col.ColumnName, type);
				}
			}
		}

		/// <summary>
		/// Есть ли в условии переменные отчета 
		/// </summary>
		/// <returns>Есть ли в условии переменные отчета </returns>
		private bool IsNeedColumnValues()
		{
			// Returns true if any known column appears in the condition, and also when no columns
			// are known, because rows may then be needed.
			bool next = false;
			if (_columns != null)
			{
				foreach (var vl in _columns)
				{
					if (IsExistPatternForParamForBinding(this.Condition, vl.Key))
					{
						next = true;
						break;
					}
				}
			}
			else
			{
				next = true;
			}
			return next;
		}



		/// <summary>
		/// Проверки отдельного набора параметров на PL/SQL
		/// </summary>
		/// <param name="parameters">Параметры условия </param>
		/// <param name="selectedItems">Выделенные строки</param>										
		private bool CheckPL(IList selectedItems, IList<INamedValue> parameters, IScriptState ss, IBDObjectReference context)
		{
			bool result = true;
			// With selected rows, one pooled provider serves every evaluation and is disposed at
			// the end.
			if (selectedItems != null && selectedItems.Count > 0)
			{
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					if (this.IsNeedColumnValues())
					{
						// Each element must be a CYDALIXDataRowWrapper or the cast throws. Rows
						// are combined with AND and the loop stops on the first false.
						foreach (CYDALIXDataRowWrapper dt in selectedItems)
						{
							if (!this.GetPLSQLResult(provider, Condition, dt, parameters, selectedItems.Count, ss, context))
							{
								result = false;
								break;
							}
						}
					}
					else
					{
						// If the condition references no column, one evaluation covers all rows,
						// with only the row count passed in.
						result = GetPLSQLResult(provider, Condition, null, parameters, selectedItems.Count, ss, context);
					}
				}
			}
			else
			{
				// With no rows, the overload without a provider opens its own and passes a
				// selected count of 0.
				result = this.GetPLSQLResult(Condition, null, parameters, 0, ss, context);
			}
			return result;
		}


		/// <summary>
		/// Проверки отдельного набора параметров на C#
		/// </summary>
		/// <param name="parameters">Параметры условия </param>
		/// <param name="selectedItems">Выделенные строки</param>										
		private bool CheckCSarp(IList selectedItems, IList<INamedValue> parameters, IScriptState ss, IBDObjectReference context)
		{
			// A missing instance together with recorded errors means compilation failed, so the
			// errors are thrown rather than read as true.
			if (this.CSharpObject == null && _compileError.Length > 0)
			{
				throw new Exception(_compileError.ToString());
			}
			if (selectedItems != null && selectedItems.Count > 0)
			{
				// Every selected row must pass; the first failing row returns false.
				foreach (CYDALIXDataRowWrapper dt in selectedItems)
				{
					if (!this.GetCSharpResult(dt, parameters, selectedItems.Count, ss, context))
					{
						return false;
					}
				}
			}
			else
			{
				return this.GetCSharpResult(null, parameters, 0, ss, context);
			}
			return true;
		}

		/// <summary>
		/// Создать набор из множественных параметров 
		/// </summary>
		/// <param name="inputParam">Входные параметры</param>
		/// <param name="code">Код кода условия</param>
		/// <returns>Набор из множественных параметров</returns>
		private static List<List<INamedValue>> MadeNadParam(IList<INamedValue> inputParam, string code)
		{
			// Collects one value list per referenced parameter; the match is a case-insensitive
			// substring test, not the word-boundary test used elsewhere.
			List<List<INamedValue>> resultParam = new List<List<INamedValue>>();
			RValueCollection coll;
			foreach (INamedValue nval in inputParam)
			{
				if (code.ToUpper().Contains(nval.Name.ToUpper()))
				{
					coll = nval.Value as QUARATOR.Collection.Builder.RValueCollection;
					// A non-empty RValueCollection contributes one entry per element; any other
					// value, including an empty collection, contributes itself as one entry.
					if (coll != null && coll.Count > 0)
					{
						List<INamedValue> tmp = new List<INamedValue>();
						foreach (object itm in coll)
						{
							tmp.Add(new NamedValue(itm, nval.Name));
						}
						resultParam.Add(tmp);
					}
					else
					{
						List<INamedValue> tmp = new List<INamedValue>() { new NamedValue(nval.Value, nval.Name) };
						resultParam.Add(tmp);
					}
				}
			}
			List<List<INamedValue>> result = new List<List<INamedValue>>();
			// Builds the product of the lists. Example: A=[a1,a2], B=[b1] gives [a1,b1] and
			// [a2,b1]; starts from B's values are extended only with later lists, so they stay too
			// short and GetValue drops them.
			for (int i = 0; i < resultParam.Count; i++)
			{
				List<INamedValue> valr = resultParam[i];
				for (int z = 0; z < valr.Count; z++)
				{
					INamedValue val = valr[z];
					List<INamedValue> tmp = new List<INamedValue>();
					tmp.Add(val);
					if (resultParam.Count == 1)
					{
						// With a single referenced parameter, each of its values is its own
						// combination.
						result.Add(tmp);
					}
					else
					{
						List<List<INamedValue>> m = GetValue(resultParam, i, tmp);
						result.AddRange(m);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Extends tmp with each value of each list after index isx, recursing until the last list.
		/// Only tuples holding one value from every list are kept, so combinations that skip a list
		/// are discarded.
		/// </summary>
		private static List<List<INamedValue>> GetValue(List<List<INamedValue>> isxCollColl, int isx, List<INamedValue> tmp)
		{
			List<List<INamedValue>> result = new List<List<INamedValue>>();
			for (int i = 0; i < isxCollColl.Count; i++)
			{
				if (i > isx)
				{
					List<INamedValue> lstValue = isxCollColl[i];
					for (int valueIndex = 0; valueIndex < lstValue.Count; valueIndex++)
					{
						// Each branch gets its own copy so sibling values are not appended to a
						// shared list.
						List<INamedValue> extendedValues = Clone(tmp);
						extendedValues.Add(lstValue[valueIndex]);
						if (i < isxCollColl.Count - 1)
						{
							var r = GetValue(isxCollColl, i, extendedValues);
							result.AddRange(r);
						}
						else if (extendedValues.Count == isxCollColl.Count)
						{
							result.Add(extendedValues);
						}
					}
				}
			}
			return result;
		}

		private static List<INamedValue> Clone(List<INamedValue> input)
		{
			// Shallow copy: the list is new, but the value objects are shared.
			List<INamedValue> result = new List<INamedValue>();
			result.AddRange(input);
			return result;
		}


		/// <summary>
		/// Создать объект C# класса 
		/// </summary>
		/// <param name="code">Код кода условия</param>
		/// <returns>Объект C# класса с реализацией </returns>
		public object MadeClass(string code)
		{
			// Returns null for a blank condition, which GetCSharpResult then reads as true.
			if (string.IsNullOrWhiteSpace(code))//Смысла компилировать код нет , к сожалению он еще не валидирован
			{
				return null;
			}
			// Both lists are rebuilt from this text, so they always describe the latest compile.
			_usedParam.Clear();
			_usedColumn.Clear();
			if (_variableDescriptionList != null)
			{
				foreach (INamedValueDescription nv in this._variableDescriptionList)
				{
					if (IsExistPatternForParamForBinding(code, nv.Name))
					{
						_usedParam.Add(nv);
						// Rewrites each referenced parameter name into its GetValidName form so
						// that it matches the generated property; the look-behind skips names
						// preceded by ':'.
						string pattern = @"(?(?<=[^\w:])|^)" + nv.Name + @"(?(?=[^\w])|$)";
						code = Regex.Replace(code, pattern, nv.Name.GetValidName());
					}
				}
			}
			// The namespace and class name must match the name passed to CreateInstance at the
			// end.
			string className = "DynamicCompileChecker";
			string caratName = "ConditionValueExecution";
			StringBuilder source = new StringBuilder();
			source.AppendLine(base.UsingText);
			source.AppendLine("namespace " + className);
			source.AppendLine("{");
			source.AppendLine("	public class " + caratName + " ");
			source.AppendLine("	{");
			source.AppendLine();

			string tp;
			if (_columns != null)
			{
				foreach (string pe in _columns.Keys)
				{
					// Only columns the condition mentions become properties. Number maps to
					// nullable decimal, Date to nullable DateTime, Bool to nullable bool, and
					// anything else to string.
					if (IsExistPatternForParamForBinding(code, pe))
					{
						_usedColumn.Add(pe);
						CydaLixType pt = _columns[pe];
						switch (pt)
						{
							case CydaLixType.Number:
								tp = "decimal ?";
								break;
							case CydaLixType.Date:
								tp = "DateTime?";
								break;
							case CydaLixType.Bool:
								tp = "bool?";
								break;
							default:
								tp = "string";
								break;
						}
						source.AppendLine("public " + tp + " " + pe + " { get;set; }");
					}
				}
			}

			foreach (INamedValueDescription pm in _usedParam)
			{
				tp = string.Empty;
				// A used parameter whose domain is not number, date or string throws; the
				// exception is not caught here and leaves through the caller.
				if (pm.Domain.IsNumber)
				{
					tp = "decimal ?";
				}
				else if (pm.Domain.IsDate)
				{
					tp = "DateTime ? ";
				}
				else if (pm.Domain.IsString)
				{
					tp = "string";
				}
				else
				{
					throw new Exception("Не поддерживаемый тип " + pm.Domain.Name + "  в параметре отчета  " + pm.Name);
				}
				source.AppendLine("public " + tp + " " + pm.Name.GetValidName() + " { get;set; }");
			}
			// Reserved variables are declared when their name appears anywhere in the text, as a
			// plain substring.
			if (code.Contains(DopVariables.SelectedCount.ToString()))
			{
				source.AppendLine("public int " + DopVariables.SelectedCount + " { get;set; }");
			}
			if (code.Contains(DopVariables.CurrentOperationId.ToString()))
			{
				source.AppendLine("public long " + DopVariables.CurrentOperationId + " { get;set; }");
			}
			if (code.Contains(DopVariables.CurrentTypicalOperationId.ToString()))
			{
				source.AppendLine("public long " + DopVariables.CurrentTypicalOperationId + " { get;set; }");
			}
			if (code.Contains(DopVariables.CurrentTypicalPhaseNr.ToString()))
			{
				source.AppendLine("public long " + DopVariables.CurrentTypicalPhaseNr + " { get;set; }");
			}
			if (code.Contains(DopVariables.TargetObjectId.ToString()))
			{
				source.AppendLine("public long " + DopVariables.TargetObjectId + " { get;set; }");
			}

			if (code.Contains(DopVariables.TargetObjectType.ToString()))
			{
				source.AppendLine("public long " + DopVariables.TargetObjectType + " { get;set; }");
			}

			source.AppendLine();
			source.AppendLine("		public bool GetResult()");
			source.AppendLine("		{");
			// The whole condition is placed inside one return statement, so it must be a single
			// expression. Example: column Amount of type Number with condition "Amount > 100"
			// gives a nullable decimal property Amount and "return Convert.ToBoolean(Amount >
			// 100);".
			source.AppendLine("			return Convert.ToBoolean(" + code + ");");
			source.AppendLine("		}");
			source.AppendLine("	}");
			source.AppendLine("}");
			CSharpDynamicExecution csde = new CSharpDynamicExecution();
			Assembly compiledAssembly = null;
			// The generated source is published before compiling so that it can be inspected when
			// compilation fails.
			CompilationResult = source.ToString();
			try
			{
				compiledAssembly = csde.Compile(CompilationResult, base.ReferencedAssemblies);
			}
			catch (RCompileException ex)
			{
				// Compiler errors replace earlier text in the buffer, one line per error with
				// position, severity, number and message; null is returned instead of an
				// exception.
				_compileError.Clear();
				foreach (System.CodeDom.Compiler.CompilerError error in ex.CompileErrorCollection)
				{
					_compileError.AppendLine(string.Format("Line: {0}, Col: {1} : {2} {3}: {4}", error.Line, error.Column, error.IsWarning ? "warning" : "error", error.ErrorNumber, error.ErrorText));
				}
				return null;
			}



			return compiledAssembly.CreateInstance(className + "." + caratName);
		}

		/// <summary>
		/// Расчитать условие  для C# 
		/// </summary>
		/// <param name="data">Строка данных (может быть Null)</param>
		/// <param name="parameters">Параметры( порядок параметров должен быть ) </param>	
		/// <param name="ss">Операция - может быть равно НУЛЛ</param>
		///<param name="context">Контекст объекта  по которому выполняется операция, может быть равно НУЛЛ, в этом случае ID= 0 и TYPEID = 0 для contaxt </param>
		public bool GetCSharpResult(CYDALIXDataRowWrapper data, IList<INamedValue> parameters, int selectedCount, IScriptState ss, IBDObjectReference context)
		{

			// No instance (blank condition) counts as passing.
			if (this.CSharpObject == null)
			{
				return true;
			}
			try
			{
				if (data != null)
				{
					// Sets only the used columns present in the row's table. The instance is
					// shared between calls, so a used column missing from this table keeps
					// whatever an earlier call left.
					foreach (System.Data.DataColumn column in data.Row.Table.Columns)
					{
						foreach (string nm in this._usedColumn)
						{
							if (nm == column.ColumnName)
							{
								this.SetProperty(data, column);
								break;
							}
						}
					}
				}
				else
				{
					// Without a row, every used column is set to null.
					foreach (string nm in this._usedColumn)
					{
						this.SetProperty(new NamedValue(null, nm));
					}
				}
				if (parameters != null)
				{
					foreach (var cl in parameters)
					{
						// Only parameters that the compiled class knows are set; other supplied
						// values are ignored.
						foreach (var vr in this._usedParam)
						{
							if (vr.Name == cl.Name)
							{
								this.SetProperty(cl);
								break;
							}
						}
					}
				}
				else
				{
					foreach (var vr in this._usedParam)
					{
						this.SetProperty(new NamedValue(null, vr.Name));
					}
				}
				long optp;
				decimal opid;
				int phid;
				long targetObjectId, targetObjectType;
				// The operation and target values fall back to 0 when ss or context is null.
				SetVariables(ss, context, out optp, out opid, out phid, out targetObjectId, out targetObjectType);
				// Reserved variables are assigned only when their name occurs in the condition,
				// matching the properties MadeClass declared.
				if (this.Condition.Contains(DopVariables.SelectedCount.ToString()))
				{
					this.SetProperty(new NamedValue(selectedCount, DopVariables.SelectedCount.ToString()));
				}
				if (this.Condition.Contains(DopVariables.CurrentOperationId.ToString()))
				{
					this.SetProperty(new NamedValue(opid, DopVariables.CurrentOperationId.ToString()));
				}

				if (this.Condition.Contains(DopVariables.CurrentTypicalOperationId.ToString()))
				{
					this.SetProperty(new RCheckedNamedValue(optp, DopVariables.CurrentTypicalOperationId.ToString()));
				}
				if (this.Condition.Contains(DopVariables.CurrentTypicalPhaseNr.ToString()))
				{
					this.SetProperty(new RCheckedNamedValue(phid, DopVariables.CurrentTypicalPhaseNr.ToString()));
				}

				if (this.Condition.Contains(DopVariables.TargetObjectType.ToString()))
				{
					this.SetProperty(new RCheckedNamedValue(targetObjectType, DopVariables.TargetObjectType.ToString()));
				}
				if (this.Condition.Contains(DopVariables.TargetObjectId.ToString()))
				{
					this.SetProperty(new RCheckedNamedValue(targetObjectId, DopVariables.TargetObjectId.ToString()));
				}
				// GetResult is called through reflection on the cached instance with every
				// property already set.
				MethodInfo methodInfo = this.ObjectType.GetMethod("GetResult");
				return (bool)methodInfo.Invoke(this.CSharpObject, null);
			}
			catch (Exception exp)
			{
				// Every failure, including type conversion or a missing property, is rethrown
				// wrapped with the original as inner exception.
				throw new Exception("Ошибка вычисления условия   ", exp);
			}


		}


		/// <summary>
		/// Установить свойство
		/// </summary>
		/// <param name="param">Параметры</param>
		private void SetProperty(INamedValue param)
		{
			// newValue stays null when a nullable property receives null.
			object newValue = null;
			// Looks up the property by the GetValidName form of the name, the same form MadeClass
			// used for parameters.
			PropertyInfo prop = getProp(param.Name.GetValidName());
			if (prop != null)
			{
				try
				{
					Type t = prop.PropertyType;
					Type uType = Nullable.GetUnderlyingType(t);
					// For a nullable property the value is converted to the underlying type.
					// Example: int 5 for a nullable decimal property becomes 5m.
					if (uType != null)
					{
						if (param.Value != null)
							newValue = Convert.ChangeType(param.Value, uType);
					}
					else
					{
						// Converting null to string gives null; converting null to a non-nullable
						// value type throws and is reported below.
						newValue = Convert.ChangeType(param.Value, t);
					}

					prop.SetValue(this.CSharpObject, newValue, null);
				}
				catch (Exception exp)
				{
					throw new Exception("При вычислении C# выражения ошибка установки свойства " + param.Name + "  " + exp.Message);
				}
			}
			else
			{
				throw new Exception("При вычислении C# выражения не найденно свойство " + param.Name + "! ");
			}
		}

		/// <summary>
		/// Установить свойства
		/// </summary>
		/// <param name="data">Строка данных</param>
		/// <param name="dc">Колонка </param>
		private void SetProperty(CYDALIXDataRowWrapper data, DataColumn DC)
		{
			object newValue = data.Row[DC.ColumnName];
			// A database null becomes a C# null so that nullable properties receive null.
			if (newValue.GetType() == typeof(System.DBNull))
			{
				newValue = null;
			}
			RCheckedNamedValue var = new RCheckedNamedValue(newValue, DC.ColumnName);
			this.SetProperty(var);
		}

		private PropertyInfo getProp(string propertryName)
		{
			// Without a compiled type there is nothing to find; SetProperty then reports the
			// property as missing.
			if (this.ObjectProperties == null)
			{
				return null;
			}
			foreach (PropertyInfo prop in this.ObjectProperties)
			{
				// The name comparison is exact and case-sensitive.
				if (prop.Name == propertryName)
				{
					return prop;
				}
			}
			return null;
		}

		/// <summary>
		/// Расчитать условие  для PL / SQL ( Можно ли переходить)
		/// </summary>
		/// <param name="provider">Провайдер сохранения параметров  (может быть равно НУЛЛ)</param>
		/// <param name="code">Код кода</param>
		/// <param name="parameters">Параметры( порядок параметров должен быть ) </param>			
		/// <param name="ss">Операция - может быть равно НУЛЛ</param>
		///<param name="context">Контекст объекта  по которому выполняется операция, может быть равно НУЛЛ, в этом случае ID= 0 и TYPEID = 0 для contaxt </param>
		public bool GetPLSQLResult(IRSaveProvider provider, string code, CYDALIXDataRowWrapper data, ICollection<INamedValue> parameters, int selectedCount, IScriptState ss, IBDObjectReference context)
		{
			// A blank condition allows the transition without touching the database.
			if (string.IsNullOrWhiteSpace(code))
			{
				return true;
			}
			List<ISavedParam> pars = new List<ISavedParam>();
			// Output bind cond receives 1 or 0 from the generated block and is read after
			// execution.
			RSavedParam resultPAr = new RSavedParam();
			resultPAr.Name = "cond";
			resultPAr.OraType = DbParameterType.Int32;
			resultPAr.TypeVal = typeof(int);
			resultPAr.Direct = System.Data.ParameterDirection.Output;
			pars.Add(resultPAr);
			if (_columns != null)
			{
				object record;
				foreach (string str in _columns.Keys)
				{
					// Each column referenced in the text becomes a bind variable holding the row's
					// value, or DBNull when there is no row.
					if (IsExistPatternForParamForBinding(code, str))
					{
						record = DBNull.Value;
						if (data != null)
						{
							record = data.Row[str];
						}
						code = SetParamForBinding(code, record, str, pars);
					}
				}
			}
			// Reserved variables are bound only if the text mentions them, because
			// SetParamForBinding checks for the name first.
			code = SetParamForBinding(code, selectedCount, DopVariables.SelectedCount, pars);

			long optp;
			decimal opid;
			int phid;
			long targetObjectId, targetObjectType;
			SetVariables(ss, context, out optp, out opid, out phid, out targetObjectId, out targetObjectType);

			code = SetParamForBinding(code, optp, DopVariables.CurrentTypicalOperationId, pars);
			code = SetParamForBinding(code, opid, DopVariables.CurrentOperationId, pars);
			code = SetParamForBinding(code, phid, DopVariables.CurrentTypicalPhaseNr, pars);
			code = SetParamForBinding(code, targetObjectId, DopVariables.TargetObjectId, pars);
			code = SetParamForBinding(code, targetObjectType, DopVariables.TargetObjectType, pars);

			if (parameters != null)
			{
				// Parameters are bound after columns and reserved variables; a name already turned
				// into a bind marker is preceded by ':' and is not replaced again.
				foreach (INamedValue param in parameters)
				{
					code = SetParamForBinding(code, param.Value, param.Name, pars);
				}
			}
			StringBuilder source = new StringBuilder(100);
			// Example: "AMOUNT > 100" becomes "if (:AMOUNT > 100) then :cond := 1; else :cond :=
			// 0;" inside begin…end, assuming GetValidName leaves AMOUNT unchanged.
			source.AppendLine("begin ");
			source.AppendLine("if (" + code + ") then ");
			source.AppendLine(":cond := 1;");
			source.AppendLine("else :cond := 0;");
			source.AppendLine("end if;");
			source.AppendLine("end;");
			this.CompilationResult = source.ToString();
			// Carriage returns are removed from the block text before it is run.
			var executer = new RPLSQLAnonumousBlockAdapter(CompilationResult.Replace("\r", ""), false, pars);
			try
			{
				executer.Execute(provider);
			}
			catch (Exception exp)
			{
				// Execution errors are wrapped together with the rewritten condition text.
				throw new RConditionEvaluateException(code, 0, 1, exp);
			}
			// Only a value of 1 means the transition passes.
			int result = Convert.ToInt32(resultPAr.Value);
			return result == 1;
		}

		private static void SetVariables(IScriptState ss, IBDObjectReference context, out long optp, out decimal opid, out int phid, out long targetObjectId, out long targetObjectType)
		{
			// Missing script state or context leaves the matching values at 0.
			optp = 0;
			opid = 0;
			phid = 0;
			targetObjectId = 0;
			targetObjectType = 0;
			if (ss != null)
			{
				optp = ss.OPTP;
				opid = ss.OPID;
				phid = ss.PHID;
			}
			if (context != null)
			{
				// The context ID is cast to long.
				targetObjectId = (long)context.ID;
				targetObjectType = context.TypeID;
			}
		}

		/// <summary>
		/// Выполняет скрипт условия для Oracle (Можно ли переходить)
		/// </summary>
		/// <param name="code">Код кода</param>
		/// <param name="parameters">Параметры( порядок параметров должен быть ) </param>			
		/// <param name="ss">Операция - может быть равно НУЛЛ</param>
		///<param name="context">Контекст объекта  по которому выполняется операция, может быть равно НУЛЛ, в этом случае ID= 0 и TYPEID = 0 для contaxt </param>
		public bool GetPLSQLResult(string code, CYDALIXDataRowWrapper data, ICollection<INamedValue> parameters, int selectedCount, IScriptState ss, IBDObjectReference context)
		{
			bool result = true;
			// A blank condition returns true without taking a provider from the pool.
			if (!string.IsNullOrWhiteSpace(code))
			{
				// The pooled provider is disposed after this single evaluation.
				using (IRSaveProvider pr = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					result = this.GetPLSQLResult(pr, code, data, parameters, selectedCount, ss, context);
				}
			}

			return result;
		}

		/// <summary>
		/// Проверяет наличие имени свойства  в коде 
		/// </summary>
		/// <param name="code"> Код кода</param>		
		/// <param name="propName">Несесарная переменная</param>
		/// <returns>Да, нет </returns>
		private bool IsExistPatternForParamForBinding(string code, string propName)
		{
			// Matches the name only as a whole token, with a non-word character or a string edge
			// on both sides. Example: Amount matches in "Amount>5" but not in "TotalAmount>5".
			// Case is ignored for PL only.
			string pattern = @"(?(?<=[^\w])|^)" + Regex.Escape(propName) + @"(?(?=[^\w])|$)";
			RegexOptions rgo = RegexOptions.None;
			if (!this.IsCSharp)
			{
				rgo = RegexOptions.IgnoreCase;
			}
			return Regex.IsMatch(code, pattern, rgo);
		}

		private string SetParamForBinding(string code, object data, DopVariables propName, List<ISavedParam> paramList)
		{
			// Uses the enum member's name as the variable name.
			return SetParamForBinding(code, data, propName.ToString(), paramList);
		}

		/// <summary>
		///  Вставляет сырое данный для сложно привязки 
		/// </summary>
		/// <param name="code">Код кода</param>
		/// <param name="data">Значение</param>
		/// <param name="propName">Имя переменной</param>
		/// <param name="paramList">Набор привязаннных параметров</param>
		/// <returns>Новый код </returns>
		private string SetParamForBinding(string code, object data, string propName, List<ISavedParam> paramList)
		{
			if (IsExistPatternForParamForBinding(code, propName))
			{
				// The bind parameter takes the GetValidName form of the name, the same form used
				// in the marker below.
				paramList.Add(new RSavedParam(propName.GetValidName(), data));
				string pattern = @"(?(?<=[^\w:])|^)" + propName + @"(?(?=[^\w])|$)";
				// Replaces every occurrence not already preceded by ':', ignoring case in both
				// languages. Example: "amount > 1" becomes ":amount > 1" if GetValidName leaves
				// the name unchanged.
				code = Regex.Replace(code, pattern, ":" + propName.GetValidName(), RegexOptions.IgnoreCase);

			}
			return code;
		}


		/// <summary>
		/// Событие - Изменения свойства 
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Уведомить о изменении свойства 
		/// </summary>
		/// <param name="propertyName"> Имя изменения свойства</param>
		protected void NotifyPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first so the null check and the call use the same
			// delegate.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
