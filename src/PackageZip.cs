using System.IO.Compression;

public class PackageZip
{
    /// <summary>
    /// Extracts the zip into folder, making it and overwriting what is there
    /// </summary>
    public void UnZipFile(string zipPath, string folder)
    {
        ZipFile.ExtractToDirectory(zipPath, folder, true);
    }
}
