using QUARATOR.ViewModel.Core;
namespace QUARATOR.Business.Card
{
  /// <summary>
  /// None is 0 and has no display caption, so it is not offered as a user choice.
  /// </summary>
  public enum CardOnlineWorkingAreas
  {
    /// <summary>
    /// Все зоны
    /// </summary>
    None = 0,
    /// <summary>
    /// многорегиональная
    /// </summary>
    [DisplayString("Межрегиональная")]
    MultiRegion = 1,
    /// <summary>
    /// региональная
    /// </summary>
    [DisplayString("Региональная")]
    Region = 2,
    /// <summary>
    /// местная
    /// </summary>
    [DisplayString("Местная")]
    Local = 3,
    /// <summary>
    /// внутрибанковская
    /// </summary>
    [DisplayString("Внутрибанковская")]
    Intrabank = 4,

    // The servicing areas as the online parameters decode them from the two area bits
    // (both bits: world; the second only: national; the first only: international).
    world = -24013,
    national = -24014,
    international = -24015
    
  }
}
