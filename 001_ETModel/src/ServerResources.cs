using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// The server's resource files: the Config folder beside the program. Initialize starts over
    /// from the folder as it is now.
    /// </summary>
    public class ServerResources
    {
        public static ServerResources I { get; private set; } = new ServerResources();

        private readonly FolderPackage package = new FolderPackage(ConfigHelper.ConfigPath);

        public static void Initialize()
        {
            I = new ServerResources();
        }

        /// <summary>
        /// The files under the folder (a path within the resources) that match the pattern; none when
        /// the folder is missing.
        /// </summary>
        public IEnumerable<FileEntry> GetFileEntries(string path, string searchPattern, SearchOption searchOption)
        {
            string folder = Path.Combine(this.package.Name, path);
            if (!Directory.Exists(folder))
            {
                yield break;
            }
            foreach (string file in Directory.EnumerateFiles(folder, searchPattern, searchOption))
            {
                yield return new FileEntry(this.package, Path.GetFileName(file), Path.GetRelativePath(this.package.Name, file));
            }
        }
    }

    public static class FileEntryExtensions
    {
        public static string ReadAllText(this FileEntry self)
        {
            return self.Package.ReadAllText(self, Encoding.UTF8);
        }
    }
}
