using System;

using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;


namespace LabelPrinter
{
    public class ReadFromUSBClass
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int CancelIo(SafeFileHandle hFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr CreateEvent(
            IntPtr SecurityAttributes,
            bool bManualReset,
            bool bInitialState,
            string lpName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool GetOverlappedResult(
            SafeFileHandle hFile,
            IntPtr lpOverlapped,
            ref int lpNumberOfBytesTransferred,
            bool bWait);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool ReadFile(SafeFileHandle hFile, IntPtr lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);
        private readonly string _devicePathName;


        private Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(
            string lpFileName,
            uint dwDesiredAccess,
            int dwShareMode,
            IntPtr lpSecurityAttributes,
            int dwCreationDisposition,
            int dwFlagsAndAttributes,
            int hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool WriteFile(
            SafeFileHandle hFile,
            ref byte lpBuffer,
            int nNumberOfBytesToWrite,
            ref int lpNumberOfBytesWritten,
            IntPtr lpOverlapped);


        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Int32 GetLastError();


        public ReadFromUSBClass(string devicePathName)
        {
            this._devicePathName = devicePathName;
        }

        public void Send(string data)
        {

            byte[] b = Encoding.GetBytes(data);
            // Text sends use a fixed 500 ms timeout.
            Send(b, 500);
        }

        /// <summary>
        /// Every exception is swallowed, so the caller cannot tell whether the write succeeded.
        /// </summary>
        public void Send(byte[] data, int timeout)
        {
            try
            {
                bool flag = false;
                IntPtr eventHandle = CreateEvent((IntPtr)0, false, flag, string.Empty);
                System.Threading.NativeOverlapped overlapped = CreateOverlapped(eventHandle);
                IntPtr unmanagedBuffer = Marshal.AllocHGlobal(data.Length);
                IntPtr hObject = Marshal.AllocHGlobal(Marshal.SizeOf((object)overlapped));
                Marshal.StructureToPtr((object)overlapped, hObject, flag);
                using (SafeFileHandle deviceHandle = OpenDeviceHandle())
                {
                    int num = 0;
                    // An empty array makes data[0] throw, and the catch swallows that, so nothing
                    // is sent.
                    if (!WriteFile(deviceHandle, ref data[0], data.Length, ref num, hObject))
                    {
                       int waitResult = WaitForSingleObject(eventHandle, timeout);
                        // The pending write is cancelled only on WAIT_TIMEOUT (258).
                        if (waitResult != 0 && waitResult == 258)
                        {
                            CancelIo(deviceHandle);
                        }
                    }
                }
                Marshal.FreeHGlobal(hObject);
                Marshal.FreeHGlobal(unmanagedBuffer);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Returns null on timeout, on zero bytes read or on any exception, so callers must check
        /// for null.
        /// </summary>
        public string Read(int ReadBufferSize, int timeout)
        {
            int NumberOfBytesRead = 0;
            byte[] Buffer = new byte[ReadBufferSize];
            string retVal;
            try
            {
                // Auto-reset and initially unsignaled, so the wait returns only when the I/O
                // completes or the timeout passes.
                IntPtr eventHandle = CreateEvent((IntPtr)0, false, false, string.Empty);
                System.Threading.NativeOverlapped overlapped = CreateOverlapped(eventHandle);
                IntPtr unmanagedBuffer = Marshal.AllocHGlobal(ReadBufferSize);
                // The overlapped structure is copied into unmanaged memory so the kernel has a
                // fixed address to update while the read is pending.
                IntPtr hObject = Marshal.AllocHGlobal(Marshal.SizeOf((object)overlapped));
                Marshal.StructureToPtr((object)overlapped, hObject, false);
                // Opened read-only (GENERIC_READ, FILE_SHARE_READ, OPEN_EXISTING) with
                // FILE_FLAG_OVERLAPPED, so ReadFile can return false while the read is still
                // pending, and the event then signals completion.
                using (SafeFileHandle HandleToDevice = CreateFile(this._devicePathName, 2147483648U, 1, (IntPtr)0, 3, 1073741824, 0))
                {
                    if (!ReadFile(HandleToDevice, unmanagedBuffer, Buffer.Length, ref NumberOfBytesRead, hObject))
                    {
                        switch (WaitForSingleObject(eventHandle, timeout))
                        {

                            case 0:

                                // The event is already signaled here, so bWait is false; this call
                                // fills NumberOfBytesRead.
                                GetOverlappedResult(HandleToDevice, hObject, ref NumberOfBytesRead, false);
                                break;

                            // 258 is WAIT_TIMEOUT. The byte count stays 0, so the method returns
                            // null.
                            case 258:

                                break;

                            default:

                                break;
                        }
                    }
                }
                // Only the bytes actually read are decoded. For example, a 64-byte buffer with 10
                // bytes read gives a 10-byte array, which excludes the unused tail.
                if (NumberOfBytesRead > 0)
                {
                    Array.Resize(ref Buffer, NumberOfBytesRead);
                    Marshal.Copy(unmanagedBuffer, Buffer, 0, NumberOfBytesRead);
                    retVal = Encoding.GetString(Buffer);
                }
                else
                {
                    retVal = null;
                }
                Marshal.FreeHGlobal(hObject);
                Marshal.FreeHGlobal(unmanagedBuffer);
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }

        private SafeFileHandle OpenDeviceHandle()
        {
            // Opens the device for both reading and writing (GENERIC_READ | GENERIC_WRITE), shares
            // reading and writing with others, and requires the device to already exist
            // (OPEN_EXISTING).
            return CreateFile(this._devicePathName, 3221225472U, 3, (IntPtr)0, 3, 0, 0);
        }

        private static System.Threading.NativeOverlapped CreateOverlapped(IntPtr eventHandle)
        {
            return new NativeOverlapped()
            {
                OffsetLow = 0,
                OffsetHigh = 0,
                EventHandle = eventHandle
            };
        }
    }
}
