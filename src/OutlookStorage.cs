using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Connectivity.Common;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// One storage of an Outlook .msg file (a compound file): the message itself, a recipient or
    /// an attachment. Properties are read by their 4-digit hex id: variable-length ones from the
    /// "__substg1.0_IIIITTTT" streams and storages, fixed-length ones from the
    /// "__properties_version1.0" stream, whose header is PropHeaderSize bytes long (32 for a
    /// top-level message, 24 for an embedded one, 8 for recipients and attachments).
    /// </summary>
    internal class OutlookStorage : IDisposable
    {
        private const string SUBSTG_PREFIX = "__substg1.0_";
        private const string PROPERTIES_STREAM = "__properties_version1.0";
        private const int PROPERTY_ENTRY_SIZE = 16;

        // Property types.
        private const ushort PT_SHORT = 0x0002;
        private const ushort PT_LONG = 0x0003;
        private const ushort PT_BOOLEAN = 0x000B;
        private const ushort PT_OBJECT = 0x000D;
        private const ushort PT_LONGLONG = 0x0014;
        private const ushort PT_STRING8 = 0x001E;
        private const ushort PT_UNICODE = 0x001F;
        private const ushort PT_SYSTIME = 0x0040;
        private const ushort PT_BINARY = 0x0102;

        // STATSTG.type values.
        private const int STGTY_STORAGE = 1;
        private const int STGTY_STREAM = 2;

        private bool m_disposed;
        private Dictionary<string, byte[]> m_fixedProperties;
        private readonly Dictionary<string, STATSTG> m_streamStatistics = new Dictionary<string, STATSTG>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, STATSTG> m_subStorageStatistics = new Dictionary<string, STATSTG>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Opens a whole .msg file from its bytes.
        /// </summary>
        public OutlookStorage(Stream stream)
        {
            PropHeaderSize = 32;
            byte[] data;
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                data = buffer.ToArray();
            }

            PInvoke.ILockBytes lockBytes;
            Marshal.ThrowExceptionForHR(PInvoke.CreateILockBytesOnHGlobal(IntPtr.Zero, true, out lockBytes));
            IntPtr hGlobal = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, hGlobal, data.Length);
                lockBytes.WriteAt(0, hGlobal, data.Length, null);
            }
            finally
            {
                Marshal.FreeHGlobal(hGlobal);
            }

            PInvoke.IStorage storage;
            Marshal.ThrowExceptionForHR(PInvoke.StgOpenStorageOnILockBytes(lockBytes, null,
                PInvoke.STGM.READWRITE | PInvoke.STGM.SHARE_EXCLUSIVE, IntPtr.Zero, 0, out storage));
            LoadStorage(storage);
        }

        /// <summary>
        /// Wraps an open storage (a recipient, an attachment or an embedded message); it is
        /// released when this object is disposed.
        /// </summary>
        public OutlookStorage(PInvoke.IStorage storage)
        {
            PropHeaderSize = 8;
            LoadStorage(storage);
        }

        protected PInvoke.IStorage Storage { get; private set; }

        /// <summary>
        /// The message this storage belongs to; null for the top-level message.
        /// </summary>
        public OutlookStorage Parent { get; set; }

        /// <summary>
        /// Size of the header before the property entries of "__properties_version1.0".
        /// </summary>
        public int PropHeaderSize { get; set; }

        protected Dictionary<string, STATSTG> StreamStatistics
        {
            get { return m_streamStatistics; }
        }

        protected Dictionary<string, STATSTG> SubStorageStatistics
        {
            get { return m_subStorageStatistics; }
        }

        /// <summary>
        /// Records the streams and sub-storages of storage by name.
        /// </summary>
        protected virtual void LoadStorage(PInvoke.IStorage storage)
        {
            Storage = storage;
            if (storage == null)
                return;

            PInvoke.IEnumSTATSTG enumerator;
            storage.EnumElements(0, IntPtr.Zero, 0, out enumerator);
            try
            {
                STATSTG[] elements = new STATSTG[1];
                uint fetched;
                while (enumerator.Next(1, elements, out fetched) == 0 && fetched == 1)
                {
                    STATSTG element = elements[0];
                    if (element.type == STGTY_STREAM)
                        m_streamStatistics[element.pwcsName] = element;
                    else if (element.type == STGTY_STORAGE)
                        m_subStorageStatistics[element.pwcsName] = element;
                }
            }
            finally
            {
                Marshal.ReleaseComObject(enumerator);
            }
        }

        /// <summary>
        /// The value of the property with the 4-digit hex id: a string, byte[], int, short, long,
        /// bool, DateTime (local time) or, for an object property, the sub-storage. Null when the
        /// storage does not hold the property.
        /// </summary>
        public object GetProperty(string propertyId)
        {
            if (Storage == null || string.IsNullOrEmpty(propertyId))
                return null;

            string prefix = SUBSTG_PREFIX + propertyId.ToUpperInvariant();
            foreach (string name in m_streamStatistics.Keys)
            {
                if (!name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || name.Length < prefix.Length + 4)
                    continue;
                ushort type = Convert.ToUInt16(name.Substring(prefix.Length, 4), 16);
                byte[] data = ReadStream(name);
                switch (type)
                {
                    case PT_UNICODE:
                        return Encoding.Unicode.GetString(data).TrimEnd('\0');
                    case PT_STRING8:
                        return Encoding.Default.GetString(data).TrimEnd('\0');
                    default:
                        return data;
                }
            }

            foreach (string name in m_subStorageStatistics.Keys)
            {
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return Storage.OpenStorage(name, IntPtr.Zero, PInvoke.STGM.SHARE_EXCLUSIVE, IntPtr.Zero, 0);
            }

            return GetFixedProperty(propertyId.ToUpperInvariant());
        }

        private object GetFixedProperty(string propertyId)
        {
            if (m_fixedProperties == null)
                m_fixedProperties = ReadFixedProperties();

            byte[] entry;
            if (!m_fixedProperties.TryGetValue(propertyId, out entry))
                return null;

            ushort type = BitConverter.ToUInt16(entry, 0);
            switch (type)
            {
                case PT_SHORT:
                    return BitConverter.ToInt16(entry, 8);
                case PT_LONG:
                    return BitConverter.ToInt32(entry, 8);
                case PT_BOOLEAN:
                    return BitConverter.ToInt16(entry, 8) != 0;
                case PT_LONGLONG:
                    return BitConverter.ToInt64(entry, 8);
                case PT_SYSTIME:
                    return DateTime.FromFileTimeUtc(BitConverter.ToInt64(entry, 8)).ToLocalTime();
                default:
                    byte[] value = new byte[8];
                    Array.Copy(entry, 8, value, 0, 8);
                    return value;
            }
        }

        /// <summary>
        /// The 16-byte entries of the fixed-length property stream, by 4-digit hex id.
        /// </summary>
        private Dictionary<string, byte[]> ReadFixedProperties()
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            if (!m_streamStatistics.ContainsKey(PROPERTIES_STREAM))
                return entries;

            byte[] data = ReadStream(PROPERTIES_STREAM);
            for (int offset = PropHeaderSize; offset + PROPERTY_ENTRY_SIZE <= data.Length; offset += PROPERTY_ENTRY_SIZE)
            {
                ushort id = BitConverter.ToUInt16(data, offset + 2);
                byte[] entry = new byte[PROPERTY_ENTRY_SIZE];
                Array.Copy(data, offset, entry, 0, PROPERTY_ENTRY_SIZE);
                entries[id.ToString("X4")] = entry;
            }
            return entries;
        }

        private byte[] ReadStream(string name)
        {
            System.Runtime.InteropServices.ComTypes.IStream stream = Storage.OpenStream(name, IntPtr.Zero, PInvoke.STGM.READ | PInvoke.STGM.SHARE_EXCLUSIVE, 0);
            try
            {
                STATSTG stat;
                stream.Stat(out stat, 1);
                byte[] data = new byte[stat.cbSize];
                if (data.Length > 0)
                    stream.Read(data, data.Length, IntPtr.Zero);
                return data;
            }
            finally
            {
                Marshal.ReleaseComObject(stream);
            }
        }

        /// <summary>
        /// Disposes what a derived storage owns (recipients, attachments, embedded messages).
        /// </summary>
        protected virtual void SubDispose()
        {
        }

        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            SubDispose();
            if (Storage != null)
            {
                Marshal.ReleaseComObject(Storage);
                Storage = null;
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A recipient of a message: its display name and whether it is a To or Cc recipient.
    /// </summary>
    internal class OutlookRecipient : IDisposable
    {
        private const string DISPLAY_NAME_3001 = "3001";
        private const string EMAIL_ADDRESS_3003 = "3003";
        private const string RECIPIENT_TYPE_0C15 = "0C15";

        private readonly OutlookStorage m_storage;

        public OutlookRecipient(OutlookStorage storage)
        {
            m_storage = storage;
        }

        public string DisplayName
        {
            get { return m_storage.GetProperty(DISPLAY_NAME_3001) as string ?? m_storage.GetProperty(EMAIL_ADDRESS_3003) as string ?? string.Empty; }
        }

        /// <summary>
        /// To for MAPI_TO (1), Cc for MAPI_CC (2), Unknown for anything else (Bcc included).
        /// </summary>
        public RecipType Type
        {
            get
            {
                object value = m_storage.GetProperty(RECIPIENT_TYPE_0C15);
                int type = value is int ? (int)value : 0;
                return type == 1 ? RecipType.To : type == 2 ? RecipType.Cc : RecipType.Unknown;
            }
        }

        public void Dispose()
        {
            m_storage.Dispose();
        }
    }

    /// <summary>
    /// An attachment of a message: its file name and data, or the embedded message it holds.
    /// </summary>
    internal class OutlookAttachment : IDisposable
    {
        private const string DISPLAY_NAME_3001 = "3001";
        private const string FILENAME_3704 = "3704";
        private const string LONG_FILENAME_3707 = "3707";
        private const string DATA_3701 = "3701";

        private readonly OutlookStorage m_storage;

        public OutlookAttachment(OutlookStorage storage)
        {
            m_storage = storage;
        }

        public object GetProperty(string propertyId)
        {
            return m_storage.GetProperty(propertyId);
        }

        /// <summary>
        /// The long file name, else the short one, else the display name.
        /// </summary>
        public string Filename
        {
            get
            {
                string name = m_storage.GetProperty(LONG_FILENAME_3707) as string;
                if (string.IsNullOrEmpty(name))
                    name = m_storage.GetProperty(FILENAME_3704) as string;
                if (string.IsNullOrEmpty(name))
                    name = m_storage.GetProperty(DISPLAY_NAME_3001) as string;
                return name ?? string.Empty;
            }
        }

        public byte[] Data
        {
            get { return m_storage.GetProperty(DATA_3701) as byte[]; }
        }

        public void Dispose()
        {
            m_storage.Dispose();
        }
    }
}
