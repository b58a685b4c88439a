/*
 * Marks price levels of momentum on charts built from TORDETORBarsType bars, as filled circles
 * beside each candle, and can play a .wav file when a new level appears on the bar being updated.
 * Levels come from one of two sources, chosen by MOALogic. In Auto mode they are runs of three
 * candle rows whose Sum rises steadily, kept only on the correct side of the close. Otherwise they
 * are windows of rows whose bid and ask ratios fit a user-edited MomentumPattern, tested against
 * the bars type's initiating and terminating thresholds. OnBarUpdate copies candle volumes into
 * series, replaces the shared buying and selling lists and decides whether to alert, while Plot
 * and OnRender recompute the levels for every visible bar at paint time. The editor and converter
 * classes let the property grid open the pattern dialog, browse for the sound file and show the
 * logic enum as text.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.IO;
using System.Media;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.TORDETOR;
using System.Collections.Generic;

#endregion

namespace NinjaTrader.Indicator
{
   /// <summary>
   /// Property-grid editor for TORDETORMomentumPattern values; the MomentumPattern property names
   /// it in its Editor attribute.
   /// </summary>
   public class TORDETORMomentumEditor : UITypeEditor
   {
      #region GetEditStyle
      /// <summary>
      /// Modal style makes the grid show a button that calls EditValue, instead of a drop-down.
      /// </summary>
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
      {
         return UITypeEditorEditStyle.Modal;
      }
      #endregion

      #region EditValue
      /// <summary>
      /// The dialog opens only when the provider supplies the Windows Forms editor service and the
      /// value is a TORDETORMomentumPattern; in any other case the value passes through unchanged.
      /// </summary>
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
         if (provider != null)
         {
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (editorService != null && value is TORDETORMomentumPattern)
            {
               // The dialog starts from the current pattern, so the user edits the existing rows
               // rather than a blank one.
               TORDETORMomentumDialog dlg = new TORDETORMomentumDialog(value as TORDETORMomentumPattern);
               if (dlg.ShowDialog() == DialogResult.OK)
               {
                  // Only OK replaces the value; on Cancel the original pattern object is returned,
                  // so the indicator keeps its setting.
                  value = dlg.ParameterValue;
               }
               // Disposed after either result, because the dialog is created anew on every edit.
               dlg.Dispose();
            }
         }
         return value; // can also replace the wrapper object here
      }
      #endregion

      #region Constructor
      public TORDETORMomentumEditor()
      {

      }
      #endregion
   }

   /// <summary>
   /// Property-grid editor for AudioFileFullName that returns the full path chosen in an open-file
   /// dialog.
   /// </summary>
   public class TORDETORMomentumFileBrowseEditor : UITypeEditor
   {
      #region GetEditStyle
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
      {
         return UITypeEditorEditStyle.Modal;
      }
      #endregion

      #region EditValue
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
         if (provider != null)
         {
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (editorService != null)
            {
               OpenFileDialog dlg = new OpenFileDialog();
               // The filter lists only .wav files, and the two Check flags make the dialog refuse
               // a file or folder that does not exist.
               dlg.Filter = "All Supported Audio | *.wav;";
               dlg.CheckFileExists = true;
               dlg.CheckPathExists = true;

               // On Cancel the previous path is returned, so closing the dialog never clears an
               // existing sound file.
               if (dlg.ShowDialog() == DialogResult.OK)
               {
                  value = dlg.FileName;
               }
            }
         }
         return value; // can also replace the wrapper object here
      }
      #endregion
   }

   /// <summary>
   /// Converts EXAMOALogic to and from the text shown in the property grid, turning UserDefined
   /// into the spaced "User Defined".
   /// </summary>
   public class MOALogicConverter : EnumConverter
   {
      private Type _enumType;

      public MOALogicConverter(Type type) : base(type)
      {
         _enumType = type;
      }

      /// <summary>
      /// Culture and destType are ignored, and text is always returned; any enum value other than
      /// the two listed is shown as "Auto".
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
      {
         switch ((EXAMOALogic)value)
         {
            case EXAMOALogic.Auto:
               return "Auto";
            case EXAMOALogic.UserDefined:
               return "User Defined";
            default:
               return "Auto";
         }
      }

      /// <summary>
      /// The string switch is exact and case-sensitive, so "User Defined" maps to UserDefined,
      /// while "user defined" or any other text falls back to Auto.
      /// </summary>
      public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
      {
         switch ((string)value)
         {
            case "Auto":
               return EXAMOALogic.Auto;
            case "User Defined":
               return EXAMOALogic.UserDefined;
            default:
               return EXAMOALogic.Auto;
         }
      }
   }

   [Description("TORDETOR™ Momentum Analysis Indicator")]
   public class TORDETORMomentum : Indicator
   {
      /// <summary>
      /// Hidden from the grid and skipped by XML serialization, so it stays true on every new
      /// instance.
      /// </summary>
      [Browsable(false)]
      [XmlIgnore()]
      public bool AttachToBars = true;

      private EXAMOALogic _moaLogic;
      private TORDETORMomentumPattern _momentumPattern;
      /// <summary>
      /// Both colors default to blue at full opacity; the widths cap the circle diameter in
      /// drawCircle, in pixels.
      /// </summary>
      private Color _buyingMomentumColor = Color.Blue;
      private int _buyingMomentumColorOpacity = 255;
      private int _buyingMomentumWidth = 13;
      private Color _sellingMomentumColor = Color.Blue;
      private int _sellingMomentumColorOpacity = 255;
      private int _sellingMomentumWidth = 13;

      /// <summary>
      /// Per-bar series set in OnBarUpdate from the matching TORDETORCandle; bars where OnBarUpdate
      /// returns early are left unset.
      /// </summary>
      private IntSeries _netVolume;
      private IntSeries _cotVolume;
      private StringSeries _probeDirection;

      /// <summary>
      /// Prices found on the last bar OnBarUpdate processed. Each update replaces the list instead
      /// of appending to it, so earlier bars' levels are not kept here.
      /// </summary>
      private List<double> _buyingMomentum;
      private List<double> _sellingMomentum;

      /// <summary>
      /// Sound plays only when this is true and the file name is neither null nor empty; see
      /// doAlert.
      /// </summary>
      private bool _audioAlert;
      private string _audioFileFullName = string.Empty;

      #region Parameters

      #region MOALogic
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\r\rMomentum Logic Setting")]
      [TypeConverter(typeof(MOALogicConverter))]
      [Description("Momentum Logic Setting.")]
      public EXAMOALogic MOALogic
      {
         get { return _moaLogic; }
         set { _moaLogic = value; }
      }
      #endregion

      #region MomentumPattern
      [Gui.Design.DisplayName("\r\rMomentum")]
      [GridCategory("Parameters")]
      [Editor(typeof(TORDETORMomentumEditor), typeof(UITypeEditor))]
      [Description("Momentum pattern setting")]
      public TORDETORMomentumPattern MomentumPattern
      {
         get { return _momentumPattern; }
         set { _momentumPattern = value; }
      }
      #endregion

      #region BuyingMomentum

      #region BuyingMomentumColor
      /// <summary>
      /// Color is not XML-serializable, so it is ignored here, and the string property below
      /// carries it when settings are saved and loaded.
      /// </summary>
      [XmlIgnore()]
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\rBuying Momentum - Color")]
      [Description("Buying momentum color")]
      public Color BuyingMomentumColor
      {
         get { return _buyingMomentumColor; }
         set { _buyingMomentumColor = value; }
      }
      /// <summary>
      /// Hidden from the grid and used only for serialization; it reads and writes the same field
      /// as BuyingMomentumColor.
      /// </summary>
      [Browsable(false)]
      public string BuyingMomentumColorSerialize
      {
         get { return Gui.Design.SerializableColor.ToString(_buyingMomentumColor); }
         set { _buyingMomentumColor = Gui.Design.SerializableColor.FromString(value); }
      }
      #endregion

      #region BuyingMomentumColorOpacity
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\rBuying Momentum - Opacity")]
      [Description("Buying momentum opacity")]
      public int BuyingMomentumColorOpacity
      {
         get { return _buyingMomentumColorOpacity; }
         // Clamped to 0–255 because it is used as the alpha in Color.FromArgb, which rejects
         // anything outside that range; 300 becomes 255 and -5 becomes 0.
         set { _buyingMomentumColorOpacity = Math.Min(255, Math.Max(0, value)); }
      }
      #endregion

      #region TORDETORMomentum_BuyingMomentumWidth
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\rBuying Momentum - Width")]
      [Description("Buying momentum width")]
      public int BuyingMomentumWidth
      {
         get { return _buyingMomentumWidth; }
         // Not clamped; drawCircle uses it only to cap a rectangle that is wider than this value.
         set { _buyingMomentumWidth = value; }
      }
      #endregion

      #endregion BuyingMomentum

      #region SellingMomentum

      #region SellingMomentumColor
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\rSelling Momentum - Color")]
      [Description("Selling momentum color")]
      [XmlIgnore()]
      public Color SellingMomentumColor
      {
         get { return _sellingMomentumColor; }
         set { _sellingMomentumColor = value; }
      }
      [Browsable(false)]
      public string SellingMomentumColorSerialize
      {
         get { return Gui.Design.SerializableColor.ToString(_sellingMomentumColor); }
         set { _sellingMomentumColor = Gui.Design.SerializableColor.FromString(value); }
      }
      #endregion

      #region TORDETORMomentum_SellingMomentumColorOpacity
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\rSelling Momentum - Opacity")]
      [Description("Selling momentum opacity")]
      public int SellingMomentumColorOpacity
      {
         get { return _sellingMomentumColorOpacity; }
         // Same 0–255 clamp as the buying opacity, for the same Color.FromArgb call.
         set { _sellingMomentumColorOpacity = Math.Min(255, Math.Max(0, value)); }
      }
      #endregion

      #region SellingMomentumWidth
      [GridCategory("Parameters")]
      [Gui.Design.DisplayName("\rSelling Momentum - Width")]
      [Description("Selling momentum Width")]
      public int SellingMomentumWidth
      {
         get { return _sellingMomentumWidth; }
         // Caps the diameter of the selling circles, the same way BuyingMomentumWidth does.
         set { _sellingMomentumWidth = value; }
      }
      #endregion

      #endregion SellingMomentum

      #endregion

      #region Properties

      #region NetVolume
      [Browsable(false)]
      [XmlIgnore()]
      public IntSeries NetVolume
      {
         // Exposes the per-bar NetVolume of the candle, so other scripts can read it by bar index.
         get { return _netVolume; }
      }
      #endregion

      #region CotVolume
      [Browsable(false)]
      [XmlIgnore()]
      public IntSeries CotVolume
      {
         get { return _cotVolume; }
      }
      #endregion

      #region ProbeDirection
      [Browsable(false)]
      [XmlIgnore()]
      public StringSeries ProbeDirection
      {
         get { return _probeDirection; }
      }
      #endregion

      #region BuyingMomentum
      [Browsable(false)]
      [XmlIgnore()]
      public List<double> BuyingMomentum
      {
         // Calls Update() first so that the list reflects bar processing up to the current bar
         // before a caller reads it.
         get
         {
            Update();
            return _buyingMomentum;
         }
      }
      #endregion

      #region SellingMomentum
      [Browsable(false)]
      [XmlIgnore()]
      public List<double> SellingMomentum
      {
         get
         {
            // Same Update-then-return pattern as BuyingMomentum, for the selling list.
            Update();
            return _sellingMomentum;
         }
      }
      #endregion

      #region AudioAlert
      [Description("Audio Alert")]
      [Gui.Design.DisplayName("\r\r\rAudio Alert")]
      [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
      [GridCategory("Parameters")]
      public bool AudioAlert
      {
         get { return _audioAlert; }
         // Checked by doAlert on every new-level event, so switching it off silences both buying
         // and selling alerts.
         set { _audioAlert = value; }
      }
      #endregion

      #region AudioFileFullName
      [Gui.Design.DisplayName("\r\r\rAudio .wav File Name")]
      [Editor(typeof(TORDETORMomentumFileBrowseEditor), typeof(UITypeEditor))]
      [Description("Audio .wav File Name")]
      [GridCategory("Parameters")]
      public string AudioFileFullName
      {
         get { return _audioFileFullName; }
         // Full path used by PlaySound; it is set through the file browse editor or typed
         // directly.
         set { _audioFileFullName = value; }
      }
      #endregion

      #endregion
      
      #region Initialize
      /// <summary>
      /// Sets up defaults and series before any bar is processed. CalculateOnBarClose = false runs
      /// OnBarUpdate on each incoming tick, which lets the lists and alerts change while a bar is
      /// still forming. Overlay draws the circles on the price panel.
      /// </summary>
      protected override void Initialize()
      {
         // Static call on the bars type, made before any series or lists exist; OnRender calls it
         // again before every level computation.
         TORDETORBarsType.chartFind();

         Name = " TORDETOR/MOA";
         // Series are bound to this indicator, so they hold one value per bar of its Bars.
         _netVolume = new IntSeries(this);
         _cotVolume = new IntSeries(this);
         _probeDirection = new StringSeries(this);

         _buyingMomentum = new List<double>();
         _sellingMomentum = new List<double>();

         // Default pattern of three rows, filled by SetDefault; this is what GetBuyingMomentum and
         // GetSellingMomentum match until the user edits it.
         _momentumPattern = new TORDETORMomentumPattern(3);
         _momentumPattern.SetDefault();
         DisplayInDataBox = false;
         // Plot configuration is disabled and nothing goes to the data box, because the indicator
         // draws only through its Plot override.
         CalculateOnBarClose = false;
         PlotsConfigurable = false;
         PaintPriceMarkers = false;
         Overlay = true;
         // Also set again in OnStartUp.
         ZOrder = 400;
      }
      #endregion

      #region OnBarUpdate
      /// <summary>
      /// Acts only when the bars are TORDETORBarsType and a candle exists at CurrentBar; in any
      /// other case the series stay unset and the lists keep their previous contents.
      /// </summary>
      protected override void OnBarUpdate()
      {
         TORDETORBarsType tordetorBarsType = Bars.BarsType as TORDETORBarsType;
         if ((tordetorBarsType != null) && (tordetorBarsType.TORDETORLogicObject.Candles.Count > 0) && (CurrentBar < tordetorBarsType.TORDETORLogicObject.Candles.Count))
         {
            // Candles are indexed by CurrentBar, so candle i is taken to be the candle behind bar
            // i; the guard above keeps the index in range.
            TORDETORCandle tordetorCandle = tordetorBarsType.TORDETORLogicObject.Candles[CurrentBar];
            List<TORDETORCandleRow> candleData = tordetorCandle.CandleRows;
            
            NetVolume.Set(tordetorCandle.NetVolume);
            CotVolume.Set(tordetorCandle.CotVolume);
            // Stored as text, because StringSeries holds the direction's ToString() form rather
            // than the enum.
            ProbeDirection.Set(tordetorCandle.ProbeDirection.ToString());

            List<double> currentBuyingMomentumList;
            // Auto logic needs only the candle, while the user pattern also needs the bars type's
            // two thresholds.
            if (EXAMOALogic.Auto == MOALogic)
            {
               currentBuyingMomentumList = getAutoLogicMomentumStrengthHighList(tordetorCandle);
            }
            else
            {
               currentBuyingMomentumList = GetBuyingMomentum(candleData, tordetorBarsType.TORDETORLogicObject.InitiatingThreshold, tordetorBarsType.TORDETORLogicObject.TerminatingThreshold);
            }
            
            // The new list replaces the old in all four branches; only the alert differs. It fires
            // when the list goes from empty to non-empty, or when isSameAsLastMomentum finds a
            // current price missing from the previous list. For example, previous [100.25] and
            // current [100.25, 100.50] alerts because of 100.50, while previous [100.25, 100.50]
            // and current [100.25] stays silent.
            if ((_buyingMomentum.Count == 0) && (currentBuyingMomentumList.Count == 0))
            {
               _buyingMomentum = currentBuyingMomentumList;
            }
            else if ((_buyingMomentum.Count == 0) && (currentBuyingMomentumList.Count > 0))
            {
               doAlert();
               _buyingMomentum = currentBuyingMomentumList;
            }
            else if (isSameAsLastMomentum(_buyingMomentum, currentBuyingMomentumList))
            {
               doAlert();
               _buyingMomentum = currentBuyingMomentumList;
               
            }
            else
            {
               _buyingMomentum = currentBuyingMomentumList;
            }

            // Same decision as the buying side, done separately, so one update can play the sound
            // twice when both sides gain a level.
            List<double> currentSellingMomentumList;
            if (EXAMOALogic.Auto == MOALogic)
            {
               currentSellingMomentumList = getAutoLogicMomentumStrengthLowList(tordetorCandle);
            }
            else
            {
               currentSellingMomentumList = GetSellingMomentum(candleData, tordetorBarsType.TORDETORLogicObject.InitiatingThreshold, tordetorBarsType.TORDETORLogicObject.TerminatingThreshold);
            }
            
            if ((_sellingMomentum.Count == 0) && (currentSellingMomentumList.Count == 0))
            {
               _sellingMomentum = currentSellingMomentumList;
            }
            else if ((_sellingMomentum.Count == 0) && (currentSellingMomentumList.Count > 0))
            {
               doAlert();
               _sellingMomentum = currentSellingMomentumList;
            }
            else if (isSameAsLastMomentum(_sellingMomentum, currentSellingMomentumList))
            {
               doAlert();
               _sellingMomentum = currentSellingMomentumList;

            }
            else
            {
               _sellingMomentum = currentSellingMomentumList;
            }
         }
      }
      #endregion 

      #region getAutoLogicMomentumStrengthLowList
      /// <summary>
      /// Auto selling levels: walks from the highest index down to 2 and looks for Sum strictly
      /// rising from row index to row index-2. Row index-2 is recorded only if its price is above
      /// the close, or above the last price while the candle is open. With Sums [9,6,4,2] at rows
      /// 0..3, index 3 yields row 1 and index 2 yields row 0, because the windows overlap. Fewer
      /// than three rows gives an empty list.
      /// </summary>
      private List<double> getAutoLogicMomentumStrengthLowList(TORDETORCandle tordetorCandle)
      {
         var list = new List<double>();

         List<TORDETORCandleRow> candleData = tordetorCandle.CandleRows;

         if (candleData.Count >= 3)
         {
            for (int index = candleData.Count - 1; index > 1; index--)
            {
               if (candleData[index].Sum < candleData[index - 1].Sum && candleData[index - 1].Sum < candleData[index - 2].Sum)
               {
                  // An open candle has no final close, so Bars.LastPrice is used, and levels can
                  // appear or drop out tick by tick.
                  double closePrice = (tordetorCandle.IsClosed) ? tordetorCandle.Close : this.Bars.LastPrice;
                  if (candleData[index - 2].PriceScale > closePrice)
                  {
                     list.Add(candleData[index - 2].PriceScale);
                  }
               }
            }
         }

         return list;
      }
      #endregion  getAutoLogicMomentumStrengthLowList

      #region getAutoLogicMomentumStrengthHighList
      /// <summary>
      /// Auto buying levels, the mirror of the selling scan: walks upward from index 0 and looks
      /// for Sum strictly rising from row index to row index+2. Row index+2 is recorded only if its
      /// price is below the close, or below the last price while the candle is open. Runs longer
      /// than three rows add one level per overlapping window.
      /// </summary>
      private List<double> getAutoLogicMomentumStrengthHighList(TORDETORCandle tordetorCandle)
      {
         var list = new List<double>();

         List<TORDETORCandleRow> candleData = tordetorCandle.CandleRows;

         if (candleData.Count >= 3)
         {
            for (int index = 0; index < candleData.Count - 2; index++)
            {
               if (candleData[index].Sum < candleData[index + 1].Sum && candleData[index + 1].Sum < candleData[index + 2].Sum)
               {
                  double closePrice = (tordetorCandle.IsClosed) ? tordetorCandle.Close : this.Bars.LastPrice;
                  if (candleData[index + 2].PriceScale < closePrice)
                  {
                     list.Add(candleData[index + 2].PriceScale);
                  }
               }
            }
         }
         return list;
      }
      #endregion getAutoLogicMomentumStrengthHighList

      #region OnStartUp
      protected override void OnStartUp()
      {
         // Sets ZOrder again at startup, with the same value Initialize uses.
         ZOrder = 400;
      }
      #endregion

      #region Plot
      /// <summary>
      /// Draws only the visible bars that also have a candle. A non-negative lastBar inside Bars is
      /// incremented so the loop includes it, and a lastBar past the end is clamped to Bars.Count.
      /// For example, firstBar 10, lastBar 20 and 50 bars give i from 10 to 20. A negative lastBar
      /// is left as is, which keeps the loop from running when firstBar is not below it.
      /// </summary>
      public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
      {
         if ((ChartControl != null) && (Bars != null))
         {
            TORDETORBarsType tordetorBarsType = Bars.BarsType as TORDETORBarsType;
            if ((tordetorBarsType != null) && (tordetorBarsType.TORDETORLogicObject.Candles.Count > 0))
            {
               int firstBar = ChartControl.FirstBarPainted;
               int lastBar = ChartControl.LastBarPainted;

               if ((lastBar >= 0) && (lastBar < Bars.Count))
               {
                  lastBar++;
               }
               else if (lastBar >= Bars.Count)
               {
                  lastBar = Bars.Count;
               }

               for (int i = firstBar; i < lastBar && i < tordetorBarsType.TORDETORLogicObject.Candles.Count; i++)
               {
                  TORDETORCandle ofacandle = tordetorBarsType.TORDETORLogicObject.Candles[i];
                  // Thresholds and the narrow-chart flag are read from the bars type on each
                  // paint, so changes there show up on the next repaint.
                  OnRender(graphics, ofacandle, i, tordetorBarsType.TORDETORLogicObject.IsNarrowChart, tordetorBarsType.TORDETORLogicObject.InitiatingThreshold, tordetorBarsType.TORDETORLogicObject.TerminatingThreshold);
               }
            }
         }
      }
      #endregion

      #region OnRender
      /// <summary>
      /// Computes the geometry for one bar, then draws buying circles to the right of the bar and
      /// selling circles to the left. Candles with fewer rows than MomentumPattern.Rows are
      /// skipped, even in Auto mode.
      /// </summary>
      private void OnRender(Graphics graphics, TORDETORCandle tordetorCandle, int barIndex, bool isNarrowChart, double initiatingThreshold, double terminatingThreshold)
      {
         if (tordetorCandle.CandleRows.Count >= this.MomentumPattern.Rows)
         {
            List<TORDETORCandleRow> candleData = tordetorCandle.CandleRows;
            int yByValue = base.ChartControl.GetYByValue(this, this.Bars.LastPrice);
            // Row height is the pixel distance of one tick below the last price, plus one; if a
            // tick spans 8 pixels, rowHeight is 9 and halfRowHeight is 4.5, which the later int
            // cast turns into 4.
            int rowHeight = base.ChartControl.GetYByValue(this, this.Bars.LastPrice - base.TickSize) - yByValue+1;
            // With BarSpace 20, barWidth is 5, sideSpace is (20-5)/2 = 7 and width is 5/2 = 2; x
            // is the bar's X minus 7.
            int barWidth = (base.ChartControl.BarSpace * 25) / 100;
            int sideSpace = (base.ChartControl.BarSpace - barWidth) / 2;
            double halfRowHeight = rowHeight / 2.0;
            int x = base.ChartControl.GetXByBarIdx(base.Bars, barIndex) - sideSpace;
            int width = barWidth / 2;

            TORDETORBarsType.chartFind();
            // Levels are recomputed for every painted candle rather than taken from
            // _buyingMomentum, because those lists hold only the latest bar's levels.
            List<double> buyingPriceList = (EXAMOALogic.Auto == MOALogic) ? getAutoLogicMomentumStrengthHighList(tordetorCandle) : GetBuyingMomentum(candleData, initiatingThreshold, terminatingThreshold);
            List<double> sellingPriceList = (EXAMOALogic.Auto == MOALogic) ? getAutoLogicMomentumStrengthLowList(tordetorCandle) : GetSellingMomentum(candleData, initiatingThreshold, terminatingThreshold);

            if (buyingPriceList.Count > 0)
            {
               foreach (double price in buyingPriceList)
               {
                  // A new brush is made and disposed for each price, so changes to color or
                  // opacity apply on the next paint.
                  Brush brush = new SolidBrush(Color.FromArgb(this.BuyingMomentumColorOpacity, this.BuyingMomentumColor));
                  // Subtracting half a row centers the rectangle vertically on the price level.
                  int y = base.ChartControl.GetYByValue(this, price) - ((int) halfRowHeight);
                  Rectangle rectangle;
                  // Narrow charts use the full 2*sideSpace-1 gap starting at x, and drawCircle
                  // later pushes the circle to the right side. Wide charts put a barWidth/2-wide
                  // rectangle past the bar; with BarSpace 20 that width is 2, and drawCircle draws
                  // nothing at width 2 or less.
                  if (isNarrowChart)
                  {
                     rectangle = new Rectangle(x, y, (sideSpace * 2) - 1, rowHeight);
                  }
                  else
                  {
                     rectangle = new Rectangle(x+ (sideSpace * 2), y, width, rowHeight);
                  }
                  this.drawCircle(graphics, rectangle, brush, TORDETORDirection.Up, base.ChartControl.Font, isNarrowChart, this.BuyingMomentumWidth);
                  brush.Dispose();
               }
            }
            if (sellingPriceList.Count > 0)
            {
               foreach (double price2 in sellingPriceList)
               {
                  Brush brush2 = new SolidBrush(Color.FromArgb(this.SellingMomentumColorOpacity, this.SellingMomentumColor));
                  int y2 = base.ChartControl.GetYByValue(this, price2) - ((int) halfRowHeight);

                  Rectangle rectangle2;
                  if (isNarrowChart)
                  {
                     rectangle2 = new Rectangle(x, y2, (sideSpace * 2) - 1, rowHeight);
                  }
                  else
                  {
                     // The selling rectangle sits just left of x, mirroring the buying rectangle
                     // on the right.
                     rectangle2 = new Rectangle(x- width, y2, width, rowHeight);
                  }
                  // Down direction makes drawCircle right-align a capped circle on wide charts,
                  // keeping it next to the bar.
                  this.drawCircle(graphics, rectangle2, brush2, TORDETORDirection.Down, base.ChartControl.Font, isNarrowChart, this.SellingMomentumWidth);
                  brush2.Dispose();
               }
            }
         }
      }
      #endregion

      #region GetBuyingMomentum
      /// <summary>
      /// Slides a window of MomentumPattern.Rows rows down from the top: for end row i, pattern row
      /// j is checked against candle row i-j. With 5 rows and a 3-row pattern, the windows are
      /// (4,3,2), (3,2,1) and (2,1,0). A fully matching window adds row i's price. Fewer candle
      /// rows than pattern rows, or a zero-row pattern, gives an empty list.
      /// </summary>
      public List<double> GetBuyingMomentum(List<TORDETORCandleRow> candleData, double initiatingThreshold, double terminatingThreshold)
      {
         var buyingMomentumList = new List<double>();

         if (candleData.Count >= MomentumPattern.Rows)
         {
            for (int i = candleData.Count - 1; i >= MomentumPattern.Rows - 1; i--)
            {
               bool bidPassed = false;
               bool askPassed = false;

               for (int j = 0; j < MomentumPattern.Rows; j++)
               {
                  TORDETORPatternRow patternStructure = this.MomentumPattern.PatternBuying[j];
                  TORDETORCandleRow candle = candleData[(i - j)];

                  // Bid tests: ANY always passes; ZERO needs 0; STRONG needs >= initiating; WEAK
                  // needs <= terminating; GREATERTHANWEAK needs > terminating; LESSTHANSTRONG
                  // needs < initiating; POSITIVETOSTRONG needs > 0; NEGETIVETOWEAK needs < 0. A
                  // value not listed leaves bidPassed as it was. With initiating 3 and terminating
                  // 1.5, a ratio of 2 passes GREATERTHANWEAK and LESSTHANSTRONG but fails STRONG
                  // and WEAK.
                  switch (patternStructure.Bid)
                  {
                     case TORDETORPatternType.ANY:
                        bidPassed = true;
                        break;
                     case TORDETORPatternType.ZERO:
                        if (candle.BidRatio == 0)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.STRONG:
                        if (candle.BidRatio >= initiatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.WEAK:
                        if (candle.BidRatio <= terminatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.GREATERTHANWEAK:
                        if (candle.BidRatio > terminatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.LESSTHANSTRONG:
                        if (candle.BidRatio < initiatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.POSITIVETOSTRONG:
                        if (candle.BidRatio > 0)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.NEGETIVETOWEAK:
                        if (candle.BidRatio < 0)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;

                  }

                  // Ask side uses the same table of tests, applied to AskRatio.
                  switch (patternStructure.Ask)
                  {
                     case TORDETORPatternType.ANY:
                        askPassed = true;
                        break;
                     case TORDETORPatternType.ZERO:
                        if (candle.AskRatio == 0)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.STRONG:
                        if (candle.AskRatio >= initiatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.WEAK:
                        if (candle.AskRatio <= terminatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.GREATERTHANWEAK:
                        if (candle.AskRatio > terminatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.LESSTHANSTRONG:
                        if (candle.AskRatio < initiatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.POSITIVETOSTRONG:
                        if (candle.AskRatio > 0)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.NEGETIVETOWEAK:
                        if (candle.AskRatio < 0)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                  }

                  // Moves on to the next pattern row only if both sides passed; the break leaves a
                  // false flag, which rejects the window below.
                  if (bidPassed && askPassed)
                  {
                     continue;
                  }
                  break;
               }
               // Both flags are true here only if every pattern row matched, since any failure
               // breaks out with a flag still false.
               if (bidPassed && askPassed)
               {
                  // Buying records the first row of the window, i, which is the highest index in
                  // it.
                  TORDETORCandleRow matchedRow = candleData[i];

                  buyingMomentumList.Add(matchedRow.PriceScale);
               }
            }
         }
         return buyingMomentumList;
      }
      #endregion

      #region GetSellingMomentum
      /// <summary>
      /// Same sliding-window match as GetBuyingMomentum, but it uses PatternSelling and records the
      /// lowest-index row of the window instead of the highest.
      /// </summary>
      public List<double> GetSellingMomentum(List<TORDETORCandleRow> candleData, double initiatingThreshold, double terminatingThreshold)
      {
         List<double> sellingMomentumList = new List<double>();

         if (candleData.Count >= MomentumPattern.Rows)
         {
            for (int i = candleData.Count - 1; i >= MomentumPattern.Rows - 1; i--)
            {
               
               bool bidPassed = false;
               bool askPassed = false;

               for (int j = 0; j < MomentumPattern.Rows; j++)
               {
                  // Selling rows come from PatternSelling, so buying and selling patterns can
                  // differ row for row.
                  TORDETORPatternRow patternStructure = this.MomentumPattern.PatternSelling[j];
                  TORDETORCandleRow candle = candleData[(i - j)];

                  switch (patternStructure.Bid)
                  {
                     case TORDETORPatternType.ANY:
                        bidPassed = true;
                        break;
                     case TORDETORPatternType.ZERO:
                        if (candle.BidRatio == 0)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.STRONG:
                        if (candle.BidRatio >= initiatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.WEAK:
                        if (candle.BidRatio <= terminatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.GREATERTHANWEAK:
                        if (candle.BidRatio > terminatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.LESSTHANSTRONG:
                        if (candle.BidRatio < initiatingThreshold)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.POSITIVETOSTRONG:
                        if (candle.BidRatio > 0)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                     case TORDETORPatternType.NEGETIVETOWEAK:
                        if (candle.BidRatio < 0)
                        {
                           bidPassed = true;
                        }
                        else
                        {
                           bidPassed = false;
                        }
                        break;
                  }

                  switch (patternStructure.Ask)
                  {
                     case TORDETORPatternType.ANY:
                        askPassed = true;
                        break;
                     case TORDETORPatternType.ZERO:
                        if (candle.AskRatio == 0)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.STRONG:
                        if (candle.AskRatio >= initiatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.WEAK:
                        if (candle.AskRatio <= terminatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.GREATERTHANWEAK:
                        if (candle.AskRatio > terminatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.LESSTHANSTRONG:
                        if (candle.AskRatio < initiatingThreshold)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.POSITIVETOSTRONG:
                        if (candle.AskRatio > 0)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                     case TORDETORPatternType.NEGETIVETOWEAK:
                        if (candle.AskRatio < 0)
                        {
                           askPassed = true;
                        }
                        else
                        {
                           askPassed = false;
                        }
                        break;
                  }

                  if (bidPassed && askPassed)
                  {
                     continue;
                  }
                  break;
               }
               if (bidPassed && askPassed)
               {
                  // With a 3-row pattern and i = 4, the recorded row is 4 - 2 = 2, the last row
                  // the window checked.
                  TORDETORCandleRow matchedRow = candleData[(i - (MomentumPattern.Rows - 1))];

                  sellingMomentumList.Add(matchedRow.PriceScale);
               }
            }
         }
         return sellingMomentumList;
      }
      #endregion

      #region Draw a circle
      /// <summary>
      /// Fits the rectangle to a circle. Widths of 2 or less draw nothing. A width above
      /// circleWidth is capped, and the X shift right-aligns the circle for Up on narrow charts and
      /// for Down on wide charts. Height is then trimmed to the width and centered. For a 20x9
      /// rectangle with cap 13 on a wide chart with Down, X moves by 7 and the width becomes 13;
      /// height 9 is left as is, so the ellipse is 13x9.
      /// </summary>
      private void drawCircle(Graphics graphics, Rectangle rectangle, Brush brush, TORDETORDirection direction, Font font, bool isNarrowChart, int circleWidth)
      {
         if (rectangle.Width > 2)
         {
            int maxWidth = circleWidth;
            if (rectangle.Width > maxWidth)
            {
               if (isNarrowChart)
               {
                  if (direction == TORDETORDirection.Up)
                  {
                     rectangle.X += rectangle.Width - maxWidth;
                  }
               }
               else if (direction == TORDETORDirection.Down)
               {
                  rectangle.X += rectangle.Width - maxWidth;
               }
               rectangle.Width = maxWidth;
            }
            if (rectangle.Height > rectangle.Width)
            {
               // Half the extra height goes above, which keeps the squared shape centered on the
               // price row.
               rectangle.Y += (rectangle.Height - rectangle.Width) / 2;
               rectangle.Height = rectangle.Width;
            }
            // The caller's smoothing mode is saved and restored, so anti-aliasing does not leak
            // into other drawing on the shared Graphics.
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.FillEllipse(brush, rectangle);
            graphics.SmoothingMode = smoothingMode;
         }
      }
      #endregion

      #region doAlert
      /// <summary>
      /// Plays the configured file only when alerts are on and a file name is set; OnBarUpdate
      /// calls it for each side that gains a new level.
      /// </summary>
      private void doAlert()
      {
         if (_audioAlert && _audioFileFullName != null && _audioFileFullName != string.Empty)
         {
            PlaySound(_audioFileFullName);
         }
      }
      #endregion

      #region isSameAsLastMomentum
      /// <summary>
      /// Returns true as soon as some current price has no exactly equal double in prevList; it
      /// returns false when every current price is found, including when currentList is empty.
      /// Prices that dropped out of the previous list do not count. For example, prev [1,2] with
      /// current [2] gives false, and prev [2] with current [2,3] gives true.
      /// </summary>
      private bool isSameAsLastMomentum(List<double> prevList , List<double> currentList)
      {
         bool result = false;

         foreach(var item in currentList)
         {
            if (prevList.FindIndex(x => item == x) < 0)
            {
               result = true;
               break;
            }
         }

         return result;
      }
      #endregion

      #region OverWrite ToString function
      /// <summary>
      /// Fixed label, with a trailing space, used wherever the indicator is shown as text.
      /// </summary>
      public override string ToString()
      {
         return "TORDETOR/MOA ";
      }
      #endregion
   }
}
