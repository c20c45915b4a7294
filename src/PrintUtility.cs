/*
 * Prepares label print jobs and sends them to a label printer over a driverless USB path, a
 * network address or a Windows printer driver, and renders a label layout to a bitmap. PrintLabel
 * is the main path: it gathers RFID settings from the label objects, may read a tag first and
 * reshape its data, checks printer status, fills date and RFID variables, builds the command bytes
 * with BuildPrintData, sends them and, for some interfaces, waits for the printer's reply.
 * getPrinterStatusCode polls status with retries and is called by PrintLabel before printing.
 * lastPrintedData and failedReadCount persist between PrintLabel calls, so one instance tracks
 * repeated tag reads and failures across a print run. For the network RFID interfaces, hostAddress
 * must hold a parsable IP address before PrintLabel runs, because a listener is bound to it and
 * listenPort.
 */
namespace LabelPrinter
{
    using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Threading;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Drawing.Text;
    using LabelPrinter.Properties;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// 打印函数类PrintUtility
	/// 可以根据标签类给的标签特性直接打印标签
	/// 或是根据模板列表图片输出影像
	/// </summary>
	public partial class PrintUtility
	{
		/// <summary>
		/// Raw tag data from the last successful read. While it is empty, the repeat and length
		/// checks in PrintLabel are skipped.
		/// </summary>
		private string lastPrintedData = "";
		/// <summary>
		/// Counts consecutive failed tag reads across PrintLabel calls. A successful read resets it
		/// to 0, and it is compared with the RFID object's error limit.
		/// </summary>
		private int failedReadCount = 0;
		/// <summary>
		/// Local address that the callback TcpListener binds to. It is also sent to the printer so
		/// the printer can connect back.
		/// </summary>
		private string hostAddress;
        /// <summary>
        /// Port for the callback listener. It is sent to the printer together with hostAddress.
        /// </summary>
        private int listenPort = 9101;       
        private StringFormat stringFormat = null;

