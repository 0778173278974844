/*
 * A Windows Forms tool that talks Modbus to energy meters, either RTU over a serial port or TCP
 * through a TcpClient, as chosen in modbusSelector. Each button handler opens the link with
 * OpenPort and builds its request through readRegisters or writeRegisters. Those go through
 * askMeter to sendMessage and receiveMessage, the result is logged with PutLog, and ClosePort ends
 * the call; only the auto-read timer keeps the link open between reads. The meter type picked in
 * meterVersion decides which register is read, how its bytes are combined, and which tabs and
 * controls are shown. Frames going out and coming in are written as hex to the debug list, and raw
 * hex frames can be sent by hand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;

namespace CalvaRex
{
	public partial class Form1 : System.Windows.Forms.Form
	{
	    /// <summary>
	    /// Stays null until the first TCP OpenPort; each later TCP open replaces it with a fresh
	    /// client, and it is only usable while modbusSelector is on TCP.
	    /// </summary>
	    protected TcpClient modbusTCP = null;

		private System.Windows.Forms.CheckBox autoIncr2;
		private System.Windows.Forms.CheckBox autoUpdate3;
		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.TabPage readMeter;
		private System.Windows.Forms.TabPage changeAddress;
		private System.Windows.Forms.ComboBox comPort;
		private System.Windows.Forms.ComboBox baudRate;
		private System.Windows.Forms.ListBox debugBox;
		private System.Windows.Forms.Button showHideDebug;
		private System.Windows.Forms.TabPage changeBaud;
		private System.Windows.Forms.TabPage scanBus;
		private System.Windows.Forms.ListBox logbox1;
		private System.Windows.Forms.ComboBox autoReadTime1;
		private System.Windows.Forms.CheckBox autoRead1;
		private System.Windows.Forms.Label lblMeternum1;
		private System.Windows.Forms.Button ReadMeter1;
		private System.Windows.Forms.Label lblComport;
		private System.Windows.Forms.Label lblBaud;
		private System.Windows.Forms.CheckBox broadcast1;
		private System.Windows.Forms.CheckBox broadcast2;
		private System.Windows.Forms.Label lblMeternum2;
		private System.Windows.Forms.ListBox logbox2;
		private System.Windows.Forms.Label lblBaud3;
		private System.Windows.Forms.ListBox logbox3;
		private System.Windows.Forms.ComboBox baudrate3;
		private System.Windows.Forms.CheckBox broadcast3;
		private System.Windows.Forms.Label lblMeternum3;
		private System.Windows.Forms.Button StartStopScan4;
		private System.Windows.Forms.ListBox logbox4;
		private System.Windows.Forms.Label lblChange2;
		private System.Windows.Forms.Button ChangeAddress2;
		private System.Windows.Forms.Button ChangeBaud3;
		private System.Windows.Forms.ProgressBar scanBar4;
		/// <summary>
		/// Runs at 1200 baud with even parity, an 800 ms read timeout and a 300 ms write timeout. A
		/// silent meter therefore makes ReadByte throw TimeoutException after 800 ms, and
		/// receiveMessage turns that into a logged failure.
		/// </summary>
		private System.IO.Ports.SerialPort serialPort;
		/// <summary>
		/// Its Interval in milliseconds comes from autoReadTime1. ReadMeter1_Click enables it only
		/// while an auto read is running, and the link stays open for that whole time.
		/// </summary>
		private System.Windows.Forms.Timer readTime;
		private System.Windows.Forms.CheckBox scanaddr4;
		private System.Windows.Forms.NumericUpDown meterNumber1;
		private System.Windows.Forms.NumericUpDown meterNumber2;
		private System.Windows.Forms.NumericUpDown changeMeterNumber2;
		private System.Windows.Forms.NumericUpDown meterNumber3;
		private System.Windows.Forms.Button clearLogs;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.ComboBox meterVersion;
		private System.Windows.Forms.Label lblItem;
		private System.Windows.Forms.ComboBox itemMF4T;
		private System.Windows.Forms.ComboBox itemMF1T;
		private System.Windows.Forms.TabPage tabMF4T;
		private System.Windows.Forms.Button writeTime4;
		private System.Windows.Forms.Button readTime4;
		private System.Windows.Forms.Button displayPCTime4;
		private System.Windows.Forms.DateTimePicker datetime4;
		private System.Windows.Forms.Panel tariffPanel;
		private System.Windows.Forms.Panel clockPanel;
		private System.Windows.Forms.NumericUpDown meterNumber4;
		private System.Windows.Forms.Label lblMeternum4;
		private System.Windows.Forms.Button writeTariff4;
		private System.Windows.Forms.Button readTariff4;
		private System.Windows.Forms.Label lblTariff4;
		private System.Windows.Forms.Label lblClock4;
		private System.Windows.Forms.DataGridView tariffGrid;
		private System.Windows.Forms.DataGridViewTextBoxColumn Description;
		private System.Windows.Forms.DataGridViewTextBoxColumn Time;
		private System.Windows.Forms.DataGridViewTextBoxColumn Tariff;
		private System.Windows.Forms.Button sendRawCommand;
		private System.Windows.Forms.TextBox rawHEXInput;
		private System.Windows.Forms.CheckBox rawChecksum;
		private System.Windows.Forms.Label lblRaw;
		private System.Windows.Forms.Button extra;
		private System.Windows.Forms.ComboBox modbusSelector;
		private System.Windows.Forms.Label lblModbus;
		private System.Windows.Forms.Label lblHost;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox portNum;
		private System.Windows.Forms.TextBox hostName;
		private System.ComponentModel.IContainer components;

		public Form1()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds every control. itemMF1T and itemMF4T sit at the same spot, and only one is made
		/// visible at a time. The order of items in itemMF4T must match itemUnits and the register
		/// offset itemRegister + 2 * index used by ReadMeter. The form starts with a 300-pixel
		/// client height, so the debug list and the raw-command row below y = 300 stay hidden until
		/// showHideDebug grows the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.tabs = new System.Windows.Forms.TabControl();
			this.readMeter = new System.Windows.Forms.TabPage();
			this.itemMF1T = new System.Windows.Forms.ComboBox();
			this.lblItem = new System.Windows.Forms.Label();
			this.itemMF4T = new System.Windows.Forms.ComboBox();
			this.meterNumber1 = new System.Windows.Forms.NumericUpDown();
			this.broadcast1 = new System.Windows.Forms.CheckBox();
			this.logbox1 = new System.Windows.Forms.ListBox();
			this.autoReadTime1 = new System.Windows.Forms.ComboBox();
			this.autoRead1 = new System.Windows.Forms.CheckBox();
			this.lblMeternum1 = new System.Windows.Forms.Label();
			this.ReadMeter1 = new System.Windows.Forms.Button();
			this.changeAddress = new System.Windows.Forms.TabPage();
			this.changeMeterNumber2 = new System.Windows.Forms.NumericUpDown();
			this.meterNumber2 = new System.Windows.Forms.NumericUpDown();
			this.ChangeAddress2 = new System.Windows.Forms.Button();
			this.lblChange2 = new System.Windows.Forms.Label();
			this.logbox2 = new System.Windows.Forms.ListBox();
			this.broadcast2 = new System.Windows.Forms.CheckBox();
			this.lblMeternum2 = new System.Windows.Forms.Label();
			this.autoIncr2 = new System.Windows.Forms.CheckBox();
			this.changeBaud = new System.Windows.Forms.TabPage();
			this.meterNumber3 = new System.Windows.Forms.NumericUpDown();
			this.ChangeBaud3 = new System.Windows.Forms.Button();
			this.lblBaud3 = new System.Windows.Forms.Label();
			this.logbox3 = new System.Windows.Forms.ListBox();
			this.baudrate3 = new System.Windows.Forms.ComboBox();
			this.broadcast3 = new System.Windows.Forms.CheckBox();
			this.lblMeternum3 = new System.Windows.Forms.Label();
			this.autoUpdate3 = new System.Windows.Forms.CheckBox();
			this.tabMF4T = new System.Windows.Forms.TabPage();
			this.tariffPanel = new System.Windows.Forms.Panel();
			this.tariffGrid = new System.Windows.Forms.DataGridView();
			this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Time = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Tariff = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.writeTariff4 = new System.Windows.Forms.Button();
			this.readTariff4 = new System.Windows.Forms.Button();
			this.lblTariff4 = new System.Windows.Forms.Label();
			this.clockPanel = new System.Windows.Forms.Panel();
			this.lblClock4 = new System.Windows.Forms.Label();
			this.datetime4 = new System.Windows.Forms.DateTimePicker();
			this.displayPCTime4 = new System.Windows.Forms.Button();
			this.readTime4 = new System.Windows.Forms.Button();
			this.writeTime4 = new System.Windows.Forms.Button();
			this.meterNumber4 = new System.Windows.Forms.NumericUpDown();
			this.lblMeternum4 = new System.Windows.Forms.Label();
			this.scanBus = new System.Windows.Forms.TabPage();
			this.scanaddr4 = new System.Windows.Forms.CheckBox();
			this.scanBar4 = new System.Windows.Forms.ProgressBar();
			this.StartStopScan4 = new System.Windows.Forms.Button();
			this.logbox4 = new System.Windows.Forms.ListBox();
			this.comPort = new System.Windows.Forms.ComboBox();
			this.baudRate = new System.Windows.Forms.ComboBox();
			this.debugBox = new System.Windows.Forms.ListBox();
			this.showHideDebug = new System.Windows.Forms.Button();
			this.lblComport = new System.Windows.Forms.Label();
			this.lblBaud = new System.Windows.Forms.Label();
			this.serialPort = new System.IO.Ports.SerialPort(this.components);
			this.readTime = new System.Windows.Forms.Timer(this.components);
			this.clearLogs = new System.Windows.Forms.Button();
			this.lblVersion = new System.Windows.Forms.Label();
			this.meterVersion = new System.Windows.Forms.ComboBox();
			this.sendRawCommand = new System.Windows.Forms.Button();
			this.rawHEXInput = new System.Windows.Forms.TextBox();
			this.rawChecksum = new System.Windows.Forms.CheckBox();
			this.lblRaw = new System.Windows.Forms.Label();
			this.extra = new System.Windows.Forms.Button();
			this.modbusSelector = new System.Windows.Forms.ComboBox();
			this.lblModbus = new System.Windows.Forms.Label();
			this.lblHost = new System.Windows.Forms.Label();
			this.lblPort = new System.Windows.Forms.Label();
			this.portNum = new System.Windows.Forms.TextBox();
			this.hostName = new System.Windows.Forms.TextBox();
			this.tabs.SuspendLayout();
			this.readMeter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber1)).BeginInit();
			this.changeAddress.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.changeMeterNumber2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber2)).BeginInit();
			this.changeBaud.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber3)).BeginInit();
			this.tabMF4T.SuspendLayout();
			this.tariffPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tariffGrid)).BeginInit();
			this.clockPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber4)).BeginInit();
			this.scanBus.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.readMeter);
			this.tabs.Controls.Add(this.changeAddress);
			this.tabs.Controls.Add(this.changeBaud);
			this.tabs.Controls.Add(this.tabMF4T);
			this.tabs.Controls.Add(this.scanBus);
			this.tabs.Location = new System.Drawing.Point(10, 50);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(450, 240);
			this.tabs.TabIndex = 5;
			// 
			// readMeter
			// 
			this.readMeter.Controls.Add(this.itemMF1T);
			this.readMeter.Controls.Add(this.lblItem);
			this.readMeter.Controls.Add(this.itemMF4T);
			this.readMeter.Controls.Add(this.meterNumber1);
			this.readMeter.Controls.Add(this.broadcast1);
			this.readMeter.Controls.Add(this.logbox1);
			this.readMeter.Controls.Add(this.autoReadTime1);
			this.readMeter.Controls.Add(this.autoRead1);
			this.readMeter.Controls.Add(this.lblMeternum1);
			this.readMeter.Controls.Add(this.ReadMeter1);
			this.readMeter.Location = new System.Drawing.Point(4, 22);
			this.readMeter.Name = "readMeter";
			this.readMeter.Padding = new System.Windows.Forms.Padding(3);
			this.readMeter.Size = new System.Drawing.Size(442, 214);
			this.readMeter.TabIndex = 0;
			this.readMeter.Text = "Read meter";
			this.readMeter.UseVisualStyleBackColor = true;
			// 
			// itemMF1T
			// 
			this.itemMF1T.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.itemMF1T.FormattingEnabled = true;
			this.itemMF1T.Items.AddRange(new object[] {
			"Voltage L1",
			"Voltage L2",
			"Voltage L3",
			"Frequency",
			"Current L1",
			"Current L2",
			"Current L3",
			"Current N",
			"Power L1",
			"Power L2",
			"Power L3",
			"Power total",
			"Apparent power L1",
			"Apparent power L2",
			"Apparent power L3",
			"Apparent power total",
			"Reactive power L1",
			"Reactive power L2",
			"Reactive power L3",
			"Reactive power total",
			"Power factor L1",
			"Power factor L2",
			"Power factor L3",
			"Power factor total",
			"Direct energy",
			"Reverse energy"});
			this.itemMF1T.Location = new System.Drawing.Point(269, 12);
			this.itemMF1T.Name = "itemMF1T";
			this.itemMF1T.Size = new System.Drawing.Size(157, 21);
			this.itemMF1T.TabIndex = 11;
			// 
			// lblItem
			// 
			this.lblItem.AutoSize = true;
			this.lblItem.Location = new System.Drawing.Point(200, 15);
			this.lblItem.Name = "lblItem";
			this.lblItem.Size = new System.Drawing.Size(63, 13);
			this.lblItem.TabIndex = 10;
			this.lblItem.Text = "Item to read";
			// 
			// itemMF4T
			// 
			this.itemMF4T.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.itemMF4T.FormattingEnabled = true;
			this.itemMF4T.Items.AddRange(new object[] {
			"Voltage L1",
			"Voltage L2",
			"Voltage L3",
			"Frequency",
			"Current L1",
			"Current L2",
			"Current L3",
			"Current N",
			"Power L1",
			"Power L2",
			"Power L3",
			"Power total",
			"Apparent power L1",
			"Apparent power L2",
			"Apparent power L3",
			"Apparent power total",
			"Reactive power L1",
			"Reactive power L2",
			"Reactive power L3",
			"Reactive power total",
			"Power factor L1",
			"Power factor L2",
			"Power factor L3",
			"Power factor total",
			"Direct energy",
			"Reverse energy",
			"Direct energy tariff 1",
			"Direct energy tariff 2",
			"Direct energy tariff 3",
			"Direct energy tariff 4",
			"Reverse energy tariff 1",
			"Reverse energy tariff 2",
			"Reverse energy tariff 3",
			"Reverse energy tariff 4"});
			this.itemMF4T.Location = new System.Drawing.Point(269, 12);
			this.itemMF4T.Name = "itemMF4T";
			this.itemMF4T.Size = new System.Drawing.Size(157, 21);
			this.itemMF4T.TabIndex = 9;
			// 
			// meterNumber1
			// 
			this.meterNumber1.Location = new System.Drawing.Point(94, 12);
			this.meterNumber1.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.meterNumber1.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.meterNumber1.Name = "meterNumber1";
			this.meterNumber1.Size = new System.Drawing.Size(90, 20);
			this.meterNumber1.TabIndex = 8;
			this.meterNumber1.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// broadcast1
			// 
			this.broadcast1.AutoSize = true;
			this.broadcast1.Location = new System.Drawing.Point(190, 14);
			this.broadcast1.Name = "broadcast1";
			this.broadcast1.Size = new System.Drawing.Size(197, 17);
			this.broadcast1.TabIndex = 2;
			this.broadcast1.Text = "Broadcast (only use with one meter!)";
			this.broadcast1.UseVisualStyleBackColor = true;
			this.broadcast1.CheckedChanged += new System.EventHandler(this.broadcast1_CheckedChanged);
			// 
			// logbox1
			// 
			this.logbox1.FormattingEnabled = true;
			this.logbox1.Location = new System.Drawing.Point(18, 72);
			this.logbox1.Name = "logbox1";
			this.logbox1.Size = new System.Drawing.Size(408, 121);
			this.logbox1.TabIndex = 6;
			// 
			// autoReadTime1
			// 
			this.autoReadTime1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.autoReadTime1.Enabled = false;
			this.autoReadTime1.FormattingEnabled = true;
			this.autoReadTime1.Items.AddRange(new object[] {
			"second",
			"5 seconds",
			"15 seconds",
			"30 seconds",
			"minute",
			"5 minutes",
			"15 minutes",
			"30 minutes",
			"hour"});
			this.autoReadTime1.Location = new System.Drawing.Point(172, 40);
			this.autoReadTime1.Name = "autoReadTime1";
			this.autoReadTime1.Size = new System.Drawing.Size(80, 21);
			this.autoReadTime1.TabIndex = 4;
			this.autoReadTime1.SelectedIndexChanged += new System.EventHandler(this.autoReadTime1_SelectedIndexChanged);
			// 
			// autoRead1
			// 
			this.autoRead1.AutoSize = true;
			this.autoRead1.Location = new System.Drawing.Point(18, 42);
			this.autoRead1.Name = "autoRead1";
			this.autoRead1.Size = new System.Drawing.Size(148, 17);
			this.autoRead1.TabIndex = 3;
			this.autoRead1.Text = "Read automatically every ";
			this.autoRead1.UseVisualStyleBackColor = true;
			this.autoRead1.CheckedChanged += new System.EventHandler(this.autoRead1_CheckedChanged);
			// 
			// lblMeternum1
			// 
			this.lblMeternum1.AutoSize = true;
			this.lblMeternum1.Location = new System.Drawing.Point(15, 15);
			this.lblMeternum1.Name = "lblMeternum1";
			this.lblMeternum1.Size = new System.Drawing.Size(72, 13);
			this.lblMeternum1.TabIndex = 1;
			this.lblMeternum1.Text = "Meter number";
			// 
			// ReadMeter1
			// 
			this.ReadMeter1.Location = new System.Drawing.Point(329, 35);
			this.ReadMeter1.Name = "ReadMeter1";
			this.ReadMeter1.Size = new System.Drawing.Size(97, 29);
			this.ReadMeter1.TabIndex = 5;
			this.ReadMeter1.Text = "Read meter";
			this.ReadMeter1.UseVisualStyleBackColor = true;
			this.ReadMeter1.Click += new System.EventHandler(this.ReadMeter1_Click);
			// 
			// changeAddress
			// 
			this.changeAddress.Controls.Add(this.changeMeterNumber2);
			this.changeAddress.Controls.Add(this.meterNumber2);
			this.changeAddress.Controls.Add(this.ChangeAddress2);
			this.changeAddress.Controls.Add(this.lblChange2);
			this.changeAddress.Controls.Add(this.logbox2);
			this.changeAddress.Controls.Add(this.broadcast2);
			this.changeAddress.Controls.Add(this.lblMeternum2);
			this.changeAddress.Controls.Add(this.autoIncr2);
			this.changeAddress.Location = new System.Drawing.Point(4, 22);
			this.changeAddress.Name = "changeAddress";
			this.changeAddress.Padding = new System.Windows.Forms.Padding(3);
			this.changeAddress.Size = new System.Drawing.Size(442, 214);
			this.changeAddress.TabIndex = 1;
			this.changeAddress.Text = "Change meter address";
			this.changeAddress.UseVisualStyleBackColor = true;
			// 
			// changeMeterNumber2
			// 
			this.changeMeterNumber2.Location = new System.Drawing.Point(142, 40);
			this.changeMeterNumber2.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.changeMeterNumber2.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.changeMeterNumber2.Name = "changeMeterNumber2";
			this.changeMeterNumber2.Size = new System.Drawing.Size(90, 20);
			this.changeMeterNumber2.TabIndex = 14;
			this.changeMeterNumber2.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.changeMeterNumber2.ValueChanged += new System.EventHandler(this.changeMeterNumber2_ValueChanged);
			// 
			// meterNumber2
			// 
			this.meterNumber2.Location = new System.Drawing.Point(94, 12);
			this.meterNumber2.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.meterNumber2.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.meterNumber2.Name = "meterNumber2";
			this.meterNumber2.Size = new System.Drawing.Size(90, 20);
			this.meterNumber2.TabIndex = 13;
			this.meterNumber2.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// ChangeAddress2
			// 
			this.ChangeAddress2.Location = new System.Drawing.Point(329, 35);
			this.ChangeAddress2.Name = "ChangeAddress2";
			this.ChangeAddress2.Size = new System.Drawing.Size(97, 29);
			this.ChangeAddress2.TabIndex = 4;
			this.ChangeAddress2.Text = "Change address";
			this.ChangeAddress2.UseVisualStyleBackColor = true;
			this.ChangeAddress2.Click += new System.EventHandler(this.ChangeAddress2_Click);
			// 
			// lblChange2
			// 
			this.lblChange2.AutoSize = true;
			this.lblChange2.Location = new System.Drawing.Point(15, 43);
			this.lblChange2.Name = "lblChange2";
			this.lblChange2.Size = new System.Drawing.Size(120, 13);
			this.lblChange2.TabIndex = 12;
			this.lblChange2.Text = "Change meternumber to";
			// 
			// logbox2
			// 
			this.logbox2.FormattingEnabled = true;
			this.logbox2.Location = new System.Drawing.Point(18, 72);
			this.logbox2.Name = "logbox2";
			this.logbox2.Size = new System.Drawing.Size(408, 121);
			this.logbox2.TabIndex = 5;
			// 
			// broadcast2
			// 
			this.broadcast2.AutoSize = true;
			this.broadcast2.Location = new System.Drawing.Point(190, 14);
			this.broadcast2.Name = "broadcast2";
			this.broadcast2.Size = new System.Drawing.Size(197, 17);
			this.broadcast2.TabIndex = 2;
			this.broadcast2.Text = "Broadcast (only use with one meter!)";
			this.broadcast2.UseVisualStyleBackColor = true;
			this.broadcast2.CheckedChanged += new System.EventHandler(this.broadcast2_CheckedChanged);
			// 
			// lblMeternum2
			// 
			this.lblMeternum2.AutoSize = true;
			this.lblMeternum2.Location = new System.Drawing.Point(15, 15);
			this.lblMeternum2.Name = "lblMeternum2";
			this.lblMeternum2.Size = new System.Drawing.Size(72, 13);
			this.lblMeternum2.TabIndex = 3;
			this.lblMeternum2.Text = "Meter number";
			// 
			// autoIncr2
			// 
			this.autoIncr2.AutoSize = true;
			this.autoIncr2.Location = new System.Drawing.Point(238, 43);
			this.autoIncr2.Name = "autoIncr2";
			this.autoIncr2.Size = new System.Drawing.Size(94, 17);
			this.autoIncr2.TabIndex = 15;
			this.autoIncr2.Text = "Autoincrement";
			this.autoIncr2.UseVisualStyleBackColor = true;
			// 
			// changeBaud
			// 
			this.changeBaud.Controls.Add(this.meterNumber3);
			this.changeBaud.Controls.Add(this.ChangeBaud3);
			this.changeBaud.Controls.Add(this.lblBaud3);
			this.changeBaud.Controls.Add(this.logbox3);
			this.changeBaud.Controls.Add(this.baudrate3);
			this.changeBaud.Controls.Add(this.broadcast3);
			this.changeBaud.Controls.Add(this.lblMeternum3);
			this.changeBaud.Controls.Add(this.autoUpdate3);
			this.changeBaud.Location = new System.Drawing.Point(4, 22);
			this.changeBaud.Name = "changeBaud";
			this.changeBaud.Size = new System.Drawing.Size(442, 214);
			this.changeBaud.TabIndex = 3;
			this.changeBaud.Text = "Change Baudrate";
			this.changeBaud.UseVisualStyleBackColor = true;
			// 
			// meterNumber3
			// 
			this.meterNumber3.Location = new System.Drawing.Point(94, 12);
			this.meterNumber3.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.meterNumber3.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.meterNumber3.Name = "meterNumber3";
			this.meterNumber3.Size = new System.Drawing.Size(90, 20);
			this.meterNumber3.TabIndex = 12;
			this.meterNumber3.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// ChangeBaud3
			// 
			this.ChangeBaud3.Location = new System.Drawing.Point(329, 35);
			this.ChangeBaud3.Name = "ChangeBaud3";
			this.ChangeBaud3.Size = new System.Drawing.Size(97, 29);
			this.ChangeBaud3.TabIndex = 4;
			this.ChangeBaud3.Text = "Change baudrate";
			this.ChangeBaud3.UseVisualStyleBackColor = true;
			this.ChangeBaud3.Click += new System.EventHandler(this.ChangeBaud3_Click);
			// 
			// lblBaud3
			// 
			this.lblBaud3.AutoSize = true;
			this.lblBaud3.Location = new System.Drawing.Point(15, 43);
			this.lblBaud3.Name = "lblBaud3";
			this.lblBaud3.Size = new System.Drawing.Size(101, 13);
			this.lblBaud3.TabIndex = 11;
			this.lblBaud3.Text = "Change baudrate to";
			// 
			// logbox3
			// 
			this.logbox3.FormattingEnabled = true;
			this.logbox3.Location = new System.Drawing.Point(18, 72);
			this.logbox3.Name = "logbox3";
			this.logbox3.Size = new System.Drawing.Size(408, 121);
			this.logbox3.TabIndex = 5;
			// 
			// baudrate3
			// 
			this.baudrate3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.baudrate3.FormattingEnabled = true;
			this.baudrate3.Items.AddRange(new object[] {
			"1200 (Default)",
			"2400",
			"4800",
			"9600 (Not advised)"});
			this.baudrate3.Location = new System.Drawing.Point(117, 40);
			this.baudrate3.Name = "baudrate3";
			this.baudrate3.Size = new System.Drawing.Size(115, 21);
			this.baudrate3.TabIndex = 3;
			// 
			// broadcast3
			// 
			this.broadcast3.AutoSize = true;
			this.broadcast3.Location = new System.Drawing.Point(190, 14);
			this.broadcast3.Name = "broadcast3";
			this.broadcast3.Size = new System.Drawing.Size(74, 17);
			this.broadcast3.TabIndex = 2;
			this.broadcast3.Text = "Broadcast";
			this.broadcast3.UseVisualStyleBackColor = true;
			this.broadcast3.CheckedChanged += new System.EventHandler(this.broadcast3_CheckedChanged);
			// 
			// lblMeternum3
			// 
			this.lblMeternum3.AutoSize = true;
			this.lblMeternum3.Location = new System.Drawing.Point(15, 15);
			this.lblMeternum3.Name = "lblMeternum3";
			this.lblMeternum3.Size = new System.Drawing.Size(72, 13);
			this.lblMeternum3.TabIndex = 6;
			this.lblMeternum3.Text = "Meter number";
			// 
			// autoUpdate3
			// 
			this.autoUpdate3.AutoSize = true;
			this.autoUpdate3.Location = new System.Drawing.Point(238, 43);
			this.autoUpdate3.Name = "autoUpdate3";
			this.autoUpdate3.Size = new System.Drawing.Size(81, 17);
			this.autoUpdate3.TabIndex = 16;
			this.autoUpdate3.Text = "Autoupdate";
			this.autoUpdate3.UseVisualStyleBackColor = true;
			// 
			// tabMF4T
			// 
			this.tabMF4T.Controls.Add(this.tariffPanel);
			this.tabMF4T.Controls.Add(this.clockPanel);
			this.tabMF4T.Controls.Add(this.meterNumber4);
			this.tabMF4T.Controls.Add(this.lblMeternum4);
			this.tabMF4T.Location = new System.Drawing.Point(4, 22);
			this.tabMF4T.Name = "tabMF4T";
			this.tabMF4T.Padding = new System.Windows.Forms.Padding(3);
			this.tabMF4T.Size = new System.Drawing.Size(442, 214);
			this.tabMF4T.TabIndex = 4;
			this.tabMF4T.Text = "MF4T extra";
			this.tabMF4T.UseVisualStyleBackColor = true;
			// 
			// tariffPanel
			// 
			this.tariffPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tariffPanel.Controls.Add(this.tariffGrid);
			this.tariffPanel.Controls.Add(this.writeTariff4);
			this.tariffPanel.Controls.Add(this.readTariff4);
			this.tariffPanel.Controls.Add(this.lblTariff4);
			this.tariffPanel.Location = new System.Drawing.Point(6, 107);
			this.tariffPanel.Name = "tariffPanel";
			this.tariffPanel.Size = new System.Drawing.Size(430, 101);
			this.tariffPanel.TabIndex = 11;
			// 
			// tariffGrid
			// 
			this.tariffGrid.AllowUserToAddRows = false;
			this.tariffGrid.AllowUserToDeleteRows = false;
			this.tariffGrid.AllowUserToResizeColumns = false;
			this.tariffGrid.AllowUserToResizeRows = false;
			this.tariffGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.tariffGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Description,
			this.Time,
			this.Tariff});
			this.tariffGrid.Location = new System.Drawing.Point(12, 26);
			this.tariffGrid.Name = "tariffGrid";
			this.tariffGrid.RowHeadersVisible = false;
			this.tariffGrid.Size = new System.Drawing.Size(246, 70);
			this.tariffGrid.TabIndex = 15;
			this.tariffGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.tariffGrid_CellValidating);
			// 
			// Description
			// 
			this.Description.HeaderText = "Description";
			this.Description.Name = "Description";
			this.Description.ReadOnly = true;
			this.Description.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Description.Width = 70;
			// 
			// Time
			// 
			dataGridViewCellStyle1.Format = "00:00";
			dataGridViewCellStyle1.NullValue = null;
			this.Time.DefaultCellStyle = dataGridViewCellStyle1;
			this.Time.HeaderText = "Time";
			this.Time.Name = "Time";
			this.Time.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Time.Width = 70;
			// 
			// Tariff
			// 
			dataGridViewCellStyle2.Format = "0";
			this.Tariff.DefaultCellStyle = dataGridViewCellStyle2;
			this.Tariff.HeaderText = "Tariff";
			this.Tariff.Name = "Tariff";
			this.Tariff.Width = 50;
			// 
			// writeTariff4
			// 
			this.writeTariff4.Location = new System.Drawing.Point(264, 61);
			this.writeTariff4.Name = "writeTariff4";
			this.writeTariff4.Size = new System.Drawing.Size(163, 29);
			this.writeTariff4.TabIndex = 13;
			this.writeTariff4.Text = "Write tariffs to the meter";
			this.writeTariff4.UseVisualStyleBackColor = true;
			this.writeTariff4.Click += new System.EventHandler(this.writeTariff4_Click);
			// 
			// readTariff4
			// 
			this.readTariff4.Location = new System.Drawing.Point(264, 26);
			this.readTariff4.Name = "readTariff4";
			this.readTariff4.Size = new System.Drawing.Size(163, 29);
			this.readTariff4.TabIndex = 13;
			this.readTariff4.Text = "Read tariffs from the meter";
			this.readTariff4.UseVisualStyleBackColor = true;
			this.readTariff4.Click += new System.EventHandler(this.readTariff4_Click);
			// 
			// lblTariff4
			// 
			this.lblTariff4.AutoSize = true;
			this.lblTariff4.Location = new System.Drawing.Point(9, 10);
			this.lblTariff4.Name = "lblTariff4";
			this.lblTariff4.Size = new System.Drawing.Size(36, 13);
			this.lblTariff4.TabIndex = 13;
			this.lblTariff4.Text = "Tariffs";
			// 
			// clockPanel
			// 
			this.clockPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.clockPanel.Controls.Add(this.lblClock4);
			this.clockPanel.Controls.Add(this.datetime4);
			this.clockPanel.Controls.Add(this.displayPCTime4);
			this.clockPanel.Controls.Add(this.readTime4);
			this.clockPanel.Controls.Add(this.writeTime4);
			this.clockPanel.Location = new System.Drawing.Point(6, 38);
			this.clockPanel.Name = "clockPanel";
			this.clockPanel.Size = new System.Drawing.Size(430, 63);
			this.clockPanel.TabIndex = 10;
			// 
			// lblClock4
			// 
			this.lblClock4.AutoSize = true;
			this.lblClock4.Location = new System.Drawing.Point(9, 11);
			this.lblClock4.Name = "lblClock4";
			this.lblClock4.Size = new System.Drawing.Size(71, 13);
			this.lblClock4.TabIndex = 12;
			this.lblClock4.Text = "Internal clock";
			// 
			// datetime4
			// 
			this.datetime4.CustomFormat = "HH:mm:ss dd-MM-yyyy";
			this.datetime4.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.datetime4.Location = new System.Drawing.Point(94, 5);
			this.datetime4.Name = "datetime4";
			this.datetime4.Size = new System.Drawing.Size(164, 20);
			this.datetime4.TabIndex = 3;
			// 
			// displayPCTime4
			// 
			this.displayPCTime4.Location = new System.Drawing.Point(94, 31);
			this.displayPCTime4.Name = "displayPCTime4";
			this.displayPCTime4.Size = new System.Drawing.Size(164, 29);
			this.displayPCTime4.TabIndex = 0;
			this.displayPCTime4.Text = "Display computer time";
			this.displayPCTime4.UseVisualStyleBackColor = true;
			this.displayPCTime4.Click += new System.EventHandler(this.displayPCTime4_Click);
			// 
			// readTime4
			// 
			this.readTime4.Location = new System.Drawing.Point(264, 3);
			this.readTime4.Name = "readTime4";
			this.readTime4.Size = new System.Drawing.Size(163, 29);
			this.readTime4.TabIndex = 1;
			this.readTime4.Text = "Read time from the meter";
			this.readTime4.UseVisualStyleBackColor = true;
			this.readTime4.Click += new System.EventHandler(this.readTime4_Click);
			// 
			// writeTime4
			// 
			this.writeTime4.Location = new System.Drawing.Point(264, 31);
			this.writeTime4.Name = "writeTime4";
			this.writeTime4.Size = new System.Drawing.Size(163, 29);
			this.writeTime4.TabIndex = 2;
			this.writeTime4.Text = "Write time to the meter";
			this.writeTime4.UseVisualStyleBackColor = true;
			this.writeTime4.Click += new System.EventHandler(this.writeTime4_Click);
			// 
			// meterNumber4
			// 
			this.meterNumber4.Location = new System.Drawing.Point(94, 12);
			this.meterNumber4.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.meterNumber4.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.meterNumber4.Name = "meterNumber4";
			this.meterNumber4.Size = new System.Drawing.Size(90, 20);
			this.meterNumber4.TabIndex = 9;
			this.meterNumber4.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// lblMeternum4
			// 
			this.lblMeternum4.AutoSize = true;
			this.lblMeternum4.Location = new System.Drawing.Point(15, 15);
			this.lblMeternum4.Name = "lblMeternum4";
			this.lblMeternum4.Size = new System.Drawing.Size(72, 13);
			this.lblMeternum4.TabIndex = 4;
			this.lblMeternum4.Text = "Meter number";
			// 
			// scanBus
			// 
			this.scanBus.Controls.Add(this.scanaddr4);
			this.scanBus.Controls.Add(this.scanBar4);
			this.scanBus.Controls.Add(this.StartStopScan4);
			this.scanBus.Controls.Add(this.logbox4);
			this.scanBus.Location = new System.Drawing.Point(4, 22);
			this.scanBus.Name = "scanBus";
			this.scanBus.Size = new System.Drawing.Size(442, 214);
			this.scanBus.TabIndex = 2;
			this.scanBus.Text = "Scan bus";
			this.scanBus.UseVisualStyleBackColor = true;
			// 
			// scanaddr4
			// 
			this.scanaddr4.AutoSize = true;
			this.scanaddr4.Location = new System.Drawing.Point(126, 18);
			this.scanaddr4.Name = "scanaddr4";
			this.scanaddr4.Size = new System.Drawing.Size(94, 17);
			this.scanaddr4.TabIndex = 4;
			this.scanaddr4.Text = "Scan adress 0";
			this.scanaddr4.UseVisualStyleBackColor = true;
			// 
			// scanBar4
			// 
			this.scanBar4.Location = new System.Drawing.Point(241, 11);
			this.scanBar4.Maximum = 255;
			this.scanBar4.Name = "scanBar4";
			this.scanBar4.Size = new System.Drawing.Size(184, 29);
			this.scanBar4.TabIndex = 3;
			// 
			// StartStopScan4
			// 
			this.StartStopScan4.Location = new System.Drawing.Point(18, 11);
			this.StartStopScan4.Name = "StartStopScan4";
			this.StartStopScan4.Size = new System.Drawing.Size(87, 29);
			this.StartStopScan4.TabIndex = 1;
			this.StartStopScan4.Text = "Start scan";
			this.StartStopScan4.UseVisualStyleBackColor = true;
			this.StartStopScan4.Click += new System.EventHandler(this.StartStopScan4_Click);
			// 
			// logbox4
			// 
			this.logbox4.FormattingEnabled = true;
			this.logbox4.Location = new System.Drawing.Point(18, 46);
			this.logbox4.Name = "logbox4";
			this.logbox4.Size = new System.Drawing.Size(408, 147);
			this.logbox4.TabIndex = 2;
			// 
			// comPort
			// 
			this.comPort.DisplayMember = "COM1";
			this.comPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comPort.FormattingEnabled = true;
			this.comPort.Location = new System.Drawing.Point(76, 21);
			this.comPort.Name = "comPort";
			this.comPort.Size = new System.Drawing.Size(70, 21);
			this.comPort.TabIndex = 1;
			this.comPort.SelectedIndexChanged += new System.EventHandler(this.comPort_SelectedIndexChanged);
			this.comPort.DropDown += new System.EventHandler(this.comPort_DropDown);
			// 
			// baudRate
			// 
			this.baudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.baudRate.FormattingEnabled = true;
			this.baudRate.Items.AddRange(new object[] {
			"1200 (Def.)",
			"2400",
			"4800",
			"9600"});
			this.baudRate.Location = new System.Drawing.Point(152, 21);
			this.baudRate.Name = "baudRate";
			this.baudRate.Size = new System.Drawing.Size(80, 21);
			this.baudRate.TabIndex = 2;
			this.baudRate.SelectedIndexChanged += new System.EventHandler(this.baudRate_SelectedIndexChanged);
			// 
			// debugBox
			// 
			this.debugBox.FormattingEnabled = true;
			this.debugBox.Location = new System.Drawing.Point(10, 300);
			this.debugBox.Name = "debugBox";
			this.debugBox.Size = new System.Drawing.Size(450, 147);
			this.debugBox.TabIndex = 0;
			this.debugBox.TabStop = false;
			// 
			// showHideDebug
			// 
			this.showHideDebug.Location = new System.Drawing.Point(408, 5);
			this.showHideDebug.Name = "showHideDebug";
			this.showHideDebug.Size = new System.Drawing.Size(52, 37);
			this.showHideDebug.TabIndex = 4;
			this.showHideDebug.Text = "Show debug";
			this.showHideDebug.UseVisualStyleBackColor = true;
			this.showHideDebug.Click += new System.EventHandler(this.showHideDebug_Click);
			// 
			// lblComport
			// 
			this.lblComport.AutoSize = true;
			this.lblComport.Location = new System.Drawing.Point(73, 5);
			this.lblComport.Name = "lblComport";
			this.lblComport.Size = new System.Drawing.Size(46, 13);
			this.lblComport.TabIndex = 7;
			this.lblComport.Text = "Comport";
			// 
			// lblBaud
			// 
			this.lblBaud.AutoSize = true;
			this.lblBaud.Location = new System.Drawing.Point(149, 5);
			this.lblBaud.Name = "lblBaud";
			this.lblBaud.Size = new System.Drawing.Size(50, 13);
			this.lblBaud.TabIndex = 8;
			this.lblBaud.Text = "Baudrate";
			// 
			// serialPort
			// 
			this.serialPort.BaudRate = 1200;
			this.serialPort.Parity = System.IO.Ports.Parity.Even;
			this.serialPort.ReadTimeout = 800;
			this.serialPort.WriteTimeout = 300;
			// 
			// readTime
			// 
			this.readTime.Interval = 1000;
			this.readTime.Tick += new System.EventHandler(this.readTime_Tick);
			// 
			// clearLogs
			// 
			this.clearLogs.Location = new System.Drawing.Point(350, 5);
			this.clearLogs.Name = "clearLogs";
			this.clearLogs.Size = new System.Drawing.Size(52, 37);
			this.clearLogs.TabIndex = 9;
			this.clearLogs.Text = "Clear logs";
			this.clearLogs.UseVisualStyleBackColor = true;
			this.clearLogs.Click += new System.EventHandler(this.clearLogs_Click);
			// 
			// lblVersion
			// 
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new System.Drawing.Point(235, 5);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(57, 13);
			this.lblVersion.TabIndex = 10;
			this.lblVersion.Text = "Meter type";
			// 
			// meterVersion
			// 
			this.meterVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.meterVersion.FormattingEnabled = true;
			this.meterVersion.Items.AddRange(new object[] {
			"PRO75/1250D",
			"PRO1250 MF1T",
			"PRO1250 MF4T",
			"PRO75/1250 Old"});
			this.meterVersion.Location = new System.Drawing.Point(238, 21);
			this.meterVersion.Name = "meterVersion";
			this.meterVersion.Size = new System.Drawing.Size(106, 21);
			this.meterVersion.TabIndex = 11;
			this.meterVersion.SelectedIndexChanged += new System.EventHandler(this.meterVersion_SelectedIndexChanged);
			// 
			// sendRawCommand
			// 
			this.sendRawCommand.Location = new System.Drawing.Point(360, 453);
			this.sendRawCommand.Name = "sendRawCommand";
			this.sendRawCommand.Size = new System.Drawing.Size(47, 33);
			this.sendRawCommand.TabIndex = 12;
			this.sendRawCommand.Text = "Send";
			this.sendRawCommand.UseVisualStyleBackColor = true;
			this.sendRawCommand.Click += new System.EventHandler(this.sendRawCommand_Click);
			// 
			// rawHEXInput
			// 
			this.rawHEXInput.Location = new System.Drawing.Point(14, 465);
			this.rawHEXInput.Name = "rawHEXInput";
			this.rawHEXInput.Size = new System.Drawing.Size(252, 20);
			this.rawHEXInput.TabIndex = 13;
			this.rawHEXInput.TextChanged += new System.EventHandler(this.rawHEXInput_TextChanged);
			this.rawHEXInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.rawHEXInput_KeyPress);
			// 
			// rawChecksum
			// 
			this.rawChecksum.AutoSize = true;
			this.rawChecksum.Checked = true;
			this.rawChecksum.CheckState = System.Windows.Forms.CheckState.Checked;
			this.rawChecksum.Location = new System.Drawing.Point(272, 455);
			this.rawChecksum.Name = "rawChecksum";
			this.rawChecksum.Size = new System.Drawing.Size(82, 30);
			this.rawChecksum.TabIndex = 14;
			this.rawChecksum.Text = "Add CRC16\r\nchecksum";
			this.rawChecksum.UseVisualStyleBackColor = true;
			// 
			// lblRaw
			// 
			this.lblRaw.AutoSize = true;
			this.lblRaw.Location = new System.Drawing.Point(12, 449);
			this.lblRaw.Name = "lblRaw";
			this.lblRaw.Size = new System.Drawing.Size(207, 13);
			this.lblRaw.TabIndex = 15;
			this.lblRaw.Text = "Send raw command   -    input HEX values";
			// 
			// extra
			// 
			this.extra.Location = new System.Drawing.Point(406, 453);
			this.extra.Name = "extra";
			this.extra.Size = new System.Drawing.Size(54, 33);
			this.extra.TabIndex = 16;
			this.extra.Text = "Extra >";
			this.extra.UseVisualStyleBackColor = true;
			this.extra.Click += new System.EventHandler(this.extra_Click);
			// 
			// modbusSelector
			// 
			this.modbusSelector.DisplayMember = "COM1";
			this.modbusSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.modbusSelector.FormattingEnabled = true;
			this.modbusSelector.Items.AddRange(new object[] {
			"RTU",
			"TCP"});
			this.modbusSelector.Location = new System.Drawing.Point(10, 21);
			this.modbusSelector.Name = "modbusSelector";
			this.modbusSelector.Size = new System.Drawing.Size(60, 21);
			this.modbusSelector.TabIndex = 17;
			this.modbusSelector.SelectedIndexChanged += new System.EventHandler(this.modbusSelector_SelectedIndexChanged);
			// 
			// lblModbus
			// 
			this.lblModbus.AutoSize = true;
			this.lblModbus.Location = new System.Drawing.Point(7, 5);
			this.lblModbus.Name = "lblModbus";
			this.lblModbus.Size = new System.Drawing.Size(54, 13);
			this.lblModbus.TabIndex = 18;
			this.lblModbus.Text = "MODBUS";
			// 
			// lblHost
			// 
			this.lblHost.AutoSize = true;
			this.lblHost.Location = new System.Drawing.Point(73, 5);
			this.lblHost.Name = "lblHost";
			this.lblHost.Size = new System.Drawing.Size(53, 13);
			this.lblHost.TabIndex = 19;
			this.lblHost.Text = "TCP Host";
			// 
			// lblPort
			// 
			this.lblPort.AutoSize = true;
			this.lblPort.Location = new System.Drawing.Point(179, 5);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(50, 13);
			this.lblPort.TabIndex = 20;
			this.lblPort.Text = "TCP Port";
			// 
			// portNum
			// 
			this.portNum.Location = new System.Drawing.Point(182, 22);
			this.portNum.Name = "portNum";
			this.portNum.Size = new System.Drawing.Size(49, 20);
			this.portNum.TabIndex = 21;
			this.portNum.Text = "502";
			// 
			// hostName
			// 
			this.hostName.Location = new System.Drawing.Point(76, 22);
			this.hostName.Name = "hostName";
			this.hostName.Size = new System.Drawing.Size(100, 20);
			this.hostName.TabIndex = 22;
			this.hostName.Text = "192.168.127.254";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(470, 300);
			this.Controls.Add(this.hostName);
			this.Controls.Add(this.portNum);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.lblHost);
			this.Controls.Add(this.lblModbus);
			this.Controls.Add(this.modbusSelector);
			this.Controls.Add(this.extra);
			this.Controls.Add(this.lblRaw);
			this.Controls.Add(this.rawChecksum);
			this.Controls.Add(this.rawHEXInput);
			this.Controls.Add(this.sendRawCommand);
			this.Controls.Add(this.meterVersion);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.clearLogs);
			this.Controls.Add(this.lblBaud);
			this.Controls.Add(this.lblComport);
			this.Controls.Add(this.showHideDebug);
			this.Controls.Add(this.debugBox);
			this.Controls.Add(this.baudRate);
			this.Controls.Add(this.comPort);
			this.Controls.Add(this.tabs);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.Text = "Lorvara MODBUS testsoftware";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.tabs.ResumeLayout(false);
			this.readMeter.ResumeLayout(false);
			this.readMeter.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber1)).EndInit();
			this.changeAddress.ResumeLayout(false);
			this.changeAddress.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.changeMeterNumber2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber2)).EndInit();
			this.changeBaud.ResumeLayout(false);
			this.changeBaud.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber3)).EndInit();
			this.tabMF4T.ResumeLayout(false);
			this.tabMF4T.PerformLayout();
			this.tariffPanel.ResumeLayout(false);
			this.tariffPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tariffGrid)).EndInit();
			this.clockPanel.ResumeLayout(false);
			this.clockPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.meterNumber4)).EndInit();
			this.scanBus.ResumeLayout(false);
			this.scanBus.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		void Form1_Load(object sender, EventArgs e)
		{
			// Fills the port list once here; comPort_DropDown keeps it current afterwards.
			comPort.Items.AddRange(SerialPort.GetPortNames());
			// With no serial port present, TCP is selected. Setting SelectedIndex fires
			// modbusSelector_SelectedIndexChanged, which shows the matching host or port fields.
			if (comPort.Items.Count == 0)
			modbusSelector.SelectedIndex = 1;
			else
			{
			    modbusSelector.SelectedIndex = 0;
				comPort.SelectedIndex = 0;
			}
			baudRate.SelectedIndex = 0;
			// Selecting index 0 fires meterVersion_SelectedIndexChanged, which hides the MF4T and
			// scan tabs and the item combo boxes.
			meterVersion.SelectedIndex = 0;
			autoReadTime1.SelectedIndex = 0;
			itemMF1T.SelectedIndex = 0;
			itemMF4T.SelectedIndex = 0;
            // Ten switch-point rows, numbered 1 to 10 in the read-only Description column, with
            // time "0" and tariff "1". readTariff4_Click and writeTariff4_Click rely on exactly
            // these 10 rows.
            for (int loop = 1; loop <= 10; loop++)
            {
				tariffGrid.Rows.Add(loop, "0", "1");
			}
		}
		void showHideDebug_Click(object sender, EventArgs e)
		{
			// 192 pixels is enough to show the debug list (from y 300, 147 high) and the
			// raw-command row below it; a height above 400 means they are already shown.
			if (this.Height > 400)
			{
				this.Height -= 192;
				showHideDebug.Text = "Show debug";
			}
			else
			{
				this.Height += 192;
				showHideDebug.Text = "Hide debug";
			}
		}
		
		void broadcast1_CheckedChanged(object sender, EventArgs e)
		{
			// Broadcast sends to address 0, so the address box is disabled while it is checked.
			meterNumber1.Enabled = !broadcast1.Checked;
		}
		void broadcast2_CheckedChanged(object sender, EventArgs e)
		{
			meterNumber2.Enabled = !broadcast2.Checked;
		}
		void broadcast3_CheckedChanged(object sender, EventArgs e)
		{
			meterNumber3.Enabled = !broadcast3.Checked;
		}
		
		void autoRead1_CheckedChanged(object sender, EventArgs e)
		{
			// In auto mode the button becomes a start/stop toggle (see ReadMeter1_Click), and the
			// interval combo becomes editable.
			if (autoRead1.Checked)
			{
				autoReadTime1.Enabled = true;
			    ReadMeter1.Text = "Start reading";
			}
			else
			{
				autoReadTime1.Enabled = false;
			    ReadMeter1.Text = "Read meter";
			}
		}
		void comPort_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only the name is stored; the port is opened later, in OpenPort.
			serialPort.PortName = comPort.Text;
		}
		
		void autoReadTime1_SelectedIndexChanged(object sender, EventArgs e)
		{
			int interval = 0;
			// Turns the chosen entry into seconds and then milliseconds; for example, index 5 ("5
			// minutes") gives 300 s, so Interval is 300000.
			switch (autoReadTime1.SelectedIndex)
			{
				case 0 : interval = 1;break;
				case 1 : interval = 5;break;
				case 2 : interval = 15;break;
				case 3 : interval = 30;break;
				case 4 : interval = 60;break;
				case 5 : interval = 60*5;break;
				case 6 : interval = 60*15;break;
				case 7 : interval = 60*30;break;
				case 8 : interval = 60*60;break;
			}
			readTime.Interval = interval*1000;
		}

        /// <summary>
        /// Opens the link chosen in modbusSelector and locks the UI for the duration of the call.
        /// It returns false after showing a warning if the link cannot be opened; callers must then
        /// not call ClosePort. On success the caller owns the link until it calls ClosePort.
        /// </summary>
        private Boolean OpenPort()
        {
            if (modbusSelector.SelectedIndex == 0)
            {
                try
			    {
				    serialPort.Open();
			    }
			    catch(Exception)
			    {
                    MessageBox.Show("The selected serial port cannot be opened", "Serial port error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				    return false;
                }
                // While the serial port is open, port, baud rate and meter type are locked so that
                // no setting changes under a running exchange.
                comPort.Enabled = false;
			    baudRate.Enabled = false;
			    meterVersion.Enabled = false;
            }
            else
            {
                try
                {
                    // Refuses to replace a client that is still connected; the exception lands in
                    // the catch below and shows the same warning.
                    if (modbusTCP != null && modbusTCP.Connected)
                        throw new InvalidOperationException("The TCP connection is in use");
                    modbusTCP = new TcpClient();
                    modbusTCP.ReceiveBufferSize = 256;
                    modbusTCP.SendBufferSize = 256;
	                modbusTCP.ReceiveTimeout = 1000;
	                modbusTCP.SendTimeout = 1000;
		            // A non-numeric port text makes int.Parse throw, which is also reported by the
		            // catch below.
		            modbusTCP.Connect(hostName.Text, int.Parse(portNum.Text));
                    modbusTCP.GetStream().WriteTimeout = 1000;
                    modbusTCP.GetStream().ReadTimeout = 1000;
                }
                catch(Exception)
			    {
                    MessageBox.Show("The selected TCP host/port cannot be opened", "TCP error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            // Every tab except the one in use is disabled, so no other tab can start a second
            // exchange on the open link.
            for (int i = 0; i < tabs.TabCount; i++)
				if (tabs.SelectedIndex != i)
					tabs.TabPages[i].Enabled = false;
            modbusSelector.Enabled = false;
            return true;
        }

        /// <summary>
        /// Undoes OpenPort: it closes whichever link is selected and re-enables the tabs and the
        /// selector.
        /// </summary>
        private void ClosePort()
        {
            if (modbusSelector.SelectedIndex == 0)
            {
                serialPort.Close();
                comPort.Enabled = true;
			    baudRate.Enabled = true;
			    meterVersion.Enabled = true;
            }
            else
            {
                if (modbusTCP.Connected)
				modbusTCP.Close();
            }
            for (int i = 0; i < tabs.TabCount; i++)
				tabs.TabPages[i].Enabled = true;
            modbusSelector.Enabled = true;
        }

        /// <summary>
        /// The Modbus TCP transaction ID. sendMessage increments it before each request, so the
        /// first request carries 1, and as a ushort it wraps from 65535 to 0. receiveMessage
        /// accepts only an answer that carries the current value.
        /// </summary>
        protected ushort tcptransaction = 0;

        /// <summary>
        /// Sends length bytes starting at message (address, function, data). Over TCP it puts the
        /// 6-byte Modbus TCP header in front and sends no CRC. Over RTU it appends the CRC when
        /// checksum is true. The 128-byte buffer limits a frame to 122 payload bytes over TCP and
        /// 126 over RTU with CRC.
        /// </summary>
        private unsafe void sendMessage(byte* message, int length, Boolean checksum)
        {
            byte[] output = new byte[128];
			int loop;
			string outstr = "";
			ushort crc = 0xFFFF;

            bool tcp = modbusSelector.SelectedIndex != 0;
            if (tcp)
            {
                checksum = false;
                tcptransaction += 1;
                // The header is the transaction ID high byte first, protocol ID 0, then the length
                // as a 16-bit value that counts the unit byte and the PDU; for example, a 6-byte
                // read request gives 00 01 00 00 00 06.
                output[0] = (byte)(tcptransaction / 256);
                output[1] = (byte)(tcptransaction % 256);
                output[2] = 0x00;
                output[3] = 0x00;
                output[4] = 0x00;
                output[5] = (byte)(length);
                outstr += output[0].ToString("X2")+" ";
                outstr += output[1].ToString("X2")+" ";
                outstr += "00 00 00 ";
                outstr += output[5].ToString("X2")+" ";
            }
			for (loop = 0; loop < length; loop++)
			{
                outstr += ((*(message+loop)).ToString("X2"))+" ";
                // The CRC covers every byte sent, starting from 0xFFFF as Modbus RTU requires.
                if (checksum)
				crc = Module1.update_crc_16(crc, (sbyte)*(message+loop));
			    if (tcp)
                output[loop+6] = *(message+loop);
                else
				output[loop] = *(message+loop);
			}
			if (checksum)
			{
                // Modbus RTU sends the CRC low byte first; for TCP, checksum was forced to false
                // above, so this never overwrites the header layout.
                output[length] = (byte)(crc % 256);
                outstr += output[length].ToString("X2") + " ";
                output[length + 1] = (byte)(crc / 256);
                outstr += output[length + 1].ToString("X2") + " ";
                length += 2; /* Add CRC */
			}
			PutLog(0, "Out - "+outstr);
			try
			{
			// Over TCP the 6 header bytes are added to the count here, because length itself still
			// counts only the payload.
			if (tcp)
			modbusTCP.GetStream().Write(output, 0, length+6);
			else
			serialPort.Write(output, 0, length);
			}
			catch(TimeoutException)
			{
				// Write failures are only logged. The caller still goes on to receiveMessage,
				// which then normally times out and returns 0.
				PutLog(0, "Out - Timeout on write");
			}
			catch(IOException)
			{
				PutLog(0, "Out - Connection lost on write");
			}
			catch(InvalidOperationException)
			{
				PutLog(0, "Out - Connection lost on write");
			}
		}
		
		private unsafe void sendMessage(byte* message, int length)
		{
		    sendMessage(message, length, true);
		}
		
		/// <summary>
		/// Returns one byte from the selected link, or -1 at the end of a TCP stream. Both links
		/// throw on timeout, and receiveMessage catches that.
		/// </summary>
		private int ReadByte()
		{
			if (modbusSelector.SelectedIndex == 0)
			return serialPort.ReadByte();
			else
			return modbusTCP.GetStream().ReadByte();
		}
		
		/// <summary>
		/// Reads one answer into readBytes and returns the number of frame bytes, or 0 when the
		/// answer is missing, rejected or an exception frame. In both modes the unit address ends
		/// up at readBytes, the function at readBytes + 1, and a register read's byte count and
		/// data from readBytes + 2. Callers pass 260-byte buffers.
		/// </summary>
		private unsafe int receiveMessage(byte* readBytes)
		{
            string outstr = "";
			ushort crc = 0xFFFF;
			ushort i_crc;
			try
			{
			    if (modbusSelector.SelectedIndex != 0)
			    {
				    *(readBytes) = (byte)ReadByte();
                    *(readBytes + 1) = (byte)ReadByte();
                    outstr += ((*readBytes).ToString("X2"))+" ";
                    outstr += ((*(readBytes+1)).ToString("X2"))+" ";
				    // The 6 header bytes are read two at a time into the first two buffer slots,
				    // which are reused; the payload later overwrites them.
				    if (*(readBytes) * 256 + *(readBytes + 1) != tcptransaction)
					{
				        PutLog(0, "In - Error invalid transaction ID");
				        return 0;
					}
                    
                    *(readBytes) = (byte)ReadByte();
                    *(readBytes + 1) = (byte)ReadByte();
                    outstr += ((*readBytes).ToString("X2"))+" ";
                    outstr += ((*(readBytes+1)).ToString("X2"))+" ";
				    if (*readBytes + *(readBytes + 1) != 0)
					{
				        PutLog(0, "In - Error invalid protocol ID");
				        return 0;
					}
                    
                    *readBytes = (byte)ReadByte();
                    *(readBytes + 1) = (byte)ReadByte();
                    outstr += ((*readBytes).ToString("X2"))+" ";
                    outstr += ((*(readBytes+1)).ToString("X2"))+" ";
				    // The length field counts the unit byte, the function and the data, so reading
				    // that many bytes into the buffer from offset 0 gives the same layout as an
				    // RTU frame without CRC. Only the low 8 bits are kept.
				    byte amount = (byte)(*(readBytes) * 256 + *(readBytes + 1));

                    for (byte i = 0; i < amount; i++)
					{
                        *(readBytes+i) = (byte)ReadByte();
                        outstr += ((*(readBytes + i)).ToString("X2"))+" ";
					}
				    PutLog(0, "In - "+outstr);
				    return amount;
				
			    }
			    else
			    {
				    *(readBytes) = (byte)ReadByte();
				    *(readBytes+1) = (byte)ReadByte();

				    // A function code above 0x80 marks a Modbus exception answer: address,
				    // function, exception code, then CRC. Only the first three bytes are read and
				    // logged, and the answer counts as a failure.
				    if (*(readBytes + 1) > 0x80)
				    {
				        *(readBytes+2) = (byte)ReadByte();
					    outstr += ((*readBytes).ToString("X2")) + " ";
                        outstr += ((*(readBytes + 1)).ToString("X2")) + " ";
                        outstr += ((*(readBytes + 2)).ToString("X2"));
				        PutLog(0, "In error - "+outstr);
				        return 0;
				    }
				    *(readBytes+2) = (byte)ReadByte();
                    byte amount;
				    // The answers to 0x10 and 0x06 echo four bytes (register and value or count)
				    // instead of a byte count, so amount is fixed at 3. That makes 3 + 3 + 2 = 8
				    // bytes read, matching their real length.
				    if (*(readBytes+1) == 0x10)
				    { /* These messages are 8 bytes in total but have a different length header */
					amount = 3;
				    }
				    else if (*(readBytes+1) == 0x06)
				    {
					amount = 3;
				    }
				    else
				    amount = *(readBytes+2);
				    // Reads the rest of the frame plus the 2 CRC bytes; for example, a 2-register
				    // read has byte count 4, so 6 more bytes follow the first 3.
				    for (byte i = 0; i < amount+2; i++)
				    *(readBytes+(i+3)) = (byte)ReadByte();

				    for (byte i = 0; i < amount+3; i++)
				    {
					outstr += ((*(readBytes + i)).ToString("X2"))+" ";
					crc = Module1.update_crc_16(crc, (sbyte)*(readBytes + i));
				    }
                    // The received CRC arrives low byte first, so it is rebuilt as low + high *
                    // 256 and compared with the CRC computed over the first amount + 3 bytes.
                    i_crc = (ushort)(*(readBytes + (amount + 3)) + *(readBytes + (amount + 4)) * 256);
                    outstr += ((i_crc % 256).ToString("X2")) + " ";
                    outstr += ((i_crc / 256).ToString("X2")) + " ";
				    string crcstr;
				    if (crc == i_crc)
				    crcstr = "OK";
				    else
				    crcstr = "FAIL";
				    outstr += "- CRC: "+crcstr;
				    PutLog(0, "In - "+outstr);

				    // On success the whole frame length is returned, for example 4 + 5 = 9 for a
				    // 2-register read.
				    if (crc == i_crc)
				    return amount+5;
				    else
				    return 0;
			    }
			}
			catch(TimeoutException)
			{
				PutLog(0, "In - Timeout on read");
				return 0;
			}
			catch(IOException)
			{
				PutLog(0, "In - Timeout on read");
				return 0;
			}
			catch(InvalidOperationException)
			{
				PutLog(0, "In - Connection lost on read");
				return 0;
			}
		}
		
		/// <summary>
		/// Index 0 writes to the debug list and 1 to 4 to the log of the matching tab; any other
		/// index is ignored. Each line is stamped with the current time, and the new line is
		/// selected so the list scrolls to it.
		/// </summary>
		private void PutLog(int logbox, string message)
		{
			switch (logbox)
			{
				case 0: 
				debugBox.Items.Add(DateTime.Now.ToString()+" - "+message);
				debugBox.SelectedIndex = (debugBox.Items.Count-1);
				break;
				case 1:
				logbox1.Items.Add(DateTime.Now.ToString()+" - "+message);
				logbox1.SelectedIndex = (logbox1.Items.Count-1);
				break;
				case 2:
				logbox2.Items.Add(DateTime.Now.ToString()+" - "+message);
				logbox2.SelectedIndex = (logbox2.Items.Count-1);
				break;
				case 3:
				logbox3.Items.Add(DateTime.Now.ToString()+" - "+message);
				logbox3.SelectedIndex = (logbox3.Items.Count-1);
				break;
				case 4:
				logbox4.Items.Add(DateTime.Now.ToString()+" - "+message);
				logbox4.SelectedIndex = (logbox4.Items.Count-1);
				break;
			}
		}
		
		
		void ReadMeter1_Click(object sender, EventArgs e)
		{
			// With auto read on, a click toggles between starting the timer, which keeps the link
			// open and reads once at once, and stopping it, which closes the link.
			if (autoRead1.Checked)
			{
				if (!readTime.Enabled)
				{
                    if (OpenPort())
                    {
                        autoRead1.Enabled = false;
                        ReadMeter1.Text = "Stop reading";
                        meterNumber1.Enabled = false;
                        broadcast1.Enabled = false;
                        readTime.Enabled = true;
                        ReadMeter();
                    }
                }
				else
				{
					readTime.Enabled = false;
					autoRead1.Enabled = true;
                    ClosePort();
				    ReadMeter1.Text = "Start reading";
				    // The address box is re-enabled only when broadcast is off, keeping the rule
				    // from broadcast1_CheckedChanged.
				    if (!broadcast1.Checked)
						meterNumber1.Enabled = true;
					broadcast1.Enabled = true;
				}
			}
			else
			{
				// A single read opens, reads once and closes again.
				if (OpenPort())
				{
				    ReadMeter();
					ClosePort();
				}
			}
		}
		void changeMeterNumber2_ValueChanged(object sender, EventArgs e)
		{
		}
		
		void readTime_Tick(object sender, EventArgs e)
		{
			// Runs on the UI thread with the link left open by ReadMeter1_Click.
			ReadMeter();
		}
		
		void baudRate_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 to 3 gives 1200, 2400, 4800 and 9600; for example, index 2 gives (1 << 2) *
			// 1200 = 4800. The same code is written to baudRegister by ChangeBaud3_Click.
			serialPort.BaudRate = (1 << baudRate.SelectedIndex)*1200;
		}

        void clearLogs_Click(object sender, EventArgs e)
		{
			logbox1.Items.Clear();
			logbox2.Items.Clear();
			logbox3.Items.Clear();
            logbox4.Items.Clear();
			debugBox.Items.Clear();
		}
		
		void HideTabPage(TabPage tp)
        {
            // Removing a page that is not in the control is skipped, so repeated calls are
            // harmless.
            if (!tabs.TabPages.Contains(tp))
                return;
            tabs.TabPages.Remove(tp);
        }

        void ShowTabPage(TabPage tp, int index)
        {
            if (tabs.TabPages.Contains(tp))
                return;
            InsertTabPage(tp, index);
        }

        void ShowTabPage(TabPage tp)
        {
            ShowTabPage(tp, tabs.TabPages.Count);
        }
	    
	    /// <summary>
	    /// Adds the page at the end, then swaps it one place to the left until it sits at index. An
	    /// index beyond TabCount leaves the page out. For example, inserting at 2 into 4 pages puts
	    /// it at 4 and then swaps it twice.
	    /// </summary>
	    void InsertTabPage(TabPage tabpage, int index)
        {
            if (index < 0 || index > tabs.TabCount)
                return;
            tabs.TabPages.Add(tabpage);
            if (index >= tabs.TabCount - 1)
                return;
            while (tabs.TabPages.IndexOf(tabpage) != index)
                SwapTabPages(tabpage, tabs.TabPages[tabs.TabPages.IndexOf(tabpage) - 1]);
        }
       
       void SwapTabPages(TabPage tp1, TabPage tp2)
        {
            if (!tabs.TabPages.Contains(tp1) || !tabs.TabPages.Contains(tp2))
                return;
            int Index1 = tabs.TabPages.IndexOf(tp1);
            int Index2 = tabs.TabPages.IndexOf(tp2);
            tabs.TabPages[Index1] = tp2;
            tabs.TabPages[Index2] = tp1;
        }
        /// <summary>
        /// Index 3 has no baud-rate tab. The tab is put back at position 2 before any later
        /// ShowTabPage(tabMF4T, 3), so tabMF4T lands after it.
        /// </summary>
        void meterVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (meterVersion.SelectedIndex == 3)
                HideTabPage(changeBaud);
            else
                ShowTabPage(changeBaud, 2);
            switch (meterVersion.SelectedIndex)
            {
                case 0:
                case 3:
                    itemMF1T.Visible=false;
                    itemMF4T.Visible=false;
                    lblItem.Visible=false;
                    broadcast1.Visible=true;
                    broadcast2.Visible=true;
                    broadcast3.Visible=true;
                    HideTabPage(tabMF4T);
                    HideTabPage(scanBus);
                    break;
                case 1:
                    itemMF1T.Visible=true;
                    itemMF4T.Visible=false;
                    lblItem.Visible=true;
                    // MF models hide broadcast and uncheck it. Unchecking fires the CheckedChanged
                    // handlers, which re-enable the address boxes.
                    broadcast1.Visible=false;
                    broadcast1.Checked=false;
                    broadcast2.Visible=false;
                    broadcast2.Checked=false;
                    broadcast3.Visible=false;
                    broadcast3.Checked=false;
                    HideTabPage(tabMF4T);
                    HideTabPage(scanBus);
                    break;
                case 2:
                    itemMF1T.Visible=false;
                    itemMF4T.Visible=true;
                    lblItem.Visible=true;
                    broadcast1.Visible=false;
                    broadcast1.Checked=false;
                    broadcast2.Visible=false;
                    broadcast2.Checked=false;
                    broadcast3.Visible=false;
                    broadcast3.Checked=false;
                    ShowTabPage(tabMF4T, 3);
                    HideTabPage(scanBus);
                    break;
            }
        }
        
        void tariffGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Turns a BCD byte into its value; for example, 0x59 gives 9 + 5 * 10 = 59.
        /// </summary>
        int bcdtoint(sbyte input)
        {
            int result = (input % 16) + ((input / 16) * 10);
            return result;
        }
        
        /// <summary>
        /// The reverse of bcdtoint, for 0 to 99; for example, 47 gives 7 + 4 * 16 = 0x47.
        /// </summary>
        sbyte inttobcd(int input)
        {
            sbyte result = (sbyte)((input % 10) + ((input/10) * 16));
            return result;
        }
        /// <summary>
        /// Keeps only the digits and ignores every other character, so "12:30" gives 1230 and an
        /// empty or digit-free string gives 0.
        /// </summary>
        int tonumber(string input)
        {
            int result=0;
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] >= '0' && input[i] <= '9')
                {
                    result *= 10;
                    result += input[i] - '0';
                }
            }
            return result;
        }
        /// <summary>
        /// Checks a time written as HHMM; for example, 1230 passes, 1275 fails on minutes and 2400
        /// fails on hours.
        /// </summary>
        bool validtime(int time)
        {
            if ((time % 100) > 59)
                return false;
            else if ((time / 100) > 23)
                return false;
            return true;
        }
        /// <summary>
        /// Validates column 1 as an HHMM time and column 2 as a tariff from 1 to 4; the read-only
        /// column 0 is never checked. A valid entry is stored back as a plain integer, so "12:30"
        /// becomes 1230, and the column format "00:00" shows 930 as "09:30". An invalid entry keeps
        /// the cell in edit mode with a row error.
        /// </summary>
        void tariffGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            tariffGrid.Rows[e.RowIndex].ErrorText = "";
            int intval = tonumber(e.FormattedValue.ToString());
            switch (e.ColumnIndex)
            {
                case 1:
                    if (validtime(intval))
                    {
                        tariffGrid[e.ColumnIndex, e.RowIndex].Value = intval;
                        tariffGrid.RefreshEdit();
                    }
                    else
                    {
                        e.Cancel = true;
                        tariffGrid.Rows[e.RowIndex].ErrorText =
                            "The value must be a valid time";
                    }
                        break;
                case 2:
                    if (intval < 1 || intval > 4)
                    {
                        e.Cancel = true;
                        tariffGrid.Rows[e.RowIndex].ErrorText =
                            "The value must be a valid tariff";
                    }
                    else
                    {
                        tariffGrid[e.ColumnIndex, e.RowIndex].Value = intval;
                        tariffGrid.RefreshEdit();
                    }
                    break;
            }
        }
        
        void displayPCTime4_Click(object sender, EventArgs e)
        {
            datetime4.Value = DateTime.Now;
        }
        
        void extra_Click(object sender, EventArgs e)
        {
            // Opens the calctool dialog modally and disposes it when it closes.
            using (calctool tool = new calctool())
			tool.ShowDialog();
        }
        
        void rawHEXInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter sends the command; because '\r' is below ' ', it then falls through the checks
            // below without being suppressed.
            if (e.KeyChar == '\r')
            sendRawCommand_Click(sender, e);
            
            if (((e.KeyChar >= 'A') && (e.KeyChar <= 'F')) ||
                ((e.KeyChar >= '0') && (e.KeyChar <= '9')))
            {
                // Valid.
            }
            else if ((e.KeyChar >= 'a') && (e.KeyChar <= 'f'))
            {
                e.KeyChar = Char.ToUpper(e.KeyChar);
            }
            else if (e.KeyChar >= ' ')
		    {
		        e.KeyChar = '\0';
		        e.Handled = true;
		    }
        }
        
        void modbusSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
		    // The RTU and TCP fields share the same screen positions, so exactly one set is
		    // visible.
		    bool rtu = modbusSelector.SelectedIndex == 0;
            lblComport.Visible = rtu;
            comPort.Visible = rtu;
            lblBaud.Visible = rtu;
            baudRate.Visible = rtu;
            lblPort.Visible = !rtu;
            portNum.Visible = !rtu;
            lblHost.Visible = !rtu;
            hostName.Visible = !rtu;
        }
        
        void comPort_DropDown(object sender, EventArgs e)
        {
            string[] ports = SerialPort.GetPortNames();
            // Brings the list in line with the ports present now: items no longer present are
            // removed (i-- revisits the shifted slot), and each present one is blanked in ports so
            // that only new names are added afterwards. For example, items COM1, COM3 with ports
            // COM1, COM4 become COM1, COM4.
            for (int i = 0; i < comPort.Items.Count; i++)
            {
                if (Array.IndexOf(ports, comPort.Items[i]) != -1)
                ports.SetValue("", Array.IndexOf(ports, comPort.Items[i]));
                else
                {
                comPort.Items.Remove(comPort.Items[i]);
                i--;
                }
            }
            for (int i = 0; i < ports.Length; i++)
            {
                if (ports[i] != "")
                comPort.Items.Add(ports[i]);
            }
        }

        // Register map of the meters
        const int addressRegister = 0x000F;  // the meter's own address
        const int baudRegister = 0x0010;     // code of the baudrate: 1200 << code
        const int counterRegister = 0x011E;  // PRO75/1250D and Old: energy counter, 32 bits in 0.01 kWh
        const int itemRegister = 0x1000;     // MF1T and MF4T: item i as a float from itemRegister + 2 * i
        const int clockRegister = 0x2000;    // MF4T: BCD hours, minutes, seconds, day, month, year
        const int tariffRegister = 0x2100;   // MF4T: 10 switch points of BCD hours, minutes, 00, tariff
        // Units of the MF items, in the order of itemMF4T (itemMF1T holds its first 26)
        static readonly string[] itemUnits = { "V", "V", "V", "Hz", "A", "A", "A", "A", "W", "W", "W", "W", "VA", "VA", "VA", "VA",
            "var", "var", "var", "var", "", "", "", "", "kWh", "kWh", "kWh", "kWh", "kWh", "kWh", "kWh", "kWh", "kWh", "kWh" };

        // Sends a request and reads its answer; false when the meter did not answer, the CRC failed or it answered with an exception
        private unsafe bool askMeter(byte* message, int length, byte* answer)
        {
            sendMessage(message, length);
            // The answer only counts if its function code matches the request's; an exception
            // answer over TCP carries function | 0x80 and therefore fails here.
            return receiveMessage(answer) > 0 && *(answer + 1) == *(message + 1);
        }

        // Reads count registers from register with function 03; the answer's data start at answer + 3
        private unsafe bool readRegisters(byte meter, int register, int count, byte* answer)
        {
            // Builds a function 03 request: address, function, register high and low byte, count
            // high byte 0, count low byte, so count must stay below 256. For example, meter 1,
            // register 0x1006, count 2 gives 01 03 10 06 00 02; sendMessage adds the CRC over RTU.
            byte* message = stackalloc byte[6];
            *message = meter;
            *(message + 1) = 0x03;
            *(message + 2) = (byte)(register / 256);
            *(message + 3) = (byte)(register % 256);
            *(message + 4) = 0x00;
            *(message + 5) = (byte)count;
            return askMeter(message, 6, answer);
        }

        // Writes count registers from register, one with function 06, more with function 10, and checks the echo
        private unsafe bool writeRegisters(byte meter, int register, int count, byte* data)
        {
            // 7 bytes of header plus 2 per register; for example, 20 tariff registers make a
            // 47-byte function 10 request with byte count 40.
            byte* message = stackalloc byte[7 + 2 * count];
            byte* answer = stackalloc byte[260];
            int length = 6;
            *message = meter;
            *(message + 2) = (byte)(register / 256);
            *(message + 3) = (byte)(register % 256);
            // A single register uses function 06, whose data field is the value itself; data must
            // hold 2 bytes per register, high byte first.
            if (count == 1)
            {
                *(message + 1) = 0x06;
                *(message + 4) = *data;
                *(message + 5) = *(data + 1);
            }
            else
            {
                *(message + 1) = 0x10;
                *(message + 4) = 0x00;
                *(message + 5) = (byte)count;
                *(message + 6) = (byte)(2 * count);
                for (int i = 0; i < 2 * count; i++)
                    *(message + 7 + i) = *(data + i);
                length = 7 + 2 * count;
            }
            if (!askMeter(message, length, answer))
                return false;
            // Bytes 2 to 5 of the answer must echo the request: the register and value for 06, or
            // the register and count for 10.
            for (int i = 2; i < 6; i++)
                if (*(answer + i) != *(message + i))
                    return false;
            return true;
        }

        /// <summary>
        /// Reads the selected meter once and writes the result to the Read meter log. The caller
        /// must already have opened the link. PRO75/1250D and Old read a 32-bit energy counter;
        /// MF1T and MF4T read the chosen item as a float.
        /// </summary>
        private unsafe void ReadMeter()
        {
            byte* answer = stackalloc byte[260];
            byte meter = broadcast1.Checked ? (byte)0 : (byte)meterNumber1.Value;
            bool counter = meterVersion.SelectedIndex == 0 || meterVersion.SelectedIndex == 3;
            // Index 0 or 3 never uses item, because counter is true for them.
            ComboBox item = meterVersion.SelectedIndex == 1 ? itemMF1T : itemMF4T;
            if (!readRegisters(meter, counter ? counterRegister : itemRegister + 2 * item.SelectedIndex, 2, answer))
            {
                PutLog(1, "Meter " + meter + " did not answer");
                return;
            }
            // The Old type sends the counter least significant byte first, the other types most
            // significant byte first; for example, 00 01 E2 40 from a PRO75/1250D gives 123456,
            // logged as "1234.56 kWh".
            uint value = meterVersion.SelectedIndex == 3
                ? (uint)(*(answer + 6) << 24 | *(answer + 5) << 16 | *(answer + 4) << 8 | *(answer + 3))
                : (uint)(*(answer + 3) << 24 | *(answer + 4) << 16 | *(answer + 5) << 8 | *(answer + 6));
            // For MF items the 32 bits are reinterpreted as an IEEE float through a byte round
            // trip; for example, 0x43660000 gives 230. TrimEnd drops the trailing space left by
            // the empty power-factor unit.
            if (counter)
                PutLog(1, "Meter " + meter + ": " + (value / 100.0).ToString("0.00") + " kWh");
            else
                PutLog(1, ("Meter " + meter + ": " + item.Text + " " + BitConverter.ToSingle(BitConverter.GetBytes(value), 0) + " " + itemUnits[item.SelectedIndex]).TrimEnd());
        }

        unsafe void ChangeAddress2_Click(object sender, EventArgs e)
        {
            // Address 0 is used when broadcast is checked, and the log then reports meter 0.
            byte meter = broadcast2.Checked ? (byte)0 : (byte)meterNumber2.Value;
            byte* data = stackalloc byte[2];
            *data = 0;
            *(data + 1) = (byte)changeMeterNumber2.Value;
            if (!OpenPort())
                return;
            if (writeRegisters(meter, addressRegister, 1, data))
            {
                PutLog(2, "Meter " + meter + " changed to address " + changeMeterNumber2.Value);
                // With autoincrement, the target address moves on by one after each success, up to
                // the maximum of 255, ready for the next meter on the bus.
                if (autoIncr2.Checked && changeMeterNumber2.Value < changeMeterNumber2.Maximum)
                    changeMeterNumber2.Value++;
            }
            else
                PutLog(2, "Meter " + meter + " did not answer");
            ClosePort();
        }

        unsafe void ChangeBaud3_Click(object sender, EventArgs e)
        {
            byte meter = broadcast3.Checked ? (byte)0 : (byte)meterNumber3.Value;
            byte* data = stackalloc byte[2];
            // The code written to baudRegister is the combo index, so nothing is sent until a rate
            // is chosen.
            if (baudrate3.SelectedIndex < 0)
            {
                PutLog(3, "Choose the baudrate to change to");
                return;
            }
            *data = 0;
            *(data + 1) = (byte)baudrate3.SelectedIndex;
            if (!OpenPort())
                return;
            bool changed = writeRegisters(meter, baudRegister, 1, data);
            // The link is closed before the form's own rate is changed, because ClosePort
            // re-enables baudRate. The new rate then takes effect at the next OpenPort, when the
            // meter listens at the new rate.
            ClosePort();
            if (changed)
            {
                PutLog(3, "Meter " + meter + " changed to " + (1200 << baudrate3.SelectedIndex) + " baud");
                if (autoUpdate3.Checked)
                    baudRate.SelectedIndex = baudrate3.SelectedIndex;
            }
            else
                PutLog(3, "Meter " + meter + " did not answer");
        }

        unsafe void readTime4_Click(object sender, EventArgs e)
        {
            // The 3 clock registers give 6 BCD bytes from answer + 3: hours, minutes, seconds,
            // day, month, then the year within the century, to which 2000 is added.
            byte* answer = stackalloc byte[260];
            if (!OpenPort())
                return;
            // The read uses the MF4T tab's own address box; failures go to the debug log.
            if (readRegisters((byte)meterNumber4.Value, clockRegister, 3, answer))
                datetime4.Value = new DateTime(2000 + bcdtoint((sbyte)*(answer + 8)), bcdtoint((sbyte)*(answer + 7)), bcdtoint((sbyte)*(answer + 6)),
                    bcdtoint((sbyte)*(answer + 3)), bcdtoint((sbyte)*(answer + 4)), bcdtoint((sbyte)*(answer + 5)));
            else
                PutLog(0, "Meter " + meterNumber4.Value + " did not answer");
            ClosePort();
        }

        unsafe void writeTime4_Click(object sender, EventArgs e)
        {
            DateTime time = datetime4.Value;
            // The same six-byte BCD layout as readTime4_Click; for example, 13:05:09 is sent as
            // 0x13 0x05 0x09.
            byte* data = stackalloc byte[6];
            *data = (byte)inttobcd(time.Hour);
            *(data + 1) = (byte)inttobcd(time.Minute);
            *(data + 2) = (byte)inttobcd(time.Second);
            *(data + 3) = (byte)inttobcd(time.Day);
            *(data + 4) = (byte)inttobcd(time.Month);
            *(data + 5) = (byte)inttobcd(time.Year % 100);
            if (!OpenPort())
                return;
            if (!writeRegisters((byte)meterNumber4.Value, clockRegister, 3, data))
                PutLog(0, "Meter " + meterNumber4.Value + " did not answer");
            ClosePort();
        }

        unsafe void readTariff4_Click(object sender, EventArgs e)
        {
            byte* answer = stackalloc byte[260];
            if (!OpenPort())
                return;
            // 20 registers hold 10 switch points of 4 bytes each: BCD hour, BCD minute, a zero
            // byte and the tariff. For example, 0x07 0x30 xx 0x02 shows as time 730 ("07:30") and
            // tariff 2.
            if (readRegisters((byte)meterNumber4.Value, tariffRegister, 20, answer))
                for (int row = 0; row < 10; row++)
                {
                    tariffGrid[1, row].Value = bcdtoint((sbyte)*(answer + 3 + 4 * row)) * 100 + bcdtoint((sbyte)*(answer + 4 + 4 * row));
                    tariffGrid[2, row].Value = (int)*(answer + 6 + 4 * row);
                }
            else
                PutLog(0, "Meter " + meterNumber4.Value + " did not answer");
            ClosePort();
        }

        unsafe void writeTariff4_Click(object sender, EventArgs e)
        {
            byte* data = stackalloc byte[40];
            for (int row = 0; row < 10; row++)
            {
                // Cells hold strings after Form1_Load and integers after validation or a read;
                // Convert.ToString and tonumber accept both. For example, 1730 becomes 0x17 and
                // 0x30.
                int time = tonumber(Convert.ToString(tariffGrid[1, row].Value));
                *(data + 4 * row) = (byte)inttobcd(time / 100);
                *(data + 1 + 4 * row) = (byte)inttobcd(time % 100);
                *(data + 2 + 4 * row) = 0;
                *(data + 3 + 4 * row) = (byte)tonumber(Convert.ToString(tariffGrid[2, row].Value));
            }
            if (!OpenPort())
                return;
            if (!writeRegisters((byte)meterNumber4.Value, tariffRegister, 20, data))
                PutLog(0, "Meter " + meterNumber4.Value + " did not answer");
            ClosePort();
        }

        /// <summary>
        /// Set while a bus scan runs. A second click on the scan button clears it, and the scan
        /// loop stops at its next address.
        /// </summary>
        bool scanning = false;

        /// <summary>
        /// Acts as both start and stop. Application.DoEvents inside the loop lets the same button's
        /// click run again while the scan is in progress, and that nested call only clears scanning
        /// and returns.
        /// </summary>
        unsafe void StartStopScan4_Click(object sender, EventArgs e)
        {
            byte* answer = stackalloc byte[260];
            int found = 0;
            if (scanning)
            {
                scanning = false;
                return;
            }
            if (!OpenPort())
                return;
            scanning = true;
            StartStopScan4.Text = "Stop scan";
            // Address 0 is included only when scanaddr4 is checked; scanBar4's maximum of 255
            // matches the last address.
            for (int address = scanaddr4.Checked ? 0 : 1; address <= 255 && scanning; address++)
            {
                scanBar4.Value = address;
                if (readRegisters((byte)address, addressRegister, 1, answer))
                {
                    // answer + 4 is the low byte of the address register's value.
                    PutLog(4, "Meter found at address " + address + ", its address register holds " + *(answer + 4));
                    found++;
                }
                Application.DoEvents();
            }
            scanning = false;
            ClosePort();
            StartStopScan4.Text = "Start scan";
            PutLog(4, "Scan ended, " + found + " meters found");
        }

        unsafe void sendRawCommand_Click(object sender, EventArgs e)
        {
            // Each space-separated token is parsed as one hex byte; for example, "01 03 00 0F 00
            // 01" gives six bytes, and the CRC is added when rawChecksum is checked.
            string[] bytes = rawHEXInput.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte* message = stackalloc byte[bytes.Length];
            byte* answer = stackalloc byte[260];
            for (int i = 0; i < bytes.Length; i++)
                *(message + i) = Convert.ToByte(bytes[i], 16);
            // Empty input returns before any link is opened. The single answer read afterwards
            // shows up only in the debug log.
            if (bytes.Length == 0 || !OpenPort())
                return;
            sendMessage(message, bytes.Length, rawChecksum.Checked);
            receiveMessage(answer);
            ClosePort();
        }

        void rawHEXInput_TextChanged(object sender, EventArgs e)
        {
            // Runs after every edit, including those caused by the filtered keys in
            // rawHEXInput_KeyPress.
            calctool.grouphex(rawHEXInput);
        }
	}
}
