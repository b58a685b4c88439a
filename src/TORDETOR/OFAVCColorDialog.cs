/*
 * Dialog form for choosing colors for six rows labelled BIT, SIT, RS, RB, NAU and NAD, each with a
 * primary, secondary and additional color shown as button backgrounds. The caller passes an
 * OFAVCColorPrameter. On Load the Universal or Custom radio button is set from its ColorCode and
 * setValues paints the buttons. Toggling the radio repaints them and enables the detail group only
 * in Custom mode. Clicking a primary button opens a ColorDialog and lightens the chosen color for
 * the other two, and OK builds a fresh parameter object from the button colors, which the caller
 * reads through ParameterValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NinjaTrader.TORDETOR
{
    public class OFAVCColorDialog : Form
    {
        /// <summary>
        /// Holds the caller's object until OK replaces it with a new instance; setValues reads its
        /// ColorCode and colors, and the color picker writes its CustomColor palette straight back
        /// to whichever object it holds.
        /// </summary>
        private OFAVCColorPrameter _parameterValue;
        private IContainer components;
        private GroupBox grbBottom;
        private Button btnCancel;
        private Button btnOk;
        /// <summary>
        /// Button names end in 1, 2 or 3 for the primary, secondary and additional column; only the
        /// suffix-1 buttons are enabled and have a Click handler, the others only display derived
        /// or stored colors.
        /// </summary>
        private Button btnNAD1;
        private Button btnNAU1;
        private Button btnRB1;
        private Button btnRS1;
        private GroupBox grbDetails;
        private Button btnSIT1;
        private Button btnBIT1;
        private Label lblNAD;
        private Label lblNAU;
        private Label lblRB;
        private Label lblRS;
        private Label lblSIT;
        private Label lblBit;
        private GroupBox grbTop;
        private Label lblType;
        private RadioButton rbtUniversal;
        private RadioButton rbtCustom;
        private Label lblAdditional;
        private Button btnNAD3;
        private Button btnNAU3;
        private Button btnRB3;
        private Button btnRS3;
        private Button btnSIT3;
        private Button btnBIT3;
        private Label lblSecondary;
        private Button btnNAD2;
        private Button btnNAU2;
        private Button btnRB2;
        private Button btnRS2;
        private Button btnSIT2;
        private Button btnBIT2;
        private Label lblPrimary;

        /// <summary>
        /// parameterValue must be non-null, because the Load handler reads its ColorCode without a
        /// check.
        /// </summary>
        public OFAVCColorDialog(OFAVCColorPrameter parameterValue)
        {
            InitializeComponent();

            _parameterValue = parameterValue;
        }

        /// <summary>
        /// The designer starts with Universal checked, so checking Custom here raises
        /// rbtUniversal's CheckedChanged, which enables the details and calls setValues; checking
        /// Universal changes nothing, so the details stay disabled as the designer set them. The
        /// final setValues covers that Universal case.
        /// </summary>
        private void OFAVCColorDialog_Load(object sender, EventArgs e)
        {
            if (_parameterValue.ColorCode == ColorCodeType.Universal)
            {
                rbtUniversal.Checked = true;
            }
            else
            {
                rbtCustom.Checked = true;
            }

            setValues();
        }

        /// <summary>
        /// Only rbtUniversal has this handler, but the two radio buttons share grbTop, so checking
        /// either one changes rbtUniversal and raises it.
        /// </summary>
        private void rbtUniversal_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtUniversal.Checked)
                grbDetails.Enabled = false;
            else
                grbDetails.Enabled = true;

            // Repaints from _parameterValue, which changes only on OK, so colors picked in Custom
            // mode are replaced by stored or default ones when the mode is toggled away and back.
            setValues();
        }

        /// <summary>
        /// Shared Click handler for all six primary buttons; the row is chosen by the button's Tag
        /// string, "1" for BIT up to "6" for NAD.
        /// </summary>
        private void btnBIT1_Click(object sender, EventArgs e)
        {
            ColorDialog d = new ColorDialog();
            d.CustomColors = _parameterValue.CustomColor;

            if (d.ShowDialog() == DialogResult.OK)
            {
                Button btn;
                btn = sender as Button;

                if (btn != null)
                {
                    // Convert.ToInt16 parses the Tag string; a value outside 1 to 6 matches no
                    // case and leaves every color unchanged, while the palette below is still
                    // saved.
                    switch (Convert.ToInt16(btn.Tag))
                    {
                        case 1:
                            btnBIT1.BackColor = d.Color;
                            // Secondary and additional come from the new primary via highLight at
                            // 20 and 40 percent, e.g. a pick of (0,64,0) gives (51,115,51) and
                            // (102,166,102).
                            btnBIT2.BackColor = highLight(btnBIT1.BackColor, 20);
                            btnBIT3.BackColor = highLight(btnBIT1.BackColor, 40);
                            break;
                        case 2:
                            btnSIT1.BackColor = d.Color;
                            btnSIT2.BackColor = highLight(btnSIT1.BackColor, 20);
                            btnSIT3.BackColor = highLight(btnSIT1.BackColor, 40);
                            break;
                        case 3:
                            btnRS1.BackColor = d.Color;
                            btnRS2.BackColor = highLight(btnRS1.BackColor, 20);
                            btnRS3.BackColor = highLight(btnRS1.BackColor, 40);
                            break;
                        case 4:
                            btnRB1.BackColor = d.Color;
                            btnRB2.BackColor = highLight(btnRB1.BackColor, 20);
                            btnRB3.BackColor = highLight(btnRB1.BackColor, 40);
                            break;
                        case 5:
                            btnNAU1.BackColor = d.Color;
                            btnNAU2.BackColor = highLight(btnNAU1.BackColor, 20);
                            btnNAU3.BackColor = highLight(btnNAU1.BackColor, 40);
                            break;
                        case 6:
                            btnNAD1.BackColor = d.Color;
                            btnNAD2.BackColor = highLight(btnNAD1.BackColor, 20);
                            btnNAD3.BackColor = highLight(btnNAD1.BackColor, 40);
                            break;
                    }
                }

                // Saving the palette here lets it persist across picks, and it lands on the
                // caller's own object even if this form is later cancelled.
                _parameterValue.CustomColor = d.CustomColors;
            }
            d.Dispose();
        }

        /// <summary>
        /// Paints all 18 buttons. Universal mode uses the three shared static colors for every row;
        /// Custom mode uses stored colors only when the held parameter is already Custom, otherwise
        /// dark defaults lightened the same way as a manual pick.
        /// </summary>
        private void setValues()
        {
            if (rbtUniversal.Checked)
            {
                btnBIT1.BackColor = OFAVCColorPrameter.Primery;
                btnBIT2.BackColor = OFAVCColorPrameter.Secondary;
                btnBIT3.BackColor = OFAVCColorPrameter.Additional;

                btnSIT1.BackColor = OFAVCColorPrameter.Primery;
                btnSIT2.BackColor = OFAVCColorPrameter.Secondary;
                btnSIT3.BackColor = OFAVCColorPrameter.Additional;

                btnRS1.BackColor = OFAVCColorPrameter.Primery;
                btnRS2.BackColor = OFAVCColorPrameter.Secondary;
                btnRS3.BackColor = OFAVCColorPrameter.Additional;

                btnRB1.BackColor = OFAVCColorPrameter.Primery;
                btnRB2.BackColor = OFAVCColorPrameter.Secondary;
                btnRB3.BackColor = OFAVCColorPrameter.Additional;

                btnNAU1.BackColor = OFAVCColorPrameter.Primery;
                btnNAU2.BackColor = OFAVCColorPrameter.Secondary;
                btnNAU3.BackColor = OFAVCColorPrameter.Additional;

                btnNAD1.BackColor = OFAVCColorPrameter.Primery;
                btnNAD2.BackColor = OFAVCColorPrameter.Secondary;
                btnNAD3.BackColor = OFAVCColorPrameter.Additional;
            }
            else
            {
                if (_parameterValue.ColorCode == ColorCodeType.Custom)
                {
                    btnBIT1.BackColor = _parameterValue.BITColor1;
                    btnBIT2.BackColor = _parameterValue.BITColor2;
                    btnBIT3.BackColor = _parameterValue.BITColor3;

                    btnSIT1.BackColor = _parameterValue.SITColor1;
                    btnSIT2.BackColor = _parameterValue.SITColor2;
                    btnSIT3.BackColor = _parameterValue.SITColor3;

                    btnRS1.BackColor = _parameterValue.RSColor1;
                    btnRS2.BackColor = _parameterValue.RSColor2;
                    btnRS3.BackColor = _parameterValue.RSColor3;

                    btnRB1.BackColor = _parameterValue.RBColor1;
                    btnRB2.BackColor = _parameterValue.RBColor2;
                    btnRB3.BackColor = _parameterValue.RBColor3;

                    btnNAU1.BackColor = _parameterValue.NAUColor1;
                    btnNAU2.BackColor = _parameterValue.NAUColor2;
                    btnNAU3.BackColor = _parameterValue.NAUColor3;

                    btnNAD1.BackColor = _parameterValue.NADColor1;
                    btnNAD2.BackColor = _parameterValue.NADColor2;
                    btnNAD3.BackColor = _parameterValue.NADColor3;
                }
                else
                {
                    // Defaults are dark green for BIT and RB, dark red for SIT and RS, dark blue
                    // for NAU and NAD, each followed by its 20 and 40 percent lighter variants.
                    btnBIT1.BackColor = Color.FromArgb(0, 64, 0);
                    btnBIT2.BackColor = highLight(btnBIT1.BackColor, 20);
                    btnBIT3.BackColor = highLight(btnBIT1.BackColor, 40);

                    btnSIT1.BackColor = Color.FromArgb(64, 0, 0);
                    btnSIT2.BackColor = highLight(btnSIT1.BackColor, 20);
                    btnSIT3.BackColor = highLight(btnSIT1.BackColor, 40);

                    btnRS1.BackColor = Color.FromArgb(64, 0, 0);
                    btnRS2.BackColor = highLight(btnRS1.BackColor, 20);
                    btnRS3.BackColor = highLight(btnRS1.BackColor, 40);

                    btnRB1.BackColor = Color.FromArgb(0, 64, 0);
                    btnRB2.BackColor = highLight(btnRB1.BackColor, 20);
                    btnRB3.BackColor = highLight(btnRB1.BackColor, 40);

                    btnNAU1.BackColor = Color.FromArgb(0, 0, 64);
                    btnNAU2.BackColor = highLight(btnNAU1.BackColor, 20);
                    btnNAU3.BackColor = highLight(btnNAU1.BackColor, 40);

                    btnNAD1.BackColor = Color.FromArgb(0, 0, 64);
                    btnNAD2.BackColor = highLight(btnNAD1.BackColor, 20);
                    btnNAD3.BackColor = highLight(btnNAD1.BackColor, 40);
                }
            }
        }

        /// <summary>
        /// Runs before the dialog closes with OK, since btnOk's DialogResult is OK. It swaps in a
        /// new object, so the caller's original keeps its colors and only the palette changes, and
        /// the palette array captured before the swap is carried over. In Universal mode the saved
        /// colors are the shared statics that setValues painted.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            int[] colorArr = _parameterValue.CustomColor;
            _parameterValue = new OFAVCColorPrameter();

            if (rbtUniversal.Checked)
                _parameterValue.ColorCode = ColorCodeType.Universal;
            else
                _parameterValue.ColorCode = ColorCodeType.Custom;

            _parameterValue.BITColor1 = btnBIT1.BackColor;
            _parameterValue.BITColor2 = btnBIT2.BackColor;
            _parameterValue.BITColor3 = btnBIT3.BackColor;
            _parameterValue.SITColor1 = btnSIT1.BackColor;
            _parameterValue.SITColor2 = btnSIT2.BackColor;
            _parameterValue.SITColor3 = btnSIT3.BackColor;
            _parameterValue.RSColor1 = btnRS1.BackColor;
            _parameterValue.RSColor2 = btnRS2.BackColor;
            _parameterValue.RSColor3 = btnRS3.BackColor;
            _parameterValue.RBColor1 = btnRB1.BackColor;
            _parameterValue.RBColor2 = btnRB2.BackColor;
            _parameterValue.RBColor3 = btnRB3.BackColor;
            _parameterValue.NAUColor1 = btnNAU1.BackColor;
            _parameterValue.NAUColor2 = btnNAU2.BackColor;
            _parameterValue.NAUColor3 = btnNAU3.BackColor;
            _parameterValue.NADColor1 = btnNAD1.BackColor;
            _parameterValue.NADColor2 = btnNAD2.BackColor;
            _parameterValue.NADColor3 = btnNAD3.BackColor;
            _parameterValue.CustomColor = colorArr;
        }

        /// <summary>
        /// Lightens each RGB channel by percentage of 255, using integer division, clamped at 255;
        /// alpha is kept. 20 gives 51 and 40 gives 102, so (64,0,0) at 40 becomes (166,102,102) and
        /// a channel at 200 clamps to 255.
        /// </summary>
        private Color highLight(Color color,int percentage)
        {
            percentage = (255 * percentage) / 100;

            int intR = color.R + percentage > 255 ? 255 : color.R + percentage;
            int intG = color.G + percentage > 255 ? 255 : color.G + percentage;
            int intB = color.B + percentage > 255 ? 255 : color.B + percentage;

            return Color.FromArgb(color.A, intR, intG, intB);
        }

        /// <summary>
        /// Returns the caller's own object until OK is clicked and the newly built one afterwards;
        /// after Cancel it is still the original.
        /// </summary>
        public OFAVCColorPrameter ParameterValue
        {
            get { return _parameterValue; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout uses three docked group boxes; the Tag values "1" to "6" on each row drive the
        /// switch in btnBIT1_Click, only primary buttons get its Click handler, grbDetails starts
        /// disabled to match the pre-checked Universal radio, and OK and Cancel are the Accept and
        /// Cancel buttons, so Enter and Escape close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.grbBottom = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnNAD1 = new System.Windows.Forms.Button();
            this.btnNAU1 = new System.Windows.Forms.Button();
            this.btnRB1 = new System.Windows.Forms.Button();
            this.btnRS1 = new System.Windows.Forms.Button();
            this.grbDetails = new System.Windows.Forms.GroupBox();
            this.lblAdditional = new System.Windows.Forms.Label();
            this.btnNAD3 = new System.Windows.Forms.Button();
            this.btnNAU3 = new System.Windows.Forms.Button();
            this.btnRB3 = new System.Windows.Forms.Button();
            this.btnRS3 = new System.Windows.Forms.Button();
            this.btnSIT3 = new System.Windows.Forms.Button();
            this.btnBIT3 = new System.Windows.Forms.Button();
            this.lblSecondary = new System.Windows.Forms.Label();
            this.btnNAD2 = new System.Windows.Forms.Button();
            this.btnNAU2 = new System.Windows.Forms.Button();
            this.btnRB2 = new System.Windows.Forms.Button();
            this.btnRS2 = new System.Windows.Forms.Button();
            this.btnSIT2 = new System.Windows.Forms.Button();
            this.btnBIT2 = new System.Windows.Forms.Button();
            this.lblPrimary = new System.Windows.Forms.Label();
            this.btnSIT1 = new System.Windows.Forms.Button();
            this.btnBIT1 = new System.Windows.Forms.Button();
            this.lblNAD = new System.Windows.Forms.Label();
            this.lblNAU = new System.Windows.Forms.Label();
            this.lblRB = new System.Windows.Forms.Label();
            this.lblRS = new System.Windows.Forms.Label();
            this.lblSIT = new System.Windows.Forms.Label();
            this.lblBit = new System.Windows.Forms.Label();
            this.grbTop = new System.Windows.Forms.GroupBox();
            this.lblType = new System.Windows.Forms.Label();
            this.rbtUniversal = new System.Windows.Forms.RadioButton();
            this.rbtCustom = new System.Windows.Forms.RadioButton();
            this.grbBottom.SuspendLayout();
            this.grbDetails.SuspendLayout();
            this.grbTop.SuspendLayout();
            this.SuspendLayout();
            this.grbBottom.Controls.Add((Control)this.btnCancel);
            this.grbBottom.Controls.Add((Control)this.btnOk);
            this.grbBottom.Dock = DockStyle.Bottom;
            this.grbBottom.Location = new System.Drawing.Point(0, 214);
            this.grbBottom.Name = "grbBottom";
            this.grbBottom.Size = new System.Drawing.Size(307, 38);
            this.grbBottom.TabIndex = 2;
            this.grbBottom.TabStop = false;
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(234, 11);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(58, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(168, 11);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(58, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnNAD1.BackColor = Color.FromArgb(0, 0, 64);
            this.btnNAD1.FlatStyle = FlatStyle.Flat;
            this.btnNAD1.Location = new System.Drawing.Point(77, 136);
            this.btnNAD1.Name = "btnNAD1";
            this.btnNAD1.Size = new System.Drawing.Size(66, 20);
            this.btnNAD1.TabIndex = 24;
            this.btnNAD1.Tag = (object)"6";
            this.btnNAD1.UseVisualStyleBackColor = false;
            this.btnNAD1.Click += new EventHandler(this.btnBIT1_Click);
            this.btnNAU1.BackColor = Color.FromArgb(0, 0, 64);
            this.btnNAU1.FlatStyle = FlatStyle.Flat;
            this.btnNAU1.Location = new System.Drawing.Point(77, 115);
            this.btnNAU1.Name = "btnNAU1";
            this.btnNAU1.Size = new System.Drawing.Size(66, 20);
            this.btnNAU1.TabIndex = 20;
            this.btnNAU1.Tag = (object)"5";
            this.btnNAU1.UseVisualStyleBackColor = false;
            this.btnNAU1.Click += new EventHandler(this.btnBIT1_Click);
            this.btnRB1.BackColor = Color.FromArgb(0, 64, 0);
            this.btnRB1.FlatStyle = FlatStyle.Flat;
            this.btnRB1.Location = new System.Drawing.Point(77, 94);
            this.btnRB1.Name = "btnRB1";
            this.btnRB1.Size = new System.Drawing.Size(66, 20);
            this.btnRB1.TabIndex = 16;
            this.btnRB1.Tag = (object)"4";
            this.btnRB1.UseVisualStyleBackColor = false;
            this.btnRB1.Click += new EventHandler(this.btnBIT1_Click);
            this.btnRS1.BackColor = Color.Maroon;
            this.btnRS1.FlatStyle = FlatStyle.Flat;
            this.btnRS1.Location = new System.Drawing.Point(77, 73);
            this.btnRS1.Name = "btnRS1";
            this.btnRS1.Size = new System.Drawing.Size(66, 20);
            this.btnRS1.TabIndex = 12;
            this.btnRS1.Tag = (object)"3";
            this.btnRS1.UseVisualStyleBackColor = false;
            this.btnRS1.Click += new EventHandler(this.btnBIT1_Click);
            this.grbDetails.Controls.Add((Control)this.lblAdditional);
            this.grbDetails.Controls.Add((Control)this.btnNAD3);
            this.grbDetails.Controls.Add((Control)this.btnNAU3);
            this.grbDetails.Controls.Add((Control)this.btnRB3);
            this.grbDetails.Controls.Add((Control)this.btnRS3);
            this.grbDetails.Controls.Add((Control)this.btnSIT3);
            this.grbDetails.Controls.Add((Control)this.btnBIT3);
            this.grbDetails.Controls.Add((Control)this.lblSecondary);
            this.grbDetails.Controls.Add((Control)this.btnNAD2);
            this.grbDetails.Controls.Add((Control)this.btnNAU2);
            this.grbDetails.Controls.Add((Control)this.btnRB2);
            this.grbDetails.Controls.Add((Control)this.btnRS2);
            this.grbDetails.Controls.Add((Control)this.btnSIT2);
            this.grbDetails.Controls.Add((Control)this.btnBIT2);
            this.grbDetails.Controls.Add((Control)this.lblPrimary);
            this.grbDetails.Controls.Add((Control)this.btnNAD1);
            this.grbDetails.Controls.Add((Control)this.btnNAU1);
            this.grbDetails.Controls.Add((Control)this.btnRB1);
            this.grbDetails.Controls.Add((Control)this.btnRS1);
            this.grbDetails.Controls.Add((Control)this.btnSIT1);
            this.grbDetails.Controls.Add((Control)this.btnBIT1);
            this.grbDetails.Controls.Add((Control)this.lblNAD);
            this.grbDetails.Controls.Add((Control)this.lblNAU);
            this.grbDetails.Controls.Add((Control)this.lblRB);
            this.grbDetails.Controls.Add((Control)this.lblRS);
            this.grbDetails.Controls.Add((Control)this.lblSIT);
            this.grbDetails.Controls.Add((Control)this.lblBit);
            this.grbDetails.Dock = DockStyle.Fill;
            this.grbDetails.Enabled = false;
            this.grbDetails.Location = new System.Drawing.Point(0, 42);
            this.grbDetails.Name = "grbDetails";
            this.grbDetails.Size = new System.Drawing.Size(307, 172);
            this.grbDetails.TabIndex = 1;
            this.grbDetails.TabStop = false;
            this.lblAdditional.Location = new System.Drawing.Point(223, 15);
            this.lblAdditional.Name = "lblAdditional";
            this.lblAdditional.Size = new System.Drawing.Size(66, 15);
            this.lblAdditional.TabIndex = 2;
            this.lblAdditional.Text = "Additional";
            this.lblAdditional.TextAlign = ContentAlignment.MiddleCenter;
            this.btnNAD3.BackColor = Color.FromArgb(210, 210, 255);
            this.btnNAD3.Enabled = false;
            this.btnNAD3.FlatStyle = FlatStyle.Flat;
            this.btnNAD3.Location = new System.Drawing.Point(223, 136);
            this.btnNAD3.Name = "btnNAD3";
            this.btnNAD3.Size = new System.Drawing.Size(66, 20);
            this.btnNAD3.TabIndex = 26;
            this.btnNAD3.Tag = (object)"6";
            this.btnNAD3.UseVisualStyleBackColor = false;
            this.btnNAU3.BackColor = Color.FromArgb(192, 192, 255);
            this.btnNAU3.Enabled = false;
            this.btnNAU3.FlatStyle = FlatStyle.Flat;
            this.btnNAU3.Location = new System.Drawing.Point(223, 115);
            this.btnNAU3.Name = "btnNAU3";
            this.btnNAU3.Size = new System.Drawing.Size(66, 20);
            this.btnNAU3.TabIndex = 22;
            this.btnNAU3.Tag = (object)"5";
            this.btnNAU3.UseVisualStyleBackColor = false;
            this.btnRB3.BackColor = Color.FromArgb(128, (int)byte.MaxValue, 128);
            this.btnRB3.Enabled = false;
            this.btnRB3.FlatStyle = FlatStyle.Flat;
            this.btnRB3.Location = new System.Drawing.Point(223, 94);
            this.btnRB3.Name = "btnRB3";
            this.btnRB3.Size = new System.Drawing.Size(66, 20);
            this.btnRB3.TabIndex = 18;
            this.btnRB3.Tag = (object)"4";
            this.btnRB3.UseVisualStyleBackColor = false;
            this.btnRS3.BackColor = Color.FromArgb((int)byte.MaxValue, 133, 133);
            this.btnRS3.Enabled = false;
            this.btnRS3.FlatStyle = FlatStyle.Flat;
            this.btnRS3.Location = new System.Drawing.Point(223, 73);
            this.btnRS3.Name = "btnRS3";
            this.btnRS3.Size = new System.Drawing.Size(66, 20);
            this.btnRS3.TabIndex = 14;
            this.btnRS3.Tag = (object)"3";
            this.btnRS3.UseVisualStyleBackColor = false;
            this.btnSIT3.BackColor = Color.FromArgb((int)byte.MaxValue, 133, 133);
            this.btnSIT3.Enabled = false;
            this.btnSIT3.FlatStyle = FlatStyle.Flat;
            this.btnSIT3.Location = new System.Drawing.Point(223, 52);
            this.btnSIT3.Name = "btnSIT3";
            this.btnSIT3.Size = new System.Drawing.Size(66, 20);
            this.btnSIT3.TabIndex = 10;
            this.btnSIT3.Tag = (object)"2";
            this.btnSIT3.UseVisualStyleBackColor = false;
            this.btnBIT3.BackColor = Color.FromArgb(128, (int)byte.MaxValue, 128);
            this.btnBIT3.Enabled = false;
            this.btnBIT3.FlatStyle = FlatStyle.Flat;
            this.btnBIT3.Location = new System.Drawing.Point(223, 31);
            this.btnBIT3.Name = "btnBIT3";
            this.btnBIT3.Size = new System.Drawing.Size(66, 20);
            this.btnBIT3.TabIndex = 6;
            this.btnBIT3.Tag = (object)"1";
            this.btnBIT3.UseVisualStyleBackColor = false;
            this.lblSecondary.Location = new System.Drawing.Point(150, 15);
            this.lblSecondary.Name = "lblSecondary";
            this.lblSecondary.Size = new System.Drawing.Size(66, 15);
            this.lblSecondary.TabIndex = 1;
            this.lblSecondary.Text = "Secondary";
            this.lblSecondary.TextAlign = ContentAlignment.MiddleCenter;
            this.btnNAD2.BackColor = Color.FromArgb(128, 128, (int)byte.MaxValue);
            this.btnNAD2.Enabled = false;
            this.btnNAD2.FlatStyle = FlatStyle.Flat;
            this.btnNAD2.Location = new System.Drawing.Point(150, 136);
            this.btnNAD2.Name = "btnNAD2";
            this.btnNAD2.Size = new System.Drawing.Size(66, 20);
            this.btnNAD2.TabIndex = 25;
            this.btnNAD2.Tag = (object)"6";
            this.btnNAD2.UseVisualStyleBackColor = false;
            this.btnNAU2.BackColor = Color.FromArgb(128, 128, (int)byte.MaxValue);
            this.btnNAU2.Enabled = false;
            this.btnNAU2.FlatStyle = FlatStyle.Flat;
            this.btnNAU2.Location = new System.Drawing.Point(150, 115);
            this.btnNAU2.Name = "btnNAU2";
            this.btnNAU2.Size = new System.Drawing.Size(66, 20);
            this.btnNAU2.TabIndex = 21;
            this.btnNAU2.Tag = (object)"5";
            this.btnNAU2.UseVisualStyleBackColor = false;
            this.btnRB2.BackColor = Color.FromArgb(0, 192, 0);
            this.btnRB2.Enabled = false;
            this.btnRB2.FlatStyle = FlatStyle.Flat;
            this.btnRB2.Location = new System.Drawing.Point(150, 94);
            this.btnRB2.Name = "btnRB2";
            this.btnRB2.Size = new System.Drawing.Size(66, 20);
            this.btnRB2.TabIndex = 17;
            this.btnRB2.Tag = (object)"4";
            this.btnRB2.UseVisualStyleBackColor = false;
            this.btnRS2.BackColor = Color.FromArgb((int)byte.MaxValue, 55, 55);
            this.btnRS2.Enabled = false;
            this.btnRS2.FlatStyle = FlatStyle.Flat;
            this.btnRS2.Location = new System.Drawing.Point(150, 73);
            this.btnRS2.Name = "btnRS2";
            this.btnRS2.Size = new System.Drawing.Size(66, 20);
            this.btnRS2.TabIndex = 13;
            this.btnRS2.Tag = (object)"3";
            this.btnRS2.UseVisualStyleBackColor = false;
            this.btnSIT2.BackColor = Color.FromArgb((int)byte.MaxValue, 55, 55);
            this.btnSIT2.Enabled = false;
            this.btnSIT2.FlatStyle = FlatStyle.Flat;
            this.btnSIT2.Location = new System.Drawing.Point(150, 52);
            this.btnSIT2.Name = "btnSIT2";
            this.btnSIT2.Size = new System.Drawing.Size(66, 20);
            this.btnSIT2.TabIndex = 9;
            this.btnSIT2.Tag = (object)"2";
            this.btnSIT2.UseVisualStyleBackColor = false;
            this.btnBIT2.BackColor = Color.FromArgb(0, 192, 0);
            this.btnBIT2.Enabled = false;
            this.btnBIT2.FlatStyle = FlatStyle.Flat;
            this.btnBIT2.Location = new System.Drawing.Point(150, 31);
            this.btnBIT2.Name = "btnBIT2";
            this.btnBIT2.Size = new System.Drawing.Size(66, 20);
            this.btnBIT2.TabIndex = 5;
            this.btnBIT2.Tag = (object)"1";
            this.btnBIT2.UseVisualStyleBackColor = false;
            this.lblPrimary.Location = new System.Drawing.Point(77, 15);
            this.lblPrimary.Name = "lblPrimary";
            this.lblPrimary.Size = new System.Drawing.Size(66, 15);
            this.lblPrimary.TabIndex = 0;
            this.lblPrimary.Text = "Primary";
            this.lblPrimary.TextAlign = ContentAlignment.MiddleCenter;
            this.btnSIT1.BackColor = Color.Maroon;
            this.btnSIT1.FlatStyle = FlatStyle.Flat;
            this.btnSIT1.Location = new System.Drawing.Point(77, 52);
            this.btnSIT1.Name = "btnSIT1";
            this.btnSIT1.Size = new System.Drawing.Size(66, 20);
            this.btnSIT1.TabIndex = 8;
            this.btnSIT1.Tag = (object)"2";
            this.btnSIT1.UseVisualStyleBackColor = false;
            this.btnSIT1.Click += new EventHandler(this.btnBIT1_Click);
            this.btnBIT1.BackColor = Color.FromArgb(0, 64, 0);
            this.btnBIT1.FlatStyle = FlatStyle.Flat;
            this.btnBIT1.Location = new System.Drawing.Point(77, 31);
            this.btnBIT1.Name = "btnBIT1";
            this.btnBIT1.Size = new System.Drawing.Size(66, 20);
            this.btnBIT1.TabIndex = 4;
            this.btnBIT1.Tag = (object)"1";
            this.btnBIT1.UseVisualStyleBackColor = false;
            this.btnBIT1.Click += new EventHandler(this.btnBIT1_Click);
            this.lblNAD.AutoSize = true;
            this.lblNAD.Location = new System.Drawing.Point(16, 140);
            this.lblNAD.Name = "lblNAD";
            this.lblNAD.Size = new System.Drawing.Size(41, 13);
            this.lblNAD.TabIndex = 23;
            this.lblNAD.Text = "NAD :";
            this.lblNAU.AutoSize = true;
            this.lblNAU.Location = new System.Drawing.Point(16, 119);
            this.lblNAU.Name = "lblNAU";
            this.lblNAU.Size = new System.Drawing.Size(40, 13);
            this.lblNAU.TabIndex = 19;
            this.lblNAU.Text = "NAU :";
            this.lblRB.AutoSize = true;
            this.lblRB.Location = new System.Drawing.Point(16, 98);
            this.lblRB.Name = "lblRB";
            this.lblRB.Size = new System.Drawing.Size(32, 13);
            this.lblRB.TabIndex = 15;
            this.lblRB.Text = "RB :";
            this.lblRS.AutoSize = true;
            this.lblRS.Location = new System.Drawing.Point(16, 77);
            this.lblRS.Name = "lblRS";
            this.lblRS.Size = new System.Drawing.Size(32, 13);
            this.lblRS.TabIndex = 11;
            this.lblRS.Text = "RS :";
            this.lblSIT.AutoSize = true;
            this.lblSIT.Location = new System.Drawing.Point(16, 56);
            this.lblSIT.Name = "lblSIT";
            this.lblSIT.Size = new System.Drawing.Size(36, 13);
            this.lblSIT.TabIndex = 7;
            this.lblSIT.Text = "SIT :";
            this.lblBit.AutoSize = true;
            this.lblBit.Location = new System.Drawing.Point(16, 35);
            this.lblBit.Name = "lblBit";
            this.lblBit.Size = new System.Drawing.Size(36, 13);
            this.lblBit.TabIndex = 3;
            this.lblBit.Text = "BIT :";
            this.grbTop.Controls.Add((Control)this.lblType);
            this.grbTop.Controls.Add((Control)this.rbtUniversal);
            this.grbTop.Controls.Add((Control)this.rbtCustom);
            this.grbTop.Dock = DockStyle.Top;
            this.grbTop.Location = new System.Drawing.Point(0, 0);
            this.grbTop.Name = "grbTop";
            this.grbTop.Size = new System.Drawing.Size(307, 42);
            this.grbTop.TabIndex = 0;
            this.grbTop.TabStop = false;
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(12, 16);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(44, 13);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "Type :";
            this.rbtUniversal.Checked = true;
            this.rbtUniversal.Location = new System.Drawing.Point(99, 14);
            this.rbtUniversal.Name = "rbtUniversal";
            this.rbtUniversal.Size = new System.Drawing.Size(78, 17);
            this.rbtUniversal.TabIndex = 1;
            this.rbtUniversal.TabStop = true;
            this.rbtUniversal.Text = "Universal";
            this.rbtUniversal.UseVisualStyleBackColor = true;
            this.rbtUniversal.CheckedChanged += new EventHandler(this.rbtUniversal_CheckedChanged);
            this.rbtCustom.Location = new System.Drawing.Point(194, 14);
            this.rbtCustom.Name = "rbtCustom";
            this.rbtCustom.Size = new System.Drawing.Size(69, 17);
            this.rbtCustom.TabIndex = 2;
            this.rbtCustom.Text = "Custom";
            this.rbtCustom.UseVisualStyleBackColor = true;
            this.AcceptButton = (IButtonControl)this.btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = (IButtonControl)this.btnCancel;
            this.ClientSize = new System.Drawing.Size(307, 252);
            this.Controls.Add((Control)this.grbDetails);
            this.Controls.Add((Control)this.grbBottom);
            this.Controls.Add((Control)this.grbTop);
            this.Font = new System.Drawing.Font("Verdana", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OFAVCColorDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Volume Cluster Color Code";
            this.Load += new EventHandler(this.OFAVCColorDialog_Load);
            this.grbBottom.ResumeLayout(false);
            this.grbDetails.ResumeLayout(false);
            this.grbDetails.PerformLayout();
            this.grbTop.ResumeLayout(false);
            this.grbTop.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
