/*
 * Severity levels for unhandled received messages, each value carrying a Russian display string.
 */
using QUARATOR.ViewModel.Core;
namespace QUARATOR.ExternalSystem
{
	public enum RNoHandleReceiveMessageErrorLevels
	{
		[DisplayString( "Игнорируется" )]
		Ignory = 0x00,
		
		[DisplayString( "Ошибка" )]
		Error = 0x01,
		
		[DisplayString( "Предупреждение" )]
		Warning = 0x02
	}
}
