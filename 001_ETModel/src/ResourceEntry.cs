using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A file or folder of a ResourcePackage: its name and its full name within the package.
    /// </summary>
    public abstract class ResourceEntry
    {
        public ResourcePackage Package { get; }

        public string Name { get; }

        public string FullName { get; }

        protected ResourceEntry(ResourcePackage package, string name, string fullName)
        {
            this.Package = package;
            this.Name = name;
            this.FullName = fullName;
        }
    }

    public class DirectoryEntry : ResourceEntry
    {
        private readonly List<ResourceEntry> children = new List<ResourceEntry>();

        public DirectoryEntry(ResourcePackage package, string name, string fullName) : base(package, name, fullName)
        {
        }

        /// <summary>
        /// Adds the child in order; one of the same name is replaced when replace, else kept.
        /// </summary>
        public void AddChild(ResourceEntry child, bool replace)
        {
            int index = this.children.FindIndex(c => c.Name == child.Name);
            if (index < 0)
            {
                this.children.Add(child);
            }
            else if (replace)
            {
                this.children[index] = child;
            }
        }
    }

    public class FileEntry : ResourceEntry
    {
        public FileEntry(ResourcePackage package, string name, string fullName) : base(package, name, fullName)
        {
        }
    }
}
