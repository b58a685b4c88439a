/*
 * A WinForms control that edits a list of price levels in a grid: each row holds a price, colour,
 * dash style, notes and a hidden index. Prices are checked against the instrument's tick size as
 * rows are validated. Finished rows, deleted rows and loaded files are reported to subscribers
 * through DPTLineAdded, DPTLineRemoved and DPTFileLoaded. Levels and a free-text note are saved
 * to, and read back from, a '|'-separated file of ','-separated fields. The caller's DPTLine list,
 * the file name and the running index counter are shared by the load, bind and save paths. The
 * Load handler must add the Color and Style columns before any rows are filled, because every
 * Rows.Add array assumes the column order price, colour, style, notes, index.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using System.Linq;
using System.Text.RegularExpressions;
#endregion

namespace NinjaTrader.TORDETOR
{
	public class OFADPTDialog : System.Windows.Forms.UserControl
	{
		#region Variables

		/// <summary>
		/// Path of the level file that is read on load and written by Save; a Load... pick replaces
		/// it only when the chosen file exists.
		/// </summary>
		private string _fileName				= "";
		private Color _defaultColor				= Color.Red;
		private DashStyle _defaultDashStyle		= DashStyle.Solid;
		/// <summary>
		/// List owned by the caller and filled in place: it is cleared and refilled from the file,
		/// and when it is not empty on load the grid is built from it.
		/// </summary>
		private List<DPTLine> _dptLines			= null;
		private Instrument _instrument			= null;

		/// <summary>
		/// Highest index handed out so far; loading raises it to the largest index found, so a new
		/// row gets the next value (largest 7 gives 8).
		/// </summary>
		private long _indexCounter				= 0;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.DataGridView grdDptEntry;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtNotes;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.DataGridViewTextBoxColumn colPrice;
		private System.Windows.Forms.DataGridViewTextBoxColumn colNotes;
		private System.Windows.Forms.DataGridViewTextBoxColumn colIndex;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		
		#endregion
		
		#region Properties

		public string FileName
		{
			get{ return _fileName; }
			set{ _fileName = value; }
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Raised from RowValidated with a DPTEventArgs that carries the new line, every committed
		/// price and the row position.
		/// </summary>
		public event EventHandler DPTLineAdded;
		public event EventHandler DPTLineRemoved;
		public event EventHandler DPTFileLoaded;

		#endregion

		#region Constructor

		/// <summary>
		/// The colour and list are kept by reference; no rows are read until the Load event runs.
		/// </summary>
		public OFADPTDialog(string fileName, Color defaultColor, List<DPTLine> dptLines, Instrument instrument)
		{
			InitializeComponent();
			_fileName		= fileName;
			_defaultColor	= defaultColor;
			_dptLines		= dptLines;
			_instrument		= instrument;
			_indexCounter	= 0;
		}
		
		#endregion
		
		#region Public methods

		/// <summary>
		/// Rebuilds the grid from the current file without announcing each reloaded row as a new
		/// line.
		/// </summary>
		public void ClearRows()
		{
			// While the handler is detached, any RowValidated raised by clearing and refilling the
			// grid does not raise DPTLineAdded.
			grdDptEntry.RowValidated -= new DataGridViewCellEventHandler(grdDptEntry_RowValidated);
			grdDptEntry.Rows.Clear();
			DisableSaveButton();
			ValidateFileEntries();
			CheckNewRow();
			grdDptEntry.RowValidated += new DataGridViewCellEventHandler(grdDptEntry_RowValidated);
		}
		#endregion

		#region Events

		/// <summary>
		/// Gives the trailing new row the default colour once rows exist above it; row 0 is
		/// coloured in AddColorPickerColumn instead.
		/// </summary>
		private void grdDptEntry_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			if(e.RowIndex > 0)
				grdDptEntry.Rows[grdDptEntry.Rows.Count-1].Cells["Color"].Value = _defaultColor;
		}

		/// <summary>
		/// Cancelling keeps the user on the row until the price is corrected; the last row is the
		/// grid's empty new row and is skipped.
		/// </summary>
		private void grdDptEntry_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
		{
			if(e.RowIndex < grdDptEntry.Rows.Count-1)
			{
				String numValStr = Convert.ToString(grdDptEntry["colPrice", e.RowIndex].Value);

        		// Accepts digits optionally followed by '.' or an apostrophe and more digits, so
        		// "4512.25" and "105'16" pass while "-5" or "1e3" are rejected.
        		if (!Regex.IsMatch(numValStr, @"^[0-9]\d*((\.|\')\d+)?$"))
				{
					grdDptEntry.Rows[e.RowIndex].ErrorText = "Please enter a valid numeric value";
					grdDptEntry["colPrice", e.RowIndex].Selected = true;
					e.Cancel = true;
				}
				else if(numValStr.Contains('\''))
				{
				}
				else
				{
					//check for tick size
					var priceEntered	= Convert.ToDecimal(numValStr);
					// Decimal arithmetic avoids binary rounding in the remainder: with tick 0.25,
					// 4512.25 % 0.25 is 0 and passes, while 4512.3 leaves 0.05 and is rejected.
					// Apostrophe prices skip this check.
					decimal tickSize	= Convert.ToDecimal(_instrument.MasterInstrument.TickSize);
					if (priceEntered%tickSize != 0)
					{
						grdDptEntry.Rows[e.RowIndex].ErrorText = "Price is not multiplier of tick size. (TickSize = " + _instrument.MasterInstrument.FormatPrice(_instrument.MasterInstrument.TickSize) + ")";
						grdDptEntry["colPrice", e.RowIndex].Selected = true;
						e.Cancel = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Turns an apostrophe price into a decimal by dividing the part after the apostrophe by
		/// 320 and adding the whole part. With tick 0.03125 the fraction is first multiplied by 10,
		/// so "105'16" gives 160 / 320 + 105 = 105.5. A string without an apostrophe makes IndexOf
		/// return -1, and the Substring call throws.
		/// </summary>
		private decimal TickValueToDecimalValue(string strValue)
		{
			var fractional			= Convert.ToInt32(strValue.Substring(strValue.IndexOf('\'') + 1));
			double tickSize			= _instrument.MasterInstrument.TickSize;
			var wholeNum			= Convert.ToInt32(strValue.Substring(0, strValue.IndexOf('\'')));
			
			if (tickSize == 0.03125)
				fractional *= 10;
			
			return Convert.ToDecimal(fractional) / 320 + wholeNum;

		}

		/// <summary>
		/// Clears the message set by RowValidating once the user edits the row again.
		/// </summary>
		private void grdDptEntry_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			grdDptEntry.Rows[e.RowIndex].ErrorText = string.Empty;
		}

		/// <summary>
		/// Runs only when someone listens to DPTLineAdded, so without a listener no index is
		/// assigned and the Save button is not enabled.
		/// </summary>
		private void grdDptEntry_RowValidated(object sender, DataGridViewCellEventArgs e)
		{
			if(DPTLineAdded != null)
			{
				string strValue = Convert.ToString(grdDptEntry["colPrice", e.RowIndex].Value);

				if (!strValue.Equals(string.Empty))
				{
					long index;
					// A row keeps the index it was given first, so validating the same row again
					// reports the same line instead of a new one.
					if (grdDptEntry["colIndex", e.RowIndex].Value != null)
						index = Convert.ToInt64(grdDptEntry["colIndex", e.RowIndex].Value);
					else
					{
						// Pre-increment: with the counter at 7 the row gets 8, one above any index
						// loaded from the file or list.
						index = ++_indexCounter;
						grdDptEntry["colIndex", e.RowIndex].Value = index;
					}
					
					DPTLine eLine = null;
					if (strValue.Contains('\''))
					{
						Color color		= (Color)grdDptEntry["Color", e.RowIndex].Value;
						eLine			= new DPTLine();
					    eLine.Price		= Convert.ToDouble(TickValueToDecimalValue(strValue));
						eLine.Color		= Color.FromName(color.Name);
						eLine.Style		= (DashStyle)Enum.Parse(typeof(DashStyle), Convert.ToString(grdDptEntry["Style", e.RowIndex].Value));
						eLine.Notes		= Convert.ToString(grdDptEntry["colNotes", e.RowIndex].Value);
						eLine.Index		= index;
					}
					else
					{
					    eLine			= new DPTLine()
					    {
					        Price =  Convert.ToDouble(grdDptEntry["colPrice", e.RowIndex].Value),
					        Color = Color.FromName(((Color)grdDptEntry["Color", e.RowIndex].Value).Name),
                            Style = (DashStyle)Enum.Parse(typeof(DashStyle), Convert.ToString(grdDptEntry["Style", e.RowIndex].Value)),
                            Notes = Convert.ToString(grdDptEntry["colNotes", e.RowIndex].Value),
					        Index =  index
					    };
					}

					// Every committed row except the trailing new row is converted the same way as
					// the line itself, so listeners receive decimal prices even for apostrophe
					// entries.
					List<double> currentPriceList = new List<double>();
					for(int row=0; row < grdDptEntry.RowCount-1; row++)
					{
						var strVal = Convert.ToString(grdDptEntry["colPrice", row].Value);
						if (strVal.Contains('\''))
							currentPriceList.Add(Convert.ToDouble(TickValueToDecimalValue(strVal)));
						else
							currentPriceList.Add(Convert.ToDouble(strVal));
					}
					
					//call event to drawing tool page
					DPTEventArgs eventArgs	= new DPTEventArgs()
                    {
                        DPTLine = eLine,
                        CurrentPriceList = currentPriceList,
                        LineIndex = e.RowIndex
                    };
                    // LineIndex is the grid row position, not the stored index.
                    DPTLineAdded(this, eventArgs);
					
					EnableSaveButton();
				}
			}
		}

		/// <summary>
		/// Rebuilds the line from the row before it disappears, so listeners can match it by its
		/// Index; rows with an empty price raise nothing.
		/// </summary>
		private void grdDptEntry_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			string strValue = Convert.ToString(e.Row.Cells["colPrice"].Value);
			if (!strValue.Equals(string.Empty))
			{
				DPTLine dLine = null;
				if (strValue.Contains('\''))
				{
					dLine			= new DPTLine()
					{
						Price		= Convert.ToDouble(TickValueToDecimalValue(strValue)),
                        Color       = Color.FromName(((Color)e.Row.Cells["Color"].Value).Name),
						Style		= (DashStyle)Enum.Parse(typeof(DashStyle), Convert.ToString(e.Row.Cells["Style"].Value)),
						Notes		= Convert.ToString(e.Row.Cells["colNotes"].Value),
						Index		= Convert.ToInt64(e.Row.Cells["colIndex"].Value)
					};
				}
				else
				{
					dLine			= new DPTLine();
				    dLine.Price		= Convert.ToDouble(strValue);
                    dLine.Color     = Color.FromName(((Color)e.Row.Cells["Color"].Value).Name);
                    dLine.Style     = (DashStyle)Enum.Parse(typeof(DashStyle), Convert.ToString(e.Row.Cells["Style"].Value));
                    dLine.Notes     = Convert.ToString(e.Row.Cells["colNotes"].Value);
                    dLine.Index     = Convert.ToInt64(e.Row.Cells["colIndex"].Value);
				}
				
				if(DPTLineRemoved != null)
				{
                    DPTEventArgs eventArgs = new DPTEventArgs()
                    {
					    DPTLine = dLine
					};
					//call event to drawing tool page
					DPTLineRemoved(this, eventArgs);
				}
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			Save();
		}
		#endregion

		#region Private methods


		/// <summary>
		/// Asks for a target file, writes the grid to it, then reloads the caller's list from that
		/// file so list and file agree.
		/// </summary>
		private void Save()
		{
			string fileName = DisplaySaveFileDialog();

			if (fileName != string.Empty)
			{
				_fileName	= fileName;

				try
				{
					string fileData			= "";
	
					// The price key reads apostrophe values through TickValueToDecimalValue; an
					// empty cell converts to 0.
					Func<DataGridViewRow, decimal> price	= r => Convert.ToString(r.Cells["colPrice"].Value).Contains('\'') ? TickValueToDecimalValue(Convert.ToString(r.Cells["colPrice"].Value)) : Convert.ToDecimal(r.Cells["colPrice"].Value);
					// Rows are written highest price first; for example 4515, 105'16 and 4500 are
					// stored as 4515, 4500, 105'16, because 105'16 is 105.5.
					grdDptEntry.Sort(Comparer<DataGridViewRow>.Create((a, b) => price(b).CompareTo(price(a))));
					for (int i = 0; i < grdDptEntry.Rows.Count; i++)
					{
						// Column 0 is the price column, because the Color and Style columns are
						// inserted after it at positions 1 and 2.
						float val				= 0;
						string strValue			= Convert.ToString(grdDptEntry[0, i].Value);
						if (strValue.Contains('\''))
						{
							// Five fields, price,colour,style,notes,index, form the record shape
							// that the loaders read as a styled line with its index.
							fileData			+= string.Join(",", new string[] { Convert.ToString(grdDptEntry["colPrice", i].Value), ((Color)grdDptEntry["Color", i].Value).Name, Convert.ToString(grdDptEntry["Style", i].Value), EscapeField(Convert.ToString(grdDptEntry["colNotes", i].Value)), Convert.ToString(grdDptEntry["colIndex", i].Value) });
							fileData			+= "|";
						}
						else if (float.TryParse(strValue, out val))
						{
							fileData			+= string.Join(",", new string[] { Convert.ToString(grdDptEntry["colPrice", i].Value), ((Color)grdDptEntry["Color", i].Value).Name, Convert.ToString(grdDptEntry["Style", i].Value), EscapeField(Convert.ToString(grdDptEntry["colNotes", i].Value)), Convert.ToString(grdDptEntry["colIndex", i].Value) });
							fileData			+= "|";
						}
					}
					// The note goes last with no trailing '|'; once escaped it holds no ',' so it
					// reads back as a one-field record.
					fileData				+= EscapeField(txtNotes.Text);

					File.WriteAllText(_fileName, fileData);

					_dptLines.Clear();
					LoadDPTDialog();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}

		/// <summary>A field as the plan file keeps it: its ',' and '|' separators (and the '%' that escapes them) as %2C, %7C and %25.</summary>
		internal static string EscapeField(string text)
		{
			// '%' is escaped first so a literal "%2C" in the text becomes "%252C" and is not read
			// back as a comma.
			return text.Replace("%", "%25").Replace(",", "%2C").Replace("|", "%7C");
		}

		/// <summary>
		/// Reverses EscapeField. "%25" is replaced last, so "%252C" first stays as it is and then
		/// becomes the literal "%2C"; replacing it first would turn it into ",".
		/// </summary>
		internal static string UnescapeField(string text)
		{
			return text.Replace("%2C", ",").Replace("%7C", "|").Replace("%25", "%");
		}

		/// <summary>
		/// Clears the grid and refills it straight from the file, keeping apostrophe prices as
		/// typed and passing other prices through FormatPrice.
		/// </summary>
		private void ValidateFileEntries()
		{
			try
			{
				grdDptEntry.Rows.Clear();
				DisableSaveButton();
				if (System.IO.File.Exists(_fileName))
				{
					_indexCounter			= 0;

					// An empty file gives one empty record, which clears the note and still
					// enables Save.
					string[] lines			= System.IO.File.ReadAllText(_fileName).Split('|');
					for (int i = 0; i < lines.Length; i++)
					{
						// Fields are split before they are unescaped, so an escaped comma inside
						// notes never splits a record.
						string[] symbols	= Array.ConvertAll(lines[i].Split(','), UnescapeField);

						// Three fields means price, colour and notes: style defaults to Solid and
						// the index is taken from the counter, starting at 0.
						if (symbols.Length == 3)
						{
							if (!symbols[0].Contains('\''))
								grdDptEntry.Rows.Add(new object[] { _instrument.MasterInstrument.FormatPrice(Convert.ToDouble(symbols[0])), Color.FromName(symbols[1]), DashStyle.Solid, symbols[2], _indexCounter++});
							else
								grdDptEntry.Rows.Add(new object[] { symbols[0], Color.FromName(symbols[1]), DashStyle.Solid, symbols[2], _indexCounter++});
						}
						else if (symbols.Length == 4)
						{
							// Four fields add an index after the notes; style still defaults to
							// Solid.
							long lineIndex = Convert.ToInt64(symbols[3]);

							if (_indexCounter < lineIndex)
								_indexCounter		= lineIndex;

							if (!symbols[0].Contains('\''))
							{
								string priceText = _instrument.MasterInstrument.FormatPrice(Convert.ToDouble(symbols[0]));
								grdDptEntry.Rows.Add(new object[] { priceText, Color.FromName(symbols[1]), DashStyle.Solid, symbols[2], symbols[3] });
							}
							else
								grdDptEntry.Rows.Add(new object[] { symbols[0], Color.FromName(symbols[1]), DashStyle.Solid, symbols[2], symbols[3] });
						}
						else if (symbols.Length == 5)
						{
							// Five fields are the layout Save writes; the style name is parsed
							// back into a DashStyle.
							long lineIndex = Convert.ToInt64(symbols[4]);

							if (_indexCounter < lineIndex)
								_indexCounter		= lineIndex;

							if (!symbols[0].Contains('\''))
								grdDptEntry.Rows.Add(new object[] { _instrument.MasterInstrument.FormatPrice(Convert.ToDouble(symbols[0])), Color.FromName(symbols[1]), (DashStyle)Enum.Parse(typeof(DashStyle), symbols[2]), symbols[3], symbols[4] });
							else
								grdDptEntry.Rows.Add(new object[] { symbols[0], Color.FromName(symbols[1]), (DashStyle)Enum.Parse(typeof(DashStyle), symbols[2]), symbols[3], symbols[4]});
						}
						else if (symbols.Length == 1)
							txtNotes.Text	= symbols[0];
					}

					// Split always returns at least one element, so any existing file enables
					// Save.
					if (lines.Length > 0)
						EnableSaveButton();
				}
			}
			catch (Exception ex)
			{
				// Parse and conversion errors end the load silently, leaving only the rows added
				// before the bad record.
				ex.ToString();
			}
		}

		/// <summary>
		/// Rebuilds the grid from the caller's list, so lines held elsewhere survive when the
		/// control is created again; only the note is read from the file.
		/// </summary>
		private void BindDataGridfromDPTLines()
		{
			try
			{
				_indexCounter	= 0;

				grdDptEntry.Rows.Clear();
				DisableSaveButton();

				for(int index = 0; index < _dptLines.Count; index++)
				{
					DPTLine dptLine	= _dptLines[index];
					long lineIndex	= dptLine.Index;

					if (_indexCounter < lineIndex)
						_indexCounter	= lineIndex;

					string priceText = _instrument.MasterInstrument.FormatPrice(dptLine.Price);
					grdDptEntry.Rows.Add(new object[] { priceText, dptLine.Color, dptLine.Style, dptLine.Notes, dptLine.Index });
				}
				ValidateTextBoxNotes();
				if (_dptLines.Count > 0)
					EnableSaveButton();
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
		}

		/// <summary>
		/// Reads only the one-field record from the file, which holds the free-text note.
		/// </summary>
		private void ValidateTextBoxNotes()
		{
			try
			{
				if (File.Exists(_fileName))
				{
					string fileData					= File.ReadAllText(_fileName);
					string[] lines					= fileData.Split('|');
					foreach (string line in lines)
					{
                        string[] symbols = Array.ConvertAll(line.Split(','), UnescapeField);
						if (symbols.Length == 1)
							txtNotes.Text			= symbols[0];
					}
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
		}

		/// <summary>
		/// Returns the chosen path, or an empty string when the dialog is cancelled or throws.
		/// </summary>
		private string DisplayOpenFileDialog()
		{
			string fileName = "";
			try
			{
			    OpenFileDialog openFileDialog1 = new OpenFileDialog();

			    string path = Path.Combine(
			        System.Environment.GetFolderPath(
			        Environment.SpecialFolder.Personal),
			        "NinjaTrader 7\\TORDETOR\\DPT");
			    
			    openFileDialog1.InitialDirectory	= path;
				openFileDialog1.CheckFileExists		= false;
				openFileDialog1.CheckPathExists		= true;
				openFileDialog1.DefaultExt			= "otp";
				openFileDialog1.Filter				= " OTP files (*.otp)|*.otp";

				if (openFileDialog1.ShowDialog() == DialogResult.OK)
					fileName						= openFileDialog1.FileName;
			}
			catch
			{ }
			return fileName;
		}

		/// <summary>
		/// Returns an empty string on cancel or error, which makes Save do nothing.
		/// </summary>
		private string DisplaySaveFileDialog()
		{
			string fileName = "";
			try
			{
			    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			    if (File.Exists(_fileName))
			    {
			        // Proposes the current file's name without its folder when that file exists,
			        // and a fixed default name otherwise.
			        int i = _fileName.LastIndexOfAny("\\".ToCharArray());
			        saveFileDialog1.FileName = _fileName.Substring(i + 1);
			    }
			    else
			        saveFileDialog1.FileName = "ES.otp";

			    string path = Path.Combine(
			        System.Environment.GetFolderPath(
			        Environment.SpecialFolder.Personal),
			        "NinjaTrader 7\\TORDETOR\\DPT");
			    
			    saveFileDialog1.InitialDirectory	= path;
				saveFileDialog1.CheckFileExists		= false;
				saveFileDialog1.CheckPathExists		= true;
				saveFileDialog1.DefaultExt			= "otp";
				saveFileDialog1.Filter				= " OTP files (*.otp)|*.otp";
				saveFileDialog1.RestoreDirectory	= true;

				if (saveFileDialog1.ShowDialog() == DialogResult.OK)
					fileName						= saveFileDialog1.FileName;
			}
			catch
			{ }
			return fileName;
		}

		/// <summary>
		/// The column is inserted at position 1, right after the price, to match the value order
		/// used by every Rows.Add call; NullValue shows the default colour in empty cells.
		/// </summary>
		private void AddColorPickerColumn()
		{
		    ColorPickerColumn colorColumn = new ColorPickerColumn
		                                    {
		                                        Name = "Color",
		                                        DefaultCellStyle = {NullValue = _defaultColor}
		                                    };

		    grdDptEntry.SuspendLayout();
			grdDptEntry.Columns.Insert(1, colorColumn);
			grdDptEntry.ResumeLayout();
			// Row 0 is the new row that exists before any data is loaded.
			grdDptEntry.Rows[0].Cells["Color"].Value	= _defaultColor;
		}

		/// <summary>
		/// Inserted at position 2, after colour and before notes.
		/// </summary>
		private void AddLineStylePickerColumn()
		{
		    LineStylePickerColumn lineStyleColumn = new LineStylePickerColumn
		                                            {
		                                                Name = "Style",
		                                                DefaultCellStyle = {NullValue = _defaultDashStyle}
		                                            };

		    grdDptEntry.SuspendLayout();
			grdDptEntry.Columns.Insert(2, lineStyleColumn);
			grdDptEntry.ResumeLayout();
			grdDptEntry.Rows[0].Cells["Style"].Value = _defaultDashStyle;
		}

		/// <summary>
		/// Loads a file the user picks: the caller's list is refilled, the grid is rebuilt and
		/// DPTFileLoaded is raised with null arguments.
		/// </summary>
		private void btnLoad_Click(object sender, System.EventArgs e)
		{
			string fileName = DisplayOpenFileDialog();

			// The stored file name changes only when the chosen file exists; cancelling leaves
			// every state as it was.
			if (fileName != string.Empty && File.Exists(fileName))
			{
				_fileName = fileName;
			}

			if(System.IO.File.Exists(fileName))
			{
				_dptLines.Clear();
				LoadDPTDialog();
				// Must follow LoadDPTDialog, because ClearRows rereads the file into the grid
				// while RowValidated is detached.
				ClearRows();
				if (DPTFileLoaded != null)
					DPTFileLoaded(this, null);
			}
		}
		
		/// <summary>
		/// If the caller's list is empty, the file fills both the list and the grid; otherwise the
		/// grid is built from the list.
		/// </summary>
		public void DPTDialogLoad()
		{
			if(_dptLines.Count == 0)
			{
				LoadDPTDialog();
				ValidateFileEntries();
			}
			else
			{
				BindDataGridfromDPTLines();
			}
		}

		/// <summary>
		/// Parses the file into the caller's list, turning apostrophe prices into decimals, so
		/// every list price is numeric. The record shapes are the same as in ValidateFileEntries;
		/// an error shows a message and keeps the lines already added.
		/// </summary>
		private void LoadDPTDialog()
		{
			try
			{
				if (File.Exists(_fileName))
				{
					_indexCounter				= 0;

					string fileData				= File.ReadAllText(_fileName);
					string[] lines				= fileData.Split('|');
					foreach (string line in lines)
					{
                        string[] symbols = Array.ConvertAll(line.Split(','), UnescapeField);

						if (symbols.Length == 3)
						{
							double price	= 0;
							if (symbols[0].Contains("'"))
								price		= Convert.ToDouble(TickValueToDecimalValue(symbols[0]));
							else
								price		= Convert.ToDouble(symbols[0]);

							_dptLines.Add(new DPTLine
                                          {
                                              Price = price,
                                              Color = Color.FromName(symbols[1]),
                                              Style = DashStyle.Solid,
                                              Notes = symbols[2],
                                              Index = _indexCounter++
                                          });
						}
						else if (symbols.Length == 4)
						{
							// Unlike the grid loader, this reads the index field again below
							// instead of reusing lineIndex; the value is the same.
							long lineIndex = Convert.ToInt64(symbols[3]);

							if (_indexCounter < lineIndex)
								_indexCounter		= lineIndex;

							double price			= 0;
							if (symbols[0].Contains("'"))
								price				= Convert.ToDouble(TickValueToDecimalValue(symbols[0]));
							else
								price				= Convert.ToDouble(symbols[0]);

							_dptLines.Add(new DPTLine()
                                          {
                                              Price = price,
                                              Color = Color.FromName(symbols[1]),
                                              Style = DashStyle.Solid,
                                              Notes = symbols[2],
                                              Index = Convert.ToInt64(symbols[3])
                                          });
						}
						else if (symbols.Length == 5)
						{
							long lineIndex			= Convert.ToInt64(symbols[4]);
							if (_indexCounter < lineIndex)
								_indexCounter		= lineIndex;

							double price			= 0;
							if (symbols[0].Contains("'"))
								price				= Convert.ToDouble(TickValueToDecimalValue(symbols[0]));
							else
								price				= Convert.ToDouble(symbols[0]);
							
							_dptLines.Add(new DPTLine()
                                          {
                                              Price = price,
                                              Color = Color.FromName(symbols[1]),
                                              Style =
                                                  (DashStyle) Enum.Parse(typeof (DashStyle), symbols[2]),
                                              Notes = symbols[3],
                                              Index = Convert.ToInt64(symbols[4])
                                          });
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void EnableSaveButton()
		{
			btnSave.Enabled = true;
		}

		private void DisableSaveButton()
		{
			btnSave.Enabled = false;
		}
		
		/// <summary>
		/// Columns must be added first, because DPTDialogLoad fills rows whose value arrays expect
		/// the Color and Style columns.
		/// </summary>
		private void OFADPTDialog_Load(object sender, System.EventArgs e)
		{
			AddColorPickerColumn();
			AddLineStylePickerColumn();
			DPTDialogLoad();
			CheckNewRow();
			CheckNewRowStyle();
		}

		/// <summary>
		/// An empty price in the last row marks it as the new row; it gets the default colour so
		/// the picker has a value.
		/// </summary>
		private void CheckNewRow()
		{
			int count = grdDptEntry.Rows.Count;

			if (count > 0)
			{
				if (grdDptEntry.Rows[count - 1].Cells[0].Value == null)
				{
				    grdDptEntry.Rows[count - 1].Cells["Color"].Value = _defaultColor;
				}
			}
		}

		private void CheckNewRowStyle()
		{
			int count = grdDptEntry.Rows.Count;

			if (count > 0)
			{
				if (grdDptEntry.Rows[count - 1].Cells[0].Value == null)
				{
				    grdDptEntry.Rows[count - 1].Cells["Style"].Value = _defaultDashStyle;
				}
			}
		}

		private void grdDptEntry_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
		{
			// Mono's grid raises UserDeletedRow as it is created, before Load has added the Color column
			if (grdDptEntry.Rows.Count == 1 && grdDptEntry.Columns.Contains("Color"))
			{
				// Only the empty new row is left, so there is nothing to save.
				if (grdDptEntry.Rows[0].Cells[0].Value == null)
				{
					DisableSaveButton();
					CheckNewRow();
				}
			}
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Releases designer components, then the control itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid starts with price, notes, index and a hidden column; the Color and Style
		/// columns are inserted later in the Load handler.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.grdDptEntry = new System.Windows.Forms.DataGridView();
			this.label1 = new System.Windows.Forms.Label();
			this.txtNotes = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnLoad = new System.Windows.Forms.Button();
			this.colPrice = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colNotes = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.grdDptEntry)).BeginInit();
			this.SuspendLayout();
			// 
			// grdDptEntry
			// 
			this.grdDptEntry.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.grdDptEntry.BackgroundColor = System.Drawing.Color.White;
			this.grdDptEntry.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.grdDptEntry.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colPrice,
			this.colNotes,
			this.colIndex,
			this.Column1});
			this.grdDptEntry.Location = new System.Drawing.Point(3, 20);
			this.grdDptEntry.MultiSelect = false;
			this.grdDptEntry.Name = "grdDptEntry";
			this.grdDptEntry.Size = new System.Drawing.Size(343, 374);
			this.grdDptEntry.TabIndex = 0;
			this.grdDptEntry.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdDptEntry_CellEndEdit);
			this.grdDptEntry.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.grdDptEntry_RowsAdded);
			this.grdDptEntry.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdDptEntry_RowValidated);
			this.grdDptEntry.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.grdDptEntry_RowValidating);
			this.grdDptEntry.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.grdDptEntry_UserDeletedRow);
			this.grdDptEntry.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.grdDptEntry_UserDeletingRow);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(1);
			this.label1.Size = new System.Drawing.Size(83, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "Level Bands:";
			// 
			// txtNotes
			// 
			this.txtNotes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtNotes.Location = new System.Drawing.Point(6, 413);
			this.txtNotes.MaxLength = 1000;
			this.txtNotes.Multiline = true;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.Size = new System.Drawing.Size(340, 78);
			this.txtNotes.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(3, 397);
			this.label2.Margin = new System.Windows.Forms.Padding(0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(0, 12);
			this.label2.TabIndex = 3;
			this.label2.Text = "Notes";
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.Enabled = false;
			this.btnSave.Location = new System.Drawing.Point(271, 497);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "Save As...";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 502);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(174, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Please save your changes>>";
			this.label3.Visible = false;
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.HeaderText = "Price";
			this.dataGridViewTextBoxColumn1.MaxInputLength = 20;
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.Width = 80;
			// 
			// dataGridViewTextBoxColumn2
			// 
			dataGridViewCellStyle1.NullValue = "1";
			this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridViewTextBoxColumn2.HeaderText = "Ticks";
			this.dataGridViewTextBoxColumn2.MaxInputLength = 10;
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.ReadOnly = true;
			this.dataGridViewTextBoxColumn2.Width = 40;
			// 
			// dataGridViewTextBoxColumn3
			// 
			this.dataGridViewTextBoxColumn3.HeaderText = "Notes";
			this.dataGridViewTextBoxColumn3.MaxInputLength = 50;
			this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
			// 
			// btnLoad
			// 
			this.btnLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLoad.Location = new System.Drawing.Point(190, 497);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(75, 23);
			this.btnLoad.TabIndex = 6;
			this.btnLoad.Text = "Load...";
			this.btnLoad.UseVisualStyleBackColor = true;
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// colPrice
			// 
			this.colPrice.HeaderText = "Price";
			this.colPrice.MaxInputLength = 10;
			this.colPrice.Name = "colPrice";
			this.colPrice.Width = 80;
			// 
			// colNotes
			// 
			this.colNotes.HeaderText = "Notes";
			this.colNotes.MaxInputLength = 20;
			this.colNotes.Name = "colNotes";
			// 
			// colIndex
			// 
			this.colIndex.HeaderText = "Index";
			this.colIndex.Name = "colIndex";
			this.colIndex.Visible = false;
			// 
			// Column1
			// 
			this.Column1.HeaderText = "Column1";
			this.Column1.Name = "Column1";
			this.Column1.Visible = false;
			// 
			// OFADPTDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.btnLoad);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtNotes);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.grdDptEntry);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "OFADPTDialog";
			this.Size = new System.Drawing.Size(349, 526);
			this.Load += new System.EventHandler(this.OFADPTDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.grdDptEntry)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
