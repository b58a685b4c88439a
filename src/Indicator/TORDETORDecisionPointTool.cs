/*
 * Draws horizontal price-level lines on a chart from a plan file and lets the user edit them
 * through a docked dialog and three toolbar buttons. On startup it removes any existing dialog,
 * parses the saved plan file into DPTLine records and adds the buttons; on termination it removes
 * the buttons and dialog and stores the dialog's file name back into the persisted PlanFile
 * setting. The dialog is created by the parameter-window button and raises add, remove and
 * file-loaded events that edit _dptLines and repaint the chart. Plot walks that list on every
 * paint, drawing a highlight band, the line and its labels in the layout chosen by
 * DPTLabelAlignment.
 */
#region Using declarations

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using NinjaTrader.TORDETOR;
#endregion



// This namespace holds Indicators in this folder and is required. Do not change it.
namespace NinjaTrader.Indicator
{
	/// <summary>
	/// TORDETOR™ Decision Point Plan Tool Indicator.
	/// </summary>
	[Description("TORDETOR™ Decision Point Tool Indicator")]
	
	public class TORDETORDecisionPointTool : Indicator
	{
		#region Variables
		// Wizard generated variables
        
		List<DPTLine> _dptLines = new List<DPTLine>();
        /// <summary>
        /// Toggled by the price-lines button; when false Plot returns before drawing anything.
        /// Starts true to match the button, which is created already checked.
        /// </summary>
        private bool _showPriceLevelLines = true;
		ToolStripButton _showHideParamWindowButton;
		ToolStripButton _reloadButton;
        bool _showAdjustmentControls = true;
		ToolStripButton _showHidePriceLevelButton;
		Color _newLevelBand = Color.Red;
		/// <summary>
		/// Hidden from the property grid and left out of saved settings.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore()]
		public bool IsEnabled = true;
		

		/// <summary>
		/// Path of the plan file. It is loaded on startup and refreshed from the dialog's FileName
		/// whenever the dialog loads a file, is closed or the indicator terminates.
		/// </summary>
		string _planFile = string.Empty;
		
		Alignment _planAttachTo;
		
        double _levelBandFontSize = 11;
        DPTLabelAlignment _dPTLabelAlignment;
		bool _levelBandHighlight = true;
		int _levelBandHighlightOpacity = 128;
		DashStyle _levelBandHighlightStyle;
		double _levelBandHighlightWidth = 1;
		Color _labelTextColor = Color.Black;
		int _levelBandOpacity = 64;
		// User defined variables (add any user defined variables below)
		#endregion
		
		#region Properties
		
		//DPT Lines
		[XmlIgnore()]
		[Browsable(false)]
		public List<DPTLine> DPTLines
		{
			get
			{
				return _dptLines;
			}
			set
			{
				_dptLines = value;
			}
		}
		
		// Param Window Show/Hide button
		[Browsable(false)]
		[XmlIgnore()]
		public ToolStripButton ShowHideParamWindowButton
		{
			get
			{
				return _showHideParamWindowButton;
			}
			set
			{
				_showHideParamWindowButton = value;
			}
		}
		
		// DPT Reload button
		[Browsable(false)]
		[XmlIgnore()]
		public ToolStripButton ReloadButton
		{
			get
			{
				return _reloadButton;
			}
			set
			{
				_reloadButton = value;
			}
		}
		
		// Price Line Show/Hide button
		[Browsable(false)]
		[XmlIgnore()]
		public ToolStripButton ShowHidePriceLevelButton
		{
			get
			{
				return _showHidePriceLevelButton;
			}
			set
			{
				_showHidePriceLevelButton = value;
			}
		}
		
		/// <summary>
		/// Color is not XML-serializable, so this property is ignored and NewLevelBandSerialize
		/// below carries the value as a string instead.
		/// </summary>
		[Description("Default Line Color")]
		[Gui.Design.DisplayName("\rNew Line Color")]
		[GridCategory("Parameters")]
		[XmlIgnore()]
		public Color NewLevelBand
		{
			get
			{
				return _newLevelBand;
			}
			set
			{
				_newLevelBand = value;
			}
		}

		[Browsable(false)]
		public string NewLevelBandSerialize
		{
			get
			{
				return Gui.Design.SerializableColor.ToString(_newLevelBand);
			}
			set
			{
				_newLevelBand = Gui.Design.SerializableColor.FromString(value);
			}
		}

