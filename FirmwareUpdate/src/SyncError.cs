namespace FirmwareUpdate {
    /// <summary>
    /// One failed delete or download during a sync, with its message.
    /// </summary>
    public class SyncError {
        public string Message { get; set; }
        public SyncErrorType Type { get; set; }
    }

    public enum SyncErrorType {
        DeleteFailure,
        DownloadFailure
    }

    public enum SyncResult {
        NotSynced,
        Complete,
        CompleteWithErrors
    }

    public enum SyncStatus {
        Idle,
        Syncing
    }
}
