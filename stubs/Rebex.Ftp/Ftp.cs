// Stand-in for Rebex.Net.Ftp (Rebex.Ftp): the members the app calls, done for real by FluentFTP's FtpClient.
// The server name may carry a port ("host:port"), else the port given to ConnectAsync, else the FTP port 21.
// FluentFTP connects and logs in in one step, so ConnectAsync keeps the address and LoginAsync opens the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FluentFTP;
using Rebex.IO;

namespace Rebex.Net
{
    public class NetworkSessionException : Exception
    {
        public NetworkSessionException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>The server answered with an error; the message starts with its reply code.</summary>
    public class FtpException : NetworkSessionException
    {
        public FtpException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>The server could not be reached.</summary>
    public class ProxySocketException : NetworkSessionException
    {
        public ProxySocketException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class FtpResponse
    {
        internal FtpResponse(FtpReply reply) { Group = reply.Code?.Length > 0 ? reply.Code[0] - '0' : 0; }

        public int Group { get; }
    }

    public class FtpItem
    {
        internal FtpItem(string path, bool isFile) { Path = path; IsFile = isFile; }

        public string Path { get; }
        public bool IsFile { get; }
    }

    public class FtpItemCollection : List<FtpItem> { }

    public class Ftp : IDisposable
    {
        private readonly Client _client = new Client();
        private FtpReply _reply;
        private int _timeout;

        private sealed class Client : FtpClient
        {
            internal string LoginReply;

            protected override void Authenticate(string userName, string password, string account)
            {
                base.Authenticate(userName, password, account);
                LoginReply = LastReply.Message;
            }
        }

        /// <summary>Milliseconds; 0 keeps the library's defaults.</summary>
        public int Timeout
        {
            get => _timeout;
            set
            {
                _timeout = value;
                if (value <= 0) return;
                _client.Config.ConnectTimeout = _client.Config.ReadTimeout = value;
                _client.Config.DataConnectionConnectTimeout = _client.Config.DataConnectionReadTimeout = value;
            }
        }

        public Encoding Encoding { get => _client.Encoding; set => _client.Encoding = value; }

        public Task<string> ConnectAsync(string serverName, int serverPort)
        {
            _client.Port = serverPort;
            return ConnectAsync(serverName);
        }

        public Task<string> ConnectAsync(string serverName)
        {
            int i = serverName.LastIndexOf(':');
            if (i > 0 && serverName.IndexOf(':') == i && int.TryParse(serverName.Substring(i + 1), out int port)) {
                _client.Port = port;
                serverName = serverName.Substring(0, i);
            }
            _client.Host = serverName;
            // Rebex's ConnectAsync opens the connection and returns the server's welcome message.
            // This one contacts nothing and returns only the stored host and port, so a bad
            // address or port first fails in LoginAsync.
            return Task.FromResult($"{_client.Host}:{_client.Port}");
        }

        public Task<string> LoginAsync(string userName, string password) => RunAsync(() => {
            _client.Credentials = new NetworkCredential(userName, password);
            try {
                _client.Connect();
            } catch (IOException ex) when (!_client.IsConnected) {
                throw new ProxySocketException(ex.Message, ex);
            }
            return _client.LoginReply;
        });

        public string GetCurrentDirectory() => Run(() => _client.GetWorkingDirectory());

        public void ChangeDirectory(string path) => Run(() => Check(_client.Execute("CWD " + path)));

        public void SendCommand(string command) => Run(() => _reply = _client.Execute(command));

        /// <summary>
        /// Rebex reads the server's next reply here. This stub reads nothing from the server and
        /// wraps the reply that SendCommand already stored, so calling it again returns the same
        /// group.
        /// </summary>
        public FtpResponse ReadResponse() => new FtpResponse(_reply);

        public bool DirectoryExists(string path) => Run(() => _client.DirectoryExists(path));

        public bool FileExists(string path) => Run(() => _client.FileExists(path));

        public Task<bool> FileExistsAsync(string path) => RunAsync(() => _client.FileExists(path));

        public void CreateDirectory(string path) => Run(() => Check(_client.Execute("MKD " + path)));

        public Task CreateDirectoryAsync(string path) => RunAsync(() => Check(_client.Execute("MKD " + path)));

        public void Rename(string fromPath, string toPath) => Run(() => { _client.Rename(fromPath, toPath); return true; });

        public Task DeleteFileAsync(string path) => RunAsync(() => { _client.DeleteFile(path); return true; });

        public Task<DateTime> GetFileDateTimeAsync(string path) => RunAsync(() => {
            var time = _client.GetModifiedTime(path);
            if (time == DateTime.MinValue) throw new FtpException("550 " + path);
            return DateTime.SpecifyKind(time, DateTimeKind.Utc);
        });

