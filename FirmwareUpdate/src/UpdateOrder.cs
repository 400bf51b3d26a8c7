namespace FirmwareUpdate {
    /// <summary>
    /// Whether a new hoop is configured before or after its firmware is updated.
    /// </summary>
    public enum UpdateOrder {
        NoSpecifiedOrder,
        ConfigureFirstThenUpdateFirmware,
        UpdateFirmwareThenConfigure
    }
}
