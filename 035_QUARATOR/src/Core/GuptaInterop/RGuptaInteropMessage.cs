/*
 * Enumerates numeric interop message codes. None is zero, and every other member has a fixed
 * explicit value.
 */
namespace QUARATOR.Core.GuptaInterop {
	public enum RGuptaInteropMessage {
		None = 0,
		RGM_select = 20739,
		OpenEmbeddedWindow = 34358,
		XMLMessage = 34359,
		ShowEmbeddedWindow = 34360,
		OnCloseEmbeddedWindow = 34361,
		SAM_CreateComplete = 34362,
		SAVE_SETTING_Command = 61600,
		RM_EVALUATEEXPRESSION = 34363
	}
}
