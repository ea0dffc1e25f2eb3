/*
 * Mirrors the Win32 SYSTEMTIME layout so GetSystemTime can fill it by reference. The result can
 * then be converted to a UTC DateTime or a flat byte array.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Text;

namespace MultiVolumeControl.Core
{
    public struct SystemTime
    {
        /// <summary>
        /// The field order and ushort width must match the native structure, since reordering them
        /// would misplace every value the native call writes.
        /// </summary>
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;

        public DateTime AsDateTime
        {
            get
            {
                // The day of week is not used here. An all-zero struct throws, because year, month
                // and day must each be at least 1.
                return new DateTime(this.wYear, this.wMonth, this.wDay, this.wHour, this.wMinute, this.wSecond, this.wMilliseconds, DateTimeKind.Utc);
            }
        }

        public byte[] AsBytes
        {
            get
            {
                // Produces 16 bytes, two per field in declaration order, in the machine's byte
                // order.
                List<byte> bytes = new List<byte>();
                bytes.AddRange(BitConverter.GetBytes(this.wYear));
                bytes.AddRange(BitConverter.GetBytes(this.wMonth));
                bytes.AddRange(BitConverter.GetBytes(this.wDayOfWeek));
                bytes.AddRange(BitConverter.GetBytes(this.wDay));
                bytes.AddRange(BitConverter.GetBytes(this.wHour));
                bytes.AddRange(BitConverter.GetBytes(this.wMinute));
                bytes.AddRange(BitConverter.GetBytes(this.wSecond));
                bytes.AddRange(BitConverter.GetBytes(this.wMilliseconds));
                return bytes.ToArray();
            }
        }
    }
}
