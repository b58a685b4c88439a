/*
 * A dialog for editing twelve colors held in an OFAVC2ColorPrameter: buy, sell and neutral for
 * each of POC, Cluster, Value Area and VWAP. The constructor keeps the caller's object, Load
 * copies its mode and colors onto the radio buttons and button backgrounds, and the color buttons
 * then act as the working copy while the user picks. OK builds a new parameter object from those
 * backgrounds and the radio choice, which the caller reads through ParameterValue.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
 
using NinjaTrader.Cbi;
using NinjaTrader.Data; 

namespace NinjaTrader.TORDETOR
{
		public class OFAVC2ColorDialog : System.Windows.Forms.Form
		{
			/// <summary>
			/// Holds the caller's object until OK replaces it with a new instance built from the
			/// buttons.
			/// </summary>
			private OFAVC2ColorPrameter _parameterValue;
			
			private System.ComponentModel.IContainer components;

			private System.Windows.Forms.Label lblNeutral;
			private System.Windows.Forms.Button btnVWAPNeutral;
			private System.Windows.Forms.Button btnVANeutral;
			private System.Windows.Forms.Button btnClusterNeutral;
			private System.Windows.Forms.GroupBox grbBottom;
			private System.Windows.Forms.Button btnCancel;
			private System.Windows.Forms.Button btnOk;
			private System.Windows.Forms.Button btnPOCNeutral;
			private System.Windows.Forms.GroupBox grbTop;
			private System.Windows.Forms.Label lblType;
			private System.Windows.Forms.RadioButton rbtUniversal;
			private System.Windows.Forms.RadioButton rbtCustom;
			private System.Windows.Forms.Label lblSelling;
			private System.Windows.Forms.Button btnVWAPSell;
			private System.Windows.Forms.Button btnVASell;
			private System.Windows.Forms.Button btnClusterSell;
			private System.Windows.Forms.Label lblBuying;
			private System.Windows.Forms.GroupBox grbDetails;
			private System.Windows.Forms.Button btnPOCSell;
			private System.Windows.Forms.Button btnVWAPBuy;
			private System.Windows.Forms.Button btnVABuy;
			private System.Windows.Forms.Button btnClusterBuy;
			private System.Windows.Forms.Button btnPOCBuy;
			private System.Windows.Forms.Label lblVWAP;
			private System.Windows.Forms.Label lblValueArea;
			private System.Windows.Forms.Label lblCluster;
			private System.Windows.Forms.Label lblPOC;

			/// <summary>
			/// Runs when the form is shown, so the parameter must be set by then. Checking
			/// rbtCustom unchecks rbtUniversal, because both share grbTop, and that also fires
			/// rbtUniversal_CheckedChanged.
			/// </summary>
			private void OFAVC2ColorDialog_Load(object sender, System.EventArgs e)
			{
				if (_parameterValue.ColorCode == ColorCodeType.Universal)
				{
					rbtUniversal.Checked = true;
					ColorShow(false);
				}
				else
				{
					rbtCustom.Checked = true;
					ColorShow(true);
				}

				ColorSet();
			}
		/// <summary>
		/// Wired only to rbtUniversal, yet picking Custom fires it too by unchecking Universal.
		/// ColorSet reloads every button from _parameterValue, so switching mode discards colors
		/// picked since Load.
		/// </summary>
		private void rbtUniversal_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbtUniversal.Checked)
			{
				ColorShow(false);
			}
			else
			{
				ColorShow(true);
			}
			ColorSet();
		}
			
		/// <summary>
		/// The Buying column and the row labels stay visible in both modes; Universal mode shows
		/// only the buy buttons.
		/// </summary>
		private void ColorShow(bool isVisible)
		{
			// Show Labels
			lblBuying.Visible = isVisible;
			lblSelling.Visible = isVisible;
			lblNeutral.Visible = isVisible;

			// Show POC buttons
			btnPOCSell.Visible = isVisible;
			btnPOCNeutral.Visible = isVisible;

			// Show Clusters buttons
			btnClusterSell.Visible = isVisible;
			btnClusterNeutral.Visible = isVisible;

			// Show Value Area buttons
			btnVASell.Visible = isVisible;
			btnVANeutral.Visible = isVisible;

			// Show Vwap buttons
			btnVWAPSell.Visible = isVisible;
			btnVWAPNeutral.Visible = isVisible;
		}
		/// <summary>
		/// Button backgrounds are the only place picked colors live until btnOk_Click reads them
		/// back.
		/// </summary>
		private void ColorSet()
		{
			btnPOCBuy.BackColor = _parameterValue.POCBuyColor;
			btnPOCSell.BackColor = _parameterValue.POCSellColor;
			btnPOCNeutral.BackColor = _parameterValue.POCNeutralColor;

			btnClusterBuy.BackColor = _parameterValue.ClusterBuyColor;
			btnClusterSell.BackColor = _parameterValue.ClusterSellColor;
			btnClusterNeutral.BackColor = _parameterValue.ClusterNeutralColor;

			btnVABuy.BackColor = _parameterValue.VABuyColor;
			btnVASell.BackColor = _parameterValue.VASellColor;
			btnVANeutral.BackColor = _parameterValue.VANeutralColor;

			btnVWAPBuy.BackColor = _parameterValue.VwapBuyColor;
			btnVWAPSell.BackColor = _parameterValue.VwapSellColor;
			btnVWAPNeutral.BackColor = _parameterValue.VwapNeutralColor;
		}
		/// <summary>
		/// Shared by all twelve color buttons; sender tells which button to recolor. The palette is
		/// seeded from the parameter and written back into the current object, so it survives into
		/// the next opening even if the dialog is then cancelled.
		/// </summary>
		private void btnColor_Click(object sender, System.EventArgs e)
		{
			ColorDialog dlg;
			dlg = new ColorDialog();
			dlg.CustomColors = _parameterValue.CustomColor;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Button btn = sender as Button;
				if (btn != null) 
				{
					btn.BackColor = dlg.Color;
				}
				_parameterValue.CustomColor = dlg.CustomColors;
			}
		}

		/// <summary>
		/// Runs before the form closes with OK, since btnOk has DialogResult.OK. The palette is
		/// saved first because the new instance would not carry it over. Hidden sell and neutral
		/// buttons are still read in Universal mode.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			int[] customColor = _parameterValue.CustomColor;
			_parameterValue = new OFAVC2ColorPrameter();
            if (rbtUniversal.Checked)
            {
                _parameterValue.ColorCode = ColorCodeType.Universal;
            }
            else
            {
                _parameterValue.ColorCode = ColorCodeType.Custom;
            }

			_parameterValue.POCBuyColor = btnPOCBuy.BackColor;
			_parameterValue.POCSellColor = btnPOCSell.BackColor;
			_parameterValue.POCNeutralColor = btnPOCNeutral.BackColor;
			_parameterValue.ClusterBuyColor = btnClusterBuy.BackColor;
			_parameterValue.ClusterSellColor = btnClusterSell.BackColor;
			_parameterValue.ClusterNeutralColor = btnClusterNeutral.BackColor;
			_parameterValue.VABuyColor = btnVABuy.BackColor;
			_parameterValue.VASellColor = btnVASell.BackColor;
			_parameterValue.VANeutralColor = btnVANeutral.BackColor;
			_parameterValue.VwapBuyColor = btnVWAPBuy.BackColor;
			_parameterValue.VwapSellColor = btnVWAPSell.BackColor;
			_parameterValue.VwapNeutralColor = btnVWAPNeutral.BackColor;
			_parameterValue.CustomColor = customColor;
		}

		/// <summary>
		/// Controls must exist before Load, which reads and writes them.
		/// </summary>
		public OFAVC2ColorDialog(OFAVC2ColorPrameter parameterValue)
		{
			InitializeComponent();

			_parameterValue = parameterValue;
        }

		/// <summary>
		/// Meant to be read after ShowDialog returns OK, when it refers to the newly built
		/// instance.
		/// </summary>
		public OFAVC2ColorPrameter ParameterValue
		{
			get {return _parameterValue;}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblNeutral = new System.Windows.Forms.Label();
            this.btnVWAPNeutral = new System.Windows.Forms.Button();
            this.btnVANeutral = new System.Windows.Forms.Button();
            this.btnClusterNeutral = new System.Windows.Forms.Button();
            this.grbBottom = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnPOCNeutral = new System.Windows.Forms.Button();
            this.grbTop = new System.Windows.Forms.GroupBox();
            this.lblType = new System.Windows.Forms.Label();
            this.rbtUniversal = new System.Windows.Forms.RadioButton();
            this.rbtCustom = new System.Windows.Forms.RadioButton();
            this.lblSelling = new System.Windows.Forms.Label();
            this.btnVWAPSell = new System.Windows.Forms.Button();
            this.btnVASell = new System.Windows.Forms.Button();
            this.btnClusterSell = new System.Windows.Forms.Button();
            this.lblBuying = new System.Windows.Forms.Label();
            this.grbDetails = new System.Windows.Forms.GroupBox();
            this.btnPOCSell = new System.Windows.Forms.Button();
            this.btnVWAPBuy = new System.Windows.Forms.Button();
            this.btnVABuy = new System.Windows.Forms.Button();
            this.btnClusterBuy = new System.Windows.Forms.Button();
            this.btnPOCBuy = new System.Windows.Forms.Button();
            this.lblVWAP = new System.Windows.Forms.Label();
            this.lblValueArea = new System.Windows.Forms.Label();
            this.lblCluster = new System.Windows.Forms.Label();
            this.lblPOC = new System.Windows.Forms.Label();
            this.grbBottom.SuspendLayout();
            this.grbTop.SuspendLayout();
            this.grbDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNeutral
            // 
            this.lblNeutral.Location = new System.Drawing.Point(226, 47);
            this.lblNeutral.Name = "lblNeutral";
            this.lblNeutral.Size = new System.Drawing.Size(66, 15);
            this.lblNeutral.TabIndex = 2;
            this.lblNeutral.Text = "Neutral";
            this.lblNeutral.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnVWAPNeutral
            // 
            this.btnVWAPNeutral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btnVWAPNeutral.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVWAPNeutral.Location = new System.Drawing.Point(226, 126);
            this.btnVWAPNeutral.Name = "btnVWAPNeutral";
            this.btnVWAPNeutral.Size = new System.Drawing.Size(66, 20);
            this.btnVWAPNeutral.TabIndex = 18;
            this.btnVWAPNeutral.Tag = "4";
            this.btnVWAPNeutral.UseVisualStyleBackColor = false;
            this.btnVWAPNeutral.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnVANeutral
            // 
            this.btnVANeutral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(133)))), ((int)(((byte)(133)))));
            this.btnVANeutral.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVANeutral.Location = new System.Drawing.Point(226, 105);
            this.btnVANeutral.Name = "btnVANeutral";
            this.btnVANeutral.Size = new System.Drawing.Size(66, 20);
            this.btnVANeutral.TabIndex = 14;
            this.btnVANeutral.Tag = "3";
            this.btnVANeutral.UseVisualStyleBackColor = false;
            this.btnVANeutral.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnClusterNeutral
            // 
            this.btnClusterNeutral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(133)))), ((int)(((byte)(133)))));
            this.btnClusterNeutral.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClusterNeutral.Location = new System.Drawing.Point(226, 84);
            this.btnClusterNeutral.Name = "btnClusterNeutral";
            this.btnClusterNeutral.Size = new System.Drawing.Size(66, 20);
            this.btnClusterNeutral.TabIndex = 10;
            this.btnClusterNeutral.Tag = "2";
            this.btnClusterNeutral.UseVisualStyleBackColor = false;
            this.btnClusterNeutral.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // grbBottom
            // 
            this.grbBottom.Controls.Add(this.btnCancel);
            this.grbBottom.Controls.Add(this.btnOk);
            this.grbBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grbBottom.Location = new System.Drawing.Point(3, 155);
            this.grbBottom.Name = "grbBottom";
            this.grbBottom.Size = new System.Drawing.Size(305, 35);
            this.grbBottom.TabIndex = 5;
            this.grbBottom.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(232, 11);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(58, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(166, 11);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(58, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnPOCNeutral
            // 
            this.btnPOCNeutral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btnPOCNeutral.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPOCNeutral.Location = new System.Drawing.Point(226, 63);
            this.btnPOCNeutral.Name = "btnPOCNeutral";
            this.btnPOCNeutral.Size = new System.Drawing.Size(66, 20);
            this.btnPOCNeutral.TabIndex = 6;
            this.btnPOCNeutral.Tag = "1";
            this.btnPOCNeutral.UseVisualStyleBackColor = false;
            this.btnPOCNeutral.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // grbTop
            // 
            this.grbTop.Controls.Add(this.lblType);
            this.grbTop.Controls.Add(this.rbtUniversal);
            this.grbTop.Controls.Add(this.rbtCustom);
            this.grbTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.grbTop.Location = new System.Drawing.Point(0, 0);
            this.grbTop.Name = "grbTop";
            this.grbTop.Size = new System.Drawing.Size(311, 44);
            this.grbTop.TabIndex = 3;
            this.grbTop.TabStop = false;
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(12, 16);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(37, 13);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "Type :";
            // 
            // rbtUniversal
            // 
            this.rbtUniversal.Checked = true;
            this.rbtUniversal.Location = new System.Drawing.Point(99, 14);
            this.rbtUniversal.Name = "rbtUniversal";
            this.rbtUniversal.Size = new System.Drawing.Size(78, 17);
            this.rbtUniversal.TabIndex = 1;
            this.rbtUniversal.TabStop = true;
            this.rbtUniversal.Text = "Universal";
            this.rbtUniversal.UseVisualStyleBackColor = true;
            this.rbtUniversal.CheckedChanged += new System.EventHandler(this.rbtUniversal_CheckedChanged);
            // 
            // rbtCustom
            // 
            this.rbtCustom.Location = new System.Drawing.Point(194, 14);
            this.rbtCustom.Name = "rbtCustom";
            this.rbtCustom.Size = new System.Drawing.Size(69, 17);
            this.rbtCustom.TabIndex = 2;
            this.rbtCustom.Text = "Custom";
            this.rbtCustom.UseVisualStyleBackColor = true;
            // 
            // lblSelling
            // 
            this.lblSelling.Location = new System.Drawing.Point(153, 47);
            this.lblSelling.Name = "lblSelling";
            this.lblSelling.Size = new System.Drawing.Size(66, 15);
            this.lblSelling.TabIndex = 1;
            this.lblSelling.Text = "Selling";
            this.lblSelling.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnVWAPSell
            // 
            this.btnVWAPSell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnVWAPSell.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVWAPSell.Location = new System.Drawing.Point(153, 126);
            this.btnVWAPSell.Name = "btnVWAPSell";
            this.btnVWAPSell.Size = new System.Drawing.Size(66, 20);
            this.btnVWAPSell.TabIndex = 17;
            this.btnVWAPSell.Tag = "4";
            this.btnVWAPSell.UseVisualStyleBackColor = false;
            this.btnVWAPSell.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnVASell
            // 
            this.btnVASell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.btnVASell.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVASell.Location = new System.Drawing.Point(153, 105);
            this.btnVASell.Name = "btnVASell";
            this.btnVASell.Size = new System.Drawing.Size(66, 20);
            this.btnVASell.TabIndex = 13;
            this.btnVASell.Tag = "3";
            this.btnVASell.UseVisualStyleBackColor = false;
            this.btnVASell.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnClusterSell
            // 
            this.btnClusterSell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.btnClusterSell.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClusterSell.Location = new System.Drawing.Point(153, 84);
            this.btnClusterSell.Name = "btnClusterSell";
            this.btnClusterSell.Size = new System.Drawing.Size(66, 20);
            this.btnClusterSell.TabIndex = 9;
            this.btnClusterSell.Tag = "2";
            this.btnClusterSell.UseVisualStyleBackColor = false;
            this.btnClusterSell.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // lblBuying
            // 
            this.lblBuying.Location = new System.Drawing.Point(80, 47);
            this.lblBuying.Name = "lblBuying";
            this.lblBuying.Size = new System.Drawing.Size(66, 15);
            this.lblBuying.TabIndex = 0;
            this.lblBuying.Text = "Buying";
            this.lblBuying.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grbDetails
            // 
            this.grbDetails.Controls.Add(this.grbBottom);
            this.grbDetails.Controls.Add(this.lblNeutral);
            this.grbDetails.Controls.Add(this.btnVWAPNeutral);
            this.grbDetails.Controls.Add(this.btnVANeutral);
            this.grbDetails.Controls.Add(this.btnClusterNeutral);
            this.grbDetails.Controls.Add(this.btnPOCNeutral);
            this.grbDetails.Controls.Add(this.lblSelling);
            this.grbDetails.Controls.Add(this.btnVWAPSell);
            this.grbDetails.Controls.Add(this.btnVASell);
            this.grbDetails.Controls.Add(this.btnClusterSell);
            this.grbDetails.Controls.Add(this.btnPOCSell);
            this.grbDetails.Controls.Add(this.lblBuying);
            this.grbDetails.Controls.Add(this.btnVWAPBuy);
            this.grbDetails.Controls.Add(this.btnVABuy);
            this.grbDetails.Controls.Add(this.btnClusterBuy);
            this.grbDetails.Controls.Add(this.btnPOCBuy);
            this.grbDetails.Controls.Add(this.lblVWAP);
            this.grbDetails.Controls.Add(this.lblValueArea);
            this.grbDetails.Controls.Add(this.lblCluster);
            this.grbDetails.Controls.Add(this.lblPOC);
            this.grbDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grbDetails.Location = new System.Drawing.Point(0, 0);
            this.grbDetails.Name = "grbDetails";
            this.grbDetails.Size = new System.Drawing.Size(311, 193);
            this.grbDetails.TabIndex = 4;
            this.grbDetails.TabStop = false;
            // 
            // btnPOCSell
            // 
            this.btnPOCSell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnPOCSell.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPOCSell.Location = new System.Drawing.Point(153, 63);
            this.btnPOCSell.Name = "btnPOCSell";
            this.btnPOCSell.Size = new System.Drawing.Size(66, 20);
            this.btnPOCSell.TabIndex = 5;
            this.btnPOCSell.Tag = "1";
            this.btnPOCSell.UseVisualStyleBackColor = false;
            this.btnPOCSell.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnVWAPBuy
            // 
            this.btnVWAPBuy.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.btnVWAPBuy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVWAPBuy.Location = new System.Drawing.Point(80, 126);
            this.btnVWAPBuy.Name = "btnVWAPBuy";
            this.btnVWAPBuy.Size = new System.Drawing.Size(66, 20);
            this.btnVWAPBuy.TabIndex = 16;
            this.btnVWAPBuy.Tag = "4";
            this.btnVWAPBuy.UseVisualStyleBackColor = false;
            this.btnVWAPBuy.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnVABuy
            // 
            this.btnVABuy.BackColor = System.Drawing.Color.Maroon;
            this.btnVABuy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVABuy.Location = new System.Drawing.Point(80, 105);
            this.btnVABuy.Name = "btnVABuy";
            this.btnVABuy.Size = new System.Drawing.Size(66, 20);
            this.btnVABuy.TabIndex = 12;
            this.btnVABuy.Tag = "3";
            this.btnVABuy.UseVisualStyleBackColor = false;
            this.btnVABuy.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnClusterBuy
            // 
            this.btnClusterBuy.BackColor = System.Drawing.Color.Maroon;
            this.btnClusterBuy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClusterBuy.Location = new System.Drawing.Point(80, 84);
            this.btnClusterBuy.Name = "btnClusterBuy";
            this.btnClusterBuy.Size = new System.Drawing.Size(66, 20);
            this.btnClusterBuy.TabIndex = 8;
            this.btnClusterBuy.Tag = "2";
            this.btnClusterBuy.UseVisualStyleBackColor = false;
            this.btnClusterBuy.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnPOCBuy
            // 
            this.btnPOCBuy.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.btnPOCBuy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPOCBuy.Location = new System.Drawing.Point(80, 63);
            this.btnPOCBuy.Name = "btnPOCBuy";
            this.btnPOCBuy.Size = new System.Drawing.Size(66, 20);
            this.btnPOCBuy.TabIndex = 4;
            this.btnPOCBuy.Tag = "1";
            this.btnPOCBuy.UseVisualStyleBackColor = false;
            this.btnPOCBuy.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // lblVWAP
            // 
            this.lblVWAP.AutoSize = true;
            this.lblVWAP.Location = new System.Drawing.Point(16, 130);
            this.lblVWAP.Name = "lblVWAP";
            this.lblVWAP.Size = new System.Drawing.Size(45, 13);
            this.lblVWAP.TabIndex = 15;
            this.lblVWAP.Text = "VWAP :";
            // 
            // lblValueArea
            // 
            this.lblValueArea.AutoSize = true;
            this.lblValueArea.Location = new System.Drawing.Point(16, 109);
            this.lblValueArea.Name = "lblValueArea";
            this.lblValueArea.Size = new System.Drawing.Size(65, 13);
            this.lblValueArea.TabIndex = 11;
            this.lblValueArea.Text = "Value Area :";
            // 
            // lblCluster
            // 
            this.lblCluster.AutoSize = true;
            this.lblCluster.Location = new System.Drawing.Point(16, 88);
            this.lblCluster.Name = "lblCluster";
            this.lblCluster.Size = new System.Drawing.Size(45, 13);
            this.lblCluster.TabIndex = 7;
            this.lblCluster.Text = "Cluster :";
            // 
            // lblPOC
            // 
            this.lblPOC.AutoSize = true;
            this.lblPOC.Location = new System.Drawing.Point(16, 67);
            this.lblPOC.Name = "lblPOC";
            this.lblPOC.Size = new System.Drawing.Size(35, 13);
            this.lblPOC.TabIndex = 3;
            this.lblPOC.Text = "POC :";
            // 
            // OFAVC2ColorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(311, 193);
            this.Controls.Add(this.grbTop);
            this.Controls.Add(this.grbDetails);
            this.Name = "OFAVC2ColorDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OFAVC2ColorDialog";
            this.Load += new System.EventHandler(this.OFAVC2ColorDialog_Load);
            this.grbBottom.ResumeLayout(false);
            this.grbTop.ResumeLayout(false);
            this.grbTop.PerformLayout();
            this.grbDetails.ResumeLayout(false);
            this.grbDetails.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