		/// <summary>
		/// 得到当前打印机状态函数int getPrinterStatusCode(ZMPrinter thiszmprinter);
		/// 不是所有串口打印机都支持此指令，所以不建议使用此函数判断打印机状态
		/// </summary>
		/// <param name="thiszmprinter">ZMPrinter</param>
		/// <returns>int</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int getPrinterStatusCode(ZMPrinter thiszmprinter)
		{
			int thisstatus = -1;

			// USB-family interfaces. If no device path is stored yet, one is looked up first, then
			// the driverless status query is polled.
			if ((thiszmprinter.printerinterface == PrinterStyle.USB)
                || (thiszmprinter.printerinterface == PrinterStyle.RFID_USB)
                || (thiszmprinter.printerinterface == PrinterStyle.GJB_USB)
                || (thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
				)
			{

				//USB端口
				
				if (string.IsNullOrEmpty(thiszmprinter.printerdevpath))
				{
					// The path that is found is stored on the printer object, so later calls skip
					// the lookup. If nothing is found, the path stays empty and the query below
					// runs with it.
					string devicePath = this.FindPrinterDevicePath(thiszmprinter);
					if (string.IsNullOrEmpty(devicePath) == false)
					{
						thiszmprinter.printerdevpath = devicePath;
					}
				}
				//使用无驱动USB端口
				//逻辑起始
				int repeat = 0;
				// Status 4 or 1 is retried after a 500 ms pause. On the 20th such value the loop
				// ends and returns it, so the worst case is 20 queries and 19 pauses, about 9.5 s.
				while (true)
				{
					thisstatus = PrinterClass.GetPrinterStatusNoDriver(thiszmprinter.printerdevpath);

					if ((thisstatus != 4) && (thisstatus != 1))
					{
						break;//正常结束循环
					}
					else
					{
						repeat++;
						if (repeat >= 20)
						{

							break;//没有打印机  或者 write error  关闭循环
						}

						Thread.Sleep(500);//延时半秒
					}
				}
				//逻辑结束
			}
            else if ((thiszmprinter.printerinterface == PrinterStyle.NET)
			|| (thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
            || (thiszmprinter.printerinterface == PrinterStyle.GJB_NET)
            || (thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
			)
			{
				//以太网端口

				//使用无驱动以太网端口
				
				if (this.FindFreePort(thiszmprinter) == false)
				{
					// Returned before any status query when FindFreePort reports false. PrintLabel
					// has no case for -201, so it shows the default status-code message.
					return -201;
				}

				//逻辑起始
				int repeat = 0;
				// Same retry rule as the USB branch: up to 20 queries with 500 ms pauses, using
				// the network status query instead.
				while (true)
				{

					thisstatus = this.GetPrinterStatusbyNet(thiszmprinter);

					if ((thisstatus != 4) && (thisstatus != 1))
					{
						break;//正常结束循环
					}
					else
					{
						repeat++;
						if (repeat >= 20)
						{

							break;//没有打印机  或者 write error  关闭循环
						}

						Thread.Sleep(500);//延时半秒
					}
				}
				//逻辑结束

			}
			else
			{
				// Any other interface, such as the Windows driver path, is not queried. PrintLabel
				// treats 0 as no error.
				return 0;
			}
            // This can still be 4 or 1 after all retries are used, and PrintLabel then treats it
            // as an error.
            return thisstatus;
		}

		/// <summary>
		/// Builds the label's command bytes without sending them, using the same BuildPrintData
		/// call as PrintLabel but with false as its last argument where PrintLabel passes true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] CreateLabelCommand(ZMPrinter thiszmprinter, ZMLabel thiszmlabel, List<LabelObject> labelobjectlist)
		{
			//这儿产生下载指令用的函数


			return this.BuildPrintData(labelobjectlist, thiszmprinter, thiszmlabel, false);

		}

		/// <summary>
		/// Prints one label and returns a message string for the caller. A tag read failure, a
		/// repeated read, a conversion error, a nonzero printer status, a send failure or a wrong
		/// network reply each return early. On success it returns a message with the tag data, or a
		/// no-RFID-data message when no tag was read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string PrintLabel(ZMPrinter thiszmprinter, ZMLabel thiszmlabel, List<LabelObject> labelobjectlist, bool firstlabel, bool lastlabel)
		{
			//开始 读取 RFID


			bool hasHFRFID = false;
			bool hasUHFRFID = false;
			bool outputdata = false;
			int HFmodulepower = 0;
			int UHFTextTongueLength = 0;
			int RFIDEncodertype = -1;
			// Defaults used when no RFID object is on the label: 1000 ms read timeout and a limit
			// of 2 failed reads.
			int ReadIDTimeout = 1000;
			int UHFMaxErrorTimes = 2;

			bool ReadIDRepeatedlyReport = false;
			bool ReadIDOnly_failuePrint = false;

			int ReadIDOnly_type = 0;
			int ReadIDProcess = 0;//读取之后处理为哪种格式

			string tagData = "";

			string LabelrfidString = "";

			// Every object whose name starts with the RFID enum name copies its settings into
			// these locals, so with several RFID objects the last one wins.
			foreach (LabelObject thislabelobject in labelobjectlist)
			{

                if (thislabelobject.ObjectName.StartsWith(EnumHardwareObject.RFID.ToString()))
				{
					//是读写卡对象


					RFIDEncodertype = thislabelobject.RFIDEncodertype;
					ReadIDTimeout = thislabelobject.ReadIDTimeout;
					UHFMaxErrorTimes = thislabelobject.RFIDerrortimes;
					HFmodulepower = thislabelobject.HFmodulepower;
					ReadIDOnly_type = thislabelobject.ReadIDOnly_type;
					UHFTextTongueLength = thislabelobject.ReadIDStringSplit;
					ReadIDProcess = thislabelobject.ReadIDProcess;
					ReadIDRepeatedlyReport = thislabelobject.ReadIDRepeatedlyReport;
					ReadIDOnly_failuePrint = thislabelobject.ReadIDOnly_failuePrint;

					// For a read-only object, encoder type 0 selects UHF and any other value
					// selects HF. A plain USB or NET interface is switched to its RFID variant on
					// the caller's printer object, and that change stays after this call.
					if (thislabelobject.ReadIDOnly == true)
					{
						//是只读模式
						//判断是HF还是UHF
						if (RFIDEncodertype == 0)
						{
							hasUHFRFID = true;
						}
						else
						{
							hasHFRFID = true;
						}

                        if (thiszmprinter.printerinterface == PrinterStyle.USB)
						{
                            thiszmprinter.printerinterface = PrinterStyle.RFID_USB;//换为强制改写边界
						}
                        else if (thiszmprinter.printerinterface == PrinterStyle.NET)
						{
                            thiszmprinter.printerinterface = PrinterStyle.RFID_NET;//换为强制改写边界
						}
					}
					else
					{
						// For a write object, text comes from GetDataFromSource, then from
						// objectdata. If both are empty the object is skipped, and LabelrfidString
						// keeps any earlier value.
						outputdata = true;
						string thislabelrfidString = this.GetDataFromSource(labelobjectlist, thislabelobject.datachild_IDs, thislabelobject.Variables);

						if (string.IsNullOrEmpty(thislabelrfidString))
						{
							thislabelrfidString = thislabelobject.objectdata;

							if (string.IsNullOrEmpty(thislabelrfidString))
							{
								continue;
							}
						}

						LabelrfidString = thislabelrfidString.Trim();

					}



				}
			}

			//------------------------------------------------------------
			//-----------   添加RFID读卡功能  --------------4.1版本--------
			//-----------   Begin   -------------------------------------
			if ((hasHFRFID == true) && (hasUHFRFID == true))
			{
				// An HF read-only object and a UHF read-only object on the same label return an
				// empty string without printing.
				return "";//标签中 既有RFID 又有UHFRFID 直接返回
			}
			if ((hasHFRFID == true) || (hasUHFRFID == true))
			{

				if (hasHFRFID == true)
				{
					if (outputdata == true)
					{
						// The mode argument depends on whether the label also has a write object:
						// 0 or 1 here, and 3 or 2 in the UHF calls below.
						tagData = this.GetHFTagData(thiszmprinter, thiszmlabel, RFIDEncodertype, ReadIDOnly_type, HFmodulepower, 0,ReadIDTimeout);//取得高频条码
					}
					else
					{
						tagData = this.GetHFTagData(thiszmprinter, thiszmlabel, RFIDEncodertype, ReadIDOnly_type, HFmodulepower, 1, ReadIDTimeout);//取得高频条码
					}

				}

				if (hasUHFRFID == true)
				{
					if (outputdata == true)
					{
						// The UHF read takes the same arguments as the HF read, except the encoder
						// type.
						tagData = this.GetUHFTagData(thiszmprinter, thiszmlabel, ReadIDOnly_type, HFmodulepower, 3,ReadIDTimeout);//取得超高频条码
					}
					else
					{
						tagData = this.GetUHFTagData(thiszmprinter, thiszmlabel, ReadIDOnly_type, HFmodulepower, 2, ReadIDTimeout);//取得超高频条码
					}

				}


				// An empty read only raises the failure count. The failure handling further down
				// then redraws and returns before any printing.
				if (string.IsNullOrEmpty(tagData))
				{
					this.failedReadCount++;
				}
				else
				{
					if (ReadIDRepeatedlyReport == true)
					{
						// With repeat reporting on, a read equal to the last one, or of a
						// different length, returns a message without printing, and
						// lastPrintedData is not updated.
						if ((this.lastPrintedData.Length > 0) && (String.Compare(tagData, this.lastPrintedData) == 0))
						{
							//lastPrintedData不为空且读取数据等于上一次读取数据
							return "本次读取数据与上次读取重复\r\n本次读取数据：" + tagData + "\r\n上次读取数据：" + tagData + "\r\n";//不用提供下载错误信息
						}
						else if ((this.lastPrintedData.Length > 0) && (this.lastPrintedData.Length != tagData.Length))
						{
							//lastPrintedData不为空且读取数据长度不等于上一次读取数据长度
							return "本次读取数据长度与上次读取数据长度不同\r\n本次读取数据：" + tagData + "\r\n上次读取数据：" + this.lastPrintedData + "\r\n";//不用提供下载错误信息
						}
					}

					// Stored before the trimming and conversions below, so the next repeat check
					// compares raw reads.
					this.lastPrintedData = tagData;
					this.failedReadCount = 0;

					try
					{
						// Keeps only the last N characters. For example, "E2001234ABCD" (12
						// characters) with N=4 gives start 8 and "ABCD". If N is longer than the
						// data, the data is left as is.
						if (UHFTextTongueLength > 0)
						{
							try
							{

								int startIndex = tagData.Length - UHFTextTongueLength;
								if (startIndex >= 0)
								{


									tagData = tagData.Substring(startIndex);
								}

							}
							catch
							{
								//不处理
							}


						}

						// Type 1 reverses the order of two-character pairs. "A1B2C3D4" gives L=4,
						// takes indexes 6, 4, 2, 0 and yields "D4C3B2A1". With an odd length the
						// last character is dropped: "ABCDE" gives "CDAB". Data shorter than 4
						// characters is left as is.
						if (ReadIDProcess == 1)
						{
							if (tagData.Length >= 4)
							{
								int L = tagData.Length / 2;
								string thisString = "";

								for (int i = 1; i <= L; i++)
								{
									thisString += tagData.Substring((L - i) * 2, 2);
								}
								tagData = thisString;
							}


						}
						else if (ReadIDProcess == 2)
						{
							if (tagData.Length >= 4)
							{
								// Type 2 parses the data as hex and writes it as decimal, so
								// "00FF" becomes "255". Text that is not hex, or too long for a
								// long, throws, and the catch below returns a message.
								long ci = Int64.Parse(tagData, System.Globalization.NumberStyles.HexNumber);
								tagData = ci.ToString();

								if (tagData.Length == 6)
								{
									tagData = ci.ToString("000000");
								}
								else if (tagData.Length == 8)
								{
									tagData = ci.ToString("00000000");
								}


							}
						}
						else if (ReadIDProcess == 3)
						{
							if (tagData.Length >= 4)
							{
								int L = tagData.Length / 2;
								string thisString = "";

								for (int i = 1; i <= L; i++)
								{
									thisString += tagData.Substring((L - i) * 2, 2);
								}
								// Type 3 reverses the pairs as in type 1, then parses as in type
								// 2: "0100" becomes "0001", then "1".
								long ci2 = Int64.Parse(thisString, System.Globalization.NumberStyles.HexNumber);
								tagData = ci2.ToString();

								if (tagData.Length == 6)
								{
									tagData = ci2.ToString("000000");
								}
								else if (tagData.Length == 8)
								{
									tagData = ci2.ToString("00000000");
								}


							}

						}
						else if (ReadIDProcess == 4)
						{
							if (tagData.Length > 0)
							{
								string thisString = "";

								// Type 4 writes each ASCII code as hex without padding, so "AB"
								// becomes "4142", while a code below 0x10 gives a single digit.
								// Non-ASCII characters encode as '?' and come out as "3F".
								byte[] bText = Encoding.ASCII.GetBytes(tagData);

								for (int i = 0; i < bText.Length; i++)
								{
									thisString += bText[i].ToString("X");
								}

								tagData = thisString;
							}

						}
						else if (ReadIDProcess == 5)
						{
							if (tagData.Length >= 4)
							{
								int L = tagData.Length / 2;
								string thisString = "";

								for (int i = 1; i <= L; i++)
								{
									thisString += tagData.Substring((L - i) * 2, 2);
								}

								// Type 5 reverses the pairs, then hex-encodes the ASCII codes:
								// "1234" becomes "3412", then "33343132".
								byte[] bText = Encoding.ASCII.GetBytes(thisString);

								thisString = "";

								for (int i = 0; i < bText.Length; i++)
								{
									thisString += bText[i].ToString("X");
								}

								tagData = thisString;
							}
						}
						else if (ReadIDProcess == 6)
						{
							// Types 6 and 7 only change letter case. Any other type leaves the
							// data unchanged.
							tagData = tagData.ToLower();
						}
						else if (ReadIDProcess == 7)
						{
							tagData = tagData.ToUpper();
						}
					}
					catch (Exception ex)
					{
						// Printing is skipped, but lastPrintedData and failedReadCount were
						// already updated above.
						return "转换数据类型时发生错误：" + ex.Message;
					}
				}

				// After a failed read, the label size is converted from millimetres to printer
				// dots, including page edges and column and row gaps. For example, 50 mm at 300
				// dpi gives 15000/25.4+0.5, which is 591.05, truncated to 591.
				if (this.failedReadCount > 0)
				{
					//读取失败，重画标签
					float labelwidth0 = thiszmlabel.pageleftedges + thiszmlabel.pagerightedges + thiszmlabel.labelwidth * thiszmlabel.labelcolumnnum + (thiszmlabel.labelcolumnnum - 1) * thiszmlabel.labelcolumngap;
					float labelheight0 = thiszmlabel.labelheight * thiszmlabel.labelrownum + (thiszmlabel.labelrownum - 1) * thiszmlabel.labelrowgap;

					int labelpixelwidth = (int)(labelwidth0 * thiszmprinter.printerdpi / 25.4f + 0.5f);
					int labelpixelheight = (int)(labelheight0 * thiszmprinter.printerdpi / 25.4f + 0.5f);

					string s1 = "^N^A0,0,0,&@,\"@\"^Q" + labelpixelwidth.ToString() + "," + labelpixelheight.ToString() + "," + (thiszmprinter.labelhavegap ? "1" : "0") + ",4,6,0,N,0,0,1^@";

					// Two command variants are sent, depending on the print-on-failure setting.
					// Both carry the dot width, dot height and the gap flag.
					if (ReadIDOnly_failuePrint == false)
					{
						s1 = "^N^A0,0,0,&@,\"@\"^Q" + labelpixelwidth.ToString() + "," + labelpixelheight.ToString() + "," + (thiszmprinter.labelhavegap ? "1" : "0") + "^N^@";
					}


					byte[] sendBytes1 = Encoding.Default.GetBytes(s1);

					// The command is sent only for RFID_USB and RFID_NET. Other interfaces still
					// wait below.
					if (thiszmprinter.printerinterface == PrinterStyle.RFID_USB)
					{
						PrinterClass.SendBytestoPrinterNoDriver(thiszmprinter.printerdevpath, sendBytes1, false);
					}
					else if (thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
					{
						PrinterClass.SendBytestoPrinterByNet(thiszmprinter.printernetip, sendBytes1);
					}

					// The wait is labelheight*1000/(printSpeed*25.4) ms plus 1000 ms. A height of
					// 50 at speed 4 gives 50000/101.6+0.5, which is 492, so the sleep is 1492 ms.
					// If either value is zero, the wait is 100 ms plus 1000 ms.
					int msDelay = 100;

					if (thiszmlabel.labelheight > 0 && thiszmprinter.printSpeed > 0)
					{
						msDelay = (int)((float)thiszmlabel.labelheight * 1000f / ((float)thiszmprinter.printSpeed * 25.4f) + 0.5f);
					}

					Thread.Sleep(msDelay + 1000);//延时， 等待上一张标签打印完毕
				}

				// Once the count reaches the limit, every later failed read returns this message
				// at once until a read succeeds. Below the limit, any failure returns the retry
				// message. Either way nothing is printed.
				if (this.failedReadCount >= UHFMaxErrorTimes)
				{
					//读取失败，退出
					return "读取失败" + this.failedReadCount.ToString() + "次\r\n已录入" + this.failedReadCount.ToString() + "数据！";


				}
				else
				{
					if (this.failedReadCount > 0)
					{
						return "读取失败，请检查标签是否摆放正确!";
					}
				}

			}

			//------------------------------------------------------------
			//-----------   添加RFID读卡功能  --------------4.1版本--------
			//-----------   End   ---------------------------------------



            if ((thiszmprinter.printerinterface == PrinterStyle.USB)
                || (thiszmprinter.printerinterface == PrinterStyle.RFID_USB)
                || (thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
                || (thiszmprinter.printerinterface == PrinterStyle.GJB_USB)
                || (thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
                || (thiszmprinter.printerinterface == PrinterStyle.GJB_NET)
                || (thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
                )
			{
				//USB 或者强制读限 或者用以太网强制读限

				//在此添加 读取打印机状态



				string errorstring = "";

				// Status is checked only for the interfaces listed above. Plain NET and the
				// Windows driver path skip this check. Any nonzero code stops printing and returns
				// a message.
				int myPrinterStatus = this.getPrinterStatusCode(thiszmprinter);
				if (myPrinterStatus != 0)
				{
					//因为不同型号打印机状态码不同，所以按照分类设置弹出框提示框内容
					switch (myPrinterStatus)
					{
						// Each known code maps to a resource message, and several codes share the
						// same ribbon message. Unknown codes, including -201, 1 and 4 from
						// getPrinterStatusCode, get the default text with the code inserted twice.
						case 0x60:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机缓冲满;
								break;
							}
						case 0x58:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机暂停;
								break;
							}
						case 0x51:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机缺色带;
								break;
							}
						case 0x52:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机暂停或打印头未合上或标签未感应到;
								break;
							}
						case 0x53:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机切刀发生错误;
								break;
							}
						case 0x56:
							{
								errorstring = Resources.PrintUtility_PrintLabel_触膜打印机开盖;
								break;
							}
						case 0x59:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机碳带用完;
								break;
							}
						case 0x5A:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机碳带用完;
								break;
							}
						case 0x5B:
						case 0x5C:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机碳带用完;
								break;
							}
						case 0x63:
						case 0x78:
							{
								errorstring = Resources.PrintUtility_PrintLabel_打印机碳带用完;
								break;
							}
						case 0x01:
							{
								errorstring = Resources.PrintUtility_PrintLabel_无法与打印机连接;
								break;
							}
						default:
							{
								errorstring = Resources.PrintUtility_PrintLabel_状态码 + myPrinterStatus.ToString() + Resources.PrintUtility_PrintLabel_请联系我们寻求解决方案 + myPrinterStatus.ToString() + Resources.PrintUtility_PrintLabel_打印机状态码;
								break;
							}
					}
					return errorstring;
				}

			}



