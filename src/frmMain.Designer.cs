namespace HIDTest
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnDetectDevice = new System.Windows.Forms.Button();
            this.lblDeviceFound = new System.Windows.Forms.Label();
            this.lblLastError = new System.Windows.Forms.Label();
            this.btnReadDevice = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnTerminal = new System.Windows.Forms.Button();
            this.grpDeviceInfo = new System.Windows.Forms.GroupBox();
            this.txtDeviceInfo = new System.Windows.Forms.TextBox();
            this.grpActions = new System.Windows.Forms.GroupBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.grpBootloader = new System.Windows.Forms.GroupBox();
            this.btnCheckFirmware = new System.Windows.Forms.Button();
            this.btnBootloaderStay = new System.Windows.Forms.Button();
            this.btnReboot = new System.Windows.Forms.Button();
            this.btnSendFirmware = new System.Windows.Forms.Button();
            this.btnScreenShot = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.grpDeviceInfo.SuspendLayout();
            this.grpActions.SuspendLayout();
            this.grpBootloader.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnDetectDevice
            // 
            this.btnDetectDevice.Location = new System.Drawing.Point(11, 20);
            this.btnDetectDevice.Name = "btnDetectDevice";
            this.btnDetectDevice.Size = new System.Drawing.Size(100, 28);
            this.btnDetectDevice.TabIndex = 0;
            this.btnDetectDevice.Text = "Connect";
            this.btnDetectDevice.UseVisualStyleBackColor = true;
            this.btnDetectDevice.Click += new System.EventHandler(this.btnDetectDevice_Click);
            // 
            // lblDeviceFound
            // 
            this.lblDeviceFound.AutoSize = true;
            this.lblDeviceFound.Location = new System.Drawing.Point(127, 20);
            this.lblDeviceFound.Name = "lblDeviceFound";
            this.lblDeviceFound.Size = new System.Drawing.Size(69, 13);
            this.lblDeviceFound.TabIndex = 3;
            this.lblDeviceFound.Text = "device found";
            // 
            // lblLastError
            // 
            this.lblLastError.AutoSize = true;
            this.lblLastError.Location = new System.Drawing.Point(128, 41);
            this.lblLastError.Name = "lblLastError";
            this.lblLastError.Size = new System.Drawing.Size(47, 13);
            this.lblLastError.TabIndex = 6;
            this.lblLastError.Text = "last error";
            // 
            // btnReadDevice
            // 
            this.btnReadDevice.Location = new System.Drawing.Point(11, 19);
            this.btnReadDevice.Name = "btnReadDevice";
            this.btnReadDevice.Size = new System.Drawing.Size(100, 28);
            this.btnReadDevice.TabIndex = 7;
            this.btnReadDevice.Text = "Read device";
            this.btnReadDevice.UseVisualStyleBackColor = true;
            this.btnReadDevice.Click += new System.EventHandler(this.btnReadDevice_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnDetectDevice);
            this.groupBox1.Controls.Add(this.lblDeviceFound);
            this.groupBox1.Controls.Add(this.lblLastError);
            this.groupBox1.Location = new System.Drawing.Point(13, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(357, 63);
            this.groupBox1.TabIndex = 24;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Device Connection";
            // 
            // btnTerminal
            // 
            this.btnTerminal.Location = new System.Drawing.Point(11, 19);
            this.btnTerminal.Name = "btnTerminal";
            this.btnTerminal.Size = new System.Drawing.Size(100, 28);
            this.btnTerminal.TabIndex = 25;
            this.btnTerminal.Text = "Terminal...";
            this.btnTerminal.UseVisualStyleBackColor = true;
            this.btnTerminal.Click += new System.EventHandler(this.btnTerminal_Click);
            // 
            // grpDeviceInfo
            // 
            this.grpDeviceInfo.Controls.Add(this.txtDeviceInfo);
            this.grpDeviceInfo.Controls.Add(this.btnReadDevice);
            this.grpDeviceInfo.Enabled = false;
            this.grpDeviceInfo.Location = new System.Drawing.Point(13, 81);
            this.grpDeviceInfo.Name = "grpDeviceInfo";
            this.grpDeviceInfo.Size = new System.Drawing.Size(357, 131);
            this.grpDeviceInfo.TabIndex = 26;
            this.grpDeviceInfo.TabStop = false;
            this.grpDeviceInfo.Text = "Device Information";
            // 
            // txtDeviceInfo
            // 
            this.txtDeviceInfo.BackColor = System.Drawing.SystemColors.Window;
            this.txtDeviceInfo.Location = new System.Drawing.Point(130, 19);
            this.txtDeviceInfo.Multiline = true;
            this.txtDeviceInfo.Name = "txtDeviceInfo";
            this.txtDeviceInfo.ReadOnly = true;
            this.txtDeviceInfo.Size = new System.Drawing.Size(213, 106);
            this.txtDeviceInfo.TabIndex = 9;
            // 
            // grpActions
            // 
            this.grpActions.Controls.Add(this.btnScreenShot);
            this.grpActions.Controls.Add(this.btnTerminal);
            this.grpActions.Enabled = false;
            this.grpActions.Location = new System.Drawing.Point(13, 218);
            this.grpActions.Name = "grpActions";
            this.grpActions.Size = new System.Drawing.Size(357, 59);
            this.grpActions.TabIndex = 27;
            this.grpActions.TabStop = false;
            this.grpActions.Text = "Actions";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(270, 357);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(100, 28);
            this.btnExit.TabIndex = 28;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // grpBootloader
            // 
            this.grpBootloader.Controls.Add(this.btnCheckFirmware);
            this.grpBootloader.Controls.Add(this.btnBootloaderStay);
            this.grpBootloader.Controls.Add(this.btnReboot);
            this.grpBootloader.Controls.Add(this.btnSendFirmware);
            this.grpBootloader.Enabled = false;
            this.grpBootloader.Location = new System.Drawing.Point(13, 283);
            this.grpBootloader.Name = "grpBootloader";
            this.grpBootloader.Size = new System.Drawing.Size(357, 59);
            this.grpBootloader.TabIndex = 29;
            this.grpBootloader.TabStop = false;
            this.grpBootloader.Text = "Bootloader actions";
            // 
            // btnCheckFirmware
            // 
            this.btnCheckFirmware.Location = new System.Drawing.Point(129, 19);
            this.btnCheckFirmware.Name = "btnCheckFirmware";
            this.btnCheckFirmware.Size = new System.Drawing.Size(99, 28);
            this.btnCheckFirmware.TabIndex = 4;
            this.btnCheckFirmware.Text = "Check firmware";
            this.btnCheckFirmware.UseVisualStyleBackColor = true;
            this.btnCheckFirmware.Click += new System.EventHandler(this.btnCheckFirmware_Click);
            // 
            // btnBootloaderStay
            // 
            this.btnBootloaderStay.Location = new System.Drawing.Point(12, 66);
            this.btnBootloaderStay.Name = "btnBootloaderStay";
            this.btnBootloaderStay.Size = new System.Drawing.Size(99, 28);
            this.btnBootloaderStay.TabIndex = 3;
            this.btnBootloaderStay.Text = "Send STAY";
            this.btnBootloaderStay.UseVisualStyleBackColor = true;
            this.btnBootloaderStay.Click += new System.EventHandler(this.btnBootloaderStay_Click);
            // 
            // btnReboot
            // 
            this.btnReboot.Location = new System.Drawing.Point(244, 19);
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.Size = new System.Drawing.Size(99, 28);
            this.btnReboot.TabIndex = 2;
            this.btnReboot.Text = "Reboot";
            this.btnReboot.UseVisualStyleBackColor = true;
            this.btnReboot.Click += new System.EventHandler(this.btnReboot_Click);
            // 
            // btnSendFirmware
            // 
            this.btnSendFirmware.Location = new System.Drawing.Point(12, 19);
            this.btnSendFirmware.Name = "btnSendFirmware";
            this.btnSendFirmware.Size = new System.Drawing.Size(99, 28);
            this.btnSendFirmware.TabIndex = 0;
            this.btnSendFirmware.Text = "Send firmware...";
            this.btnSendFirmware.UseVisualStyleBackColor = true;
            this.btnSendFirmware.Click += new System.EventHandler(this.btnSendFirmware_Click);
            // 
            // btnScreenShot
            // 
            this.btnScreenShot.Location = new System.Drawing.Point(128, 19);
            this.btnScreenShot.Name = "btnScreenShot";
            this.btnScreenShot.Size = new System.Drawing.Size(100, 28);
            this.btnScreenShot.TabIndex = 26;
            this.btnScreenShot.Text = "Take screenshot";
            this.btnScreenShot.UseVisualStyleBackColor = true;
            this.btnScreenShot.Click += new System.EventHandler(this.btnScreenShot_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 395);
            this.Controls.Add(this.grpBootloader);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.grpActions);
            this.Controls.Add(this.grpDeviceInfo);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.Text = "TorsaTo v0.3";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpDeviceInfo.ResumeLayout(false);
            this.grpDeviceInfo.PerformLayout();
            this.grpActions.ResumeLayout(false);
            this.grpBootloader.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnDetectDevice;
        private System.Windows.Forms.Label lblDeviceFound;
        private System.Windows.Forms.Label lblLastError;
        private System.Windows.Forms.Button btnReadDevice;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnTerminal;
        private System.Windows.Forms.GroupBox grpDeviceInfo;
        private System.Windows.Forms.TextBox txtDeviceInfo;
        private System.Windows.Forms.GroupBox grpActions;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.GroupBox grpBootloader;
        private System.Windows.Forms.Button btnSendFirmware;
        private System.Windows.Forms.Button btnReboot;
        private System.Windows.Forms.Button btnBootloaderStay;
        private System.Windows.Forms.Button btnCheckFirmware;
        private System.Windows.Forms.Button btnScreenShot;
    }
}