		/// <summary>
		/// Read-only in the grid; the path is only changed from code, by the dialog events and
		/// OnTermination.
		/// </summary>
		[Description("DPT File.")]
		[Gui.Design.DisplayName("DPT File")]
		[GridCategory("Parameters")]
		[ReadOnly(true)]
		public string PlanFile
		{
			get
			{
				
				return _planFile;
			}
			set
			{

				_planFile = value;
			}
		}
		
		/// <summary>
		/// Only Alignment.RightToLeft docks the dialog on the right; every other value docks it on
		/// the left.
		/// </summary>
		[Description("Opens window on Right/Left of the chart.")]
		[Gui.Design.DisplayName("DPT Attach To")]
		[GridCategory("Parameters")]
		[TypeConverter(typeof(OFADPTAlignmentConverter))]
		public Alignment PlanAttachTo
		{
			get
			{
				return _planAttachTo;
			}
			set
			{
				_planAttachTo = value;
			}
		}

		[Description("Sets the alignement of lebels on the chart.")]
		[Gui.Design.DisplayName("Line – Label Notes and Prices")]
		[GridCategory("Parameters")]
		[TypeConverter(typeof(DPTLabelAlignmentConverter))]
		public DPTLabelAlignment DPTLabelAlignment
		{
			get
			{
				return _dPTLabelAlignment;
			}
			set
			{
				_dPTLabelAlignment = value;
			}
		}
		
		[Description("Show/Hides control buttons.")]
		[Gui.Design.DisplayName("Show Adjustment Controls")]
		[GridCategory("Parameters")]
		public bool ShowAdjustmentControls
		{
			get
			{
				return _showAdjustmentControls;
			}
			set
			{
				_showAdjustmentControls = value;
			}
		}
		
		[Description("Line Font Size.")]
		[Gui.Design.DisplayName("Line Font Size")]
		[GridCategory("Parameters")]
		public double LevelBandFontSize
		{
			get
			{
				return _levelBandFontSize;
			}
			set
			{
				_levelBandFontSize = value;
			}
		}
		
		[Description("Show Highlight Line.")]
		[Gui.Design.DisplayName("Line - Show Highlight")]
		[GridCategory("Parameters")]
		public bool LevelBandHighlight
		{
			get
			{
				return _levelBandHighlight;
			}
			set
			{
				_levelBandHighlight = value;
			}
		}

		[Description("Line Highlight Opacity.")]
		[Gui.Design.DisplayName("Line Highlight Opacity")]
		[GridCategory("Parameters")]
		public int LevelBandHighlightOpacity
		{
			get
			{
				return _levelBandHighlightOpacity;
			}
			set
			{
				// Clamped because Color.FromArgb throws for an alpha outside 0 to 255; for example
				// 300 is stored as 255 and -5 as 0.
				_levelBandHighlightOpacity = Math.Min(255, Math.Max(0, value));
			}
		}
		
		[Description("Line Highlight Style.")]
		[Gui.Design.DisplayName("Line Highlight Style")]
		[GridCategory("Parameters")]
		public DashStyle LevelBandHighlightStyle
		{
			get
			{
				return _levelBandHighlightStyle;
			}
			set
			{
				_levelBandHighlightStyle = value;
			}
		}
		
		[Description("Line Highlight Width.")]
		[Gui.Design.DisplayName("Line Highlight Widths")]
		[GridCategory("Parameters")]
		public double LevelBandHighlightWidth
		{
			get
			{
				return _levelBandHighlightWidth;
			}
			set
			{
				_levelBandHighlightWidth = value;
			}
		}
		
		[Description("Line Label Text Color")]
		[Gui.Design.DisplayName("\r\r\rLine Label Text Color")]
		[GridCategory("Parameters")]
		[XmlIgnore()]
		public Color LabelTextColor
		{
			get
			{
				return _labelTextColor;
			}
			set
			{
				_labelTextColor = value;
			}
		}

		/// <summary>
		/// String proxy for LabelTextColor, which is XML-ignored, so the label text color is saved
		/// and restored with the other settings.
		/// </summary>
		[Browsable(false)]
		public string LabelTextColorSerialize
		{
			get
			{
				return Gui.Design.SerializableColor.ToString(_labelTextColor);
			}
			set
			{
				_labelTextColor = Gui.Design.SerializableColor.FromString(value);
			}
		}
		
