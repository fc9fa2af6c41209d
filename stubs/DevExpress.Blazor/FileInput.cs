// Stand-in for DevExpress.Blazor (not served here): DxFileInput, a plain <InputFile> that reports the chosen files
// through SelectedFilesChanged and FilesUploading.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public interface IFileInputSelectedFile
    {
        string Name { get; }
        long Size { get; }
        string Type { get; }
        DateTimeOffset LastModified { get; }
        Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default);
    }

    /// <summary>A file chosen in a DxFileInput (wraps the browser file).</summary>
    public class UploadFileInfo : IFileInputSelectedFile
    {
        private readonly IBrowserFile _file;

        public UploadFileInfo(IBrowserFile file)
        {
            _file = file ?? throw new ArgumentNullException(nameof(file));
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; }
        public string Name => _file.Name;
        public long Size => _file.Size;
        public string Type => _file.ContentType;
        public DateTimeOffset LastModified => _file.LastModified;

        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) =>
            _file.OpenReadStream(maxAllowedSize, cancellationToken);
    }

    public class FilesUploadingEventArgs : EventArgs
    {
        public FilesUploadingEventArgs(IReadOnlyList<IFileInputSelectedFile> files) => Files = files;
        public IReadOnlyList<IFileInputSelectedFile> Files { get; }
        public bool Cancel { get; set; }
    }

    public class DxFileInput : DxComponentBase
    {
        private List<UploadFileInfo> _files = new();
        private string _error;

        [Parameter] public UploadMode UploadMode { get; set; }
        [Parameter] public bool ShowFileList { get; set; } = true;
        [Parameter] public bool AllowMultiFileUpload { get; set; }
        [Parameter] public int MaxFileSize { get; set; }
        [Parameter] public IEnumerable<string> AllowedFileExtensions { get; set; }
        [Parameter] public string AcceptedFileTypes { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public EventCallback<IEnumerable<UploadFileInfo>> SelectedFilesChanged { get; set; }
        [Parameter] public EventCallback<FilesUploadingEventArgs> FilesUploading { get; set; }

        private async Task OnChangeAsync(InputFileChangeEventArgs e)
        {
            _error = null;
            var chosen = (AllowMultiFileUpload ? e.GetMultipleFiles(int.MaxValue) : new[] { e.File }).ToList();
            if (MaxFileSize > 0 && chosen.Any(f => f.Size > MaxFileSize))
            {
                _error = "The file is larger than " + MaxFileSize + " bytes.";
                chosen = chosen.Where(f => f.Size <= MaxFileSize).ToList();
            }
            if (AllowedFileExtensions != null)
            {
                var allowed = AllowedFileExtensions.Select(x => x.StartsWith('.') ? x : "." + x).ToList();
                chosen = chosen.Where(f => allowed.Contains(Path.GetExtension(f.Name), StringComparer.OrdinalIgnoreCase)).ToList();
            }
            _files = chosen.Select(f => new UploadFileInfo(f)).ToList();
            await SelectedFilesChanged.InvokeAsync(_files);
            if (UploadMode == UploadMode.Instant) await UploadAsync();
        }

        private async Task UploadAsync()
        {
            if (_files.Count == 0) return;
            var args = new FilesUploadingEventArgs(_files.Cast<IFileInputSelectedFile>().ToList());
            await FilesUploading.InvokeAsync(args);
            if (!args.Cancel) _files = new List<UploadFileInfo>();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            AddRootAttributes(builder, "dxbl-upload");
            builder.OpenComponent<InputFile>(4);
            builder.AddComponentParameter(5, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChangeAsync));
            builder.AddComponentParameter(6, "AdditionalAttributes", new Dictionary<string, object>
            {
                ["class"] = "dxbl-upload-select-btn form-control",
                ["multiple"] = AllowMultiFileUpload,
                ["disabled"] = !Enabled,
                ["accept"] = AcceptedFileTypes ?? (AllowedFileExtensions == null ? null : string.Join(",", AllowedFileExtensions))
            });
            builder.CloseComponent();
            if (ShowFileList && _files.Count > 0)
            {
                builder.OpenElement(7, "ul");
                builder.AddAttribute(8, "class", "dxbl-upload-file-list");
                builder.OpenRegion(9);
                foreach (var file in _files)
                {
                    builder.OpenElement(0, "li");
                    builder.AddContent(1, file.Name + " (" + file.Size + " bytes)");
                    builder.CloseElement();
                }
                builder.CloseRegion();
                builder.CloseElement();
            }
            if (UploadMode == UploadMode.OnButtonClick && _files.Count > 0)
            {
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "type", "button");
                builder.AddAttribute(12, "class", "dxbl-upload-button btn btn-primary");
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UploadAsync));
                builder.AddContent(14, "Upload");
                builder.CloseElement();
            }
            if (_error != null)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "dxbl-upload-error text-danger");
                builder.AddContent(17, _error);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
