/*
 * Gathers recipients and attachment paths through the Add methods, then SendMailPopup copies them
 * into unmanaged arrays of MapiRecipDesc and MapiFileDesc, points a MapiMessage at those arrays
 * and calls MAPISendMail. The lists stay filled after a call, so a later call hands over the same
 * recipients and attachments again. The unmanaged arrays exist only for the duration of the native
 * call and are released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Fendavex.EmailFile
{
    /// <summary>
    /// Hands a mail to the user's mail client through Simple MAPI (MAPISendMail in MAPI32.DLL).
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// Recipient classes for MapiRecipDesc.recipClass, as Simple MAPI defines them.
        /// </summary>
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_BCC = 3;
        /// <summary>
        /// Combined, these let MAPI show a logon prompt when needed and open the compose window
        /// rather than send without the user.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        private readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
        private readonly List<string> _attachments = new List<string>();

        public void AddRecipientTo(string email)
        {
            AddRecipient(email, MAPI_TO);
        }

        public void AddRecipientCC(string email)
        {
            AddRecipient(email, MAPI_CC);
        }

        public void AddRecipientBCC(string email)
        {
            AddRecipient(email, MAPI_BCC);
        }

        public void AddAttachment(string filePath)
        {
            _attachments.Add(filePath);
        }

        /// <summary>
        /// Opens the mail client's compose window with the gathered recipients and attachments,
        /// and returns MAPI's result code (0 for success).
        /// </summary>
        public int SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage();
            message.subject = subject;
            message.noteText = body;
            // recipCount must equal the number of structs ToArray writes, since MAPI reads that
            // many from recips.
            message.recipCount = _recipients.Count;
            message.recips = ToArray(_recipients);

            List<MapiFileDesc> files = new List<MapiFileDesc>();
            foreach (string path in _attachments)
            {
                // A position of -1 tells MAPI not to place the attachment at a point inside the
                // body text.
                files.Add(new MapiFileDesc { position = -1, pathName = path });
            }
            message.fileCount = files.Count;
            message.files = ToArray(files);

            try
            {
                // No session and no parent window are passed. MapiMessage is a class, so it is
                // marshaled as a pointer to its fields.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                // The counts come from the same lists that built the arrays, so each struct
                // ToArray wrote is destroyed, and this runs even if the native call throws.
                FreeArray<MapiRecipDesc>(message.recips, _recipients.Count);
                FreeArray<MapiFileDesc>(message.files, files.Count);
            }
        }

        private void AddRecipient(string email, int recipientClass)
        {
            // Only the display name is filled with the given text; address stays null.
            _recipients.Add(new MapiRecipDesc { recipClass = recipientClass, name = email });
        }

        private static IntPtr ToArray<T>(List<T> items)
        {
            // An empty list gives a null pointer, which FreeArray skips, so a message without
            // attachments carries files as zero with fileCount 0.
            if (items.Count == 0)
                return IntPtr.Zero;

            int size = Marshal.SizeOf(typeof(T));
            IntPtr array = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                // Element i lands at offset i * size, so the third recipient sits at 2 * size.
                // false is passed because the fresh memory holds no earlier structure to free.
                Marshal.StructureToPtr(items[i], array + i * size, false);
            }
            return array;
        }

        private static void FreeArray<T>(IntPtr array, int count)
        {
            if (array == IntPtr.Zero)
                return;

            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
            {
                // DestroyStructure frees the ANSI string copies that StructureToPtr allocated
                // inside each element, so it must run before the block itself is freed.
                Marshal.DestroyStructure(array + i * size, typeof(T));
            }
            Marshal.FreeHGlobal(array);
        }

        [DllImport("MAPI32.DLL")]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Field order and types mirror the native MapiMessage, because Sequential layout sends
        /// fields in declaration order. Reordering or retyping a field breaks the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string pathName;
            public string fileName;
            public IntPtr fileType;
        }
    }
}
