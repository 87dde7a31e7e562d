/*
 * Reads an Outlook message held in an OLE structured storage. It exposes the recipients,
 * attachments and embedded messages, plus a few properties looked up by their hex property IDs.
 * The overridden LoadStorage sorts the sub-storages by name prefix: recipient storages become
 * OutlookRecipient objects, and attachment storages go to LoadSubStorage. That method turns
 * attachments with method 5 into child OutlookObject instances with a 24-byte property header and
 * keeps all others as OutlookAttachment; SubDispose later disposes every child. The RTF property
 * is decoded by the nested CRC32 class, which checks the header and checksum and then expands the
 * compressed RTF stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
    internal class OutlookObject : OutlookStorage
    {
        #region Constants

        /// <summary>
        /// Hex property IDs passed to GetProperty. The two version tags are name prefixes of
        /// recipient and attachment sub-storages.
        /// </summary>
        private const string SUB_MSG_DATA_3701 = "3701";
        private const string SENT_OR_RECEIVED_TIME_0E06 = "0E06";
        private const string FROM_0C1A = "0C1A";
        private const string SUBJECT_0037 = "0037";
        private const string BODY_1000 = "1000";
        private const string RTF_1009 = "1009";
        private const string RECIP_VERSION_TAG = "__recip_version1.0_#";
        private const string ATTACH_VERSION_TAG = "__attach_version1.0_#";
        private const string ATTACH_METHOD_3705 = "3705";
        private const int ATTACH_EMBEDDED_5 = 5;

        /// <summary>
        /// Property header sizes in bytes. The storage constructor sets 32, and LoadSubStorage then
        /// sets 24 for embedded messages.
        /// </summary>
        private const int HEADER_SIZE_32 = 32;
        private const int HEADER_SIZE_24 = 24;
        
        #endregion

        #region Variables
        
        //If it is CDO 1.21 format, Properties in __substg1.0_3701 substorage are put into __properties_version1.0
        private List<OutlookRecipient> m_recipients = new List<OutlookRecipient>();
        private List<OutlookAttachment> m_attachments = new List<OutlookAttachment>();
        private List<OutlookObject> m_subMessages = new List<OutlookObject>();

        #endregion
        
        #region Public_Method

        public OutlookObject(Stream stream) : base(stream) { }

        //Construct for CDO 1.21 Format
        private OutlookObject(PInvoke.IStorage storage) : base(storage)
        {
            // Used for embedded messages opened from an attachment's storage.
            PropHeaderSize = HEADER_SIZE_32;
        }
        #endregion

        #region Public_Property

        public List<OutlookRecipient> Recipients
        {
            get
            {
                return m_recipients;
            }
        }
        public List<OutlookAttachment> Attachments
        {
            get
            {
                return m_attachments;
            }
        }
        public List<OutlookObject> SubMessages
        {
            get
            {
                return m_subMessages;
            }
        }
        public string SentOrReceivedTime
        {
            get
            {
                try
                {
                    // Any failure, such as a missing value or a value that is not a DateTime, is
                    // swallowed, and the getter returns an empty string.
                    DateTime time = (DateTime)this.GetProperty(SENT_OR_RECEIVED_TIME_0E06);
                    return time.ToString();
                }
                catch { }
                return string.Empty;
            }
        }
        public string From //Original Sender Name
        {
            get
            {
                return (string)this.GetProperty(FROM_0C1A);
            }
        }

        public string Subject
        {
            get
            {
                return (string)this.GetProperty(SUBJECT_0037);
            }
        }
        public string Body
        {
            get
            {
                return (string)this.GetProperty(BODY_1000);
            }
        }
        public string RTF
        {
            get
            {
                // Returns null when the property is absent or empty, or when the decoder rejects
                // the data. Decoded bytes are read as ASCII text.
                byte[] bt = (byte[])this.GetProperty(RTF_1009);
                if(bt == null || bt.Length == 0)
                {
                    return null;
                }
                //Uncompress the data
                bt = CRC32.GetRTF(bt);
                if (bt == null)
                {
                    return null;
                }
                return Encoding.ASCII.GetString(bt);
            }
        }
        #endregion

        #region Internal Method
        protected override void LoadStorage(PInvoke.IStorage storage)
        {
            //Property is saved in Sub stream "__properties_version1.0"
            base.LoadStorage(storage);
            //The Recipient and attachment are saved in sub storage
            foreach(System.Runtime.InteropServices.ComTypes.STATSTG statstg in this.SubStorageStatistics.Values)
            {
                // Each sub-storage is opened with exclusive sharing, and its name prefix decides
                // what it becomes.
                PInvoke.IStorage subStorage = Storage.OpenStorage(statstg.pwcsName, IntPtr.Zero, PInvoke.STGM.SHARE_EXCLUSIVE, IntPtr.Zero, 0);
                if(statstg.pwcsName.StartsWith(RECIP_VERSION_TAG))
                {
                    OutlookRecipient recipient = new OutlookRecipient(new OutlookStorage(subStorage));
                    this.Recipients.Add(recipient);
                }
                else if(statstg.pwcsName.StartsWith(ATTACH_VERSION_TAG))
                {
                    LoadSubStorage(subStorage);
                }
                else
                {
                   // Storages that are neither recipients nor attachments are released at once.
                   // The others stay open inside their wrappers until SubDispose.
                   Marshal.ReleaseComObject(subStorage);
                }
            }
        }

        private void LoadSubStorage( PInvoke.IStorage storage )
        {
            OutlookAttachment attachment = new OutlookAttachment(new OutlookStorage(storage));
            // The attachment method property decides whether the attachment holds a whole embedded
            // message.
            int mthod = (int)attachment.GetProperty(ATTACH_METHOD_3705);
            if (mthod == ATTACH_EMBEDDED_5)
            {
                // For embedded messages the 3701 property gives a nested storage, which is loaded
                // as a child message linked back to this one through Parent.
                OutlookObject message = new OutlookObject(attachment.GetProperty(SUB_MSG_DATA_3701) as PInvoke.IStorage);
                message.Parent = this;
                message.PropHeaderSize = HEADER_SIZE_24;
                this.SubMessages.Add(message);
            }
            else
            {
                this.Attachments.Add(attachment);
            }
        }
        protected override void SubDispose()
        {
            // Children are disposed in order: embedded messages, then recipients, then
            // attachments.
            foreach (OutlookObject message in SubMessages)
            {
                message.Dispose();
            }
            foreach (OutlookRecipient recipient in Recipients)
            {
                recipient.Dispose();
            }
            foreach (OutlookAttachment attchment in Attachments)
            {
                attchment.Dispose();
            }
        }
        #endregion
        #region UnComress RTF

        /// <summary>
        /// Holds the CRC table, the CRC routine and the compressed-RTF decoder used by the RTF
        /// property.
        /// </summary>
        private class CRC32
        {
            private static ulong[] Crc32Table { get; set;}
            private static byte[] RTFDisplay;
            private static string RTFFormat;

            /* Constructor */
            static CRC32()
            {
                // Preset dictionary text of the compressed RTF format. It is placed before the
                // output so that early back-references can point into it, and it is removed before
                // returning.
                RTFFormat = "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern " +
                    "\\fscript \\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par " +
                    "\\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";
                CreateCRC32Table();
            }

            /*
             * Make the table for a fast CRC.
             */
            private static void CreateCRC32Table()
            {
                // Standard reflected CRC-32 lookup table using polynomial 0xEDB88320, with one
                // entry per byte value.
                Crc32Table = new ulong[256];
                ulong crc;
                for (int i = 0; i < 256; i++)
                {
                    crc = (ulong)i;
                    for (int j = 8; j > 0; j--)
                    {
                        if ((crc & 1) == 1)
                            crc = (crc >> 1) ^ 0xEDB88320L;
                        else
                            crc >>= 1;
                    }
                    Crc32Table[i] = crc;
                }
            }

            /*
             * Calculate a CRC32 checksum over the bytes in the byte array,
             * from position 'offset' till 'offset' + 'length'
             */
            private static int CalCRC32(byte[] bytes, int offset, int length)
            {
                // The CRC starts at 0 and has no final inversion, and only the low 32 bits are
                // kept in the result.
                ulong crc = 0;
                int end = offset + length;
                for (int n = offset; n < end; n++)
                {
                    crc = (Crc32Table[(crc ^ bytes[n]) & 0xFF] ^ (crc >> 8));
                }
                return (int)crc;
            }

            // Get unsigned 32-bit value from byte array at position
            private static long GetU32(byte[] bytes, int offset)
            {
                // Little-endian read, so bytes 01 02 00 00 give 0x0201, which is 513.
                return (((((0 | bytes[offset + 0] & 0xff) | (bytes[offset + 1] & 0xff) << 8) | (bytes[offset + 2] & 0xff) << 16) | (bytes[offset + 3] & 0xff) << 24) & 0xffffffffL);
            }

            private static int GetU8(byte[] bytes, int offset)
            {
                return (bytes[offset] & 0xff);
            }

            /**
             * Uncompress compressed RTF.
             * @param   bytes   Compressed RTF
             * @return  Uncompressed RTF
             */
            public static byte[] GetRTF(byte[] bytes)
            {
                byte[] result;  // Uncompressed data
                int compPos = 0;       // Read position compressed data
                int writePos = 0;      // Write position uncompressed data
                RTFDisplay = Encoding.ASCII.GetBytes(RTFFormat);
                // The 16-byte header holds four 32-bit fields: compressed size, actual size, tag
                // and CRC. Shorter input is rejected.
                if (bytes == null || bytes.Length < 16)
                {
                    return null;
                }

                long compSize = GetU32(bytes, compPos);  // compressed size
                compPos += 4;
                long actSize = GetU32(bytes, compPos);   // actual size
                compPos += 4;
                long tag = GetU32(bytes, compPos);       // tag
                compPos += 4;
                int dataCRC = (int)GetU32(bytes, compPos);      // CRC32 for data after header
                compPos += 4;
                // compressed size should be four bytes less than total size
                if (compSize != bytes.Length - 4)
                {
                    return null;
                }
                // Compressed data after header should have correct crc32; uncompressed data stores zero
                if (tag != 0x414c454D && dataCRC != CalCRC32(bytes,16,bytes.Length - 16))
                {
                    return null;
                }
                if (tag == 0x414c454D)  // "MELA":  Uncompressed RTF
                {
                    // Rejects a declared size larger than the bytes that follow the header.
                    if (actSize > bytes.Length - compPos)
                    {
                        return null;
                    }
                    result = new byte[actSize];
                    // simply copy rest of bytes
                    Array.Copy(bytes, compPos, result, writePos, (int)actSize);
                    return result;
                }
                else if (tag == 0x75465A4C)  // "LZFu":  Compressed RTF
                {
                    // each compressed byte expands to less than 9 bytes
                    if (actSize > (long)(bytes.Length - compPos) * 9 || RTFDisplay.Length + actSize > int.MaxValue)
                    {
                        return null;
                    }
                    // init result array
                    result = new byte[RTFDisplay.Length + actSize];
                    Array.Copy(RTFDisplay, 0, result, 0, RTFDisplay.Length);
                    // set currentWritePos after dictionary values
                    writePos = RTFDisplay.Length;

                    /** Initialize variables that will hold our flags and offsets */
                    int cnt = 0;
                    int flags = 0;

                    /** Start decompressing data */
                    while (writePos < result.Length)
                    {
                        // A flag byte is read before every group of 8 items, and its bits are then
                        // used from the lowest bit up. A set bit means a 2-byte back-reference and
                        // a clear bit means a literal byte.
                        if (cnt++ % 8 == 0)
                        {
                            if (compPos >= bytes.Length)
                            {
                                return null;
                            }
                            flags = GetU8(bytes, compPos++);
                        }
                        else
                        {
                            flags = flags >> 1;
                        }

                        // check if token or raw byte
                        if ((flags & 1) == 1)
                        {
                            // calc token
                            if (compPos + 1 >= bytes.Length)
                            {
                                return null;
                            }
                            int token = GetU8(bytes, compPos++);
                            int token2 = GetU8(bytes, compPos++);
                            // Twelve bits of offset and four of length. Bytes 0x12 0x34 give
                            // offset 0x123, which is 291, and length 4 + 2 = 6.
                            int offset = (token << 4) | (token2 >> 4);
                            int length = (token2 & 0xf) + 2;

                            // calc offset start in uncompressed data
                            offset = (writePos / 4096) * 4096 + offset;
                            if (offset >= writePos)
                            {
                                offset -= 4096;
                            }
                            if (offset < 0)
                            {
                                return null;
                            }

                            // end position of uncompressed data
                            int end = offset + length;
                            // Copying one byte at a time lets a reference overlap the bytes it is
                            // writing, which repeats a run. The copy also stops at the end of the
                            // output.
                            while (offset < end && writePos < result.Length)
                            {
                                result[writePos++] = result[offset++];
                            }
                        }
                        else
                        {
                            // simply copy raw byte
                            if (compPos >= bytes.Length)
                            {
                                return null;
                            }
                            result[writePos++] = bytes[compPos++];
                        }
                    }

                    // Removes the dictionary prefix, leaving exactly actSize bytes of RTF.
                    bytes = result;
                    result = new byte[actSize];
                    Array.Copy(bytes, RTFDisplay.Length, result, 0, (int)actSize);
                    return result;
                }
                // Any other tag is rejected.
                return null;
            }
        }

        #endregion
    }
}
