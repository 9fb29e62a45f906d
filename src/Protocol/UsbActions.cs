/*
 * Sends device commands as request/reply exchanges over UsbComm. Each method builds a UsbMessage
 * that starts with a one-byte command code, passes it to SendReceive, and turns a null response
 * into a failure that carries the error text. GetString, EchoTest and TerminalIo hand the reply to
 * the callback as ASCII text. SendFirmware reports progress per block. GetScreenshot instead
 * blocks on an event for each exchange while it streams image data into a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using TorsaTo.Protocol;

namespace HIDTest.Protocol
{
    class UsbActions
    { 
        /// <summary>
        /// SendFirmware reports only IN_PROGRESS and ERROR from this set.
        /// </summary>
        public enum FlashStatus { FLASH_STATUS_IDLE= 0, 
            FLASH_STATUS_IN_PROGRESS, 
            FLASH_STATUS_DONE_OK, 
            FLASH_STATUS_CRC_FAILED,
            FLASH_STATUS_ERROR 
        }

        public delegate void StringResponseDelegate(bool success, string value_or_error);
        public delegate void FlashStatusDelegate(FlashStatus status, string progress_or_error);

        /// <summary>
        /// The request holds nothing but cmd_code, and response_delegate receives (true, reply
        /// text) or (false, error).
        /// </summary>
        public static void GetString(UsbComm usb_comm, byte cmd_code, StringResponseDelegate response_delegate)
        {
            var request = new UsbMessage();
            request.AddByte(cmd_code);

            usb_comm.SendReceive(request, (UsbMessage response, string error) => {
                if (response == null)
                {
                    response_delegate(false, error);
                }
                else {
                    response_delegate(true, response.GetString());
                }
            });
        }

        /// <summary>
        /// The command byte is followed by send_string encoded by Encoding.ASCII, which turns any
        /// non-ASCII character into '?'.
        /// </summary>
        public static void EchoTest(UsbComm usb_comm, string send_string, StringResponseDelegate response_delegate)
        {
            var request = new UsbMessage();
            request.AddByte(UsbMessage.CmdCodeEchoTest);
            request.AddString(send_string);

            usb_comm.SendReceive(request, (UsbMessage response, string error) => {
                if (response == null)
                {
                    response_delegate(false, error);
                }
                else
                {
                    response_delegate(true, response.GetString());
                }
            });
        }

        public static void TerminalIo(UsbComm usb_comm, string send_string, StringResponseDelegate response_delegate)
        {
            var request = new UsbMessage();
            request.AddByte(UsbMessage.CmdCodeTerminalIo);
            request.AddString(send_string);

            usb_comm.SendReceive(request, (UsbMessage response, string error) => {
                if (response == null)
                {
                    response_delegate(false, error);
                } 
                else
                {
                    response_delegate(true, response.GetString());
                }
            });
        }

        /// <summary>
        /// The loop itself does not wait for replies. Every callback captures the same counter i
        /// and msg, so each successful reply advances the shared block count, and the last one
        /// reports completion.
        /// </summary>
        public static void SendFirmware(UsbComm usb_comm, FirmwareBlock[] blocks, FlashStatusDelegate status_delegate)
        {
            int i=1;
            string msg = "Sending block: " + i + " of: " + blocks.Length;
            // With three blocks, the caller sees "Sending block: 1 of: 3" before any request is
            // sent.
            status_delegate(FlashStatus.FLASH_STATUS_IN_PROGRESS, msg);

            foreach (FirmwareBlock block in blocks)
            {
                var request = new UsbMessage();
                request.AddByte(UsbMessage.CmdCodeProgramBlock);
                request.AddUint32(block.GetAddress());
                request.AddRange(block.GetBytes());
                // The layout is the command byte, a four-byte big-endian address, then the block
                // bytes, padded with 0xFF to 1029 bytes. A 100-byte block gives 105 bytes plus 924
                // pad bytes, and a block of 1024 bytes or more gets no padding.
                while (request.GetLength() < 1029)
                    request.AddByte(0xFF);

                usb_comm.SendReceive(request, (UsbMessage response, string error) => {
                    if (response == null)
                    {
                        status_delegate(FlashStatus.FLASH_STATUS_ERROR, error);
                    }
                    else if (response.GetString().Length > 0)
                    {
                        status_delegate(FlashStatus.FLASH_STATUS_ERROR, response.GetString());
                    }
                    else
                    {
                        i++;
                        // With 3 blocks, the third success makes i equal 4, which exceeds the
                        // length and yields the completion text; the status stays IN_PROGRESS
                        // rather than DONE_OK.
                        if (i > blocks.Length)
                        {
                            msg = "Send firmware complete";
                        }
                        else
                        {
                            msg = "Sending block: " + i + " of: " + blocks.Length;
                        }
                        status_delegate(FlashStatus.FLASH_STATUS_IN_PROGRESS, msg);
                    }
                });
            }
        }

        /// <summary>
        /// Returns the error text, or an empty string on success. The reply to the take command
        /// must be exactly "OK"; otherwise a fixed not-supported message is returned before any
        /// file is opened.
        /// </summary>
        public static string GetScreenshot(UsbComm usb_comm, string write_filename)
        {
            // One event serves every exchange. Each callback stores its results and sets the
            // event, the caller waits on it, and then resets it so the next wait needs a fresh
            // signal.
            using (var event1 = new ManualResetEvent(false))
            {
                bool done = false;
                var req1 = new UsbMessage();
                req1.AddByte(UsbMessage.CmdCodeTakeScreenShot);
                string error = "";
                var sync_resp1 = new UsbMessage(); 
                usb_comm.SendReceive(req1, (UsbMessage response, string error_) => {
                    sync_resp1 = response;
                    error = error_;
                    event1.Set();
                    Console.WriteLine("1.R:" + (response != null ? response.GetString() : ""));
                    Console.WriteLine("1.E:" + error);
                });
                event1.WaitOne();
                event1.Reset();
                Console.WriteLine("2.R:" + (sync_resp1 != null ? sync_resp1.GetString() : ""));
                Console.WriteLine("2.E:" + error);

                if (error.Length>0)
                {
                    return error;
                }
                else
                {
                    if (sync_resp1.GetString() != "OK")
                        return "Screen shot not supported";

                    // FileMode.Create replaces any existing file of that name.
                    using (BinaryWriter writer = new BinaryWriter(File.Open(write_filename, FileMode.Create)))
                    {
                        // Polls until an error or a four-byte "DONE" reply arrives. A four-byte
                        // "WAIT" reply just triggers the next poll, and any other non-empty reply
                        // is appended raw to the file in arrival order.
                        while (!done)
                        {
                            var req = new UsbMessage();
                            req.AddByte(UsbMessage.CmdCodeGetScreenShotData);
                            var sync_resp = new UsbMessage();
                            usb_comm.SendReceive(req, (UsbMessage response_, string error_) => {
                                sync_resp = response_;
                                error = error_;
                                event1.Set();
                            });
                            event1.WaitOne();
                            event1.Reset();

                            if (error.Length>0)
                            {
                                done = true;
                            }
                            else if ((sync_resp.GetLength() == 4) && (sync_resp.GetString() == "WAIT"))
                            {
                            }
                            else if ((sync_resp.GetLength() == 4) && (sync_resp.GetString()== "DONE"))
                            {
                                done = true;
                            }
                            else
                            {
                                if (sync_resp.GetLength() > 0)
                                {
                                    writer.Write(sync_resp.GetByteArray());
                                }
                            }
                        }
                    }
                }
                return error;
            }
        }
    }
}
