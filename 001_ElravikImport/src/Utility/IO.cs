/*
 * Two file helpers: one reads a whole file into a byte array, and the other wraps a string in a
 * memory stream using the given encoding, UTF-8 by default.
 */
using System.Text;

namespace Elravik.Import.Utility
{
    public class IO
    {
        public static byte[] ConvertToBinary(string filePath)
        {
            byte[] myData;

            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            using (var br = new System.IO.BinaryReader(fs))
            {
                myData = br.ReadBytes((int)fs.Length);
            }

            return myData;
        }
        public static System.IO.Stream ConvertTextToStream(string str, System.Text.Encoding enc = null)
        {
            enc = enc ?? System.Text.Encoding.UTF8;
            // A null string gives an empty stream, and GetBytes writes no byte order mark.
            return new System.IO.MemoryStream(enc.GetBytes(str ?? ""));
        }
    }
}