		[Description("Line Opacity.")]
		[Gui.Design.DisplayName("Line Opacity")]
		[GridCategory("Parameters")]
		public int LevelBandOpacity
		{
			get
			{
				return _levelBandOpacity;
			}
			set
			{
				// Same 0 to 255 clamp as the highlight opacity, since Plot passes this value
				// straight to Color.FromArgb.
				_levelBandOpacity = Math.Min(255, Math.Max(0, value));
			}
		}

		/// <summary>
		/// This is used to maintain and save your local TORDETORDecisionPointTool settings (such as color, line width, lookback bars) that is 
		/// changed everytime a user edits the TORDETORDecisionPointTool's settings through the indicator property box.
		/// </summary>
		/// <returns></returns>
		public override object Clone() 
		{
			// Copies every setting and the three button references onto the copy so an edited
			// instance keeps the current values.
			TORDETORDecisionPointTool clone = (TORDETORDecisionPointTool)base.Clone();
			clone.NewLevelBand = _newLevelBand;
			clone.PlanFile = _planFile;
			clone.PlanAttachTo = _planAttachTo;
			clone.ShowAdjustmentControls = _showAdjustmentControls;
			clone.LevelBandFontSize = _levelBandFontSize;
			clone.LevelBandHighlight = _levelBandHighlight;
			clone.LevelBandHighlightOpacity = _levelBandHighlightOpacity;
			clone.LevelBandHighlightStyle = _levelBandHighlightStyle;
			clone.LevelBandHighlightWidth = _levelBandHighlightWidth;
			clone.LabelTextColor = _labelTextColor;
			clone.LevelBandOpacity = _levelBandOpacity;
			clone.ShowHideParamWindowButton = _showHideParamWindowButton;
			clone.ReloadButton = _reloadButton;
			clone.ShowHidePriceLevelButton = _showHidePriceLevelButton;
			return clone; 
		}
		#endregion
		
		protected override void Initialize()
		{
			// Wizard generated code   
		    Name = " TORDETOR/DPT";
			// Makes sure the plan folder under the user's documents exists before any plan file is
			// opened or saved there.
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "NinjaTrader 7\\TORDETOR\\DPT");
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			DisplayInDataBox			= false;
			CalculateOnBarClose		= false;
			PlotsConfigurable			= false;
			PaintPriceMarkers			= false;
		    
			Overlay				        = true;
			// ZOrder comes from GetOrder, which always returns 50.
			ZOrder				        = GetOrder();    
			BarsRequired		        = 0;

        }




		protected override void OnStartUp()
		{
			// Order matters: any dialog named dtpDialog is removed first so the next
			// parameter-window click builds a fresh one wired to this instance, then the plan file
			// is read into _dptLines, then the buttons are added.
			RemoveDPTDialog();
			LoadDPTLines(_planFile);
			AddToolStripButtons();
		}

		protected override void OnBarUpdate()
		{
		   
		}

        protected override void OnMarketData(MarketDataEventArgs e)
        {
		
        }

		protected override void OnTermination()
		{
			// Buttons are removed by key whether or not ShowAdjustmentControls was on when they
			// were added.
			RemoveToolStripButtons();
			Form form = ChartControl.FindForm();
			if (form != null)
			{
			    Control[] Item = form.Controls.Find("dtpDialog", false);
				if (Item.Length > 0)
				{
					form.Controls.Remove(Item[0]);
					if (Item[0] is OFADPTDialog)
					{
						// Captures the dialog's current file name so the persisted PlanFile points
						// at the plan last used, then detaches this instance's handlers.
						_planFile = ((OFADPTDialog)Item[0]).FileName;
						((OFADPTDialog)Item[0]).DPTLineAdded -= AddDPTLine;
						((OFADPTDialog)Item[0]).DPTLineRemoved -= RemoveDPTLine;
						((OFADPTDialog)Item[0]).DPTFileLoaded -= PlanRefresh;
					}
				}
			}
		}

