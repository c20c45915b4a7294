using System.Data.SqlClient;

namespace LabelPrinter
{
    /// <summary>
    /// 标签格式定义
    /// </summary>
    public class ZMLabel
    {
         /// <summary>
        /// 打印标签宽度（单位：毫米）
        /// </summary>
        public float labelwidth = 104;
        /// <summary>
        /// 打印标签高度（单位：毫米）
        /// </summary>
        public float labelheight = 75;
        /// <summary>
        /// 标签行间距，标签出纸区域一张标签占满后撕掉一行标签前进方向余留的长度（单位：毫米）
        /// </summary>
        public float labelrowgap = 2;
        /// <summary>
        /// 标签列间距，一行标签里相邻标签间隔（单位：毫米）
        /// </summary>
        public float labelcolumngap = 2;
        /// <summary>
        /// 标签行数
        /// </summary>
        public int labelrownum = 1;
        /// <summary>
        /// 标签列数
        /// </summary>
        public int labelcolumnnum = 1;
        /// <summary>
        /// 整个标签距离左边左右的左偏移量（单位：毫米）
        /// </summary>
        public float leftoffset = 0;
        /// <summary>
        /// 整个标签距离纸上边缘的上偏移量（单位：毫米）
        /// </summary>
        public float topoffset = 0;
        /// <summary>
        /// 整个标签区域离左内边缘偏移量（单位：毫米）
        /// </summary>
        public float pageleftedges = 0;
        /// <summary>
        /// 整个标签区域离右内边缘偏移量（单位：毫米）
        /// </summary>
        public float pagerightedges = 0;
        /// <summary>
        /// 标签区域开始打印的位置
        /// </summary>
        public int pagestartlocation = 0;
        /// <summary>
        /// 标签区域打印起始位置确定后的标签打印顺序
        /// </summary>
        public int pagelabelorder = 0;
        /// <summary>
        /// 标签区域真实打印的行列将忽略左右上下边偏移后的可打印区域
        /// </summary>
        public int labelshape = 0;
    }

    /// <summary>
    /// 打印机对象定义
    /// </summary>
    public class ZMPrinter
    {
        /// <summary>
        /// printerinterface为驱动端口类型1：USB 2：LPT 3：COM 4：LAN
        /// </summary>
        public PrinterStyle printerinterface = PrinterStyle.USB;
        public string printername = "";
        public string printerport = "";
        public string printerstatus = "";
        /// <summary>
        /// Print resolution in dots per inch; it is used to convert millimetres to dots.
        /// </summary>
        public int printerdpi = 203;
        /// <summary>
        /// Speed in inches per second; WaitForLabelFeed uses it to estimate how long one label
        /// takes to feed.
        /// </summary>
        public int printSpeed = 4;
        public int printDarkness = 10;
        public bool labelhavegap = true;
        public int pageDirection = 1;
        public string printermbsn = "";
        public string printerdevpath = "";
        /// <summary>
        /// The printer's IPv4 address. It is used for the status query on port 59100 and to choose
        /// the matching local interface.
        /// </summary>
        public string printernetip = "";
        /// <summary>
        /// Print data port; the status query always uses 59100 instead of this port.
        /// </summary>
        public int printernetport = 9100;
        public int UHFreadpower = 15;
        public int UHFwritepower = 20;
        public int UHFrwposition = 12;
        public int printnum = 1;
        public int copynum = 1;
        public bool reverse = false;

        /// <summary>
        /// The name of the system's default printer, or "" where there is none.
        /// </summary>
        public static string GetDefaultPrinterName()
        {
            try
            {
                return new System.Drawing.Printing.PrinterSettings().PrinterName ?? "";
            }
            catch
            {
                return "";
            }
        }
    }
}
