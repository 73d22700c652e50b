/*
 * Declares two enumerations and a factory interface that creates file and directory entries,
 * optionally through the file system, and exposes a settable root folder entry.
 */
namespace Host.Internal
{
    /// <exclude/>
    public enum EntryKind
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default,

        /// <summary>
        /// Alternate takes 1 and Extended takes 2 by position.
        /// </summary>
        Alternate,

        Extended
    }

    /// <exclude/>
    public enum ValueCode
    {
        Unset,

        Small = 8,

        /// <summary>
        /// Takes the value 9, one after Small's explicit 8.
        /// </summary>
        Medium,

        Large = 12,

        Wide = 14,
        Extra = 98,
        Maximum = 99
    }

    /// <exclude/>
    public interface IFileEntryFactory
    {
        FileEntry MakeFileEntry(string fileName);
        FileEntry MakeFileEntry(string fileName, bool useFileSystem);
        FileEntry MakeFileEntry(string fileName, string entryName, bool useFileSystem);
        FileEntry MakeDirectoryEntry(string directoryName);
        FileEntry MakeDirectoryEntry(string directoryName, bool useFileSystem);

        FolderEntry RootEntry { get; set; }
    }
}
