namespace LabelPrinter
{
    /// <summary>
    /// How the printer is reached: the plain interfaces, and the RFID, GJB and GB/GM variants
    /// that read or write tags. None prints through the Windows printer driver.
    /// </summary>
    public enum PrinterStyle
    {
        None = 0,
        USB = 1,
        NET = 4,
        RFID_USB,
        RFID_NET,
        RFID_DRIVER,
        GJB_USB,
        GJB_NET,
        GBGM_USB,
        GBGM_NET
    }
}
