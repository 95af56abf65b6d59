/*
 * Maps a fixed set of CLR types to TransportTypes codes and back, so a type can be sent as a code
 * and rebuilt on the other side. RestoreType and PrepareForSend are inverses over the same nine
 * types plus null, and any other type or code throws NotSupportedException, so adding a type means
 * adding a branch to both methods.
 */
using System;
using QUARATOR.Patterns.Parser;

namespace QUARATOR.Common
{
	internal class TypeForTransport
	{
		public static Type RestoreType(TransportTypes type)
		{
			// A Null code gives a null type, matching PrepareForSend, which turns a null type into
			// Null.
			if (type == TransportTypes.Null)
				return null;
			if (type == TransportTypes.Int)
				return typeof(Int32);
			if (type == TransportTypes.UInt)
				return typeof(UInt32);
			if (type == TransportTypes.Short)
				return typeof(Int16);
			if (type == TransportTypes.Double)
				return typeof(Double);
			if (type == TransportTypes.Long)
				return typeof(Int64);
			if (type == TransportTypes.ULong)
				return typeof(UInt64);
			if (type == TransportTypes.Decimal)
				return typeof(Decimal);
			if (type == TransportTypes.Date)
				return typeof(DateTime);
			if (type == TransportTypes.String)
				return typeof(System.String);
			throw new NotSupportedException(string.Format("Type: {0} not Supported", type.ToString()));
		}
		/// <summary>
		/// Matches exact types only: Boolean, an enum or a Nullable such as int? has no branch and
		/// throws.
		/// </summary>
		public static TransportTypes PrepareForSend(Type type)
		{
			if (type == null)
				return TransportTypes.Null;
			if (type == typeof(Int32))
				return TransportTypes.Int;
			if (type == typeof(UInt32))
				return TransportTypes.UInt;
			if (type == typeof(Int16))
				return TransportTypes.Short;
			if (type == typeof(Double))
				return TransportTypes.Double;
			if (type == typeof(Int64))
				return TransportTypes.Long;
			if (type == typeof(UInt64))
				return TransportTypes.ULong;
			if (type == typeof(Decimal))
				return TransportTypes.Decimal;
			if (type == typeof(DateTime))
				return TransportTypes.Date;
			if (type == typeof(System.String))
				return TransportTypes.String;
			throw new NotSupportedException(string.Format("Type: {0} not Supported", type.FullName));
		}
	}
}
