// Stand-in for the Windows Runtime's Windows.Storage, Windows.Storage.Streams and
// System.IO.WindowsRuntimeStreamExtensions, which exist only on Windows: the members that
// MyList calls, working on real files through System.IO. Paths take '\' as a folder separator
// as on Windows, and a missing folder or file throws FileNotFoundException as on Windows.
using System.IO;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum FileAccessMode
    {
        ReadWrite
    }

    public sealed class StorageFolder
    {
        private readonly string _path;

        private StorageFolder(string path)
        {
            _path = path;
        }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(path))
            {
                // Thrown at the call, before any task exists, where Windows fails the returned
                // operation; a caller that awaits at once sees the exception either way.
                throw new FileNotFoundException("The system cannot find the file specified.", path);
            }
            return Task.FromResult(new StorageFolder(path));
        }

        // Only OpenIfExists is asked for
        public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            return Task.FromResult(new StorageFolder(Directory.CreateDirectory(Path.Combine(_path, desiredName)).FullName));
        }

        public Task<StorageFile> GetFileAsync(string name)
        {
            string path = Path.Combine(_path, name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The system cannot find the file specified.", path);
            }
            return Task.FromResult(new StorageFile(path));
        }

        // Only ReplaceExisting is asked for
        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            string path = Path.Combine(_path, desiredName);
            File.Create(path).Dispose();
            return Task.FromResult(new StorageFile(path));
        }
    }

    public sealed class StorageFile
    {
        private readonly string _path;

        internal StorageFile(string path)
        {
            _path = path;
        }

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            // The file is opened only at each GetInputStreamAt or GetOutputStreamAt, so a file
            // deleted meanwhile fails there rather than here as on Windows.
            return Task.FromResult<IRandomAccessStream>(new FileRandomAccessStream(_path));
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IRandomAccessStream : System.IDisposable
    {
        IInputStream GetInputStreamAt(ulong position);
        IOutputStream GetOutputStreamAt(ulong position);
    }

    public interface IInputStream : System.IDisposable
    {
    }

    public interface IOutputStream : System.IDisposable
    {
        Task<bool> FlushAsync();
    }

    // As on Windows, each stream taken from it is a stream of its own on the file, so it
    // outlives the random-access stream.
    internal sealed class FileRandomAccessStream : IRandomAccessStream
    {
        private readonly string _path;

        internal FileRandomAccessStream(string path)
        {
            _path = path;
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            return new FileStreamAt(_path, position);
        }

        public IOutputStream GetOutputStreamAt(ulong position)
        {
            return new FileStreamAt(_path, position);
        }

        public void Dispose()
        {
        }
    }

    internal sealed class FileStreamAt : IInputStream, IOutputStream
    {
        internal readonly FileStream Stream;

        internal FileStreamAt(string path, ulong position)
        {
            Stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            Stream.Position = (long)position;
        }

        public async Task<bool> FlushAsync()
        {
            await Stream.FlushAsync();
            return true;
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return ((FileStreamAt)windowsRuntimeStream).Stream;
        }

        public static Stream AsStreamForWrite(this IOutputStream windowsRuntimeStream)
        {
            return ((FileStreamAt)windowsRuntimeStream).Stream;
        }
    }
}
