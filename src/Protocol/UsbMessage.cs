/*
 * Holds a command or reply as a growable byte list and converts it to and from 64-byte USB frames.
 * Callers append bytes, big-endian 32-bit values or ASCII text; MakeUsbFrames then adds a CRC-16
 * and cuts the result into continuing frames and one length-tagged ending frame. For receiving,
 * ParseUsbFrame is called once per frame on the same instance, accumulating data until the ending
 * frame, where the CRC is checked and stripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HIDTest.Protocol
{
    class UsbMessage
    {
        public enum ParseResult {
            OK, 
            NOT_DONE, 
            SEQUENCE_NO_ERROR, 
            INVALID_LENGTH, 
            LENGTH_TOO_SHORT, 
            CRC_ERROR, 
            BAD_FRAME_TOKEN 
        };

        public const byte FrameCodeEnding = 0x01;
        public const byte FrameCodeContinuing = 0x02;

        public const byte CmdCodeGetSerial = 0x00;
        public const byte CmdCodeGetDeviceType = 0x01;
        public const byte CmdCodeGetSwVersion = 0x02;
        public const byte CmdCodeGetHwVersion = 0x03;

        public const byte CmdCodeEchoTest = 0x05;
        public const byte CmdCodeTerminalIo = 0x06;
        public const byte CmdCodeTakeScreenShot = 0x07;
        public const byte CmdCodeGetScreenShotData = 0x08;

        public const byte CmdCodeReboot = 0xC8;
        public const byte CmdCodeBootloaderStay = 0xC9;
        public const byte CmdCodeErase = 0xCA;
        public const byte CmdCodeProgramBlock = 0xCB;
        public const byte CmdCodeReadBlock = 0xCC;
        public const byte CmdCodeCheck = 0xCD;

        /// <summary>
        /// ParseUsbFrame only appends to or trims this list, so one instance collects exactly one
        /// received message.
        /// </summary>
        protected List<Byte> Message;
        protected int SequenceNo=-1;

        public UsbMessage()
        {
            Message = new List<byte>();
        }

        internal void AddByte(byte p)
        {
            Message.Add(p);
        }

        /// <summary>
        /// Writes the most significant byte first, so 0x08004000 becomes 08 00 40 00.
        /// </summary>
        internal void AddUint32(int p)
        {
            Message.Add((byte)((p >> 24) & 0xFF));
            Message.Add((byte)((p >> 16) & 0xFF));
            Message.Add((byte)((p >> 8) & 0xFF));
            Message.Add((byte)(p & 0xFF));
        }

        internal void AddRange(byte[] bytes)
        {
            Message.AddRange(bytes);
        }

        internal void AddString(string s)
        {
            var bytes = Encoding.ASCII.GetBytes(s);
            Message.AddRange(bytes);
        }


        internal string GetString()
        {
            var bytes = Message.ToArray();
            var str = Encoding.ASCII.GetString(bytes);
            return str;
        }

        internal int GetLength()
        {
            return Message.Count;
        }

        internal byte [] GetByteArray()
        {
            return Message.ToArray();
        }

        /// <summary>
        /// A message followed by its own CRC bytes must checksum to exactly zero to pass.
        /// </summary>
        private Boolean CheckCrc(byte[] data)
        {
            var checksum = Crc16.ComputeChecksum(data);
            return checksum == 0x0000;
        }

        /// <summary>
        /// The checksum is stored low byte first, so 0x1234 appends 34 then 12. It is added to the
        /// copy made in MakeUsbFrames, so Message itself never holds the CRC.
        /// </summary>
        private void AppendCrc(List<byte> data)
        {
            UInt16 checksum = Crc16.ComputeChecksum(data.ToArray());
            data.Add((byte)(checksum & 0xFF));
            data.Add((byte)((checksum & 0xFF00) >> 8));
        }

        /**
         * The message is split into frames of 64 bytes:
         * Continuing frame: [frame code]:[seq no]:[62 bytes of data]
         * Ending frame:     [frame code]:[seq no]:[length]:[up to 61 bytes of data], padded with 0x00
         * 
         * We apply the CRC to the pre-split data, so the two CRC bytes end the data of the
         * last frames, and we will have to check it all when we put it back together again.
         */
        internal UsbFrame [] MakeUsbFrames(int seq_no)
        {
            var done_ending_frame = false;
            var current_index = 0;
            List<UsbFrame> usb_frames = new List<UsbFrame>();

            var data = Message.ToList<Byte>();
            AppendCrc(data);

            while (!done_ending_frame)
            {
                // For example, 100 message bytes plus 2 CRC bytes give 102. The first pass takes
                // 62 bytes, then 62+62 exceeds 102, so the remaining 40 go in the ending frame. A
                // total that is an exact multiple of 62 ends with an empty ending frame of length
                // 0.
                if (current_index + 62 > data.Count)
                {
                    var used_data = data.GetRange(current_index, data.Count-current_index).ToArray();
                    usb_frames.Add(MakeEndingFrame(seq_no, used_data));
                    done_ending_frame = true;
                }
                else
                {
                    var used_data = data.GetRange(current_index, 62).ToArray();
                    usb_frames.Add(MakeContinuedFrame(seq_no, used_data));
                    current_index = current_index+62;
                }
            }
            return usb_frames.ToArray();
        }


        UsbFrame MakeContinuedFrame(int seq_no, byte[] msg_data)
        {
            var usb_payload_bytes = new List<byte>();
            usb_payload_bytes.Add(FrameCodeContinuing);
            // Only the low 8 bits of seq_no are sent, so 257 goes out as 1.
            usb_payload_bytes.Add((byte)seq_no);
            usb_payload_bytes.AddRange(msg_data);

            return new UsbFrame(usb_payload_bytes.ToArray());
        }

        UsbFrame MakeEndingFrame(int seq_no, byte[] msg_data)
        {
            var usb_payload_bytes = new List<byte>();
            usb_payload_bytes.Add(FrameCodeEnding);
            usb_payload_bytes.Add((byte)seq_no);
            usb_payload_bytes.Add((byte)msg_data.Length);     //add the length of the data, not including the padding at the end
            usb_payload_bytes.AddRange(msg_data);

            // The leftover is always under 62 bytes, so the 3-byte header plus data fits within 64
            // before zero padding.
            while (usb_payload_bytes.Count < 64)
                usb_payload_bytes.Add(0x00);

            return new UsbFrame(usb_payload_bytes.ToArray());
        }

        /// <summary>
        /// Returns NOT_DONE for each accepted continuing frame and OK only when the ending frame
        /// completes a message whose CRC passes. A mismatched sequence byte returns before anything
        /// is appended.
        /// </summary>
        internal ParseResult ParseUsbFrame(int seq_no, UsbFrame frame)
        {
            SequenceNo = seq_no;

           
            if (frame.GetByteAt(0) == FrameCodeContinuing)
            {
                if (frame.GetByteAt(1) != SequenceNo)
                {
                    return ParseResult.SEQUENCE_NO_ERROR;
                }

                Message.AddRange(frame.GetRange(2, 62));
                return ParseResult.NOT_DONE;
            }
            else if (frame.GetByteAt(0) == FrameCodeEnding)
            {
                if (frame.GetByteAt(1) != SequenceNo)
                {
                    return ParseResult.SEQUENCE_NO_ERROR;
                }

                int frame_used_bytes = frame.GetByteAt(2);  //this is the number of valud bytes in the last frame which might indicat 'short'
                if (frame_used_bytes > 61)  // a bad length, 61 max in the ending frame
                {
                    return ParseResult.INVALID_LENGTH;
                }
                // At least the two CRC bytes must arrive in total, so a lone ending frame of
                // length 1 is rejected.
                if ((frame_used_bytes + Message.Count)<2)   //total message size must be 2 or greater, for crc
                {
                    return ParseResult.LENGTH_TOO_SHORT;
                }
                Message.AddRange(frame.GetRange(3, frame_used_bytes));

                if (CheckCrc(Message.ToArray()))
                {
                    // Once the check passes, the last two bytes are the CRC and are dropped,
                    // leaving only the payload for GetString or GetByteArray.
                    Message.RemoveRange(Message.Count - 2, 2);    //remeve the crc
                    return ParseResult.OK;
                }
                else
                {
                    return ParseResult.CRC_ERROR;
                }

            }
            else
            {
                return ParseResult.BAD_FRAME_TOKEN;
            }
        }
    }
}
