/*
 * Edits a momentum pattern in a modal dialog with buying and selling tables, each having a Bid
 * column and an Ask column of drop-down lists, and a row count chosen by a spinner. On load,
 * SetData builds the rows from the pattern's Rows and copies each entry into its combo box. Set
 * rebuilds the rows at the spinner's count, and OK builds a new pattern and reads every combo
 * back. Combos are matched to pattern entries only by Name (side and column) and Tag (row index),
 * so SetRows, SetData and btnOk_Click must use the same strings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Core;
using NinjaTrader;

namespace NinjaTrader.TORDETOR
{
    public class TORDETORMomentumDialog : Form
    {
        /// <summary>
        /// Holds the pattern passed in until OK replaces it with a new object; Cancel has no
        /// handler, so it leaves the original reference in place.
        /// </summary>
        private TORDETORMomentumPattern _parameterValue;
        /// <summary>
        /// Row count of the combos now shown, set by SetData and btnSet_Click, and used by OK to
        /// size the new pattern.
        /// </summary>
        private int _rows;
        private System.ComponentModel.IContainer components;
        private Button btnOk;
        private GroupBox grbBottom;
        private Button btnCancel;
        private GroupBox grbDetails;
        private GroupBox grbTop;
        private NumericUpDown nudRows;
        private Label lblType;
        private Panel panBMMain;
        private Panel panTop;
        private Panel panBottom;
        private FlowLayoutPanel panMiddle;
        private Label lblBM;
        private Button btnSet;
        private Label lblBMBid;
        private Label lblBMAsk;
        private Panel pnlSMMain;
        private FlowLayoutPanel panSMMiddle;
        private Panel panSMBottom;
        private Label lblSMAsk;
        private Label lblSMBid;
        private Panel panSMTop;
        private Label lblSM;

        public TORDETORMomentumDialog(TORDETORMomentumPattern emPattern)
        {
            InitializeComponent();

            // Nothing is copied into the controls here; that waits for the Load event, which calls
            // SetData.
            _parameterValue = emPattern;
        }

        public TORDETORMomentumPattern ParameterValue
        {
            get { return _parameterValue; }
        }




        /// <summary>
        /// SetRows must run before the loops so the combos exist to be filled. The pattern's Rows
        /// must lie within the spinner's 1 to 10 range, or the Value assignment throws.
        /// </summary>
        void SetData()
        {
            _rows = _parameterValue.Rows;
            nudRows.Value = _rows;
            SetRows(_rows);

            foreach (Control cont in this.panMiddle.Controls)
            {
                if (cont is ComboBox)
                {
                    ComboBox box = cont as ComboBox;

                    switch (box.Name)
                    {

                        case "BMBid":
                            // Tag is the row index given in SetRows, so each combo selects the
                            // item whose ParameterValue equals the entry at that row.
                            box.SelectedValue = _parameterValue.PatternBuying[Convert.ToInt32(box.Tag)].Bid;
                            break;

                        case "BMAsk":
                            box.SelectedValue = _parameterValue.PatternBuying[Convert.ToInt32(box.Tag)].Ask;
                            break;

                        default:
                            break;

                    }
                }
            }

            foreach (Control cont in this.panSMMiddle.Controls)
            {
                if (cont is ComboBox)
                {
                    ComboBox box = cont as ComboBox;

                    switch (box.Name)
                    {

                        case "SMBid":
                            box.SelectedValue = _parameterValue.PatternSelling[Convert.ToInt32(box.Tag)].Bid;
                            break;

                        case "SMAsk":
                            box.SelectedValue = _parameterValue.PatternSelling[Convert.ToInt32(box.Tag)].Ask;
                            break;

                        default:
                            break;

                    }
                }
            }

        }


        /// <summary>
        /// Changes only the shown rows; SetRows recreates every combo, so selections made before
        /// Set are dropped and the pattern itself is untouched until OK.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            _rows = Convert.ToInt32(this.nudRows.Value);

            SetRows(_rows);
        }


        /// <summary>
        /// Old combos are disposed from last to first, because disposing a child removes it from
        /// its parent's collection and would shift later indices. Bid combos are added before Ask
        /// combos to the top-down flow panel, and the form height set at the end fits exactly rows
        /// combos per column, so the Ask combos wrap into a second column beside the Bid ones.
        /// </summary>
        void SetRows(int rows)
        {
            for (int i = this.panMiddle.Controls.Count - 1; i >= 0; i--)
                this.panMiddle.Controls[i].Dispose();
            for (int i = this.panSMMiddle.Controls.Count - 1; i >= 0; i--)
                this.panSMMiddle.Controls[i].Dispose();
            this.panMiddle.Controls.Clear();
            this.panSMMiddle.Controls.Clear();

            // Taken from the last Bid combo; it stays 0 when rows is 0.
            int cmbHeight = 0;

            for (int i = 0; i < rows; i++)
            {
                ComboBox cmb = new ComboBox();
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                cmb.Margin = new System.Windows.Forms.Padding(0);
                cmb.Name = "BMBid";
                cmb.Width = 133;
                cmb.Tag = i;
                cmb.ValueMember = "ParameterValue";
                cmb.DisplayMember = "ParameterType";

                cmb.DataSource = OFAEMParameterCollection.GetParametert();

                this.panMiddle.Controls.Add(cmb);

                cmbHeight = cmb.Height;
            }

            for (int i = 0; i < rows; i++)
            {
                ComboBox cmb = new ComboBox();
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                cmb.Margin = new System.Windows.Forms.Padding(0);
                cmb.Name = "BMAsk";
                cmb.Width = 133;
                cmb.Tag = i;
                cmb.ValueMember = "ParameterValue";
                cmb.DisplayMember = "ParameterType";

                cmb.DataSource = OFAEMParameterCollection.GetParametert();


                this.panMiddle.Controls.Add(cmb);
            }


            for (int i = 0; i < rows; i++)
            {
                ComboBox cmb = new ComboBox();
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                cmb.Margin = new System.Windows.Forms.Padding(0);
                cmb.Name = "SMBid";
                cmb.Width = 133;
                cmb.Tag = i;
                cmb.ValueMember = "ParameterValue";
                cmb.DisplayMember = "ParameterType";

                cmb.DataSource = OFAEMParameterCollection.GetParametert();

                this.panSMMiddle.Controls.Add(cmb);
            }

            for (int i = 0; i < rows; i++)
            {
                ComboBox cmb = new ComboBox();
                cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                cmb.Margin = new System.Windows.Forms.Padding(0);
                cmb.Name = "SMAsk";
                cmb.Width = 133;
                cmb.Tag = i;
                cmb.ValueMember = "ParameterValue";
                cmb.DisplayMember = "ParameterType";
                cmb.DataSource = OFAEMParameterCollection.GetParametert();


                this.panSMMiddle.Controls.Add(cmb);
            }

            // With a combo height of 21 and 3 rows this gives 63 + 180 = 243; the 180 is a fixed
            // allowance added to the lists' height.
            this.ClientSize = new System.Drawing.Size(567, (cmbHeight * rows) + 180);
        }

        /// <summary>
        /// Runs once, before the dialog is first shown.
        /// </summary>
        private void TORDETORMomentumDialog_Load(object sender, EventArgs e)
        {
            SetData();
        }

        /// <summary>
        /// btnOk's DialogResult is OK, so the dialog closes after this handler returns.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Indexing by Tag relies on the new pattern holding at least _rows buying and selling
            // entries.
            _parameterValue = new TORDETORMomentumPattern(_rows);
            foreach (Control cont in this.panMiddle.Controls)
            {
                if (cont is ComboBox)
                {
                    ComboBox box = cont as ComboBox;
                    if (box != null)
                    {
                        switch (box.Name)
                        {

                            case "BMBid":
                                // The cast relies on the combo's ParameterValue members being
                                // TORDETORPatternType values.
                                _parameterValue.PatternBuying[Convert.ToInt32(box.Tag)].Bid = (TORDETORPatternType)box.SelectedValue;
                                break;

                            case "BMAsk":
                                _parameterValue.PatternBuying[Convert.ToInt32(box.Tag)].Ask = (TORDETORPatternType)box.SelectedValue;
                                break;

                            default:
                                break;

                        }
                    }
                }
            }

            foreach (Control cont in this.panSMMiddle.Controls)
            {
                if (cont is ComboBox)
                {
                    ComboBox box = cont as ComboBox;
                    if (box != null)
                    {
                        switch (box.Name)
                        {

                            case "SMBid":
                                _parameterValue.PatternSelling[Convert.ToInt32(box.Tag)].Bid = (TORDETORPatternType)box.SelectedValue;
                                break;

                            case "SMAsk":
                                _parameterValue.PatternSelling[Convert.ToInt32(box.Tag)].Ask = (TORDETORPatternType)box.SelectedValue;
                                break;

                            default:
                                break;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are released here; the combos made in SetRows are children
            // of the flow panels and are disposed with the form's control tree.
            if (disposing)
            {
                if (components != null)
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
            this.btnOk = new System.Windows.Forms.Button();
            this.grbBottom = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grbDetails = new System.Windows.Forms.GroupBox();
            this.pnlSMMain = new System.Windows.Forms.Panel();
            this.panSMMiddle = new System.Windows.Forms.FlowLayoutPanel();
            this.panSMBottom = new System.Windows.Forms.Panel();
            this.lblSMAsk = new System.Windows.Forms.Label();
            this.lblSMBid = new System.Windows.Forms.Label();
            this.panSMTop = new System.Windows.Forms.Panel();
            this.lblSM = new System.Windows.Forms.Label();
            this.panBMMain = new System.Windows.Forms.Panel();
            this.panMiddle = new System.Windows.Forms.FlowLayoutPanel();
            this.panBottom = new System.Windows.Forms.Panel();
            this.lblBMAsk = new System.Windows.Forms.Label();
            this.lblBMBid = new System.Windows.Forms.Label();
            this.panTop = new System.Windows.Forms.Panel();
            this.lblBM = new System.Windows.Forms.Label();
            this.grbTop = new System.Windows.Forms.GroupBox();
            this.btnSet = new System.Windows.Forms.Button();
            this.nudRows = new System.Windows.Forms.NumericUpDown();
            this.lblType = new System.Windows.Forms.Label();
            this.grbBottom.SuspendLayout();
            this.grbDetails.SuspendLayout();
            this.pnlSMMain.SuspendLayout();
            this.panSMBottom.SuspendLayout();
            this.panSMTop.SuspendLayout();
            this.panBMMain.SuspendLayout();
            this.panBottom.SuspendLayout();
            this.panTop.SuspendLayout();
            this.grbTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRows)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(430, 9);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(58, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // grbBottom
            // 
            this.grbBottom.Controls.Add(this.btnCancel);
            this.grbBottom.Controls.Add(this.btnOk);
            this.grbBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grbBottom.Location = new System.Drawing.Point(0, 200);
            this.grbBottom.Name = "grbBottom";
            this.grbBottom.Size = new System.Drawing.Size(567, 38);
            this.grbBottom.TabIndex = 2;
            this.grbBottom.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(496, 9);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(58, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grbDetails
            // 
            this.grbDetails.Controls.Add(this.pnlSMMain);
            this.grbDetails.Controls.Add(this.panBMMain);
            this.grbDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grbDetails.Location = new System.Drawing.Point(0, 42);
            this.grbDetails.Name = "grbDetails";
            this.grbDetails.Size = new System.Drawing.Size(567, 158);
            this.grbDetails.TabIndex = 1;
            this.grbDetails.TabStop = false;
            // 
            // pnlSMMain
            // 
            this.pnlSMMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlSMMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSMMain.Controls.Add(this.panSMMiddle);
            this.pnlSMMain.Controls.Add(this.panSMBottom);
            this.pnlSMMain.Controls.Add(this.panSMTop);
            this.pnlSMMain.Location = new System.Drawing.Point(285, 29);
            this.pnlSMMain.Name = "pnlSMMain";
            this.pnlSMMain.Size = new System.Drawing.Size(271, 105);
            this.pnlSMMain.TabIndex = 1;
            // 
            // panSMMiddle
            // 
            this.panSMMiddle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panSMMiddle.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panSMMiddle.Location = new System.Drawing.Point(0, 40);
            this.panSMMiddle.Name = "panSMMiddle";
            this.panSMMiddle.Size = new System.Drawing.Size(269, 63);
            this.panSMMiddle.TabIndex = 1;
            // 
            // panSMBottom
            // 
            this.panSMBottom.Controls.Add(this.lblSMAsk);
            this.panSMBottom.Controls.Add(this.lblSMBid);
            this.panSMBottom.Dock = System.Windows.Forms.DockStyle.Top;
            this.panSMBottom.Location = new System.Drawing.Point(0, 20);
            this.panSMBottom.Name = "panSMBottom";
            this.panSMBottom.Size = new System.Drawing.Size(269, 20);
            this.panSMBottom.TabIndex = 2;
            // 
            // lblSMAsk
            // 
            this.lblSMAsk.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblSMAsk.Location = new System.Drawing.Point(136, 0);
            this.lblSMAsk.Name = "lblSMAsk";
            this.lblSMAsk.Size = new System.Drawing.Size(133, 20);
            this.lblSMAsk.TabIndex = 1;
            this.lblSMAsk.Text = "Ask";
            this.lblSMAsk.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblSMBid
            // 
            this.lblSMBid.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblSMBid.Location = new System.Drawing.Point(0, 0);
            this.lblSMBid.Name = "lblSMBid";
            this.lblSMBid.Size = new System.Drawing.Size(133, 20);
            this.lblSMBid.TabIndex = 0;
            this.lblSMBid.Text = "Bid";
            this.lblSMBid.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panSMTop
            // 
            this.panSMTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panSMTop.Controls.Add(this.lblSM);
            this.panSMTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panSMTop.Location = new System.Drawing.Point(0, 0);
            this.panSMTop.Name = "panSMTop";
            this.panSMTop.Size = new System.Drawing.Size(269, 20);
            this.panSMTop.TabIndex = 0;
            // 
            // lblSM
            // 
            this.lblSM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSM.Location = new System.Drawing.Point(0, 0);
            this.lblSM.Name = "lblSM";
            this.lblSM.Size = new System.Drawing.Size(267, 18);
            this.lblSM.TabIndex = 0;
            this.lblSM.Text = "Selling Momentum";
            this.lblSM.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panBMMain
            // 
            this.panBMMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.panBMMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panBMMain.Controls.Add(this.panMiddle);
            this.panBMMain.Controls.Add(this.panBottom);
            this.panBMMain.Controls.Add(this.panTop);
            this.panBMMain.Location = new System.Drawing.Point(10, 29);
            this.panBMMain.Name = "panBMMain";
            this.panBMMain.Size = new System.Drawing.Size(271, 105);
            this.panBMMain.TabIndex = 0;
            // 
            // panMiddle
            // 
            this.panMiddle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panMiddle.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panMiddle.Location = new System.Drawing.Point(0, 40);
            this.panMiddle.Name = "panMiddle";
            this.panMiddle.Size = new System.Drawing.Size(269, 63);
            this.panMiddle.TabIndex = 1;
            // 
            // panBottom
            // 
            this.panBottom.Controls.Add(this.lblBMAsk);
            this.panBottom.Controls.Add(this.lblBMBid);
            this.panBottom.Dock = System.Windows.Forms.DockStyle.Top;
            this.panBottom.Location = new System.Drawing.Point(0, 20);
            this.panBottom.Name = "panBottom";
            this.panBottom.Size = new System.Drawing.Size(269, 20);
            this.panBottom.TabIndex = 2;
            // 
            // lblBMAsk
            // 
            this.lblBMAsk.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblBMAsk.Location = new System.Drawing.Point(136, 0);
            this.lblBMAsk.Name = "lblBMAsk";
            this.lblBMAsk.Size = new System.Drawing.Size(133, 20);
            this.lblBMAsk.TabIndex = 1;
            this.lblBMAsk.Text = "Ask";
            this.lblBMAsk.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblBMBid
            // 
            this.lblBMBid.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblBMBid.Location = new System.Drawing.Point(0, 0);
            this.lblBMBid.Name = "lblBMBid";
            this.lblBMBid.Size = new System.Drawing.Size(133, 20);
            this.lblBMBid.TabIndex = 0;
            this.lblBMBid.Text = "Bid";
            this.lblBMBid.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panTop
            // 
            this.panTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panTop.Controls.Add(this.lblBM);
            this.panTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panTop.Location = new System.Drawing.Point(0, 0);
            this.panTop.Name = "panTop";
            this.panTop.Size = new System.Drawing.Size(269, 20);
            this.panTop.TabIndex = 0;
            // 
            // lblBM
            // 
            this.lblBM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblBM.Location = new System.Drawing.Point(0, 0);
            this.lblBM.Name = "lblBM";
            this.lblBM.Size = new System.Drawing.Size(267, 18);
            this.lblBM.TabIndex = 0;
            this.lblBM.Text = "Buying Momentum";
            this.lblBM.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grbTop
            // 
            this.grbTop.Controls.Add(this.btnSet);
            this.grbTop.Controls.Add(this.nudRows);
            this.grbTop.Controls.Add(this.lblType);
            this.grbTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.grbTop.Location = new System.Drawing.Point(0, 0);
            this.grbTop.Name = "grbTop";
            this.grbTop.Size = new System.Drawing.Size(567, 42);
            this.grbTop.TabIndex = 0;
            this.grbTop.TabStop = false;
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(187, 13);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(56, 23);
            this.btnSet.TabIndex = 2;
            this.btnSet.Text = "Set";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // nudRows
            // 
            this.nudRows.Location = new System.Drawing.Point(98, 14);
            this.nudRows.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudRows.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudRows.Name = "nudRows";
            this.nudRows.Size = new System.Drawing.Size(83, 21);
            this.nudRows.TabIndex = 1;
            this.nudRows.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudRows.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(12, 16);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(80, 13);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "No of Rows :";
            // 
            // TORDETORMomentumDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(567, 238);
            this.Controls.Add(this.grbDetails);
            this.Controls.Add(this.grbBottom);
            this.Controls.Add(this.grbTop);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TORDETORMomentumDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Momentum Map";
            this.Load += new System.EventHandler(this.TORDETORMomentumDialog_Load);
            this.grbBottom.ResumeLayout(false);
            this.grbDetails.ResumeLayout(false);
            this.pnlSMMain.ResumeLayout(false);
            this.panSMBottom.ResumeLayout(false);
            this.panSMTop.ResumeLayout(false);
            this.panBMMain.ResumeLayout(false);
            this.panBottom.ResumeLayout(false);
            this.panTop.ResumeLayout(false);
            this.grbTop.ResumeLayout(false);
            this.grbTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRows)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
