using System.Drawing;
using System.IO;

namespace OkuLink.Utility
{
    internal class PrintCardandBoard
    {
        /// <summary>
        /// Throws ArgumentException when the bytes are not a decodable image.
        /// </summary>
        public void getPrintItem(byte[] source)
        {
            Image.FromStream(new MemoryStream(source, 0, source.Length), true);
        }
    }
}
