/*
 * Extracts a zip archive into a folder, overwriting files already there.
 */
using System.IO.Compression;

public class PackageZip
{
    public void UnZipFile(string zipFilePath, string destination)
    {
        ZipFile.ExtractToDirectory(zipFilePath, destination, true);
    }
}
