using System;
using System.Drawing;
using System.IO;

namespace PelriRia.Tools
{
    /// <summary>
    /// Cuts single images out of an icon that holds several sizes.
    /// </summary>
    public class MultiIcon
    {
        const int HEADER_SIZE = 6;
        const int ENTRY_SIZE = 16;

        byte[] m_data;

        public MultiIcon(Icon icon)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                icon.Save(stream);
                m_data = stream.ToArray();
            }
        }

        /// <summary>
        /// Builds a one-image icon from the index-th entry of the .ico data: the header with a
        /// count of one, the entry with its offset moved behind it, then the image bytes.
        /// </summary>
        public Icon BuildIcon(int index)
        {
            int entry = HEADER_SIZE + index * ENTRY_SIZE;
            int size = BitConverter.ToInt32(m_data, entry + 8);
            int offset = BitConverter.ToInt32(m_data, entry + 12);

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(m_data, 0, 4);
                writer.Write((ushort)1);
                writer.Write(m_data, entry, 12);
                writer.Write(HEADER_SIZE + ENTRY_SIZE);
                writer.Write(m_data, offset, size);
                writer.Flush();
                stream.Position = 0;
                return new Icon(stream);
            }
        }
    }
}
