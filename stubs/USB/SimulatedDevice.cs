// Stand-in for the device behind the USB HID library: a simulated P12 or P4i unit, in bootloader
// mode (product IDs 10 and 12) or application mode (11 and 13). It speaks the program's own
// protocol through UsbMessage.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using HIDTest.Protocol;

namespace USB
{
    class SimulatedDevice
    {
        public const int VendorID = 0x174d;
        const int FlashStart = 20480;
        const int FlashSize = 128 * 1024;
        const int ScreenChunkSize = 1024;

        readonly byte[] m_flash = new byte[FlashSize];
        bool m_programmed;
        byte[] m_screen = new byte[0];
        int m_screenPosition;
        UsbMessage m_request;
        readonly Queue<byte[]> m_replyReports = new Queue<byte[]>();

        public SimulatedDevice(int product_id)
        {
            ProductID = product_id;
        }

        /// <summary>
        /// A bootloader's ID until it reboots, then its application's (one higher).
        /// </summary>
        public int ProductID { get; private set; }

        bool isBootloader()
        {
            return ProductID == 10 || ProductID == 12;
        }

        string deviceType()
        {
            return (ProductID == 10 || ProductID == 11) ? "P12" : "P4i";
        }

        /// <summary>
        /// Takes one report of a request; a whole request is answered under its sequence number,
        /// one that fails to parse is discarded.
        /// </summary>
        public void Receive(byte[] report)
        {
            if (m_request == null)
                m_request = new UsbMessage();

            var result = m_request.ParseUsbFrame(report[1], new UsbFrame(report));
            if (result == UsbMessage.ParseResult.NOT_DONE)
                return;

            var request = m_request.GetByteArray();
            m_request = null;
            if (result == UsbMessage.ParseResult.OK)
            {
                foreach (UsbFrame frame in answer(request).MakeUsbFrames(report[1]))
                    m_replyReports.Enqueue(frame.GetData());
            }
        }

        public byte[] NextReport()
        {
            return m_replyReports.Count > 0 ? m_replyReports.Dequeue() : null;
        }

        UsbMessage answer(byte[] request)
        {
            var reply = new UsbMessage();
            var payload = request.Skip(1).ToArray();

            switch (request[0])
            {
                case UsbMessage.CmdCodeGetSerial:
                    reply.AddString("SIM00001");
                    break;
                case UsbMessage.CmdCodeGetDeviceType:
                    reply.AddString(deviceType());
                    break;
                case UsbMessage.CmdCodeGetSwVersion:
                    reply.AddString("1.0");
                    break;
                case UsbMessage.CmdCodeGetHwVersion:
                    reply.AddString("A");
                    break;
                case UsbMessage.CmdCodeEchoTest:
                case UsbMessage.CmdCodeTerminalIo:
                    reply.AddRange(payload);
                    break;
                case UsbMessage.CmdCodeTakeScreenShot:
                    if (isBootloader())
                    {
                        reply.AddString("No display in bootloader");
                    }
                    else
                    {
                        m_screen = drawScreen();
                        m_screenPosition = 0;
                        reply.AddString("OK");
                    }
                    break;
                case UsbMessage.CmdCodeGetScreenShotData:
                    int count = Math.Min(ScreenChunkSize, m_screen.Length - m_screenPosition);
                    if (count == 0)
                    {
                        reply.AddString("DONE");
                    }
                    else
                    {
                        reply.AddRange(m_screen.Skip(m_screenPosition).Take(count).ToArray());
                        m_screenPosition += count;
                    }
                    break;
                case UsbMessage.CmdCodeBootloaderStay:
                    reply.AddString(deviceType() + " bootloader 1.0");
                    break;
                case UsbMessage.CmdCodeErase:
                    for (int i = 0; i < FlashSize; i++)
                        m_flash[i] = 0xFF;
                    m_programmed = false;
                    reply.AddString("Firmware erased");
                    break;
                case UsbMessage.CmdCodeProgramBlock:
                    int offset = ((payload[0] << 24) | (payload[1] << 16) | (payload[2] << 8) | payload[3]) - FlashStart;
                    int length = payload.Length - 4;
                    if (offset < 0 || offset + length > FlashSize)
                    {
                        reply.AddString("Block outside flash");
                    }
                    else
                    {
                        Array.Copy(payload, 4, m_flash, offset, length);
                        m_programmed = true;
                    }
                    break;
                case UsbMessage.CmdCodeCheck:
                    if (!m_programmed)
                        reply.AddString("Not programmed");
                    break;
                case UsbMessage.CmdCodeReboot:
                    if (isBootloader())
                        ProductID++;
                    break;
                default:
                    reply.AddString("Unknown command");
                    break;
            }
            return reply;
        }

        /// <summary>
        /// The display, 128x64, showing the device type, as a BMP file.
        /// </summary>
        byte[] drawScreen()
        {
            using (var bitmap = new Bitmap(128, 64))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawString(deviceType(), SystemFonts.DefaultFont, Brushes.Black, 4, 4);
                bitmap.Save(stream, ImageFormat.Bmp);
                return stream.ToArray();
            }
        }
    }
}
