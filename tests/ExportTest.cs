/*
 * Exports two tables through SqlBatchSrc to one temporary DBF path, then checks the raw bytes:
 * field descriptors, record count, fixed-width record text and the trailing 0x1A end marker.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Import_Export_Wizard
{
    public class ExportTest
    {
        [Fact]
        public void ExportsEveryRowOfPeople()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dbf");
            new SqlBatchSrc("localhost", "Sales", "people", path);
            byte[] dbf = File.ReadAllBytes(path);
            string fields = "";
            // Each field descriptor is 32 bytes, starting at offset 32, up to the 0x0D terminator.
            // Each gives its name, type letter and width.
            for (int p = 32; dbf[p] != 0x0D; p += 32)
                fields += Encoding.ASCII.GetString(dbf, p, 11).TrimEnd('\0') + " " + (char)dbf[p + 11] + dbf[p + 16] + ",";
            Assert.Equal("id N11,name C4,born D8,height N20,visits N20,active L1,", fields);
            Assert.Equal(3, BitConverter.ToInt32(dbf, 4));
            // Records start at the header length stored at offset 8. Each begins with one flag
            // byte, a space here.
            Assert.Equal(
                "           1Ada 18151210                1.65          3000000000T" +
                "           2Alan19120623                 1.8                  -7F" +
                "           3                                                     \x1a",
                Encoding.ASCII.GetString(dbf).Substring(BitConverter.ToInt16(dbf, 8)));
            // The second export writes to the same path. Only the file's tail is checked.
            new SqlBatchSrc("localhost", "Sales", "notes", path);
            Assert.EndsWith(" 200".PadRight(255) + "hi".PadRight(254) + "\x1a", File.ReadAllText(path));
        }
    }
}
