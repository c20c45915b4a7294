/*
 * Sends and receives text over a device path through Win32 file I/O, encoding strings as UTF-8 in
 * both directions. Each Send or Read call opens its own handle with CreateFile and creates an
 * auto-reset event. It copies an OVERLAPPED structure holding that event into unmanaged memory,
 * issues one WriteFile or ReadFile, and waits on the event up to a timeout. No handle stays open
 * between calls, so the only state the calls share is the device path given to the constructor.
 * Unmanaged memory and the event are released in finally blocks however the call ends.
 */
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
        internal static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);
        /// <summary>
        /// Passed to CreateFile on every call and not checked until a call opens it.
        /// </summary>
        private readonly string _devicePathName;


        /// <summary>
        /// Both Send(string) and Read use this, so text written and read is UTF-8; for example "AB"
        /// becomes the two bytes 0x41 0x42.
        /// </summary>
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


        /// <summary>
        /// Only stores the path; no device is opened until Send or Read runs.
        /// </summary>
        public ReadFromUSBClass(string devicePathName)
        {
            this._devicePathName = devicePathName;
        }

        public void Send(string data)
        {

            byte[] b = Encoding.GetBytes(data);
            // The string form always waits at most 500 ms for a pending write.
            Send(b, 500);
        }

        /// <summary>
        /// A failure, such as an empty array or a missing device, is thrown to the caller.
        /// </summary>
        public void Send(byte[] data, int timeout)
        {
            IntPtr eventHandle = IntPtr.Zero, unmanagedBuffer = IntPtr.Zero, hObject = IntPtr.Zero;
            try
            {
                bool flag = false;
                // An auto-reset, initially non-signalled event that is signalled when the
                // overlapped write completes.
                eventHandle = CreateEvent((IntPtr)0, false, flag, string.Empty);
                System.Threading.NativeOverlapped overlapped = CreateOverlapped(eventHandle);
                unmanagedBuffer = Marshal.AllocHGlobal(data.Length);
                // The OVERLAPPED structure is copied into unmanaged memory so its address stays
                // fixed while the kernel may use it; WriteFile gets this copy, not the local
                // struct.
                hObject = Marshal.AllocHGlobal(Marshal.SizeOf((object)overlapped));
                Marshal.StructureToPtr((object)overlapped, hObject, flag);
                // Disposing the handle at the end of the block closes the device after each send.
                using (SafeFileHandle deviceHandle = OpenDeviceHandle())
                {
                    int num = 0;
                    // An empty array makes data[0] throw, so nothing is sent.
                    if (!WriteFile(deviceHandle, ref data[0], data.Length, ref num, hObject))
                    {
                        // Unless the write is pending (ERROR_IO_PENDING, 997), it failed.
                        if (Marshal.GetLastWin32Error() != 997)
                        {
                            throw new System.ComponentModel.Win32Exception();
                        }
                       // Waits up to the timeout; a result of 0 means the event was signalled and
                       // the write finished.
                       int waitResult = WaitForSingleObject(eventHandle, timeout);
                        // Only WAIT_TIMEOUT (258) leads to cancelling; any other wait result ends
                        // the method without a further check.
                        if (waitResult != 0 && waitResult == 258)
                        {
                            CancelIo(deviceHandle);
                        }
                    }
                }
            }
            finally
            {
                // FreeHGlobal does nothing for IntPtr.Zero, so these calls also work when an
                // allocation never ran.
                Marshal.FreeHGlobal(hObject);
                Marshal.FreeHGlobal(unmanagedBuffer);
                if (eventHandle != IntPtr.Zero)
                {
                    CloseHandle(eventHandle);
                }
            }
        }


        /// <summary>
        /// Returns the bytes read, decoded as UTF-8, or null when nothing arrived within the
        /// timeout or any exception was raised; errors never reach the caller.
        /// </summary>
        public string Read(int ReadBufferSize, int timeout)
        {
            int NumberOfBytesRead = 0;
            byte[] Buffer = new byte[ReadBufferSize];
            string retVal;
            IntPtr eventHandle = IntPtr.Zero, unmanagedBuffer = IntPtr.Zero, hObject = IntPtr.Zero;
            try
            {
                eventHandle = CreateEvent((IntPtr)0, false, false, string.Empty);
                System.Threading.NativeOverlapped overlapped = CreateOverlapped(eventHandle);
                // Receives the incoming bytes; ReadBufferSize is the most that one call can
                // return.
                unmanagedBuffer = Marshal.AllocHGlobal(ReadBufferSize);
                hObject = Marshal.AllocHGlobal(Marshal.SizeOf((object)overlapped));
                Marshal.StructureToPtr((object)overlapped, hObject, false);
                // Opens the path with GENERIC_READ, FILE_SHARE_READ, OPEN_EXISTING and
                // FILE_FLAG_OVERLAPPED, so ReadFile may return false while the read is still
                // pending.
                using (SafeFileHandle HandleToDevice = CreateFile(this._devicePathName, 2147483648U, 1, (IntPtr)0, 3, 1073741824, 0))
                {
                    // A true result means the read finished at once and NumberOfBytesRead is
                    // already set, so no wait follows.
                    if (!ReadFile(HandleToDevice, unmanagedBuffer, Buffer.Length, ref NumberOfBytesRead, hObject))
                    {
                        switch (WaitForSingleObject(eventHandle, timeout))
                        {

                            case 0:

                                // The event was signalled, so the read completed; this fetches the
                                // number of bytes it transferred without waiting.
                                GetOverlappedResult(HandleToDevice, hObject, ref NumberOfBytesRead, false);
                                break;

                            // 258 is WAIT_TIMEOUT. The read is cancelled and waited for, so the
                            // kernel no longer writes into the buffers when they are freed; unless
                            // it completed meanwhile, the byte count stays 0 and null is returned.
                            case 258:

                                CancelIo(HandleToDevice);
                                GetOverlappedResult(HandleToDevice, hObject, ref NumberOfBytesRead, true);
                                break;

                            // Any other wait result leaves the count at 0, so the method returns
                            // null.
                            default:

                                break;
                        }
                    }
                }
                // Example: when a 64-byte buffer receives 10 bytes, it is cut to 10 so that
                // GetString decodes only the received bytes and not trailing zeros.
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
            }
            catch (Exception)
            {
                // Any failure, such as a missing device, becomes a null result.
                retVal = null;
            }
            finally
            {
                Marshal.FreeHGlobal(hObject);
                Marshal.FreeHGlobal(unmanagedBuffer);
                if (eventHandle != IntPtr.Zero)
                {
                    CloseHandle(eventHandle);
                }
            }
            return retVal;
        }

        private SafeFileHandle OpenDeviceHandle()
        {
            // Opens the existing path for read and write access, with read and write sharing and
            // no overlapped flag.
            return CreateFile(this._devicePathName, 3221225472U, 3, (IntPtr)0, 3, 0, 0);
        }

        /// <summary>
        /// Both offset fields are zero; the event is the one the caller waits on after the I/O
        /// call.
        /// </summary>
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