		public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
		{
			// Tracks prices already drawn in this paint, so when several lines share a price only
			// the first in list order is drawn.
			Dictionary<double, string> usedPrice = new Dictionary<double, string>();
			
			if (ChartControl != null && Bars.Instrument != null)
			{
				if (!_showPriceLevelLines)
				{
					return;
				}
			        
				// Any exception ends drawing for this paint and is swallowed, so a bad line stops
				// later lines from being drawn rather than failing the chart.
				try
				{
					Font font = new Font(ChartControl.Font.FontFamily, (float)_levelBandFontSize);

                    foreach(DPTLine priceLine in _dptLines)
                    {
						if (!usedPrice.ContainsKey(priceLine.Price))
						{
						usedPrice.Add(priceLine.Price, "");
						
						// The line color keeps its RGB but takes the opacity setting as alpha; the
						// same semi-transparent color is passed on for the label outlines.
						Color color = Color.FromArgb(_levelBandOpacity, priceLine.Color);
					    
						// Converts the price to a pixel row on the current chart scale, so lines
						// move with scrolling and zooming.
						int yLine = ChartControl.GetYByValue(Bars, priceLine.Price);
						if (_levelBandHighlight)
						{
							Color colorH = Color.FromArgb(_levelBandHighlightOpacity, priceLine.Color);
							// Highlight band is wider than the 2 px line by design: width 1 gives
							// a pen of 1 * 2 + 6 = 8 px. It is drawn first so the line sits on top
							// of it.
							Pen pen = new Pen(colorH, Convert.ToSingle(((_levelBandHighlightWidth * 2) + 6)));
							pen.DashStyle = _levelBandHighlightStyle;
							graphics.DrawLine(pen, new Point(bounds.X, yLine), new Point(bounds.Width,yLine));
							pen.Dispose();
						}
						Pen pens;
						pens = new Pen(color, 2);
						pens.DashStyle = priceLine.Style;
						// Each line spans from the left edge of the bounds to x = bounds.Width.
						graphics.DrawLine(pens, new Point(bounds.X, yLine), new Point(bounds.Width,yLine));
						pens.Dispose();
						PlanDraw(graphics, bounds, yLine,  priceLine.Price, priceLine.Notes, color);													
													  
                    }
					}
					font.Dispose();
                }
				catch(Exception ex)
				{
                                                                                                                                                                            
				}
			}
	    }// End Plot

		void PlanDraw(Graphics graphics, Rectangle rec, int yLine, double price, string notes, Color color)
		{
			Font font = new Font(ChartControl.Font.FontFamily, (float)_levelBandFontSize);
			// Price text is formatted to the instrument's tick precision and suffixed with " *".
			string priceText = Instrument.MasterInstrument.FormatPrice(price) + " *";
			Point point = new Point();
			// PriceLabel draws a box that ends at the given x and points left; NotesLabel draws
			// one that starts at x and points right. Every case centers the box on the line by
			// starting it half a font height above yLine, e.g. height 17 puts the top 8 px above.
			switch (_dPTLabelAlignment)
			{
				case  DPTLabelAlignment.PriceOnRightNoteOnLeft:
				{
					point = new Point(rec.Width, yLine - (font.Height / 2));
					PriceLabel(graphics, point, priceText, color, font);
					if (!String.IsNullOrEmpty(notes))
					{					
						point = new Point(rec.X, yLine - (font.Height / 2));																	
						NotesLabel(graphics, point,  notes, color, font);                                                                   
					}																																								
					break;
				}
				case DPTLabelAlignment.PriceOnLeftNoteOnRight:
				{					

					point = new Point(rec.X, yLine - (font.Height / 2));																	
					// In this layout the price text uses the left-anchored box and the note the
					// right-anchored one.
					NotesLabel(graphics, point, priceText, color, font);                                                                   					
					if (!String.IsNullOrEmpty(notes))
					{
						point = new Point(rec.Width, yLine - (font.Height / 2));
						PriceLabel(graphics, point,  notes,  color, font);                            
					}																																								
					break;
				}
				case DPTLabelAlignment.PriceNoteOnRight:
				{
					point = new Point(rec.Width, yLine - (font.Height / 2));
					// x is the full width of the price box including its pointer, so the note box
					// is placed immediately to its left. With text 60 px wide and font height 18,
					// x is 69 and the note ends at rec.Width - 69.
					int x = PriceLabel(graphics, point,  priceText, color, font);
					if (!String.IsNullOrEmpty(notes))
					{
						point = new Point(rec.Width - x, yLine - (font.Height / 2));
						PriceLabel(graphics, point,  notes,   color, font);  
					}                               
					break;
				}
				case DPTLabelAlignment.PriceNoteOnLeft:
				{														
					point = new Point(rec.X, yLine - (font.Height / 2));
					// Mirror of the right-side case: the note box starts where the price box's
					// pointer ends.
					int x = NotesLabel(graphics, point,priceText, color, font);                                                                   
					if (!String.IsNullOrEmpty(notes))
					{
						point = new Point(rec.X + x, yLine - (font.Height / 2));																					
						NotesLabel(graphics, point,notes, color, font);                                                                   
					}																																								
					break;
				}
				case DPTLabelAlignment.NoteOnlyOnRight:
				{
					if (!String.IsNullOrEmpty(notes))
					{
						point = new Point(rec.Width, yLine - (font.Height / 2));
						PriceLabel(graphics, point,  notes,   color, font);                            
					}																																								
					break;
				}
				case DPTLabelAlignment.NoteOnlyOnLeft:
				{																																							
					if (!String.IsNullOrEmpty(notes))
					{
						point = new Point(rec.X, yLine - (font.Height / 2));																	
						NotesLabel(graphics, point , notes,  color, font);                                                                   
					}																																								
					break;
				}
				// The same note text is drawn twice, once at each edge; nothing is drawn when
				// notes are empty.
				case DPTLabelAlignment.NoteOnlyOnRightAndLeft:
				{
					if (!String.IsNullOrEmpty(notes))
					{
						point = new Point(rec.X, yLine - (font.Height / 2));																	
						NotesLabel(graphics, point ,notes,  color, font);                                                                   
						point = new Point(rec.Width, yLine - (font.Height / 2));
						PriceLabel(graphics, point,  notes,   color, font);                            
					}																																								
					break;
				}
				// Any unlisted alignment draws no labels, but the line itself is already drawn by
				// Plot.
				default:
				{
					break;
				}
			}
			font.Dispose();
		}

