/*
 * Unpacks every entry of a zip file into a folder through SharpZipLib's FastZip, passing no file
 * filter.
 */
using ICSharpCode.SharpZipLib.Zip;

namespace DongleUpgrade
{
    public class DecompressionZip
    {
        public static void UnZip(string zipFile, string folder)
        {
            new FastZip().ExtractZip(zipFile, folder, null);
        }
    }
}
