// Stand-in for the FastDBF library (not on NuGet here): what SqlBatchSrc calls, on a dBASE III file.
using System;
using System.IO;
using System.Text;

namespace SocialExplorer.IO.FastDBF
{
    public class DbfFile
    {
        FileStream stream;
        int count;

        public byte[] Header = new byte[32];

        public void Open(string path, FileMode mode)
        {
            stream = new FileStream(path, mode);
            stream.Read(Header, 0, 32);
            Array.Resize(ref Header, BitConverter.ToInt16(Header, 8));
            stream.Read(Header, 32, Header.Length - 32);
            count = BitConverter.ToInt32(Header, 4);
            stream.Seek(-1, SeekOrigin.End);
        }

        /// <summary>
        /// The stub ignores clearAfterWrite, so the record keeps its values after writing. FastDBF
        /// clears the record when that flag is true.
        /// </summary>
        public void Write(DbfRecord record, bool clearAfterWrite)
        {
            stream.Write(record.Data, 0, record.Data.Length);
            count++;
        }

        public void Close()
        {
            stream.WriteByte(0x1A);
            stream.Position = 4;
            stream.Write(BitConverter.GetBytes(count), 0, 4);
            stream.Close();
        }
    }

    public class DbfRecord
    {
        byte[] header;
        internal byte[] Data;

        public DbfRecord(byte[] header)
        {
            this.header = header;
            Data = Encoding.ASCII.GetBytes(new string(' ', BitConverter.ToInt16(header, 10)));
        }

        public string this[int index]
        {
            set
            {
                int field = 32 + 32 * index, width = header[field + 16], offset = 1;
                for (int p = 32; p < field; p += 32) offset += header[p + 16];
                char type = (char)header[field + 11];
                if (value != "" && type == 'D') value = DateTime.Parse(value).ToString("yyyyMMdd");
                value = (type == 'N' ? value.PadLeft(width) : value.PadRight(width)).Substring(0, width);
                Encoding.ASCII.GetBytes(value, 0, width, Data, offset);
            }
        }
    }
}