        int PriceLabel(Graphics graphics, Point point, String label, Color color ,Font font)
        {
            // Width is truncated to whole pixels and drives both the box shape and the returned
            // width.
            SizeF size = graphics.MeasureString(label, font);
            int width = (int)size.Width;            
            // Five-point outline: starts at the anchor (top right), goes down, left along the
            // bottom to the text's left edge, out half a font height to the pointer tip at
            // mid-height, and back to the top-left corner.
            List<Point> myArray = new List<Point>();
            myArray.Add(point);
            myArray.Add(new Point(point.X, point.Y + font.Height));
            myArray.Add(new Point(point.X - width, point.Y + font.Height));
            myArray.Add(new Point(point.X - width - (font.Height / 2), point.Y + (font.Height / 2)));
            myArray.Add(new Point(point.X - width, point.Y));
            // Filled with the chart background first so the box hides the line beneath it, then
            // outlined in the line color, then the text is drawn starting at the box's left edge.
            using (SolidBrush back = new SolidBrush(ChartControl.BackColor))
                graphics.FillPolygon(back, myArray.ToArray());
            using (Pen pen = new Pen(color))
                graphics.DrawPolygon(pen, myArray.ToArray());
            using (SolidBrush text = new SolidBrush(_labelTextColor))
                graphics.DrawString(label,font, text, new Point(point.X - width, point.Y));
            // Returns text width plus the pointer depth so a caller can place a second box flush
            // against this one.
            return width + (font.Height / 2);
        }
		int NotesLabel(Graphics graphics, Point point, String label, Color color,Font font)
        {
			SizeF size = graphics.MeasureString(label, font);
            int width = (int)size.Width;            
			// Mirror image of PriceLabel: the box starts at the anchor and the pointer tip extends
			// to the right.
			List<Point> myArray = new List<Point>();
	   
			myArray.Add(point);
			myArray.Add(new Point(point.X, point.Y + font.Height));
			myArray.Add(new Point(point.X + width, point.Y + font.Height));
			myArray.Add(new Point(point.X + width + (font.Height / 2), point.Y + (font.Height / 2)));
			myArray.Add(new Point(point.X + width, point.Y));
			using (SolidBrush back = new SolidBrush(ChartControl.BackColor))
				graphics.FillPolygon(back, myArray.ToArray());
			using (Pen pen = new Pen(color))
				graphics.DrawPolygon(pen, myArray.ToArray());
			using (SolidBrush text = new SolidBrush(_labelTextColor))
				graphics.DrawString(label,font, text, new Point(point.X, point.Y));
            return width + (font.Height / 2);
        }

		int GetOrder()
		{
			return 50;
		}

