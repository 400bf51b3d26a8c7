namespace FenveVia.DriveUtilities {
    /// <summary>
    /// Where a hoop is, as its drive, the bootloader and the update steps show it.
    /// </summary>
    public enum HoopStatusInfo {
        NOT_FOUND,
        MASS_STORAGE,
        MASS_STORAGE_UNFORMATTED,
        BOOTLOADER,
        WAITING_FOR_BOOTLOADER,
        WAITING_FOR_CONFIGURATION_TO_COMPLETE,
        RESTARTING
    }
}
