/*
 * Lets a window report through a single flag whether it is a file viewer.
 */
namespace ZalroRo.Application.Windows.View
{
    public interface IFileViewableWindow
    {
        /// <summary>
        /// ファイルを閲覧するためのViewかどうか
        /// </summary>
        bool IsFileViewer { get; }
    }
}
