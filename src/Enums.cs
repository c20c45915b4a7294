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

namespace LabelPrinter
{
    /// <summary>
    /// Kinds of a label variable, as CommonClass.Variable.type stores them; 0 is plain data that
    /// printing leaves as it is.
    /// </summary>
    public enum VariableType
    {
        DateTime = 1,
        RFID = 2,
        BARCODE = 3
    }

    /// <summary>Hardware objects on a label, found by this name as their ObjectName prefix.</summary>
    public enum EnumHardwareObject
    {
        RFID
    }
}