        public Task<long> PutFileAsync(Stream sourceStream, string remotePath, object state = null) => RunAsync(() => {
            var source = sourceStream.CanSeek ? sourceStream : Copy(sourceStream);
            long start = source.Position;
            if (_client.UploadStream(source, remotePath, FtpRemoteExists.Overwrite) == FtpStatus.Failed)
                throw new FtpException("Upload failed: " + remotePath);
            return source.Length - start;
        });

        public Task<long> GetFileAsync(string remotePath, Stream targetStream) => RunAsync(() => {
            long start = targetStream.CanSeek ? targetStream.Position : 0;
            if (!_client.DownloadStream(targetStream, remotePath)) throw new FtpException("Download failed: " + remotePath);
            return targetStream.CanSeek ? targetStream.Position - start : _client.GetFileSize(remotePath);
        });

        public Task<long> GetFileAsync(string remotePath, string localPath) => GetFileAsync(remotePath, localPath, 0, 0);

        public Task<long> GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset) => RunAsync(() => {
            using var fs = new FileStream(localPath, FileMode.OpenOrCreate, FileAccess.Write);
            fs.SetLength(localOffset);
            fs.Position = localOffset;
            if (!_client.DownloadStream(fs, remotePath, remoteOffset)) throw new FtpException("Download failed: " + remotePath);
            return fs.Length - localOffset;
        });

        public Task<FtpItemCollection> GetItemsAsync(string remotePath, TraversalMode traversalMode) =>
            RunAsync(() => RemoteItems(remotePath, traversalMode));

        /// <summary>
        /// Only files are deleted, so in recursive mode the subdirectories and anything inside them
        /// remain. Rebex removes the whole tree in recursive mode.
        /// </summary>
        public Task DeleteAsync(string remotePath, TraversalMode traversalMode) => RunAsync(() => {
            foreach (var item in RemoteItems(remotePath, traversalMode).Where(x => x.IsFile)) _client.DeleteFile(item.Path);
            return true;
        });

        public Task DeleteAsync(FileSet set, TraversalMode traversalMode) => RunAsync(() => {
            foreach (var path in RemoteFiles(set)) _client.DeleteFile(path);
            return true;
        });

        /// <summary>
        /// The TransferMethod argument is ignored, so Move leaves the remote files in place as Copy
        /// does. Rebex deletes each source after a Move.
        /// </summary>
        public Task DownloadAsync(FileSet set, string localPath, TransferMethod method, ActionOnExistingFiles action) =>
            RunAsync(() => { foreach (var path in RemoteFiles(set)) Download(path, localPath, action); return true; });

        public Task DownloadAsync(string remotePath, string localPath, TraversalMode traversalMode, TransferMethod method,
                                  ActionOnExistingFiles action) => RunAsync(() => {
            foreach (var item in RemoteItems(remotePath, traversalMode).Where(x => x.IsFile)) Download(item.Path, localPath, action);
            return true;
        });

        /// <summary>
        /// The TransferMethod argument is ignored here too, so Move leaves the local files in place
        /// as Copy does. Rebex deletes each source after a Move.
        /// </summary>
        public Task UploadAsync(FileSet set, string remotePath, TransferMethod method, ActionOnExistingFiles action, object state) =>
            RunAsync(() => { foreach (var file in set.GetLocalItems()) Upload(file, remotePath, action); return true; });

        /// <summary>
        /// The traversalMode argument is ignored. A directory path uploads only the files directly
        /// in that directory, while Rebex's recursive mode also uploads its subdirectories.
        /// </summary>
        public Task UploadAsync(string localPath, string remotePath, TraversalMode traversalMode, TransferMethod method,
                                ActionOnExistingFiles action, object state) => RunAsync(() => {
            IEnumerable<string> files = FileSet.HasMask(localPath)
                ? new FileSet(Path.GetDirectoryName(localPath), Path.GetFileName(localPath)).GetLocalItems()
                : Directory.Exists(localPath) ? Directory.GetFiles(localPath) : new[] { localPath };
            foreach (var file in files) Upload(file, remotePath, action);
            return true;
        });

        public void Dispose() => _client.Dispose();

        private static string Combine(string dir, string name) => dir.Length == 0 ? name : dir.TrimEnd('/') + "/" + name;

