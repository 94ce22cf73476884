/*
 * Result codes of one update run; the progress view shows a message for most error values and then
 * restores the old files.
 */
namespace AutoUpdate.UpdateOperations
{
    public enum UpdateStatus
    {
        UpdateOK,
        Updating,
        UpdateCancel,
        BackgroundWorkerNull,
        FileFindErr,
        FileParseErr,
        FileGenerateErr,
        NoInternetErr,
        GetFileListErr,
        FileVersionErr,
        UpdateingProcessErr,
        UnknownErr
    }
}
