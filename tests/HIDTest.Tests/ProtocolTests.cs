/*
 * Checks the pieces under the commands: whole messages cut into 64-byte frames and parsed back,
 * single corrupted bytes caught by the parser, the CRC's check value, and firmware files cut into
 * blocks.
 */
using System.IO;
using System.Linq;
using System.Text;
using HIDTest.Protocol;
using TorsaTo.Protocol;
using Xunit;
using ParseResult = HIDTest.Protocol.UsbMessage.ParseResult;

namespace HIDTest.Tests
{
    /// <summary>
    /// The frames, CRC and firmware blocks that the program's commands rest on.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Byte i of the payload is i, so a dropped or reordered byte shows up when the result is
        /// compared.
        /// </summary>
        static UsbFrame[] frames(int length, int seq_no)
        {
            var message = new UsbMessage();
            message.AddRange(Enumerable.Range(0, length).Select(i => (byte)i).ToArray());
            return message.MakeUsbFrames(seq_no);
        }

        /// <summary>
        /// The default of 7 matches the frames built with 7, so only the changed byte can cause an
        /// error.
        /// </summary>
        static ParseResult parse(byte[] data, int seq_no = 7)
        {
            return new UsbMessage().ParseUsbFrame(seq_no, new UsbFrame(data));
        }

        /// <summary>
        /// Works on a copy, so the shared valid frame stays intact for the next case.
        /// </summary>
        static byte[] with(byte[] data, int index, byte value)
        {
            var copy = (byte[])data.Clone();
            copy[index] = value;
            return copy;
        }

        [Fact]
        public void FramesRoundTripAtTheirBoundaries()
        {
            // With its 2 CRC bytes: 61 fills an ending frame; 62 fills a continuing frame and
            // leaves an empty ending frame; 202 takes three continuing frames and an ending frame.
            foreach (var (length, count) in new[] { (5, 1), (59, 1), (60, 2), (200, 4) })
            {
                var sent = frames(length, 7);
                Assert.Equal(count, sent.Length);
                Assert.All(sent, frame => Assert.Equal(64, frame.GetData().Length));

                var received = new UsbMessage();
                // Every frame goes into the same message, which reports NOT_DONE until the last
                // frame.
                var results = sent.Select(frame => received.ParseUsbFrame(7, frame)).ToArray();
                Assert.Equal(Enumerable.Repeat(ParseResult.NOT_DONE, count - 1).Concat(new[] { ParseResult.OK }).ToArray(), results);
                Assert.Equal(Enumerable.Range(0, length).Select(i => (byte)i), received.GetByteArray());
            }
        }

        [Fact]
        public void ParseRejectsBadFrames()
        {
            // A 3-byte message fits in one frame. Each case below changes one byte of this valid
            // frame, so the result names the check that catches that byte.
            var ending = frames(3, 7)[0].GetData();
            Assert.Equal(ParseResult.SEQUENCE_NO_ERROR, parse(frames(100, 7)[0].GetData(), 8));
            Assert.Equal(ParseResult.SEQUENCE_NO_ERROR, parse(ending, 8));
            Assert.Equal(ParseResult.INVALID_LENGTH, parse(with(ending, 2, 62)));
            Assert.Equal(ParseResult.LENGTH_TOO_SHORT, parse(with(ending, 2, 1)));
            Assert.Equal(ParseResult.CRC_ERROR, parse(with(ending, 3, 0xFF)));
            Assert.Equal(ParseResult.BAD_FRAME_TOKEN, parse(with(ending, 0, 0x03)));
        }

        [Fact]
        public void Crc16IsArc()
        {
            // 0xBB3D is the published CRC-16/ARC check value for the ASCII digits 1 to 9.
            Assert.Equal(0xBB3D, Crc16.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void FirmwareFileIsCutIntoBlocks()
        {
            var file = Path.GetTempFileName();
            // Values run 0 to 255 and repeat, so blocks cut or joined in the wrong order would not
            // match.
            var data = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(file, data);
            var blocks = FirmwareBlock.LoadFirmwareBinFile(20480, 1024, file);
            Assert.Equal(new[] { 20480, 21504, 22528 }, blocks.Select(block => block.GetAddress()));
            Assert.Equal(new[] { 1024, 1024, 452 }, blocks.Select(block => block.GetBytes().Length));
            Assert.Equal(data, blocks.SelectMany(block => block.GetBytes()));

            File.WriteAllBytes(file, new byte[0]);
            Assert.Empty(FirmwareBlock.LoadFirmwareBinFile(20480, 1024, file));
            File.Delete(file);
            // A deleted file throws FileNotFoundException, an IOException, which gives an empty
            // array as well.
            Assert.Empty(FirmwareBlock.LoadFirmwareBinFile(20480, 1024, file));
        }
    }
}
