/*
 * Checks ObjectPath against real folders: GetFiles listing order and its exception on a missing
 * folder, and reassigning Path after a folder moves on disk. Every path is built under root, so
 * Dispose can clean up all of it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DialogForWPF.Tests
{
    /// <summary>
    /// Each test gets its own new temporary folder, removed afterwards.
    /// </summary>
    public class ObjectPathTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory("DialogForWPF.Tests.").FullName;

        public void Dispose()
        {
            // The recursive flag lets Delete remove the files and folders the tests create;
            // without it Delete throws on a non-empty folder.
            Directory.Delete(root, true);
        }

        // FileDialogの一覧: フォルダーが先、ファイルが後
        [Fact]
        public void GetFilesListsFoldersBeforeFilesAsOnDisk()
        {
            File.WriteAllText(Path.Combine(root, "a.txt"), "");
            Directory.CreateDirectory(Path.Combine(root, "z_folder"));
            File.WriteAllText(Path.Combine(root, "b.png"), "");

            var listed = ObjectPath.GetFiles(root);

            Assert.Equal(3, listed.Count);
            Assert.Equal("z_folder", listed[0].Name);
            Assert.False(listed[0].IsFile);
            // The files are sorted before comparing, so only the folders-first rule is asserted
            // and not the order among files.
            Assert.Equal(new[] { "a.txt", "b.png" }, listed.Skip(1).Select(x => x.Name).OrderBy(x => x));
            Assert.All(listed.Skip(1), x => Assert.True(x.IsFile));
            Assert.All(listed, x => Assert.True(x.Exists));
        }

        // CurrentDirectoryのアクセスエラーはこの例外を受ける
        [Fact]
        public void GetFilesOnMissingFolderThrows()
        {
            // ThrowsAny also accepts subclasses such as DirectoryNotFoundException, which
            // Assert.Throws would reject.
            Assert.ThrowsAny<IOException>(() => ObjectPath.GetFiles(Path.Combine(root, "missing")));
        }

        // 名前の変更とフォルダーの移動の後にPathを付け替える
        [Fact]
        public void PathSetterTrimsTrailingBackslashAndKeepsExistsAndIsFile()
        {
            string old_path = Path.Combine(root, "old");
            string new_path = Path.Combine(root, "new");
            Directory.CreateDirectory(old_path);
            var folder = new ObjectPath(old_path);
            Directory.Move(old_path, new_path);

            // The folder has already moved, so the object still holds the old path until it is
            // reassigned here.
            folder.Path = new_path + "\\";

            Assert.Equal(new_path, folder.Path);
            Assert.Equal("new", folder.Name);
            Assert.True(folder.Exists);
            Assert.False(folder.IsFile);
        }
    }
}
