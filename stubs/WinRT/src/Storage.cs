//
// STAND-IN: Windows.Storage of the Windows Runtime, which UWP apps store their files with, cannot be
// had here.  These classes do the same over System.IO: the app's local folder is a folder under the
// user's profile (Packages/<program name>/LocalState in the local application data folder) and a
// file's stream is a FileStream.  Only the members that the UWP licensing library calls are here.
//
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    /// <summary>
    /// The data store of the app
    /// </summary>
    public sealed class ApplicationData
    {
        private ApplicationData()
        {
            string name = global::System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "App";
            LocalFolder = new StorageFolder(global::System.IO.Path.Combine(global::System.Environment.GetFolderPath(
                global::System.Environment.SpecialFolder.LocalApplicationData), "Packages", name, "LocalState"));
            global::System.IO.Directory.CreateDirectory(LocalFolder.Path);
        }

        /// <summary>
        /// The data store of the running app
        /// </summary>
        public static ApplicationData Current { get; } = new ApplicationData();

        /// <summary>
        /// The folder of the app's local data
        /// </summary>
        public StorageFolder LocalFolder { get; private set; }
    }

    /// <summary>
    /// A folder
    /// </summary>
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The full path of the folder
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Return the folder at a path (it must exist)
        /// </summary>
        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            if (!global::System.IO.Directory.Exists(path)) throw new global::System.IO.DirectoryNotFoundException(path);
            return Task.FromResult(new StorageFolder(path));
        }

        /// <summary>
        /// Create a new file in the folder (it must not exist)
        /// </summary>
        public Task<StorageFile> CreateFileAsync(string desiredName)
        {
            string path = global::System.IO.Path.Combine(Path, desiredName);
            new global::System.IO.FileStream(path, global::System.IO.FileMode.CreateNew).Dispose();
            return Task.FromResult(new StorageFile(path));
        }
    }

    /// <summary>
    /// A file
    /// </summary>
    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The full path of the file
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Return the file at a path (it must exist)
        /// </summary>
        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            if (!global::System.IO.File.Exists(path)) throw new global::System.IO.FileNotFoundException(path);
            return Task.FromResult(new StorageFile(path));
        }

        /// <summary>
        /// Open the file for reading, or for reading and writing
        /// </summary>
        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            global::System.IO.FileStream stream = (accessMode == FileAccessMode.Read)
                ? new global::System.IO.FileStream(Path, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read, global::System.IO.FileShare.Read)
                : new global::System.IO.FileStream(Path, global::System.IO.FileMode.Open, global::System.IO.FileAccess.ReadWrite);
            return Task.FromResult<IRandomAccessStream>(new FileRandomAccessStream(stream));
        }
    }

    /// <summary>
    /// How a file is opened
    /// </summary>
    public enum FileAccessMode
    {
        /// <summary>For reading</summary>
        Read,
        /// <summary>For reading and writing</summary>
        ReadWrite
    }
}

namespace Windows.Storage.Streams
{
    /// <summary>
    /// Bytes passed to and from the Windows Runtime
    /// </summary>
    public interface IBuffer
    {
    }

    /// <summary>
    /// A buffer over a byte array
    /// </summary>
    internal sealed class ArrayBuffer : IBuffer
    {
        internal ArrayBuffer(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; private set; }
    }

    /// <summary>
    /// A stream that can be read and written at any position
    /// </summary>
    public interface IRandomAccessStream : global::System.IDisposable
    {
        /// <summary>
        /// The size of the stream in bytes
        /// </summary>
        ulong Size { get; set; }
    }

    /// <summary>
    /// The stream of an open file
    /// </summary>
    internal sealed class FileRandomAccessStream : IRandomAccessStream
    {
        internal FileRandomAccessStream(global::System.IO.FileStream stream)
        {
            Stream = stream;
        }

        internal global::System.IO.FileStream Stream { get; private set; }

        public ulong Size
        {
            get { return (ulong)Stream.Length; }
            set { Stream.SetLength((long)value); }
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}

namespace System.IO
{
    /// <summary>
    /// The .NET streams of Windows Runtime streams
    /// </summary>
    public static class WindowsRuntimeStreamExtensions
    {
        /// <summary>
        /// The stream to read a Windows Runtime stream with (it stays open until that is disposed)
        /// </summary>
        public static Stream AsStreamForRead(this global::Windows.Storage.Streams.IRandomAccessStream windowsRuntimeStream)
        {
            return ((global::Windows.Storage.Streams.FileRandomAccessStream)windowsRuntimeStream).Stream;
        }

        /// <summary>
        /// The stream to write a Windows Runtime stream with (it stays open until that is disposed)
        /// </summary>
        public static Stream AsStreamForWrite(this global::Windows.Storage.Streams.IRandomAccessStream windowsRuntimeStream)
        {
            return ((global::Windows.Storage.Streams.FileRandomAccessStream)windowsRuntimeStream).Stream;
        }
    }
}
