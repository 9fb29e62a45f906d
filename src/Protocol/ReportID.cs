using HIDTest.Protocol;

namespace TorsaTo.Protocol
{
    /// <summary>
    /// Command codes that frmMain sends with UsbActions.GetString; each is the UsbMessage constant
    /// of that command.
    /// </summary>
    enum ReportID : byte
    {
        REBOOT = UsbMessage.CmdCodeReboot,
        BOOTLOADER_STAY = UsbMessage.CmdCodeBootloaderStay,
        FIRMWARE_STOP = UsbMessage.CmdCodeErase,
        FIRMWARE_CHECK = UsbMessage.CmdCodeCheck
    }
}
