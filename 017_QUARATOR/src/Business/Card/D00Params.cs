  using System;

  using QUARATOR.Common;
  using QUARATOR.Card.Service;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Класс для работы с D00Params - Параметры продуктов
  /// </summary>
  public static class D00Params
  {
    /// <summary>
    /// A static constructor runs only once per AppDomain, so MBID is read from D00 parameters a
    /// single time and is never refreshed.
    /// </summary>
    static D00Params() //Конструктор только выполняется один раз за сессию
    {
      //Process and Exchange MBID of the bank       nMBID
      RGetD00PVALAdapter xAdapter = new RGetD00PVALAdapter("MBID");
      xAdapter.Execute();

      Decimal nMBID;
      // If the stored value is missing or cannot be parsed, no exception is raised and MBID stays
      // null.
      if (Decimal.TryParse(xAdapter.ParamValue, out nMBID))
        _mbid = nMBID;
    }

    private static Decimal? _mbid;

    /// <summary>
    /// Process and Exchange MBID of the bank       nMBID.
    /// </summary>
    public static Decimal? MBID
    {
      get
      {
        return _mbid;
      }
    }
  }
}
