/*
 * Two file endpoints. A POST saves an uploaded file's bytes under the web root. A GET serves an
 * agent image from the configured file location, returning it as PNG or 404.
 */
using _BRIVOLIA_Competitive_Wallboard.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using LanvoLix.Common;

namespace _BRIVOLIA_Competitive_Wallboard.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class FileUploadController : ControllerBase
    {
        private readonly IWebHostEnvironment env;

        public FileUploadController(IWebHostEnvironment env)
        {
            this.env = env;
        }

        [HttpPost]
        public void Post(UploadedFile uploadedFile)
        {
            // GetFileName drops any directory part, so "a/b/logo.png" is saved as "logo.png"
            // directly in the web root. File.Create overwrites an existing file of that name.
            var saveImagePath = Path.Combine(env.WebRootPath, Path.GetFileName(uploadedFile.FileName));
            var newFile = System.IO.File.Create(saveImagePath);
            newFile.Write(uploadedFile.FileContent, 0, uploadedFile.FileContent.Length);
            newFile.Close();
        }
    }

    [Route("api/image")]
    public class ImageController : Controller
    {
        private readonly IConfiguration _configuration;
        private readonly _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings _mySettings;

        public ImageController(IConfiguration configuration,
            _BRIVOLIA_Competitive_Wallboard.Settings.IUserSettings mySettings)
        {
            _configuration = configuration;
            _mySettings = mySettings;
        }

        [HttpGet("{fileName}")]
        public IActionResult GetImage(string fileName)
        {
            var fileLocationPath = _mySettings.FileLocationPath;
            // The result is <FileLocationPath>/Agent/<fileName>, for example "D:\files" and
            // "x.png" give "D:/files/Agent/x.png" after the separator replacement.
            var imagePath = Path.Combine(fileLocationPath, "Agent", fileName).Safe();
            imagePath = imagePath.Replace("\\", "/");
            if (!System.IO.File.Exists(imagePath))
            {
                return NotFound();
            }

            // Every file is served as image/png regardless of its extension.
            const string imageType = "image/png";
            var imageBytes = System.IO.File.ReadAllBytes(imagePath);

            return File(imageBytes, imageType);
        }
    }
}