		void AddToolStripButtons()
		{    
			try
			{
			    // When adjustment controls are off no buttons are added, so the dialog cannot be
			    // opened from this chart.
			    if (_showAdjustmentControls)
				{
					ToolStrip tool = ChartControl.Controls["tsrTool"] as ToolStrip;

					
					if (tool != null)
					{
						// Param Window Show/Hide button Click event handler
						if(!tool.Items.ContainsKey("btnParamWindow"))
					    {
							_showHideParamWindowButton = new ToolStripButton("Parmeter Window", TORDETOR.Helper.GetImage("ShowHideParamWindow.png"), new EventHandler(ShowHideButton_Click), "btnParamWindow");
						
							_showHideParamWindowButton.CheckOnClick = true;
							_showHideParamWindowButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
							_showHideParamWindowButton.ToolTipText = "Show/Hide Parmeter Window";
							tool.Items.Add(_showHideParamWindowButton);
						}
						
						// Reload Button Click event handler
						if(!tool.Items.ContainsKey("btnReload"))
					    {
							_reloadButton = new ToolStripButton("Reload", TORDETOR.Helper.GetImage("Reload.png"), new EventHandler(ReloadButton_Click), "btnReload");
							_reloadButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
						
							_reloadButton.ToolTipText = "Reload DPT";
							tool.Items.Add(_reloadButton);
						}
						
						// Price Lines Show/Hide button Click event handler
						if(!tool.Items.ContainsKey("btnPriceLines"))
					    {
							_showHidePriceLevelButton = new ToolStripButton("Price Lines", TORDETOR.Helper.GetImage("ShowHidePriceLine.png"), new EventHandler(ShowHidePriceLevelButton_Click),"btnPriceLines");
						
							_showHidePriceLevelButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
							_showHidePriceLevelButton.ToolTipText = "Show/Hide Price Lines";
							_showHidePriceLevelButton.CheckOnClick = true;
							// Starts checked to agree with _showPriceLevelLines being true;
							// CheckOnClick and the click handler then flip both together.
							_showHidePriceLevelButton.Checked = true;
						
							tool.Items.Add(_showHidePriceLevelButton);
						}
					}
				}
		     }
			catch
			{
			}
		}// End addtoolstrip

		void RemoveToolStripButtons()
		{
			try
			{
				ToolStrip tool = ChartControl.Controls["tsrTool"] as ToolStrip;
				if (tool != null)
				{
					if(tool.Items.ContainsKey("btnParamWindow"))
					{							
						tool.Items.RemoveByKey("btnParamWindow");
					}
				
					if(tool.Items.ContainsKey("btnReload"))
					{
						tool.Items.RemoveByKey("btnReload");
					}
				
					if(tool.Items.ContainsKey("btnPriceLines"))
					{
						tool.Items.RemoveByKey("btnPriceLines");
					}
				}
			}
			catch
			{
			
			}
		}
		
		void ShowHideButton_Click(object sender, EventArgs e)
		{
			Form form = ChartControl.FindForm();
		    // The dialog is found by its fixed control name, which ties it to the name set when it
		    // is created below.
		    Control[] Item = form.Controls.Find("dtpDialog", false);
			
			if (Item.Length > 0)
			{
			    // The button's checked state has already flipped by the time Click fires. Checked
			    // with an existing dialog only re-docks it to the current PlanAttachTo; unchecked
			    // removes and disposes it.
			    if (_showHideParamWindowButton.Checked)
				{
					if (_planAttachTo == Alignment.RightToLeft)
						{
						Item[0].Anchor = AnchorStyles.Right;
	                    Item[0].Dock = DockStyle.Right;
						}
						else
						{
						Item[0].Anchor = AnchorStyles.Left;
	                    Item[0].Dock = DockStyle.Left;
	                    }
				}
				else
				{
					form.Controls.Remove(Item[0]);
					if (Item[0] is OFADPTDialog)
					{
						// Handlers are detached before Dispose so the disposed dialog no longer
						// raises events into this indicator.
						_planFile = ((OFADPTDialog)Item[0]).FileName;
						((OFADPTDialog)Item[0]).DPTLineAdded -= AddDPTLine;
						((OFADPTDialog)Item[0]).DPTLineRemoved -= RemoveDPTLine;
						((OFADPTDialog)Item[0]).DPTFileLoaded -= PlanRefresh;
					}
					Item[0].Dispose();
				}
			}
			else
			{
				 // No dialog yet: build one from the current plan path, new-line color, line list
				 // and instrument, name it so later lookups find it, and wire its three events
				 // before adding it to the form.
				 OFADPTDialog dbox = new OFADPTDialog(_planFile, _newLevelBand, _dptLines, Instrument);
			    dbox.Name = "dtpDialog";
				
			    dbox.DPTLineAdded += AddDPTLine;
				dbox.DPTLineRemoved += RemoveDPTLine;
				dbox.DPTFileLoaded += PlanRefresh;
				
				if (_planAttachTo == Alignment.RightToLeft)
				{
					dbox.Anchor =  AnchorStyles.Right;
				    dbox.Dock = DockStyle.Right;
				}
				else
				{
				    dbox.Anchor =  AnchorStyles.Left;
				    dbox.Dock = DockStyle.Left;
				}
			
			    form.Controls.Add(dbox);
			}
		}
		void RemoveDPTLine(object sender, EventArgs e)
		{
			// Lines are matched by Index, not by price; a null line in the event is ignored.
			DPTLine line = ((DPTEventArgs)e).DPTLine;
			if (line != null)
			{
				_dptLines.RemoveAll(d => d.Index == line.Index);
			}
		}	
		
