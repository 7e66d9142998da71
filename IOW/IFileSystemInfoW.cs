using System;
using System.IO;

namespace IOW
{
    /// <summary>
    /// This is the common surface for file and folder information objects, so callers can treat
    /// both alike.
    /// </summary>
    public interface IFileSystemInfoW
    {
        //
        // 概要:
        //     ファイル属性を取得または設定します。
        //
        // 返し値:
        //     Attributes は System.IO.FileAttributes 値の組み合わせを返します。Attributes プロパティの値を変更する場合は、従来の方法で
        //     System.IO.FileAttributes 列挙体の値列挙型を使用してその値を設定します。
        //
        // 例外:
        //   System.IO.FileNotFoundException:
        //     Attributes を呼び出しているときに、指定したファイルが存在しない。
        //
        //   System.ArgumentException:
        //     値の指定が正しくない。 たとえば、FileAttributes.Directory を x に設定し、ファイルの種類がディレクトリではない。
        //
        //   System.IO.IOException:
        //     このファイルは別のプロセスによって使用されている、または基になるファイル システムでエラーが発生しました。
        //
        //   System.UnauthorizedAccessException:
        //     は、指定された対象ファイルへの読み取りアクセスは、この操作を実行のための呼び出し元のアクセス許可がありません。-または-呼び出し元が、指定したファイルの各 System.IO.FileAttributes.ReadOnly
        //     値に必要な適切なアクセス許可がありません。
        FileAttributes Attributes { get; set; }
        //
        // 概要:
        //     ファイルの作成日時を取得または設定します。
        //
        // 返し値:
        //     ファイルの作成日時を DateTime 形式で返します。
        //
        // 例外:
        //   System.IO.IOException:
        //     現在の System.IO.FileSystemInfo.LastWriteTime を呼び出し中にファイル情報を取得できない。
        //
        //   System.PlatformNotSupportedException:
        //     プラットフォームが現在の機能をサポートしていません。
        DateTime CreationTime { get; set; }
        //
        // 概要:
        //     ローカル時刻で作成されたときのファイルまたはディレクトリの作成日時を取得または設定します。
        //
        // 返し値:
        //     協定世界時 (UTC) として表されるローカル時刻で作成されたときのファイルまたはディレクトリの作成日時と時刻。
        //
        //
        // 例外:
        //   System.IO.IOException:
        //     現在の System.IO.FileSystemInfo.LastWriteTimeUtc を呼び出し中にファイル情報を取得できない。
        //
        //   System.PlatformNotSupportedException:
        //     プラットフォームが現在の機能をサポートしていません。
        DateTime CreationTimeUtc { get; set; }
        //
        // 概要:
        //     指定した System.IO.FileSystemInfo参照が存在するかどうかを示す値を取得します。
        //
        // 返し値:
        //     指定したファイルが存在する場合は true。それ以外の場合は false。
        bool Exists { get; }
        //
        // 概要:
        //     ファイルの拡張子部分を表す文字列を取得します。
        //
        // 返し値:
        //     ピリオド (.) を含む拡張子を表す文字列。
        string Extension { get; }
        //
        // 概要:
        //     ファイルのフル パスを取得します。
        //
        // 返し値:
        //     ファイルのフル パス。
        //
        // 例外:
        //   System.IO.PathTooLongException:
        //     フル パスが、システム定義の最大長を超えている。
        //
        //   System.NotSupportedException:
        //     たとえば、「c\」などの現在の存在しないドライブのパスを使って FullName が初期化されたとき。
        string FullName { get; }
        //
        // 概要:
        //     最後にアクセスしたときの日時を取得または設定します。
        //
        // 返し値:
        //     ファイルのアクセスの日時を示す System.DateTime。
        //
        // 例外:
        //   System.IO.IOException:
        //     現在の System.IO.FileSystemInfo.LastWriteTime を呼び出し中にファイル情報を取得できない。
        //
        //   System.PlatformNotSupportedException:
        //     プラットフォームが現在の機能をサポートしていません。
        DateTime LastAccessTime { get; set; }
        //
        // 概要:
        //     協定世界時 (UTC) で表されるファイルへの最後のアクセス日時を取得または設定します。
        //
        // 返し値:
        //     UTC で表される、ファイルやディレクトリへの最後にアクセスした時刻。
        //
        // 例外:
        //   System.IO.IOException:
        //     現在の System.IO.FileSystemInfo.LastWriteTimeUtc を呼び出し中にファイル情報を取得できない。
        //
        //   System.PlatformNotSupportedException:
        //     プラットフォームが現在の機能をサポートしていません。
        DateTime LastAccessTimeUtc { get; set; }
        //
        // 概要:
        //     最後の書き込み操作を行った時刻を取得または設定します。
        //
        // 返し値:
        //     最終更新日時を表す System.DateTime。
        //
        // 例外:
        //   System.IO.IOException:
        //     現在の System.IO.FileSystemInfo.LastWriteTime を呼び出し中にファイル情報を取得できない。
        //
        //   System.PlatformNotSupportedException:
        //     プラットフォームが現在の機能をサポートしていません。
        DateTime LastWriteTime { get; set; }
        //
        // 概要:
        //     協定世界時 (UTC) で表す、最後にファイルに書き込んだ時刻またはディレクトリの時刻を取得または設定します。
        //
        // 返し値:
        //     UTC で表される、最後にファイルまたはディレクトリに書き込んだ時刻。
        DateTime LastWriteTimeUtc { get; set; }
        //
        // 概要:
        //     ディレクトリ内のファイルまたはディレクトリの名前を取得します。
        //
        // 返し値:
        //     ディレクトリ内のファイルまたはディレクトリの名前。
        string Name { get; }

        //
        // 概要:
        //     ファイルを (取り出し後からの書き込みも可能なように) 削除します。
        //
        // 例外:
        //   System.IO.IOException:
        //     指定したファイルがオープンしている場合。
        //
        //   System.UnauthorizedAccessException:
        //     呼び出し元に、必要なアクセス許可がない場合。
        void Delete();

        //
        // 概要:
        //     オブジェクトの現在の情報を更新します。
        //
        // 例外:
        //   System.IO.IOException:
        //     このオブジェクトによってカプセル化されたコンテンツを再作成することができませんでした。
        void Refresh();

    }
}
