/*
 * Reads files for each data category from a subfolder of the base folder.
 */
using Scada;
using Scada.Storages;

namespace CommHost
{
    /// <summary>
    /// Represents a storage over a folder, with a subfolder per data category.
    /// </summary>
    internal class FolderStorage(string baseDir) : IStorage
    {
        /// <summary>
        /// The path is built from the base folder, then the category's name as a folder, then the
        /// relative path.
        /// </summary>
        private string GetPath(DataCategory category, string path) =>
            Path.Combine(baseDir, category.ToString(), path);

        public ShortFileInfo GetFileInfo(DataCategory category, string path)
        {
            FileInfo fileInfo = new(GetPath(category, path));
            // A missing file yields a default ShortFileInfo instead of an exception.
            return fileInfo.Exists
                ? new ShortFileInfo { Exists = true, LastWriteTime = fileInfo.LastWriteTime, Length = fileInfo.Length }
                : new ShortFileInfo();
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it.
        /// </summary>
        public TextReader OpenText(DataCategory category, string path) =>
            new StreamReader(GetPath(category, path));
    }
}
