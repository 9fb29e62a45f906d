/*
 * Drives the program two ways on the simulated device: through frmMain's controls, or through
 * UsbActions calls on a UsbComm opened the way frmMain opens it. The device's product ID is read
 * from HIDTEST_DEVICE_PID only when the USB manager is created, so plugIn has to run before a new
 * manager exists. Dispose closes everything and calls CloseAll, which clears the manager, so the
 * next test gets a new manager and a new device. Device callbacks reach frmMain through
 * BeginInvoke, so UI checks poll in waitFor, which also pumps the message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HIDTest.Protocol;
using TorsaTo.Protocol;
using USB;
using Xunit;

// The USB manager is one instance for the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HIDTest.Tests
{
    /// <summary>
    /// The program's buttons and calls, each on the simulated device of stubs/ that
    /// HIDTEST_DEVICE_PID picks; closing all devices after each test unplugs it.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Set by the tests that use them, so Dispose can close the form and stop the worker
        /// thread.
        /// </summary>
        frmMain m_form;
        UsbComm m_usbComm;

        /// <summary>
        /// CloseAll has to run last: GetInstance here still returns this test's manager, and
        /// CloseAll clears it so the next test's device is created with the ID that test sets.
        /// </summary>
        public void Dispose()
        {
            if (m_form != null && !m_form.IsDisposed)
                m_form.Close();
            if (m_usbComm != null)
                m_usbComm.Dispose();
            USBHIDMgr.GetInstance().CloseAll();
        }

        /// <summary>
        /// Changes a process-wide variable, which takes effect only when the next USBHIDMgr is
        /// created.
        /// </summary>
        static void plugIn(int pid)
        {
            Environment.SetEnvironmentVariable("HIDTEST_DEVICE_PID", pid.ToString());
        }

        /// <summary>
        /// The click only starts the connection, and results arrive later through callbacks, so
        /// callers follow connect with shows before they read any label.
        /// </summary>
        void connect(int pid)
        {
            plugIn(pid);
            m_form = new frmMain();
            m_form.Show();
            click("btnDetectDevice");
        }

        /// <summary>
        /// Searching child controls as well finds controls that sit inside group boxes. A name that
        /// does not exist throws here rather than failing an assertion.
        /// </summary>
        Control control(string name)
        {
            return m_form.Controls.Find(name, true)[0];
        }

        void click(string name)
        {
            ((Button)control(name)).PerformClick();
        }

        /// <summary>
        /// Waits instead of asserting at once, because the text is set by a callback that may not
        /// have run yet.
        /// </summary>
        void shows(string name, string text)
        {
            waitFor(() => control(name).Text == text);
        }

        /// <summary>
        /// Application.DoEvents runs the BeginInvoke'd callbacks while the test holds the UI
        /// thread, and without it the condition could never become true. The final assertion checks
        /// the condition again, so a timeout after 10 seconds fails the test.
        /// </summary>
        static void waitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// A UsbComm on the device, joined as frmMain joins it.
        /// </summary>
        UsbComm openUsbComm(int pid)
        {
            // The device is not yet open when this returns. Because the worker runs requests in
            // order, the queued open finishes before any request a test adds later.
            plugIn(pid);
            var usb_hid_mgr = USBHIDMgr.GetInstance();
            usb_hid_mgr.Detect();
            m_usbComm = new UsbComm();
            m_usbComm.OpenDevice(usb_hid_mgr.GetDevice(usb_hid_mgr.DeviceDescriptors[0]), (success, error) => { });
            return m_usbComm;
        }

        /// <summary>
        /// Blocks without pumping messages, so it suits only callbacks that do not go through the
        /// UI thread. The event is set whichever thread calls back, and a reply that takes longer
        /// than 10000 ms fails the assertion.
        /// </summary>
        static string reply(Action<UsbActions.StringResponseDelegate> send)
        {
            string result = null;
            var done = new ManualResetEvent(false);
            send((success, str) => { result = str; done.Set(); });
            Assert.True(done.WaitOne(10000));
            return result;
        }

        [Fact]
        public void StartShowsTheMainWindowWithOnlyTheConnectionEnabled()
        {
            plugIn(12);
            string seen = null;
            EventHandler idle = null;
            // Application.Run inside Main blocks, so the check runs from the first Idle event. The
            // handler removes itself so it runs once, and clicking Exit ends Run so the Invoke
            // below returns.
            idle = (sender, e) =>
            {
                Application.Idle -= idle;
                m_form = Application.OpenForms.OfType<frmMain>().Single();
                seen = m_form.Text + " " + string.Join(",", new[] { "groupBox1", "grpDeviceInfo", "grpActions", "grpBootloader" }.Select(name => control(name).Enabled));
                click("btnExit");
            };
            Application.Idle += idle;
            // Main takes no parameters, hence the null argument array.
            typeof(frmMain).Assembly.EntryPoint.Invoke(null, null);
            Assert.Equal("TorsaTo v0.3 True,False,False,False", seen);
        }

        [Fact]
        public void ConnectOpensTheDeviceAndEnablesItsGroups()
        {
            // ID 13 is the P4i in application mode, so the bootloader group stays disabled.
            connect(13);
            shows("lblLastError", "Connected successfully");
            Assert.Equal("P4i found", control("lblDeviceFound").Text);
            Assert.True(control("grpActions").Enabled);
            Assert.False(control("grpBootloader").Enabled);
        }

        [Fact]
        public void ConnectFindsNoCompatibleDevice()
        {
            // 99 is neither a P12 nor a P4i ID in the simulator.
            connect(99);
            shows("lblDeviceFound", "No compatible device found");
            Assert.False(control("grpDeviceInfo").Enabled || control("grpActions").Enabled || control("grpBootloader").Enabled);
        }

        [Fact]
        public void ConnectingToABootloaderSendsStay()
        {
            // ID 10 is the P12 bootloader. Its answer to BOOTLOADER_STAY, "P12 bootloader 1.0", is
            // what appears in the device info.
            connect(10);
            shows("lblLastError", "Sent stay in bootloader...");
            Assert.Equal("P12 bootloader found", control("lblDeviceFound").Text);
            Assert.Equal("Bootloader spec.: P12 bootloader 1.0", control("txtDeviceInfo").Text.Trim());
            Assert.True(control("grpBootloader").Enabled);
        }

        [Fact]
        public void ReadDeviceShowsItsInformationOrTheError()
        {
            connect(13);
            shows("lblLastError", "Connected successfully");
            click("btnReadDevice");
            shows("lblLastError", "IO successfull");
            Assert.Equal(new[] { "Type: P4i", "Serial: SIM00001", "Sw: 1.0", "Hw: A" }, control("txtDeviceInfo").Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

            // Closes the handle that frmMain's UsbComm still holds, so the next Write returns
            // false and that error text reaches the label.
            USBHIDMgr.GetInstance().CloseAll();
            click("btnReadDevice");
            shows("lblLastError", "Write to device failed");
        }

        [Fact]
        public void TerminalSendsTypedTextAndShowsTheReply()
        {
            connect(13);
            shows("lblLastError", "Connected successfully");
            // The second click has to leave one terminal open, which Single checks.
            click("btnTerminal");
            click("btnTerminal");
            var terminal = Application.OpenForms.OfType<frmTerminal>().Single();
            terminal.Controls.Find("txtInput", true)[0].Text = "status";
            ((Button)terminal.AcceptButton).PerformClick();
            waitFor(() => terminal.Controls.Find("txtOutput", true)[0].Text.Trim() == "status");
        }

        [Fact]
        public void TakeScreenshotWritesTheScreenAsBmp()
        {
            // GetTempFileName creates the file, which GetScreenshot then fills. An empty string
            // means success.
            var file = Path.GetTempFileName();
            Assert.Equal("", UsbActions.GetScreenshot(openUsbComm(13), file));
            using (var bitmap = new Bitmap(file))
                Assert.Equal(ImageFormat.Bmp, bitmap.RawFormat);
            File.Delete(file);
        }

        [Fact]
        public void ScreenshotFromADeviceThatDoesNotAnswerOkIsNotSupported()
        {
            var file = Path.GetTempFileName();
            // ID 12 is a bootloader, which answers the screenshot request with text other than
            // "OK".
            Assert.Equal("Screen shot not supported", UsbActions.GetScreenshot(openUsbComm(12), file));
            File.Delete(file);
        }

        [Fact]
        public void SendFirmwareErasesSendsEveryBlockThenChecks()
        {
            var file = Path.GetTempFileName();
            // 2500 bytes at 20480 make blocks of 1024, 1024 and 452 bytes. 20480 is the
            // simulator's flash start, so all of them land inside flash.
            File.WriteAllBytes(file, new byte[2500]);
            var blocks = FirmwareBlock.LoadFirmwareBinFile(20480, 1024, file);
            File.Delete(file);
            var usb_comm = openUsbComm(12);
            string erased = null, progress = null;

            // In frmMain's order; the check only passes when the blocks came after the erase.
            UsbActions.GetString(usb_comm, (byte)ReportID.FIRMWARE_STOP, (success, str) => erased = str);
            UsbActions.SendFirmware(usb_comm, blocks, (status, str) => progress = str);
            // Waiting for the check alone is enough, because the single worker has already run the
            // erase and every block, along with their callbacks, before this one. An empty reply
            // is what a programmed simulated device sends.
            var check = reply(done => UsbActions.GetString(usb_comm, (byte)ReportID.FIRMWARE_CHECK, done));
            Assert.Equal(new[] { "Firmware erased", "Send firmware complete", "" }, new[] { erased, progress, check });
        }

        [Fact]
        public void CheckFirmwareShowsTheDevicesText()
        {
            // A freshly created simulated device has not been programmed.
            connect(12);
            shows("lblLastError", "Sent stay in bootloader...");
            click("btnCheckFirmware");
            shows("lblLastError", "Firmware checked, result: Not programmed");
        }

        [Fact]
        public void RebootBringsTheApplicationUpAtTheNextConnect()
        {
            connect(12);
            shows("lblLastError", "Sent stay in bootloader...");
            // The simulated bootloader raises its ID from 12 to 13, so the next Detect lists the
            // P4i application.
            click("btnReboot");
            shows("lblLastError", "Device rebooting...");
            click("btnDetectDevice");
            shows("lblLastError", "Connected successfully");
            Assert.Equal("P4i found", control("lblDeviceFound").Text);
        }

        [Fact]
        public void EchoTestRepliesInOrderPastTheSequenceNumberWrap()
        {
            var usb_comm = openUsbComm(13);
            var replies = new List<string>();
            // 300 requests take sequence numbers 1 to 255, then 0 and on from there, so the number
            // wraps once. Only the last request is awaited, since callbacks run in queue order on
            // one thread.
            for (int i = 0; i < 299; i++)
                UsbActions.EchoTest(usb_comm, "echo " + i, (success, str) => replies.Add(str));
            replies.Add(reply(done => UsbActions.EchoTest(usb_comm, "echo 299", done)));
            Assert.Equal(Enumerable.Range(0, 300).Select(i => "echo " + i), replies);
        }

        [Fact]
        public void UsbCommWithNoDeviceOpenAnswersWithTheErrorText()
        {
            // No OpenDevice is queued, so every transfer stops before writing.
            m_usbComm = new UsbComm();
            Assert.Equal("No device open", reply(done => UsbActions.GetString(m_usbComm, UsbMessage.CmdCodeGetSerial, done)));
        }

        [Fact]
        public void ExitClosesTheTerminalAndTheDevice()
        {
            connect(13);
            shows("lblLastError", "Connected successfully");
            click("btnTerminal");
            var terminal = Application.OpenForms.OfType<frmTerminal>().Single();
            // The stub manager returns its single handle for any descriptor, null included.
            var device = USBHIDMgr.GetInstance().GetDevice(null);
            click("btnExit");
            Assert.True(terminal.IsDisposed && m_form.IsDisposed);
            // A closed handle refuses every write.
            Assert.False(device.Write(new byte[64]));
        }
    }
}