			//1:循环寻找 变量中是否 有时间类型 如果有 替换之
			//2:循环寻找 变量中是否 有RFID类型 如果有 替换之

			List<string> rfidshareContents = new List<string>();//用来收集本标签内出现了 哪些 RFID类型共享名


			//尔后 如果此处是RFID 且内容已经读出 那么检查 对应的共享名一致的 都进行替换


			//替换所有任意变量的值

			foreach (LabelObject thislabelobject in labelobjectlist)
			{
				//若本标签 有时间或者日期变量  那么替换调其中显示的值
				for (int j = 0; j < thislabelobject.Variables.Count; j++)
				{
					// The variable is copied out, changed, and written back at the end of the loop
					// body, so the change is stored in the list whatever kind of type Variable is.
					CommonClass.Variable thiVaralble = thislabelobject.Variables[j];
					if (thiVaralble.type == (int)VariableType.DateTime)
					{
						//指定的打印日期

						System.DateTime dt = System.DateTime.Now;

						// Each variable takes DateTime.Now when it is reached. Month and day are
						// not zero-padded except in types 8 and 10, so a one-digit month and day
						// make a type 1 value only 6 characters long.
						if (thiVaralble.datetimetype == 0)
						{
							thiVaralble.data = dt.Year.ToString("0000") + "年" + dt.Month.ToString("0") + "月" + dt.Day.ToString("0") + "日";
						}
						else if (thiVaralble.datetimetype == 1)
						{
							thiVaralble.data = dt.Year.ToString("0000") + dt.Month.ToString("0") + dt.Day.ToString("0");
						}
						else if (thiVaralble.datetimetype == 2)
						{
							thiVaralble.data = dt.Year.ToString("0000").Substring(2, 2) + dt.Month.ToString("0") + dt.Day.ToString("0");
						}
						else if (thiVaralble.datetimetype == 3)
						{
							thiVaralble.data = dt.Year.ToString("0000") + "-" + dt.Month.ToString("0") + "-" + dt.Day.ToString("0");
						}
						else if (thiVaralble.datetimetype == 4)
						{
							thiVaralble.data = dt.Year.ToString("0000");
						}
						else if (thiVaralble.datetimetype == 5)
						{
							thiVaralble.data = dt.Year.ToString("0000").Substring(2, 2);
						}
						else if (thiVaralble.datetimetype == 6)
						{
							// Type 6 is the last digit of the four-digit year.
							thiVaralble.data = dt.Year.ToString("0000").Substring(3, 1);
						}
						else if (thiVaralble.datetimetype == 7)
						{
							thiVaralble.data = dt.Month.ToString("0");
						}
						else if (thiVaralble.datetimetype == 8)
						{
							thiVaralble.data = dt.Month.ToString("00");
						}
						else if (thiVaralble.datetimetype == 9)
						{
							thiVaralble.data = dt.Day.ToString("0");
						}
						else if (thiVaralble.datetimetype == 10)
						{
							thiVaralble.data = dt.Day.ToString("00");
						}
						else if (thiVaralble.datetimetype == 11)
						{
							thiVaralble.data = dt.Hour.ToString("0") + ":" + dt.Minute.ToString("0") + ":" + dt.Second.ToString("0");
						}
						else if (thiVaralble.datetimetype == 12)
						{
							thiVaralble.data = dt.Hour.ToString("0");
						}
						else if (thiVaralble.datetimetype == 13)
						{
							thiVaralble.data = dt.Hour.ToString("00");
						}
						else if (thiVaralble.datetimetype == 14)
						{
							thiVaralble.data = dt.Minute.ToString("0");
						}
						else if (thiVaralble.datetimetype == 15)
						{
							thiVaralble.data = dt.Minute.ToString("00");
						}
						else if (thiVaralble.datetimetype == 16)
						{
							thiVaralble.data = dt.Second.ToString("0");
						}
						else if (thiVaralble.datetimetype == 17)
						{
							thiVaralble.data = dt.Second.ToString("00");
						}
						else if (thiVaralble.datetimetype == 18)
						{
							// Types 18 and 19 use the week number from CommonClass.GetWeekOfYear,
							// unpadded or padded to two digits.
							thiVaralble.data = CommonClass.GetWeekOfYear().ToString("0");
						}
						else if (thiVaralble.datetimetype == 19)
						{
							thiVaralble.data = CommonClass.GetWeekOfYear().ToString("00");
						}


					}
					else if ((thiVaralble.type == (int)VariableType.RFID) || (thiVaralble.type == (int)VariableType.BARCODE))//RFID 与条码对象 可以共享名称
					{
						//RFID 类型

						if (string.IsNullOrEmpty(tagData) == false)
						{
							//将读取到类型添加到 共享名 收集表格中
							if (string.IsNullOrEmpty(thiVaralble.sharename) == false)
							{
								// Share names are collected only when a tag was read. The same
								// name can be added more than once, and the second pass below
								// simply repeats the same assignment.
								rfidshareContents.Add(thiVaralble.sharename);
							}



							//替换自己的值
							thiVaralble.data = tagData;//替换值


						}


					}


					// Without this write-back, a value-type copy would be changed and then lost.
					thislabelobject.Variables[j] = thiVaralble;
				}

			}


