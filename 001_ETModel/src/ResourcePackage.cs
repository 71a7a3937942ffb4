using System.IO;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// A named package of resource files, as a tree of entries under Root that the package fills
    /// in BuildTree; the package reads its files.
    /// </summary>
    public abstract class ResourcePackage
    {
        public string Name { get; }

        public DirectoryEntry Root { get; }

        protected ResourcePackage(string packageName)
        {
            this.Name = packageName;
            this.Root = new DirectoryEntry(this, "", "");
        }

        protected abstract void BuildTree();

        public abstract byte[] ReadAllBytes(FileEntry entry);

        public abstract string ReadAllText(FileEntry entry, Encoding encoding);

        public abstract Stream OpenFile(FileEntry entry);
    }
}
