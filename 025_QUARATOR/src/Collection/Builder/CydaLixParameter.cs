/*
 * Wraps one query parameter definition (IParameterMetaData) with its live value collection,
 * enabled flag, validation and links to other parameters of the same CydaLixQuery. Relations
 * listed in the metadata (possible-value dependents, default, min and max dependencies, slave
 * parameters) are resolved by name against the query's parameters on first access and then cached.
 * A change to Values runs Values_CollectionChanged, which recomputes IsEnabled, and RaiseValues
 * then pushes the change out: dependents drop cached possible values, min/max bounds or defaults,
 * and slaves receive this parameter's value text. Child parameters form a tree through
 * ParentParameter, and a parent's enabled state follows its children. GetErrors builds the
 * validation text that IsValid stores in Error.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;
#endregion

namespace QUARATOR.Collection.Builder
{
	/// <summary>
	/// Описывает параметры SQL запроса
	/// </summary>
	public class CydaLixParameter : MultiThreadCompatibleObject, ICheckedNamedValue, QUARATOR.Business.TypeManager.Report.IsqlParameter
	{
		/// <summary>
		/// Key for the ValueChanged handler in the inherited Events list; RaiseValueChanged looks
		/// it up only when IsEventsInitialized is set.
		/// </summary>
		private static readonly object EVENT_VALUE_CHANGED = new object();
		public event EventHandler ValueChanged
		{
			add { Events.AddHandler(EVENT_VALUE_CHANGED, value); }
			remove { Events.RemoveHandler(EVENT_VALUE_CHANGED, value); }
		}
		/// <summary>
		/// Plain delegate field, invoked by RaisePossibleValues right after the cached possible
		/// values are dropped.
		/// </summary>
		public EventHandler PossibleValuesChanded;

		#region Поля и свойства
		/// <summary>
		/// Set only by the three-argument constructor; null for top-level parameters, which makes
		/// NeighbourParameters fall back to the query's own parameter list.
		/// </summary>
		CydaLixParameter m_ParentParameter;

		/// <summary>
		/// Родительский параметр
		/// </summary>
		internal CydaLixParameter ParentParameter
		{
			get { return m_ParentParameter; }
		}
		/// <summary>
		/// Null when the one-argument constructor is used; DependentParameters, SlaveParameters and
		/// Hidden check for that, while the default, min and max relation lookups and the Mandatory
		/// and ReadOnly conditions read it directly.
		/// </summary>
		CydaLixQuery m_SqlQuery;

		/// <summary>
		/// Родительский запрос
		/// </summary>
		private CydaLixQuery SqlQuery
		{
			get { return m_SqlQuery; }
		}

		/// <summary>
		/// Доп. Условие обязательности
		/// </summary>
		private bool ConditionMandatory
		{
			get
			{
				// True when the metadata does not make the parameter mandatory and no outer
				// override forced it; only then does Mandatory consult MandatoryCondition.
				if (!ParameterMetaData.Mandatory && _outerMandatory != true)
					return true;
				else
					return false;
			}
		}
		/// <summary>
		/// Backing field of Error; filled by IsValid from GetErrors.
		/// </summary>
		string _error;

		private bool _isValidPossibleValues;
		/// <summary>
		/// Обязателен для корректного запроса?
		/// </summary>
		public bool Mandatory
		{
			get
			{
				// Resolution order: a MandatoryCondition expression wins when present; otherwise
				// an outer override of true; otherwise the metadata flag. With no condition,
				// metadata false and no override, the result is false.
				if (ConditionMandatory && !string.IsNullOrWhiteSpace(ParameterMetaData.MandatoryCondition))
				{
					bool result = false;
					try
					{
						// The condition is evaluated against a fresh list of all query parameters
						// on every read; on exception the result stays false and the message is
						// kept for GetErrors to append.
						result = ParameterMetaData.IsMandatory(new List<ICheckedNamedValue>(SqlQuery.Parameters));
						_mandatoryConditionErrors = null;
					}
					catch (Exception exception)
					{
						_mandatoryConditionErrors = "Ошибка вычисления обязательности " + exception.Message;
					}
					return result;
				}
				else if (!ParameterMetaData.Mandatory && _outerMandatory == true)
				{
					return true;
				}
				else
				{
					return ParameterMetaData.Mandatory;
				}

			}
			// Only stores the override; no property-change notification is raised, so bound views
			// learn of it on their next read.
			set { _outerMandatory = value; }
		}
		string _mandatoryConditionErrors = null;
		/// <summary>
		/// Null means no outer decision; only the value true has effect in Mandatory and
		/// ConditionMandatory.
		/// </summary>
		bool? _outerMandatory = null;

		ReadOnlyCollection<CydaLixParameter> _dependentParameters;

		/// <summary>
		/// Параметры зависимые от конкретного параметра
		/// </summary>
		public ReadOnlyCollection<CydaLixParameter> DependentParameters
		{
			get
			{
				// Built once and cached; nothing in the shown code clears the cache.
				if (_dependentParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					// For each metadata name the query parameters are scanned; a parameter that
					// has children is searched only among its children and is never matched by its
					// own name. A name found nowhere throws.
					if (ParameterMetaData != null && ParameterMetaData.DependentParametersPossibleValues != null && SqlQuery != null)
						foreach (IParameterMetaData parameterMetaData in ParameterMetaData.DependentParametersPossibleValues)
						{
							bool findParam = false;
							foreach (CydaLixParameter param in SqlQuery.Parameters)
							{
								if (param.ChildParameters != null && param.ChildParameters.Count > 0)
								{
									foreach (CydaLixParameter childParameter in param.ChildParameters)
										if (childParameter.Name == parameterMetaData.Name)
										{
											list.Add(childParameter);
											findParam = true;
											break;
										}
								}
								else if (param.Name == parameterMetaData.Name)
								{
									list.Add(param);
									findParam = true;
									break;
								}
							}
							if (!findParam)
								throw new Exception("не найден параметр " + parameterMetaData.Name);

						}
					// An empty collection is cached when metadata or the query is missing, so
					// later reads do not retry.
					_dependentParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _dependentParameters;
			}
		}

		/// <summary>
		/// Параметры от которых зависят значения по умолчанию
		/// </summary>
		private ReadOnlyCollection<CydaLixParameter> DefaultDependsFromParameters
		{
			get
			{
				// Lazy list of the parameters whose values feed GetDefaultValues; a non-empty list
				// makes the Values getter compute defaults from them.
				if (_defaultDependsOnParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					if (ParameterMetaData != null && ParameterMetaData.DefaultDependsFromParameters != null)
						foreach (IParameterMetaData parameterMetaData in ParameterMetaData.DefaultDependsFromParameters)
						{
							CydaLixParameter sqlParameter = SqlQuery.Parameters[parameterMetaData.Name];
							list.Add(sqlParameter);
						}
					_defaultDependsOnParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _defaultDependsOnParameters;
			}
		}
		ReadOnlyCollection<CydaLixParameter> _defaultDependsOnParameters;

		/// <summary>
		/// Параметры зависимые от значения по умолчанию
		/// </summary>
		private ReadOnlyCollection<CydaLixParameter> DefaultDependentParameters
		{
			get
			{
				// Parameters whose default values depend on this one; RaiseValues calls RaiseValue
				// on each so they rebuild their defaults.
				if (_defaultDependsParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					if (ParameterMetaData != null && ParameterMetaData.DefaultDependentParameters != null)
						foreach (IParameterMetaData parameterMetaData in ParameterMetaData.DefaultDependentParameters)
						{
							CydaLixParameter sqlParameter = SqlQuery.Parameters[parameterMetaData.Name];
							list.Add(sqlParameter);
						}
					_defaultDependsParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _defaultDependsParameters;
			}
		}
		ReadOnlyCollection<CydaLixParameter> _defaultDependsParameters;
		/// <summary>
		/// Ведомые параметры
		/// </summary>
		internal ReadOnlyCollection<CydaLixParameter> SlaveParameters
		{
			get
			{
				// Double-checked locking on SyncObject, so concurrent first reads build the list
				// once.
				if (_slaveParameters == null)
				{
					lock (SyncObject)
					{
						if (_slaveParameters == null)
						{
							List<CydaLixParameter> list = new List<CydaLixParameter>();

							if (SqlQuery != null)
							{
								foreach (CydaLixParameter par in SqlQuery.Parameters)
								{
									// ChildParameters is never null because its getter creates the
									// collection, so only parameters that already have children
									// are searched.
									if (par.ChildParameters.Count > 0)
									{
										foreach (CydaLixParameter par2 in par.ChildParameters)
										{
											if (ParameterMetaData.SlaveParametersCollection != null)
											{
												foreach (IParameterMetaData parameterMetaData in ParameterMetaData.SlaveParametersCollection)
												{
													// Reading this property has side effects: every
													// matching child is marked IsSlave, which also makes
													// it read-only, and receives this parameter's value
													// text; Values._parName is set to this name.
													if (par2.ParameterMetaData.Name == parameterMetaData.Name)
													{
														Values._parName = this.Name;
														list.Add(par2);
														par2.IsSlave = true;

														par2.Values.ValuesStr = this.Values.ToString();
													}

												}
											}
										}
									}
								}
							}
							_slaveParameters = new ReadOnlyCollection<CydaLixParameter>(list);
						}
					}
				}
				return _slaveParameters;
			}
		}
		ReadOnlyCollection<CydaLixParameter> _slaveParameters;

		/// <summary>
		/// Параметры мин значения - то есть минимальное значение зависит от этих параметров
		/// </summary>
		private IList<CydaLixParameter> MinDependentParameters
		{
			get
			{
				if (_minDependentParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					if (ParameterMetaData != null && ParameterMetaData.MinDependentParameters != null)
						foreach (IParameterMetaData parameterMetaData in ParameterMetaData.MinDependentParameters)
						{
							CydaLixParameter sqlParameter = SqlQuery.Parameters[parameterMetaData.Name];
							list.Add(sqlParameter);
						}
					_minDependentParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _minDependentParameters;
			}
		}
		/// <summary>
		/// Parameters whose minimum depends on this one; RaiseValues calls RaiseMinValue on each.
		/// </summary>
		IList<CydaLixParameter> _minDependentParameters;


		/// <summary>
		/// Параметры от которых зависит минимальное значение
		/// </summary>
		private IList<CydaLixParameter> MinDependentFromParameters
		{
			get
			{
				// Parameters whose values are passed to GetMinValue; resolved by name in the query
				// parameters.
				if (_minDependentOnParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					if (ParameterMetaData != null)
					{
						if (ParameterMetaData.MinDependentFromParameters != null)
							foreach (IParameterMetaData parameterMetaData in ParameterMetaData.MinDependentFromParameters)
							{
								CydaLixParameter sqlParameter = SqlQuery.Parameters[parameterMetaData.Name];
								list.Add(sqlParameter);
							}
					}
					_minDependentOnParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _minDependentOnParameters;
			}
		}
		IList<CydaLixParameter> _minDependentOnParameters;

		/// <summary>
		/// Параметры от которых зависит максимальное значение
		/// </summary>
		private IList<CydaLixParameter> MaxDependentFromParameters
		{
			get
			{
				// Parameters whose values are passed to GetMaxValue; resolved the same way as the
				// minimum list.
				if (_maxDependentOnParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					if (ParameterMetaData != null)
					{
						if (ParameterMetaData.MaxDependentFromParameters != null)
							foreach (IParameterMetaData parameterMetaData in ParameterMetaData.MaxDependentFromParameters)
							{
								CydaLixParameter sqlParameter = SqlQuery.Parameters[parameterMetaData.Name];
								list.Add(sqlParameter);
							}
					}
					_maxDependentOnParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _maxDependentOnParameters;
			}
		}
		IList<CydaLixParameter> _maxDependentOnParameters;

		/// <summary>
		/// Параметры -  максимальное значение которых зависит от этого параметра
		/// </summary>
		private IList<CydaLixParameter> MaxDependentParameters
		{
			get
			{
				// Parameters whose maximum depends on this one; RaiseValues calls RaiseMaxValue on
				// each.
				if (_maxDependentParameters == null)
				{
					List<CydaLixParameter> list = new List<CydaLixParameter>();
					if (ParameterMetaData != null && ParameterMetaData.MaxDependentParameters != null)
						foreach (IParameterMetaData parameterMetaData in ParameterMetaData.MaxDependentParameters)
						{
							CydaLixParameter sqlParameter = SqlQuery.Parameters[parameterMetaData.Name];
							list.Add(sqlParameter);
						}
					_maxDependentParameters = new ReadOnlyCollection<CydaLixParameter>(list);
				}
				return _maxDependentParameters;
			}
		}
		IList<CydaLixParameter> _maxDependentParameters;

		/// <summary>
		/// Игнорировать влияние на зависимые параметры
		/// </summary>
		public bool FackDependend
		{
			// When true, RaiseValues of other parameters skips this one for possible values, min,
			// max and default refreshes; slave refresh ignores it.
			get { return _fackDependend; }
			set { _fackDependend = value; }
		}
		bool _fackDependend = false;

		/// <summary>
		/// Это знак
		/// </summary>
		public bool IsSign
		{
			// Set from the metadata role in SetMetaData; a sign parameter reports IsEnabled true
			// and is ignored when a parent derives its enabled state from children.
			get { return _isSign; }
			set { _isSign = value; }
		}
		bool _isSign = false;

		/// <summary>
		/// Это ведомый параметр
		/// </summary>
		internal bool IsSlave
		{
			get { return _isSlave; }
			// Marking a parameter as slave also assigns the same value to ReadOnly.
			set
			{
				ReadOnly = value;
				_isSlave = value;
			}
		}
		bool _isSlave = false;

		/// <summary>
		/// стоит ли начитывать все возможные значения
		/// </summary>
		public bool LoadAllPossibleValues
		{
			get { return _loadAllPossibleValues; }
			set
			{
				// One-way latch: only a false-to-true change is stored and reloads possible
				// values; assigning false is ignored.
				if (_loadAllPossibleValues == false && value == true)
				{
					_loadAllPossibleValues = value;
					RaisePossibleValues();
				}
			}
		}
		bool _loadAllPossibleValues = false;

		/// <summary>
		/// При активации запросить возможные значения
		/// </summary>
		public bool LateLoadPossibleValues
		{
			get 
			{
				// Only IReportParameter metadata can ask for late loading; any other metadata
				// gives false, which lets RaiseValues latch LoadAllPossibleValues.
				if (ParameterMetaData is IReportParameter)
				{
					IReportParameter par = ParameterMetaData as IReportParameter;
					return par.LateLoadPossibleValues; 
				}
				return false;
			}
		}

		/// <summary>
		/// Имя параметра
		/// </summary>
		public string Name
		{
			get { return ParameterMetaData.Name; }
		}

		/// <summary>
		/// Заголовок
		/// </summary>
		public string Caption
		{
			get { return ParameterMetaData.Caption; }
		}

		public string Description
		{
			// Mirrors Caption.
			get { return Caption; }
		}
		/// <summary>
		/// Маска ввода
		/// </summary>
		public string Mask
		{
			get { return ParameterMetaData.Mask; }
		}

		IParameterMetaData _parameterMetaData;

		/// <summary>
		/// Определение данных - метаданные
		/// </summary>
		public IParameterMetaData ParameterMetaData
		{
			get { return _parameterMetaData; }
		}

		/// <summary>
		/// Может ли параметр содержать только значение или перечень значений
		/// </summary>
		public bool OnlyOneValue
		{
			get { return ParameterMetaData.OnlyOneValue; }
		}

		/// <summary>
		///Можно ли использовать параметры для задания диапазона значений или нет
		/// </summary>
		public bool UseRange
		{
			// SetMetaData throws on null metadata, so after construction these null checks always
			// pass.
			get { return ParameterMetaData != null && ParameterMetaData.UseRange; }
		}

		/// <summary>
		/// Имеет ли параметр МАКСИМАЛЬНОЕ значение
		/// </summary>
		public bool HasMaxValue
		{
			get { return (ParameterMetaData != null && ParameterMetaData.HasMaxValue); }
		}

		/// <summary>
		/// Имеет ли параметр МИНИМАЛЬНОЕ значение
		/// </summary>
		public bool HasMinValue
		{
			get { return (ParameterMetaData != null && ParameterMetaData.HasMinValue); }
		}

		/// <summary>
		/// Проверяем параметр - определяет кэшируеться ли значение параметра 
		/// то есть будет ли выполняться подготовительный запрос Domain для параметра (вычисления PossibleValues)
		/// или же справочник будет заполняться в момент открытия контрола для параметра
		/// </summary>
		public bool IsCacheable
		{
			get { return (ParameterMetaData != null && ParameterMetaData.IsCacheable); }
		}

		/// <summary>
		/// Содержит ли параметр допустимые значения параметра
		/// Такими являются возможные значения параметров, а также случай когда тип параметра имеет предопределенный набор возможных значений (например - Перечисление)
		/// </summary>
		public bool HasPossibleValues
		{
			get { return ParameterMetaData.HasPossibleValues; }
		}

		/// <summary>
		/// Тип параметра
		/// </summary>
		public RPrimitiveTypes ParameterType
		{
			get { return ParameterMetaData.ParameterType; }
		}

		/// <summary>
		/// тип параметра SQL запроса
		/// </summary>
		public IDomain Domain
		{
			get
			{
				// Maps the primitive type to a shared domain instance; any other type yields null.
				switch (ParameterType)
				{
					case RPrimitiveTypes.String:
						{
							return RDomainPull.StringDomain;
						}
					case RPrimitiveTypes.Number:
						{
							return RDomainPull.NumberDomain;
						}
					case RPrimitiveTypes.Date:
						{
							return RDomainPull.DateDomain;
						}
					default:
						{
							return null;
						}
				}
			}
		}

		/// <summary>
		/// Набор встраеваемых (вложенных, вложенных)параметров
		/// </summary>
		public CydaLixParameterCollection ChildParameters
		{
			get
			{

				// Lazily creates the collection and subscribes ChaidParam_EnabledChanged, so value
				// changes of any child reach this parent.
				CydaLixParameterCollection _childParameters = _сhildParameters;
				if (_childParameters == null)
				{
					_сhildParameters = new CydaLixParameterCollection();
					_сhildParameters.ParameterValueChanged += ChaidParam_EnabledChanged;
					_childParameters = _сhildParameters;
				}
				return _childParameters;
			}
		}

		CydaLixParameterCollection _сhildParameters;

		/// <summary>
		/// Always raises this parent's ValueChanged; sign and slave children then stop. An enabled
		/// child enables the parent; a disabled one leaves the parent enabled only if another child
		/// is enabled, editable, visible and not a sign.
		/// </summary>
		void ChaidParam_EnabledChanged(object sender, EventArgs e)
		{
			CydaLixParameter child = sender as CydaLixParameter;

			RaiseValueChanged();
			if (child.IsSign)
				return;
			if (child.IsSlave)
				return;
			if (child.IsEnabled)
			{
				setIsEnabledInternal(true);
			}
			else
			{
				bool hasEnaled = HasEnabledChaildParam(this);
				setIsEnabledInternal(hasEnaled);
			}
		}
		/// <summary>
		/// Имя группы параметров
		/// </summary>
		public string GroupName
		{
			// Constant group name, the same for every parameter.
			get { return "Параметр запроса"; }
		}

		string _hiddenConditionErrors = null;
		/// <summary>
		/// Seeded from metadata in SetMetaData; only the value true forces hidden.
		/// </summary>
		bool? _hidden = null;
		/// <summary>
		/// Скрыт ли Параметр от пользователя
		/// </summary>
		public bool Hidden
		{
			get
			{
				// An explicit or metadata hidden flag wins; otherwise the visibility expression is
				// evaluated on every read against all query parameters. Without a query, or when
				// evaluation throws, the parameter counts as visible and any error text is kept
				// for GetErrors.
				if (_hidden == true || ParameterMetaData.Hidden)
				{
					return true;
				}
				else
				{
					bool result = false;
					if (SqlQuery != null)
					{
						try
						{
							result = !ParameterMetaData.GetVisibility(new List<ICheckedNamedValue>(SqlQuery.Parameters));
							_hiddenConditionErrors = null;
						}
						catch (Exception exception)
						{
							_hiddenConditionErrors = "Ошибка вычисления Hidden " + exception.Message;
						}
					}
					return result;
				}
			}
			set
			{
				// Both Hidden and Visible are announced because Visible is derived from Hidden.
				_hidden = value;
				this.RaisePropertyChanged(() => Hidden);
				this.RaisePropertyChanged(() => Visible);
			}
		}
		/// <summary>
		/// вызывается при изменении параметром предусловия автоскрытия параметра DependentParameters
		/// </summary>
		internal void RaiseHidden()
		{
			// Changes no state; it only re-announces Hidden and Visible so listeners re-evaluate
			// the visibility condition after another parameter changed.
			this.RaisePropertyChanged(() => Hidden);
			this.RaisePropertyChanged(() => Visible);
		}
		/// <summary>
		/// Видим ли Параметр для пользователя
		/// </summary>
		public bool Visible
		{
			get { return !Hidden; }
			set { Hidden = !value; }
		}

		bool? _outerReadOnly = null;
		private bool ConditionReadonly
		{
			get
			{
				// True only when ReadOnly was explicitly set to true.
				if (_outerReadOnly != true)
					return false;
				else
					return true;
			}
		}
		/// <summary>
		/// Параметр только для чтения?
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				// Unless ReadOnly was forced true, an EditableCondition decides: read-only is the
				// negation of the editable result. If evaluation throws, result stays false, so
				// the parameter becomes read-only and the message goes to GetErrors. An explicit
				// false still lets the condition decide.
				if (_outerReadOnly != true && !String.IsNullOrWhiteSpace(ParameterMetaData.EditableCondition))
				{
					bool result = false;
					try
					{
						result = ParameterMetaData.IsEditable(new List<ICheckedNamedValue>(SqlQuery.Parameters));
						_editableConditionErrors = null;
					}
					catch (Exception exception)
					{
						_editableConditionErrors = "Ошибка вычисления редактируемости " + exception.Message;
					}
					return !result;
				}
				else
				{
					return _outerReadOnly == true;
				}
			}
			set
			{
				// A slave must stay read-only; clearing ReadOnly on it throws.
				if (IsSlave && value == false)
					throw new Exception("Параметр Name=" + Name + " нельзя у параметра делать ReadOnly==false  если он IsSlave");
				_outerReadOnly = value;
				this.RaisePropertyChanged(() => ReadOnly);
				this.RaisePropertyChanged(() => Editable);
			}
		}
		/// <summary>
		/// вызывается при изменении параметром предусловия автоограничения параметра DependentParameters
		/// </summary>
		internal void RaiseReadOnly()
		{
			// Re-announces ReadOnly and Editable after another parameter changed the editable
			// condition; no state changes.
			this.RaisePropertyChanged(() => ReadOnly);
			this.RaisePropertyChanged(() => Editable);
		}
		/// <summary>
		/// Доступен ли Параметр для пользователя
		/// </summary>
		public bool Editable
		{
			get { return !ReadOnly; }
			set { ReadOnly = !value; }
		}
		/// <summary>
		/// Есть ли ошибки
		/// </summary>
		public bool IsValid
		{
			get
			{
				// An Error starting with the text System.Exception is kept as-is and not
				// recomputed; any other Error, including null, is replaced by a fresh GetErrors
				// result.
				if (Error == null || !Error.StartsWith("System.Exception"))
				{
					Error = GetErrors();
				}
				return string.IsNullOrWhiteSpace(Error);
			}
		}
		/// <summary>
		/// Collects messages in a fixed order: value collection errors, sign conflict, mandatory
		/// check, then either leaf checks or the children's errors, and finally the stored
		/// condition-evaluation errors.
		/// </summary>
		private string GetErrors()
		{
			string result = "";
			try
			{
				// If reading Values or its Error throws, for example when dependent defaults fail
				// to load, only that exception's message is returned and no other checks run.
				result += Values.Error;
			}
			catch (Exception e)
			{
				return e.Message;
			}

			// A comparison sign applies to one value, so a Number or Date with several values and
			// a sign of >, <, >= or <= is an error; for example values {1, 2} with sign > give a
			// message.
			if ((ParameterType == RPrimitiveTypes.Number) || (ParameterType == RPrimitiveTypes.Date))
				if (Values.Count > 1)
				{
					CydaLixParameter SignParam = this.GetSignParameter();
					if (SignParam != null)
					{
						if ((SignParam.Value.ToString() == ">") || (SignParam.Value.ToString() == "<") || (SignParam.Value.ToString() == ">=") || (SignParam.Value.ToString() == "<="))
							result += string.Format("Для параметра '{0}'нельзя задавать более одного значения и знак {1}\n", Name, SignParam.Value);
					}
				}

			if (Mandatory)
			{
				if (IsEnabled)
				{
					// A single null counts as no value; the IsEnabled setter inserts exactly such
					// a null into an empty collection. A disabled mandatory parameter always gets
					// the message.
					if (Values.Count == 0 || (Values.Count == 1 && Values[0] == null))
						result += string.Format("Для обязательного параметра '{0}' не задано значение\n", Name);
				}
				else
					result += string.Format("Для обязательного параметра '{0}' не задано значение\n", Name);
			}
			if ((ChildParameters == null || ChildParameters.Count == 0))
			{
				// Leaf parameters only; for a parameter with children only the children's errors
				// are gathered below.
				if (OnlyOneValue && Values.Count > 1)
					result += string.Format("Для параметра '{0}' допустимо только одно значение\n", Name);

				if (ParameterMetaData != null && ParameterMetaData.UseRange && Values.Count > 0)
				{
					// Only the first value is checked against the bounds; a null first value gives
					// a must-be-defined message instead.
					object res = Values[0];
					if (res != null)
						switch (ParameterMetaData.ParameterType)
						{
							case RPrimitiveTypes.Number:
								{
									Decimal val;
									// Text that does not parse as a decimal skips the bound checks
									// silently. Example: first value 150 with MaxValue 100 appends
									// the exceeds-maximum message.
									if (Decimal.TryParse(res.ToString(), out val))
									{
										if (HasMaxValue && MaxValue != null)
										{
											Type type = MaxValue.GetType();
											// A DBNull bound means no bound; a bound that cannot
											// be converted to decimal is reported as a malformed
											// bound description.
											if (type != typeof(System.DBNull))
											{
												try
												{
													if (val > Convert.ToDecimal(MaxValue))
													{
														result += "Значение параметра " + Name + " = " + val + " больше максимально допустимого-" + MaxValue + "\n";
													}
												}
												catch (Exception x)
												{
													result += "Описание максимального значения параметра " + Name + " задано с ошибкой " + x.Message + "\n";
												}
											}
										}
										if (HasMinValue)
										{
											if (MinValue != null)
											{
												Type type = MinValue.GetType();
												if (type != typeof(System.DBNull))
												{
													try
													{
														if (val < Convert.ToDecimal(MinValue))
														{
															result += "Значение параметра  " + Name + " = " + val + " меньше минимально допустимого-" + MinValue + "\n";
														}
													}
													catch (Exception x)
													{
														result += "Описание минимального значения параметра " + Name + " задано с ошибкой " + x.Message + "\n";
													}
												}
											}
										}
									}
									break;
								}
							case RPrimitiveTypes.Date:
								{
									DateTime val;
									// Same checks for dates; the bound is cast directly to
									// DateTime, so a bound of another type throws
									// InvalidCastException, which is reported as a malformed bound
									// description.
									if (DateTime.TryParse(res.ToString(), out val))
									{
										if (HasMaxValue && MaxValue != null)
										{
											Type type = MaxValue.GetType();
											if (type != typeof(System.DBNull))
											{
												try
												{
													if (val > (DateTime)MaxValue)
													{
														result += "Значение параметра " + Name + " = " + val + " больше максимально допустимого-" + MaxValue + "\n";
													}
												}
												catch (Exception x)
												{
													result += "Описание максимального значения параметра " + Name + " задано с ошибкой " + x.Message + "\n";
												}
											}
										}
										if (HasMinValue)
										{
											if (MinValue != null)
											{
												Type type = MinValue.GetType();
												if (type != typeof(System.DBNull))
												{
													try
													{
														if (val < (DateTime)MinValue)
														{
															result += "Значение параметра " + Name + " = " + val + " меньше минимально допустимого-" + MinValue + "\n";
														}
													}
													catch (Exception x)
													{
														result += "Описание минимального значения параметра " + Name + " задано с ошибкой " + x.Message + "\n";
													}
												}
											}
										}
									}
									break;
								}
						}
					else
						result += "Значение параметра " + Name + " должно быть определено\n";
				}
			}
			else
			{
				if (IsEnabled)
				{
					// Each child's errors are followed by a new line, so an error-free group
					// yields only whitespace, which IsValid still treats as valid.
					foreach (CydaLixParameter childParam in ChildParameters)
					{
						result = result + childParam.GetErrors() + Environment.NewLine;
					}
				}
			}
			// Null condition-error fields concatenate as empty text.
			return result + _hiddenConditionErrors + _mandatoryConditionErrors + _editableConditionErrors;
		}
		string _editableConditionErrors = null;

		/// <summary>
		/// поиск знака у параметра
		/// </summary>
		private CydaLixParameter GetSignParameter()
		{
			// The search runs at most once: _hasFindSign stays true even when nothing was found,
			// so a sign parameter added later is not picked up.
			if (_signParameter == null && !_hasFindSign)
			{
				_hasFindSign = true;
				// The first neighbour whose name starts with this name plus VirtualParameterSign,
				// passed through GetValidName, is taken as the sign.
				string sign = (Name + ParameterExt.VirtualParameterSign).GetValidName();
				foreach (CydaLixParameter item in NeighbourParameters)
				{
					if (item.Name.StartsWith(sign))
					{
						_signParameter = item;
						break;
					}
				}
			}
			return _signParameter;

		}
		CydaLixParameter _signParameter = null;
		private bool _hasFindSign = false;

		/// <summary>
		/// Сообщение об ошибке
		/// </summary>
		public string Error
		{
			get
			{
				return _error;
			}
			set
			{
				// PropertyChanged is raised only when the text actually changes.
				var oldValue = _error != value;
				_error = value;
				if (oldValue)
					this.RaisePropertyChanged(() => Error);
			}
		}
		QUARATOR.Collection.CYDALIXCollection _newPossibleValues = null;
		/// <summary>
		/// Для Acync контролов
		/// </summary>
		internal QUARATOR.Collection.CYDALIXCollection NewPossibleValues
		{
			// Plain storage; nothing in this class reads it.
			get { return _newPossibleValues; }
			set { _newPossibleValues = value; }
		}
		INamedValueCollection _possibleValues = null;
		/// <summary>
		/// Все возможные значения указанного параметра
		/// </summary>
		public INamedValueCollection PossibleValues
		{
			get
			{
				// Loaded lazily; on failure the exception is logged, the cache stays null and the
				// next read tries again. After a successful load Values is announced as changed.
				if (_possibleValues == null)
					try
					{
						_possibleValues = GetPossibleValues(false);
						this.RaisePropertyChanged(() => Values);
					}
					catch (Exception e)
					{
						REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка начитки списка возможных значений параметра \"" + Name + "\"", e), this);
					}
				return _possibleValues;
			}
		}
		public INamedValueCollection AsyncPossibleValues
		{
			get
			{
				// No caching: every read asks the metadata again.
				return GetPossibleValues(false);
			}
		}
		/// <summary>
		/// Все возможные значения указанного параметра
		/// </summary>
		internal INamedValueCollection GetPossibleValues(bool setLoadAllPossibleValues)
		{
			// Passing true also latches LoadAllPossibleValues, which itself clears the cache and
			// raises PossibleValuesChanded.
			if (setLoadAllPossibleValues)
				LoadAllPossibleValues = setLoadAllPossibleValues;

			// Values of the neighbour parameters named in DependsFromParameters_PossibleValues are
			// handed to the metadata together with this parameter.
			ICollection<INamedValue> dependendValues = ParamListToNamedValues(GetDependendsFromParameters_PossibleValues());
			// Reading Values forces this parameter's lazy value initialisation before the metadata
			// is queried.
			RValueCollection vals = Values;
			INamedValueCollection result = ParameterMetaData.GetPossibleValues(this, dependendValues);
			var rsqlresult = result as QUARATOR.Collection.CYDALIXCollection;
			// True when the returned collection is not in the Load state; false makes the
			// IsEnabled setter latch LoadAllPossibleValues when the parameter is enabled.
			if (rsqlresult != null)
				_wosLoadedPossibleValues = (rsqlresult.State != QUARATOR.Collection.RAsyncCollectionState.Load);
			return result;
		}
		bool? _wosLoadedPossibleValues = null;
		/// <summary>
		/// Описание для мин значения
		/// </summary>
		public object MinValue
		{
			get
			{
				// Computed once from the min-dependency values and cached until RaiseMinValue
				// clears the flag.
				if (!_minValueColl)
				{
					ICollection<INamedValue> dependendValues = ParamListToNamedValues(MinDependentFromParameters);
					_minValue = ParameterMetaData.GetMinValue(dependendValues);
					_minValueColl = true;
				}
				return _minValue;

			}
		}
		/// <summary>
		/// Returns null, not an empty collection, when the list is empty. A disabled parameter
		/// contributes an empty collection of its type instead of its current values.
		/// </summary>
		private ICollection<INamedValue> ParamListToNamedValues(IList<CydaLixParameter> paramList)
		{
			NamedValueCollection values = null;
			if (paramList.Count > 0)
			{
				values = new NamedValueCollection();
				foreach (CydaLixParameter sqlParameter in paramList)
				{
					object val;
					if (sqlParameter.IsEnabled)
						val = sqlParameter.Values;
					else
						val = new RValueCollection(sqlParameter.ParameterType);
					var namedValue = new NamedValue(val, sqlParameter.Name);
					values.Add(namedValue);
				}
			}
			return values;
		}
		/// <summary>
		/// Описание для макс значения
		/// </summary>
		public object MaxValue
		{
			get
			{
				// Cached like MinValue and cleared by RaiseMaxValue.
				if (!_maxValueColl)
				{
					ICollection<INamedValue> dependendValues = ParamListToNamedValues(MaxDependentFromParameters);
					_maxValue = ParameterMetaData.GetMaxValue(dependendValues);
					_maxValueColl = true;
				}
				return _maxValue;
			}
		}
		object _minValue;
		bool _minValueColl = false;
		object _maxValue;
		bool _maxValueColl = false;

		/// <summary>
		/// Only sets the flag; the next Values read rebuilds the collection.
		/// </summary>
		internal void ReloadValues()
		{
			_reloadValues = true;
		}
		/// <summary>
		/// Значения параметра
		/// </summary>
		public RValueCollection Values
		{
			get
			{
				// Double-checked locking. A parameter with children always gets a fresh empty
				// collection. A leaf without default dependencies reuses its collection, clears it
				// and refills it from DefaultValues. A leaf with dependencies fills it from
				// GetDefaultValues over the dependency values.
				if (_values == null || _reloadValues)
				{
					lock (SyncObject)
					{
						RValueCollection result = _values;

						if (result == null || _reloadValues)
						{
							// init is true only when no collection existed; EndInit receives its
							// negation, so the first creation and later reloads are told apart.
							bool init = (result == null);
							_reloadValues = false;

							if (ChildParameters.Count > 0)
							{
								{
									result = new RValueCollection(ParameterType);
									result.CollectionChanged += Values_CollectionChanged;
								}

							}
							else if (DefaultDependsFromParameters.Count == 0)
							{
								if (result == null)
								{
									result = new RValueCollection(ParameterType);
									result.OnlyOneValue = OnlyOneValue;
									result.CollectionChanged += Values_CollectionChanged;
								}
								result.BeginInit();
								result.Clear();
								if (ParameterMetaData.DefaultValues != null)
								{
									result.AddRange(ParameterMetaData.DefaultValues);
								}
								result.EndInit(!init);
							}
							else
							{
								try
								{

									ICollection<INamedValue> dependendValues = ParamListToNamedValues(DefaultDependsFromParameters);
									if (result == null)
									{
										result = new RValueCollection(ParameterType);
										result.OnlyOneValue = OnlyOneValue;
										result.CollectionChanged += Values_CollectionChanged;
									}
									result.BeginInit();
									result.Clear();
									result.AddRange(ParameterMetaData.GetDefaultValues(dependendValues));
									result.EndInit(!init);
								}
								catch (Exception ex)
								{
									// Wraps the failure with the exception type name and parameter
									// name, keeping the original as inner exception.
									throw new Exception(ex.GetType() + " Ошибка начитки зависимых значений по умолчанию параметра " + Name + " " + Environment.NewLine + ex.Message, ex);
								}

							}
							// Stored before the enabled flag is set; a leaf is enabled exactly
							// when it ends up with values, and a parent starts disabled until its
							// children report.
							_values = result;
							if (ChildParameters.Count == 0)
							{
								setIsEnabledInternal(result.Count > 0);

							}
							else
							{
								setIsEnabledInternal(false);

							}
						}
					}
				}
				return _values;
			}
			set
			{
				bool sendEvent = false;
				// Null is rejected; use ClearValues or Value = null to empty the parameter.
				if (value == null)
					throw new NullReferenceException();
				// The old collection is unsubscribed so it no longer drives this parameter; only a
				// replacement, not the first assignment, fires a synthetic Reset through
				// Values_CollectionChanged to refresh dependents.
				if (_values != null)
				{
					_values.CollectionChanged -= Values_CollectionChanged;
					_values = null;
					sendEvent = true;
				}
				_values = value;
				_values.OnlyOneValue = OnlyOneValue;
				_values.CollectionChanged += Values_CollectionChanged;
				if (sendEvent)
				{
					Values_CollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
				}

				this.RaisePropertyChanged(() => Values);
				// Enabled state follows the new collection: empty means disabled.
				setIsEnabledInternal(_values.Count > 0);

			}
		}
		bool _reloadValues = false;
		RValueCollection _values = null;
		/// <summary>
		/// Сигнализирует об изменении возможных значений
		/// </summary>
		internal void RaisePossibleValues()
		{
			// Clearing the cache makes the next PossibleValues read reload through
			// GetPossibleValues.
			_possibleValues = null;
			this.RaisePropertyChanged(() => PossibleValues);
			if (PossibleValuesChanded != null)
				PossibleValuesChanded(this, EventArgs.Empty);
		}

		/// <summary>
		/// Сигнализирует об изменении мин значения
		/// </summary>
		internal void RaiseMinValue()
		{
			_minValueColl = false;
			this.RaisePropertyChanged(() => MinValue);
		}
		/// <summary>
		/// Сигнализирует об изменении макс значения
		/// </summary>
		internal void RaiseMaxValue()
		{
			_maxValueColl = false;
			this.RaisePropertyChanged(() => MaxValue);
		}

		internal void RaiseValue()
		{
			// Used for default-dependent parameters: marks values for rebuild from defaults and
			// announces Values and Value.
			_reloadValues = true;
			this.RaisePropertyChanged(() => Values);
			this.RaisePropertyChanged(() => Value);
		}

		string _strVal;
		/// <summary>
		/// Значение параметра
		/// </summary>
		public object Value
		{
			get
			{
				// Returns the first value, or null when empty or when Error carries the
				// System.Exception prefix.
				if (Error == null || !Error.StartsWith("System.Exception"))
					if (Values.Count > 0)
						return Values[0];
					else
						return null;
				else
					return null;
			}
			set
			{
				// Clears Error so the next IsValid recomputes it. Assigning null empties the
				// collection.
				Error = null;
				if (value == null)
				{
					if (Values.Count > 0)
						Values.Clear();
					return;
				}
				if (Values.Count > 0)
				{
					// Compared as text to avoid a needless change; for example a stored 5 and a
					// new "5" leave the collection untouched.
					if (String.Format("{0}", Values[0]) != value.ToString())
					{
						Values.SetOneValue(value);
					}
				}
				else
				{
					Values.Add(value);
				}
			}
		}

		/// <summary>
		/// сделать Values пустым - необходимо при наследовании Value
		/// </summary>
		public void ValuesToNull()
		{
			// Does not empty the collection itself: it marks it for rebuild, so the next read
			// refills it from the defaults.
			_reloadValues = true;
			this.RaisePropertyChanged(() => Value);
			this.RaisePropertyChanged(() => Values);
		}

		/// <summary>
		/// Очищает значения параметраов включая встроенные
		/// </summary>
		public void ClearValues()
		{
			// The BeginInit/EndInit pair wraps the clearing, and child parameters are cleared
			// recursively inside it.
			Values.BeginInit();
			Values.Clear();
			if (_сhildParameters != null)
			{
				foreach (var item in _сhildParameters)
				{
					item.ClearValues();
				}
			}
			Values.EndInit(true);
		}

		bool _is_Enabled; 
		/// <summary>
		/// Wrapper over the backing field, used by the getter, setter and setIsEnabledInternal.
		/// </summary>
		bool _isEnabled
		{
			get 
			{
				return _is_Enabled;
			}

			set
			{
				_is_Enabled = value;
			}
		}
		/// <summary>
		/// Разрешает установку углового маркера
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				// Sign parameters always report enabled, whatever was stored.
				if (_isSign)
					return true;
				return _isEnabled;
			}
			set
			{
				// No-op when unchanged. Enabling an empty parameter inserts a null placeholder so
				// it has one value, which the mandatory check still treats as unset.
				if (_isEnabled == value)
					return;
				_isEnabled = value;
				if (value && Values.Count == 0)
				{
					Values.Add(null);
				}
				// Slaves are switched to the same state through their public setter, so their own
				// notifications run too.
				foreach (CydaLixParameter item in SlaveParameters)
				{
					item.IsEnabled = _isEnabled;
				}
				if (value == true)
				{
					// If the last possible-value load was still in progress, enabling asks for all
					// possible values.
					if (_wosLoadedPossibleValues == false)
						LoadAllPossibleValues = true;
				}
				RaiseValues();
				this.RaisePropertyChanged(() => IsEnabled);
				RaiseValueChanged();
			}
		}

		/// <summary>
		/// Внутреннее изменение isEnabled - без всяких уведомлений
		/// </summary>
		/// <param name="isEnabled"></param>
		internal void setIsEnabledInternal(bool isEnabled)
		{
			// Slaves are updated first, recursively. Only the IsEnabled property change is raised;
			// ValueChanged and RaiseValues are not.
			foreach (CydaLixParameter item in SlaveParameters)
			{
				item.setIsEnabledInternal(isEnabled);
			}
			_isEnabled = isEnabled;
			this.RaisePropertyChanged(() => IsEnabled);
		}

		internal void SetIsEnabled()
		{
			// Reads the backing field directly, so for a leaf the values must already be
			// initialised. A group is enabled when HasEnabledChaildParam finds an active child.
			if (ChildParameters == null || ChildParameters.Count == 0)
			{
				setIsEnabledInternal(_values.Count > 0);

			}
			else
			{
				bool hasEnaled = HasEnabledChaildParam(this);
				setIsEnabledInternal(hasEnaled);
			}
		}
		bool _oldEnabled;
		string _old_val;
		/// <summary>
		/// A child counts only if it is enabled, editable, visible and not a sign; one such child
		/// is enough.
		/// </summary>
		internal static bool HasEnabledChaildParam(CydaLixParameter param)
		{
			bool hasEnabled = false;
			foreach (CydaLixParameter childPar in param.ChildParameters)
			{
				if (childPar.IsEnabled && childPar.Editable && childPar.Visible && !childPar.IsSign)
				{
					hasEnabled = true;
					break;
				}
			}
			return hasEnabled;
		}


		#endregion SqlParameter

		#region IName

		/// <summary>
		/// Колекция значений для фильтрации выпадающего списка по тегам
		/// </summary>
		internal List<FilterValue> FilterValueList = new List<FilterValue>();
		/// <summary>
		/// One tag filter on the possible-value items: FieldName is a property path on each item,
		/// Condition the operator and ValueList the values to compare. Error is set once the
		/// property is not found so the filter is skipped afterwards.
		/// </summary>
		internal class FilterValue
		{
			internal string ParamName = null;
			internal string FieldName = null;
			internal string Condition = null;
			internal List<object> ValueList = null;
			internal bool Error = false;

			internal FilterValue(string paramName, string fieldName, string condition, List<object> valueList)
			{
				ParamName = paramName;
				FieldName = fieldName;
				Condition = condition;
				ValueList = valueList;
			}
		}
		#endregion IName



		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="metaData">Определение параметра</param>
		public CydaLixParameter(IParameterMetaData metaData)
		{
			SetMetaData(metaData);
		}
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="metaData">Определение параметра</param>
		public CydaLixParameter(IParameterMetaData metaData, CydaLixQuery query)
		{
			SetSqlQuery(query);
			SetMetaData(metaData);
		}
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="metaData">Определение параметра</param>
		public CydaLixParameter(IParameterMetaData metaData, CydaLixQuery query, CydaLixParameter parentParameter)
		{
			m_ParentParameter = parentParameter;
			SetSqlQuery(query);
			SetMetaData(metaData);
		}
		#region Methods

		/// <summary>
		/// Инициирует событие ValueChanged
		/// </summary>
		private void RaiseValueChanged()
		{
			if (IsEventsInitialized)
			{
				EventHandler eh = (EventHandler)Events[EVENT_VALUE_CHANGED];
				if (eh != null)
					eh(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Устанавливает значение для условия фильтра выпадающего списка (по тегам)
		/// </summary>
		/// <param name="paramName">Параметр запроса</param>
		internal bool SetFilterValue(string paramName, string fieldName, string condition, List<object> valueList)
		{
			// Replaces any filters registered for the same paramName; always returns true.
			RemoveFilterValue(paramName);
			FilterValueList.Add(new FilterValue(paramName, fieldName, condition, valueList));
			return true;
		}
		/// <summary>
		/// Удаляет значение для условия фильтра выпадающего списка (по тегам)
		/// </summary>
		/// <param name="paramName">Параметр запроса</param>
		internal bool RemoveFilterValue(string paramName)
		{
			// Matches are collected first and removed afterwards, so FilterValueList is not
			// changed while enumerated. Returns whether anything was removed.
			List<FilterValue> valueList = new List<FilterValue>();
			foreach (var item in FilterValueList)
			{
				if (item.ParamName == paramName)
				{
					valueList.Add(item);
				}
			}
			foreach (var item in valueList)
			{
				FilterValueList.Remove(item);
			}
			if (valueList.Count > 0)
				return true;
			else
				return false;
		}
		/// <summary>
		/// All filters must pass (AND); within one filter any value of ValueList may match (OR). A
		/// filter whose item property is null passes, and an empty FilterValueList accepts every
		/// item.
		/// </summary>
		private bool FilterPossValues(object par)
		{
			bool equal = false;
			Type propertyType;
			foreach (CydaLixParameter.FilterValue col in FilterValueList)
			{
				if (col.Error)
					continue;
				propertyType = null;
				object targetPropertyValue = ObjectHelper.GetSubItem(par, (col.FieldName.Trim()), out propertyType);
				if (propertyType == null)
				{
					col.Error = true;
					REnvironment.Current.Protocol.PutExceptionMessage(new Exception(String.Format("Не найдено свойство '{0}' в возможных значениях праметра '{1}'", col.FieldName, this.Name)));
				}
				if (targetPropertyValue != null)
				{
					equal = false;
					foreach (object value in col.ValueList)
					{
						if (value == null)
							continue;
						switch (col.Condition.Trim().ToUpper())
						{
							case "":
							case "LIKE":
								// For LIKE and an empty condition the pattern is built from the
								// item's property value, not from the filter value. Regex.Escape
								// escapes ? * and the dot, which are then turned into wildcards,
								// while % becomes .*. The match is unanchored: property "A?C"
								// gives pattern "A.C", which matches value "xABCx".
								string pattern = Regex.Escape(targetPropertyValue.ToString());
								pattern = pattern.Replace("\\?", ".").Replace("\\*", ".*").Replace("%", ".*").Replace("\\.", ".");
								if (!Regex.IsMatch(value.ToString(), pattern))
									continue;
								equal = true;
								break;
							case "=":
								// Strings support only =. For numbers and dates the item value is
								// on the left: with < an item value 3 and filter value 5 match
								// because 3 < 5. An unknown condition never matches.
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.String) && (targetPropertyValue.ToString() == value.ToString()))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) && (Convert.ToDecimal(targetPropertyValue) == Convert.ToDecimal(value)))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) && (Convert.ToDateTime(targetPropertyValue) == Convert.ToDateTime(value)))
									equal = true;
								break;
							case "<":
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) && (Convert.ToDecimal(targetPropertyValue) < Convert.ToDecimal(value)))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) && (Convert.ToDateTime(targetPropertyValue) < Convert.ToDateTime(value)))
									equal = true;
								break;
							case "<=":
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) && (Convert.ToDecimal(targetPropertyValue) <= Convert.ToDecimal(value)))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) && (Convert.ToDateTime(targetPropertyValue) <= Convert.ToDateTime(value)))
									equal = true;
								break;
							case ">":
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) && (Convert.ToDecimal(targetPropertyValue) > Convert.ToDecimal(value)))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) && (Convert.ToDateTime(targetPropertyValue) > Convert.ToDateTime(value)))
									equal = true;
								break;
							case ">=":
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) && (Convert.ToDecimal(targetPropertyValue) >= Convert.ToDecimal(value)))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) && (Convert.ToDateTime(targetPropertyValue) >= Convert.ToDateTime(value)))
									equal = true;
								break;
							case "<>":
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Number) && (Convert.ToDecimal(targetPropertyValue) != Convert.ToDecimal(value)))
									equal = true;
								if ((this.ParameterMetaData.ParameterType == RPrimitiveTypes.Date) && (Convert.ToDateTime(targetPropertyValue) != Convert.ToDateTime(value)))
									equal = true;
								break;
						}

					}
					if (!equal)
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Ignores the argument and returns the possible values of the type domain.
		/// </summary>
		public ICollection<INamedValue> GetPossibleValues(ICollection<INamedValue> parameters)
		{
			return Domain.PossibleValues;
		}

		/// <summary>
		/// Missing or failing neighbour lookups are swallowed, so those dependencies are simply
		/// left out.
		/// </summary>
		private CydaLixParameterCollection GetDependendsFromParameters_PossibleValues()
		{
			var result = new CydaLixParameterCollection();
			IParameterMetaDataCollection tempParams = ParameterMetaData.DependsFromParameters_PossibleValues;
			if (tempParams != null)
				foreach (IParameterMetaData paramterMetaData in tempParams)
				{
					try
					{
						CydaLixParameter SelParam = NeighbourParameters[paramterMetaData.Name];
						result.Add(SelParam);
					}
					catch (Exception)
					{
					}
				}
			return result;
		}

		/// <summary>
		/// Null metadata throws. The sign role is applied, and child parameters are built
		/// recursively with this parameter as parent and the current SqlQuery, which is why
		/// constructors call SetSqlQuery first.
		/// </summary>
		private void SetMetaData(IParameterMetaData parameterMetaData)
		{
			if (parameterMetaData == null)
			{
				throw new NullReferenceException();
			}
			_parameterMetaData = parameterMetaData;
			this.IsSign = (parameterMetaData.Role == CydaLixParameterRole.Sign);


			//заполняем все параметрами из метаданных
			if ((parameterMetaData != null) && (parameterMetaData.ChildParameters != null))
				if (parameterMetaData.ChildParameters.Count > 0)
					foreach (IParameterMetaData paramMD in parameterMetaData.ChildParameters)
					{
						ChildParameters.Add(new CydaLixParameter(paramMD, SqlQuery, this));
					}
			// The hidden override starts from the metadata flag.
			_hidden = parameterMetaData.Hidden;
		}
		/// <summary>
		/// Устанавливает родительский запрос
		/// </summary>
		/// <param name="sqlQuery"></param>
		internal void SetSqlQuery(CydaLixQuery sqlQuery)
		{
			// Only stores the reference; children created earlier and the cached relation lists
			// keep what they resolved before.
			m_SqlQuery = sqlQuery;
		}

		/// <summary>
		/// вызывается при изменении значений
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Values_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Recomputes the enabled state from the count, pushes the change to related
			// parameters, then announces IsValid, Value and ValueChanged.
			setIsEnabledInternal(Values.Count > 0);
			RaiseValues();
			this.RaisePropertyChanged(() => IsValid);
			this.RaisePropertyChanged(() => Value);
			RaiseValueChanged();
		}
		bool _raising = false;
		private void RaiseValues()
		{
			// Reentrancy guard: notifications that loop back into this parameter while it is
			// raising return at once.
			if (_raising)
				return;

			_raising = true;
			// A single-value parameter that has a value latches loading all possible values unless
			// loading is deferred to activation.
			if (Values.Count > 0 && OnlyOneValue)
				if (!LateLoadPossibleValues)
					if (!LoadAllPossibleValues)
						LoadAllPossibleValues = true;

			foreach (CydaLixParameter parameter in DependentParameters)
			{
				// Parameters flagged FackDependend are skipped, and self-dependence is ignored.
				if (!parameter.FackDependend && !parameter.Equals(this))
				{
					parameter.RaisePossibleValues();
				}
			}
			foreach (CydaLixParameter parameter in MaxDependentParameters)
			{
				if (!parameter.FackDependend)
				{
					parameter.RaiseMaxValue();
				}
			}
			foreach (CydaLixParameter parameter in MinDependentParameters)
			{
				if (!parameter.FackDependend)
				{
					parameter.RaiseMinValue();
				}
			}

			foreach (CydaLixParameter parameter in DefaultDependentParameters)
			{
				if (!parameter.FackDependend)
				{
					parameter.RaiseValue();
				}
			}

			foreach (CydaLixParameter parameter in SlaveParameters)
			{
				// Slaves receive this parameter's values as text and raise their own ValueChanged.
				parameter.Values.ValuesStr = Values.ToString();
				parameter.RaiseValueChanged();
			}

			_raising = false;
		}
		public override string ToString()
		{
			// Caption is preferred over Name. Example: one value 5 gives "Caption Value=5
			// en=True"; three values give "Caption Values.Count=3 en=...".
			string caption = Name;
			string value = string.Empty;
			if (!string.IsNullOrEmpty(Caption))
				caption = Caption;
			if (Values.Count == 1)
				value = " Value=" + Values[0];
			if (Values.Count > 1)
				value = " Values.Count=" + Values.Count;
			return caption + value + " en=" + IsEnabled;
		}

		#endregion Methods



		#region INamedValueDescription

		/// <summary>
		/// Обеспечивает совместимость типов - могут ли значения этого типа принимать значения указанного типа
		/// </summary>
		/// <param name="namedValueDescription"></param>
		/// <returns></returns>		
		public bool IsComparableWith(INamedValueDescription namedValueDescription)
		{
			// Compatibility is decided by the two domains.
			return Domain.IsComparableWith(namedValueDescription.Domain);
		}
		#endregion INamedValueDescription
		#region Read-only helper properties

		CydaLixParameterCollection NeighbourParameters
		{
			// Siblings: query-level parameters for a top-level parameter, otherwise the parent's
			// children. Sign lookup and possible-value dependencies search here.
			get
			{
				if (ParentParameter == null)
					return SqlQuery.Parameters;
				else
					return ParentParameter.ChildParameters;
			}
		}

		public string GetFullPath()
		{
			return CydaLixParameter.GetFullPath(this);
		}

		public static string GetFullPath(CydaLixParameter param)
		{
			// Dotted path from the root, each name passed through GetValidName: parent A with
			// child B gives "A.B"; a root gives just its name because the null prefix concatenates
			// as empty.
			string path = null;
			if (param.ParentParameter != null)
				path = param.ParentParameter.GetFullPath() + '.';
			return path + param.Name.GetValidName();
		}


		#endregion Read-only helper properties
	}
}
