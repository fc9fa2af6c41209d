/*
 * Keeps the web host environment passed to its constructor, and pairs a file name with its bytes.
 */
using Microsoft.AspNetCore.Hosting;

namespace _BRIVOLIA_Competitive_Wallboard.Services;

public class FileUpload
{
    private readonly IWebHostEnvironment _environment;

    public FileUpload(IWebHostEnvironment environment)
    {
        _environment = environment;
    }
}

public class UploadedFile
{
    public string FileName { get; set; }
    /// <summary>
    /// Null until set; the parameterless constructor assigns nothing.
    /// </summary>
    public byte[] FileContent { get; set; }

    public UploadedFile() { }
}
