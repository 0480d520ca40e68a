using System;

namespace GalsaRio.OutlookLogics.Updater.EventHandling
{
    public class DownloadProgressNotifyEventArgs : EventArgs
    {
        public long BytesReceived { get; set; }

        public long TotalBytesToReceive { get; set; }

        public int ProgressPercentage { get; set; }
    }

    /// <summary>
    /// The end of a download: its error, whether it was cancelled, and the file it saved to.
    /// </summary>
    public class DownloadCompletedEventArgs : EventArgs
    {
        public Exception Error { get; set; }

        public bool Cancelled { get; set; }

        public string FileSaved { get; set; }
    }
}
