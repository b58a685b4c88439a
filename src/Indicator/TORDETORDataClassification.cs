/*
 * Builds a chart overlay indicator for TORDETORBarsType bars with three jobs. On each bar update
 * it sets two plots just outside the bar's range and classifies every price level of the matching
 * candle by its bid and ask ratios against the ITV and TTV thresholds. In Plot it has the bars
 * type's logic object draw the visible candles, then draws its own real-time extras: a tick-volume
 * column, bid/ask size boxes and a Level II histogram built from the askRows and bidRows lists
 * that OnMarketDepth maintains. OnMarketData keeps the latest bid and ask and forwards each last
 * trade, with that quote, to the bars type. OnStartUp creates the pen and brushes that Plot and
 * GetLevelBrush use, and marks any later copy on the same chart as a duplicate so that copy
 * neither forwards trades nor unsubscribes on termination.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;

using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using System.Windows.Forms;
using NinjaTrader.TORDETOR;
using System.Xml.Serialization;
using NinjaTrader.Gui.Design;
using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;

#endregion

namespace NinjaTrader.Indicator
{
    #region OFADC

    /// <summary>
    /// Enter the description of your new custom indicator here
    /// </summary>
    [Description("TORDETOR™ Data Classification Indicator")]
    public class TORDETORDataClassification : Indicator
    {
        #region Variables

        #region Data Classification Variables
        /// <summary>
        /// Pixel sizes for the right-edge tick-volume column and the trend arrows. arrowWidth also
        /// sets how far the Level II histogram moves left when tick volume is shown, and arrowHight
        /// offsets the higher/lower volume counts from the panel edge.
        /// </summary>
        private const int arrowWidth = 14, arrowHight = 12;
        /// <summary>
        /// Latest best bid, rounded to tick size in OnMarketData. The value -1 means no bid quote
        /// has arrived yet, and no last trade is forwarded to the bars type while either bid or ask
        /// is still -1.
        /// </summary>
        private double bid = -1;
        /// <summary>
        /// Size of the latest bid quote; OnMarketData sets it together with bid.
        /// </summary>
        private long bidVolume;
        /// <summary>
        /// Latest best ask, rounded to tick size. It starts at -1 and is set back to -1 in
        /// Initialize, which blocks trade forwarding until the first ask event arrives.
        /// </summary>
        private double ask = -1;
        private long askVolume;
        /// <summary>
        /// Set in OnStartUp when another indicator named " TORDETOR/Ninja" comes before this one in
        /// the chart's indicator list. Once true, OnMarketData and OnTermination return at once.
        /// Only the first copy feeds trades to the bars type and later unsubscribes, while
        /// OnBarUpdate and Plot still run in every copy.
        /// </summary>
        private bool _isDuplicate = false;
        /// <summary>
        /// Toolbar toggle that CreateButtonInTSTool adds under the key "btnSC". It stays null in an
        /// instance that found the key already present. Its Checked state mirrors _isNarrow, and
        /// each click runs AddDataClassification again.
        /// </summary>
        private ToolStripButton _tordetorNinjaButton = null;
        #endregion

        #region MDH Variables

        /// <summary>
        /// Switches for the tick-volume column and the stats text block. Both start false in
        /// Initialize, and their properties are hidden from the property grid.
        /// </summary>
        private bool showVolume, showStats;
        private TextPosition statsPosition;
        /// <summary>
        /// Cap on how many depth levels per side Plot scans and draws. It is exposed as MaxLevels
        /// and defaults to 5 in Initialize.
        /// </summary>
        private int maxRows;
        /// <summary>
        /// Color settings for the volume column, the depth histogram and the price line. Brushes
        /// are built from these values only when Initialize or OnStartUp runs; Color is a struct,
        /// so a later change to a field does not alter a brush already made.
        /// </summary>
        private Color
            higherVolColor = Color.Cyan,
            sameVolColor = Color.LightGray,
            lowerVolColor = Color.Fuchsia,
            outlineColor = Color.White,
            textColor = Color.White,
            levelIILevel1_BestBidColor = Color.Green,
            levelIILevel1_BestOfferColor = Color.Red,
            levelIILevel2_10BidColor = Color.DarkSeaGreen,
            levelIILevel2_10OfferColor = Color.IndianRed,
            levelIILevel2Color = Color.DarkOrange,
            levelIILevel3Color = Color.DarkRed,
            levelIILevel4Color = Color.Green,
            levelIILevel5Color = Color.Blue,
            levelIILevel6Color = Color.Cyan,
            levelIILevel7Color = Color.Fuchsia,
            levelIILevel8Color = Color.DarkMagenta,
            levelIILevel9Color = Color.DarkGoldenrod,
            levelIILevel10Color = Color.DarkTurquoise,
            priceLineColor = Color.Black;


        /// <summary>
        /// Fills for the higher, same and lower segments of the tick-volume column, also used for
        /// the trend arrows. Initialize builds them from the colors current at that point.
        /// </summary>
        private SolidBrush higherVolBrush, lowerVolBrush, sameVolBrush;
        /// <summary>
        /// Created in OnStartUp from outlineColor. Plot uses it for histogram outlines, the bid/ask
        /// size boxes and arrow edges, so Plot must not run on a path that skips OnStartUp.
        /// </summary>
        private Pen outlinePen;
        /// <summary>
        /// Created in OnStartUp from textColor. It draws every number in Plot, and GetLevelBrush
        /// returns it for any market data type other than Ask or Bid.
        /// </summary>
        private Brush textBrush;
        /// <summary>
        /// One fill per depth level, built in Initialize. The histogram takes its fills from
        /// bidBrushes and offerBrushes through GetLevelBrush, not from these.
        /// </summary>
        private SolidBrush levelIILevel1_BestBidBrush, levelIILevel1_BestOfferBrush, levelIILevel2Brush, levelIILevel3Brush,
                                 levelIILevel4Brush, levelIILevel5Brush, levelIILevel6Brush, levelIILevel7Brush,
                                 levelIILevel8Brush, levelIILevel9Brush, levelIILevel10Brush;
        /// <summary>
        /// Colors of the bid/ask size boxes. Initialize sets both to these same values again before
        /// building askBrush and bidBrush.
        /// </summary>
        private Color askColor = Color.DarkRed;
        private Color bidColor = Color.LimeGreen;

        /// <summary>
        /// Fills for the ask box above and the bid box below the current price row in Plot.
        /// </summary>
        private SolidBrush askBrush, bidBrush;
        /// <summary>
        /// Pen for the optional horizontal line at the last close. Initialize gives it a dotted
        /// dash style.
        /// </summary>
        private Pen priceLinePen;
        /// <summary>
        /// Gate the depth histogram and its volume labels. showLevelIIHistogram also decides
        /// whether OnMarketDepth updates the book lists at all.
        /// </summary>
        private bool showLevelIIHistogram, showLevelIINumbers;
        /// <summary>
        /// levelIIHistogramWidth is the pixel length given to the largest scanned volume, and
        /// levelIIHistogramHeight is the pixel height of each bar. levelIIRefreshDelayMillis is the
        /// minimum gap between chart refreshes forced by depth events.
        /// </summary>
        private int levelIIHistogramWidth,
                    levelIIHistogramHeight,
                    levelIIRefreshDelayMillis;
        /// <summary>
        /// Switches for the higher/lower/same column, the bid/ask size boxes, the price line and
        /// histogram outlines.
        /// </summary>
        private bool showHighLowSameVolume, showBidAskVolume, drawPriceLine, outlineHistBars;
        /// <summary>
        /// Local copy of the order book, one list per side. A row's index equals the position field
        /// of the depth event that put it there, and GetLevelBrush gives index 0 the best bid or
        /// offer color. OnMarketDepth is the only writer and Plot the only reader.
        /// </summary>
        private List<DepthRow>
            askRows = new List<DepthRow>(),
            bidRows = new List<DepthRow>();
        /// <summary>
        /// Base Y positions of the trend arrows. Plot resets both to 0 after drawing each side of
        /// the book.
        /// </summary>
        private int askTotY = 0,
                    bidTotY = 0;
        private int lineStrength;
        /// <summary>
        /// Alpha from 0 to 255 applied to the histogram fills built in OnStartUp. The default of
        /// 200 leaves the bars slightly see-through.
        /// </summary>
        private int histogramOpacity = 200;
        /// <summary>
        /// Right-aligned format for volume numbers. DrawString with it ends the text at the x
        /// passed in, which puts the depth numbers flush against lastX.
        /// </summary>
        private StringFormat stringFormat;
        /// <summary>
        /// Centered format for the ratio text over or under the trend arrows.
        /// </summary>
        private StringFormat stringCFormat;
        /// <summary>
        /// Fonts in pixel units: 8 px regular for depth numbers, 9 px bold for tick-volume counts
        /// and ratios.
        /// </summary>
        private Font stringFont, sbFont;
        // Calculation Varaibles
        private int tickVolHigherThanClose;
        private int tickVolLowerThanClose;
        private int tickVolEqualClose;
        /// <summary>
        /// Index of the bar the tick counters belong to. The -1 set in Initialize makes the first
        /// real-time update, which requires CurrentBar &gt; 0, start a fresh bar.
        /// </summary>
        private int lastBar;
        /// <summary>
        /// Bar volume seen at the previous update, so UpdateTickVolume adds only the increase since
        /// then.
        /// </summary>
        private int lastTickVol;
        /// <summary>
        /// Count of OnBarUpdate calls on the current real-time bar, starting at 1 when the bar
        /// begins.
        /// </summary>
        private int tickCnt;
        /// <summary>
        /// Time of the last chart refresh forced by OnMarketDepth. It starts at DateTime.MinValue,
        /// so the first depth event passes the delay check and refreshes at once.
        /// </summary>
        private DateTime lastRefresh;
        /// <summary>
        /// Two-entry fill arrays built in OnStartUp with HistogramOpacity as alpha. Entry 0 is for
        /// the best level and entry 1 for every deeper level; GetLevelBrush depends on a length of
        /// exactly 2.
        /// </summary>
        Brush[] bidBrushes, offerBrushes;
        /// <summary>
        /// Gates the buy/sell pressure arrow and ratio drawn at the end of the histogram section in
        /// Plot. Initialize sets it false.
        /// </summary>
        private bool isArrowForPriceTrend;

        #endregion

        #region TORDETOR SC Variables
        /// <summary>
        /// Trade size filter settings. They reach the bars type only as arguments to
        /// AddDataClassification, in OnStartUp or on a toolbar click.
        /// </summary>
        private TORDETORTradeSizeFilterType _tradeSizeFilterType = TORDETORTradeSizeFilterType.None;
        private int _tradeSizeFilter = 50;
        /// <summary>
        /// Passed to AddDataClassification together with the other display settings.
        /// </summary>
        private bool _showZeroValues = true;
        /// <summary>
        /// Selects the strong threshold that ITV returns. The default Three maps to 0.618.
        /// </summary>
        private TORDETORLevelValue _strongBidAskLevel = TORDETORLevelValue.Three;
        /// <summary>
        /// The StrongLevelUserDefinedVal setter keeps this at 0 or within 0.001 to 100.
        /// </summary>
        private double _strongLevelUserDefinedVal = 0;
        /// <summary>
        /// Selects the weak threshold that TTV returns. The default Three maps to -0.5.
        /// </summary>
        private TORDETORLevelValue _weakBidAskLevel = TORDETORLevelValue.Three;
        private double _weakLevelUserDefinedVal = 0;
        /// <summary>
        /// Structure chart switch. It is sent to AddDataClassification, and the toolbar button
        /// toggles it and mirrors its value.
        /// </summary>
        private bool _isNarrow = false; //Structure Chart
        /// <summary>
        /// Default candle pens, 2 px wide. The property setters store a new Pen made from the
        /// editor value rather than the instance passed in.
        /// </summary>
        private Pen _bodyUp = new Pen(Color.Green, 2);
        private Color _bodyUpBackgroundColor = Color.Transparent;
        private Pen _bodyDown = new Pen(Color.Red, 2);
        private Color _bodyDownBackgroundColor = Color.Transparent;
        private Pen _neutral = new Pen(Color.Gray, 2);
        private Color _bodyNeutralBackgroundColor = Color.Transparent;
        private Pen _wickUp = new Pen(Color.Green, 2);
        private Pen _wickDown = new Pen(Color.Red, 2);
        /// <summary>
        /// Color codes handed to AddDataClassification and edited through OFADCColorEditor.
        /// </summary>
        private OFADCColorParameter _dcColors = new OFADCColorParameter();
        private bool _useGradientColor = true;
        /// <summary>
        /// Net and Cot display flags sent to AddDataClassification. Their font settings go
        /// separately, through GetDataClassificationDisplaySetting.
        /// </summary>
        private bool _showNet;
        private bool _showCot;
        /// <summary>
        /// The BarPrice list of the candle last classified in OnBarUpdate. It is null until a
        /// TORDETORBarsType candle has been processed. It holds the candle's own list, so the
        /// classifications set on its items change the candle objects held by the bars type.
        /// </summary>
        private List<TORDETORBarPrice> _barPrice;
        #endregion

        #region TORDETOR SC Logic Variables

        /// <summary>
        /// BBO and last-trade highlight settings. This class only stores them and copies them to
        /// the bars type's logic object in GetChartSetting; Initialize sets the same defaults
        /// again.
        /// </summary>
        private bool showHighlightBBOLT = true;
        private bool showHighlightLastTrade = true;
        private Color lastTradeColor = Color.Yellow;
        /// <summary>
        /// Alpha values from 0 to 255. The opacity property setters clamp into that range.
        /// </summary>
        private int lastTradeOpacity = 100;
        private bool showHighlightBBO = true;
        private Color bidHighlightColor = Color.Orange;
        private int bidHighlightOpacity = 100;
        private Color offerHighlightColor = Color.Orange;
        private int offerHighlightOpacity = 100;
        #endregion

        #region TORDETOR FR Variables
        /// <summary>
        /// Net and Cot text color and size. GetDataClassificationDisplaySetting copies them to the
        /// logic object during OnStartUp, and the size setters clamp to 1 to 20.
        /// </summary>
        private Color _netFontColor = System.Drawing.Color.White;
        private float _netFontSize = 8;
        private Color _cotFontColor = System.Drawing.Color.White;
        private float _cotFontSize = 8;
        #endregion

        #endregion

        #region Properties

        #region DC Properties

        #region Settings

        /// <summary>
        /// The Trade Size  FilterType
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\r\r\r\rTrade Size Filter Type"), TypeConverter(typeof(TORDETORTradeSizeFilterValueConvert))]
        public TORDETORTradeSizeFilterType TradeSizeFilterType
        {
            // Displayed through TORDETORTradeSizeFilterValueConvert. A new value reaches the bars
            // type only on the next AddDataClassification call, in OnStartUp or on a toolbar
            // click.
            get { return _tradeSizeFilterType; }
            set
            {
                _tradeSizeFilterType = value;
            }
        }
        /// <summary>
        /// The Trade Size Filter Value
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\r\r\rTrade Size Filter")]
        public int TradeSizeFilter
        {
            // The setter does no range check, so the number is passed to AddDataClassification
            // exactly as entered.
            get { return _tradeSizeFilter; }
            set { _tradeSizeFilter = value; }
        }

        /// <summary>
        /// Returns True if show zero value else False
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\rShow/Hides Zero Values")]
        public bool ShowZeroValues
        {
            // Passed to AddDataClassification along with the other display settings.
            get { return _showZeroValues; }
            set
            {
                _showZeroValues = value;
            }
        }
        /// <summary>
        /// Strong Bid/Ask Level
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\r\rStrong Bid/Ask Level"), TypeConverter(typeof(OFADCValueConvert))]
        public TORDETORLevelValue StrongBidAskLevel
        {
            // ITV reads this each time it is evaluated, so the classification in OnBarUpdate
            // follows a change on the next update. AddDataClassification received ITV only at its
            // last call.
            get { return _strongBidAskLevel; }
            set
            {
                _strongBidAskLevel = value;
            }
        }
        /// <summary>
        /// Strong Level User Defined value.
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\r\rStrong Level User Defined Value"), Description("Strong Level User Defined Value [Range (0.001 to 100.000)]")
       ,Browsable(false)
        ]
        public double StrongLevelUserDefinedVal
        {
            get { return _strongLevelUserDefinedVal; }
            set
            {
                // Values strictly between 0 and 0.001 become 0, and everything else is clamped to
                // 0 to 100. For example, 0.0005 becomes 0, -3 becomes 0, 150 becomes 100 and 2.5
                // stays 2.5.
                if (value > 0 && value < 0.001)
                {
                    _strongLevelUserDefinedVal = 0;
                }
                else
                    _strongLevelUserDefinedVal = Math.Max(0, Math.Min(100, value));
            }
        }
        /// <summary>
        /// Weak Bid/Ask Level
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\r\rWeak Bid/Ask Level"), TypeConverter(typeof(OFADCValueConvert))]
        public TORDETORLevelValue WeakBidAskLevel
        {
            // TTV reads this each time it is evaluated. The bars type receives the mapped value
            // only when AddDataClassification runs.
            get { return _weakBidAskLevel; }
            set
            {
                _weakBidAskLevel = value;
            }
        }
        /// <summary>
        /// Weak Level User Defined value.
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\r\rWeak Level User Defined Value"), Description("Weak Level User Defined Value [Range (-0.001 to -0.999)] "), Browsable(false)]
        public double WeakLevelUserDefinedVal
        {
            get { return _weakLevelUserDefinedVal; }
            set
            {
                // Values strictly between -0.001 and 0 become 0, and everything else is clamped to
                // -0.999 to 0. For example, -0.0005 becomes 0, 0.4 becomes 0, -2 becomes -0.999
                // and -0.3 stays -0.3.
                if (value < 0 && value > -0.001)
                {
                    _weakLevelUserDefinedVal = 0;
                }
                else
                    _weakLevelUserDefinedVal = Math.Min(0, Math.Max(-0.999, value));
            }
        }


        /// <summary>
        /// Creates a Horizontal Neutral Data Classification       
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\r\rStructure Chart")]
        public bool IsNarrow
        {
            // The toolbar handler also writes the backing field directly, from the button's
            // Checked state.
            get { return _isNarrow; }
            set { _isNarrow = value; }
        }

        /// <summary>
        /// The color of Body Up
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters")]
        [DisplayName("\r\r\r\rBody Up"),
        TypeConverter(typeof(PenConverter)),
           Editor(typeof(PenEditor), typeof(System.Drawing.Design.UITypeEditor)), XmlIgnore()]
        public Pen BodyUp
        {
            // The Pen property is XmlIgnore'd; BodyUpSerialize carries its value through XML
            // serialization as a string.
            get { return _bodyUp; }
            // Copies only color, width and dash style into a new Pen. Later edits to the passed
            // Pen do not reach _bodyUp, and other Pen settings such as line caps are not carried
            // over.
            set { _bodyUp = new System.Drawing.Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// Body Up Background Color
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\rBody Up Background Color"), XmlIgnore()]
        public Color BodyUpBackgroundColor
        {
            // XmlIgnore'd; BodyUpBgColorSerialized stores it as a string through
            // SerializableColor.
            get { return _bodyUpBackgroundColor; }
            set
            {
                _bodyUpBackgroundColor = value;
            }
        }

        /// <summary>
        /// The color of Body Down
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\rBody Down")
        , XmlIgnore(), TypeConverter(typeof(PenConverter)),
           Editor(typeof(PenEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public Pen BodyDown
        {
            get { return _bodyDown; }
            // Same copy rule as BodyUp: only color, width and dash style are kept.
            set { _bodyDown = new System.Drawing.Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// Body Down Background Color
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\r\rBody Down Background Color"), XmlIgnore()]
        public Color BodyDownBackgroundColor
        {
            get { return _bodyDownBackgroundColor; }
            set
            {
                _bodyDownBackgroundColor = value;
            }
        }

        /// <summary>
        /// The color of Neutral bar
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\rNeutral")
        , XmlIgnore(), TypeConverter(typeof(PenConverter)),
           Editor(typeof(PenEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public Pen Neutral
        {
            get { return _neutral; }
            // Same copy rule as BodyUp; NeutralSerialize persists it.
            set { _neutral = new System.Drawing.Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// Neutral Background Color
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\r\rNeutral Background Color"), XmlIgnore()]
        public Color BodyNeutralBackgroundColor
        {
            get { return _bodyNeutralBackgroundColor; }
            set
            {
                _bodyNeutralBackgroundColor = value;
            }
        }

        /// <summary>
        /// The color of Wick Up
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\rWick Up"), XmlIgnore()
        , TypeConverter(typeof(PenConverter)),
           Editor(typeof(PenEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public Pen WickUp
        {
            get { return _wickUp; }
            set
            {
                // Same copy rule as BodyUp; WickUpSerialize persists it.
                _wickUp = new System.Drawing.Pen(value.Color, value.Width) { DashStyle = value.DashStyle };
            }
        }


        /// <summary>
        /// The color of Wick Down
        /// </summary>
        [Category("\r\rTORDETOR™ Parameters"), DisplayName("\r\rWick Down"), XmlIgnore()
        , TypeConverter(typeof(PenConverter)),
           Editor(typeof(PenEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public Pen WickDown
        {
            get { return _wickDown; }
            set { _wickDown = new System.Drawing.Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// The property grid sorts names as strings, so more leading carriage returns place an
        /// entry earlier. Color Codes, with one, comes after the entries that have more.
        /// </summary>
        [DisplayName("\rColor Codes"), Category("\r\rTORDETOR™ Parameters"), Editor(typeof(OFADCColorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public OFADCColorParameter DCColors
        {
            // Handed to AddDataClassification as is; the setter does no validation.
            get { return _dcColors; }
            set { _dcColors = value; }
        }

        [Description("Use Gradient Color"), DisplayName("\rUse Gradient Color"), Category("\r\rTORDETOR™ Parameters")]
        public bool UseGradientColor
        {
            // Passed to AddDataClassification as the last argument.
            get { return _useGradientColor; }
            set
            {
                _useGradientColor = value;
            }
        }
        #endregion Data Classification prop

        //DC serialize properties
        #region DC prop serialize

        /// <summary>
        /// Body Up Color serialize
        /// </summary>
        [Browsable(false)]
        public string BodyUpSerialize
        {
            // String form of the pen for XML persistence through SerializablePen. The setter
            // assigns the deserialized Pen directly and skips the copy that the BodyUp setter
            // makes.
            get { return SerializablePen.ToXml(_bodyUp); }
            set { _bodyUp = SerializablePen.FromXml(value); }
        }
        /// <summary>
        /// Body Down Colo rserialize
        /// </summary>
        [Browsable(false)]
        public string BodyDownSerialize
        {
            get { return SerializablePen.ToXml(_bodyDown); }
            // Same serialization pattern as BodyUpSerialize, for the down body pen.
            set { _bodyDown = SerializablePen.FromXml(value); }
        }

        /// <summary>
        /// Neutral Color serialize
        /// </summary>
        [Browsable(false)]
        public string NeutralSerialize
        {
            get { return SerializablePen.ToXml(_neutral); }
            set { _neutral = SerializablePen.FromXml(value); }
        }
        /// <summary>
        /// Wick Up Color serialize
        /// </summary>
        [Browsable(false)]
        public string WickUpSerialize
        {
            get { return SerializablePen.ToXml(_wickUp); }
            set { _wickUp = SerializablePen.FromXml(value); }
        }
        /// <summary>
        /// Wick Down Color serialize
        /// </summary>
        [Browsable(false)]
        public string WickDownSerialize
        {
            get { return SerializablePen.ToXml(_wickDown); }
            set { _wickDown = SerializablePen.FromXml(value); }
        }

        [Browsable(false)]
        public string BodyDownBgColorSerialized
        {
            // Goes through the BodyDownBackgroundColor property, so loading and the property grid
            // write the same field.
            get { return SerializableColor.ToString(BodyDownBackgroundColor); }
            set { BodyDownBackgroundColor = SerializableColor.FromString(value); }
        }
        [Browsable(false)]
        public string BodyUpBgColorSerialized
        {
            get { return SerializableColor.ToString(BodyUpBackgroundColor); }
            set { BodyUpBackgroundColor = SerializableColor.FromString(value); }
        }
        [Browsable(false)]
        public string BodyNeutralBgColorSerialized
        {
            get { return SerializableColor.ToString(BodyNeutralBackgroundColor); }
            set { BodyNeutralBackgroundColor = SerializableColor.FromString(value); }
        }
        [Browsable(false), XmlIgnore()]
        public double ITV
        {
            get
            {
                // Strong threshold for the OnBarUpdate classification: a ratio at or above it is
                // Strong. Levels One to Five map to 0.382, 0.5, 0.618, 1 and 1.618, and any other
                // enum value falls back to 0.382.
                switch (StrongBidAskLevel)
                {
                    case TORDETORLevelValue.One:
                        return .382d;
                    case TORDETORLevelValue.Two:
                        return .5d;
                    case TORDETORLevelValue.Three:
                        return .618d;
                    case TORDETORLevelValue.Four:
                        return 1d;
                    case TORDETORLevelValue.Five:
                        return 1.618d;
                    default:
                        return .382d;
                }
            }
        }

        [Browsable(false), XmlIgnore]
        public double TTV
        {

            get
            {
                // Weak threshold, always negative: a ratio at or below it is Weak. Levels One to
                // Five map to -0.236, -0.382, -0.5, -0.618 and -0.764, and any other value falls
                // back to -0.236.
                switch (WeakBidAskLevel)
                {
                    case TORDETORLevelValue.One:
                        return -.236d;
                    case TORDETORLevelValue.Two:
                        return -.382d;
                    case TORDETORLevelValue.Three:
                        return -.5d;
                    case TORDETORLevelValue.Four:
                        return -.618d;
                    case TORDETORLevelValue.Five:
                        return -.764d;
                    default:
                        return -.236d;
                }
            }
        }

        [Browsable(false), XmlIgnore()]
        public DataSeries Upper
        {
            // Values[0] is the Upper plot because Initialize adds Upper first. Reordering the Add
            // calls would swap what this and Lower return.
            get { return Values[0]; }
        }


        [Browsable(false), XmlIgnore()]
        public DataSeries Lower
        {
            // Values[1], the second plot added in Initialize.
            get { return Values[1]; }
        }
        #endregion
        #endregion

        #region MDH Properties
        /// <summary>
        /// Show the stats?
        /// </summary>
        [Browsable(false), DisplayName("1. Show"), Category("Stats Settings"), Description("Show Volume/Tick statistics on chart.")]
        public bool ShowStats
        {
            // Hidden from the grid; Initialize sets it false. When true, OnBarUpdate writes the
            // real-time stats text.
            get { return showStats; }
            set { showStats = value; }
        }
        /// <summary>
        /// Where to show the stats?
        /// </summary>
        [Browsable(false), DisplayName("2. Display Position"), Category("Stats Settings"), Description("Position on Price panel where statics will be displayed.")]
        public TextPosition StatsPosition
        {
            get { return statsPosition; }
            set { statsPosition = value; }
        }

        /// <summary>
        /// Show the volume by tic?
        /// </summary>
        [Browsable(false), DisplayName("1. Show"), Category("Volume Settings"), Description("Show Tick volume indicator.")]
        public bool ShowTickVolume
        {
            // Gates both the tick-volume column and the bid/ask boxes in Plot. It also shifts the
            // depth histogram left by arrowWidth.
            get { return showVolume; }
            set { showVolume = value; }
        }

        /// <summary>
        /// Show the volume by tic?
        /// </summary>
        [Browsable(false), DisplayName("2. Show High/Low/Same "), Category("Volume Settings"), Description("Show volume higher, lower and same as last bar close price.")]
        public bool ShowHighLowSameVolume
        {
            // Only takes effect when ShowTickVolume is also true.
            get { return showHighLowSameVolume; }
            set { showHighLowSameVolume = value; }
        }

        [Browsable(false), DisplayName("3. Show Bid/Ask"), Category("Volume Settings"), Description("Show current bid/ask volume.")]
        /// <summary>
        /// Show the current market footprint?
        /// </summary>
        public bool ShowBidAskVolume
        {
            // Only takes effect when ShowTickVolume is also true.
            get { return showBidAskVolume; }
            set { showBidAskVolume = value; }
        }

        [Browsable(false), DisplayName("4. Volume-Higher Color"), Category("Volume Settings"), Description("Color for the volume higher.")]
        /// <summary>
        /// Color for the volume higher.
        /// </summary>
        public Color HigherVolColor
        {
            get { return higherVolColor; }
            set { higherVolColor = value; }
        }

        [Browsable(false)]
        public string _HigherVolColor
        {
            // String form of HigherVolColor for XML persistence through SerializableColor. The
            // same pattern repeats for the other color properties below.
            get { return SerializableColor.ToString(HigherVolColor); }
            set { HigherVolColor = SerializableColor.FromString(value); }
        }

        [Browsable(false), DisplayName("5. Neutral-Volume Color"), Category("Volume Settings"), Description("Color for volume same.")]
        /// <summary>
        /// Color for volume same.
        /// </summary>
        public Color SameVolColor
        {
            get { return sameVolColor; }
            set { sameVolColor = value; }
        }

        [Browsable(false)]
        public string _SameVolColor
        {
            get { return SerializableColor.ToString(SameVolColor); }
            set { SameVolColor = SerializableColor.FromString(value); }
        }

        [Browsable(false), DisplayName("6. Volume-Lower Color"), Category("Volume Settings"), Description("Color for volume lower.")]
        /// <summary>
        /// Color for volume lower.
        /// </summary>
        public Color LowerVolColor
        {
            get { return lowerVolColor; }
            set { lowerVolColor = value; }
        }

        [Browsable(false)]
        public string _LowerVolColor
        {
            get { return SerializableColor.ToString(LowerVolColor); }
            set { LowerVolColor = SerializableColor.FromString(value); }
        }

        [Browsable(false), DisplayName("7. Ask Volume Color"), Category("Volume Settings"), Description("Color for Ask Volume.")]
        public Color AskColor
        {
            // askBrush is built from this in Initialize.
            get { return askColor; }
            set { askColor = value; }
        }

        [Browsable(false)]
        public string AskColorSerialized
        {
            get { return SerializableColor.ToString(AskColor); }
            set { AskColor = SerializableColor.FromString(value); }
        }

        [Browsable(false), DisplayName("8. Bid Volume Color"), Category("Volume Settings"), Description("Color for Bid Volume.")]
        public Color BidColor
        {
            get { return bidColor; }
            set { bidColor = value; }
        }

        [Browsable(false)]
        public string BidColorSerialized
        {
            get { return SerializableColor.ToString(BidColor); }
            set { BidColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Show the Level II volume by price level?
        /// </summary>
        [Browsable(true), DisplayName("01. Show Histogram"), Category("Market Depth"), Description("Show Market Depth histogram.")]
        public bool ShowLevelIIHistogram
        {
            // When false, OnMarketDepth ignores depth events. Plot also skips the whole depth
            // section, including the price line and the trend arrow.
            get { return showLevelIIHistogram; }
            set { showLevelIIHistogram = value; }
        }
        /// <summary>
        /// Show the Level II volume by price level?
        /// </summary>
        [Browsable(true), DisplayName("02. Show Numbers"), Category("Market Depth"), Description("Show Level II Numbers.")]
        public bool ShowLevelIINumbers
        {
            // When false, Plot also shrinks the gap left for text from 25 to 5 px, so the bars sit
            // closer to the right edge.
            get { return showLevelIINumbers; }
            set { showLevelIINumbers = value; }
        }
        /// <summary>
        /// Color used for text.
        /// </summary>
        [Browsable(true), DisplayName("03. Text Color"), Category("Market Depth"), Description("Color used for all text.")]
        public Color TextColor
        {
            // OnStartUp turns this into textBrush, which draws every number in Plot.
            get { return textColor; }
            set { textColor = value; }
        }
        [Browsable(false)]
        public string textColorSerialize
        {
            // Persists TextColor as a string; the brush is still built only in OnStartUp.
            get { return SerializableColor.ToString(TextColor); }
            set { TextColor = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Width of the Level II volume histogram
        /// </summary>
        [Browsable(true), DisplayName("04. Histogram Width"), Category("Market Depth"), Description("Level II Histogram Width.")]
        public int LevelIIHistogramWidth
        {
            // Math.Max keeps it at least 1 px. It is the pixel length of the bar holding the
            // largest volume among the scanned rows.
            get { return levelIIHistogramWidth; }
            set { levelIIHistogramWidth = Math.Max(1, value); }
        }
        /// <summary>
        /// Height of the Level II histogram bars
        /// </summary>
        [Browsable(true), DisplayName("05. Bar Height"), Category("Market Depth"), Description("Level II Bar Height.")]
        public int LevelIIHistogramHeight
        {
            get { return levelIIHistogramHeight; }
            // At least 1 px; each bar is centred on its row by subtracting half this height.
            set { levelIIHistogramHeight = Math.Max(1, value); }
        }
        /// <summary>
        /// Opacity of the histogram bars.
        /// </summary>
        [Browsable(true), DisplayName("06. Histogram Bar Opacity"), Category("Market Depth"), Description("Histogram Bar opacity.")]
        public int HistogramOpacity
        {
            get { return histogramOpacity; }
            // Clamped to 0 to 255, so 300 becomes 255 and -5 becomes 0. Color.FromArgb in
            // OnStartUp throws for an alpha outside that range.
            set { histogramOpacity = Math.Max(Math.Min(value, 255), 0); }
        }
        /// <summary>
        /// Delay between redraws in milliseconds
        /// </summary>
        [Browsable(true), DisplayName("07. Refresh Delay"), Category("Market Depth"), Description("Level II refresh delay in milliseconds. NOTE: This will be the number of milliseconds that the Level II data will lag real-time.  This may be necessary if your CPU utilization increases too much.")]
        public int LevelIIRefreshDelay
        {
            get { return levelIIRefreshDelayMillis; }
            // No clamp. A value of 0 or less means nearly every depth event forces a chart
            // refresh.
            set { levelIIRefreshDelayMillis = value; }
        }
        /// <summary>
        /// Draws an outline around market depth bars.
        /// </summary>
        [Browsable(true), DisplayName("08. Outline bars"), Category("Market Depth"), Description("Outline histogram bars for visibility.")]
        public bool OutlineHistBars
        {
            // Applies to both the ask and the bid histogram bars.
            get { return outlineHistBars; }
            set { outlineHistBars = value; }
        }
        /// <summary>
        /// Color used for bar outlines.
        /// </summary>
        [Browsable(true), DisplayName("09. Outline Color"), Category("Market Depth"), Description("Color used to outline bars when outlining is enable.")]
        public Color OutlineColor
        {
            // OnStartUp turns this into outlinePen.
            get { return outlineColor; }
            set { outlineColor = value; }
        }
        [Browsable(false)]
        public string outlineColorSerialize
        {
            get { return SerializableColor.ToString(OutlineColor); }
            set { OutlineColor = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Do you want a line drawn through the center of the current price?
        /// </summary>
        [Browsable(false), DisplayName("10. Draw price line"), Category("Market Depth"), Description("Draw a line at the current price level. Makes it easier to see price movement when you have a larger right margin.")]
        public bool DrawPriceLine
        {
            // The line is drawn only inside the histogram section, so it also needs
            // ShowLevelIIHistogram.
            get { return drawPriceLine; }
            set { drawPriceLine = value; }
        }
        /// <summary>
        /// Max levels to display.
        /// </summary>
        [Category("Market Depth"), Description("Max Levels to Display"), DisplayName("14. Show Levels")]
        public int MaxLevels
        {
            // No bounds check. A value of 0 or less makes Plot scan and draw no depth rows, and
            // totals stay 0.
            get { return maxRows; }
            set { maxRows = value; }
        }
        /// <summary>
        /// Best bid color.
        /// </summary>
        [Category("Market Depth"), Description("Best Bid Color."), DisplayName("10. Best Bid Color")]
        public Color LevelIILevel1_BestBidColor
        {
            // OnStartUp combines this with HistogramOpacity to build bidBrushes[0], used for the
            // best bid row only.
            get { return levelIILevel1_BestBidColor; }
            set { levelIILevel1_BestBidColor = value; }
        }

        [Browsable(false)]
        public string LevelIILevel1_BestBidColorSerialize
        {
            get { return SerializableColor.ToString(levelIILevel1_BestBidColor); }
            set { levelIILevel1_BestBidColor = SerializableColor.FromString(value); }
        }

        [Category("Market Depth"), Description("Best Offer Color."), DisplayName("11. Best Offer Color")]
        public Color LevelIILevel1_BestOfferColor
        {
            // Becomes offerBrushes[0], the fill for the best ask row.
            get { return levelIILevel1_BestOfferColor; }
            set { levelIILevel1_BestOfferColor = value; }
        }

        [Browsable(false)]
        public string LevelIILevel1_BestOfferColorSerialize
        {
            get { return SerializableColor.ToString(levelIILevel1_BestOfferColor); }
            set { levelIILevel1_BestOfferColor = SerializableColor.FromString(value); }
        }

        [Category("Market Depth"), Description("Level2_10 Bid Color."), DisplayName("12. Level2-10 Bid Color")]
        public Color LevelIILevel2_10BidColor
        {
            // Becomes bidBrushes[1], shared by every bid row past the best.
            get { return levelIILevel2_10BidColor; }
            set { levelIILevel2_10BidColor = value; }
        }

        [Browsable(false)]
        public string LevelIILevel2_10BidColorSerialize
        {
            get { return SerializableColor.ToString(levelIILevel2_10BidColor); }
            set { levelIILevel2_10BidColor = SerializableColor.FromString(value); }
        }
        [Category("Market Depth"), Description("Level2_10 Offer Color."), DisplayName("13. Level2-10 Offer Color")]
        public Color LevelIILevel2_10OfferColor
        {
            // Becomes offerBrushes[1], shared by every ask row past the best.
            get { return levelIILevel2_10OfferColor; }
            set { levelIILevel2_10OfferColor = value; }
        }

        [Browsable(false)]
        public string LevelIILevel2_10OfferColorSerialize
        {
            get { return SerializableColor.ToString(levelIILevel2_10OfferColor); }
            set { levelIILevel2_10OfferColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Level 2 color.
        /// </summary>
        [Browsable(false), DisplayName("09. Level 2 Color"), Category("Market Depth"), Description("Level 2 Color.")]
        public Color LevelIILevel2Color
        {
            // Hidden from the grid; Initialize builds levelIILevel2Brush from it.
            get { return levelIILevel2Color; }
            set { levelIILevel2Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel2ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel2Color); }
            set { LevelIILevel2Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 3 color.
        /// </summary>
        [Browsable(false), DisplayName("10. Level 3 Color"), Category("Market Depth"), Description("Level 3 Color.")]
        public Color LevelIILevel3Color
        {
            get { return levelIILevel3Color; }
            set { levelIILevel3Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel3ColorColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel3Color); }
            set { LevelIILevel3Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 4 color.
        /// </summary>
        [Browsable(false), DisplayName("11. Level 4 Color"), Category("Market Depth"), Description("Level 4 Color.")]
        public Color LevelIILevel4Color
        {
            get { return levelIILevel4Color; }
            set { levelIILevel4Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel4ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel4Color); }
            set { LevelIILevel4Color = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Level 5 color.
        /// </summary>
        [Browsable(false), DisplayName("12. Level 5 Color"), Category("Market Depth"), Description("Level 5 Color.")]
        public Color LevelIILevel5Color
        {
            get { return levelIILevel5Color; }
            set { levelIILevel5Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel5ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel5Color); }
            set { LevelIILevel5Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 6 color.
        /// </summary>
        [Browsable(false), DisplayName("13. Level 6 Color"), Category("Market Depth"), Description("Level 6 Color.")]
        public Color LevelIILevel6Color
        {
            get { return levelIILevel6Color; }
            set { levelIILevel6Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel6ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel6Color); }
            set { LevelIILevel6Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 7 color.
        /// </summary>
        [Browsable(false), DisplayName("14. Level 7 Color"), Category("Market Depth"), Description("Level 7 Color.")]
        public Color LevelIILevel7Color
        {
            get { return levelIILevel7Color; }
            set { levelIILevel7Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel7ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel7Color); }
            set { LevelIILevel7Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 8 color.
        /// </summary>
        [Browsable(false), DisplayName("15. Level 8 Color"), Category("Market Depth"), Description("Level 8 Color.")]
        public Color LevelIILevel8Color
        {
            get { return levelIILevel8Color; }
            set { levelIILevel8Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel8ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel8Color); }
            set { LevelIILevel8Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 9 color.
        /// </summary>
        [Browsable(false), DisplayName("16. Level 9 Color"), Category("Market Depth"), Description("Level 9 Color.")]
        public Color LevelIILevel9Color
        {
            get { return levelIILevel9Color; }
            set { levelIILevel9Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel9ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel9Color); }
            set { LevelIILevel9Color = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Level 10 color.
        /// </summary>
        [Browsable(false), DisplayName("17. Level 10 Color"), Category("Market Depth"), Description("Level 10 Color.")]
        public Color LevelIILevel10Color
        {
            get { return levelIILevel10Color; }
            set { levelIILevel10Color = value; }
        }

        [Browsable(false)]
        public string LevelIILevel10ColorSerialize
        {
            get { return SerializableColor.ToString(LevelIILevel10Color); }
            set { LevelIILevel10Color = SerializableColor.FromString(value); }
        }

        [Browsable(false), DisplayName("13. Price line color"), Category("Market Depth"), Description("Price line color.")]
        public Color PriceLineColor
        {
            get { return priceLineColor; }
            set { priceLineColor = value; }
        }
        [Browsable(false)]
        public string _PriceLineColor
        {
            get { return SerializableColor.ToString(PriceLineColor); }
            set { PriceLineColor = SerializableColor.FromString(value); }
        }

        #endregion MDH Properties
        //MDH serialize properties
        #region MDH prop serialize

        #endregion

        #region TORDETOR SC Logic Properties

        /// <summary>
        /// Show BBO/Last Trade highlight.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("\r\r\r\rShow BBO/Last Trade Highlight"), Description("Show BBO/Last Trade Highlight")]
        public bool ShowHighlightBBOLT
        {
            // Copied to the logic object by GetChartSetting; this class does not draw the
            // highlight itself.
            get { return showHighlightBBOLT; }
            set { showHighlightBBOLT = value; }
        }

        /// <summary>
        /// Highlight the last trade.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("\r\r\rHighlight Last Trade"), Description("Show Last Trade Highlight")]
        public bool ShowHighlightLastTrade
        {
            get { return showHighlightLastTrade; }
            set { showHighlightLastTrade = value; }
        }
        /// <summary>
        /// Last trade color.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("\r\rLast Trade Color"), Description("Last Trade Color"), XmlIgnore()]
        public Color LastTradeColor
        {
            get { return lastTradeColor; }
            set { lastTradeColor = value; }
        }

        [Browsable(false)]
        public string LastTradeColorSerialize
        {
            get { return SerializableColor.ToString(lastTradeColor); }
            set { lastTradeColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Last trade opacity.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("\r\rLast Trade Opacity"), Description("Last Trade Opacity")]
        public int LastTradeOpacity
        {
            get { return lastTradeOpacity; }
            // Clamped to 0 to 255: 300 becomes 255 and -1 becomes 0.
            set { lastTradeOpacity = Math.Min(255, Math.Max(0, value)); }
        }
        /// <summary>
        /// Highlight best bid and offer.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("\rHighlight BBO"), Description("Show Best Bid Offer Highlight")]
        public bool ShowHighlightBBO
        {
            // Copied to the logic object alongside the bid and offer highlight colors and
            // opacities.
            get { return showHighlightBBO; }
            set { showHighlightBBO = value; }
        }

        /// <summary>
        /// Best bid highlight color.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("Bid Highlight Color"), Description("Best Bid highlight color"), XmlIgnore()]
        public Color BidHighlightColor
        {
            // XmlIgnore'd; BidHighlightColorSerialize persists it as a string.
            get { return bidHighlightColor; }
            set { bidHighlightColor = value; }
        }

        [Browsable(false)]
        public string BidHighlightColorSerialize
        {
            get { return SerializableColor.ToString(bidHighlightColor); }
            set { bidHighlightColor = SerializableColor.FromString(value); }
        }
        /// <summary>
        /// Best bid highlight opacity.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("Bid Highlight Opacity"), Description("Best Bid Opacity")]
        public int BidHighlightOpacity
        {
            get { return bidHighlightOpacity; }
            set { bidHighlightOpacity = Math.Min(255, Math.Max(0, value)); }
        }
        /// <summary>
        /// Best offer highlight color.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("Offer Highlight Color"), Description("Best Offer Highlight Color"), XmlIgnore()]
        public Color OfferHighlightColor
        {
            get { return offerHighlightColor; }
            set { offerHighlightColor = value; }
        }

        [Browsable(false)]
        public string OfferHighlightColorSerialize
        {
            get { return SerializableColor.ToString(offerHighlightColor); }
            set { offerHighlightColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Best offer highlight opacity.
        /// </summary>
        [Category("BBO/Last Trade Highlight"), DisplayName("Offer Highlight Opacity"), Description("Best Offer Opacity")]
        public int OfferHighlightOpacity
        {
            get { return offerHighlightOpacity; }
            set { offerHighlightOpacity = Math.Min(255, Math.Max(0, value)); }
        }
        #endregion

        #region TORDETOR SC logic serialize Properties


        #endregion

        #region TORDETOR FR /// Properties

        /// <summary>
        /// Show Net Value.
        /// </summary>
        [Category("NET/COT Settings"), DisplayName("\r\r\r\r\rShow Net")]
        public bool ShowNet
        {
            // Sent to AddDataClassification as _showNet.
            get { return _showNet; }
            set { _showNet = value; }
        }

        /// <summary>
        /// FontColor For Net data.
        /// </summary>
        [XmlIgnore(), Category("NET/COT Settings"), DisplayName("\r\r\r\rNet Font Color")]
        public Color NetFontColor
        {
            // XmlIgnore'd; NetFontColorSerialize persists it.
            get { return _netFontColor; }
            set { _netFontColor = value; }
        }

        /// <summary>
        /// FontSize for Net data.
        /// </summary>
        [Category("NET/COT Settings"), DisplayName("\r\r\r\rNet Font Size")]
        public float NetFontSize
        {
            get { return _netFontSize; }
            set
            {
                // Clamped to 1 to 20: 0 becomes 1 and 30 becomes 20.
                _netFontSize = Math.Max(1, Math.Min(20, value));
            }
        }

        /// <summary>
        /// FontColor SerializeColor For Net data.
        /// </summary>
        [Browsable(false)]
        public string NetFontColorSerialize
        {
            get { return SerializableColor.ToString(_netFontColor); }
            set { _netFontColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Show Cot Value.
        /// </summary>
        [Category("NET/COT Settings"), DisplayName("\r\r\rShow Cot")]
        public bool ShowCot
        {
            // Sent to AddDataClassification as _showCot.
            get { return _showCot; }
            set { _showCot = value; }
        }

        /// <summary>
        /// FontColor For Cot data.
        /// </summary>
        [XmlIgnore(), Category("NET/COT Settings"), DisplayName("\r\rCot Font Color")]
        public Color CotFontColor
        {
            get { return _cotFontColor; }
            set { _cotFontColor = value; }
        }

        /// <summary>
        /// FontColor SerializeColor For Cot data.
        /// </summary>
        [Browsable(false)]
        public string CotFontColorSerialize
        {
            get { return SerializableColor.ToString(_cotFontColor); }
            set { _cotFontColor = SerializableColor.FromString(value); }
        }


        /// <summary>
        /// FontSize for Cot data.
        /// </summary>
        [Category("NET/COT Settings"), DisplayName("\r\rCot Font Size")]
        public float CotFontSize
        {
            get { return _cotFontSize; }
            set
            {
                // Same 1 to 20 clamp as NetFontSize.
                _cotFontSize = Math.Max(1, Math.Min(20, value));
            }
        }

        #endregion

        [Browsable(false), XmlIgnore()]
        public List<TORDETORBarPrice> BarPrice
        {
            get
            {
                // Update() brings the indicator up to date, running any pending OnBarUpdate calls,
                // before the list is returned. The result is then the levels of the last candle
                // classified, or null when none was.
                Update();
                return _barPrice;
            }
        }
        #endregion

        #region Methods
        protected override void Initialize()
        {
            // This exact string, leading space included, is what OnStartUp compares to detect
            // duplicate copies; the two must stay in step.
            Name = " TORDETOR/Ninja";
            // Add order fixes Values[0] as Upper and Values[1] as Lower.
            Add(new Plot(Color.White, PlotStyle.Square, "Upper"));
            Add(new Plot(Color.White, PlotStyle.Square, "Lower"));
            DisplayInDataBox = false;
            // With this false, OnBarUpdate runs on every real-time tick, which the tick counters
            // and the per-tick classification rely on.
            CalculateOnBarClose = false;
            PlotsConfigurable = false;
            PaintPriceMarkers = false;
            Overlay = true;
            ZOrder = 200;
            ask = -1;
            bid = -1;
            // Lets OnBarUpdate run from the first bar instead of waiting for a warm-up count.
            BarsRequired = 0;
            #region MDH Constructor
            askColor = Color.DarkRed;
            bidColor = Color.LimeGreen;
            // Brushes built from the color fields as they stand when Initialize runs.
            higherVolBrush = new SolidBrush(higherVolColor);
            lowerVolBrush = new SolidBrush(lowerVolColor);
            sameVolBrush = new SolidBrush(sameVolColor);
            levelIILevel1_BestBidBrush = new SolidBrush(LevelIILevel1_BestBidColor);
            levelIILevel1_BestOfferBrush = new SolidBrush(LevelIILevel1_BestOfferColor);
            levelIILevel2Brush = new SolidBrush(LevelIILevel2Color);
            levelIILevel3Brush = new SolidBrush(LevelIILevel3Color);
            levelIILevel4Brush = new SolidBrush(LevelIILevel4Color);
            levelIILevel5Brush = new SolidBrush(LevelIILevel5Color);
            levelIILevel6Brush = new SolidBrush(LevelIILevel6Color);
            levelIILevel7Brush = new SolidBrush(LevelIILevel7Color);
            levelIILevel8Brush = new SolidBrush(LevelIILevel8Color);
            levelIILevel9Brush = new SolidBrush(LevelIILevel9Color);
            levelIILevel10Brush = new SolidBrush(LevelIILevel10Color);

            askBrush = new SolidBrush(AskColor);
            bidBrush = new SolidBrush(BidColor);
            // The price line pen; its dash style is set further down.
            priceLinePen = new Pen(PriceLineColor);

            PlotsConfigurable = false;
            CalculateOnBarClose = false;
            DrawOnPricePanel = true;
            this.Overlay = true;
            PaintPriceMarkers = false;
            // Keeps the property grid from offering a price type choice for the input.
            PriceTypeSupported = false;

            stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Far;
            stringCFormat = new StringFormat();
            stringCFormat.Alignment = StringAlignment.Center;
            // Pixel units keep text size independent of screen DPI settings.
            stringFont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular, GraphicsUnit.Pixel);
            sbFont = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold, GraphicsUnit.Pixel);
            lastBar = -1;
            showStats = false;
            statsPosition = TextPosition.BottomLeft;
            showVolume = false;
            // Defaults for the depth display; the properties expose these values.
            levelIIRefreshDelayMillis = 1000;   // Delay between refreshes of the area on the chart
            showLevelIIHistogram = true;
            showLevelIINumbers = true;
            levelIIHistogramWidth = 250;        // width of level II histogram bars
            levelIIHistogramHeight = 6;         // Height of the level II bars
            drawPriceLine = false;
            outlineHistBars = true;
            priceLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            showHighLowSameVolume = false;
            showBidAskVolume = false;
            // Default number of depth levels per side.
            maxRows = 5;
            isArrowForPriceTrend = false;
            #endregion MDH Constructor
            #region TORDETOR
            // Highlight defaults, matching the field initializers. GetChartSetting sends them on
            // to the bars type.
            showHighlightBBOLT = true;
            showHighlightLastTrade = true;
            lastTradeColor = Color.Yellow;
            lastTradeOpacity = 100;
            showHighlightBBO = true;
            bidHighlightColor = Color.Orange;
            bidHighlightOpacity = 100;
            offerHighlightColor = Color.Orange;
            offerHighlightOpacity = 100;
            #endregion
        }

        protected override void OnBarUpdate()
        {

            // Any exception from the plots or the classification is logged with its stack trace
            // through LogEventArgs instead of escaping.
            try
            {
                // Places the plots two ticks outside the bar's range. For example, High 100.25
                // with TickSize 0.25 gives Upper 100.75.
                Upper.Set(High[0] + (TickSize * 2));
                Lower.Set(Low[0] - (TickSize * 2));

                // Writes the previous bar's plots again from its final High and Low. The Count
                // check keeps the index-1 writes from running while the series holds a single
                // value.
                if (Upper.Count > 1)
                {
                    Upper.Set(1, High[1] + (TickSize * 2));
                    Lower.Set(1, Low[1] - (TickSize * 2));
                }

                #region MDH

                // A separate try block, so a failure in the tick stats is printed and does not
                // stop the classification below.
                try
                {
                    // Histogram of tic At BID/ASK volume OnBarUpdate().
                    if (!Historical && CurrentBar > 0)
                    {
                        // If this is another tick on the same bar as the last call, update
                        // the tick volume, 
                        if (lastBar == CurrentBar)
                        {
                            // Same bar as the last call: add only the volume added since then.
                            UpdateTickVolume();
                            tickCnt++;
                        }
                        // Otherwise wipe the slate clean
                        else
                        {
                            // A new bar starts: counters are zeroed before counting, so with
                            // lastTickVol at 0 the whole of the first update's bar volume lands in
                            // one bucket.
                            lastBar = CurrentBar;
                            tickVolHigherThanClose = 0;
                            tickVolLowerThanClose = 0;
                            tickVolEqualClose = 0;
                            lastTickVol = 0;
                            tickCnt = 1;
                            UpdateTickVolume();
                        }

                        // For tick-based bars, the ticks left before the bar closes; for example,
                        // a 500-tick bar at 120 ticks leaves 380. For any other period type it
                        // stays 0.
                        int rem = 0;
                        if (Bars.Period.Id == PeriodType.Tick)
                            rem = Bars.Period.Value - Bars.TickCount;

                        if (ShowStats)
                        {
                            // PercentComplete is scaled and truncated, so 0.456 shows as 45. The
                            // ask and bid figures come from the platform's current quote sizes.
                            string textOut = String.Format(
                            "Current Bar Stats...\r\n\r\n" +
                            "     Tick Count:{0}   Remaining: {1}   %Complete: {2}\r\n" +
                            "     Volume: {3}   Higher: {4}   Same: {5}   Lower: {6}\r\n" +
                            "     Ask: {7}   Bid: {8}",
                            Bars.TickCount, rem, (int)(Bars.PercentComplete * 100), Volume[0],
                            tickVolHigherThanClose, tickVolEqualClose, tickVolLowerThanClose,
                            GetCurrentAskVolume(), GetCurrentBidVolume());

                            // Drawing with the fixed tag "jtRealStats" replaces the previous stats
                            // text instead of adding another copy.
                            DrawTextFixed("jtRealStats", textOut, StatsPosition);
                        }
                    }
                }
                catch (Exception mdhEx)
                {
                    Print("Unhandled exception in MarketDepthHistogram.OnBarUpdate(): " + mdhEx.Message);
                }

                #endregion MDH

                #region TORDETOR
                // Classification applies only when the chart's bars type is TORDETORBarsType; for
                // any other bars type this block is skipped.
                NinjaTrader.Data.TORDETORBarsType _type = Bars.BarsType as NinjaTrader.Data.TORDETORBarsType;
                if (_type != null)
                {
                    // Candles is indexed by bar number. The checks skip bar 0 and keep CurrentBar
                    // within the list.
                    if (_type.TORDETORLogicObject.Candles.Count > 0 && CurrentBar > 0 && CurrentBar < _type.TORDETORLogicObject.Candles.Count)
                    {
                        TORDETORCandle _candle = _type.TORDETORLogicObject.Candles[CurrentBar];
                        // Holds the candle's own list, so the classifications below are written
                        // into the candle objects.
                        _barPrice = _candle.BarPrice;
                        foreach (TORDETORBarPrice _price in _barPrice)
                        {
                            // Bid bands, for example with ITV 0.618 and TTV -0.5: 0.7 is Strong,
                            // 0.3 Positive, 0 Zero, -0.2 Negative and -0.5 Weak. A value exactly
                            // at ITV is Strong, and one exactly at TTV is Weak.
                            if (_price.BidRatio >= ITV)
                            {
                                _price.BidClassification = TORDETOR.BidAskClassification.Strong;
                            }
                            else if (_price.BidRatio < ITV && _price.BidRatio > 0)
                            {
                                _price.BidClassification = TORDETOR.BidAskClassification.Positive;
                            }
                            else if (_price.BidRatio == 0)
                            {
                                _price.BidClassification = TORDETOR.BidAskClassification.Zero;
                            }
                            else if (_price.BidRatio < 0 && _price.BidRatio > TTV)
                            {
                                _price.BidClassification = TORDETOR.BidAskClassification.Negative;
                            }
                            else if (_price.BidRatio <= TTV)
                            {
                                _price.BidClassification = TORDETOR.BidAskClassification.Weak;
                            }



                            //Ask ratio.
                            if (_price.AskRatio >= ITV)
                            {
                                // Ask bands follow the same thresholds and boundary rules as the
                                // bid bands above.
                                _price.AskClassification = TORDETOR.BidAskClassification.Strong;
                            }
                            else if (_price.AskRatio < ITV && _price.AskRatio > 0)
                            {
                                _price.AskClassification = TORDETOR.BidAskClassification.Positive;
                            }
                            else if (_price.AskRatio == 0)
                            {
                                _price.AskClassification = TORDETOR.BidAskClassification.Zero;
                            }
                            else if (_price.AskRatio < 0 && _price.AskRatio > TTV)
                            {
                                _price.AskClassification = TORDETOR.BidAskClassification.Negative;
                            }
                            else if (_price.AskRatio <= TTV)
                            {
                                _price.AskClassification = TORDETOR.BidAskClassification.Weak;
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged as two separate error entries.
                NinjaTrader.Cbi.LogEventArgs.ProcessEventArgs(new Cbi.LogEventArgs("Error in TORDETORDataClassification OnBarUpdate : " + ex.Message, NinjaTrader.Cbi.LogLevel.Error));
                NinjaTrader.Cbi.LogEventArgs.ProcessEventArgs(new Cbi.LogEventArgs(ex.StackTrace, NinjaTrader.Cbi.LogLevel.Error));
            }
        }

        /// <summary>
        /// Overload of the Plot method to draw the candles and market depth to the chart.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="bounds"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
        {
            #region TORDETOR Candle Rendering

            // First draws the TORDETOR candles for the visible bar range through the bars type's
            // logic object. It then draws the real-time extras: tick volume, bid/ask boxes, the
            // depth histogram, the optional arrow and the price line. Only the second part is
            // inside a try block.
            if (ChartControl != null && Bars != null)
            {
                TORDETORBarsType type = Bars.BarsType as TORDETORBarsType;
                int lastIndex, firstIndex, i;

                if (type != null)
                {
                    if (type.TORDETORLogicObject.Candles.Count > 0)
                    {
                        // LastBarPainted is inclusive, so it becomes an exclusive end. For
                        // example, first 40 and last 99 with 150 bars draws bars 40 to 99. A last
                        // index at or beyond Bars.Count is capped to Bars.Count, and a negative
                        // one draws nothing.
                        firstIndex = ChartControl.FirstBarPainted;
                        lastIndex = ChartControl.LastBarPainted;
                        if (lastIndex >= 0 && lastIndex < Bars.Count)
                        {
                            lastIndex = lastIndex + 1;
                        }
                        else if (lastIndex >= Bars.Count)
                            lastIndex = Bars.Count;

                        // Also bounded by Candles.Count, so bars without a candle are not drawn.
                        for (i = firstIndex; i < lastIndex && i < type.TORDETORLogicObject.Candles.Count; ++i)
                        {
                            type.TORDETORLogicObject.DrawCandle(ChartControl, graphics, Bars, type.TORDETORLogicObject.Candles[i], i);
                        }

                    }
                }
            }
            #endregion TORDETOR Candle Rendering

            #region MDH
            try
            {
                // Draw current price line
                int curPriceY = bounds.Y + bounds.Height - (int)(((Close[0] - min) / ChartControl.MaxMinusMin(max, min)) * (bounds.Height)) - 1;

                if (ShowTickVolume)
                {

                    // Draw the tic volume markers
                    int X = bounds.X + bounds.Width - arrowWidth - 1;

                    if (showHighLowSameVolume)
                    {
                        // White background for the column, drawn before the colored segments.
                        Rectangle r = new Rectangle(X, bounds.Y, arrowWidth - 1, bounds.Height);
                        graphics.FillRectangle(Brushes.White, r);

                        // Pixels per contract: panel height divided by bar volume. For example,
                        // height 400 and volume 200 give 2, so 30 contracts above the previous
                        // close make a 60 px segment.
                        double voltoHeigtRatio = bounds.Height / Volume[0];
                        if (voltoHeigtRatio > 0)
                        {
                            int higherV = (int)(voltoHeigtRatio * tickVolHigherThanClose);
                            int lowerV = (int)(voltoHeigtRatio * tickVolLowerThanClose);
                            int sameV = (int)(voltoHeigtRatio * tickVolEqualClose);
                            // Centers the stacked segments vertically. For example, heights 60, 40
                            // and 20 in 400 px start at (400 - 120) / 2 = 140, with higher on top,
                            // then same, then lower.
                            int startY = (bounds.Height - lowerV - higherV - sameV) / 2;

                            Rectangle high = new Rectangle(X, startY, arrowWidth - 3, higherV),
                                same = new Rectangle(X, startY + higherV, arrowWidth - 3, sameV),
                                low = new Rectangle(X, startY + higherV + sameV, arrowWidth - 3, lowerV);

                            graphics.FillRectangle(higherVolBrush, high);
                            graphics.FillRectangle(sameVolBrush, same);
                            graphics.FillRectangle(lowerVolBrush, low);
                            // Higher count at the top right and lower count at the bottom right,
                            // both right-aligned through stringFormat.
                            graphics.DrawString(tickVolHigherThanClose.ToString(), sbFont, textBrush, bounds.X - arrowHight + bounds.Width, bounds.Y, stringFormat);
                            graphics.DrawString(tickVolLowerThanClose.ToString(), sbFont, textBrush, bounds.X - arrowHight + bounds.Width, bounds.Y + bounds.Height - arrowHight, stringFormat);
                        }
                    }

                    if (showBidAskVolume)
                    {
                        // One pixel per contract of quoted size: the ask box grows up from the
                        // price row and the bid box grows down from it.
                        int askVol = (int)GetCurrentAskVolume();
                        int bidVol = (int)GetCurrentBidVolume();
                        // Thicker border around the popup markers
                        graphics.DrawRectangle(outlinePen, X + 3, curPriceY - askVol, 5, askVol);
                        graphics.DrawRectangle(outlinePen, X + 3, curPriceY, 5, bidVol);

                        // Fill 'em up
                        graphics.FillRectangle(askBrush, X + 4, curPriceY - askVol + 1, 4, askVol - 1);
                        // Fills sit one pixel inside the outlines drawn just before them.
                        graphics.FillRectangle(bidBrush, X + 4, curPriceY + 1, 4, bidVol - 1);
                    }
                }


                // Sums of the drawn levels only, capped by maxRows, used for the arrow and its
                // ratio.
                int askTotal, bidTotal;

                askTotal = bidTotal = 0;

                // Draw the Level II histogram
                if (showLevelIIHistogram)
                {
                    // The histogram is anchored to the chart canvas's right edge, not to bounds.
                    int lastX = ChartControl.CanvasRight;

                    if (ShowTickVolume)
                        lastX = lastX - arrowWidth;

                    int i = 0;

                    // Rows are placed 7 px above the price's pixel row and the bars are moved back
                    // down 5 px. With an even bar height, each bar is therefore centered 2 px
                    // above its price.
                    int arrowY = 7;
                    double px_vol = 1;

                    long maxVol = 0;
                    // Scans only as many levels as both lists and maxRows allow, so the longest
                    // bar among them gets levelIIHistogramWidth pixels. If either list is empty,
                    // nothing is scanned.
                    for (int cnt = 0; cnt < askRows.Count; ++cnt)
                    {
                        if (cnt >= maxRows || cnt >= bidRows.Count)
                            break;

                        if (maxVol < askRows[cnt].Volume)
                            maxVol = askRows[cnt].Volume;
                        if (maxVol < bidRows[cnt].Volume)
                            maxVol = bidRows[cnt].Volume;
                    }

                    // With no volume found, one pixel per contract is used.
                    if (maxVol == 0)
                    {
                        px_vol = 1;
                    }
                    else
                    {
                        // For example, width 250 and a largest volume of 500 give 0.5, so 120
                        // contracts draw 60 px.
                        px_vol = (double)levelIIHistogramWidth / (double)maxVol;
                    }

                    // Space kept between the bar ends and lastX for the right-aligned numbers.
                    int textWidth = 25;

                    if (!showLevelIINumbers) textWidth = 5;

                    // Draw Asks
                    for (i = 0; i < askRows.Count; ++i)
                    {
                        if (i >= maxRows)
                            break;
                        // Same price-to-pixel conversion as curPriceY, minus the arrowY offset.
                        int askY = bounds.Y + bounds.Height - (int)(((askRows[i].Price - min) / ChartControl.MaxMinusMin(max, min)) * (bounds.Height)) - arrowY;

                        if (ShowLevelIIHistogram)
                        {
                            // Draw Ask volume
                            int width = (int)(askRows[i].Volume / px_vol > 0 ? ((int)askRows[i].Volume * px_vol) : 1);
                            Rectangle r = new Rectangle(lastX - textWidth - (int)(askRows[i].Volume * px_vol), askY + 5 - levelIIHistogramHeight / 2, width, levelIIHistogramHeight);
                            // Best level gets the level-1 brush and deeper levels the shared
                            // brush, both with HistogramOpacity alpha.
                            graphics.FillRectangle(GetLevelBrush(i, MarketDataType.Ask), r);
                            if (outlineHistBars)
                                graphics.DrawRectangle(outlinePen, r);
                        }

                        if (showLevelIINumbers)
                        {
                            // Right-aligned at lastX, so the number ends at the canvas edge in the
                            // space kept by textWidth.
                            graphics.DrawString(askRows[i].Volume.ToString(), stringFont, textBrush, lastX, askY + 2, stringFormat);
                        }

                        // Only levels within maxRows are summed, because the loop breaks before
                        // this line.
                        askTotal += (int)askRows[i].Volume;
                    }
                    askTotY = 0;

                    // Draw Bids
                    for (i = 0; i < bidRows.Count; ++i)
                    {
                        if (i >= maxRows)
                            break;
                        int bidY = bounds.Y + bounds.Height - (int)(((bidRows[i].Price - min) / ChartControl.MaxMinusMin(max, min)) * (bounds.Height)) - arrowY;

                        if (ShowLevelIIHistogram)
                        {
                            // Draw Bid volume
                            int width = (int)(bidRows[i].Volume / px_vol > 0 ? ((int)bidRows[i].Volume * px_vol) : 1);
                            // Same layout rules as the ask bars.
                            Rectangle r = new Rectangle(lastX - textWidth - (int)(bidRows[i].Volume * px_vol), bidY + 5 - levelIIHistogramHeight / 2, width, levelIIHistogramHeight);
                            graphics.FillRectangle(GetLevelBrush(i, MarketDataType.Bid), r);
                            if (outlineHistBars)
                                graphics.DrawRectangle(outlinePen, r);
                        }

                        if (showLevelIINumbers)
                        {
                            graphics.DrawString(bidRows[i].Volume.ToString(), stringFont, textBrush, lastX, bidY + 2, stringFormat);
                        }
                        bidTotal += (int)bidRows[i].Volume;
                    }

                    bidTotY = 0;


                    // With more resting ask than bid volume among the drawn levels, an up-pointing
                    // triangle is drawn, filled only when higher tick volume beats lower. The
                    // reverse case gives a down-pointing one, and equal totals draw no arrow.
                    if (isArrowForPriceTrend)
                    {
                        // Saved and restored in finally so later drawing on the shared Graphics
                        // keeps its previous smoothing mode.
                        System.Drawing.Drawing2D.SmoothingMode old = graphics.SmoothingMode;
                        try
                        {
                            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                            int ax = lastX - arrowWidth - 2;

                            if (askTotal > bidTotal)
                            {
                                int ay = askTotY - 3;

                                Point[] pts = new Point[]{
                            new Point(ax,ay),
                            new Point(ax+7,ay-arrowHight),
                            new Point(ax+arrowWidth,ay),
                            new Point(ax,ay)};

                                if (tickVolHigherThanClose > tickVolLowerThanClose)
                                {
                                    graphics.FillPolygon(higherVolBrush, pts);
                                    graphics.DrawPolygon(outlinePen, pts);
                                }
                                else
                                {
                                    graphics.DrawPolygon(outlinePen, pts);
                                }

                                // Ratio of the sums with two decimals; for example, 300 ask
                                // against 200 bid shows 1.50.
                                graphics.DrawString(String.Format("{0:F2}", ((double)askTotal) / ((double)bidTotal)), sbFont, textBrush, ax + 4, ay - arrowHight - 15, stringCFormat);
                            }
                            else if (askTotal < bidTotal)
                            {
                                int ay;
                                ay = bidTotY + 15;
                                Point[] pts = new Point[]{
                            new Point(ax,ay),
                            new Point(ax+7,ay+arrowHight),
                            new Point(ax+arrowWidth,ay),
                            new Point(ax,ay)};

                                if (tickVolHigherThanClose < tickVolLowerThanClose)
                                {
                                    graphics.FillPolygon(lowerVolBrush, pts);
                                    graphics.DrawPolygon(outlinePen, pts);
                                }
                                else
                                {
                                    graphics.DrawPolygon(outlinePen, pts);
                                }
                                // Bid over ask; for example, 450 against 300 shows 1.50.
                                graphics.DrawString(String.Format("{0:F2}", ((double)bidTotal) / ((double)askTotal)), sbFont, textBrush, ax + 4, ay + arrowHight + 5, stringCFormat);
                            }
                        }
                        finally
                        {
                            graphics.SmoothingMode = old;
                        }
                    }
                    // Horizontal line across the panel at the last close row.
                    if (drawPriceLine)
                        graphics.DrawLine(priceLinePen, bounds.X, curPriceY, bounds.X + bounds.Width, curPriceY);
                }
            }
            catch (Exception e)
            {
                // Errors in the real-time drawing are printed to the output window instead of
                // escaping Plot.
                Print("Unhandled exception in MatketDepthHistrogramPlot(): " + e.Message);
            }
            #endregion MDH
        }

        protected override void OnMarketData(MarketDataEventArgs e)
        {
            // Duplicate copies forward nothing, so each trade reaches the bars type once per
            // chart.
            if (_isDuplicate)
                return;
            #region TORDETOR

            // Each last trade is sent with the bid and ask in force at that moment, with its price
            // rounded to tick size first.
            if (e.MarketDataType == MarketDataType.Last)
            {
                // Trades that arrive before both sides have been quoted are dropped, not queued.
                if (bid != -1 && ask != -1) //If bid and ask are available.
                {
                    // The forward happens only when the chart's bars type is TORDETORBarsType.
                    if (Bars.BarsType is TORDETORBarsType)
                    {
                        (Bars.BarsType as TORDETORBarsType).OnMarketDataReceived(Bars, bid, ask, Instrument.MasterInstrument.Round2TickSize(e.Price), e.Volume, e.Time, true);
                    }
                }
            }
            else
            if (e.MarketDataType == MarketDataType.Ask)
            {
                // Only the stored quote changes here; nothing is forwarded until the next last
                // trade.
                ask = Instrument.MasterInstrument.Round2TickSize(e.Price);
                askVolume = e.Volume;
            }
            else if (e.MarketDataType == MarketDataType.Bid)
            {
                bid = Instrument.MasterInstrument.Round2TickSize(e.Price);
                bidVolume = e.Volume;
            }
            #endregion TORDETOR
        }

        protected override void OnMarketDepth(MarketDepthEventArgs e)
        {

            #region MDH

            // While the histogram is off, depth events leave the lists as they were.
            if (showLevelIIHistogram)
            {
                List<DepthRow> list = null;

                // Only Ask and Bid depth events touch the book; any other type returns below.
                if (e.MarketDataType == MarketDataType.Ask)
                    list = askRows;

                else if (e.MarketDataType == MarketDataType.Bid)
                    list = bidRows;

                if (list == null) return;

                if (e.Operation == Operation.Insert)
                {
                    // Inserting at the event's position shifts deeper rows down by one, keeping
                    // list indexes in step with book positions. List.Insert needs a position
                    // between 0 and Count.
                    list.Insert(e.Position, new DepthRow(e.Price, e.Volume, e.MarketMaker));
                }
                else if (e.Operation == Operation.Remove)
                {
                    // Remove and Update ignore positions past the end of the list.
                    if (e.Position < list.Count)
                        list.RemoveAt(e.Position);
                }
                else if (e.Operation == Operation.Update)
                {
                    if (e.Position < list.Count)
                    {
                        // Rows are updated in place, so Plot sees the new values on its next pass.
                        list[e.Position].MarketMaker = e.MarketMaker;
                        list[e.Position].Price = e.Price;
                        list[e.Position].Volume = e.Volume;

                    }
                }

                try
                {
                    // Throttles repaints. For example, with a delay of 1000 ms and the last
                    // refresh at time t, depth events before t + 1000 ms only update the lists.
                    if (lastRefresh.AddMilliseconds(LevelIIRefreshDelay) < DateTime.Now)
                    {
                        // Horrible way of drawing the chart. Need a more intelligent way of doing this.
                        ((Control)ChartControl).Refresh();
                        // Set after the refresh call, so the delay is measured from when the
                        // repaint was requested.
                        lastRefresh = DateTime.Now;
                    }
                }
                catch { } //Can't do much if chart control is null
            }
            #endregion MDH
        }

        protected override void OnStartUp()
        {
            // The pen and brushes are built before the duplicate check, so Plot in a duplicate
            // copy still has them. Errors are logged without a stack trace.
            try
            {
                // the histogram's brushes, from the user's settings
                outlinePen = new Pen(outlineColor);
                textBrush = new SolidBrush(textColor);
                // Alpha comes from HistogramOpacity; for example, 200 with Green gives a partly
                // transparent green fill.
                bidBrushes = new Brush[] { new SolidBrush(Color.FromArgb(HistogramOpacity, levelIILevel1_BestBidColor)), new SolidBrush(Color.FromArgb(HistogramOpacity, levelIILevel2_10BidColor)) };
                offerBrushes = new Brush[] { new SolidBrush(Color.FromArgb(HistogramOpacity, levelIILevel1_BestOfferColor)), new SolidBrush(Color.FromArgb(HistogramOpacity, levelIILevel2_10OfferColor)) };
                #region TORDETOR
                // Runs before the duplicate check, but CreateButtonInTSTool adds nothing when the
                // key "btnSC" already exists.
                CreateButtonInTSTool();
                ZOrder = 200;
                #endregion

                #region TORDETOR SC logic data classification
                if (ChartControl != null && Bars != null)
                {
                    int ninjaCount = 0;
                    // Walks the chart's indicators in order up to this instance. With two copies,
                    // the first counts itself as 1 and stops, while the second reaches 2 and
                    // becomes the duplicate.
                    for (int i = 0; i < ChartControl.Indicators.Length; i++)
                    {
                        if (ChartControl.Indicators[i].Name == " TORDETOR/Ninja")
                        {
                            ninjaCount++;
                            if (ninjaCount > 1)
                            {
                                _isDuplicate = true;
                                return;
                            }
                        }
                        if (ChartControl.Indicators[i] == this)
                            break;
                    }

                    TORDETORBarsType type = Bars.BarsType as TORDETORBarsType;
                    if (type != null)
                    {
                        // Paired with UnSubscribeFromIQFeed in OnTermination; duplicates return
                        // earlier and never subscribe.
                        type.SubscribeToIQFeed(Bars);
                        // Highlight and Net/Cot font settings are copied to the logic object
                        // before AddDataClassification runs.
                        GetChartSetting(type);
                        GetDataClassificationDisplaySetting(type);
                        // ITV and TTV are evaluated here, so the thresholds passed are those of
                        // the current level settings.
                        type.TORDETORLogicObject.AddDataClassification(ChartControl, Bars, TradeSizeFilter, TradeSizeFilterType,
                            ITV, TTV, _isNarrow,
                            _showNet, _showCot, _bodyUp, _bodyDown,
                            _neutral, _wickUp, _wickDown, _dcColors, _showZeroValues, _bodyUpBackgroundColor, _bodyDownBackgroundColor,
                            _bodyNeutralBackgroundColor, _useGradientColor);
                    }
                }
                #endregion


                #region MDH

                #endregion
            }
            catch (Exception ex)
            {
                NinjaTrader.Cbi.LogEventArgs.ProcessEventArgs(new Cbi.LogEventArgs("Error in TORDETORDataClassification OnStartUp : " + ex.Message, NinjaTrader.Cbi.LogLevel.Error));
            }
        }

        protected override void OnTermination()
        {
            // Duplicates return early; the subscription and the toolbar button stay with the first
            // copy.
            if (_isDuplicate)
                return;

            TORDETORBarsType type = Bars.BarsType as TORDETORBarsType;
            if (type != null)
            {
                // Undoes the subscription made in OnStartUp, then removes the classification from
                // the logic object.
                type.UnSubscribeFromIQFeed(Bars);
                type.TORDETORLogicObject.RemoveDataClassification();
            }

            // Removes the button under key "btnSC" no matter which instance added it.
            RemoveButtonInTSTool();
        }
        #region Data Classification

        private void CreateButtonInTSTool()
        {
            try
            {
                // Finds the chart toolbar by the control name "tsrTool". Any exception, such as
                // one from a missing ChartControl, is swallowed, leaving no button.
                ToolStrip toolStrip = (ChartControl.Controls["tsrTool"] as ToolStrip);
                if (toolStrip != null && !toolStrip.Items.ContainsKey("btnSC"))
                {
                    // CheckOnClick turns the button into a toggle; the click handler reads its
                    // Checked state.
                    this._tordetorNinjaButton = new ToolStripButton("TORDETOR/SC", null, new EventHandler(btnTORDETORNinjaValueClicked), "btnSC");
                    this._tordetorNinjaButton.CheckOnClick = true;
                    toolStrip.Items.Add(this._tordetorNinjaButton);
                }

                // Only the instance that created the button syncs it; a second instance keeps a
                // null field and skips this.
                if (this._tordetorNinjaButton != null)
                    this._tordetorNinjaButton.Checked = _isNarrow;
            }
            catch { }
        }

        private void RemoveButtonInTSTool()
        {
            try
            {
                ToolStrip toolStrip = (ChartControl.Controls["tsrTool"] as ToolStrip);
                if (toolStrip != null && toolStrip.Items.ContainsKey("btnSC"))
                {
                    toolStrip.Items.RemoveByKey("btnSC");
                }
            }
            catch { }
        }

        private void btnTORDETORNinjaValueClicked(object sender, EventArgs e)
        {
            try
            {
                // ToolStripButton with CheckOnClick flips Checked before raising Click, so this
                // reads the new state.
                _isNarrow = ((ToolStripButton)sender).Checked;
                TORDETORBarsType type = Bars.BarsType as TORDETORBarsType;
                if (type != null)
                {
                    GetChartSetting(type);
                    // Re-sends every classification setting with the new _isNarrow. The Net/Cot
                    // font settings are not sent again here.
                    type.TORDETORLogicObject.AddDataClassification(ChartControl, Bars, TradeSizeFilter, TradeSizeFilterType,
                       ITV, TTV, _isNarrow,
                        _showNet, _showCot, _bodyUp, _bodyDown,
                        _neutral, _wickUp, _wickDown, _dcColors, _showZeroValues, _bodyUpBackgroundColor, _bodyDownBackgroundColor,
                        _bodyNeutralBackgroundColor, _useGradientColor);
                    if (ChartControl != null)
                    {
                        ChartControl.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user in a message box instead of being logged.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region TORDETOR SC logic data classification
        private void GetChartSetting(NinjaTrader.Data.TORDETORBarsType barsType)
        {
            // Copies the nine BBO and last-trade highlight settings to the bars type's logic
            // object. OnStartUp and the toolbar handler call it before AddDataClassification.
            barsType.TORDETORLogicObject.ShowHighlightBBOLT = showHighlightBBOLT;
            barsType.TORDETORLogicObject.ShowHighlightLastTrade = showHighlightLastTrade;
            barsType.TORDETORLogicObject.LastTradeColor = lastTradeColor;
            barsType.TORDETORLogicObject.LastTradeOpacity = lastTradeOpacity;
            barsType.TORDETORLogicObject.ShowHighlightBBO = showHighlightBBO;
            barsType.TORDETORLogicObject.BidHighlightColor = bidHighlightColor;
            barsType.TORDETORLogicObject.BidHighlightOpacity = bidHighlightOpacity;
            barsType.TORDETORLogicObject.OfferHighlightColor = offerHighlightColor;
            barsType.TORDETORLogicObject.OfferHighlightOpacity = offerHighlightOpacity;
        }
        #endregion
        #region TORDETOR FR /// Methods

        /// <summary>
        /// Passes the Net/Cot display settings to the bars type.
        /// </summary>
        /// <param name="barsType"></param>
        private void GetDataClassificationDisplaySetting(NinjaTrader.Data.TORDETORBarsType barsType)
        {
            // Only OnStartUp calls this, so font changes reach the logic object when the indicator
            // starts.
            barsType.TORDETORLogicObject.NetFontColor = NetFontColor;
            barsType.TORDETORLogicObject.NetFontSize = NetFontSize;
            barsType.TORDETORLogicObject.CotFontColor = CotFontColor;
            barsType.TORDETORLogicObject.CotFontSize = CotFontSize;
        }

        #endregion

        #region MDH Methods

        private void UpdateTickVolume()
        {
            // Adds the volume gained since the last call to one bucket, chosen by comparing the
            // current input with the previous bar's close. For example, volume going from 50 to 57
            // with input above Close[1] adds 7 to tickVolHigherThanClose. OnBarUpdate calls this
            // only when CurrentBar > 0, which Close[1] needs.
            int cur = (int)Volume[0] - lastTickVol;

            if (Input[0] > Close[1])
                tickVolHigherThanClose += cur;
            else if (Input[0] < Close[1])
                tickVolLowerThanClose += cur;
            else
                tickVolEqualClose += cur;

            // Remembers the running total so the next call adds only the new part.
            lastTickVol = (int)Volume[0];
        }

        private Brush GetLevelBrush(int index, MarketDataType marketDataType)
        {
            // Index 0 gets the best-level brush and any deeper index the shared brush. A negative
            // index, or an array not of length 2, returns null, and non-Ask/Bid types get
            // textBrush.
            Brush result = null;

            switch (marketDataType)
            {
                default:
                    {
                        result = textBrush;
                        break;
                    }
                case MarketDataType.Ask:
                    {
                        if (offerBrushes.Length == 2)
                        {
                            if (index == 0)
                            {
                                result = offerBrushes[index];
                            }
                            else if (index > 0)
                                result = offerBrushes[1];
                        }
                        break;
                    }
                case MarketDataType.Bid:
                    {
                        if (bidBrushes.Length == 2)
                        {
                            if (index == 0)
                            {
                                result = bidBrushes[index];
                            }
                            else if (index > 0)
                                result = bidBrushes[1];
                        }
                        break;
                    }
            }

            return result;
        }

        class DepthRow
        {
            /// <summary>
            /// One book level. OnMarketDepth updates the public fields in place, and Plot reads
            /// only Price and Volume.
            /// </summary>
            public DepthRow(double price, long volume, string marketMaker)
            {
                MarketMaker = marketMaker;
                Price = price;
                Volume = volume;
            }

            public string MarketMaker;
            public double Price;
            public long Volume;
        }
        #endregion MDH Methods
        #region TORDETOR Methods

        /// <summary>
        /// Returns the Name of the Indicator.
        /// </summary>
        public override string ToString()
        {
            // Differs from Name, which is the string OnStartUp compares: this one has no leading
            // space but a trailing one.
            return "TORDETOR/Ninja ";
        }
        #endregion
        #endregion
    }
    #endregion
}
#region NinjaScript generated code. Neither change nor remove.
// This namespace holds all indicators and is required. Do not change it.
namespace NinjaTrader.Indicator
{
    /// <summary>
    /// Enter the description of your new custom indicator here
    /// </summary>
    public partial class Indicator : IndicatorBase
    {
        /// <summary>
        /// Instances already created, one per distinct input series, searched in order by
        /// EqualsInput.
        /// </summary>
        private TORDETORDataClassification[] cacheTORDETORDataClassification = null;

        /// <summary>
        /// Static instance shared by every Indicator object and used only as the lock target.
        /// </summary>
        private static TORDETORDataClassification checkTORDETORDataClassification = new TORDETORDataClassification();

        /// <summary>
        /// Enter the description of your new custom indicator here
        /// </summary>
        public TORDETORDataClassification TORDETORDataClassification()
        {
            // Uses this indicator's own Input as the series.
            return TORDETORDataClassification(Input);
        }

        /// <summary>
        /// Enter the description of your new custom indicator here
        /// </summary>
        public TORDETORDataClassification TORDETORDataClassification(Data.IDataSeries input)
        {
            // A first lookup without the lock. The locked section repeats it so two threads cannot
            // both create an instance for the same input.
            if (cacheTORDETORDataClassification != null)
                for (int idx = 0; idx < cacheTORDETORDataClassification.Length; idx++)
                    if (cacheTORDETORDataClassification[idx].EqualsInput(input))
                        return cacheTORDETORDataClassification[idx];

            lock (checkTORDETORDataClassification)
            {
                if (cacheTORDETORDataClassification != null)
                    for (int idx = 0; idx < cacheTORDETORDataClassification.Length; idx++)
                        if (cacheTORDETORDataClassification[idx].EqualsInput(input))
                            return cacheTORDETORDataClassification[idx];

                // Sets the input, registers the new indicator with this host's Indicators, then
                // calls SetUp.
                TORDETORDataClassification indicator = new TORDETORDataClassification();
                indicator.Input = input;
                Indicators.Add(indicator);
                indicator.SetUp();

                // Builds an array one element longer, copies the old entries, puts the new
                // indicator last and then swaps the array in.
                TORDETORDataClassification[] tmp = new TORDETORDataClassification[cacheTORDETORDataClassification == null ? 1 : cacheTORDETORDataClassification.Length + 1];
                if (cacheTORDETORDataClassification != null)
                    cacheTORDETORDataClassification.CopyTo(tmp, 0);
                tmp[tmp.Length - 1] = indicator;
                cacheTORDETORDataClassification = tmp;
                return indicator;
            }
        }
    }
}

// This namespace holds all market analyzer column definitions and is required. Do not change it.
namespace NinjaTrader.MarketAnalyzer
{
    /// <summary>
    /// Enter the description of your new custom indicator here
    /// </summary>
    public partial class Column : ColumnBase
    {
        /// <summary>
        /// Enter the description of your new custom indicator here
        /// </summary>
        /// <returns></returns>
        [Gui.Design.WizardCondition("Indicator")]
        public Indicator.TORDETORDataClassification TORDETORDataClassification()
        {
            // Delegates to the column's hosted indicator, using the column's Input.
            return _indicator.TORDETORDataClassification(Input);
        }

        /// <summary>
        /// Enter the description of your new custom indicator here
        /// </summary>
        public Indicator.TORDETORDataClassification TORDETORDataClassification(Data.IDataSeries input)
        {
            // Same delegation with an explicit input series.
            return _indicator.TORDETORDataClassification(input);
        }
    }
}

// This namespace holds all strategies and is required. Do not change it.
namespace NinjaTrader.Strategy
{
    /// <summary>
    /// Enter the description of your new custom indicator here
    /// </summary>
    public partial class Strategy : StrategyBase
    {
        /// <summary>
        /// Enter the description of your new custom indicator here
        /// </summary>
        /// <returns></returns>
        [Gui.Design.WizardCondition("Indicator")]
        public Indicator.TORDETORDataClassification TORDETORDataClassification()
        {
            // Delegates to the strategy's hosted indicator, using the strategy's Input.
            return _indicator.TORDETORDataClassification(Input);
        }

        /// <summary>
        /// Enter the description of your new custom indicator here
        /// </summary>
        public Indicator.TORDETORDataClassification TORDETORDataClassification(Data.IDataSeries input)
        {
            // Same delegation with an explicit input series.
            return _indicator.TORDETORDataClassification(input);
        }
    }
}
#endregion
