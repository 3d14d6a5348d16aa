// Stand-in for Dropbox.Api.Files and Dropbox.Api.FileProperties: the routes the app calls, done on the local
// folder named by QUALATRA_DROPBOX (see DropboxClient.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dropbox.Api.FileProperties
{
    public class PropertyGroup { }
}

namespace Dropbox.Api.Files
{
    using Dropbox.Api.FileProperties;

    public class Metadata
    {
        internal Metadata(string name, string pathLower) { Name = name; PathLower = pathLower; }

        public string Name { get; }
        public string PathLower { get; }
        public virtual bool IsFile => false;
    }

    public class FileMetadata : Metadata
    {
        internal FileMetadata(string name, string pathLower) : base(name, pathLower) { }

        public override bool IsFile => true;
    }

    public class FolderMetadata : Metadata
    {
        internal FolderMetadata(string name, string pathLower) : base(name, pathLower) { }
    }

    public class ListFolderResult
    {
        internal ListFolderResult(IList<Metadata> entries) { Entries = entries; }

        public IList<Metadata> Entries { get; }
    }

    public class DeleteResult
    {
        internal DeleteResult(Metadata metadata) { Metadata = metadata; }

        public Metadata Metadata { get; }
    }

    public class DeleteArg
    {
        public DeleteArg(string path) { Path = path; }

        public string Path { get; }
    }

    public class GetMetadataArg
    {
        public GetMetadataArg(string path) { Path = path; }

        public string Path { get; }
    }

    public abstract class WriteMode
    {
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();

            private Overwrite() { }
        }
    }

    public interface IDownloadResponse<T> : IDisposable
    {
        Task<Stream> GetContentAsStreamAsync();
    }

    public class FilesUserRoutes
    {
        private sealed class DownloadResponse : IDownloadResponse<FileMetadata>
        {
            private readonly Stream _content;

            public DownloadResponse(string file) { _content = File.OpenRead(file); }

            public Task<Stream> GetContentAsStreamAsync() => Task.FromResult(_content);

            public void Dispose() => _content.Dispose();
        }

        /// <summary>
        /// Every entry comes back in one result with no cursor, whereas Dropbox may page a listing
        /// (has_more) and needs list_folder/continue for the rest.
        /// </summary>
        public Task<ListFolderResult> ListFolderAsync(string path) => Run(() => {
            var dir = Resolve(path);
            if (!Directory.Exists(dir)) throw new DropboxException(File.Exists(dir) ? "path/not_folder/" : "path/not_found/");
            return new ListFolderResult(Directory.EnumerateFileSystemEntries(dir).Select(Describe).ToList());
        });

        public Task<Metadata> GetMetadataAsync(GetMetadataArg arg) => Run(() => Describe(Existing(arg.Path, "path")));

        public Task<DeleteResult> DeleteV2Async(string path) => Run(() => {
            var target = Existing(path, "path_lookup");
            var metadata = Describe(target);
            if (Directory.Exists(target)) Directory.Delete(target, true);
            else File.Delete(target);
            return new DeleteResult(metadata);
        });

        public Task<DeleteResult> DeleteV2Async(DeleteArg arg) => DeleteV2Async(arg.Path);

        /// <summary>
        /// mode, autorename, mute, propertyGroups, strictConflict and contentHash are ignored here:
        /// the file is always overwritten, never renamed, and the body is never checked against a
        /// hash.
        /// </summary>
        public Task<FileMetadata> UploadAsync(string path, WriteMode mode, bool autorename, DateTime? clientModified, bool mute,
                                              IEnumerable<PropertyGroup> propertyGroups, bool strictConflict, string contentHash,
                                              Stream body) => Run(() => {
            var file = Resolve(path);
            if (Directory.Exists(file) || path.TrimEnd('/').Length == 0) throw new DropboxException("path/conflict/folder/");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var fs = File.Create(file)) body.CopyTo(fs);
            if (clientModified.HasValue) File.SetLastWriteTimeUtc(file, clientModified.Value);
            return (FileMetadata)Describe(file);
        });

        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path) => Run<IDownloadResponse<FileMetadata>>(() => {
            var file = Existing(path, "path");
            if (Directory.Exists(file)) throw new DropboxException("path/not_file/");
            return new DownloadResponse(file);
        });

        private static Task<T> Run<T>(Func<T> work) => Task.Run(work);

        private static string Root
        {
            get {
                var root = Environment.GetEnvironmentVariable("QUALATRA_DROPBOX");
                if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                    throw new DropboxException("QUALATRA_DROPBOX does not name an existing folder");
                return Path.GetFullPath(root);
            }
        }

        /// <summary>Maps a Dropbox path to the local file, each segment matched without regard to case.</summary>
        private static string Resolve(string path)
        {
            if (path == null || path.Length > 0 && path[0] != '/') throw new DropboxException("path/malformed_path/");
            var current = Root;
            foreach (var segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) {
                if (segment == "." || segment == "..") throw new DropboxException("path/malformed_path/");
                var exact = Path.Combine(current, segment);
                current = File.Exists(exact) || Directory.Exists(exact) || !Directory.Exists(current)
                    ? exact
                    : Directory.EnumerateFileSystemEntries(current)
                               .FirstOrDefault(e => string.Equals(Path.GetFileName(e), segment, StringComparison.OrdinalIgnoreCase)) ?? exact;
            }
            return current;
        }

        private static string Existing(string path, string error)
        {
            var target = Resolve(path);
            if (!File.Exists(target) && !Directory.Exists(target) || target == Root) throw new DropboxException(error + "/not_found/");
            return target;
        }

        private static Metadata Describe(string local)
        {
            var name = Path.GetFileName(local);
            var lower = "/" + Path.GetRelativePath(Root, local).Replace('\\', '/').ToLowerInvariant();
            return Directory.Exists(local) ? new FolderMetadata(name, lower) : new FileMetadata(name, lower);
        }
    }
}
