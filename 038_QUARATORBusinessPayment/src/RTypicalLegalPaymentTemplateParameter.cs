/*
 * Represents one parameter entry of a typical legal-payment template. It links the template to a
 * payment parameter and holds that parameter's stored settings: a packed flag word, grouping and
 * subtotal switches, sort and sequence numbers, and barcode and QR-code positions. Private decimal
 * and string properties hold the stored form, and public bool, nullable and typed properties
 * convert to and from them, raising change notifications so dependent properties refresh. The
 * linked parameter is loaded on demand from its stored ID, and dependency information comes from
 * the owning template's dependency map. The barcode and QR settings drive value extraction from
 * scanned data, and VirtCheckValue validates them property by property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.DataTypes;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Business.Payment
{
  /// <summary>
  /// Класс, хранящий информацию о параметре продукта
  /// </summary>
  [RSavedProcedure("Legal_Payment.Templates_ParameterSave", CallLoad = false, ThisOnly = true)]
  [RDeleteProcedure("Legal_Payment.Templates_ParameterDelete", ThisOnly = true)]
  public class RTypicalLegalPaymentTemplateParameter : RBaseObject, ITypicalLegalPaymentTemplateParameter
  {
    #region Данные, хранимые в БД

    /// <summary>
    /// Cached result of IsDependOnOwner; null means it has not yet been computed from the
    /// template's dependency map, and the setter can override it.
    /// </summary>
    Nullable<bool> objDependOnOwner = null;

    /// <summary>
    /// Stored grouping switch; IsGrouping treats any nonzero value as true and writes only 1 or 0.
    /// </summary>
    private decimal nGRUP;

    /// <summary>
    /// nPRFL is the stored flag word and enumFlags is its typed copy; the Flags setter rebuilds
    /// enumFlags from nPRFL, and each bool flag setter writes enumFlags back into nPRFL, so the two
    /// must always change together.
    /// </summary>
    private decimal nPRFL = 0;
    private RLegalPaymentTemplatePropertiesFlags enumFlags;

    private Nullable<decimal> nSort;

    private RTypicalLegalPaymentTemplate objTypicalLegalPaymentTemplate;

    /// <summary>
    /// ID of the linked payment parameter, used by the TypicalLegalPaymentParameter getter to load
    /// the object on demand.
    /// </summary>
    private Nullable<decimal> nPAID = default(Nullable<decimal>);
    private string sCODE = default(string);

    /// <summary>
    /// Set after the first attempt to load the parameter by PAID, whether it succeeded or hit
    /// RDBNotFoundException, so the getter does not query again.
    /// </summary>
    private bool tryLoadPAID = false;
    private RTypicalLegalPaymentParameter objTypicalLegalPaymentParameter;
    /// <summary>
    /// Built on the first read of DependencyListValueParameters and reused afterwards.
    /// </summary>
    private List<RTypicalLegalPaymentParameter> objDependencyListValueParameters;

    private decimal nSWOD = 0;
    private Nullable<decimal> nSequenceNumber;

    /// <summary>
    /// sBARC holds the stored barcode spec as "position^length" or "position^delimiter"; the three
    /// fields below are its parsed parts, kept in step by the BARC setter and MakeBARC.
    /// </summary>
    private string sBARC = default(string);
    private Nullable<decimal> barCodePosition = default(Nullable<decimal>);
    private Nullable<decimal> barCodeLength = default(Nullable<decimal>);
    private string barCodeDelimeter = default(string);

    private string qRCodeName = default(string);

    #endregion

    #region Конструкторы

    /// <summary>
    /// The parameterless constructor passes false to the base constructor, while the other one
    /// passes the caller's flag.
    /// </summary>
    public RTypicalLegalPaymentTemplateParameter()
      : base(false)
    {
      Initialization();
    }

    public RTypicalLegalPaymentTemplateParameter(bool bNew) : base(bNew)
    {
      Initialization();
    }

    /// <summary>
    /// Marks the object as new and assigns the template and parameter fields directly, so unlike
    /// the TypicalLegalPaymentParameter setter it leaves PAID and CODE as they are and raises no
    /// change notifications.
    /// </summary>
    public void Create(RTypicalLegalPaymentTemplate p_objTypicalLegalPaymentTemplate, RTypicalLegalPaymentParameter p_objTypicalLegalPaymentParameter)
    {
      New = true;
      objTypicalLegalPaymentTemplate = p_objTypicalLegalPaymentTemplate;
      this.objTypicalLegalPaymentParameter = p_objTypicalLegalPaymentParameter;
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    private void Initialization()
    {
      IsEditMode = false;
    }


    #endregion

    #region Группировать

    /// <summary>
    /// Группировать
    /// </summary>
    [RSavedProperty("n61grup", "p_bGRUP")]
    private decimal GRUP
    {
      get
      {
        base.CheckLoad();
        return nGRUP;
      }
      set
      {
        // Only IsGrouping is notified, since that is the public view of this value.
        nGRUP = value;
        NotifyPropertyChanged("IsGrouping");
      }
    }
    #endregion

    #region Флаги
    /// <summary>
    /// Массив флагов
    /// </summary>
    [RSavedProperty("n61prfl", "p_nPRFL")]
    private decimal Flags
    {
      get
      {
        base.CheckLoad();
        return nPRFL;
      }
      set
      {
        nPRFL = value;
        // The decimal is cast to uint to rebuild enumFlags; the fractional part is truncated, and
        // a value outside the uint range throws OverflowException. Every property derived from the
        // flag word, Role included, is then notified.
        enumFlags = (RLegalPaymentTemplatePropertiesFlags)((uint)nPRFL);
        NotifyPropertyChanged("IsStatic");
        NotifyPropertyChanged("IsUsingInConductRule");
        NotifyPropertyChanged("IsNotRequired");
        NotifyPropertyChanged(() => IsPrintOnCheck);
        NotifyPropertyChanged("Role");
        NotifyPropertyChanged(() => IsPossiblyCardNumber);
        NotifyPropertyChanged(() => IsHidden);
        NotifyPropertyChanged(() => IsReadOnly);
      }
    }

    /// <summary>
    /// Статический
    /// </summary>
    public bool IsStatic
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.Static);
      }
      set
      {
        // Each flag setter sets or clears one bit in enumFlags and writes the whole word back into
        // nPRFL, leaving every other bit, including the Role bits, unchanged.
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.Static);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.Static);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged("IsStatic");
      }
    }

    /// <summary>
    /// Используется в правилах проведений
    /// </summary>
    public bool IsUsingInConductRule
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.UsingInConductRule);
      }
      set
      {
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.UsingInConductRule);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.UsingInConductRule);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged("IsUsingInConductRule");
      }
    }

    /// <summary>
    /// Не требуется
    /// </summary>
    /// 
    public bool IsNotRequired
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.NotRequired);
      }
      set
      {
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.NotRequired);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.NotRequired);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged("IsNotRequired");
      }
    }

    /// <summary>
    /// Выводить в чек (позже статистику)
    /// </summary>
    public bool IsPrintOnCheck
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.PrintOnCheck);
      }
      set
      {
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.PrintOnCheck);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.PrintOnCheck);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged(() => IsPrintOnCheck);
      }
    }

    /// <summary>
    /// Группировать
    /// </summary>
    public bool IsGrouping
    {
      get
      {
        base.CheckLoad();
        // Reads the field rather than GRUP, so any nonzero stored value counts as grouping.
        if (nGRUP != 0)
          return true;
        return false;
      }
      set
      {
        // Writes only 1 or 0, so a stored value such as 2 becomes 1 after a round trip through
        // this setter.
        nGRUP = value ? 1 : 0;
        RaisePropertyChanged(() => IsGrouping);
      }
    }

    /// <summary>
    /// Возможно номер карты
    /// </summary>
    public bool IsPossiblyCardNumber
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.PossiblyCardNumber);
      }
      set
      {
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.PossiblyCardNumber);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.PossiblyCardNumber);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged(() => IsPossiblyCardNumber);
      }
    }

    /// <summary>
    /// Скрытый
    /// </summary>
    public bool IsHidden
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.IsHidden);
      }
      set
      {
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.IsHidden);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.IsHidden);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged(() => IsHidden);
      }
    }

    /// <summary>
    /// Только для чтения
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        base.CheckLoad();
        return BitUtility.BitGet(enumFlags, RLegalPaymentTemplatePropertiesFlags.IsReadOnly);
      }
      set
      {
        if (value)
          enumFlags = BitUtility.BitSet(enumFlags, RLegalPaymentTemplatePropertiesFlags.IsReadOnly);
        else
          enumFlags = BitUtility.BitClear(enumFlags, RLegalPaymentTemplatePropertiesFlags.IsReadOnly);
        nPRFL = (decimal)((uint)enumFlags);
        NotifyPropertyChanged(() => IsReadOnly);
      }
    }

    #endregion

    #region Порядок сортировки

    /// <summary>
    /// Порядок сортировки
    /// </summary>
    [RSavedProperty("n61sort", "p_nSORT")]
    public Nullable<decimal> SortOrder
    {
      get
      {
        base.CheckLoad();
        return nSort;
      }
      set
      {
        nSort = value;
        this.NotifyPropertyChanged("SortOrder");
      }
    }
    #endregion

    #region Типовой документ на продукт
    /// <summary>
    /// Типовой документ на продукт
    /// </summary>
    [RSavedProperty("n61temp", "p_nTEMP", "ID", DeleteName = "p_nTEMP")]
    public RTypicalLegalPaymentTemplate TypicalLegalPaymentTemplate
    {
      get
      {
        base.CheckLoad();
        // Loads the template through StdGet only while the field is still null; a value already
        // assigned is returned as is.
        if (objTypicalLegalPaymentTemplate == null)
          this.objTypicalLegalPaymentTemplate = (RTypicalLegalPaymentTemplate)this.StdGet(objTypicalLegalPaymentTemplate, "TypicalLegalPaymentTemplate");
        return this.objTypicalLegalPaymentTemplate;
      }
      set
      {
        this.objTypicalLegalPaymentTemplate = value;
        NotifyPropertyChanged("TypicalLegalPaymentTemplate");
      }
    }

    #endregion

    #region Параметр

    /// <summary>
    /// ID параметра
    /// </summary>
    [RSavedProperty("n61paid", "p_nPAID", DeleteName = "p_nPAID")]
    private Nullable<decimal> PAID
    {
      get
      {
        base.CheckLoad();
        return nPAID;
      }
      set
      {
        nPAID = value;
        RaisePropertyChanged(() => PAID);
      }
    }

    /// <summary>
    /// Персональный код параметра (запасной вариант, если не задать УИД)
    /// </summary>
    [RSavedProperty("n61code", "p_sCODE")]
    public string CODE
    {
      get
      {
        base.CheckLoad();
        return sCODE;
      }
      // The setter is private, so CODE changes only through the TypicalLegalPaymentParameter
      // setter.
      private set
      {
        sCODE = value;
        RaisePropertyChanged(() => CODE);
      }
    }

    /// <summary>
    /// Это параметр
    /// </summary>
    [RValidateProperty()]
    public bool IsExistParameter
    {
      get
      {
        // True only when a parameter object is resolved and its Code is non-empty; a PAID that
        // failed to load gives false.
        if (TypicalLegalPaymentParameter == null)
          return false;
        return !string.IsNullOrEmpty(TypicalLegalPaymentParameter.Code);
      }
    }

    /// <summary>
    /// Параметр продуктта
    /// </summary>
    public RTypicalLegalPaymentParameter TypicalLegalPaymentParameter
    {
      get
      {
        base.CheckLoad();
        if (objTypicalLegalPaymentParameter == null)
        {
          // Loads only when PAID is a nonzero ID and no earlier attempt was made. For example,
          // PAID 15 with tryLoadPAID false triggers one factory lookup; after
          // RDBNotFoundException, later calls return null without retrying.
          if (PAID != 0 && PAID != null && !tryLoadPAID)
          {
            try
            {
              objTypicalLegalPaymentParameter = RBusinessObjectFactory.Current.GetObject(PAID, typeof(RTypicalLegalPaymentParameter)) as RTypicalLegalPaymentParameter;
              objTypicalLegalPaymentParameter.Load();
              tryLoadPAID = true;
            }
            catch (RDBNotFoundException)
            {
              tryLoadPAID = true;
            }
            // IsExistParameter depends on the loaded object, so it is notified after each load
            // attempt.
            RaisePropertyChanged(() => IsExistParameter);
          }
        }
        return objTypicalLegalPaymentParameter;
      }
      set
      {
        objTypicalLegalPaymentParameter = value;
        // Keeps the stored ID and code in step with the object: null clears PAID to null and CODE
        // to an empty string.
        PAID = objTypicalLegalPaymentParameter == null ? (Nullable<decimal>)null : objTypicalLegalPaymentParameter.ID;
        CODE = objTypicalLegalPaymentParameter != null ? objTypicalLegalPaymentParameter.Code : string.Empty;

        NotifyPropertyChanged("TypicalLegalPaymentTemplate");
        RaisePropertyChanged(() => IsExistParameter);
        RaisePropertyChanged(() => BarCodeDelimeter);
      }
    }

    /// <summary>
    /// Список параметров-зависимостей
    /// </summary>
    public List<RTypicalLegalPaymentParameter> DependencyListValueParameters
    {
      get
      {
        this.CheckLoad();

        // The list is computed once, so later changes to the template's dependency map or
        // parameter list are not picked up by this cached list.
        if (objDependencyListValueParameters == null)
        {
          objDependencyListValueParameters = new List<RTypicalLegalPaymentParameter>();
          List<string> DependencyListValueParameters = null;
          // Looks up the codes that depend on this parameter's Code in the template's dependency
          // map, which requires both TypicalLegalPaymentTemplate and TypicalLegalPaymentParameter
          // to be non-null.
          if (TypicalLegalPaymentTemplate.ListParametersDependency.TryGetValue(this.TypicalLegalPaymentParameter.Code, out DependencyListValueParameters))
          {
            foreach (string p in DependencyListValueParameters)
            {
              RTypicalLegalPaymentParameter objTypicalLegalPaymentTemplateParameter =
                  TypicalLegalPaymentTemplate.Parameters.FindByCode(p);
              // Codes that FindByCode cannot resolve are skipped, so the list may be shorter than
              // the map entry.
              if (objTypicalLegalPaymentTemplateParameter != null)
                objDependencyListValueParameters.Add(objTypicalLegalPaymentTemplateParameter);

            }
          }
        }

        return objDependencyListValueParameters;
      }
    }

    public bool IsDependOnOwner
    {
      get
      {
        base.CheckLoad();

        if (!objDependOnOwner.HasValue)
        {
          objDependOnOwner = false;

          List<string> dependList;
          // The "OWNER_ID" entry of the dependency map lists the dependent codes; this parameter
          // depends on the owner when its Code is in that list, and otherwise the cached value
          // stays false.
          if (TypicalLegalPaymentTemplate.ListParametersDependency.TryGetValue("OWNER_ID", out dependList))
          {
            objDependOnOwner = dependList.Contains(TypicalLegalPaymentParameter.Code);
          }
        }

        return objDependOnOwner.Value;
      }
      set
      {
        // Overrides the cached value directly. The property carries no RSavedProperty attribute,
        // unlike the stored properties in this class.
        objDependOnOwner = value;

        RaisePropertyChanged(() => IsDependOnOwner);
      }
    }

    #endregion

    #region Промежуточный итог

    /// <summary>
    /// Выводить промежуточный итог
    /// </summary>
    [RSavedProperty("n61swod", "p_bSWOD")]
    private decimal SWOD
    {
      get
      {
        base.CheckLoad();
        return nSWOD;
      }
      set
      {
        nSWOD = value;
        NotifyPropertyChanged("IsIntermediateTotal");
      }
    }

    public bool IsIntermediateTotal
    {
      get
      {
        base.CheckLoad();
        // Like IsGrouping, any nonzero stored value reads as true and the setter writes 1 or 0.
        if (nSWOD != 0)
          return true;
        return false;
      }
      set
      {
        nSWOD = value ? 1 : 0;
        NotifyPropertyChanged("IsIntermediateTotal");
      }
    }

    #endregion

    #region Order by number component

    /// <summary>
    /// Order by number component
    /// </summary>
    [RSavedProperty("n61dnum", "p_nDNUM")]
    public Nullable<decimal> SequenceNumber
    {
      get
      {
        base.CheckLoad();
        return nSequenceNumber;
      }
      set
      {
        nSequenceNumber = value;
        this.NotifyPropertyChanged("SequenceNumber");
      }
    }

    #endregion

    #region Штрих-код

    /// <summary>
    /// Штрих-код:
    /// позиция.длина или
    /// позиция.разделитель
    /// </summary>
    [RSavedProperty("n61barc", "p_sBARC")]
    private string BARC
    {
      get
      {
        base.CheckLoad();

        // Normalizes null to an empty string, so the setter's IndexOf and Split calls on BARC need
        // no null check.
        if (string.IsNullOrEmpty(sBARC))
          sBARC = string.Empty;

        return sBARC;
      }
      set
      {
        sBARC = value;

        // The parsed parts are reset first, so a spec without '^', or with only one piece around
        // it, leaves position and length null and the delimiter empty.
        barCodePosition = null;
        barCodeLength = null;
        barCodeDelimeter = string.Empty;

        // Only the first two pieces of the split are read. For example, "3^10" gives position 3
        // and length 10, and "5^." gives position 5 and delimiter "."; a non-numeric first piece
        // leaves the position null.
        if (BARC.IndexOf('^') != -1)
        {
          string[] parts = BARC.Split('^');
          if (parts.Length > 1)
          {
            int i;
            if (int.TryParse(parts[0], out i))
              barCodePosition = i;
            if (int.TryParse(parts[1], out i))
              barCodeLength = i;
            else
              barCodeDelimeter = parts[1];
          }
        }

        this.NotifyPropertyChanged("BarCodePosition");
        this.NotifyPropertyChanged("BarCodeLength");
        this.NotifyPropertyChanged("BarCodeDelimeter");
      }
    }

    /// <summary>
    /// Rebuilds the stored spec from the parsed parts, preferring length over delimiter. Position 3
    /// with length 10 gives "3^10", and position 5 with no length and delimiter "." gives "5^.". A
    /// null or non-positive position empties the spec, because comparing a null nullable gives
    /// false. A positive position with neither a length nor a delimiter leaves sBARC unchanged.
    /// </summary>
    private void MakeBARC()
    {
      if (barCodePosition > 0)
      {
        if (barCodeLength > 0)
          sBARC = barCodePosition.ToString() + '^' + barCodeLength.ToString();
        else if (!string.IsNullOrEmpty(barCodeDelimeter))
          sBARC = barCodePosition.ToString() + '^' + barCodeDelimeter;
      }
      else
        sBARC = string.Empty;
    }

    /// <summary>
    /// Позиция параметра в штрих-коде
    /// </summary>
    [RValidateProperty()]
    public Nullable<decimal> BarCodePosition
    {
      get
      {
        base.CheckLoad();
        return barCodePosition;
      }
      set
      {
        // The field is set before MakeBARC runs, so the stored spec follows each edit.
        barCodePosition = value;

        RaisePropertyChanged(() => BarCodePosition);
        RaisePropertyChanged(() => IsFillBarCodeLengOrDelimeter);

        MakeBARC();
      }
    }

    /// <summary>
    /// Длина значения параметра в штрих-коде
    /// </summary>
    [RValidateProperty()]
    public Nullable<decimal> BarCodeLength
    {
      get
      {
        base.CheckLoad();
        return barCodeLength;
      }
      set
      {
        barCodeLength = value;

        this.NotifyPropertyChanged("BarCodeLength");
        RaisePropertyChanged(() => IsFillBarCodeLengOrDelimeter);

        MakeBARC();
      }
    }

    /// <summary>
    /// Разделитель для сумм
    /// </summary>
    [RValidateProperty()]
    public string BarCodeDelimeter
    {
      get
      {
        base.CheckLoad();

        if (string.IsNullOrEmpty(barCodeDelimeter))
          barCodeDelimeter = string.Empty;

        return barCodeDelimeter;
      }
      set
      {
        barCodeDelimeter = value;

        this.NotifyPropertyChanged("BarCodeDelimeter");

        // A non-empty delimiter clears the length through the BarCodeLength setter, which also
        // rebuilds BARC and notifies, so length and delimiter do not coexist after this; setting a
        // length does not clear the delimiter, but MakeBARC prefers the length.
        if (!string.IsNullOrEmpty(barCodeDelimeter))
          BarCodeLength = null;

        RaisePropertyChanged(() => IsFillBarCodeLengOrDelimeter);

        MakeBARC();
      }
    }

    /// <summary>
    /// Заполнена длина параметра или разделитель для сумм
    /// </summary>
    [RValidateProperty()]
    public bool IsFillBarCodeLengOrDelimeter
    {
      get
      {
        // A delimiter made only of whitespace does not count as filled.
        return BarCodeLength.HasValue || !string.IsNullOrEmpty(this.BarCodeDelimeter.Trim());
      }
    }

    #endregion

    #region QR Код

    /// <summary>
    /// Название поля в QR-коде
    /// </summary>
    [RSavedProperty("n61qrcd", "p_sQRCD")]
    public string QRCodeName
    {
      get
      {
        base.CheckLoad();

        // Null is normalized to an empty string, so ParameterValueFromQRBarCode treats null and
        // empty names alike.
        if (string.IsNullOrEmpty(qRCodeName))
          qRCodeName = string.Empty;

        return qRCodeName;
      }
      set
      {
        qRCodeName = value;
        
        RaisePropertyChanged(() => QRCodeName);
      }
    }

    #endregion

    #region Роль

    /// <summary>
    /// Роль
    /// </summary>
    public RLegalPaymentTemplateParameterRoles Role
    {
      get
      {
        base.CheckLoad();
        // Role occupies bits 4 to 8 of the flag word, and the getter copies those five bits into
        // bits 0 to 4 of a new value. For example, nPRFL 80 has bits 4 and 6 set, which yields
        // role 5 (bits 0 and 2).
        byte[] buf = BitConverter.GetBytes((int)this.nPRFL);
        BitArray bIn = new BitArray(buf);
        BitArray bOut = new BitArray(5);
        bOut.Set(0, bIn.Get(4));
        bOut.Set(1, bIn.Get(5));
        bOut.Set(2, bIn.Get(6));
        bOut.Set(3, bIn.Get(7));
        bOut.Set(4, bIn.Get(8));
        int[] nArray = new int[1];
        bOut.CopyTo(nArray, 0);
        return (RLegalPaymentTemplateParameterRoles)nArray[0];
      }
      set
      {
        // Writes the low five bits of the role into bits 4 to 8 of the current word and keeps all
        // other bits; higher role bits are dropped. For example, role 5 on word 0 gives 80. The
        // result is assigned through Flags so that enumFlags and the notifications follow.
        byte[] buf = BitConverter.GetBytes((int)this.nPRFL);
        BitArray bOut = new BitArray(buf);
        Int32 nIn = (Int32)value;
        byte[] roleBytes = BitConverter.GetBytes(nIn);
        BitArray bIn = new BitArray(roleBytes);
        bOut.Set(4, bIn.Get(0));
        bOut.Set(5, bIn.Get(1));
        bOut.Set(6, bIn.Get(2));
        bOut.Set(7, bIn.Get(3));
        bOut.Set(8, bIn.Get(4));
        int[] nArray = new int[1];
        bOut.CopyTo(nArray, 0);
        Flags = nArray[0];

        NotifyPropertyChanged(() => Role);
      }
    }

    #endregion

    /// <summary>
    /// Получить значение параметра из шитих-кода
    /// </summary>
    /// <param name="barCodeValue">штрих-код</param>
    /// <param name="value">значение параметра</param>
    /// <returns>Значение успешно получено</returns>
    public bool ParameterValueFromBarCode(string barCodeValue, out string value)
    {
      bool result = false;

      value = string.Empty;

      // BarCodePosition is 1-based; a null or non-positive position returns false with an empty
      // value.
      if (BarCodePosition > 0)
      {
        // позиция начиная с 0
        int position = ((int)BarCodePosition.Value) - 1;
        // длина берется или по указанной длине или до разделителя
        int length = 0;

        // The length comes from BarCodeLength or, when no length is set, from the first delimiter
        // at or after the start index; the delimiter search runs only when the barcode is longer
        // than that index.
        if (BarCodeLength > 0)
          length = (int)BarCodeLength.Value;
        else if (!string.IsNullOrEmpty(BarCodeDelimeter) && barCodeValue.Length > position)
        {
          // разделительная точка может располагаться самым первым символом
          // тогда берем дальше от позиции старта
          int delimeterPosition = barCodeValue.IndexOf(BarCodeDelimeter, position);

          // The length covers the characters up to the delimiter, the delimiter itself and two
          // more. For example, barcode "AB123.45XY" with position 3 (index 2) finds "." at index
          // 5, giving length 5-2+1+2 = 6 and the value "123.45".
          if (delimeterPosition != -1)
            length = delimeterPosition - position + 1 + 2;
        }

        // A zero length (delimiter not found), or a barcode shorter than position plus length,
        // returns false with an empty value.
        if (length != 0)
          if (barCodeValue.Length >= position + length)
          {
            value = barCodeValue.Substring(position, length);
            value = value.Trim();

            result = true;

            // With a fixed length, a Sum parameter is read as a whole number of hundredths:
            // "012345" becomes 123.45, formatted with two decimals in the current culture.
            // int.Parse throws FormatException if the trimmed text is not an integer.
            if (BarCodeLength > 0 && this.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Sum)
              value = (int.Parse(value) * 0.01).ToString("F");
          }
      }

      return result;
    }

    /// <summary>
    /// Получить значение параметра из QR-кода
    /// </summary>
    /// <param name="barCodeValues">данные QR-кода</param>
    /// <param name="value">значение параметра</param>
    /// <returns>Значение успешно получено</returns>
    public bool ParameterValueFromQRBarCode(Dictionary<string,string> barCodeValues, out string value)
    {
      bool result = false;

      value = string.Empty;

      if (!string.IsNullOrEmpty(QRCodeName))
      {
        // The key is upper-cased before lookup, so the dictionary must hold upper-case keys unless
        // its comparer ignores case; on a miss TryGetValue sets value to null.
        result = barCodeValues.TryGetValue(this.QRCodeName.ToUpper(), out value);

        // Sum values arrive as hundredths, so "1050" becomes 10.50; a non-integer value makes
        // int.Parse throw.
        if (result && this.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Sum)
          value = (int.Parse(value) * 0.01).ToString("F");
      }

      return result;
    }


    /// <summary>
    /// Проверка значений объекта до сохранения в БД
    /// </summary>
    /// <param name="propName">пусто для полной проверки объекта</param>
    /// <param name="propValue"></param>
    protected override IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      // Errors from the base class are kept and property-specific checks are appended; propName
      // selects the check, and names not listed add nothing here.
      IErrorCollection result = base.VirtCheckValue(propName, propValue);

      switch (propName)
      {
        case "IsExistParameter":
          // Reports an error only when the parameter object exists but its Code is empty; an
          // unresolved parameter produces no error here.
          if (!IsExistParameter)
          {
            if (TypicalLegalPaymentParameter != null)
              result.Add(new RError("Параметр с ИД=" + TypicalLegalPaymentParameter.ID + " не найден"));
          }

          break;

        case "BarCodePosition":
          if (BarCodePosition == null)
          {
            break;
          }

          // A null position is allowed, meaning the value is not read from a barcode; otherwise
          // the position must be at least 1.
          if (BarCodePosition < 1)
          {
            result.Add(new RError("Позиция параметра в штрих-коде должна быть больше 0"));
          }
          break;

        case "IsFillBarCodeLengOrDelimeter":
          // Once a position is set, either a length or a non-blank delimiter is required.
          if (BarCodePosition.HasValue && !IsFillBarCodeLengOrDelimeter)
          {
            result.Add(new RError("Не указана длина параметра или разделитель для сумм"));
          }
          break;

        case "BarCodeLength":
          if (!BarCodePosition.HasValue || !BarCodeLength.HasValue)
          {
            break;
          }

          if (BarCodeLength < 1)
          {
            result.Add(new RError("Длина значения параметра в штрих-коде должна быть больше 0'"));
          }
          break;

        case "BarCodeDelimeter":
          string delimiter = this.BarCodeDelimeter.Trim();

          // Delimiter rules apply only when a position is set, no length is set and the trimmed
          // delimiter is non-empty. The delimiter must then be "." or ",", and the parameter, if
          // resolved, must be of type Sum.
          if (!BarCodePosition.HasValue || BarCodeLength.HasValue || string.IsNullOrEmpty(delimiter))
          {
            break;
          }

          if (delimiter != "." && delimiter != ",")
          {
            result.Add(new RError("Разделителем может быть только '.' или ','"));
            break;
          }

          if (this.TypicalLegalPaymentParameter != null
            && this.TypicalLegalPaymentParameter.ParameterType != TypicalLegalPaymentTemplateParameterType.Sum)
          {
            result.Add(new RError("Разделитель можно указывать только для параметра типа 'Сумма'"));
          }
          break;
      }

      return result;
    }

    /// <summary>
    /// Клонирование объекта
    /// </summary>
    /// <param name="dest"></param>
    public void CloneTo(RTypicalLegalPaymentTemplateParameter dest)
    {
      // Copies through the public setters, so each assignment raises its notifications and keeps
      // PAID, CODE and BARC in step; the ID and New state of dest are not touched here.
      dest.TypicalLegalPaymentParameter = this.TypicalLegalPaymentParameter;
      dest.TypicalLegalPaymentTemplate = this.TypicalLegalPaymentTemplate;
      dest.IsStatic = this.IsStatic;
      dest.IsUsingInConductRule = this.IsUsingInConductRule;
      dest.IsNotRequired = this.IsNotRequired;
      dest.IsPrintOnCheck = this.IsPrintOnCheck;
      dest.IsGrouping = this.IsGrouping;
      dest.IsPossiblyCardNumber = this.IsPossiblyCardNumber;
      dest.IsHidden = this.IsHidden;
      dest.IsReadOnly = this.IsReadOnly;
      dest.SortOrder = this.SortOrder;
      dest.IsDependOnOwner = this.IsDependOnOwner;
      dest.IsIntermediateTotal = this.IsIntermediateTotal;
      dest.SequenceNumber = this.SequenceNumber;
      // The order of position, length and delimiter matters: assigning a non-empty delimiter
      // clears the length copied just before, so dest keeps the delimiter in that case.
      dest.BarCodePosition = this.BarCodePosition;
      dest.BarCodeLength = this.BarCodeLength;
      dest.BarCodeDelimeter = this.BarCodeDelimeter;
      dest.QRCodeName = this.QRCodeName;
      // Role goes through Flags, which rebuilds enumFlags from the word the bool flag setters
      // above have already filled, so those bits are kept.
      dest.Role = this.Role;
    }

    #region ITypicalLegalPaymentTemplateParameter Members

    /// <summary>
    /// The explicit interface members return the typed properties, so interface callers trigger the
    /// same on-demand loading.
    /// </summary>
    ITypicalLegalPaymentTemplate ITypicalLegalPaymentTemplateParameter.TypicalLegalPaymentTemplate
    {
      get { return TypicalLegalPaymentTemplate; }
    }

    ITypicalLegalPaymentParameter ITypicalLegalPaymentTemplateParameter.TypicalLegalPaymentParameter
    {
      get { return TypicalLegalPaymentParameter; }
    }

    #endregion
  }
}
