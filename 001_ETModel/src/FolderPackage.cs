/*
 * Indexes a folder on disk as a resource package. The constructor walks the folder recursively and
 * adds a DirectoryEntry for each subfolder and a FileEntry for each file under its parent, named
 * relative to the package folder. Reads join the folder path with an entry's relative name.
 */
using System.IO;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// 基于文件夹查找资源
    /// </summary>
    public class FolderPackage : ResourcePackage
    {
        public FolderPackage(string packageName) : base(packageName)
        {
            this.BuildTree();
        }

        protected override void BuildTree()
        {
            // A missing folder leaves the tree empty instead of throwing.
            if (!Directory.Exists(this.Name))
            {
                return;
            }

            int prefixLength = this.Name.Length;
            // The prefix also covers the separator. For "Res" (length 3) it becomes 4, so
            // "Res/a.txt" yields "a.txt". "Res/" already ends in one and stays at 4.
            if (this.Name[prefixLength - 1] != '/' && this.Name[prefixLength - 1] != '\\')
            {
                ++prefixLength;
            }

            this.BuildTree(this.Root, this.Name, prefixLength);
        }

        private void BuildTree(DirectoryEntry parent, string path, int prefixLength)
        {
            // Each subfolder is added and fully walked before this folder's own files.
            foreach (string directoryPath in Directory.EnumerateDirectories(path))
            {
                var directoryName = Path.GetFileName(directoryPath);

                var fullName = directoryPath.Substring(prefixLength);
                var child = new DirectoryEntry(this, directoryName, fullName);
                parent.AddChild(child, false);

                this.BuildTree(child, directoryPath, prefixLength);
            }

            foreach (string filePath in Directory.EnumerateFiles(path))
            {
                var fileName = Path.GetFileName(filePath);

                var fullName = filePath.Substring(prefixLength);
                var entry = new FileEntry(this, fileName, fullName);
                parent.AddChild(entry, false);
            }
        }

        public override byte[] ReadAllBytes(FileEntry entry)
        {
            return File.ReadAllBytes(Path.Combine(this.Name, entry.FullName));
        }

        public override string ReadAllText(FileEntry entry, Encoding encoding)
        {
            return File.ReadAllText(Path.Combine(this.Name, entry.FullName), encoding);
        }

        public override Stream OpenFile(FileEntry entry)
        {
            return File.OpenRead(Path.Combine(this.Name, entry.FullName));
        }
    }
}
