/*
 * Progress and result of one workshop download; on success, Path holds the installed file.
 */
namespace Modding
{
    public class WorkshopDownloadState
    {
        public float LoadingProgress;
        public string LoadingText;
        public bool Success;
        public string ErrorText;
        public string Path;
    }
}
