namespace QUARATOR.Business.TypeManager.Report
{
	using System.Collections;
	using System.Collections.Generic;

	using QUARATOR.Business.Core;
	using QUARATOR.Core;

	///<summary>
	///Параметр отчета
	///</summary>

	public interface IParameterMetaData : IName, IHavePossibleValues
	{
		/// <summary>
		/// Text shown to the user for this parameter; Name stays the key used for lookups and SQL
		/// binding.
		/// </summary>
		string Caption
		{
			get;
		}

		RPrimitiveTypes ParameterType
		{
			get;
		}

		bool Hidden
		{
			get;
		}

		/// <summary>
		/// Visibility can depend on the current values of the other parameters, so re-evaluate it
		/// whenever the list changes rather than caching it.
		/// </summary>
		bool GetVisibility(IList<ICheckedNamedValue> list);

		bool Mandatory
		{
			get;
		}

		/// <summary>
		/// Dynamic counterpart of Mandatory, evaluated against the current parameter values;
		/// MandatoryCondition holds the expression text.
		/// </summary>
		bool IsMandatory(IList<ICheckedNamedValue> parameters);

		string MandatoryCondition
		{
			get;
		}

		/// <summary>
		/// Evaluated against the current parameter values in the same way as IsMandatory;
		/// EditableCondition holds the expression text.
		/// </summary>
		bool IsEditable(IList<ICheckedNamedValue> parameters);

		string EditableCondition
		{
			get;
		}

		string Mask
		{
			get;
		}

		/// <summary>
		/// Marks how the value is used in the query (object ID, type ID, sign, group); None means a
		/// plain value.
		/// </summary>
		CydaLixParameterRole Role
		{
			get;
		}

		/// <summary>
		/// Nested parameters that receive this parameter's selected value through
		/// SetConstantForChaildParameters.
		/// </summary>
		IParameterMetaDataCollection ChildParameters
		{
			get;
		}

		/// <summary>
		/// When true, the parameter accepts a single value instead of a set of values.
		/// </summary>
		bool OnlyOneValue
		{
			get;
		}

		/// <summary>
		/// Gates GetMaxValue; when false, there is no upper bound to request.
		/// </summary>
		bool HasMaxValue
		{
			get;
		}

		/// <summary>
		/// Gates GetMinValue; when false, there is no lower bound to request.
		/// </summary>
		bool HasMinValue
		{
			get;
		}

		/// <summary>
		/// Whether possible values fetched for this parameter may be reused instead of being
		/// queried again.
		/// </summary>
		bool IsCacheable
		{
			get;
		}

		IParameterMetaDataCollection DefaultDependentParameters
		{
			get;
		}

		/// <summary>
		/// параметры зависимые от текущего, при смене каждого из них появляется возможность изменить значения по умолчанию 
		/// </summary>
		IParameterMetaDataCollection DefaultDependsFromParameters
		{
			get;
		}

		/// <summary>
		/// Получает или задает параметры, чьи значения зависят от текущего.
		/// При смене этих параметров обновляются возможные значении для текущего.
		/// Выборка значений опирается на мастер параметр и на значение в нем.
		/// Если параметр не задан или не задано его значение, запроса на получение значений для текущего параметра не происходит, так как не с чем сравнивать.
		/// </summary>
		IParameterMetaDataCollection DependentParametersPossibleValues
		{
			get;
		}

		/// <summary>
		/// параметры от которых зависит текущий, при смене каждого из них запрашиваются опции тек. параметра 
		/// </summary>
		IParameterMetaDataCollection DependsFromParameters_PossibleValues
		{
			get;
		}

		/// <summary>
		///Получает набор параметров, которые ведомы данным параметром выборки возможных значений
		/// </summary>
		IParameterMetaDataCollection SlaveParametersCollection
		{
			get;
		}

		/// <summary>
		/// Установка выбранного параметра в качестве контекста для вложенной выборки
		/// </summary>
		void SetConstantForChaildParameters(IsqlParameter sqlParameter);

		/// <summary>
		/// Признак необходимости задавать диапазон
		/// </summary>
		bool UseRange
		{
			get;
		}

		/// <summary>
		/// Коллекция ведомых для минимума параметров
		/// </summary>
		IParameterMetaDataCollection MinDependentParameters
		{
			get;
		}

		/// <summary>
		/// Коллекция ведущих для минимума параметров
		/// </summary>
		IParameterMetaDataCollection MinDependentFromParameters
		{
			get;
		}

		/// <summary>
		/// Коллекция ведомых для максимума параметров
		/// </summary>
		IParameterMetaDataCollection MaxDependentParameters
		{
			get;
		}

		/// <summary>
		/// Коллекция ведущих для максимума параметров
		/// </summary>
		IParameterMetaDataCollection MaxDependentFromParameters
		{
			get;
		}

		/// <summary>
		/// Значения по умолчанию
		/// </summary>
		ICollection<object> DefaultValues
		{
			get;
		}

		/// <summary>
		/// Возвращает значения по умолчанию, заданные в xml в виде Sql
		/// </summary>
		ICollection<object> GetDefaultValues(ICollection<INamedValue> parameters);

		/// <summary>
		/// Возвращает минимальное значение, заданное в xml в виде Sql
		/// </summary>
		object GetMinValue(ICollection<INamedValue> parameters);

		/// <summary>
		/// Возвращает максимальное значение, заданное в xml в виде Sql
		/// </summary>
		object GetMaxValue(ICollection<INamedValue> parameters);

		/// <summary>
		/// подготовка и выполнение запроса для выборки возможных значений параметра
		/// </summary>
		INamedValueCollection GetPossibleValues(object context, ICollection<INamedValue> parameters);
	}

	/// <summary>
	/// Collection of parameters that is also addressable by parameter name.
	/// </summary>
	public interface IParameterMetaDataCollection: ICollection<IParameterMetaData>
	{
		/// <summary>
		/// Lookup by Name of IParameterMetaData; the string must match the parameter's Name.
		/// </summary>
		IParameterMetaData this[string paramName]
		{
			get;
		}
	}
}
