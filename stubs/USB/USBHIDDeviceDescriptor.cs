// Stand-in for the USB HID library: no real USB access; the one device it lists is the simulated
// device of SimulatedDevice.cs.

namespace USB
{
    /// <summary>
    /// What Detect found of one device.
    /// </summary>
    public class USBHIDDeviceDescriptor
    {
        public int VendorID { get; set; }
        public int ProductID { get; set; }
    }
}
