namespace Common
{
    /// <summary>
    /// XML ファイルとして保存される設定データであることを示す
    /// </summary>
    public interface XMLFile
    {
    }
}
