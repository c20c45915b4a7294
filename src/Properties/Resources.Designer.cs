namespace LabelPrinter.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// A strongly typed class for the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("LabelPrinter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string PrintUtility_PrintLabel_打印机缓冲满
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机缓冲满", Culture); }
        }

        internal static string PrintUtility_PrintLabel_打印机暂停
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机暂停", Culture); }
        }

        internal static string PrintUtility_PrintLabel_打印机缺色带
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机缺色带", Culture); }
        }

        internal static string PrintUtility_PrintLabel_打印机暂停或打印头未合上或标签未感应到
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机暂停或打印头未合上或标签未感应到", Culture); }
        }

        internal static string PrintUtility_PrintLabel_打印机切刀发生错误
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机切刀发生错误", Culture); }
        }

        internal static string PrintUtility_PrintLabel_触膜打印机开盖
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_触膜打印机开盖", Culture); }
        }

        internal static string PrintUtility_PrintLabel_打印机碳带用完
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机碳带用完", Culture); }
        }

        internal static string PrintUtility_PrintLabel_无法与打印机连接
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_无法与打印机连接", Culture); }
        }

        internal static string PrintUtility_PrintLabel_状态码
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_状态码", Culture); }
        }

        internal static string PrintUtility_PrintLabel_请联系我们寻求解决方案
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_请联系我们寻求解决方案", Culture); }
        }

        internal static string PrintUtility_PrintLabel_打印机状态码
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_打印机状态码", Culture); }
        }

        internal static string PrintUtility_PrintLabel_无法找打可用的打印机請檢查打印机的驱动模式是否设置正确及打印机是否與主机连接正常
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_无法找打可用的打印机請檢查打印机的驱动模式是否设置正确及打印机是否與主机连接正常", Culture); }
        }

        internal static string PrintUtility_PrintLabel_Response_ERROR__打印机IP地址有误请确认打印机连接正常IP_ADDRESS_是否正确
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_Response_ERROR__打印机IP地址有误请确认打印机连接正常IP_ADDRESS_是否正确", Culture); }
        }

        internal static string PrintUtility_PrintLabel_无法找打可用的打印机請檢查电脑连接的WINDOWS打印机是否跟标签设置相匹配
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_无法找打可用的打印机請檢查电脑连接的WINDOWS打印机是否跟标签设置相匹配", Culture); }
        }

        internal static string PrintUtility_PrintLabel_没有找到可用的RFID数据
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_没有找到可用的RFID数据", Culture); }
        }

        internal static string PrintUtility_PrintLabel____实际写入数据
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel____实际写入数据", Culture); }
        }

        internal static string PrintUtility_PrintLabel_写入的数据
        {
            get { return ResourceManager.GetString("PrintUtility_PrintLabel_写入的数据", Culture); }
        }

        internal static string LSFUtility_OpenLabel_标签文件已损坏
        {
            get { return ResourceManager.GetString("LSFUtility_OpenLabel_标签文件已损坏", Culture); }
        }
    }
}
