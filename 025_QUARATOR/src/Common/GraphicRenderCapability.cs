using QUARATOR.ViewModel.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Графические возможности системы: уровень аппаратного ускорения отрисовки WPF
	/// (System.Windows.Media.RenderCapability.Tier, старшее слово)
	/// </summary>
	public enum GraphicRenderCapability
	{
		[DisplayString("Программная отрисовка, без аппаратного ускорения")]
		Software = 0,

		[DisplayString("Частичное аппаратное ускорение")]
		PartialHardware = 1,

		[DisplayString("Полное аппаратное ускорение")]
		FullHardware = 2
	}
}
