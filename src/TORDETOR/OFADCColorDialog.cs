/*
 * Dialog that edits an OFADCColorParameter as five rows, each with a show box, a bid colour and
 * size, and an ask colour and size. Load copies the sizes, show flags and colour mode into the
 * controls, then calls the radio handler. The handler fills the colour buttons either from a fresh
 * default parameter (Universal, buttons disabled) or from the parameter passed in (Custom). The
 * colour buttons share one set of custom swatches. OK builds a new parameter from the controls.
 * Cancel leaves ParameterValue as the object passed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// "Color Codes" of TORDETOR/Ninja: colour and font size of the bid volumes (Color1-5) and of the ask volumes
	/// (Color6-10) in the footprint rows, by their ratio: zero, strong (>= Strong Bid/Ask Level), weak (<= Weak
	/// Bid/Ask Level), positive, negative; and which of those five are shown. Universal shows the default colours
	/// (zero, positive and negative are then drawn in the chart's axis colour), Custom lets them be picked.
	/// </summary>
	public class OFADCColorDialog : Form
	{
		/// <summary>
		/// Row r names show box r, bid colour button r and ask colour button r + 5.
		/// </summary>
		private static readonly string[] _rowNames = { "Zero", "Strong", "Weak", "Positive", "Negative" };

		private OFADCColorParameter _parameterValue;
		/// <summary>
		/// Custom swatches of the colour picker, carried from one button click to the next and
		/// saved into the result on OK.
		/// </summary>
		private int[] _customColor;
		private Button[] _colorButtons = new Button[10];		// bid rows 0-4, ask rows 5-9
		private NumericUpDown[] _sizeBoxes = new NumericUpDown[10];
		private CheckBox[] _showBoxes = new CheckBox[5];
		private GroupBox grbTop;
		private Label lblType;
		private RadioButton rbtUniversal;
		private RadioButton rbtCustom;
		private GroupBox grbDetails;
		private GroupBox grbBottom;
		private Button btnOk;
		private Button btnCancel;

		/// <summary>
		/// Controls are filled on Load, not here, so the parameter's values appear only once the
		/// form is shown.
		/// </summary>
		public OFADCColorDialog(OFADCColorParameter parameterValue)
		{
			InitializeComponent();

			_parameterValue = parameterValue;
			_customColor = parameterValue.CustomColor;
		}

		/// <summary>
		/// Holds the object passed in until OK, then the new one built by btnOk_Click. The caller
		/// reads it after ShowDialog.
		/// </summary>
		public OFADCColorParameter ParameterValue
		{
			get { return _parameterValue; }
		}

		private void OFADCColorDialog_Load(object sender, EventArgs e)
		{
			OFADCColorParameter p = _parameterValue;
			int[] sizes = { p.SizeColor1, p.SizeColor2, p.SizeColor3, p.SizeColor4, p.SizeColor5, p.SizeColor6, p.SizeColor7, p.SizeColor8, p.SizeColor9, p.SizeColor10 };
			bool[] shows = { p.ShowZeroColor, p.ShowStrongColor, p.ShowWeakColor, p.ShowPositiveColor, p.ShowNegativeColor };

			// Clamped to the box's 1..72 range because NumericUpDown throws on a Value outside it.
			// For example, a stored 0 shows as 1 and is saved as 1 on OK.
			for (int i = 0; i < 10; i++)
				_sizeBoxes[i].Value = Math.Max(_sizeBoxes[i].Minimum, Math.Min(_sizeBoxes[i].Maximum, sizes[i]));
			for (int i = 0; i < 5; i++)
				_showBoxes[i].Checked = shows[i];

			// Any ColorCode other than Universal is shown as Custom.
			if (p.ColorCode == ColorCodeType.Universal)
				rbtUniversal.Checked = true;
			else
				rbtCustom.Checked = true;

			// Called directly because setting Checked raises CheckedChanged only on a change.
			// rbtUniversal starts checked, so for a Universal parameter the buttons would
			// otherwise stay unpainted.
			rbtUniversal_CheckedChanged(this, EventArgs.Empty);
		}

		private void rbtUniversal_CheckedChanged(object sender, EventArgs e)
		{
			// Either radio change reaches this handler, because the pair toggle together.
			// Switching to Custom reloads the passed-in colours, which drops any picks made since.
			OFADCColorParameter p = rbtUniversal.Checked ? new OFADCColorParameter() : _parameterValue;
			Color[] colors = { p.Color1, p.Color2, p.Color3, p.Color4, p.Color5, p.Color6, p.Color7, p.Color8, p.Color9, p.Color10 };

			for (int i = 0; i < 10; i++)
			{
				_colorButtons[i].BackColor = colors[i];
				// Disabled buttons still hold colours, and OK saves them: under Universal, the
				// defaults.
				_colorButtons[i].Enabled = rbtCustom.Checked;
			}
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			Button btn = (Button)sender;

			using (ColorDialog d = new ColorDialog())
			{
				// Swatches added in one pick stay for the next. Swatches changed in a cancelled
				// pick are not kept.
				d.CustomColors = _customColor;
				d.Color = btn.BackColor;

				if (d.ShowDialog() == DialogResult.OK)
				{
					btn.BackColor = d.Color;
					_customColor = d.CustomColors;
				}
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// A new object is built, so the one passed in is never modified.
			_parameterValue = new OFADCColorParameter
			{
				ColorCode = rbtUniversal.Checked ? ColorCodeType.Universal : ColorCodeType.Custom,
				Color1 = _colorButtons[0].BackColor,
				Color2 = _colorButtons[1].BackColor,
				Color3 = _colorButtons[2].BackColor,
				Color4 = _colorButtons[3].BackColor,
				Color5 = _colorButtons[4].BackColor,
				Color6 = _colorButtons[5].BackColor,
				Color7 = _colorButtons[6].BackColor,
				Color8 = _colorButtons[7].BackColor,
				Color9 = _colorButtons[8].BackColor,
				Color10 = _colorButtons[9].BackColor,
				SizeColor1 = (int)_sizeBoxes[0].Value,
				SizeColor2 = (int)_sizeBoxes[1].Value,
				SizeColor3 = (int)_sizeBoxes[2].Value,
				SizeColor4 = (int)_sizeBoxes[3].Value,
				SizeColor5 = (int)_sizeBoxes[4].Value,
				SizeColor6 = (int)_sizeBoxes[5].Value,
				SizeColor7 = (int)_sizeBoxes[6].Value,
				SizeColor8 = (int)_sizeBoxes[7].Value,
				SizeColor9 = (int)_sizeBoxes[8].Value,
				SizeColor10 = (int)_sizeBoxes[9].Value,
				ShowZeroColor = _showBoxes[0].Checked,
				ShowStrongColor = _showBoxes[1].Checked,
				ShowWeakColor = _showBoxes[2].Checked,
				ShowPositiveColor = _showBoxes[3].Checked,
				ShowNegativeColor = _showBoxes[4].Checked,
				CustomColor = _customColor
			};
		}

		private Label addLabel(Control parent, string text, int x, int y, int width)
		{
			Label lbl = new Label();
			lbl.Location = new Point(x, y);
			lbl.Size = new Size(width, 15);
			lbl.Text = text;
			lbl.TextAlign = ContentAlignment.MiddleCenter;
			parent.Controls.Add(lbl);
			return lbl;
		}

		/// <summary>
		/// Builds the detail table in code. Row r sits at y = 33 + 24r, with bid colour and size at
		/// x 104 and 174, and ask colour and size 126 further right. For example, row 2's ask
		/// button is index 7 at (230, 81). grbDetails is added before the top and bottom boxes, so
		/// WinForms docks it last and Fill takes the space they leave.
		/// </summary>
		private void InitializeComponent()
		{
			this.grbTop = new GroupBox();
			this.lblType = new Label();
			this.rbtUniversal = new RadioButton();
			this.rbtCustom = new RadioButton();
			this.grbDetails = new GroupBox();
			this.grbBottom = new GroupBox();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.grbTop.SuspendLayout();
			this.grbDetails.SuspendLayout();
			this.grbBottom.SuspendLayout();
			this.SuspendLayout();

			this.grbTop.Controls.Add(this.lblType);
			this.grbTop.Controls.Add(this.rbtUniversal);
			this.grbTop.Controls.Add(this.rbtCustom);
			this.grbTop.Dock = DockStyle.Top;
			this.grbTop.Name = "grbTop";
			this.grbTop.Size = new Size(358, 42);
			this.grbTop.TabIndex = 0;
			this.grbTop.TabStop = false;
			this.lblType.AutoSize = true;
			this.lblType.Location = new Point(12, 16);
			this.lblType.Name = "lblType";
			this.lblType.Text = "Type :";
			this.rbtUniversal.Checked = true;
			this.rbtUniversal.Location = new Point(99, 14);
			this.rbtUniversal.Name = "rbtUniversal";
			this.rbtUniversal.Size = new Size(90, 17);
			this.rbtUniversal.TabIndex = 1;
			this.rbtUniversal.TabStop = true;
			this.rbtUniversal.Text = "Universal";
			this.rbtUniversal.CheckedChanged += new EventHandler(this.rbtUniversal_CheckedChanged);
			this.rbtCustom.Location = new Point(194, 14);
			this.rbtCustom.Name = "rbtCustom";
			this.rbtCustom.Size = new Size(80, 17);
			this.rbtCustom.TabIndex = 2;
			this.rbtCustom.Text = "Custom";

			this.grbDetails.Dock = DockStyle.Fill;
			this.grbDetails.Name = "grbDetails";
			this.grbDetails.TabIndex = 1;
			this.grbDetails.TabStop = false;
			addLabel(this.grbDetails, "Show", 12, 15, 90);
			addLabel(this.grbDetails, "Bid", 104, 15, 66);
			addLabel(this.grbDetails, "Size", 174, 15, 48);
			addLabel(this.grbDetails, "Ask", 230, 15, 66);
			addLabel(this.grbDetails, "Size", 300, 15, 48);
			for (int row = 0; row < 5; row++)
			{
				int y = 33 + 24 * row;
				_showBoxes[row] = new CheckBox();
				_showBoxes[row].Location = new Point(16, y);
				_showBoxes[row].Size = new Size(86, 20);
				_showBoxes[row].Text = _rowNames[row] + " :";
				this.grbDetails.Controls.Add(_showBoxes[row]);

				for (int side = 0; side < 2; side++)
				{
					int i = row + 5 * side;
					_colorButtons[i] = new Button();
					_colorButtons[i].FlatStyle = FlatStyle.Flat;
					_colorButtons[i].Location = new Point(104 + 126 * side, y);
					_colorButtons[i].Size = new Size(66, 20);
					_colorButtons[i].UseVisualStyleBackColor = false;
					_colorButtons[i].Click += new EventHandler(this.btnColor_Click);
					_sizeBoxes[i] = new NumericUpDown();
					_sizeBoxes[i].Location = new Point(174 + 126 * side, y);
					_sizeBoxes[i].Size = new Size(48, 20);
					_sizeBoxes[i].Minimum = 1;
					_sizeBoxes[i].Maximum = 72;
					this.grbDetails.Controls.Add(_colorButtons[i]);
					this.grbDetails.Controls.Add(_sizeBoxes[i]);
				}
			}

			this.grbBottom.Controls.Add(this.btnCancel);
			this.grbBottom.Controls.Add(this.btnOk);
			this.grbBottom.Dock = DockStyle.Bottom;
			this.grbBottom.Name = "grbBottom";
			this.grbBottom.Size = new Size(358, 38);
			this.grbBottom.TabIndex = 2;
			this.grbBottom.TabStop = false;
			this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(219, 11);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(58, 23);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "&OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(285, 11);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(58, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;

			this.AcceptButton = this.btnOk;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(358, 242);
			this.Controls.Add(this.grbDetails);
			this.Controls.Add(this.grbBottom);
			this.Controls.Add(this.grbTop);
			this.Font = new Font("Verdana", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OFADCColorDialog";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Data Classification Color Code";
			this.Load += new EventHandler(this.OFADCColorDialog_Load);
			this.grbTop.ResumeLayout(false);
			this.grbTop.PerformLayout();
			this.grbDetails.ResumeLayout(false);
			this.grbBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
