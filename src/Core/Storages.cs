using SkiaSharp;

namespace belmerel.Core.Abstractions.Services.Storages
{
    /// <summary>What a storage run did: Path is the web path of the file it last wrote.</summary>
    public class Result
    {
        public bool Success { get; set; } = true;
        public string? Message { get; set; }
        public string? Path { get; set; }
    }
}

namespace belmerel.Core.Implements.Services.Storages
{
    using belmerel.Core.Abstractions.Services.Storages;

    public class FolderSetting
    {
        public string SubPath { get; set; } = string.Empty;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>Components:StorageServices:FileSettings of the configuration.</summary>
    public class FileSettings
    {
        public string FileUploadRootSubPath { get; set; } = string.Empty;
        public Dictionary<string, FolderSetting> FolderMatched { get; set; } = new();
    }

    public class StorageServicesProvider
    {
        public static StorageServicesProvider Instance { get; } = new();

        public StorageService CreateService() => new(global::Program.ContentRoot);
    }

    /// <summary>Files under the content root: uploads are cropped and re-encoded.</summary>
    public class StorageService(string root)
    {
        private readonly Result result = new();

        /// <summary>Runs the work and reports it; a failure is reported, not thrown.</summary>
        public async Task<Result> Do(Func<StorageService, Task> work)
        {
            try
            {
                await work(this);
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Crops the image to the folder's box (a zero width or height keeps the image's own) and
        /// writes it in the given format under a new name in the folder.
        /// </summary>
        public async Task FileUpload(Stream stream, (string Path, int Left, int Top, int Width, int Height) folder,
            (string Type, SKEncodedImageFormat Encoding) convertType)
        {
            using var bitmap = SKBitmap.Decode(stream) ?? throw new InvalidDataException("The file is not an image.");
            var box = SKRectI.Create(folder.Left, folder.Top,
                folder.Width > 0 ? folder.Width : bitmap.Width - folder.Left,
                folder.Height > 0 ? folder.Height : bitmap.Height - folder.Top);
            box.Intersect(new SKRectI(0, 0, bitmap.Width, bitmap.Height));
            using var cropped = new SKBitmap();
            if (box.IsEmpty || !bitmap.ExtractSubset(cropped, box))
                throw new InvalidDataException("The crop box lies outside the image.");
            using var data = SKImage.FromBitmap(cropped).Encode(convertType.Encoding, 90);

            string name = Guid.NewGuid().ToString("N") + convertType.Type;
            Directory.CreateDirectory(Path.Combine(root, folder.Path));
            await using (var file = File.Create(Path.Combine(root, folder.Path, name)))
                data.SaveTo(file);
            result.Path = "/" + Path.Combine(folder.Path, name).Replace('\\', '/').Replace("wwwroot/", "");
        }

        /// <summary>Removes the folder and what it holds.</summary>
        public Task FileDelete((string Path, int Left, int Top, int Width, int Height) folder) =>
            FileDelete(Path: folder.Path);

        /// <summary>Removes the file or folder at the path, if there is one.</summary>
        public Task FileDelete(string Path)
        {
            var full = System.IO.Path.Combine(root, Path);
            if (File.Exists(full)) File.Delete(full);
            else if (Directory.Exists(full)) Directory.Delete(full, true);
            return Task.CompletedTask;
        }
    }
}

namespace belmerel.Core.Implements.Tasks
{
    public class TaskProvider
    {
        public static TaskProvider Instance { get; } = new();

        public Task<T> CreateTask<T>(Func<Task<T>> work) => Task.Run(work);

        public Task CreateTask(Func<Task> work) => Task.Run(work);
    }
}
