// Stand-in for the rooted-phone SDK (WP7RootToolsSDK.dll): the phone's files are those under
// PHONE_ROOT, named in the phone's form (\My Documents\...), and its registry is
// PHONE_ROOT/registry.txt, a line HKEY_CURRENT_USER\Software\...\Key\ValueName=value.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneStandIn;

namespace WP7RootToolsSDK
{
    public class FileSystemEntry
    {
        internal FileSystemEntry(string path, bool isFolder)
        {
            Path = path;
            IsFolder = isFolder;
            Name = path.TrimEnd('\\').Split('\\').Last();
        }

        public string Path { get; private set; }

        public string Name { get; private set; }

        public bool IsFolder { get; private set; }
    }

    public class Folder : FileSystemEntry
    {
        internal Folder(string path) : base(path, true)
        {
        }

        /// <summary>
        /// The files and folders in this folder, by name.
        /// </summary>
        public List<FileSystemEntry> GetSubItems()
        {
            string folder = Path.TrimEnd('\\') + "\\";
            DirectoryInfo directory = new DirectoryInfo(PhoneStorage.PathOf(Path));
            return directory.GetFileSystemInfos()
                .OrderBy(item => item.Name, System.StringComparer.Ordinal)
                .Select(item => new FileSystemEntry(folder + item.Name, item is DirectoryInfo))
                .ToList();
        }
    }

    public static class FileSystem
    {
        public static Folder GetFolder(string path)
        {
            return new Folder(path);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(PhoneStorage.PathOf(path));
        }

        public static void DeleteFile(string path)
        {
            File.Delete(PhoneStorage.PathOf(path));
        }
    }

    public class FileStream
    {
        private readonly System.IO.FileStream file;

        public FileStream(string path)
        {
            file = File.OpenRead(PhoneStorage.PathOf(path));
        }

        public long Length { get { return file.Length; } }

        public int Read(byte[] buffer, int offset, int count)
        {
            return file.Read(buffer, offset, count);
        }

        public void Close()
        {
            file.Close();
        }
    }

    public enum RegistryHyve { HKEY_CLASSES_ROOT, HKEY_CURRENT_USER, HKEY_LOCAL_MACHINE, HKEY_USERS }

    public static class Registry
    {
        /// <summary>
        /// The value's text, or null when the registry does not hold it.
        /// </summary>
        public static string GetStringValue(RegistryHyve hyve, string key, string valueName)
        {
            string registry = PhoneStorage.PathOf("registry.txt");
            if (!File.Exists(registry))
            {
                return null;
            }
            string name = hyve + "\\" + key + "\\" + valueName + "=";
            return File.ReadAllLines(registry)
                .Where(line => line.StartsWith(name, System.StringComparison.OrdinalIgnoreCase))
                .Select(line => line.Substring(name.Length))
                .LastOrDefault();
        }
    }

    public static class Environment
    {
        /// <summary>
        /// The stand-in phone is the rooted one that the SDK is made for.
        /// </summary>
        public static bool HasRootAccess()
        {
            return true;
        }
    }
}
