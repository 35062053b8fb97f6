// Stand-in for the FastDBF library, which NuGet does not serve here: only what SqlBatchSrc
// calls, appending records to a dBASE III file whose header is already written.
using System;
using System.IO;
using System.Text;

namespace SocialExplorer.IO.FastDBF
{
    public class DbfHeader
    {
        internal int RecordCount, HeaderLength, RecordLength;
        internal string Types = "";
        internal int[] Offsets = new int[255], Widths = new int[255];

        internal DbfHeader(Stream stream)
        {
            byte[] h = new byte[32];
            stream.Read(h, 0, 32);
            RecordCount = BitConverter.ToInt32(h, 4);
            HeaderLength = BitConverter.ToInt16(h, 8);
            RecordLength = BitConverter.ToInt16(h, 10);
            h = new byte[HeaderLength - 32];
            stream.Read(h, 0, h.Length);
            for (int p = 0, offset = 1; h[p] != 0x0D; p += 32)
            {
                Offsets[Types.Length] = offset;
                Widths[Types.Length] = h[p + 16];
                offset += h[p + 16];
                Types += (char)h[p + 11];
            }
        }
    }

    public class DbfRecord
    {
        DbfHeader header;
        internal byte[] Data;

        public DbfRecord(DbfHeader header)
        {
            this.header = header;
            Data = Encoding.ASCII.GetBytes(new string(' ', header.RecordLength));
        }

        public string this[int index]
        {
            set
            {
                int width = header.Widths[index];
                char type = header.Types[index];
                if (value != "" && type == 'D') value = DateTime.Parse(value).ToString("yyyyMMdd");
                if (value != "" && type == 'L') value = bool.Parse(value) ? "T" : "F";
                if (value.Length > width) value = value.Substring(0, width);
                value = type == 'N' ? value.PadLeft(width) : value.PadRight(width);
                Encoding.ASCII.GetBytes(value, 0, width, Data, header.Offsets[index]);
            }
        }
    }

    public class DbfFile
    {
        FileStream stream;

        public DbfHeader Header { get; private set; }

        public void Open(string path, FileMode mode)
        {
            stream = new FileStream(path, mode, FileAccess.ReadWrite);
            Header = new DbfHeader(stream);
        }

        public void Write(DbfRecord record, bool clearAfterWrite)
        {
            stream.Position = Header.HeaderLength + (long)Header.RecordCount++ * Header.RecordLength;
            stream.Write(record.Data, 0, record.Data.Length);
            if (clearAfterWrite) record.Data = new DbfRecord(Header).Data;
        }

        public void Close()
        {
            stream.Position = Header.HeaderLength + (long)Header.RecordCount * Header.RecordLength;
            stream.WriteByte(0x1A);
            stream.Position = 4;
            stream.Write(BitConverter.GetBytes(Header.RecordCount), 0, 4);
            stream.Close();
        }
    }
}