		/// <summary>
		/// Handles the dialog's file-loaded event: repaints so Plot picks up the current lines and
		/// records the dialog's file as the plan to persist.
		/// </summary>
		void PlanRefresh(object sender, EventArgs e)
		{
			if (ChartControl != null)
			{
				ChartControl.Refresh();
				Form form = ChartControl.FindForm();
				Control[] Item = form.Controls.Find("dtpDialog", false);
				if (Item.Length > 0)
					if (Item[0] is OFADPTDialog)
				    {
						_planFile = ((OFADPTDialog)Item[0]).FileName;
		            }
			}
		}
		
		void AddDPTLine(object sender, EventArgs e)
		{
			DPTLine line = ((DPTEventArgs)e).DPTLine;
			// Lines with a null value or a price of zero or below are ignored.
			if(line != null && line.Price > 0)	
			{
				// Before applying the change, drops every line whose price is no longer in the
				// dialog's current price list.
				RemoveInvisibleRules(((DPTEventArgs)e).CurrentPriceList);
				DPTLine current = _dptLines.Find(d => d.Index == line.Index);
				// An unknown Index is appended; a known one is replaced by removing the old entry
				// and adding the new one at the end. For example, editing the line with Index 3
				// moves it to the end of the list, which also changes which line wins when two
				// share a price in Plot.
				if (current == null)
				{
					_dptLines.Add(line);
				}
				else
				{
					_dptLines.Remove(current);
					_dptLines.Add(line);
				}
			}
			
		}
		
		void RemoveInvisibleRules(List<double> currentList)
		{
			// Prices are collected first and removed afterwards because removing from _dptLines
			// inside the foreach over it would throw. Removal is by price, so every line at a
			// price that is missing from the list goes.
			List<double> invisible = new List<double>();
			foreach(var priceLine in _dptLines)
			{
				if (!currentList.Exists(d=>d == priceLine.Price))
				{
					invisible.Add(priceLine.Price);
				}
			}
			foreach(var price in invisible)
			{
				_dptLines.RemoveAll(d => d.Price == price);
			}
		}


		void ReloadButton_Click(object sender, EventArgs e)
		{
			Form form = ChartControl.FindForm();
			Control[] Item = form.Controls.Find("dtpDialog", false);
			if (Item != null && Item.Length > 0)
			{
				if (Item[0] is OFADPTDialog)
			    {
						OFADPTDialog dialog = (Item[0] as OFADPTDialog);
						if (dialog != null )
						{
					        // Only a dialog with a file name reloads lines: the list is cleared
					        // first, so if that file no longer exists no lines remain. The dialog
					        // is then told to reload in either case.
					        if (dialog.FileName != string.Empty)
					        {
								_dptLines.Clear();
				    			LoadDPTLines(dialog.FileName);
				
						    }
							dialog.DPTDialogLoad();
					    }
			    }
			}
		}

		
		void ShowHidePriceLevelButton_Click(object sender, EventArgs e)
		{
			_showPriceLevelLines = !_showPriceLevelLines;
		}
		
