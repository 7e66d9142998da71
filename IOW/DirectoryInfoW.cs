/*
 * Wraps the Alphaleonis.Win32.Filesystem directory types behind IOW classes that translate their
 * exceptions. DirectoryInfoW holds one library DirectoryInfo and forwards its members to it.
 * DirectoryW offers static entry points: some build a DirectoryInfoW and call its instance
 * members, and its GetParent also backs the Parent property. Many forwarded calls sit in a try
 * block that rethrows a chosen set of exception types unchanged and wraps the rest in an
 * IOException with the original as inner exception; which types pass differs member by member.
 * Listings come back either as new wrappers built from each entry's FullName or as the library's
 * plain path strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.Security;

namespace IOW
{
    /// <summary>
    /// Implements IFileSystemInfoW over a single library directory object; every member reads or
    /// writes through the field below, and the wrapper keeps no other state of its own.
    /// </summary>
    public class DirectoryInfoW : IFileSystemInfoW
    {
        /// <summary>
        /// Assigned only by the two constructors and never replaced afterwards, so each wrapper
        /// stays bound to the library object it was built with; MoveTo and Refresh act on that same
        /// object.
        /// </summary>
        private Alphaleonis.Win32.Filesystem.DirectoryInfo directoryInfo;

        /// <summary>
        /// Builds the library object from a path string. The null check sits inside the try, so its
        /// ArgumentNullException is caught by the first clause and rethrown unchanged. Argument and
        /// security errors from the library also pass through, while any other exception is wrapped
        /// in an IOException with the original as inner exception.
        /// </summary>
        public DirectoryInfoW(string path)
        {
            try
            {
                if (path == null)
                {
                    // Checked here rather than left to the library, so a null path yields an
                    // ArgumentNullException naming path.
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }

                directoryInfo = new Alphaleonis.Win32.Filesystem.DirectoryInfo(path);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Wraps an existing library object as given, with no null check and without re-reading the
        /// path; CreateSubdirectory and DirectoryW.GetParent use it so the object the library
        /// returned is kept rather than rebuilt from its name.
        /// </summary>
        internal DirectoryInfoW(Alphaleonis.Win32.Filesystem.DirectoryInfo directoryInfo)
        {
            this.directoryInfo = directoryInfo;
        }

        /// <summary>
        /// Creates the directory at the wrapped path. A FileNotFoundException and any COMException
        /// from the library are both reported as IOException with the original inside.
        /// DirectoryNotFoundException, other IOException subclasses and UnauthorizedAccessException
        /// pass through unchanged.
        /// </summary>
        public void Create()
        {
            try
            {
                directoryInfo.Create();
            }
            catch (FileNotFoundException e)
            {
                throw new IOException("path が有効なファイル パスを指定していないか、無効な DirectoryInfo 文字を含んでいます。", e);
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (COMException e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                // Placed after the FileNotFoundException and DirectoryNotFoundException clauses,
                // which derive from IOException; moving it above them would make those clauses
                // unreachable, and C# rejects that at compile time.
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Creates a subdirectory relative to this directory and returns a wrapper around the
        /// object the library hands back, built through the internal constructor. Errors follow the
        /// same mapping as Create, with argument, security and NotSupportedException errors also
        /// passed through unchanged.
        /// </summary>
        public DirectoryInfoW CreateSubdirectory(string path)
        {
            // Stays null unless the first try completes, because every catch clause there throws;
            // the second block is reached only with the library's result.
            Alphaleonis.Win32.Filesystem.DirectoryInfo result = null;

            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }

                result = directoryInfo.CreateSubdirectory(path);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (FileNotFoundException e)
            {
                throw new IOException("path が有効なファイル パスを指定していない。", e);
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (COMException e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
            catch (NotSupportedException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }

            // This block only rethrows, so any exception from wrapping the result reaches the
            // caller unchanged.
            try
            {
                return new DirectoryInfoW(result);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes through the library's parameterless Delete. IOException and its subclasses,
        /// access errors and security errors pass through; anything else is wrapped in an
        /// IOException.
        /// </summary>
        public void Delete()
        {
            try
            {
                directoryInfo.Delete();
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Same mapping as Delete(), with recursive forwarded as given to the library's Delete
        /// overload.
        /// </summary>
        public void Delete(bool recursive)
        {
            try
            {
                directoryInfo.Delete(recursive);
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Returns the library's DirectorySecurity for this directory unchanged.
        /// DirectoryNotFoundException, platform, access and security errors pass through. There is
        /// no IOException clause, so any other IOException subclass is wrapped in a new
        /// IOException.
        /// </summary>
        public DirectorySecurity GetAccessControl()
        {
            try
            {
                return directoryInfo.GetAccessControl();
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Same mapping as GetAccessControl(); sections is passed through unchanged to choose which
        /// parts the library reads.
        /// </summary>
        public DirectorySecurity GetAccessControl(AccessControlSections sections)
        {
            try
            {
                return directoryInfo.GetAccessControl(sections);
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Moves the directory with the library's MoveTo. There is no catch-all clause, so an
        /// exception of a type not listed below reaches the caller unchanged rather than wrapped.
        /// Three library exception types change type: COMException and AlreadyExistsException
        /// become IOException, and FileNotFoundException becomes ArgumentException, each keeping
        /// the original as inner exception.
        /// </summary>
        public void MoveTo(string destDirName)
        {
            try
            {
                // Only null is rejected here; an empty destination string is handed to the
                // library.
                if (destDirName == null)
                {
                    throw new ArgumentNullException("destDirName", "パスを Null にすることはできません。");
                }

                directoryInfo.MoveTo(destDirName);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (COMException e)
            {
                // ディレクトリを別のボリュームに移動しようとしました。
                throw new IOException("ディレクトリを別のボリュームに移動しようとしました。", e);
            }
            catch (AlreadyExistsException e)
            {
                // AlreadyExistsException comes from the library namespace imported above and is
                // caught here before the general IOException clause below, so it is rethrown with
                // this message.
                throw new IOException("既に存在するファイルを作成することはできません。", e);
            }
            catch (FileNotFoundException e)
            {
                // Reported as ArgumentException, not IOException, so a caller catching only
                // IOException will not see this case.
                throw new ArgumentException("destDirName が空の文字列 ('') です。", e);
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
        }


        /// <summary>
        /// Lists subdirectories and wraps each one through the public string constructor using its
        /// FullName. Each entry therefore gets a fresh library object and runs the constructor's
        /// own checks. UnauthorizedAccessException is not listed here, so an access error while
        /// listing is wrapped in an IOException.
        /// </summary>
        public DirectoryInfoW[] GetDirectories()
        {
            DirectoryInfoW[] result;

            try
            {
                // ToArray forces the lazy Select inside the try, so errors raised while building
                // each wrapper are handled by these clauses too.
                result = directoryInfo.GetDirectories().Select(x => new DirectoryInfoW(x.FullName)).ToArray();
            }
            catch (DirectoryNotFoundException)
            {
                // 注意: 現在のインスタンスがディスクにマップされていない。
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }

            return result;
        }

        /// <summary>
        /// Same pattern as GetDirectories, producing FileInfoW wrappers from each file's FullName;
        /// FileInfoW's constructor runs for every entry inside this try.
        /// </summary>
        public FileInfoW[] GetFiles()
        {
            FileInfoW[] result;

            try
            {
                result = directoryInfo.GetFiles().Select(x => new FileInfoW(x.FullName)).ToArray();
            }
            catch (DirectoryNotFoundException)
            {
                // 注意: 現在のインスタンスがディスクにマップされていない。
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }

            return result;
        }

        /// <summary>
        /// Returns subdirectories and files together, in the order the library yields them, each
        /// rebuilt from its FullName as the matching wrapper type.
        /// </summary>
        public IFileSystemInfoW[] GetFileSystemInfos()
        {
            List<IFileSystemInfoW> result = new List<IFileSystemInfoW>();

            try
            {
                foreach (Alphaleonis.Win32.Filesystem.FileSystemInfo info in directoryInfo.GetFileSystemInfos())
                {
                    // Compares exact runtime types, so an entry whose type is exactly neither the
                    // library DirectoryInfo nor FileInfo, such as a subclass, is skipped rather
                    // than added.
                    if (info.GetType() == typeof(Alphaleonis.Win32.Filesystem.DirectoryInfo))
                    {
                        result.Add(new DirectoryInfoW(info.FullName));
                    }
                    else if (info.GetType() == typeof(Alphaleonis.Win32.Filesystem.FileInfo))
                    {
                        result.Add(new FileInfoW(info.FullName));
                    }
                }

                // The list always exists, so a directory with no matching entries yields an empty
                // array, never null.
                return result.ToArray();
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Same as GetFileSystemInfos() with searchPattern forwarded to the library. Unlike the
        /// parameterless overload, UnauthorizedAccessException passes through unchanged rather than
        /// being wrapped.
        /// </summary>
        public IFileSystemInfoW[] GetFileSystemInfos(string searchPattern)
        {
            List<IFileSystemInfoW> result = new List<IFileSystemInfoW>();

            try
            {
                // Only null is rejected; an empty pattern is handed to the library as is.
                if (searchPattern == null)
                {
                    throw new ArgumentNullException("searchPattern", "検索文字列を Null にすることはできません。");
                }

                foreach (Alphaleonis.Win32.Filesystem.FileSystemInfo info in directoryInfo.GetFileSystemInfos(searchPattern))
                {
                    if (info.GetType() == typeof(Alphaleonis.Win32.Filesystem.DirectoryInfo))
                    {
                        result.Add(new DirectoryInfoW(info.FullName));
                    }
                    else if (info.GetType() == typeof(Alphaleonis.Win32.Filesystem.FileInfo))
                    {
                        result.Add(new FileInfoW(info.FullName));
                    }
                }

                return result.ToArray();
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        #region IFileSystemInfoW のメンバ

        /// <summary>
        /// Reads and writes the attribute flags through the library. Argument, security, not-found
        /// and other IOException errors pass through. The setter also passes
        /// UnauthorizedAccessException, but the getter has no such clause, so an access error on
        /// read comes back wrapped in an IOException.
        /// </summary>
        public FileAttributes Attributes
        {
            get
            {
                try
                {
                    return directoryInfo.Attributes;
                }
                catch (ArgumentException)
                {
                    throw;
                }
                catch (SecurityException)
                {
                    throw;
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (DirectoryNotFoundException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
            set
            {
                try
                {
                    directoryInfo.Attributes = value;
                }
                catch (ArgumentException)
                {
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (SecurityException)
                {
                    throw;
                }
                catch (FileNotFoundException)
                {
                    throw;
                }
                catch (DirectoryNotFoundException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
        }

        /// <summary>
        /// Platform errors and IOException with its subclasses pass through in both directions. The
        /// setter also passes access errors, while the getter wraps an UnauthorizedAccessException
        /// in an IOException. The CreationTimeUtc property below has no mapping at all.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                try
                {
                    return directoryInfo.CreationTime;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (DirectoryNotFoundException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
            set
            {
                try
                {
                    directoryInfo.CreationTime = value;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (DirectoryNotFoundException)
                {
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
        }

        /// <summary>
        /// No try block; whatever the library's Exists throws reaches the caller as is.
        /// </summary>
        public bool Exists
        {
            get { return directoryInfo.Exists; }
        }

        /// <summary>
        /// Only SecurityException is caught, and it is rethrown, so every exception from the
        /// library passes unchanged.
        /// </summary>
        public string FullName
        {
            get
            {
                try
                {
                    return directoryInfo.FullName;
                }
                catch (SecurityException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The getter passes UnauthorizedAccessException through, while the setter does not list
        /// it, so an access error on write is wrapped in an IOException.
        /// </summary>
        public DateTime LastAccessTime
        {
            get
            {
                try
                {
                    return directoryInfo.LastAccessTime;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
            set
            {
                try
                {
                    directoryInfo.LastAccessTime = value;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
        }

        /// <summary>
        /// Here the pattern is reversed from LastAccessTime: the getter lists no access error, so
        /// an UnauthorizedAccessException on read is wrapped in IOException, while the setter
        /// passes it through.
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                try
                {
                    return directoryInfo.LastWriteTime;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
            set
            {
                try
                {
                    directoryInfo.LastWriteTime = value;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました", e);
                }
            }
        }

        /// <summary>
        /// Read straight from the library, with no exception mapping.
        /// </summary>
        public string Name
        {
            get { return directoryInfo.Name; }
        }

        /// <summary>
        /// 指定したパスの親ディレクトリを、 
        /// DirectoryInfo オブジェクトとして取得します。 
        /// </summary>
        /// <value> 指定したパスの親ディレクトリを表します。</value>
        public DirectoryInfoW Parent
        {
            // Delegates to DirectoryW.GetParent with this directory's FullName, so each read does
            // a new lookup and builds a new wrapper. It returns null when the library reports no
            // parent, and GetParent's own argument and IOException mapping applies.
            get
            {
                try
                {
                    return DirectoryW.GetParent(directoryInfo.FullName);
                }
                catch (SecurityException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Forwards to the library's Refresh with no exception mapping.
        /// </summary>
        public void Refresh()
        {
            directoryInfo.Refresh();
        }

        /// <summary>
        /// This Utc property and the ones below, along with Extension, forward directly with no try
        /// block, so library exceptions reach callers unchanged, unlike their non-Utc counterparts
        /// above.
        /// </summary>
        public DateTime LastAccessTimeUtc
        {
            get
            {
                return directoryInfo.LastAccessTimeUtc;
            }
            set
            {
                directoryInfo.LastAccessTimeUtc = value;
            }
        }

        public DateTime LastWriteTimeUtc
        {
            get
            {
                return directoryInfo.LastWriteTimeUtc;
            }
            set
            {
                directoryInfo.LastWriteTimeUtc = value;
            }

        }

        public DateTime CreationTimeUtc
        {
            get
            {
                return directoryInfo.CreationTimeUtc;
            }
            set
            {
                directoryInfo.CreationTimeUtc = value;
            }
        }

        public string Extension
        {
            get { return directoryInfo.Extension; }
        }
        #endregion
    }

    /// <summary>
    /// Static entry points. CreateDirectory and Delete go through a DirectoryInfoW and inherit its
    /// argument checks and exception mapping. The other members call the library's static Directory
    /// class directly with their own checks.
    /// </summary>
    public class DirectoryW
    {
        /// <summary>
        /// Builds the wrapper first, so a null path fails with ArgumentNullException before Create
        /// runs; the same wrapper that created the directory is returned.
        /// </summary>
        public static DirectoryInfoW CreateDirectory(string path)
        {
            DirectoryInfoW d = new DirectoryInfoW(path);
            d.Create();
            return d;
        }

        public static bool Exists(string path)
        {
            // Unlike the other static members, there is no null or empty check here. The path is
            // passed to the library as a full path.
            return Alphaleonis.Win32.Filesystem.Directory.Exists(path, Alphaleonis.Win32.Filesystem.PathFormat.FullPath);
        }

        /// <summary>
        /// Non-recursive delete through a new wrapper. A null path is rejected by the wrapper's
        /// constructor, and deletion errors follow DirectoryInfoW.Delete().
        /// </summary>
        public static void Delete(string path)
        {
            DirectoryInfoW d = new DirectoryInfoW(path);
            d.Delete();
        }

        /// <summary>
        /// Same as the single-argument Delete, with recursive forwarded to
        /// DirectoryInfoW.Delete(bool).
        /// </summary>
        public static void Delete(string path, bool recursive)
        {
            DirectoryInfoW d = new DirectoryInfoW(path);
            d.Delete(recursive);
        }

        #region GetAccessControl
        /// <summary>
        /// 指定したディレクトリの DirectorySecurity オブジェクトを取得できます。
        /// </summary>
        /// <param name="path">アクセス制御されるファイルを記述する Path。</param>
        /// <returns> 指定したディレクトリのアクセス制御を表す DirectorySecurity オブジェクト。
        ///</returns>
        /// <exception cref="System.ArgumentNullException">
        ///path が null です。
        ///</exception>
        /// <exception cref="System.ArgumentException">
        ///path が空の文字列 ('')、スペースのみで構成されている、またはInvalidPathChars で定義されているプレフィックスのいずれかを含んでいます。
        ///</exception>
        /// <exception cref="System.IO.IOException">
        ///I/O エラーが発生しました
        ///</exception>
        /// <exception cref="System.UnauthorizedAccessException">
        ///アクセス許可が存在しません。
        ///</exception>
        /// <exception cref="System.PlatformNotSupportedException">
        ///現在のプラットフォームでこのプロパティが使用されています。このプロパティの説明に
        ///ある対応プラットフォームを参照してください。
        ///</exception>
        public static DirectorySecurity GetAccessControl(string path)
        {
            // Both overloads list IOException after DirectoryNotFoundException, since the latter
            // derives from it. ArgumentException (ArgumentNullException included) passes unchanged.
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }

                // No empty-string check is made here, unlike GetDirectories; an empty or
                // whitespace path is left to the library to reject.
                return Alphaleonis.Win32.Filesystem.Directory.GetAccessControl(path);
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        ///指定したディレクトリのアクセス制御とオーナー情報を返します
        /// </summary>
        /// <param name="path">アクセス制御されるファイルを記述するパス。</param>
        /// <param name="sections">返されるアクセス制御情報の型を記述する AccessControlSections値のうちの 1 つ。</param>
        /// <returns>
        /// 指定したディレクトリのアクセス制御を表す DirectorySecurity オブジェクト。
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// path は null です。
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// path が空の文字列 ('')、スペースのみで構成されてい 
        /// る、または InvalidPathChars で定義されているプレフィ 
        /// ックスのいずれかを含んでいます。
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// アクセス許可が存在しません。
        /// </exception>
        /// <exception cref="System.IO.IOException">
        /// I/O エラーが発生しました
        /// </exception>
        /// <exception cref="System.PlatformNotSupportedException">
        /// 現在のプラットフォームでこのプロパティが使用されています。このプロパティの説明に
        /// ある対応プラットフォームを参照してください。
        /// </exception>
        public static DirectorySecurity GetAccessControl(string path, AccessControlSections sections)
        {
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }

                // Same checks and mapping as the single-argument overload; sections is forwarded
                // unchanged.
                return Alphaleonis.Win32.Filesystem.Directory.GetAccessControl(path, sections);
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }
        #endregion

        #region GetDirectories
        /// <summary>
        /// Returns the library's string paths directly rather than wrappers, so no per-entry
        /// constructor runs, unlike DirectoryInfoW.GetDirectories.
        /// </summary>
        public static string[] GetDirectories(string path)
        {
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }
                else if (path.Equals(""))
                {
                    // Only the exact empty string is rejected here; a path of spaces such as " "
                    // passes this check and is left to the library.
                    throw new ArgumentException("パスを空にすることはできません。", "path");
                }

                return Alphaleonis.Win32.Filesystem.Directory.GetDirectories(path);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }
        #endregion

        #region GetFiles
        /// <summary>
        /// Same checks and mapping as GetDirectories, returning the library's file path strings
        /// unchanged.
        /// </summary>
        public static string[] GetFiles(string path)
        {
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }
                else if (path.Equals(""))
                {
                    throw new ArgumentException("パスを空にすることはできません。", "path");
                }

                return Alphaleonis.Win32.Filesystem.Directory.GetFiles(path);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Checks run in this order: null path, null pattern, empty path. For path "" with
        /// searchPattern null, the second check fires first, so the caller gets an
        /// ArgumentNullException for searchPattern rather than an ArgumentException for path.
        /// </summary>
        public static string[] GetFiles(string path, string searchPattern)
        {
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }
                else if (searchPattern == null)
                {
                    throw new ArgumentNullException("searchPattern", "検索文字列を Null にすることはできません。");
                }
                else if (path.Equals(""))
                {
                    throw new ArgumentException("パスを空にすることはできません。", "path");
                }

                return Alphaleonis.Win32.Filesystem.Directory.GetFiles(path, searchPattern);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }
        #endregion

        #region GetFileSystemEntries
        /// <summary>
        /// Same checks and mapping as GetDirectories, returning files and subdirectories together
        /// as path strings.
        /// </summary>
        public static string[] GetFileSystemEntries(string path)
        {
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }
                else if (path.Equals(""))
                {
                    throw new ArgumentException("パスを空にすることはできません。", "path");
                }

                return Alphaleonis.Win32.Filesystem.Directory.GetFileSystemEntries(path);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }

        /// <summary>
        /// Same check order as GetFiles(path, searchPattern): a null pattern is reported before an
        /// empty path.
        /// </summary>
        public static string[] GetFileSystemEntries(string path, string searchPattern)
        {
            try
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }
                else if (searchPattern == null)
                {
                    throw new ArgumentNullException("searchPattern", "検索文字列を Null にすることはできません。");
                }
                else if (path.Equals(""))
                {
                    throw new ArgumentException("パスを空にすることはできません。", "path");
                }

                return Alphaleonis.Win32.Filesystem.Directory.GetFileSystemEntries(path, searchPattern);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }
        #endregion

        #region GetParent
        /// <summary> 
        /// 指定したパスの親ディレクトリを、 
        /// DirectoryInfo オブジェクトとして取得します。 
        /// </summary> 
        /// <param name="path"> 
        /// 親ディレクトリを取得するパス。 
        /// </param> 
        /// <returns> 
        /// 指定された path の親ディレクトリに一致するすべてのファイルとサブディレクトリを 
        /// 表す最上位ディレクトリ。ただし、path がルート（"C:"や"C:\"など）の場合は、 
        /// null になります。 
        /// </returns> 
        /// <exception cref="System.ArgumentNullException"> 
        /// path が null です。 
        /// </exception> 
        /// <exception cref="System.ArgumentException"> 
        /// path が空の文字列 ('')、スペースのみで構成されて 
        /// いる、または InvalidPathChars で定義されているプレ 
        /// フィックスのいずれかを含んでいます。 
        /// </exception> 
        public static DirectoryInfoW GetParent(string path)
        {
            Alphaleonis.Win32.Filesystem.DirectoryInfo d = null;

            try
            {
                // Null and the exact empty string are rejected before the library call, inside the
                // try, so they leave through the argument clauses unchanged.
                if (path == null)
                {
                    throw new ArgumentNullException("path", "パスを Null にすることはできません。");
                }
                else if (path.Equals(""))
                {
                    throw new ArgumentException("パスを空にすることはできません。", "path");
                }

                d = Alphaleonis.Win32.Filesystem.Directory.GetParent(path);
                // A null result from the library is returned as null rather than wrapped;
                // otherwise the library's object is wrapped directly through the internal
                // constructor.
                return d == null ? null : new DirectoryInfoW(d);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました", e);
            }
        }
        #endregion
    }
}
