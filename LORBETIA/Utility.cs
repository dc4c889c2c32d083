/*
 * Reads integers out of byte buffers at a given index by joining 16-bit words. The two-byte
 * readers come in a high-byte-first form and a low-byte-first form. The four- and eight-byte
 * readers differ in which smaller reader they call and whether the first part goes high or low.
 * The Mod10 readers treat each word as a group of four decimal digits instead of 16 binary bits.
 * Every reader touches bytes from Index onward, and a buffer that is too short throws
 * IndexOutOfRangeException.
 */
using System;

namespace LORBETIA
{
    class Utility
    {
        /// <summary>
        /// First byte high: bytes 0x12, 0x34 give 0x1234 (4660).
        /// </summary>
        public static int GetIntValueFromTwoByte(byte[] Buffer, int Index)
        {
            return Buffer[Index] << 8 | Buffer[Index + 1];
        }

        /// <summary>
        /// First byte low: bytes 0x12, 0x34 give 0x3412.
        /// </summary>
        public static int GetIntValueFromTwoByte2(byte[] Buffer, int Index)
        {
            return Buffer[Index] | Buffer[Index + 1] << 8;
        }

        /// <summary>
        /// Bytes 12 34 56 78 (hex) give 0x12345678. The shift is done on int, so a first byte of
        /// 0x80 or more makes the result negative.
        /// </summary>
        public static int GetIntValueFromFourByte(byte[] Buffer, int Index)
        {
            return GetIntValueFromTwoByte(Buffer, Index) << 16 | GetIntValueFromTwoByte(Buffer, Index + 2);
        }

        /// <summary>
        /// The first word goes low: bytes 12 34 56 78 give 0x56781234.
        /// </summary>
        public static int GetIntValueFromFourByte2(byte[] Buffer, int Index)
        {
            return GetIntValueFromTwoByte(Buffer, Index) | GetIntValueFromTwoByte(Buffer, Index + 2) << 16;
        }

        /// <summary>
        /// Each word is read low byte first, with the first word high: bytes 12 34 56 78 give
        /// 0x34127856.
        /// </summary>
        public static int GetIntValueFromFourByte3(byte[] Buffer, int Index)
        {
            return GetIntValueFromTwoByte2(Buffer, Index) << 16 | GetIntValueFromTwoByte2(Buffer, Index + 2);
        }

        /// <summary>
        /// Fully low-byte-first: bytes 12 34 56 78 give 0x78563412.
        /// </summary>
        public static int GetIntValueFromFourByte4(byte[] Buffer, int Index)
        {
            return GetIntValueFromTwoByte2(Buffer, Index) | GetIntValueFromTwoByte2(Buffer, Index + 2) << 16;
        }

        public static long GetLongValueFromTwoByte(byte[] Buffer, int Index)
        {
            return Buffer[Index] << 8 | Buffer[Index + 1];
        }

        public static long GetLongValueFromTwoByte2(byte[] Buffer, int Index)
        {
            return Buffer[Index] | Buffer[Index + 1] << 8;
        }

        /// <summary>
        /// The word is widened to long before the shift, so the result stays between 0 and
        /// 4294967295, unlike the int version.
        /// </summary>
        public static long GetLongValueFromFourByte(byte[] Buffer, int Index)
        {
            return GetLongValueFromTwoByte(Buffer, Index) << 16 | GetLongValueFromTwoByte(Buffer, Index + 2);
        }

        public static long GetLongValueFromFourByte2(byte[] Buffer, int Index)
        {
            return GetLongValueFromTwoByte(Buffer, Index) | GetLongValueFromTwoByte(Buffer, Index + 2) << 16;
        }

        public static long GetLongValueFromFourByte3(byte[] Buffer, int Index)
        {
            return GetLongValueFromTwoByte2(Buffer, Index) << 16 | GetLongValueFromTwoByte2(Buffer, Index + 2);
        }

        public static long GetLongValueFromFourByte4(byte[] Buffer, int Index)
        {
            return GetLongValueFromTwoByte2(Buffer, Index) | GetLongValueFromTwoByte2(Buffer, Index + 2) << 16;
        }

        public static long GetLongValueFromEightByte(byte[] Buffer, int Index)
        {
            // Bytes 00..07 give 0x0001020304050607; a first byte of 0x80 or more still sets the
            // sign of the long.
            return GetLongValueFromFourByte(Buffer, Index) << 32 | GetLongValueFromFourByte(Buffer, Index + 4);
        }

        public static long GetLongValueFromEightByte2(byte[] Buffer, int Index)
        {
            return GetLongValueFromFourByte2(Buffer, Index) | GetLongValueFromFourByte2(Buffer, Index + 4) << 32;
        }

        public static long GetLongValueFromEightByte3(byte[] Buffer, int Index)
        {
            return GetLongValueFromFourByte3(Buffer, Index) << 32 | GetLongValueFromFourByte3(Buffer, Index + 4);
        }

        public static long GetLongValueFromEightByte4(byte[] Buffer, int Index)
        {
            return GetLongValueFromFourByte4(Buffer, Index) | GetLongValueFromFourByte4(Buffer, Index + 4) << 32;
        }

        public static long GetLongValueMod10FromTwoByte(byte[] Buffer, int Index)
        {
            // Words 1 and 2 give 20001. A word above 9999 runs into the next group, so words
            // 10000, 0 give the same 10000 as words 0, 1.
            return GetLongValueFromTwoByte(Buffer, Index) + GetLongValueFromTwoByte(Buffer, Index + 2) * 10000;
        }

        public static long GetLongValueMod10FromTreeByte(byte[] Buffer, int Index)
        {
            long num = GetLongValueFromTwoByte(Buffer, Index);

            // Reads three words, which is six bytes: words 1, 2, 3 give 300020001.
            return num + (GetLongValueFromTwoByte(Buffer, Index + 2) * 10000) + (GetLongValueFromTwoByte(Buffer, Index + 4) * 10000 * 10000);
        }

        public static long GetLongValueMod10FromFourByte(byte[] Buffer, int Index)
        {
            // The first pair spans eight digits, so the second pair starts above them: words 1, 2,
            // 3, 4 give 4000300020001.
            return GetLongValueMod10FromTwoByte(Buffer, Index) + GetLongValueMod10FromTwoByte(Buffer, Index + 4) * 10000 * 10000;
        }
    }
}