		/// <summary>
		/// Parses a price written as whole'fraction into a decimal in 320ths of a point.
		/// </summary>
		decimal TickValueToDecimalValue(string text)
		{
			int fractional = Convert.ToInt32(text.Substring(text.IndexOf('\'') + 1));
			double tickSize =  Bars.Instrument.MasterInstrument.TickSize;

			int wholeNum = Convert.ToInt32(text.Substring(0, text.IndexOf('\'')));
			// At a tick size of 1/32 the fraction is read as 32nds and scaled to 320ths: "110'16"
			// becomes 160 / 320 + 110 = 110.5. Otherwise it is taken as 320ths already: "110'165"
			// becomes 110.515625.
			if (tickSize == 0.03125)
			{
				fractional = fractional * 10;
			}
			
			// Convert out 320 minor ticks to 1.00 point and return the value
			return Convert.ToDecimal(fractional) / 320 + wholeNum;
		}	

        void LoadDPTLines(string filename)
        {
	        try
	        {
				if(File.Exists(filename))
                {
					// Running highest Index seen so far; records without an index take its current
					// value and advance it.
					long maxIndex = 0;
					// The list is cleared only when the file exists; a missing file leaves the
					// existing lines untouched.
					_dptLines.Clear();	
					string text = File.ReadAllText(filename);
					// Records are separated by '|' and fields by ','; each field is unescaped by
					// the dialog's UnescapeField so notes can hold these characters.
					string[] data = text.Split(new char[] { '|' });
					foreach(string line in data)
					{	
						string[] param = Array.ConvertAll(line.Split(new char[] { ',' }), OFADPTDialog.UnescapeField);
						// Three fields are price, color name, notes; four add an Index; five
						// insert a DashStyle name after the color. Records with any other field
						// count, such as an empty trailing record, are skipped.
						if (param.Length == 3)
						{
        					double priceLine = 0;
        					// A price containing an apostrophe is in whole'fraction form and goes
        					// through TickValueToDecimalValue; anything else is parsed as a plain
        					// number.
        					if (param[0].Contains("'"))
        					{
								  priceLine = Convert.ToDouble(TickValueToDecimalValue(param[0]));
							}
							else
							{
						    	  priceLine = Convert.ToDouble(param[0]);
							}
						
					        _dptLines.Add(new DPTLine { Price = priceLine, Color = Color.FromName(param[1]) , Notes = param[2], Index = maxIndex++}); 
					        
						}
						else if (param.Length == 4)
						{
								long index = Convert.ToInt64(param[3]);
					        if (maxIndex < index)
					            maxIndex = index;

							double priceLine = 0;
        					if (param[0].Contains("'"))
        					{
								  priceLine = Convert.ToDouble(TickValueToDecimalValue(param[0]));
							}
							else
							{
						    	  priceLine = Convert.ToDouble(param[0]);
							}
					        _dptLines.Add(new DPTLine { Price = priceLine , Color = Color.FromName(param[1]), Notes = param[2], Index = Convert.ToInt64(param[3])});
							
						}
						else if (param.Length == 5)
						{
						    long index = Convert.ToInt64(param[4]);
					        if (maxIndex < index)
					            maxIndex = index;
					
							double priceLine = 0;
							if (param[0].Contains("'"))
							{
							  priceLine = Convert.ToDouble(TickValueToDecimalValue(param[0]));
							}
							else
							{
							  priceLine = Convert.ToDouble(param[0]);
							}
						
					        _dptLines.Add(new DPTLine { Price = priceLine , Color = Color.FromName(param[1]), Style = (DashStyle)Enum.Parse(typeof(DashStyle),param[2]), Notes = param[3], Index = Convert.ToInt64(param[4])});
							
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The first bad record ends parsing; lines read before it stay in the list and the
				// error goes to the log.
				Log("DPT File " + filename + ": " + ex.Message, LogLevel.Error);
			}
        }// End load file

		/// <summary>
		/// Detaches the dialog from the form and unhooks this instance's handlers, but does not
		/// dispose it or read its file name, unlike the close paths.
		/// </summary>
		void RemoveDPTDialog()
		{
			Form form = ChartControl.FindForm();
			Control[] Item = form.Controls.Find("dtpDialog", false);
			if (Item.Length > 0)
			{
				form.Controls.Remove(Item[0]);
				if (Item[0] is OFADPTDialog)
			    {
					((OFADPTDialog)Item[0]).DPTLineAdded -= AddDPTLine;
						((OFADPTDialog)Item[0]).DPTLineRemoved -= RemoveDPTLine;
						((OFADPTDialog)Item[0]).DPTFileLoaded -= PlanRefresh;
			    }
			}
		}// End Remove DPT 

		public override string ToString()
		{
			return "TORDETOR/DPT ";
		}
		
	}// End class
}// End namespace
