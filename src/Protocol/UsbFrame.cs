/*
 * Wraps one frame's raw bytes for UsbMessage to read. GetData returns the stored array itself, and
 * GetRange copies count bytes from start_index into a new array, throwing if the range runs past
 * the end.
 */
using System.Collections.Generic;

namespace HIDTest.Protocol
{
    class UsbFrame
    {
        protected byte[] Data;

        public UsbFrame(byte[] data)
        {
            this.Data = data;
        }

        public byte[] GetData()
        {
            return Data;
        }

        internal byte GetByteAt(int i)
        {
            return Data[i];
        }

        internal IEnumerable<byte> GetRange(int start_index, int count)
        {

            byte [] ret = new byte[count];

            for (int k = 0; k < count; k++)
            {
                ret[k] = Data[k+start_index];
            }
            return ret;
        }
    }
}
