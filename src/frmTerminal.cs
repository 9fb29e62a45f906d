using System;
using System.Windows.Forms;
using HIDTest.Protocol;

namespace HIDTest
{
    public partial class frmTerminal : Form
    {
        UsbComm m_usbComm;

        public frmTerminal()
        {
            InitializeComponent();
        }

        internal void setUsbCommInstance(UsbComm usb_comm)
        {
            m_usbComm = usb_comm;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // The callback runs on the UsbComm worker thread; on failure str is the error text,
            // which is shown in the same place as a reply.
            UsbActions.TerminalIo(m_usbComm, txtInput.Text, (bool success, string str) =>
            {
                BeginInvoke((Action)(() =>
                {
                    txtOutput.AppendText(str + Environment.NewLine);
                    txtInput.Clear();
                    txtInput.Focus();
                }));
            });
        }
    }
}
