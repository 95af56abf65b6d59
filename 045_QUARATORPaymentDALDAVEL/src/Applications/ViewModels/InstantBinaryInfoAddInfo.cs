/*
 * Loads and saves one binary additional-information record for an owner. The RSavedProcedure
 * attribute binds saving to ADDINFO.SaveInstantBinaryAddInfo, and each RSavedProperty maps a
 * property to a procedure parameter. Loading goes through VirtLoad(provider), which selects the
 * row from B88 by owner type, owner ID and category. It then hands the record to VirtLoad(record)
 * to fill the fields.
 */
using QUARATOR.Common;
using System.Data;
using System;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
  [RSavedProcedure("ADDINFO.SaveInstantBinaryAddInfo", AutoAddErrorParam = false)]
  class InstantBinaryInfoAddInfo : RBaseObject
  {
    /// <summary>
    /// Конструктор класса
    /// </summary>
    public InstantBinaryInfoAddInfo() : base()
    {
    }

    private decimal categiryID;
    /// <summary>
    /// Свойство инкапсулирующее категорию информации
    /// </summary>
    [RSavedProperty("p_INCD")]
    public decimal CategiryID
    {
      get
      {
        return categiryID;
      }
      set
      {
        categiryID = value;
      }
    }

    private decimal recordID;
    /// <summary>
    /// рид внешней записи
    /// </summary>
    [RSavedProperty("p_MCOD")]
    public decimal RecordID
    {
      get
      {
        return recordID;
      }
      set
      {
        recordID = value;
      }
    }

    private string binaryInfo;
    /// <summary>
    /// Информация
    /// </summary>
    [RSavedProperty("p_INFO")]
    public string BinaryInfo
    {
      get
      {
        return binaryInfo;
      }
      set
      {
        binaryInfo = value;
      }
    }

    private decimal ownerID;
    /// <summary>
    /// ИД владельца
    /// </summary>
    [RSavedProperty("p_MBID")]
    public decimal OwnerID
    {
      get
      {
        return ownerID;
      }
      set
      {
        ownerID = value;
      }
    }

    private decimal ownerTypeID;
    /// <summary>
    /// Тип владельца
    /// </summary>
    [RSavedProperty("p_MBST")]
    public decimal OwnerTypeID
    {
      get
      {
        return ownerTypeID;
      }
      set
      {
        ownerTypeID = value;
      }
    }
    /// <summary>
    /// Инициализация полей класса
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      // BinaryInfo starts as an empty string rather than null, so a load that finds no row leaves
      // it empty.
      BinaryInfo = string.Empty;
    }

    /// <summary>
    /// Виртуальная процедура (перекрываемая потомками) выполняющая 
    /// загрузку объекта данными
    /// </summary>
    protected override void VirtLoad(IRSaveProvider provider)
    {
      // OwnerTypeID, OwnerID and CategiryID must be set before loading because they are the filter
      // values; the binary content comes back as text in the INFO column through
      // ADDINFO.GetBinaryData.
      string sql = @"select 
                       B88MBID, B88MBST, B88MCOD, B88INCD, ADDINFO.GetBinaryData(B88MCOD) AS INFO
                     from B88
                     where B88MBST = :nMBST
                       AND B88MBID= :nMBID
                       AND B88INCD= :nINCD";

      RBaseCommand Command = new RBaseCommand(sql);
      Command.Parameters.Add("nMBST", OwnerTypeID);
      Command.Parameters.Add("nMBID", OwnerID);
      Command.Parameters.Add("nINCD", CategiryID);

      using (IDataReader reader = provider.ExecuteReader(Command.SQL, Command.Parameters))
      {
        // Only the first matching row is read; if none matches, the properties keep their current
        // values.
        if (reader.Read())
          VirtLoad(reader);
      }
    }

    /// <summary>
    /// Виртуальная процедура (перекрываемая потомками) выполняющая 
    /// заполнение объекта данными
    /// </summary>
    protected override void VirtLoad(IDataRecord reader)
    {
      RecordID = Convert.ToDecimal(reader["B88MCOD"]);
      CategiryID = Convert.ToDecimal(reader["B88INCD"]);
      BinaryInfo = Convert.ToString(reader["INFO"]);
      // Writes the backing fields directly; the setters are plain assignments, so the result is
      // the same as using the properties.
      ownerID = Convert.ToDecimal(reader["B88MBID"]);
      ownerTypeID = Convert.ToDecimal(reader["B88MBST"]);

      SavedPropColl.SetDinProp(this);
      // After the fields and SavedPropColl are refreshed, the object is flagged New.
      New = true;
    }
  }
}
