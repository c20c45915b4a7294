/*
 * Holds shared helpers for a label printer program: a hex-digit check, the current week number,
 * expansion of named ASCII control-code escapes, and discovery of attached USB printers.
 * GetUSBPrinters walks the system's device interfaces through the UsbPrinterClass wrappers, keeps
 * paths that match either of two vendor-id markers, and reads each one's name and port from the
 * registry into PrinterUSBINFO records. The two structs are plain serializable records, and the
 * static members share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace LabelPrinter
{
	public class CommonClass
	{
		/// <summary>
		/// One attached printer as GetUSBPrinters finds it; printerdevpath is the full interface
		/// path and the other three fields come from the registry and that path.
		/// </summary>
		[Serializable]
		public struct PrinterUSBINFO
		{
			public string printername;

			public string printerport;

			public string printermbsn;

			public string printerdevpath;
		}

		[Serializable]
		public struct Variable
		{
			public bool enable;

			public int type;

			public int id;

			public int status;

			public string sharename;

			public int sharetimes;

			public string data;

			public int serialtype;

			public int serialstep;

			public int reserverd;

			public int fixedlength;

			public string serialchars;

			public int databasefield;

			public string keyboardprompt;

			public int datetimetype;

			public int datetimeoffset;
		}

		/// <summary>
		/// The placeholder that label data stores for cSymbleChar, the degree Celsius sign.
		/// </summary>
		public const string midsymbol = "[C]";

		public const string cSymbleChar = "℃";

		/// <summary>
		/// Both cases of each hex letter are listed, so checks through this set ignore case.
		/// </summary>
		public static List<char> HexSet = new List<char>
		{
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
			'A', 'B', 'C', 'D', 'E', 'F', 'a', 'b', 'c', 'd',
			'e', 'f'
		};

		/// <summary>
		/// Stops at the first character not in HexSet; an empty string returns true, and a null
		/// string throws.
		/// </summary>
		public static bool IsHexadecimal(string hex)
		{
			bool flag = true;
			foreach (char c in hex)
			{
				if (!CommonClass.HexSet.Contains(c))
				{
					flag = false;
					break;
				}
			}
			return flag;
		}

		public static int GetWeekOfYear()
		{
			// Weeks start on Monday and week 1 is the week holding 1 January, so a year that
			// starts mid-week has a short first week.
			return new GregorianCalendar().GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
		}

		/// <summary>
		/// On any failure it returns the printers gathered so far, possibly none, and never throws.
		/// </summary>
		public static List<CommonClass.PrinterUSBINFO> GetUSBPrinters()
		{
			List<CommonClass.PrinterUSBINFO> result = new List<CommonClass.PrinterUSBINFO>();
			try
			{
				Guid rGuid = new Guid("{28d78fad-5a12-11D1-ae5b-0000f803a8c2}");
				IntPtr intPtr = UsbPrinterClass.SetupDiGetClassDevs(ref rGuid, 0U, IntPtr.Zero, UsbPrinterClass.DIGCF.DIGCF_DEVICEINTERFACE | UsbPrinterClass.DIGCF.DIGCF_PRESENT);
				if (intPtr == UsbPrinterClass.INVALID_HANDLE_VALUE)
				{
					return result;
				}
				// num is the enumeration index and num2 receives the detail buffer size that the
				// first, sizing call reports.
				uint num = 0U;
				uint num2 = 0U;
				ArrayList arrayList = new ArrayList();
				for (;;)
				{
					UsbPrinterClass.SP_DEVICE_INTERFACE_DATA sp_DEVICE_INTERFACE_DATA = default(UsbPrinterClass.SP_DEVICE_INTERFACE_DATA);
					sp_DEVICE_INTERFACE_DATA.cbSize = (uint)Marshal.SizeOf(sp_DEVICE_INTERFACE_DATA);
					UsbPrinterClass.SP_DEVINFO_DATA sp_DEVINFO_DATA = new UsbPrinterClass.SP_DEVINFO_DATA();
					sp_DEVINFO_DATA.cbSize = (uint)Marshal.SizeOf(sp_DEVINFO_DATA);
					// The sizing call passes no buffer, so failing is expected; only error 122
					// lets the loop go on, and any other error or the end of the enumeration stops
					// it.
					if (!UsbPrinterClass.SetupDiEnumDeviceInterfaces(intPtr, 0, ref rGuid, num, ref sp_DEVICE_INTERFACE_DATA) || (!UsbPrinterClass.SetupDiGetDeviceInterfaceDetail(intPtr, ref sp_DEVICE_INTERFACE_DATA, IntPtr.Zero, 0U, ref num2, sp_DEVINFO_DATA) && Marshal.GetLastWin32Error() != 122))
					{
						break;
					}
					uint num3 = num2;
					IntPtr intPtr2 = Marshal.AllocHGlobal((int)num3);
					// The detail buffer's cbSize must hold the struct's fixed size, which depends
					// on pointer width: with 2-byte characters that is 8 in a 64-bit process and 6
					// in a 32-bit one.
					if (IntPtr.Size == 8)
					{
						Marshal.WriteInt32(intPtr2, 6 + Marshal.SystemDefaultCharSize);
					}
					else
					{
						Marshal.WriteInt32(intPtr2, 4 + Marshal.SystemDefaultCharSize);
					}
					if (!UsbPrinterClass.SetupDiGetDeviceInterfaceDetail(intPtr, ref sp_DEVICE_INTERFACE_DATA, intPtr2, num3, ref num2, sp_DEVINFO_DATA))
					{
						Marshal.GetLastWin32Error();
						Marshal.FreeHGlobal(intPtr2);
						break;
					}
					// The device path text starts right after the 4-byte cbSize field.
					string ptr = Marshal.PtrToStringAuto((IntPtr)(intPtr2 + 4));
					Marshal.FreeHGlobal(intPtr2);
					if (ptr.IndexOf("#vid_04f9&") != -1 || ptr.IndexOf("#vid_17ef&") != -1)
					{
						arrayList.Add(ptr);
					}
					num += 1U;
				}
				// Runs after every break out of the loop, so the device list handle is released on
				// every path that leaves the loop.
				UsbPrinterClass.SetupDiDestroyDeviceInfoList(intPtr);
				for (int i = 0; i < arrayList.Count; i++)
				{
					// The registry key path is built from the device path, with its leading prefix
					// replaced by '#'.
					string name = "SYSTEM\\CurrentControlSet\\Enum\\USB\\" + arrayList[i].ToString().Replace("\\\\?\\", "#") + "\\Device Parameters";
					try
					{
						RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(name);
						string text = registryKey.GetValue("DeviceName").ToString();
						// A LocationInformation integer of 1 gives the port "USB001".
						string text2 = "USB" + string.Format("{0:D3}", registryKey.GetValue("LocationInformation"));
						registryKey.Close();
						// Takes the third '#'-separated segment of the device path, so a path with
						// fewer segments throws and is skipped.
						string text3 = arrayList[i].ToString().Split(new string[]
						{
							"#"
						}, StringSplitOptions.None)[2];
						CommonClass.PrinterUSBINFO printerUSBINFO = default(CommonClass.PrinterUSBINFO);
						printerUSBINFO.printerdevpath = arrayList[i].ToString();
						// The string fields start as null, and += onto null yields just the
						// appended text.
						CommonClass.PrinterUSBINFO printerUSBINFO2 = printerUSBINFO;
						printerUSBINFO2.printername += text;
						printerUSBINFO2.printerport += text2;
						printerUSBINFO2.printermbsn += text3;
						result.Add(printerUSBINFO2);
					}
					catch
					{
					}
				}
				result.Sort((CommonClass.PrinterUSBINFO a, CommonClass.PrinterUSBINFO b) => a.printername.CompareTo(b.printername));
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}

		/// <summary>
		/// Replaces each backslash escape with its control character, for example "\STX12\ETX"
		/// becomes character 2, "12", character 3. SOH is replaced before SO; in the other order
		/// "\SOH" would become character 14 followed by "H". A null source throws.
		/// </summary>
		public static string fromASCIIcontrolcharacters(string source)
		{
			return source.Replace("\\NUL", new ASCIIEncoding().GetString(new byte[1])).Replace("\\SOH", new ASCIIEncoding().GetString(new byte[] { 1 })).Replace("\\STX", new ASCIIEncoding().GetString(new byte[] { 2 })).Replace("\\ETX", new ASCIIEncoding().GetString(new byte[] { 3 })).Replace("\\EOT", new ASCIIEncoding().GetString(new byte[] { 4 })).Replace("\\ENQ", new ASCIIEncoding().GetString(new byte[] { 5 })).Replace("\\ACK", new ASCIIEncoding().GetString(new byte[] { 6 })).Replace("\\BEL", new ASCIIEncoding().GetString(new byte[] { 7 })).Replace("\\BS", new ASCIIEncoding().GetString(new byte[] { 8 })).Replace("\\HT", new ASCIIEncoding().GetString(new byte[] { 9 })).Replace("\\LF", new ASCIIEncoding().GetString(new byte[] { 10 })).Replace("\\VT", new ASCIIEncoding().GetString(new byte[] { 11 })).Replace("\\FF", new ASCIIEncoding().GetString(new byte[] { 12 })).Replace("\\CR", new ASCIIEncoding().GetString(new byte[] { 13 })).Replace("\\SO", new ASCIIEncoding().GetString(new byte[] { 14 })).Replace("\\SI", new ASCIIEncoding().GetString(new byte[] { 15 })).Replace("\\DLE", new ASCIIEncoding().GetString(new byte[] { 16 })).Replace("\\DC1", new ASCIIEncoding().GetString(new byte[] { 17 })).Replace("\\DC2", new ASCIIEncoding().GetString(new byte[] { 18 })).Replace("\\DC3", new ASCIIEncoding().GetString(new byte[] { 19 })).Replace("\\DC4", new ASCIIEncoding().GetString(new byte[] { 20 })).Replace("\\NAK", new ASCIIEncoding().GetString(new byte[] { 21 })).Replace("\\SYN", new ASCIIEncoding().GetString(new byte[] { 22 })).Replace("\\ETB", new ASCIIEncoding().GetString(new byte[] { 23 })).Replace("\\CAN", new ASCIIEncoding().GetString(new byte[] { 24 })).Replace("\\EM", new ASCIIEncoding().GetString(new byte[] { 25 })).Replace("\\SUB", new ASCIIEncoding().GetString(new byte[] { 26 })).Replace("\\ESC", new ASCIIEncoding().GetString(new byte[] { 27 })).Replace("\\FS", new ASCIIEncoding().GetString(new byte[] { 28 })).Replace("\\GS", new ASCIIEncoding().GetString(new byte[] { 29 })).Replace("\\RS", new ASCIIEncoding().GetString(new byte[] { 30 })).Replace("\\US", new ASCIIEncoding().GetString(new byte[] { 31 })).Replace("\\SP", new ASCIIEncoding().GetString(new byte[] { 32 })).Replace("\\DEL", new ASCIIEncoding().GetString(new byte[] { 127 }));
		}
	}
}
