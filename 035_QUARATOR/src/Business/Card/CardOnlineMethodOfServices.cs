using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Способ оказания услуги
  /// </summary>
  public enum CardOnlineMethodOfServices
  {
    /// <summary>
    /// После опроса службы авторизации ПЦ
    /// </summary>
    None = 0,
    /// <summary>
    /// любое
    /// </summary>
    [DisplayString("Любое")]
    Any = 1,
    /// <summary>
    /// электронное
    /// </summary>
    [DisplayString("Электронное")]
    Electron = 2,
    /// <summary>
    /// ручное
    /// </summary>
    [DisplayString("Ручное")]
    Manual = 3
  }
}
