using System;

namespace HIDTest.Protocol
{
    /// <summary>
    /// CRC-16/ARC: reflected polynomial 0xA001, initial value 0 and no final XOR, so the CRC over
    /// data followed by its own CRC, low byte first, is zero.
    /// </summary>
    static class Crc16
    {
        const UInt16 Polynomial = 0xA001;

        public static UInt16 ComputeChecksum(byte[] data)
        {
            UInt16 crc = 0;

            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (UInt16)((crc >> 1) ^ Polynomial);
                    else
                        crc = (UInt16)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
