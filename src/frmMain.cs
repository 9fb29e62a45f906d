/*
 * Finds a HID device with the vendor ID below and a known product ID, opens it through UsbComm,
 * and drives reads, firmware upload, reboot, bootloader STAY, firmware check, screenshots and a
 * terminal window. USB callbacks and the detect event never touch controls: they write into the
 * syncedData struct under SyncedDataLock and then call invokeTransferSyncedData. That method
 * marshals to the form's thread, where transferSyncedData copies the struct into the labels and
 * text box and enables the button groups by product ID. Connecting always goes in this order:
 * Detect, then DetectStatusChanged, then findAndConnectDevice, then the OpenDevice callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using USB;
using TorsaTo.Protocol;
using HIDTest.Protocol;

namespace HIDTest
{
    public partial class frmMain : Form
    {
        #region m_ variables

        /// <summary>
        /// Only descriptors with this vendor ID and a product ID listed in NorrerelPID are picked
        /// up by findAndConnectDevice.
        /// </summary>
        const int NorrerelVID = 0x174d;

        readonly USBHIDMgr m_usbHIDMgr;
        UsbComm m_usbComm;
        frmTerminal m_frmTerminal;
        /// <summary>
        /// Product IDs 10 and 12 are bootloader modes: they enable grpBootloader and trigger an
        /// automatic STAY. IDs 11 and 13 enable grpActions. Any other ID leaves the device ignored.
        /// </summary>
        readonly Dictionary<int, string> NorrerelPID = new Dictionary<int, string>() { { 10, "P12 bootloader" }, { 11, "P12" }, { 12, "P4i bootloader" }, { 13, "P4i" } };

        /// <summary>
        /// Every read and write of this struct goes through SyncedDataLock. The strings start empty
        /// rather than null because transferSyncedData reads their Length.
        /// </summary>
        syncedData SyncedData = new syncedData() { LastError = "", Serial = "", DeviceType = "", SwVersion = "", HwVersion = "", BootLoader = "", PID = 0 };
        object SyncedDataLock = new object();



        #endregion m_ variables

        public frmMain()
        {
            InitializeComponent();

            m_usbComm = new UsbComm();

            m_usbHIDMgr = USBHIDMgr.GetInstance();

            // The handler copies the descriptor list under the lock and posts findAndConnectDevice
            // through BeginInvoke, so controls change on the form's thread whichever thread raises
            // the event. Statuses other than DetectSucc are ignored.
            m_usbHIDMgr.DetectStatusChanged += status =>
                {
                    if (status == USBHIDMgr.DetectStatus.DetectSucc)
                    {
                        lock (SyncedDataLock)
                        {
                            SyncedData.devices = USBHIDMgr.GetInstance().DeviceDescriptors.ToArray();
                        }

                        BeginInvoke((Action)(() =>
                        {
                            findAndConnectDevice();
                        }));
                    }
                };
        }

        #region private methods

        /// <summary>
        /// Replacing the whole struct clears every field, including devices and SendBootloaderStay.
        /// A STAY still pending from the previous connection is dropped, and the descriptor array
        /// is refilled only by the next detect event.
        /// </summary>
        void resetDeviceData()
        {
            lock (SyncedDataLock)
            {
                SyncedData = new syncedData()
                {
                    LastError = "",
                    Serial = "",
                    DeviceType = "",
                    SwVersion = "",
                    HwVersion = "",
                    BootLoader = "",
                    PID = 0
                };
            }
        }

        /// <summary>
        /// Group enabling by PID: with PID 12, grpDeviceInfo and grpBootloader are enabled and
        /// grpActions is disabled. With PID 0 all three are disabled.
        /// </summary>
        void transferSyncedData()
        {
            StringBuilder result = new StringBuilder();
            bool sendStay;

            lock (SyncedDataLock)
            {
                // This line shows only after a successful STAY reply has filled BootLoader.
                if (SyncedData.BootLoader.Length > 0)
                     result.AppendLine("Bootloader spec.: " + SyncedData.BootLoader);

                // The four identity lines appear together, keyed on DeviceType, so a failed type
                // query hides the serial and versions even when those were read.
                if (SyncedData.DeviceType.Length > 0)
                {
                    result.AppendLine("Type: " + SyncedData.DeviceType);
                    result.AppendLine("Serial: " + SyncedData.Serial);
                    result.AppendLine("Sw: " + SyncedData.SwVersion);
                    result.AppendLine("Hw: " + SyncedData.HwVersion);
                }

                lblLastError.Text = SyncedData.LastError;
                grpDeviceInfo.Enabled = (SyncedData.PID != 0);
                grpActions.Enabled = (SyncedData.PID == 11 || SyncedData.PID == 13);
                grpBootloader.Enabled = (SyncedData.PID == 10 || SyncedData.PID == 12);

                // The flag is read and cleared inside the lock, so the automatic STAY is sent once
                // per connection even if several refreshes are queued.
                sendStay = SyncedData.SendBootloaderStay;
                SyncedData.SendBootloaderStay = false;
            }

            txtDeviceInfo.Text = result.ToString();

            // The STAY request is issued after the lock is released; its callback takes
            // SyncedDataLock again.
            if (sendStay)
                btnBootloaderStay_Click(null, null);
        }

        /// <summary>
        /// With wait set, transferSyncedData has run before this returns, so the label is updated
        /// before the caller continues: directly on the UI thread, where EndInvoke would wait for
        /// the message loop it blocks, else through EndInvoke.
        /// </summary>
        void invokeTransferSyncedData(bool wait = false)
        {
            if (wait && !InvokeRequired)
            {
                transferSyncedData();
                return;
            }

            // Without wait, the refresh is only queued and the caller returns at once.
            var result = BeginInvoke((Action)(() =>
            {
                transferSyncedData();
            }));

            if (wait) EndInvoke(result);
        }

        /// <summary>
        /// When several descriptors match, the last one wins; for example, a P4i at PID 13 listed
        /// after a P12 at PID 11 is the one opened. Any open connection is closed before the new
        /// one is opened.
        /// </summary>
        void findAndConnectDevice()
        {
            USBHIDDevice device = null;
            string PIDText = "";
            int PID = 0;

            lock (SyncedDataLock)
            {
                foreach (USBHIDDeviceDescriptor desc in SyncedData.devices)
                {
                    if (desc.VendorID == NorrerelVID && NorrerelPID.ContainsKey(desc.ProductID))
                    {
                        device = m_usbHIDMgr.GetDevice(desc);
                        PIDText = NorrerelPID[desc.ProductID];
                        PID = desc.ProductID;
                    }
                }
            }

            lblDeviceFound.Text = (device == null) ? "No compatible device found" : (PIDText + " found");

            // Reset before opening, so identity strings and the PID of the previous device are not
            // shown for the new one.
            resetDeviceData();

            m_usbComm.CloseDevice();
            
            if (device != null)
            {
                // The callback updates the shared struct and goes through
                // invokeTransferSyncedData, so the controls are changed on the form's thread.
                m_usbComm.OpenDevice(device, (success, error) =>
                {
                    lock (SyncedDataLock)
                    {
                        if (success)
                        {
                            SyncedData.LastError = "Connected successfully";
                            SyncedData.PID = PID;
                        }
                        else
                        {
                            SyncedData.LastError = "Error connecting to device!";
                            SyncedData.PID = 0;
                        }

                        // On failure PID is 0, so a STAY is queued only after a successful open of
                        // PID 10 or 12. transferSyncedData sends it on its next run.
                        if (SyncedData.PID == 10 || SyncedData.PID == 12)
                            SyncedData.SendBootloaderStay = true;
                    }

                    invokeTransferSyncedData();
                });
            }
            else
                transferSyncedData();
        }

        #endregion private methods

        #region events

        private void frmMain_Load(object sender, EventArgs e)
        {
            // The initial refresh runs with PID 0, so all three groups start disabled.
            lblDeviceFound.Text = "";         

            transferSyncedData();
        }

        private void btnReadDevice_Click(object sender, EventArgs e)
        {
            // The type, serial, software and hardware queries fill their fields. Only the last
            // callback refreshes the UI, so the first three results appear when it runs.
            UsbActions.GetString(m_usbComm, UsbMessage.CmdCodeGetDeviceType, (bool success, string str) =>
            {
                lock (SyncedDataLock) SyncedData.DeviceType = success ? str : "";
            });
            UsbActions.GetString(m_usbComm, UsbMessage.CmdCodeGetSerial, (bool success, string str) =>
            {
                lock (SyncedDataLock) SyncedData.Serial = success ? str : "";
            });
            UsbActions.GetString(m_usbComm, UsbMessage.CmdCodeGetSwVersion, (bool success, string str) =>
            {
                lock (SyncedDataLock) SyncedData.SwVersion = success ? str : "";
            });
            UsbActions.GetString(m_usbComm, UsbMessage.CmdCodeGetHwVersion, (bool success, string str) =>
            {
                lock (SyncedDataLock)
                {
                    if (success)
                    {
                        SyncedData.HwVersion = str;
                        SyncedData.LastError = "IO successfull";
                    }
                    else
                    {
                        SyncedData.HwVersion = "";
                        SyncedData.LastError = str;
                    }
                }
                invokeTransferSyncedData();
            });
        }
        /// <summary>
        /// After a file is chosen, the stop, send and check requests are issued in that order, and
        /// each callback reports its text in the error label.
        /// </summary>
        private void btnSendFirmware_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = "p4i/p12 firmware files (*.bin)|*.bin";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                FirmwareBlock[] blocks = FirmwareBlock.LoadFirmwareBinFile(20480, 1024, openFileDialog1.FileName);
                // An empty array means the file is empty or could not be loaded; nothing is sent
                // then.
                if (blocks.Length > 0)
                {
                    lock (SyncedDataLock) SyncedData.LastError = "Erasing firmware...";
                    // wait makes "Erasing firmware..." appear before the USB requests are issued;
                    // from this thread transferSyncedData runs directly.
                    invokeTransferSyncedData(wait: true);

                    UsbActions.GetString(m_usbComm, (byte)ReportID.FIRMWARE_STOP, (bool success, string str) =>
                    {
                        lock (SyncedDataLock) SyncedData.LastError = str;
                        invokeTransferSyncedData();
                    });
                    UsbActions.SendFirmware(m_usbComm, blocks, (UsbActions.FlashStatus status, string str) =>
                    {
                        lock (SyncedDataLock) SyncedData.LastError = str;
                        invokeTransferSyncedData();
                    });
                    UsbActions.GetString(m_usbComm, (byte)ReportID.FIRMWARE_CHECK, (bool success, string str) =>
                    {
                        lock (SyncedDataLock)
                        {
                            SyncedData.LastError = "Firmware checked, result: ";
                            // An empty reply counts as OK; any other text is shown as the check
                            // result.
                            SyncedData.LastError += (str.Length == 0) ? "OK" : str;
                        }
                        invokeTransferSyncedData();
                    });

                }
                else
                    MessageBox.Show("File empty or error", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnReboot_Click(object sender, EventArgs e)
        {
            // On success the reply text is stored in HwVersion and the status reads rebooting. On
            // failure HwVersion is emptied and the reply text is shown as the error.
            UsbActions.GetString(m_usbComm, (byte)ReportID.REBOOT, (bool success, string str) =>
            {
                lock (SyncedDataLock)
                {
                    if (success)
                    {
                        SyncedData.HwVersion = str;
                        SyncedData.LastError = "Device rebooting...";
                    }
                    else
                    {
                        SyncedData.HwVersion = "";
                        SyncedData.LastError = str;
                    }
                }

                invokeTransferSyncedData();
            });
        }
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The terminal window is closed together with the main form.
            if (m_frmTerminal != null && !m_frmTerminal.IsDisposed)
            {
                m_frmTerminal.Close();
            }
        }
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The connection is disposed before the manager closes its devices.
            m_usbComm.Dispose();
            m_usbHIDMgr.CloseAll();
        }
        private void btnDetectDevice_Click(object sender, EventArgs e)
        {
            // This only starts detection; connecting follows from the DetectStatusChanged handler
            // set in the constructor.
            m_usbHIDMgr.Detect();
        }
        private void btnTerminal_Click(object sender, EventArgs e)
        {
            // One terminal window at a time: it is reused until disposed, and a replacement is
            // given the same UsbComm.
            if (m_frmTerminal == null || m_frmTerminal.IsDisposed)
            {
                m_frmTerminal = new frmTerminal();
                m_frmTerminal.setUsbCommInstance(m_usbComm);
            }
            m_frmTerminal.Show();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Called by the user, or by transferSyncedData with null arguments for the automatic STAY.
        /// A successful reply is stored as the bootloader spec shown in the info box.
        /// </summary>
        private void btnBootloaderStay_Click(object sender, EventArgs e)
        {
            UsbActions.GetString(m_usbComm, (byte)ReportID.BOOTLOADER_STAY, (bool success, string str) =>
            {
                lock (SyncedDataLock)
                {
                    if (success)
                    {
                        SyncedData.BootLoader = str;
                        SyncedData.LastError = "Sent stay in bootloader...";
                    }
                    else
                    {
                        SyncedData.BootLoader = "";
                        SyncedData.LastError = str;
                    }
                }

                invokeTransferSyncedData();
            });
        }

        private void btnCheckFirmware_Click(object sender, EventArgs e)
        {
            UsbActions.GetString(m_usbComm, (byte)ReportID.FIRMWARE_CHECK, (bool success, string str) =>
            {
                lock (SyncedDataLock)
                {
                    SyncedData.LastError = "Firmware checked, result: ";
                    SyncedData.LastError += (str.Length == 0) ? "OK" : str;
                }

                invokeTransferSyncedData();
            });
        }

        private void btnScreenShot_Click(object sender, EventArgs e)
        {
            string result;
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.Filter = "BMP files (*.bmp)|*.*";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // An empty return means success; any other text is shown in a message box.
                result = UsbActions.GetScreenshot(m_usbComm, saveFileDialog1.FileName);
                if (result.Length > 0)
                    MessageBox.Show(result);
            }
        }

        #endregion events

        #region structs

        /// <summary>
        /// A value type: writes must go to the SyncedData field itself, never to a copy, and
        /// resetDeviceData swaps the whole value at once.
        /// </summary>
        private struct syncedData
        {
            public USBHIDDeviceDescriptor[] devices;
            public string LastError, Serial, DeviceType, SwVersion, HwVersion, BootLoader;
            public int PID;
            public bool SendBootloaderStay;
        }

        #endregion structs
    }
}
