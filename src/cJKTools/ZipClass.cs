/*
 * Packs one file into a new zip archive or extracts an archive's first file entry, and
 * gzip-compresses or decompresses byte arrays in memory. The archive methods turn a missing input,
 * a non-empty password or any exception into false, while the byte methods let exceptions through.
 */
namespace cJKTools
{
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    /// <summary>Zip archives of one file and byte compression (gzip).</summary>
    public class ZipClass
    {
        /// <summary>Puts the file into a new zip archive; no password support, so sPassword must be empty.</summary>
        public static bool Zip(string sFile, string sZipFile, string sPassword)
        {
            try
            {
                if (!File.Exists(sFile) || !string.IsNullOrEmpty(sPassword)) return false;
                // Create mode makes a new archive, so when sZipFile already exists Open throws and
                // the catch gives false.
                using (ZipArchive zip = ZipFile.Open(sZipFile, ZipArchiveMode.Create))
                {
                    // The entry is named by the text after the last slash or backslash, so
                    // "C:\data\a.txt" is stored as "a.txt".
                    zip.CreateEntryFromFile(sFile, sFile.Split('\\', '/').Last());
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Extracts the first file of the archive to sTarget.</summary>
        public static bool UnZipFile(string sZipFile, string sTarget, string sPassword)
        {
            try
            {
                if (!File.Exists(sZipFile) || !string.IsNullOrEmpty(sPassword)) return false;
                using (ZipArchive zip = ZipFile.OpenRead(sZipFile))
                {
                    // Directory entries have an empty Name, so this takes the first entry that is
                    // a file.
                    ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => e.Name.Length > 0);
                    if (entry == null) return false;
                    entry.ExtractToFile(sTarget, true);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static byte[] Compress(byte[] bData)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The inner using must close the gzip stream before ToArray runs, or the last
                // block and footer are not yet written; ToArray still works on the closed
                // MemoryStream.
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    gz.Write(bData, 0, bData.Length);
                }
                return ms.ToArray();
            }
        }

        public static byte[] Decompress(byte[] bData)
        {
            using (GZipStream gz = new GZipStream(new MemoryStream(bData), CompressionMode.Decompress))
            using (MemoryStream ms = new MemoryStream())
            {
                gz.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