        /// <summary>
        /// TraversalMode.Recursive never descends into subdirectories here. It lists only the one
        /// directory and keeps only its files, while NonRecursive also returns the subdirectories.
        /// Rebex walks the whole tree in recursive mode.
        /// </summary>
        private FtpItemCollection RemoteItems(string path, TraversalMode mode)
        {
            var result = new FtpItemCollection();
            string dir = path, mask = "*";
            if (FileSet.HasMask(path)) {
                int i = path.LastIndexOf('/');
                dir = i < 0 ? "" : path.Substring(0, i + (i == 0 ? 1 : 0));
                mask = path.Substring(i + 1);
            } else if (_client.FileExists(path)) {
                result.Add(new FtpItem(path, true));
                return result;
            } else if (!_client.DirectoryExists(path)) {
                throw new FtpException("550 " + path);
            }
            foreach (var item in _client.GetListing(dir)) {
                bool isFile = item.Type == FtpObjectType.File;
                if ((isFile || mode == TraversalMode.NonRecursive) && FileSet.MaskMatch(mask, item.Name))
                    result.Add(new FtpItem(Combine(dir, item.Name), isFile));
            }
            return result;
        }

        private IEnumerable<string> RemoteFiles(FileSet set) =>
            _client.GetListing(set.BasePath).Where(x => x.Type == FtpObjectType.File && set.IsMatch(x.Name))
                   .Select(x => Combine(set.BasePath, x.Name)).ToList();

        private void Download(string remote, string localDir, ActionOnExistingFiles action)
        {
            var local = Path.Combine(localDir, Path.GetFileName(remote));
            var mode = action == ActionOnExistingFiles.ResumeIfPossible ? FtpLocalExists.Resume : FtpLocalExists.Overwrite;
            if (File.Exists(local)) {
                if (action == ActionOnExistingFiles.Rename) local = Unique(local, File.Exists);
                else if (!Replace(action, local, remote, true)) return;
            }
            if (_client.DownloadFile(local, remote, mode) == FtpStatus.Failed) throw new FtpException("Download failed: " + remote);
        }

        private void Upload(string local, string remoteDir, ActionOnExistingFiles action)
        {
            var remote = Combine(remoteDir, Path.GetFileName(local));
            var mode = action == ActionOnExistingFiles.ResumeIfPossible ? FtpRemoteExists.Resume : FtpRemoteExists.Overwrite;
            if (action != ActionOnExistingFiles.OverwriteAll && _client.FileExists(remote)) {
                if (action == ActionOnExistingFiles.Rename) remote = Unique(remote, _client.FileExists);
                else if (!Replace(action, local, remote, false)) return;
            }
            if (_client.UploadFile(local, remote, mode) == FtpStatus.Failed) throw new FtpException("Upload failed: " + local);
        }

        /// <summary>Whether an existing target is replaced.</summary>
        private bool Replace(ActionOnExistingFiles action, string local, string remote, bool download)
        {
            switch (action) {
                case ActionOnExistingFiles.ThrowException:
                    throw new FtpException("Target exists: " + (download ? local : remote));
                case ActionOnExistingFiles.SkipAll:
                    return false;
                case ActionOnExistingFiles.OverwriteOlder:
                    var localTime = File.GetLastWriteTimeUtc(local);
                    var remoteTime = _client.GetModifiedTime(remote);
                    return download ? remoteTime > localTime : localTime > remoteTime;
                case ActionOnExistingFiles.OverwriteDifferentSize:
                    return new FileInfo(local).Length != _client.GetFileSize(remote);
                case ActionOnExistingFiles.OverwriteDifferentChecksum:
                    return _client.CompareFile(local, remote, FtpCompareOption.Checksum) != FtpCompareResult.Equal;
                default:
                    return true;
            }
        }

        private static string Unique(string path, Func<string, bool> exists)
        {
            var stem = path.Substring(0, path.Length - Path.GetExtension(path).Length);
            for (int n = 1; ; n++) {
                var candidate = $"{stem}[{n}]{Path.GetExtension(path)}";
                if (!exists(candidate)) return candidate;
            }
        }

        private static Stream Copy(Stream source)
        {
            var ms = new MemoryStream();
            source.CopyTo(ms);
            ms.Position = 0;
            return ms;
        }

        private static bool Check(FtpReply reply) =>
            reply.Success ? true : throw new FtpException(reply.Code + " " + reply.Message);

        private static T Run<T>(Func<T> work)
        {
            try {
                return work();
            } catch (Exception ex) {
                var mapped = Map(ex);
                if (mapped == ex) throw;
                throw mapped;
            }
        }

        private static Task<T> RunAsync<T>(Func<T> work) => Task.Run(() => Run(work));

        private static Exception Map(Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException) {
                if (e is NetworkSessionException) return e;
                if (e is FluentFTP.Exceptions.FtpCommandException c) return new FtpException(c.Message.Contains(c.CompletionCode) ? c.Message : c.CompletionCode + " " + c.Message, ex);
                if (e is SocketException) return new ProxySocketException(e.Message, ex);
                if (e is TimeoutException || e is IOException && e.GetType() == typeof(IOException))
                    return new NetworkSessionException(e.Message, ex);
            }
            return ex is FluentFTP.Exceptions.FtpException ? new FtpException(ex.Message, ex) : ex;
        }
    }
}
