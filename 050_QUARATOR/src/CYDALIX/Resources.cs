using System;
using System.IO;

namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Resources of the data layer.
    /// </summary>
    internal static class Resources
    {
        private const int Size = 32;

        /// <summary>
        /// The cursor shown while a session waits for its connection: an hourglass, 32x32, in the
        /// cursor file format (monochrome, hot spot in the centre).
        /// </summary>
        internal static byte[] sqlwait
        {
            get
            {
                int rowBytes = Size / 8;
                int maskBytes = rowBytes * Size;
                int imageBytes = 40 + 8 + 2 * maskBytes;
                using (MemoryStream stream = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // Header: reserved, type 2 (cursor), one image.
                    writer.Write((short)0); writer.Write((short)2); writer.Write((short)1);
                    // Directory entry: size, colours, hot spot, image size and offset.
                    writer.Write((byte)Size); writer.Write((byte)Size); writer.Write((byte)2); writer.Write((byte)0);
                    writer.Write((short)(Size / 2)); writer.Write((short)(Size / 2));
                    writer.Write(imageBytes); writer.Write(22);
                    // Bitmap header: the height counts the colour and the transparency masks.
                    writer.Write(40); writer.Write(Size); writer.Write(2 * Size); writer.Write((short)1); writer.Write((short)1);
                    writer.Write(0); writer.Write(2 * maskBytes); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
                    // Palette: black, white.
                    writer.Write(0); writer.Write(0x00FFFFFF);
                    byte[] colour = new byte[maskBytes];
                    byte[] transparency = new byte[maskBytes];
                    for (int y = 0; y < Size; y++)
                    {
                        // Rows are stored bottom-up.
                        int row = (Size - 1 - y) * rowBytes;
                        int half = (y < 4 || y > 27) ? 10 : 1 + Math.Abs(y - 15) * 9 / 12;
                        for (int x = 0; x < Size; x++)
                        {
                            int distance = Math.Abs(x - 15);
                            byte bit = (byte)(0x80 >> (x % 8));
                            if (distance > half)
                            {
                                transparency[row + x / 8] |= bit;
                            }
                            else if (distance < half && y > 4 && y < 27)
                            {
                                colour[row + x / 8] |= bit;
                            }
                        }
                    }
                    writer.Write(colour);
                    writer.Write(transparency);
                    return stream.ToArray();
                }
            }
        }
    }
}
