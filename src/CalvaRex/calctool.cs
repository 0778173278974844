/*
 * A small tool window that converts a 4-byte HEX value to and from three forms on three tabs: an
 * unsigned integer, a single-precision float with the same bits, and an unsigned integer with the
 * bytes reversed. KeyPress handlers filter what can be typed, and Enter triggers the tab's
 * conversion. TextChanged handlers regroup the HEX fields into byte pairs. Each conversion reads
 * one field and overwrites the other, writing an empty string when the input does not parse.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalvaRex
{
 public partial class calctool : System.Windows.Forms.Form
 {
  private System.Windows.Forms.TabControl tabs;
  private System.Windows.Forms.TabPage hexInt;
  private System.Windows.Forms.Button closeButton;
  private System.Windows.Forms.TabPage hexFl;

  private Label lblint1;
  private TextBox int1;
  private Button I2H;
  private Button H2I;
  private Label lblhex1;
  private TextBox hex1;
  private TabPage revhexInt;
  private Label lblhex2;
  private Label lblhex3;
  private TextBox hex2;
  private TextBox hex3;
  private Button H2F;
  private Button rH2I;
  private TextBox float2;
  private TextBox int3;
  private Button F2H;
  private Label lblfl2;
  private Button rI2H;
  private Label lblint3;
  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.Container components = null;

  public calctool()
  {
   //
   // Required for Windows Form Designer support
   //
   InitializeComponent();
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
   if( disposing )
   {
    if (components != null) 
    {
     components.Dispose();
    }
   }
   base.Dispose( disposing );
  }
  #region Windows Form Designer generated code
  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent() {
            this.tabs = new System.Windows.Forms.TabControl();
            this.hexInt = new System.Windows.Forms.TabPage();
            this.lblint1 = new System.Windows.Forms.Label();
            this.int1 = new System.Windows.Forms.TextBox();
            this.I2H = new System.Windows.Forms.Button();
            this.H2I = new System.Windows.Forms.Button();
            this.lblhex1 = new System.Windows.Forms.Label();
            this.hex1 = new System.Windows.Forms.TextBox();
            this.hexFl = new System.Windows.Forms.TabPage();
            this.F2H = new System.Windows.Forms.Button();
            this.lblfl2 = new System.Windows.Forms.Label();
            this.float2 = new System.Windows.Forms.TextBox();
            this.H2F = new System.Windows.Forms.Button();
            this.hex2 = new System.Windows.Forms.TextBox();
            this.lblhex2 = new System.Windows.Forms.Label();
            this.revhexInt = new System.Windows.Forms.TabPage();
            this.rI2H = new System.Windows.Forms.Button();
            this.lblint3 = new System.Windows.Forms.Label();
            this.int3 = new System.Windows.Forms.TextBox();
            this.rH2I = new System.Windows.Forms.Button();
            this.hex3 = new System.Windows.Forms.TextBox();
            this.lblhex3 = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.tabs.SuspendLayout();
            this.hexInt.SuspendLayout();
            this.hexFl.SuspendLayout();
            this.revhexInt.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.hexInt);
            this.tabs.Controls.Add(this.hexFl);
            this.tabs.Controls.Add(this.revhexInt);
            this.tabs.Location = new System.Drawing.Point(12, 12);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(213, 162);
            this.tabs.TabIndex = 1;
            // 
            // hexInt
            // 
            this.hexInt.Controls.Add(this.lblint1);
            this.hexInt.Controls.Add(this.int1);
            this.hexInt.Controls.Add(this.I2H);
            this.hexInt.Controls.Add(this.H2I);
            this.hexInt.Controls.Add(this.lblhex1);
            this.hexInt.Controls.Add(this.hex1);
            this.hexInt.Location = new System.Drawing.Point(4, 22);
            this.hexInt.Name = "hexInt";
            this.hexInt.Padding = new System.Windows.Forms.Padding(3);
            this.hexInt.Size = new System.Drawing.Size(205, 136);
            this.hexInt.TabIndex = 0;
            this.hexInt.Text = "HEX to Int";
            this.hexInt.UseVisualStyleBackColor = true;
            // 
            // lblint1
            // 
            this.lblint1.AutoSize = true;
            this.lblint1.Location = new System.Drawing.Point(16, 84);
            this.lblint1.Name = "lblint1";
            this.lblint1.Size = new System.Drawing.Size(81, 13);
            this.lblint1.TabIndex = 5;
            this.lblint1.Text = "Integer notation";
            // 
            // int1
            // 
            this.int1.Location = new System.Drawing.Point(21, 100);
            this.int1.Name = "int1";
            this.int1.Size = new System.Drawing.Size(166, 20);
            this.int1.TabIndex = 4;
            this.int1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.int1_KeyPress);
            // 
            // I2H
            // 
            this.I2H.Location = new System.Drawing.Point(106, 55);
            this.I2H.Name = "I2H";
            this.I2H.Size = new System.Drawing.Size(79, 26);
            this.I2H.TabIndex = 3;
            this.I2H.Text = "/\\ To HEX";
            this.I2H.UseVisualStyleBackColor = true;
            this.I2H.Click += new System.EventHandler(this.I2H_Click);
            // 
            // H2I
            // 
            this.H2I.Location = new System.Drawing.Point(19, 55);
            this.H2I.Name = "H2I";
            this.H2I.Size = new System.Drawing.Size(81, 26);
            this.H2I.TabIndex = 2;
            this.H2I.Text = "To Int \\/";
            this.H2I.UseVisualStyleBackColor = true;
            this.H2I.Click += new System.EventHandler(this.H2I_Click);
            // 
            // lblhex1
            // 
            this.lblhex1.AutoSize = true;
            this.lblhex1.Location = new System.Drawing.Point(18, 13);
            this.lblhex1.Name = "lblhex1";
            this.lblhex1.Size = new System.Drawing.Size(72, 13);
            this.lblhex1.TabIndex = 1;
            this.lblhex1.Text = "HEX (4 bytes)";
            // 
            // hex1
            // 
            this.hex1.Location = new System.Drawing.Point(19, 29);
            this.hex1.Name = "hex1";
            this.hex1.Size = new System.Drawing.Size(166, 20);
            this.hex1.TabIndex = 0;
            this.hex1.TextChanged += new System.EventHandler(this.hex1_TextChanged);
            this.hex1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.hex1_KeyPress);
            // 
            // hexFl
            // 
            this.hexFl.Controls.Add(this.F2H);
            this.hexFl.Controls.Add(this.lblfl2);
            this.hexFl.Controls.Add(this.float2);
            this.hexFl.Controls.Add(this.H2F);
            this.hexFl.Controls.Add(this.hex2);
            this.hexFl.Controls.Add(this.lblhex2);
            this.hexFl.Location = new System.Drawing.Point(4, 22);
            this.hexFl.Name = "hexFl";
            this.hexFl.Padding = new System.Windows.Forms.Padding(3);
            this.hexFl.Size = new System.Drawing.Size(205, 136);
            this.hexFl.TabIndex = 1;
            this.hexFl.Text = "HEX to Float";
            this.hexFl.UseVisualStyleBackColor = true;
            // 
            // F2H
            // 
            this.F2H.Location = new System.Drawing.Point(106, 55);
            this.F2H.Name = "F2H";
            this.F2H.Size = new System.Drawing.Size(79, 26);
            this.F2H.TabIndex = 7;
            this.F2H.Text = "/\\ To HEX";
            this.F2H.UseVisualStyleBackColor = true;
            this.F2H.Click += new System.EventHandler(this.F2H_Click);
            // 
            // lblfl2
            // 
            this.lblfl2.AutoSize = true;
            this.lblfl2.Location = new System.Drawing.Point(16, 84);
            this.lblfl2.Name = "lblfl2";
            this.lblfl2.Size = new System.Drawing.Size(71, 13);
            this.lblfl2.TabIndex = 6;
            this.lblfl2.Text = "Float notation";
            // 
            // float2
            // 
            this.float2.Location = new System.Drawing.Point(21, 100);
            this.float2.Name = "float2";
            this.float2.Size = new System.Drawing.Size(166, 20);
            this.float2.TabIndex = 5;
            // 
            // H2F
            // 
            this.H2F.Location = new System.Drawing.Point(19, 55);
            this.H2F.Name = "H2F";
            this.H2F.Size = new System.Drawing.Size(81, 26);
            this.H2F.TabIndex = 4;
            this.H2F.Text = "To Float \\/";
            this.H2F.UseVisualStyleBackColor = true;
            this.H2F.Click += new System.EventHandler(this.H2F_Click);
            // 
            // hex2
            // 
            this.hex2.Location = new System.Drawing.Point(19, 29);
            this.hex2.Name = "hex2";
            this.hex2.Size = new System.Drawing.Size(166, 20);
            this.hex2.TabIndex = 3;
            this.hex2.TextChanged += new System.EventHandler(this.hex2_TextChanged);
            this.hex2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.hex2_KeyPress);
            // 
            // lblhex2
            // 
            this.lblhex2.AutoSize = true;
            this.lblhex2.Location = new System.Drawing.Point(18, 13);
            this.lblhex2.Name = "lblhex2";
            this.lblhex2.Size = new System.Drawing.Size(72, 13);
            this.lblhex2.TabIndex = 2;
            this.lblhex2.Text = "HEX (4 bytes)";
            // 
            // revhexInt
            // 
            this.revhexInt.Controls.Add(this.rI2H);
            this.revhexInt.Controls.Add(this.lblint3);
            this.revhexInt.Controls.Add(this.int3);
            this.revhexInt.Controls.Add(this.rH2I);
            this.revhexInt.Controls.Add(this.hex3);
            this.revhexInt.Controls.Add(this.lblhex3);
            this.revhexInt.Location = new System.Drawing.Point(4, 22);
            this.revhexInt.Name = "revhexInt";
            this.revhexInt.Size = new System.Drawing.Size(205, 136);
            this.revhexInt.TabIndex = 2;
            this.revhexInt.Text = "Rev HEX Int";
            this.revhexInt.UseVisualStyleBackColor = true;
            // 
            // rI2H
            // 
            this.rI2H.Location = new System.Drawing.Point(106, 55);
            this.rI2H.Name = "rI2H";
            this.rI2H.Size = new System.Drawing.Size(79, 26);
            this.rI2H.TabIndex = 7;
            this.rI2H.Text = "/\\ To HEX";
            this.rI2H.UseVisualStyleBackColor = true;
            this.rI2H.Click += new System.EventHandler(this.rI2H_Click);
            // 
            // lblint3
            // 
            this.lblint3.AutoSize = true;
            this.lblint3.Location = new System.Drawing.Point(16, 84);
            this.lblint3.Name = "lblint3";
            this.lblint3.Size = new System.Drawing.Size(81, 13);
            this.lblint3.TabIndex = 6;
            this.lblint3.Text = "Integer notation";
            // 
            // int3
            // 
            this.int3.Location = new System.Drawing.Point(21, 100);
            this.int3.Name = "int3";
            this.int3.Size = new System.Drawing.Size(166, 20);
            this.int3.TabIndex = 5;
            this.int3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.int3_KeyPress);
            // 
            // rH2I
            // 
            this.rH2I.Location = new System.Drawing.Point(19, 55);
            this.rH2I.Name = "rH2I";
            this.rH2I.Size = new System.Drawing.Size(81, 26);
            this.rH2I.TabIndex = 4;
            this.rH2I.Text = "To Int \\/";
            this.rH2I.UseVisualStyleBackColor = true;
            this.rH2I.Click += new System.EventHandler(this.rH2I_Click);
            // 
            // hex3
            // 
            this.hex3.Location = new System.Drawing.Point(19, 29);
            this.hex3.Name = "hex3";
            this.hex3.Size = new System.Drawing.Size(166, 20);
            this.hex3.TabIndex = 3;
            this.hex3.TextChanged += new System.EventHandler(this.hex3_TextChanged);
            this.hex3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.hex3_KeyPress);
            // 
            // lblhex3
            // 
            this.lblhex3.AutoSize = true;
            this.lblhex3.Location = new System.Drawing.Point(18, 13);
            this.lblhex3.Name = "lblhex3";
            this.lblhex3.Size = new System.Drawing.Size(72, 13);
            this.lblhex3.TabIndex = 2;
            this.lblhex3.Text = "HEX (4 bytes)";
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(134, 180);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(87, 35);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // calctool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(242, 228);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.tabs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "calctool";
            this.Text = "HEX value calculator";
            this.Load += new System.EventHandler(this.calctool_Load);
            this.tabs.ResumeLayout(false);
            this.hexInt.ResumeLayout(false);
            this.hexInt.PerformLayout();
            this.hexFl.ResumeLayout(false);
            this.hexFl.PerformLayout();
            this.revhexInt.ResumeLayout(false);
            this.revhexInt.PerformLayout();
            this.ResumeLayout(false);

  }
  #endregion

  /// <summary>
  /// Enter converts at once. Printable keys other than 0-9 are swallowed, so a minus sign cannot be
  /// typed. Control characters below 0x20, such as backspace and Enter, pass through.
  /// </summary>
  private void int1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
  {
   if(e.KeyChar == '\r')
   {
    I2H_Click(sender,e);
   }
   if(e.KeyChar>=0x20)
   {
    // Accept Key chars 0-9  
          e.Handled = !(e.KeyChar >= 0x30 & e.KeyChar <= 0x39);
          if ( e.Handled )
     {
            e.KeyChar = (char)0;
     }
   }
  }

  private void calctool_Load(object sender, System.EventArgs e)
  {
  }

  private void hex1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
  {
   if(e.KeyChar=='\r')
   {
    H2I_Click(sender,e);
   }
   // Four grouped bytes take 11 characters ("XX XX XX XX"). Once the text is longer than 10, every
   // further printable key is dropped, even one that would replace a selection.
   if((hex1.Text.Length>10)&(e.KeyChar>=0x20))
   {
    e.KeyChar=(char)0;
    e.Handled=true;
    return;
   }
   // A-F and 0-9 pass unchanged, a-f are uppercased, and any other printable key is dropped.
   if(!(
    ((e.KeyChar>=0x41)&(e.KeyChar<=0x46))|
    ((e.KeyChar>=0x30)&(e.KeyChar<=0x39)))
   )
   {
    // Accept Key chars 0-9 , a-f, A-F
    if((e.KeyChar>=0x61)&(e.KeyChar<=0x66))
    {
     e.KeyChar = char.ToUpper(e.KeyChar);
    }
    else
    {
     if(e.KeyChar>=0x20)
      {
       e.KeyChar=(char)0;
       e.Handled=true;
      }
    }
   }
  }

  /// <summary>
  /// Same filter as hex1, but Enter runs the float conversion.
  /// </summary>
  private void hex2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
  {
   if(e.KeyChar=='\r')
   {
    H2F_Click(sender,e);
   }
   if((hex2.Text.Length>10)&(e.KeyChar>=0x20))
   {
    e.KeyChar=(char)0;
    e.Handled=true;
    return;
   }
   if(!(
    ((e.KeyChar>=0x41)&(e.KeyChar<=0x46))|
    ((e.KeyChar>=0x30)&(e.KeyChar<=0x39)))
   )
   {
    // Accept Key chars 0-9 , a-f, A-F
    if((e.KeyChar>=0x61)&(e.KeyChar<=0x66))
    {
     e.KeyChar = char.ToUpper(e.KeyChar);
    }
    else
    {
     if(e.KeyChar>=0x20)
      {
       e.KeyChar=(char)0;
       e.Handled=true;
      }
    }
   }
  }

  /// <summary>
  /// Same filter as hex1, but Enter runs the reversed-byte conversion.
  /// </summary>
  private void hex3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
  {
   if(e.KeyChar=='\r')
   {
    rH2I_Click(sender,e);
   }
   if((hex3.Text.Length>10)&(e.KeyChar>=0x20))
   {
    e.KeyChar=(char)0;
    e.Handled=true;
    return;
   }
   if(!(
    ((e.KeyChar>=0x41)&(e.KeyChar<=0x46))|
    ((e.KeyChar>=0x30)&(e.KeyChar<=0x39)))
   )
   {
    // Accept Key chars 0-9 , a-f, A-F
    if((e.KeyChar>=0x61)&(e.KeyChar<=0x66))
    {
     e.KeyChar = char.ToUpper(e.KeyChar);
    }
    else
    {
     if(e.KeyChar>=0x20)
      {
       e.KeyChar=(char)0;
       e.Handled=true;
      }
    }
   }
  }

  private void int3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
  {
   if(e.KeyChar == '\r')
   {
    rI2H_Click(sender,e);
   }
   if(e.KeyChar>=0x20)
   {
    // Accept Key chars 0-9  
    e.Handled = !(e.KeyChar >= 0x30 & e.KeyChar <= 0x39);
    if ( e.Handled )
    {
     e.KeyChar = (char)0;
    }
   }
  }

  private void closeButton_Click(object sender, System.EventArgs e)
  {
   Close();
  }

  private void H2I_Click(object sender, System.EventArgs e)
  {
   uint value;
   int1.Text = hexvalue(hex1, out value) ? value.ToString() : "";
  }

  private void I2H_Click(object sender, System.EventArgs e)
  {
   uint value;
   // TryParse rejects empty text and values above 4294967295. For example, 255 gives "000000FF",
   // and the TextChanged handler then shows it as "00 00 00 FF".
   hex1.Text = uint.TryParse(int1.Text, out value) ? value.ToString("X8") : "";
  }

  private void H2F_Click(object sender, System.EventArgs e)
  {
   uint value;
   // GetBytes and ToSingle use the same machine byte order, so the 32 bits are reinterpreted
   // unchanged. For example, 3F800000 gives 1.
   float2.Text = hexvalue(hex2, out value) ? BitConverter.ToSingle(BitConverter.GetBytes(value), 0).ToString() : "";
  }

  private void F2H_Click(object sender, System.EventArgs e)
  {
   float value;
   // The float text is parsed with the current culture's number format. 1 gives 3F800000.
   hex2.Text = float.TryParse(float2.Text, out value) ? BitConverter.ToUInt32(BitConverter.GetBytes(value), 0).ToString("X8") : "";
  }

  private void rH2I_Click(object sender, System.EventArgs e)
  {
   uint value;
   // The HEX is read with its first byte least significant. "01 00 00 00" is 0x01000000, which
   // reverses to 1.
   int3.Text = hexvalue(hex3, out value) ? reverse(value).ToString() : "";
  }

  private void rI2H_Click(object sender, System.EventArgs e)
  {
   uint value;
   // 1 reverses to 0x01000000 and is shown as "01 00 00 00".
   hex3.Text = uint.TryParse(int3.Text, out value) ? reverse(value).ToString("X8") : "";
  }

  private void hex1_TextChanged(object sender, System.EventArgs e)
  {
   grouphex(hex1);
  }

  private void hex2_TextChanged(object sender, System.EventArgs e)
  {
   grouphex(hex2);
  }

  private void hex3_TextChanged(object sender, System.EventArgs e)
  {
   grouphex(hex3);
  }

  // The 4 bytes of a HEX field as one number, the first byte most significant; false when it doesn't hold 4 bytes
  private static bool hexvalue(TextBox hex, out uint value)
  {
   string digits = hex.Text.Replace(" ", "");
   // Both operands are evaluated. Exactly 8 digits are required, so "FF" parses but is still
   // rejected, and empty text fails.
   return uint.TryParse(digits, System.Globalization.NumberStyles.HexNumber, null, out value) & digits.Length == 8;
  }

  // The same 4 bytes in reverse order
  private static uint reverse(uint value)
  {
   // Each byte is moved to the mirrored position. For example, 0x12345678 becomes 0x78563412.
   return (value >> 24) | ((value >> 8) & 0xFF00) | ((value << 8) & 0xFF0000) | (value << 24);
  }

  // Keeps a HEX field grouped in bytes as the logs show them ("XX XX XX"), the caret at the end
  internal static void grouphex(TextBox hex)
  {
   // A space goes before every even index after 0. For example, "abcde" becomes "AB CD E".
   string digits = hex.Text.Replace(" ", "").ToUpper();
   string text = "";
   for (int i = 0; i < digits.Length; i++)
    text += (i > 0 & i % 2 == 0 ? " " : "") + digits[i];
   // Assigning Text raises TextChanged again. That nested call finds the text already grouped and
   // stops, which ends the recursion.
   if (hex.Text != text)
   {
    hex.Text = text;
    // The caret is placed after the last digit so that typing continues at the end.
    hex.SelectionStart = text.Length;
   }
  }
 }
}
