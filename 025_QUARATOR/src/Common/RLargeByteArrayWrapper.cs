/*
 * Wraps a byte array for data-contract serialization as numbered chunks. The only data member is a
 * private list built afresh on each read, which cuts the array into RBinaryObjectChunk pieces of
 * at most PartLength bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace QUARATOR.Common
{
	/// <summary>
	/// Обертка для бинарных объекетов
	/// </summary>
	[DataContract]
	public class RLargeByteArrayWrapper
	{
        private const int PartLength = 21332;

		private byte[] binaryData;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="binaryData"></param>
		public RLargeByteArrayWrapper(byte[] binaryData)
		{
			this.binaryData = binaryData;
		}

		/// <summary>
		/// Куски
		/// </summary>
		[DataMember]
		private List<RBinaryObjectChunk> ChunkedByteValue
		{
			get 
			{
				List<RBinaryObjectChunk> chunks = new List<RBinaryObjectChunk>();

				int totalLength = binaryData.Length;

				int number = 0;
				int partLength = PartLength;
				// Only the last piece is shorter. For example, 50000 bytes give pieces of 21332,
				// 21332 and 7336 bytes, numbered 0 to 2, and an empty array gives an empty list.
				for (int offset = 0; offset < totalLength; offset += partLength)
				{
					if (offset + partLength > totalLength)
						partLength = totalLength - offset;
					chunks.Add(new RBinaryObjectChunk(number,
						binaryData.Skip(offset).Take(partLength).ToArray()));
					number++;
				}
				return chunks;
			}
		}
	}
}
