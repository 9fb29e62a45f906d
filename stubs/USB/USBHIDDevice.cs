// Stand-in for the USB HID library: the handle of the simulated device of SimulatedDevice.cs,
// which takes and gives 64-byte reports.

namespace USB
{
    public class USBHIDDevice
    {
        internal readonly SimulatedDevice Simulated;
        bool m_open;

        internal USBHIDDevice(SimulatedDevice simulated)
        {
            Simulated = simulated;
        }

        public bool Open()
        {
            m_open = true;
            return true;
        }

        public void Close()
        {
            m_open = false;
        }

        public bool Write(byte[] report)
        {
            if (!m_open || report.Length != 64)
                return false;
            Simulated.Receive(report);
            return true;
        }

        /// <summary>
        /// The next report of the device's reply, or null when none comes.
        /// </summary>
        public byte[] Read()
        {
            return m_open ? Simulated.NextReport() : null;
        }
    }
}