			//如果是RFID  且有RFID的值 那么从新遍历标签上的变量对象 将与改为有数值的RFID变量的共享名一致的 也替换为相同的数值

			if ((rfidshareContents.Count > 0) && (string.IsNullOrEmpty(tagData) == false))
			{

				// Second pass: every variable on any object whose share name matches a collected
				// name gets the tag data, whatever its type.
				for (int c = 0; c < rfidshareContents.Count; c++)
				{
					string localstring = rfidshareContents[c];

					foreach (LabelObject thislabelobject in labelobjectlist)
					{
						for (int j = 0; j < thislabelobject.Variables.Count; j++)
						{
							if (String.Compare(localstring, thislabelobject.Variables[j].sharename) == 0)
							{
								CommonClass.Variable thiVaralble = thislabelobject.Variables[j];

								//替换自己的值
								thiVaralble.data = tagData;//替换值

								thislabelobject.Variables[j] = thiVaralble;
							}
						}
					}
				}
			}



			// When BuildPrintData returns null, nothing is sent, and the method goes straight to
			// the result message at the end.
			byte[] sendBytes = this.BuildPrintData(labelobjectlist, thiszmprinter, thiszmlabel, true);

			if (sendBytes != null)
			{

				//如果选中了读取回报数据
				TcpListener listener = null;
				// Only a successful send leads to the reply checks below.
				bool printsuccess = false;//不能确认打印成功

				//发送给打印机
				if ((thiszmprinter.printerinterface == PrinterStyle.USB)
                    || (thiszmprinter.printerinterface == PrinterStyle.RFID_USB)
                    || (thiszmprinter.printerinterface == PrinterStyle.GJB_USB)
                    || (thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
					)
				{
					//用USB端口打印

					printsuccess = PrinterClass.SendBytestoPrinterNoDriver(thiszmprinter.printerdevpath, sendBytes, false);

				}
                else if ((thiszmprinter.printerinterface == PrinterStyle.NET)
				|| (thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
                || (thiszmprinter.printerinterface == PrinterStyle.GJB_NET)
                || (thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
				)
				{
					//用以太网端口打印

                    if ((thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.GJB_NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
                        )
					{
						//自制接收端口程序
						listener = new TcpListener(IPAddress.Parse(this.hostAddress), this.listenPort);
						// The listener is started before anything is sent, so the printer's
						// connection back can be accepted. The "\r\nport,host\r\n" string is sent
						// first, in a separate send whose result is not checked.
						listener.Start();

						//发送字符串 要求打印机返回数据


						string SendString = "\r\n" + this.listenPort.ToString() + "," + this.hostAddress + "\r\n";


						PrinterClass.SendBytestoPrinterByNet(thiszmprinter.printernetip, Encoding.UTF8.GetBytes(SendString));
					}



					// Only the result of this main send sets printsuccess.
					printsuccess = PrinterClass.SendBytestoPrinterByNet(thiszmprinter.printernetip, sendBytes);




				}
				else
				{
					//用Windows打印机驱动来打印
					printsuccess = PrinterClass.SendBytesToPrinter(thiszmprinter.printername, sendBytes, "ZMLABELPRINTER", false);
				}


				//check it on response
				if (printsuccess == true)
				{

					if ((thiszmprinter.printerinterface == PrinterStyle.RFID_USB)
                        || (thiszmprinter.printerinterface == PrinterStyle.GJB_USB)
                        || (thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
                        )
					{
						// For the USB RFID-family interfaces, a reply is read with 10000 as the
						// timeout argument.
						byte[] ret = PrinterClass.ReadDataFromPrinterNoDriver(thiszmprinter.printerdevpath, 10000);
					}
					else if ((thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.GJB_NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
                        )
					{
						//如果在if判断中 已经创建了 自callback 接收端口程序
						if (listener != null)
						{


							// Waits at most 10 s, as the USB reply wait above, for the printer to
							// connect back and reply. Exactly 2 bytes are read and compared with "ok".
							if (!listener.Server.Poll(10000000, SelectMode.SelectRead))
							{
								listener.Stop();
								return Resources.PrintUtility_PrintLabel_无法与打印机连接;
							}
							// The poll above has shown a pending connection, so this accept
							// returns without waiting further.
							Socket m_Socket = listener.AcceptSocket();
							m_Socket.ReceiveTimeout = 10000;
							byte[] recvbuf = new byte[2];
							try
							{
								m_Socket.Receive(recvbuf, recvbuf.Length, SocketFlags.None);
							}
							catch (SocketException)
							{
								// No reply in time: the bytes stay zero and the mismatch below is
								// returned once the socket and the listener are closed.
							}
							// If fewer than 2 bytes arrive, the missing bytes stay zero, so the
							// comparison with "ok" fails.
							string datastring = Encoding.ASCII.GetString(recvbuf);//收到的数据 是 listenPort 端口接收到的字符串

							//判断收到字符串是否为执行了 读取RFID 的命令
							string messageclose = "";
							if (String.Compare(datastring, "ok") != 0)
							{
								//返回的字符串不是系统发送出去的字符串 出错
								messageclose = "收到了错误的读取数据 “" + datastring + "”" + "\r\n" + "预期应该是 “ok”！";
							}
							// The socket and the listener are closed before any mismatch message
							// is returned, so the port is free for the next label.
							m_Socket.Close();
							listener.Stop();
							if (string.IsNullOrEmpty(messageclose) == false)
							{
								return messageclose;
							}

						}

						//等待本张标签出纸
						this.WaitForLabelFeed(thiszmprinter, thiszmlabel);



					}
				}
				else
				{
					// The listener for the printer's reply is stopped, so the port is free again.
					listener?.Stop();
					//返回打印机错误
					if ((thiszmprinter.printerinterface == PrinterStyle.USB)
                        || (thiszmprinter.printerinterface == PrinterStyle.RFID_USB)
                        || (thiszmprinter.printerinterface == PrinterStyle.GJB_USB)
                        || (thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
                        )
					{
						//模式没对
						return Resources.PrintUtility_PrintLabel_无法找打可用的打印机請檢查打印机的驱动模式是否设置正确及打印机是否與主机连接正常;
					}
					else if ((thiszmprinter.printerinterface == PrinterStyle.NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.RFID_NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.GJB_NET)
                        || (thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
                        )
					{
						// Send failure on any network interface.
						return Resources.PrintUtility_PrintLabel_Response_ERROR__打印机IP地址有误请确认打印机连接正常IP_ADDRESS_是否正确;
					}
					else
					{
						// Send failure through the Windows printer driver.
						return Resources.PrintUtility_PrintLabel_无法找打可用的打印机請檢查电脑连接的WINDOWS打印机是否跟标签设置相匹配;
					}

				}

			}


			//进入的时候可能就已经有sharename对应的文本变量赋值之后的值了
			if (string.IsNullOrEmpty(tagData))
			{
				// A label with no RFID read still reaches this point after printing and returns
				// this message.
				return Resources.PrintUtility_PrintLabel_没有找到可用的RFID数据;
			}
			else
			{
				if (string.IsNullOrEmpty(LabelrfidString))
				{
					// When the label had a write object with text, the text taken from the label
					// is appended after the tag data.
					return Resources.PrintUtility_PrintLabel____实际写入数据 + tagData;
				}
				else
				{
					return Resources.PrintUtility_PrintLabel____实际写入数据 + tagData + Resources.PrintUtility_PrintLabel_写入的数据 + LabelrfidString;
				}

			}
		}

		#region 取得标签经过校正尺寸的图片
		/// <summary>
		/// 取得ZMLabel包含的标签数据映射图片
		/// 此方法会调用标签上所有的非传感器类型的变量和所有的文本变量，例如序列号变量等等
		/// 随机数值和日期类型将会打印当前的日期和一个随机的数值
		/// </summary>
		/// <param name="thiszmprinter">ZMPrinter</param>
		/// <param name="thiszmlabel">ZMLabel</param>
		/// <param name="labelobjectlist">List《LabelObject》</param>
		/// <returns>Bitmap</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Bitmap GetLabelImage(ZMPrinter thiszmprinter, ZMLabel thiszmlabel, List<LabelObject> labelobjectlist, int border)
		{
			// A null or empty object list returns null without making a bitmap.
			if (labelobjectlist == null || labelobjectlist.Count <= 0)
			{
				return null;
			}

			//说明文档：标签上所有物理对象的列表(坐标) labelobjectlist

			//首先计算出标签图片的宽度和高度(像素数值)

			Bitmap myimage = null;
			Graphics thisgra = null;
			try
			{
				// Same size formula as the failed-read command above. The bitmap is sized in dots
				// at the printer's dpi, and SetResolution makes physical units map onto those
				// dots.
				float labelwidth = thiszmlabel.pageleftedges + thiszmlabel.pagerightedges + thiszmlabel.labelwidth * thiszmlabel.labelcolumnnum + thiszmlabel.labelcolumngap * (thiszmlabel.labelcolumnnum - 1);
				float labelheight = thiszmlabel.labelheight * thiszmlabel.labelrownum + thiszmlabel.labelrowgap * (thiszmlabel.labelrownum - 1);
				myimage = new Bitmap((int)(labelwidth * thiszmprinter.printerdpi / 25.4f + .5f), (int)(labelheight * thiszmprinter.printerdpi / 25.4f + .5f), PixelFormat.Format32bppArgb);

				myimage.SetResolution(thiszmprinter.printerdpi, thiszmprinter.printerdpi);
				thisgra = Graphics.FromImage(myimage);

				thisgra.Clear(Color.White);//先完全擦除为白纸张

				//划一个黑色边框

				if (border > 0)
				{
					// The pen width is the border value. The rectangle is inset by 1 pixel so its
					// line falls inside the bitmap.
					using (System.Drawing.Pen backPen = new System.Drawing.Pen(System.Drawing.Color.Black, border))
					{
						thisgra.DrawRectangle(backPen, 1, 1, myimage.Width - 2, myimage.Height - 2);
					}
				}

				// DrawLabelObjects draws every object onto this graphics context.
				this.DrawLabelObjects(thisgra, labelobjectlist, thiszmprinter);

				// Only the graphics context is released. The bitmap returned belongs to the
				// caller, who must dispose it.
				thisgra.Dispose();

				return myimage;
			}
			catch
			{
				// Any drawing or allocation error, for example a zero or negative size, returns
				// null instead of throwing, and what was made is released.
				thisgra?.Dispose();
				myimage?.Dispose();
				return null;
			}
		}
        #endregion

    }
}
