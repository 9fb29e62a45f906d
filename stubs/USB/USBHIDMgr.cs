// Stand-in for the USB HID library: no real USB access; the one device it lists is the simulated
// device of SimulatedDevice.cs, whose product ID comes from the environment variable
// HIDTEST_DEVICE_PID (default 12, the P4i bootloader).

using System;
using System.Collections.Generic;

namespace USB
{
    public class USBHIDMgr
    {
        public enum DetectStatus
        {
            DetectSucc
        }

        public delegate void DetectStatusChangedDelegate(DetectStatus status);

        public event DetectStatusChangedDelegate DetectStatusChanged;

        static USBHIDMgr m_instance;
        readonly USBHIDDevice m_device;

        USBHIDMgr()
        {
            string pid = Environment.GetEnvironmentVariable("HIDTEST_DEVICE_PID");
            m_device = new USBHIDDevice(new SimulatedDevice(string.IsNullOrEmpty(pid) ? 12 : int.Parse(pid)));
            DeviceDescriptors = new List<USBHIDDeviceDescriptor>();
        }

        /// <summary>
        /// The descriptors that the last Detect found.
        /// </summary>
        public List<USBHIDDeviceDescriptor> DeviceDescriptors { get; private set; }

        /// <summary>
        /// One instance until CloseAll; the next one plugs in a new simulated device.
        /// </summary>
        public static USBHIDMgr GetInstance()
        {
            if (m_instance == null)
                m_instance = new USBHIDMgr();
            return m_instance;
        }

        public void Detect()
        {
            DeviceDescriptors = new List<USBHIDDeviceDescriptor>()
            {
                new USBHIDDeviceDescriptor() { VendorID = SimulatedDevice.VendorID, ProductID = m_device.Simulated.ProductID }
            };
            DetectStatusChanged?.Invoke(DetectStatus.DetectSucc);
        }

        public USBHIDDevice GetDevice(USBHIDDeviceDescriptor descriptor)
        {
            return m_device;
        }

        public void CloseAll()
        {
            m_device.Close();
            if (m_instance == this)
                m_instance = null;
        }
    }
}
