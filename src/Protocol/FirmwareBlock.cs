using System;
using System.Collections.Generic;
using System.IO;

namespace TorsaTo.Protocol
{
    /// <summary>
    /// One block of a firmware image and the flash address it is written to.
    /// </summary>
    class FirmwareBlock
    {
        protected int Address;
        protected byte[] Data;

        public FirmwareBlock(int address, byte[] data)
        {
            this.Address = address;
            this.Data = data;
        }

        public int GetAddress()
        {
            return Address;
        }

        public byte[] GetBytes()
        {
            return Data;
        }

        /// <summary>
        /// Cuts the whole file into blocks of block_size bytes, the first at start_address; the
        /// last block keeps only the bytes that are left. An empty file, or one that can't be
        /// read, gives an empty array.
        /// </summary>
        public static FirmwareBlock[] LoadFirmwareBinFile(int start_address, int block_size, string filename)
        {
            byte[] file_data;
            var blocks = new List<FirmwareBlock>();

            try
            {
                file_data = File.ReadAllBytes(filename);
            }
            catch (IOException)
            {
                return blocks.ToArray();
            }
            catch (UnauthorizedAccessException)
            {
                return blocks.ToArray();
            }

            for (int offset = 0; offset < file_data.Length; offset += block_size)
            {
                var block_data = new byte[Math.Min(block_size, file_data.Length - offset)];
                Array.Copy(file_data, offset, block_data, 0, block_data.Length);
                blocks.Add(new FirmwareBlock(start_address + offset, block_data));
            }
            return blocks.ToArray();
        }
    }
}
