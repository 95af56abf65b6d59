using System;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.Card;
using QUARATOR.Business.Core;
using QUARATOR.Core.Metadata.Reflection;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel.Design.Serialization;
using QUARATOR.Core.Validation;
using QUARATOR.Core.Collections;
using QUARATOR.Business.Client;
using QUARATOR.BankTopology;
using QUARATOR.Agree;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Класс - изменяемый параметр рассматриваемой карточной транзакции
  /// </summary>
  public partial class RCardTransactionChangeableParameter : RBaseObject
  {

    /// <summary>
    /// Each value pair is held in three typed forms (number, string, date); nothing in this class
    /// ties them together or checks that only one form is set.
    /// </summary>
    private Decimal? nOldValue = null;
    private Decimal? nNewValue = null;
    private String sOldValue = null;
    private String sNewValue = null;
    private DateTime? dOldValue = null;
    private DateTime? dNewValue = null;
    private INamedValueCollection possibleValues;
    private Boolean hasPossibleValues = false;
    /// <summary>
    /// Stored behind the lower-case property "attr", whose setter raises change notices for
    /// PossibleValues and DisplayName as well.
    /// </summary>
    private IAttribute _attr = null;
    private Boolean isFilled = false;
    private String displayName = null;
    private int? fractionPart = null;
    private Boolean saveInMinimalUnit = false;


    #region Public Constructors

    /// <summary>
    /// Метод - конструктор для создания  экземпляра объекта RCardTransactionChangeableParameter
    /// </summary>
    /// <param name="attr">Корень дерева типов, который необходимо отразить</param>
    /// <param name="displayName">Отображаемое имя параметра</param>
    /// <param name="hasPossibleValues">
    /// Флаг, который показывает, может ли параметр иметь несколько возможных значений.
    /// </param>
    public RCardTransactionChangeableParameter(IAttribute attr, String displayName, Boolean hasPossibleValues)
    {
      // Assigning through the property rather than the field, so listeners are notified; attr must
      // not be null when displayName is empty, because the fallback below reads attr.Name.
      this.attr = attr;
      this.HasPossibleValues = hasPossibleValues;
      // An empty or null display name falls back to the attribute name, so DisplayName is never
      // left empty when the attribute has a name.
      if (!String.IsNullOrEmpty(displayName))
      {
        DisplayName = displayName;
      }
      else
      {
        DisplayName = attr.Name;
      }
    }
    #endregion Public Constructors

    #region Public Properties

    /// <summary>
    /// Свойство - число - старое значение
    /// </summary>
    public Decimal? NumberOldValue
    {
      get { return this.nOldValue; }
      set
      {
        this.nOldValue = value;
        base.RaisePropertyChanged(() => NumberOldValue);
      }
    }

    /// <summary>
    /// Свойство - число - новое значение
    /// </summary>
    public Decimal? NumberNewValue
    {
      get { return this.nNewValue; }
      set
      {
        this.nNewValue = value;
        base.RaisePropertyChanged(() => NumberNewValue);
      }
    }

    /// <summary>
    /// Свойство - строка - старое значение
    /// </summary>
    public String StringOldValue
    {
      get { return this.sOldValue; }
      set
      {
        this.sOldValue = value;
        base.RaisePropertyChanged(() => StringOldValue);
      }
    }

    /// <summary>
    /// Свойство - строка - новое значение
    /// </summary>
    public String StringNewValue
    {
      get { return this.sNewValue; }
      set
      {
        this.sNewValue = value;
        base.RaisePropertyChanged(() => StringNewValue);
      }
    }

    /// <summary>
    /// Свойство - дата - старое значение
    /// </summary>
    public DateTime? DateOldValue
    {
      get { return this.dOldValue; }
      set
      {
        this.dOldValue = value;
        base.RaisePropertyChanged(() => DateOldValue);
      }
    }

    /// <summary>
    /// Свойство - дата - новое значение
    /// </summary>
    public DateTime? DateNewValue
    {
      get { return this.dNewValue; }
      set
      {
        this.dNewValue = value;
        base.RaisePropertyChanged(() => DateNewValue);
      }
    }

    /// <summary>
    /// Свойство - отображаемое имя параметра
    /// </summary>
    public String DisplayName
    {
      get { return this.displayName; }
      set
      {
        this.displayName = value;
        base.RaisePropertyChanged(() => DisplayName);
      }
    }

    /// <summary>
    /// Свойство - флаг, который указывает, что параметр может иметь значения
    /// </summary>
    public Boolean HasPossibleValues
    {
      get { return this.hasPossibleValues; }
      set
      {
        this.hasPossibleValues = value;
        base.RaisePropertyChanged(() => HasPossibleValues);
      }
    }

    /// <summary>
    /// Свойство - корень дерева типов параметра
    /// </summary>
    public IAttribute attr
    {
      get { return this._attr; }
      set
      {
        this._attr = value;
        base.RaisePropertyChanged(() => attr);
        // PossibleValues and DisplayName are announced together with attr because they are shown
        // from the attribute; DisplayName's stored text does not change here.
        base.RaisePropertyChanged(() => PossibleValues);
        base.RaisePropertyChanged(() => DisplayName);
      }
    }

    /// <summary>
    /// Свойство - флаг, который показывает, присутствует ли данный параметр
    /// в наборе входных параметров
    /// </summary>
    public Boolean IsFilled
    {
      // Set from outside; the parameter itself never changes it.
      get { return this.isFilled; }
      set
      {
        this.isFilled = value;
        base.RaisePropertyChanged(() => IsFilled);
      }
    }

    /// <summary>
    /// Свойство - количество знаков после запятой у числового значения
    /// </summary>
    public int? FractionPart
    {
      // Null means the digit count is not set; nothing in this class applies it to the numeric
      // values.
      get { return this.fractionPart; }
      set
      {
        this.fractionPart = value;
        base.RaisePropertyChanged(() => FractionPart);
      }
    }

    /// <summary>
    /// Свойство - флаг - необходимо ли сохранять параметр в минимальных денежных единицах
    /// (в копейках, центах и т.п.)
    /// </summary>
    public Boolean SaveInMinimalUnit
    {
      // When true the amount is meant to be stored in minor units, e.g. 12.34 with FractionPart 2
      // becomes 1234; this class only holds the flag.
      get { return this.saveInMinimalUnit; }
      set
      {
        this.saveInMinimalUnit = value;
        base.RaisePropertyChanged(() => SaveInMinimalUnit);
      }
    }
    #endregion Public Properties
  }
}
