using QUARATOR.ViewModel.Core;
namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Stored as integers, so existing values must keep their numbers. The Base64 members mean the
	/// payload is decoded first and then read in the named base encoding.
	/// </summary>
	public enum RExchangeFileEncodings
	{
		#region Members

		/// <summary>
		/// ANSI
		/// </summary>
		[DisplayString( "ANSI" )]
		Ansi = 0,

		/// <summary>
		/// OEM
		/// </summary>
		[DisplayString( "OEM" )]
		Oem,

		/// <summary>
		/// EBCDIC
		/// </summary>
		[DisplayString( "EBCDIC" )]
		Ebcdic,

		/// <summary>
		/// BASE64 кодировка, после располагается кодировка ANSI
		/// </summary>
		[DisplayString( "BASE64 (ANSI)" )]
		Base64Ansi,

		/// <summary>
		/// BASE64 кодировка, после располагается кодировка OEM
		/// </summary>
		[DisplayString( "BASE64 (OEM)" )]
		Base64Oem,

		/// <summary>
		/// BASE64 кодировка, после располагается кодировка EBCDIC
		/// </summary>
		[DisplayString( "BASE64 (EBCDIC)" )]
		Base64Ebcdic

		#endregion
	}
}
