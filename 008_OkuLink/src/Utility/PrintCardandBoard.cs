/*
 * Decodes a byte array into a GDI+ Image through a MemoryStream, honouring embedded colour
 * management.
 */
using System.Drawing;
using System.IO;

namespace OkuLink.Utility
{
    internal class PrintCardandBoard
    {
        public Image getPrintItem(byte[] source)
        {
            return Image.FromStream(new MemoryStream(source, 0, source.Length), true);
        }
    }
}
