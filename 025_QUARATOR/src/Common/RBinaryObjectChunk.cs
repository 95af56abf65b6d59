using System.Runtime.Serialization;

namespace QUARATOR.Common
{
	/// <summary>
	/// Кусок бинарного объекта
	/// </summary>
	[DataContract]
	public class RBinaryObjectChunk
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="chunkNumber"></param>
		/// <param name="chunkValue"></param>
		public RBinaryObjectChunk(int chunkNumber, byte[] chunkValue)
		{
			ChunkNumber = chunkNumber;
			ChunkByteValue = chunkValue;
		}

		/// <summary>
		/// The private members are serialized by the data contract, so the number and bytes travel
		/// with the chunk.
		/// </summary>
		[DataMember]
		private int ChunkNumber { get; set; }
		[DataMember]
		private byte[] ChunkByteValue { get; set; }
	}
}
