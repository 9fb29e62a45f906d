using System;
using System.Collections.Concurrent;
using System.Threading;
using USB;

namespace HIDTest.Protocol
{
    /// <summary>
    /// The connection to one device. Open, close and every request are queued and carried out one
    /// at a time, in order, on a single worker thread, which also runs each callback.
    /// </summary>
    class UsbComm : IDisposable
    {
        public delegate void OpenDelegate(bool success, string error);
        public delegate void ResponseDelegate(UsbMessage response, string error);

        protected BlockingCollection<Action> Requests = new BlockingCollection<Action>();
        protected CancellationTokenSource Cancel = new CancellationTokenSource();
        protected Thread Worker;
        /// <summary>
        /// Only the worker thread touches the device and the sequence number.
        /// </summary>
        protected USBHIDDevice Device;
        protected int SequenceNo = 0;

        public UsbComm()
        {
            Worker = new Thread(runRequests);
            Worker.IsBackground = true;
            Worker.Start();
        }

        public void OpenDevice(USBHIDDevice device, OpenDelegate open_delegate)
        {
            Requests.Add(() => {
                if (device.Open())
                {
                    Device = device;
                    open_delegate(true, "");
                }
                else
                {
                    open_delegate(false, "Could not open device");
                }
            });
        }

        public void CloseDevice()
        {
            Requests.Add(() => {
                if (Device != null)
                {
                    Device.Close();
                    Device = null;
                }
            });
        }

        /// <summary>
        /// Returns at once; the callback gets the reply and an empty string, or null and the error
        /// text.
        /// </summary>
        public void SendReceive(UsbMessage request, ResponseDelegate response_delegate)
        {
            Requests.Add(() => {
                string error;
                var response = transfer(request, out error);
                response_delegate(response, error);
            });
        }

        /// <summary>
        /// Ends the worker thread once the request it is carrying out is done; the requests still
        /// queued are dropped.
        /// </summary>
        public void Dispose()
        {
            Cancel.Cancel();
            Worker.Join();
        }

        void runRequests()
        {
            try
            {
                foreach (Action request in Requests.GetConsumingEnumerable(Cancel.Token))
                    request();
            }
            catch (OperationCanceledException)
            {
            }
        }

        UsbMessage transfer(UsbMessage request, out string error)
        {
            if (Device == null)
            {
                error = "No device open";
                return null;
            }

            // UsbMessage sends only the low byte but compares the whole int, so keep it in 0..255.
            SequenceNo = (SequenceNo + 1) % 256;

            foreach (UsbFrame frame in request.MakeUsbFrames(SequenceNo))
            {
                if (!Device.Write(frame.GetData()))
                {
                    error = "Write to device failed";
                    return null;
                }
            }

            var response = new UsbMessage();
            while (true)
            {
                byte[] report = Device.Read();
                if (report == null)
                {
                    error = "No reply from device";
                    return null;
                }

                var result = response.ParseUsbFrame(SequenceNo, new UsbFrame(report));
                if (result == UsbMessage.ParseResult.OK)
                {
                    error = "";
                    return response;
                }
                if (result != UsbMessage.ParseResult.NOT_DONE)
                {
                    error = "Bad reply from device: " + result;
                    return null;
                }
            }
        }
    }
}
