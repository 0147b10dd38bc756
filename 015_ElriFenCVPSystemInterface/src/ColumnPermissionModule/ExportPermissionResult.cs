/*
 * Pairs the exported file bytes with a file name; the export methods of the column and view
 * permission managers return it, and its properties are set only here.
 */
namespace ElriFen.CVP.SystemInterface.ColumnPermissionModule
{
    /// <summary>
    /// 封装策略导出的结果：导出后的文件的字节码，和文件名
    /// </summary>
    public class ExportPermissionResult
    {
        public ExportPermissionResult(byte[] content, string fileName)
        {
            this.Content = content;
            this.ConfigFileName = fileName;
        }

        public byte[] Content { get; private set; }
        public string ConfigFileName { get; private set; }

    }
}
