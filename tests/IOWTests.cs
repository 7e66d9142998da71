/*
 * Checks the argument guards of the IOW wrappers for paths, files, streams and directories, each
 * of which must throw before the underlying library is called. Each assert passes a null, empty,
 * blank or disallowed value and checks the exception type and, where it matters, which parameter
 * is named.
 */
using System;
using System.IO;
using IOW;
using Xunit;

namespace Tests
{
    /// <summary>
    /// AlphaFS のファイル操作と kernel32 はここでは動かないため、その前に行う処理を確かめる
    /// </summary>
    public class IOWTests
    {
        [Fact]
        public void PathW_CombinesAndRejectsEmptyDirectoryName()
        {
            // 区切り文字は実行環境のもの（Windows では '\'）
            string sep = Path.DirectorySeparatorChar.ToString();
            Assert.Equal("share" + sep + "a", PathW.Combine("share", "a"));
            // An absolute second part wins, so the first part is dropped.
            Assert.Equal(sep + "abs", PathW.Combine("share", sep + "abs"));
            Assert.Throws<ArgumentNullException>(() => PathW.Combine(null, "a"));
            Assert.Throws<ArgumentException>(() => PathW.GetDirectoryName(""));
        }

        [Fact]
        public void FileStreamW_RejectsBadPathAndInheritableShareBeforeOpening()
        {
            Assert.Throws<ArgumentNullException>(() => new FileStreamW(null, FileMode.Open, FileAccess.Read));
            Assert.Throws<ArgumentException>(() => new FileStreamW("   ", FileMode.Open, FileAccess.Read));
            // FileShare.Inheritable is refused even with a valid path and mode.
            Assert.Throws<ArgumentException>(() => new FileStreamW("a.txt", FileMode.Open, FileAccess.Read, FileShare.Inheritable));
        }

        [Fact]
        public void FileW_RejectsNullAndEmptyPathsBeforeTheLibrary()
        {
            Assert.Throws<ArgumentNullException>(() => FileW.Delete(null));
            Assert.Throws<ArgumentException>(() => FileW.Delete(""));
            Assert.Throws<ArgumentException>(() => FileW.Create(""));
            // The parameter name tells which of the two paths was null.
            Assert.Equal("sourceFileName", Assert.Throws<ArgumentNullException>(() => FileW.Move(null, "b")).ParamName);
            Assert.Equal("destFileName", Assert.Throws<ArgumentNullException>(() => FileW.Move("a", null)).ParamName);
            Assert.Throws<ArgumentException>(() => FileW.Replace("a", "", "c"));
            // バックアップ名の null はバックアップなしの置換としてライブラリへ渡る（ここでは kernel32 がなく IOException）
            Assert.ThrowsAny<IOException>(() => FileW.Replace("a", "b", null));
            Assert.Throws<ArgumentNullException>(() => new FileInfoW(null));
        }

        [Fact]
        public void DirectoryW_RejectsNullAndEmptyPathsBeforeTheLibrary()
        {
            Assert.Throws<ArgumentNullException>(() => new DirectoryInfoW(null));
            // The ArgumentException for an empty path names "path".
            Assert.Equal("path", Assert.Throws<ArgumentException>(() => DirectoryW.GetDirectories("")).ParamName);
            // A null search pattern is refused just like a null path.
            Assert.Throws<ArgumentNullException>(() => DirectoryW.GetFiles("a", null));
            Assert.Throws<ArgumentException>(() => DirectoryW.GetFileSystemEntries(""));
            Assert.Throws<ArgumentException>(() => DirectoryW.GetParent(""));
        }
    }
}
