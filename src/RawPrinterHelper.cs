/*
 * Reads the whole file into memory, opens the named printer, and wraps the bytes in one document
 * and one page marked RAW, so the spooler passes them to the printer unchanged. Each successful
 * Open or Start call is matched by its Close or End call in nested finally blocks. A failure at
 * any step therefore still releases whatever was opened before it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Fendavex.EmailFile
{
    /// <summary>
    /// Sends a file's bytes to a printer as one RAW document through the Windows spooler.
    /// </summary>
    public static class RawPrinterHelper
    {
        /// <summary>
        /// Throws a Win32Exception with the spooler's last error when a step fails.
        /// </summary>
        public static void SendFileToPrinter(string filePath, string printerName)
        {
            // Reading comes before the printer is opened, so a missing file throws without
            // touching the spooler.
            byte[] bytes = File.ReadAllBytes(filePath);

            IntPtr printer;
            if (!OpenPrinter(printerName, out printer, IntPtr.Zero))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            try
            {
                // Level 1 selects this DOC_INFO_1 layout. outputFile stays null, so output goes to
                // the printer rather than to a file.
                DOC_INFO_1 docInfo = new DOC_INFO_1 { docName = Path.GetFileName(filePath), datatype = "RAW" };
                if (!StartDocPrinter(printer, 1, docInfo))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                try
                {
                    if (!StartPagePrinter(printer))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    int written;
                    bool wrote = WritePrinter(printer, bytes, bytes.Length, out written);
                    // The error is captured right after WritePrinter, because EndPagePrinter may
                    // overwrite the last error before it is thrown.
                    int error = Marshal.GetLastWin32Error();
                    // The page is ended whether or not the write succeeded, so EndDocPrinter in
                    // the finally block follows a closed page.
                    EndPagePrinter(printer);
                    if (!wrote)
                        throw new Win32Exception(error);
                }
                finally
                {
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                ClosePrinter(printer);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOC_INFO_1
        {
            public string docName;
            public string outputFile;
            public string datatype;
        }

        /// <summary>
        /// The A entry points match the Ansi structures and strings. SetLastError lets
        /// Marshal.GetLastWin32Error read each failure code.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.Drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr printer, int level, DOC_INFO_1 docInfo);

        [DllImport("winspool.Drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.Drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.Drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.Drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);
    }
}
