/*
 * Builds and draws a horizontal volume-at-price profile over a chart, with value-area bounds, a
 * point of control, a volume-weighted average price and local volume peaks and valleys. On
 * start-up it fills one shared price-to-volume map, either from the order-flow candles of a
 * TORDETORBarsType series or by spreading each bar's volume evenly across its ticks on the last
 * added series. Each positive-price last-trade market data event then adds to that map.
 * OnBarUpdate records session start and end bar indices at each first bar of a session. Plot
 * either draws the shared map across the whole chart, or rebuilds a map from the bar range of the
 * latest session and of visible earlier ones. Both paths use the same value-area expansion, row
 * painting and line and label helpers.
 */
#region Using declarations

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Design;
using NinjaTrader.TORDETOR;
using Alignment = NinjaTrader.TORDETOR.Alignment;
using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;

#endregion

namespace NinjaTrader.Indicator
{
    /// <summary>
    /// OFATM Composite Profile
    /// </summary>
    [Description("TORDETOR™ Composite Profile Indicator")]
    public class TORDETORCompositeProfile : Indicator
    {
        /// <summary>
        /// Scale that turns a double price into a long dictionary key and back. For example, price
        /// 1.2345 becomes key 123450000 through Convert.ToInt64(price * MULTIPLR), and key /
        /// MULTIPLR gives the price again. Convert.ToInt64 rounds to the nearest integer, so tiny
        /// floating-point differences in prices from different sources collapse onto the same key.
        /// </summary>
        private const double MULTIPLR = 100000000;
        /// <summary>
        /// Composite profile shared by OnStartUp, OnMarketData and DrawCompositeProfile: scaled
        /// price key to summed volume. SortedDictionary keeps keys ascending, so an ElementAt
        /// position runs from the lowest price at 0 to the highest at Count - 1, and value-area
        /// indices rely on that order. Nothing in this class removes entries.
        /// </summary>
        private SortedDictionary<long, long> _volumeProfiles = new SortedDictionary<long, long>();
        [Browsable(false)]
        [XmlIgnore()]
        public bool AttachToBars = true;
        /// <summary>
        /// Share of total profile volume the value area must reach; both draw methods divide it by
        /// 100, so 70 means 70%. There is no range check. A value of 0 or below sets a target the
        /// POC level alone already meets, so the area stays at the POC. A value above 100 sets a
        /// target larger than the profile's total volume.
        /// </summary>
        private double _volumeAreaPercent = 70;

        /// <summary>
        /// Volume Area Percent
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Volume Area Percent")]
        [DisplayName("\r\rVolume Area Percent")]
        public double VolumeAreaPercent
        {
            get { return _volumeAreaPercent; }
            set { _volumeAreaPercent = value; }
        }

        private Color _volumeProfileColor = Color.Gray;

        /// <summary>
        /// Base colour for profile rows outside the value area, blended with ProfileColorOpacity at
        /// draw time. It is excluded from XML, and VolumeProfileColorSerialize below persists it as
        /// a string instead.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Volume Profile Color")]
        [DisplayName("\r\r\r\r\r\r\r\r\r\r\rVolume Profile Color")]
        [XmlIgnore()]
        public Color VolumeProfileColor
        {
            get { return _volumeProfileColor; }
            set { _volumeProfileColor = value; }
        }

        /// <summary>
        /// Hidden string twin of VolumeProfileColor used when settings are saved and loaded. Both
        /// directions go through SerializableColor, and the setter writes the backing field
        /// directly. The other *ColorSerialize properties in this class follow the same pattern for
        /// their own colours.
        /// </summary>
        [Browsable(false)]
        public string VolumeProfileColorSerialize
        {
            get { return SerializableColor.ToString(_volumeProfileColor); }
            set { _volumeProfileColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Alpha applied to VolumeProfileColor for rows outside the value area. The setter clamps
        /// it to 0..255, so 300 is stored as 255 and -5 as 0. That range matches what
        /// Color.FromArgb accepts for alpha; values outside it throw an ArgumentException.
        /// </summary>
        private int _profileColorOpacity = 255;

        [GridCategory("Parameters")]
        [Description("Profile Color Opacity")]
        [DisplayName("\r\r\r\r\r\r\r\r\r\rProfile Color Opacity")]
        public int ProfileColorOpacity
        {
            get { return _profileColorOpacity; }
            set { _profileColorOpacity = Math.Max(0, Math.Min(255, value)); }
        }

        /// <summary>
        /// Upper limit in pixels for each row's height; the setter keeps it at 1 or more. Draw
        /// methods use the smaller of this and the pixel height of one tick at the last price. Rows
        /// sit one tick apart and are centred on their price, so the cap keeps neighbouring rows
        /// from overlapping when the chart is compressed.
        /// </summary>
        private int _profileBarHeight = 20;

        [GridCategory("Parameters")]
        [Description("Profile Bar Height")]
        [DisplayName("\r\r\r\r\r\r\r\r\rProfile Bar Height")]
        public int ProfileBarHeight
        {
            get { return _profileBarHeight; }
            set { _profileBarHeight = Math.Max(1, value); }
        }

        /// <summary>
        /// Fill colour for rows whose index lies between the value-area low and high indices,
        /// inclusive, unless the row is the POC and ShowVPOC is on.
        /// </summary>
        private Color _volumeAreaColor = Color.Cyan;

        [GridCategory("Parameters")]
        [Description("Value Area Color")]
        [DisplayName("\r\r\r\r\r\r\r\rValue Area Color")]
        [XmlIgnore()]
        public Color VolumeAreaColor
        {
            get { return _volumeAreaColor; }
            set { _volumeAreaColor = value; }
        }

        [Browsable(false)]
        public string VolumeAreaColorSerialize
        {
            get { return SerializableColor.ToString(_volumeAreaColor); }
            set { _volumeAreaColor = SerializableColor.FromString(value); }
        }

        private bool _showVAHLine;

        /// <summary>
        /// The XmlElement name fixes the saved element as Boolean_0, so settings saved under that
        /// name still load if the property is renamed. It gates only the drawn VAH line; the VAH
        /// arrow label depends on ShowArrowLabels.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Show VAH Color")]
        [DisplayName("\r\r\r\r\r\r\rShow VAH Line")]
        [XmlElement("Boolean_0")]
        public bool ShowVAHLine
        {
            get { return _showVAHLine; }
            set { _showVAHLine = value; }
        }

        /// <summary>
        /// Colour of the VAH line and of the VAH label text. The line is drawn with a new two-pixel
        /// pen built from this colour.
        /// </summary>
        private Color _VAHColor = Color.Cyan;

        [GridCategory("Parameters")]
        [Description("VAH Color")]
        [DisplayName("\r\r\r\r\r\r\rVAH Color")]
        [XmlIgnore()]
        public Color VAHColor
        {
            get { return _VAHColor; }
            set { _VAHColor = value; }
        }

        [Browsable(false)]
        public string VAHColorSerialize
        {
            get { return SerializableColor.ToString(_VAHColor); }
            set { _VAHColor = SerializableColor.FromString(value); }
        }

        private bool _showVALLine;

        /// <summary>
        /// Saved under the element name Boolean_1. It gates only the VAL line; the VAL arrow label
        /// depends on ShowArrowLabels.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Show VAL Color")]
        [DisplayName("\r\r\r\r\r\rShow VAL Line")]
        [XmlElement("Boolean_1")]
        public bool ShowVALLine
        {
            get { return _showVALLine; }
            set { _showVALLine = value; }
        }

        /// <summary>
        /// Colour of the VAL line and of the VAL label text.
        /// </summary>
        private Color _VALColor = Color.Cyan;

        [GridCategory("Parameters")]
        [Description("VAL Color")]
        [DisplayName("\r\r\r\r\r\rVAL Color")]
        [XmlIgnore()]
        public Color VALColor
        {
            get { return _VALColor; }
            set { _VALColor = value; }
        }

        [Browsable(false)]
        public string VALColorSerialize
        {
            get { return SerializableColor.ToString(_VALColor); }
            set { _VALColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Hidden pen setting persisted through VWAPLineSerialize. The VWAP drawing code builds its
        /// own two-pixel pen from VWAPColor.
        /// </summary>
        private Pen _VWAPLine = new Pen(Color.LightGreen, 2);

        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore()]
        [Browsable(false)]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Description("VWAP line color and width")]
        [GridCategory("Parameters")]
        [DisplayName("\r\r\r\rVWAP Line")]
        public Pen VWAPLine
        {
            get { return _VWAPLine; }
            // The setter rebuilds a Pen from the given colour, width and dash style rather than
            // storing the caller's instance. Later changes to, or disposal of, the passed pen
            // therefore leave the stored one alone. Only those three attributes carry over, and a
            // null value throws when its Color is read. The other Pen properties use the same
            // copy.
            set { _VWAPLine = new Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        private bool _showVWAPLine;

        /// <summary>
        /// Gates only the VWAP line; the VWAP arrow label depends on ShowArrowLabels.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Show VWAP Line")]
        [DisplayName("\r\r\r\rShow VWAP Line")]
        public bool ShowVWAPLine
        {
            get { return _showVWAPLine; }
            set { _showVWAPLine = value; }
        }

        /// <summary>
        /// Colour of the VWAP line and of the VWAP label text.
        /// </summary>
        private Color _VWAPColor = Color.LightGreen;

        [GridCategory("Parameters")]
        [Description("VWAP Color")]
        [DisplayName("\r\r\rVWAP Color")]
        [XmlIgnore()]
        public Color VWAPColor
        {
            get { return _VWAPColor; }
            set { _VWAPColor = value; }
        }

        [Browsable(false)]
        public string VWAPColorSerialize
        {
            get { return SerializableColor.ToString(_VWAPColor); }
            set { _VWAPColor = SerializableColor.FromString(value); }
        }

        private Pen _VPOCLine = new Pen(Color.Yellow, 2);

        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore()]
        [Browsable(false)]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Description("VPOC line color and width")]
        [GridCategory("Parameters")]
        [DisplayName("\r\r\r\rVPOC Line")]
        public Pen VPOCLine
        {
            get { return _VPOCLine; }
            set { _VPOCLine = new Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// When on, the row at the POC index is filled with VPOCColor in place of the value-area or
        /// profile colour.
        /// </summary>
        private bool _showVPOC;

        [GridCategory("Parameters")]
        [Description("Show VPOC")]
        [DisplayName("\r\r\r\r\rShow VPOC")]
        public bool ShowVPOC
        {
            get { return _showVPOC; }
            set { _showVPOC = value; }
        }

        /// <summary>
        /// Fill colour of the POC row; only applied while ShowVPOC is true.
        /// </summary>
        private Color _VPOCColor = Color.Yellow;

        [GridCategory("Parameters")]
        [Description("VPOC bar color")]
        [DisplayName("\r\r\r\r\rVPOC Bar")]
        [XmlIgnore()]
        public Color VPOCColor
        {
            get { return _VPOCColor; }
            set { _VPOCColor = value; }
        }

        [Browsable(false)]
        public string VPOCColorSerialize
        {
            get { return SerializableColor.ToString(_VPOCColor); }
            set { _VPOCColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Outline pen for VAH, VAL and VWAP arrow labels. Its width is also subtracted twice from
        /// VolumeProfileWidth to size the widest row, and it is added to the font height to size
        /// the arrow labels.
        /// </summary>
        private Pen _selectionLine = new Pen(Color.Gray, 1);

        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore()]
        [Browsable(false)]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Description("Selection line color and width")]
        [GridCategory("Parameters")]
        [DisplayName("\r\r\rSelection Line")]
        public Pen SelectionLine
        {
            get { return _selectionLine; }
            set { _selectionLine = new Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// Pixel width of the row with the most volume, less twice the SelectionLine width. For
        /// example, 50 with a one-pixel selection pen gives 48 pixels for the POC row, and other
        /// rows scale by their share of the largest volume. There is no range check on this value.
        /// </summary>
        private int _volumeProfileWidth = 50;

        [GridCategory("Parameters")]
        [Description("Volume Profile Width")]
        [DisplayName("\r\rVolume Profile Width")]
        public int VolumeProfileWidth
        {
            get { return _volumeProfileWidth; }
            set { _volumeProfileWidth = value; }
        }

        /// <summary>
        /// LeftToRight anchors rows at the start X and grows them rightwards. Any other value
        /// anchors them at a right edge and grows them leftwards, and the shortening of VAH, VAL
        /// and VWAP lines moves to their right end.
        /// </summary>
        private Alignment _alignment;

        /// <summary>
        /// Right to left / Left to right alignment of volume profile display.
        /// </summary>
        [TypeConverter(typeof(TORDETORAlignmentConverter))]
        [GridCategory("Parameters")]
        [Description("Right to left / Left to right alignment of volume profile display.")]
        [DisplayName("\rAlignment")]
        public Alignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        /// <summary>
        /// Read only by GetZOrder: true gives ZOrder 50, false gives 10000. Initialize and
        /// OnStartUp apply the result.
        /// </summary>
        private bool _behindBars = true;

        [GridCategory("Parameters")]
        [Description("Shows VPA either behind the bars or in front of the bars.")]
        [DisplayName("\rBehind Bars")]
        public bool BehindBars
        {
            get { return _behindBars; }
            set { _behindBars = value; }
        }

        /// <summary>
        /// Both the draw methods and DrawArrowLabel itself check this flag before drawing the VAH,
        /// VAL and VWAP tags.
        /// </summary>
        private bool _showArrowLabels;

        /// <summary>
        /// Shows or hide arrow lables on side of VPA indicator.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Shows or hide arrow lables on side of VPA indicator.")]
        [DisplayName("\rShow arrow labels")]
        public bool ShowArrowLabels
        {
            get { return _showArrowLabels; }
            set { _showArrowLabels = value; }
        }

        /// <summary>
        /// Pen for peak lines and peak tag outlines. DrawPeakValleyLine also takes its Brush for
        /// the peak price text.
        /// </summary>
        private Pen _peakLine = new Pen(Color.DarkGreen, 2);

        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore()]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Description("Peaks/Valleys - Peak line")]
        [GridCategory("Parameters")]
        [DisplayName("\r\r\r\r\rPeaks/Valleys - Peak line")]
        public Pen PeakLine
        {
            get { return _peakLine; }
            set { _peakLine = new Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// Pen for valley lines, valley tag outlines and valley price text.
        /// </summary>
        private Pen _valleyLine = new Pen(Color.DarkRed, 2);

        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore()]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Description("Peaks/Valleys - Valley line")]
        [GridCategory("Parameters")]
        [DisplayName("\r\r\r\r\rPeaks/Valleys - Valley line")]
        public Pen ValleyLine
        {
            get { return _valleyLine; }
            set { _valleyLine = new Pen(value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <summary>
        /// Independent of Alignment. LeftToRight puts the peak or valley price tag at the right end
        /// of the span, pointing left; any other value puts it at the left end, pointing right. The
        /// line is shortened on the same side as the tag.
        /// </summary>
        private Alignment _peakValleyLabelalignment;

        /// <summary>
        /// Right to left / Left to right alignment of Peaks/Valley Label display.
        /// </summary>
        [TypeConverter(typeof(TORDETORAlignmentConverter))]
        [GridCategory("Parameters")]
        [Description("Right to left / Left to right alignment of Peaks/Valley Label display.")]
        [DisplayName("\rPeaks/Valley Label Alignment")]
        public Alignment PeakValleyLabelalignment
        {
            get { return _peakValleyLabelalignment; }
            set { _peakValleyLabelalignment = value; }
        }

        private Color _peakValleyLabelColor = Color.Black;

        [GridCategory("Parameters")]
        [Description("Peaks/Valleys - Label Color")]
        [DisplayName("\r\r\r\r\rPeaks/Valleys - Label Color")]
        [XmlIgnore()]
        public Color PeakValleyLabelColor
        {
            get { return _peakValleyLabelColor; }
            set { _peakValleyLabelColor = value; }
        }

        [Browsable(false)]
        public string PeakValleyLabelColorSerialize
        {
            get { return SerializableColor.ToString(_peakValleyLabelColor); }
            set { _peakValleyLabelColor = SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Font size in points for peak and valley price tags. DrawPeakValleyLine casts it to float
        /// and builds a new Font on each call, so there is no cached font to refresh when it
        /// changes.
        /// </summary>
        private double _peakValleyLabelFontSize = 8.5;

        /// <summary>
        /// Peaks/Valleys - Label FontSize.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Peaks/Valleys - Label FontSize.")]
        [DisplayName("\rPeaks/Valleys - Label FontSize")]
        public double PeakValleyLabelFontSize
        {
            get { return _peakValleyLabelFontSize; }
            set { _peakValleyLabelFontSize = value; }
        }

        /// <summary>
        /// When on, each peak and valley gets a price tag, and its line, if shown, is shortened to
        /// make room for the tag.
        /// </summary>
        private bool _peakValleyShowPriceLabel = true;

        /// <summary>
        /// Shows Peaks/Valleys price label.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Shows Peaks/Valleys price label.")]
        [DisplayName("\rPeaks/Valleys - Show Price Label")]
        public bool PeakValleyShowPriceLabel
        {
            get { return _peakValleyShowPriceLabel; }
            set { _peakValleyShowPriceLabel = value; }
        }

        /// <summary>
        /// Half-width, in ticks, of the window used to test each level. A level is a peak when its
        /// volume equals the maximum of the 2 × S + 1 ticks centred on it, and a valley when it
        /// equals the minimum. With the default 5 the window spans 11 ticks, and the first and last
        /// 5 ticks of a profile are never tested.
        /// </summary>
        private int _peakValleySensitivity = 5;

        [GridCategory("Parameters")]
        [Description("Peaks/Valleys - Sensitivity")]
        [DisplayName("\rPeaks/Valleys - Sensitivity")]
        public int PeakValleySensitivity
        {
            get { return _peakValleySensitivity; }
            set { _peakValleySensitivity = value; }
        }

        /// <summary>
        /// When off, only tags are drawn for peaks and valleys. The search itself runs if either
        /// this flag or PeakValleyShowPriceLabel is on.
        /// </summary>
        private bool _peakValleyShowPriceLines = true;

        /// <summary>
        /// Peaks/Valleys - Show Price Lines
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Peaks/Valleys - Show Price Lines")]
        [DisplayName("\rPeaks/Valleys - Show Price Lines")]
        public bool PeakValleyShowPriceLines
        {
            get { return _peakValleyShowPriceLines; }
            set { _peakValleyShowPriceLines = value; }
        }

        /// <summary>
        /// Plot draws the composite map only when this is FullChart; for other values it draws the
        /// most recent recorded session, if any. The Session value also makes OnBarUpdate record
        /// session boundaries even when ShowHistoricalProfiles is off.
        /// </summary>
        private LiveProfile _liveProfiles;

        /// <summary>
        /// Live Profiles.
        /// </summary>
        [TypeConverter(typeof(TORDETORLiveProfileConverter))]
        [GridCategory("Parameters")]
        [Description("Live Profiles.")]
        [DisplayName("Live Profiles")]
        public LiveProfile LiveProfiles
        {
            get { return _liveProfiles; }
            set { _liveProfiles = value; }
        }

        /// <summary>
        /// Gates drawing of earlier sessions in Plot, and also turns on session recording in
        /// OnBarUpdate.
        /// </summary>
        private bool _showHistoricalProfiles = true;

        /// <summary>
        /// Show Historical Profiles.
        /// </summary>
        [GridCategory("Parameters")]
        [Description("Show Historical Profiles.")]
        [DisplayName("\rShow Historical Profiles")]
        public bool ShowHistoricalProfiles
        {
            get { return _showHistoricalProfiles; }
            set { _showHistoricalProfiles = value; }
        }

        private int _noOfHistoricalSessions = 1;

        /// <summary>
        /// Number Of Historical Sessions To Show.
        /// </summary>
        [Browsable(false)]
        [GridCategory("Parameters")]
        [Description("Number Of Historical Sessions To Show")]
        [DisplayName("Number Of Historical Sessions")]
        public int NoOfHistoricalSessions
        {
            get { return _noOfHistoricalSessions; }
            set { _noOfHistoricalSessions = value; }
        }

        /// <summary>
        /// Hidden string form of SelectionLine for saving and loading. Loading replaces the pen
        /// with the one SerializablePen.FromXml returns. The four *LineSerialize properties below
        /// do the same for their pens.
        /// </summary>
        [Browsable(false)]
        public string SelectionLineSerialize
        {
            get { return SerializablePen.ToXml(_selectionLine); }
            set { _selectionLine = SerializablePen.FromXml(value); }
        }

        [Browsable(false)]
        public string VPOCLineSerialize
        {
            get { return SerializablePen.ToXml(_VPOCLine); }
            set { _VPOCLine = SerializablePen.FromXml(value); }
        }

        [Browsable(false)]
        public string VWAPLineSerialize
        {
            get { return SerializablePen.ToXml(_VWAPLine); }
            set { _VWAPLine = SerializablePen.FromXml(value); }
        }

        [Browsable(false)]
        public string PeakLineSerialize
        {
            get { return SerializablePen.ToXml(_peakLine); }
            set { _peakLine = SerializablePen.FromXml(value); }
        }

        [Browsable(false)]
        public string ValleyLineSerialize
        {
            get { return SerializablePen.ToXml(_valleyLine); }
            set { _valleyLine = SerializablePen.FromXml(value); }
        }

        /// <summary>
        /// Copies user settings onto the base clone through their property setters. Because of
        /// this, ProfileColorOpacity and ProfileBarHeight are clamped again, and every Pen property
        /// gets a fresh Pen instead of sharing this instance's.
        /// </summary>
        public override object Clone()
        {
            // The base clone comes first, and each assignment below then overwrites its value for
            // that setting.
            var clone = (TORDETORCompositeProfile)base.Clone();

            clone.VolumeAreaPercent = VolumeAreaPercent;
            clone.VolumeProfileWidth = _volumeProfileWidth;

            clone.VolumeProfileColor = VolumeProfileColor;
            clone.ProfileBarHeight = _profileBarHeight;
            clone.ProfileColorOpacity = _profileColorOpacity;
            clone.VolumeAreaColor = _volumeAreaColor;
            clone.Alignment = _alignment;

            clone.VAHColor = _VAHColor;
            clone.VALColor = _VALColor;
            clone.VWAPLine = VWAPLine;
            clone.ShowVWAPLine = _showVWAPLine;
            clone.VWAPColor = VWAPColor;

            clone.ShowVPOC = _showVPOC;
            clone.VPOCColor = _VPOCColor;
            clone.VPOCLine = _VPOCLine;
            clone.SelectionLine = _selectionLine;

            clone.PeakLine = _peakLine;
            clone.ValleyLine = _valleyLine;

            clone.PeakValleyLabelalignment = _peakValleyLabelalignment;
            clone.PeakValleyLabelColor = _peakValleyLabelColor;
            clone.PeakValleyLabelFontSize = _peakValleyLabelFontSize;
            clone.PeakValleyShowPriceLabel = _peakValleyShowPriceLabel;
            clone.PeakValleySensitivity = _peakValleySensitivity;
            clone.PeakValleyShowPriceLines = _peakValleyShowPriceLines;
            clone.ShowHistoricalProfiles = _showHistoricalProfiles;
            clone.NoOfHistoricalSessions = _noOfHistoricalSessions;
            return clone;
        }

        /// <summary>
        /// Runs before data is loaded. It configures the indicator as a chart overlay without plots
        /// or price markers and registers the extra data series the bar-based profile reads.
        /// </summary>
        protected override void Initialize()
        {
            Name = " TORDETOR/CPA";
            // Adds a one-minute secondary series. Since it is the only series added here,
            // BarsArray[BarsArray.Length - 1] refers to it, and all non-TORDETOR volume and
            // high/low lookups read it.
            Add(NinjaTrader.Data.PeriodType.Minute, 1);
            DisplayInDataBox = false;
            CalculateOnBarClose = false;
            PlotsConfigurable = false;
            PaintPriceMarkers = false;
            Overlay = true;
            // Set here and again in OnStartUp, so the value reflects the BehindBars setting in
            // place at start-up.
            ZOrder = GetZOrder();
            // Zero lets OnBarUpdate run from the first bar, so no early session boundary is
            // skipped.
            BarsRequired = 0;
        }

        /// <summary>
        /// OnBarUpdate records sessions only after this is set, because OnStartUp must first decide
        /// which series the session indices refer to.
        /// </summary>
        private bool isStartUpCalled = false;
        /// <summary>
        /// Chooses the data source everywhere: the primary series with its TORDETOR candles when
        /// true, or the last added series with even volume spreading when false.
        /// </summary>
        private bool isTORDETORBarsType = false;

        /// <summary>
        /// Seeds the composite map once from all loaded history and records which data source the
        /// rest of the class should use. Market data events later add to the same map.
        /// </summary>
        protected override void OnStartUp()
        {
            TORDETORBarsType tordeTorBarsType = Bars.BarsType as TORDETORBarsType;
            // Set before the profile is built so that session recording in OnBarUpdate is enabled
            // from here on.
            isStartUpCalled = true;
            if (tordeTorBarsType != null)
            {
                this.isTORDETORBarsType = true;
                // Candle rows already carry volume per price, so each row's ask plus bid volume
                // goes straight into the map.
                BuildProfileFromCandles(tordeTorBarsType.TORDETORLogicObject.Candles);
            }
            else
            {
                this.isTORDETORBarsType = false;
                // Plain bars only have a high, low and total volume, so each bar's volume is
                // spread across its tick levels.
                BuildProfileFromBars();
            }

            // Reapplied after start-up so the BehindBars setting in effect now decides drawing
            // order.
            ZOrder = GetZOrder();
        }

        /// <summary>
        /// One entry per session, in the order first seen; Plot treats the last entry as the
        /// current session. startIndex and endIndex are bar numbers on the series that feeds
        /// volume: the primary series for TORDETOR bars, the last added series otherwise.
        /// baseStartIndex and baseEndIndex are always on the primary series, so they can be
        /// compared with FirstBarPainted and LastBarPainted.
        /// </summary>
        private List<SessionBarData> sessionBars = new List<SessionBarData>();

        /// <summary>
        /// Called on each bar update event (incoming tick)
        /// </summary>
        protected override void OnBarUpdate()
        {
            // Session boundaries are needed only when earlier sessions are drawn or the live
            // profile follows the session.
            if (_showHistoricalProfiles || _liveProfiles == LiveProfile.Session)
            {
                // Nothing is recorded until OnStartUp has run, and only on the first bar of a
                // session.
                if (isStartUpCalled && Bars.FirstBarOfSession)
                {
                    // If GetNextBeginEnd throws, the exception is swallowed and both times keep
                    // their default DateTime value. Such a session is still added once, and the
                    // duplicate check below keeps it from repeating.
                    var beginTime = new DateTime();
                    DateTime endTime = new DateTime();
                    try
                    {
                        if (isTORDETORBarsType)
                        {
                            Bars.Session.GetNextBeginEnd(Time[0], out beginTime, out endTime);
                        }
                        else
                        {
                            Bars.Session.GetNextBeginEnd(Time[0], out beginTime, out endTime);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // At most one entry is kept per session start time, even when this code runs
                    // again for a session it has already recorded.
                    if (this.sessionBars.FindIndex(x => x.sessionStartTime == beginTime) < 0)
                    {
                        if (isTORDETORBarsType)
                        {
                            // GetBar maps a time to a bar index on the primary series. The start
                            // and end of the session are both taken from the same series, because
                            // that series also feeds volume in this mode.
                            int startIndex = BarsArray[0].GetBar(beginTime);
                            int endIndex = BarsArray[0].GetBar(endTime);
                            this.sessionBars.Add(new SessionBarData { startIndex = startIndex, endIndex = endIndex, sessionStartTime = beginTime, sessionEndTime = endTime, baseStartIndex = startIndex, baseEndIndex = endIndex });
                        }
                        else
                        {
                            // Volume indices come from the added one-minute series, while the base
                            // indices for visibility come from the primary series. The two differ
                            // whenever the chart's bars are not one minute long.
                            int startIndex = BarsArray[BarsArray.Length - 1].GetBar(beginTime);
                            int endIndex = BarsArray[BarsArray.Length - 1].GetBar(endTime);
                            var baseStartIndex = BarsArray[0].GetBar(beginTime);
                            var baseEndIndex = BarsArray[0].GetBar(endTime);
                            this.sessionBars.Add(new SessionBarData { startIndex = startIndex, endIndex = endIndex, sessionStartTime = beginTime, sessionEndTime = endTime, baseStartIndex = baseStartIndex, baseEndIndex = baseEndIndex });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each trade to the composite profile as it arrives. Only Last events with a positive
        /// price count. For example, a trade of 3 at 4500.25 raises key 450025000000 by 3, or
        /// creates it with 3.
        /// </summary>
        protected override void OnMarketData(MarketDataEventArgs e)
        {
            if (e.Price > 0 && e.MarketDataType == NinjaTrader.Data.MarketDataType.Last)
            {
                var priceScale = Convert.ToInt64(e.Price * MULTIPLR);
                var volume = e.Volume;
                // For index instruments, unless the base period value is 4, volume is divided by
                // the point value. The division is done in double, and Convert.ToInt64 rounds half
                // to even, so a volume of 10 with point value 4 gives 2.5, which becomes 2.
                if (Instrument.MasterInstrument.InstrumentType == InstrumentType.Index && Bars.Period.BasePeriodValue != 4)
                {
                    volume = Convert.ToInt64(volume / Instrument.MasterInstrument.PointValue);
                }

                if (_volumeProfiles.ContainsKey(priceScale))
                {
                    _volumeProfiles[priceScale] = _volumeProfiles[priceScale] + volume;
                }
                else
                {
                    _volumeProfiles.Add(priceScale, volume);
                }
            }
        }

        /// <summary>
        /// Spreads each bar of the last added series evenly over its tick levels, from low to high.
        /// Integer division gives the even share, and the top level takes what is left. For
        /// example, a range of 1.00 with tick 0.25 has 5 levels; volume 12 gives 12 / 5 = 2 for
        /// each of the four lower levels, and the top level gets 12 − 8 = 4, so the total stays 12.
        /// </summary>
        private void BuildProfileFromBars()
        {
            var period = BarsArray[BarsArray.Length - 1];
            for (var barNo = 0; barNo < period.Count; barNo++)
            {
                var high = period.GetHigh(barNo);
                var low = period.GetLow(barNo);
                var tmpTickSize = period.Instrument.MasterInstrument.TickSize;
                var volume = period.GetVolume(barNo);

                var volumePerPrice = 0L;
                // A bar with no range puts all its volume on one level. The loop below then runs
                // once, and that level takes volume − 0.
                if ((high - low) != 0)
                {
                    // Convert.ToInt64 rounds the tick count, so a range of 0.9999999 ticks caused
                    // by floating error still counts as one tick, giving 2 levels.
                    volumePerPrice = volume / (Convert.ToInt64((high - low) / tmpTickSize) + 1);
                }
                else
                {
                    volumePerPrice = volume;
                }
                var usedVolume = 0L;
                // The price is stepped by adding the tick size in double, so small errors build
                // up. Scaling and rounding each price into a key keeps those errors from creating
                // new keys.
                for (var priceScale = low; priceScale <= high; priceScale += tmpTickSize)
                {
                    var priceKey = Convert.ToInt64(priceScale * MULTIPLR);
                    var tmpVolPerPrice = 0L;

                    // A level counts as the top when the next tick would pass the high, and it
                    // receives the remainder so rounded-down shares are not lost.
                    if (priceScale + tmpTickSize > high)
                        tmpVolPerPrice = volume - usedVolume;
                    else
                        tmpVolPerPrice = volumePerPrice;

                    if (_volumeProfiles.ContainsKey(priceKey))
                    {
                        _volumeProfiles[priceKey] = _volumeProfiles[priceKey] + tmpVolPerPrice;
                    }
                    else
                    {
                        _volumeProfiles.Add(priceKey, tmpVolPerPrice);
                    }

                    // The running total grows by the even share rather than by tmpVolPerPrice. The
                    // two differ only on the top level, after which the loop ends.
                    usedVolume = usedVolume + volumePerPrice;
                }

            }
        }

        /// <summary>
        /// Adds every row of every candle as ask plus bid volume at the row's scaled price. Rows at
        /// equal scaled prices from different candles add into the same key.
        /// </summary>
        private void BuildProfileFromCandles(List<TORDETORCandle> candles)
        {
            for (int candleCount = 0; candleCount < candles.Count; candleCount++)
            {
                for (int rowIndex = 0; rowIndex < candles[candleCount].CandleRows.Count; rowIndex++)
                {
                    var priceKey = Convert.ToInt64(candles[candleCount].CandleRows[rowIndex].PriceScale * MULTIPLR);
                    if (_volumeProfiles.ContainsKey(priceKey))
                    {
                        _volumeProfiles[priceKey] = _volumeProfiles[priceKey] + (candles[candleCount].CandleRows[rowIndex].AskVolume + candles[candleCount].CandleRows[rowIndex].BidVolume);
                    }
                    else
                    {
                        _volumeProfiles.Add(priceKey, candles[candleCount].CandleRows[rowIndex].AskVolume + candles[candleCount].CandleRows[rowIndex].BidVolume);
                    }
                }

            }
        }


        protected override void OnTermination()
        {
        }

        #region TORDETOR Composite Profile

        /// <summary>
        /// Paints on every chart refresh. In FullChart mode it draws the composite map. Otherwise
        /// it draws the latest recorded session from its start to the current bar, and then, if
        /// enabled, earlier sessions that are on screen. Any exception in drawing is caught here,
        /// so a failure ends this paint quietly.
        /// </summary>
        public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
        {
            if (ChartControl != null && Bars.Instrument != null)
            {
                try
                {
                    if (this._liveProfiles == LiveProfile.FullChart)
                    {
                        // Passes bar range 0..0 and the full chart size. The draw methods read
                        // only the X of these points: the lines span 0 to the chart width, and
                        // right-aligned rows anchor at CanvasRight.
                        DrawCompositeProfile(graphics, 0, 0, new Point(0, 0), new Point(bounds.Width, bounds.Height));
                    }
                    else if (sessionBars.Count > 0)
                    {
                        // The last entry is the session in progress. Its end index is replaced by
                        // the current bar of the volume series, so the profile grows as bars form.
                        int sessionCount = sessionBars.Count;
                        if (_alignment == Alignment.LeftToRight)
                        {
                            // Rows start at the session's first bar and grow right; lines run from
                            // there to the chart's right edge.
                            int x = ChartControl.GetXByTime(sessionBars[sessionCount - 1].sessionStartTime);
                            if (this.isTORDETORBarsType)
                            {
                                DrawSessionProfile(graphics, sessionBars[sessionCount - 1].startIndex, CurrentBar, new Point(x, 0), new Point(bounds.Width, bounds.Height));
                            }
                            else
                            {
                                DrawSessionProfile(graphics, sessionBars[sessionCount - 1].startIndex, BarsArray[BarsArray.Length - 1].CurrentBar, new Point(x, 0), new Point(bounds.Width, bounds.Height));
                            }
                        }
                        else
                        {
                            // Right-to-left passes the chart width as endPoint.X.
                            // DrawSessionProfile anchors rows there, so they grow leftwards from
                            // the right edge. The Y values are not read.
                            int x = ChartControl.GetXByTime(sessionBars[sessionCount - 1].sessionStartTime);
                            int x1 = bounds.Width;
                            if (isTORDETORBarsType)
                            {
                                DrawSessionProfile(graphics, sessionBars[sessionCount - 1].startIndex, CurrentBar, new Point(x, bounds.Height), new Point(x1, 0));
                            }
                            else
                            {
                                DrawSessionProfile(graphics, sessionBars[sessionCount - 1].startIndex, BarsArray[BarsArray.Length - 1].CurrentBar, new Point(x, bounds.Height), new Point(x1, 0));
                            }
                        }
                    }
                    if (_showHistoricalProfiles)
                    {
                        // Walks from newest to oldest. The newest entry fails the sessionCount !=
                        // Count test below, because it was drawn above.
                        for (int sessionCount = this.sessionBars.Count; sessionCount > 0; sessionCount--)
                        {
                            if (_alignment == Alignment.LeftToRight)
                            {
                                // For left-to-right, an earlier session is drawn only when its
                                // first bar is on screen.
                                if (sessionBars[sessionCount - 1].baseStartIndex >= ChartControl.FirstBarPainted && sessionBars[sessionCount - 1].baseStartIndex <= ChartControl.LastBarPainted)
                                {
                                    int xStart = ChartControl.GetXByTime(sessionBars[sessionCount - 1].sessionStartTime);
                                    int xEnd = ChartControl.GetXByTime(sessionBars[sessionCount - 1].sessionEndTime);
                                    if (sessionCount != sessionBars.Count)
                                    {
                                        // Stops at endIndex − 1, the bar before the one GetBar
                                        // returned for the session end time. Lines span from the
                                        // session start X to its end X.
                                        DrawSessionProfile(graphics, sessionBars[sessionCount - 1].startIndex, sessionBars[sessionCount - 1].endIndex - 1, new Point(xStart, 0), new Point(xEnd, bounds.Height));
                                    }
                                }
                            }
                            else
                            {
                                // For right-to-left, a session is drawn when its end bar is on
                                // screen, its start bar is on screen, or it spans the whole
                                // visible range.
                                if ((sessionBars[sessionCount - 1].baseEndIndex <= ChartControl.LastBarPainted && sessionBars[sessionCount - 1].baseEndIndex >= ChartControl.FirstBarPainted)
                                        || ((sessionBars[sessionCount - 1].baseStartIndex >= ChartControl.FirstBarPainted && sessionBars[sessionCount - 1].baseStartIndex <= ChartControl.LastBarPainted)
                                        || (sessionBars[sessionCount - 1].baseStartIndex <= ChartControl.FirstBarPainted && sessionBars[sessionCount - 1].baseEndIndex >= ChartControl.LastBarPainted)))
                                {
                                    // Positions are only computed for earlier sessions. The newest
                                    // stays at 0 and is not drawn here, because the check below
                                    // repeats the same condition.
                                    int xStart = 0;
                                    int xEnd = 0;
                                    if (sessionCount != sessionBars.Count)
                                    {
                                        xStart = ChartControl.GetXByTime(sessionBars[sessionCount - 1].sessionStartTime);
                                        xEnd = ChartControl.GetXByTime(sessionBars[sessionCount - 1].sessionEndTime);
                                    }
                                    if (sessionCount != sessionBars.Count)
                                    {
                                        DrawSessionProfile(graphics, sessionBars[sessionCount - 1].startIndex, sessionBars[sessionCount - 1].endIndex - 1, new Point(xStart, bounds.Height), new Point(xEnd, 0));
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Maps BehindBars to a drawing order: 50 when the profile should sit behind the bars,
        /// 10000 when it should sit in front.
        /// </summary>
        private int GetZOrder()
        {
            if (!_behindBars)
            {
                return 10000;
            }
            else
            {
                return 50;
            }
        }

        /// <summary>
        /// Converts a pixel X to the nearest bar index. Adding half a bar space before the integer
        /// division rounds to the nearest bar rather than truncating. For example, with first
        /// painted bar 100 at x = 500 and a bar space of 10, x = 523 gives (523 + 5 − 500) / 10 =
        /// 2, which is bar 102.
        /// </summary>
        private int GetBarIndexByX(int x)
        {
            int firstBarPainted = ChartControl.FirstBarPainted;
            int pixelXByBarIndex = ChartControl.GetXByBarIdx(Bars, firstBarPainted);
            int barSpace = ChartControl.BarSpace;
            return (x + barSpace / 2 - pixelXByBarIndex) / barSpace + firstBarPainted;
        }

        /// <summary>
        /// Returns the position, not the key, of the level with the largest volume. The strict &gt;
        /// keeps the first, lowest-priced level on ties. For volumes [5, 9, 9, 2] it returns 1. An
        /// empty map returns 0.
        /// </summary>
        private int GetPocIndex(SortedDictionary<long, long> volumeProfile)
        {
            int index = 0;
            int pocIndex = 0;
            while (index < volumeProfile.Count)
            {
                if (volumeProfile.ElementAt(index).Value > volumeProfile.ElementAt(pocIndex).Value)
                {
                    pocIndex = index;
                }
                index++;
            }

            return pocIndex;
        }

        /// <summary>
        /// Volume-weighted mean of the scaled prices, rounded to the nearest tick. With tick 0.25,
        /// a mean of 100.30 has remainder 0.05 &lt; 0.125 and gives 100.25, while 100.40 has
        /// remainder 0.15 and gives 100.50. A map with zero total volume yields NaN, because 0.0 /
        /// 0 in double is NaN.
        /// </summary>
        private double GetVwapPrice(SortedDictionary<long, long> volumeProfile)
        {
            long totalVolume = volumeProfile.Values.Sum();
            double weightedSum = 0.0;
            foreach (KeyValuePair<long, long> current in volumeProfile)
            {
                weightedSum += (current.Key / MULTIPLR) * current.Value;
            }
            double vwap = weightedSum / totalVolume;
            double remainder = vwap % this.TickSize;
            if (remainder < this.TickSize / 2.0)
            {
                return vwap - remainder;
            }
            return vwap - remainder + this.TickSize;
        }

        /// <summary>
        /// Uses the same series that session indices refer to: the primary series for TORDETOR
        /// bars, the last added one otherwise. The seed is startBar's high, so a range with endBar
        /// below startBar returns that single bar's high.
        /// </summary>
        private double GetHighestHigh(int startBar, int endBar)
        {
            double high;
            Bars bars;
            if (this.isTORDETORBarsType)
            {
                bars = this.Bars;
            }
            else
            {
                bars = this.BarsArray[this.BarsArray.Length - 1];
            }
            double highest = bars.GetHigh(startBar);
            for (int i = startBar; i <= endBar; i++)
            {
                high = bars.GetHigh(i);
                if (high > highest)
                {
                    highest = high;
                }
            }
            return highest;
        }

        /// <summary>
        /// Mirror of GetHighestHigh for lows, on the same series and with the same seed behaviour
        /// for empty ranges.
        /// </summary>
        private double GetLowestLow(int startBar, int endBar)
        {
            Bars bars;
            if (this.isTORDETORBarsType)
            {
                bars = this.Bars;
            }
            else
            {
                bars = this.BarsArray[this.BarsArray.Length - 1];
            }
            double lowest = bars.GetLow(startBar);
            for (int i = startBar; i <= endBar; i++)
            {
                double low = bars.GetLow(i);
                if (low < lowest)
                {
                    lowest = low;
                }
            }
            return lowest;
        }

        /// <summary>
        /// Draws the shared composite map. It grows a value area outwards from the POC until it
        /// holds VolumeAreaPercent of all volume, paints one row per level with a non-zero volume,
        /// then adds the VAH, VAL and VWAP lines and labels, and finally the peak and valley
        /// markers. Only the X coordinates of startPoint and endPoint are read.
        /// </summary>
        private void DrawCompositeProfile(Graphics graphics, int startBar, int endBar, Point startPoint, Point endPoint)
        {
            double high = GetHighestHigh(startBar, endBar);
            double low = GetLowestLow(startBar, endBar);
            int poc = GetPocIndex(_volumeProfiles);
            int maxVolumePriceIndex = poc;
            int minVolumePriceIndex = poc;
            // The area grows by comparing the sum of the next two levels above with the next two
            // below, and taking the larger pair. Once a pair would overshoot the target, it
            // switches to single levels, so the final area is no wider than needed.
            int levelsPerStep = 2; //number of price levels to include
            long totalVol = _volumeProfiles.Values.Sum();
            // Target volume. For example, a total of 1000 at 70% gives 700; Convert.ToInt64
            // rounds, so 167.99999 becomes 168.
            long volumeArea = Convert.ToInt64(totalVol * (this.VolumeAreaPercent / 100));
            // On an empty map, ElementAt(poc) throws here, and the catch in Plot ends the paint
            // with nothing drawn.
            long areaVolume = _volumeProfiles.ElementAt(poc).Value;
            // Trace with volumes [10, 40, 100, 60, 30], POC at 2, target 168. The pairs are 90
            // above and 50 below; 190 would overshoot, so it switches to single levels. Next, 60
            // above beats 40 below, the area becomes 160, and the high index becomes 3. Then 40
            // below beats 30 above, the area becomes 200, and the low index becomes 1. The value
            // area is indices 1..3.
            while (areaVolume < volumeArea)
            {
                int step = 0;
                long valPlusOne = 0L;
                long valMinusOne = 0L;
                while (step < levelsPerStep)
                {
                    step++;
                    valPlusOne += maxVolumePriceIndex + step < _volumeProfiles.Count ? _volumeProfiles.ElementAt(maxVolumePriceIndex + step).Value : 0;
                    valMinusOne += minVolumePriceIndex - step < 0 ? 0 : _volumeProfiles.ElementAt(minVolumePriceIndex - step).Value;
                }

                // When neither side has volume, whether from empty levels or being past the ends,
                // the range still widens: upward by the look-ahead if it fits, otherwise downward.
                // No volume is added.
                if (valPlusOne <= 0 && valMinusOne <= 0)
                {
                    if (maxVolumePriceIndex + step < _volumeProfiles.Count)
                    {
                        maxVolumePriceIndex = maxVolumePriceIndex + step;
                    }
                    else
                    {
                        minVolumePriceIndex = minVolumePriceIndex - step;
                    }
                }
                else
                {
                    // Equal non-zero sums go to the lower side.
                    if (valPlusOne > valMinusOne)
                    {
                        //start using price levels above
                        if (areaVolume + valPlusOne > volumeArea && levelsPerStep != 1)
                        {
                            levelsPerStep = 1;
                            continue;
                        }
                        // The conditional binds before +=, so the index moves by the whole
                        // look-ahead when it fits inside the map, and by 1 otherwise.
                        maxVolumePriceIndex += maxVolumePriceIndex + step < _volumeProfiles.Count ? step : 1;
                        areaVolume += valPlusOne;
                    }
                    else
                    {
                        if (areaVolume + valMinusOne > volumeArea && levelsPerStep != 1)
                        {
                            levelsPerStep = 1;
                            continue;
                        }
                        minVolumePriceIndex -= minVolumePriceIndex - step >= 0 ? step : 1;
                        areaVolume += valMinusOne;
                    }
                }

                // When both edges have run past the ends, the area is clamped to every level and
                // the loop ends.
                if (maxVolumePriceIndex + step >= _volumeProfiles.Count && minVolumePriceIndex < 0)
                {
                    maxVolumePriceIndex = _volumeProfiles.Count - 1;
                    minVolumePriceIndex = 0;
                    break;
                }
            }

            // Widest row width in pixels; every other row scales against it.
            int maxBarWidth = VolumeProfileWidth - ((int)this.SelectionLine.Width * 2);
            double maxVol = _volumeProfiles.Values.Max();
            var lastPrice = Bars.LastPrice;
            // Chart Y grows downward, so the Y of one tick below the last price minus the Y of the
            // last price is the pixel height of one tick. For example, 8 pixels per tick with
            // ProfileBarHeight 20 gives rows 8 pixels tall.
            var lastPriceY = ChartControl.GetYByValue(Bars, lastPrice);
            var tmpY = ChartControl.GetYByValue(Bars, lastPrice - TickSize) - lastPriceY;
            var barHeight = tmpY < ProfileBarHeight ? tmpY : ProfileBarHeight; //to return the smaller value

            if (_volumeProfiles.Count > 0)
            {
                for (int priceIndex = 0; priceIndex < _volumeProfiles.Count; priceIndex++)
                {
                    long vol = _volumeProfiles.ElementAt(priceIndex).Value;
                    double price = _volumeProfiles.ElementAt(priceIndex).Key / MULTIPLR;
                    if (vol > 0)
                    {
                        // Right-aligned composite rows anchor at the chart canvas's right edge
                        // rather than at endPoint.X.
                        int barX = (this._alignment == Alignment.LeftToRight) ? startPoint.X : ChartControl.CanvasRight;
                        // Subtracting half the row height centres the row on its price.
                        int y = ChartControl.GetYByValue(Bars, price) - barHeight / 2;
                        // vol is a long and maxVol a double, so the division is fractional. For
                        // example, 30 / 120 = 0.25 of a 48-pixel maximum gives 12 pixels. Math.Max
                        // keeps even a tiny level at least 1 pixel wide.
                        double volumeRatio = vol / maxVol;
                        int barWidth = Math.Max(1, Convert.ToInt32(volumeRatio * maxBarWidth));
                        Rectangle rect;
                        if (_alignment == Alignment.LeftToRight)
                        {
                            rect = new Rectangle(barX, y, barWidth, barHeight);
                        }
                        else
                        {
                            // For right alignment, the rectangle starts barWidth to the left of
                            // the anchor so that its right edge lines up with it.
                            rect = new Rectangle(barX - barWidth, y, barWidth, barHeight);
                        }
                        Color tmpCol = Color.FromArgb(_profileColorOpacity, VolumeProfileColor);
                        // Rows whose index is outside the low..high value-area indices get the
                        // profile colour; rows inside, including both ends, get the value-area
                        // colour.
                        Color fillColor = (priceIndex < minVolumePriceIndex || priceIndex > maxVolumePriceIndex) ? tmpCol : VolumeAreaColor;
                        if (priceIndex == poc && _showVPOC)
                        {
                            fillColor = VPOCColor;
                        }
                        // A vertical gradient (90°) whose blend sets alpha 170 at the top and
                        // bottom and 110 in the middle, giving each row a shaded band. The outline
                        // below uses alpha 80 of the same colour.
                        LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, fillColor, fillColor, 90);
                        ColorBlend colorBlend = new ColorBlend(3);
                        colorBlend.Positions = new float[] { 0.0f, 0.5f, 1.0f };
                        colorBlend.Colors = new Color[] { Color.FromArgb(170, fillColor), Color.FromArgb(110, fillColor), Color.FromArgb(170, fillColor) };
                        linearGradientBrush.InterpolationColors = colorBlend;
                        linearGradientBrush.GammaCorrection = false;
                        graphics.FillRectangle(linearGradientBrush, rect);
                        // Disposed right after the fill because a new brush is created for every
                        // row on every paint.
                        linearGradientBrush.Dispose();
                        using (Pen rectPen = new Pen(Color.FromArgb(80, fillColor)))
                            graphics.DrawRectangle(rectPen, rect);
                    }
                }

                // The high index only drops below 0 if the map is empty, so in practice the VAH is
                // always drawn here.
                if (maxVolumePriceIndex >= 0)
                {
                    double valueX = _volumeProfiles.ElementAt(maxVolumePriceIndex).Key / MULTIPLR;
                    // FormatPrice renders the price in the instrument's own price format, for
                    // example with the decimals its tick size needs.
                    string valueToPrint = Instrument.MasterInstrument.FormatPrice(valueX) + " VAH ";
                    int valueY = ChartControl.GetYByValue(Bars, valueX);
                    Point pointStart = new Point(startPoint.X, valueY);
                    Point pointEnd = new Point(endPoint.X, valueY);
                    SizeF size = graphics.MeasureString(valueToPrint, ChartControl.Font);
                    int textWidth = (int)size.Width;
                    // The line is shortened by the label width plus a margin: at its start for
                    // left-to-right, at its end otherwise.
                    if (_alignment == Alignment.LeftToRight)
                    {
                        pointStart = new Point(startPoint.X + textWidth + 4, valueY);
                    }
                    else
                    {
                        pointEnd = new Point(endPoint.X - (textWidth + 6), valueY);
                    }
                    if (this._showVAHLine)
                    {
                        using (Pen linePen = new Pen(this.VAHColor, 2))
                            graphics.DrawLine(linePen, pointStart, pointEnd);
                    }
                    if (this._showArrowLabels)
                    {
                        DrawArrowLabel(graphics, new Point(startPoint.X, valueY), new Point(endPoint.X, valueY), valueToPrint, this.VAHColor);
                    }
                }
                // The low index can be negative only if the downward step went past 0 without the
                // clamp in the loop taking effect; in that case the VAL line and label are
                // skipped.
                if (minVolumePriceIndex >= 0)
                {
                    double valueX = _volumeProfiles.ElementAt(minVolumePriceIndex).Key / MULTIPLR;
                    string valueToPrint = Instrument.MasterInstrument.FormatPrice(valueX) + " VAL ";
                    int valueY = ChartControl.GetYByValue(Bars, valueX);
                    Point pointStart = new Point(startPoint.X, valueY);
                    Point pointEnd = new Point(endPoint.X, valueY);
                    SizeF size = graphics.MeasureString(valueToPrint, ChartControl.Font);
                    int textWidth = (int)size.Width;
                    if (this._alignment == Alignment.LeftToRight)
                    {
                        pointStart = new Point(startPoint.X + textWidth + 4, valueY);
                    }
                    else
                    {
                        pointEnd = new Point(endPoint.X - (textWidth + 6), valueY);
                    }
                    if (this._showVALLine)
                    {
                        using (Pen linePen = new Pen(this.VALColor, 2))
                            graphics.DrawLine(linePen, pointStart, pointEnd);
                    }
                    if (this._showArrowLabels)
                    {
                        DrawArrowLabel(graphics, new Point(startPoint.X, valueY), new Point(endPoint.X, valueY), valueToPrint, this.VALColor);
                    }
                }
                if (_volumeProfiles.Count > 0)
                {
                    // VWAP comes from the same composite map, rounded to the nearest tick by
                    // GetVwapPrice.
                    double vwapPrice = GetVwapPrice(_volumeProfiles);
                    int vwapY = ChartControl.GetYByValue(Bars, vwapPrice);
                    // The label uses the double's default string form of the price, not
                    // FormatPrice.
                    string valueToPrint = vwapPrice + " VWAP ";
                    int x0 = 0;
                    Point pointStart = new Point(startPoint.X, vwapY);
                    Point pointEnd = new Point(endPoint.X, vwapY);
                    SizeF valWidthPoint = graphics.MeasureString(valueToPrint, ChartControl.Font);
                    x0 = (int)valWidthPoint.Width;
                    if (this._alignment == Alignment.LeftToRight)
                    {
                        pointStart = new Point(startPoint.X + x0 + 4, vwapY);
                    }
                    else
                    {
                        pointEnd = new Point(endPoint.X - (x0 + 6), vwapY);
                    }
                    if (this.ShowVWAPLine)
                    {
                        using (Pen linePen = new Pen(this.VWAPColor, 2))
                            graphics.DrawLine(linePen, pointStart, pointEnd);
                    }
                    if (this._showArrowLabels)
                    {
                        DrawArrowLabel(graphics, new Point(startPoint.X, vwapY), new Point(endPoint.X, vwapY), valueToPrint, this.VWAPColor);
                    }
                }
                if (_volumeProfiles.Count > 0)
                {
                    // The peak and valley search runs only when its lines or its labels are to be
                    // drawn.
                    if (_peakValleyShowPriceLabel || _peakValleyShowPriceLines)
                    {
                        // Holds every tick key from the lowest to the highest key in the map,
                        // including ticks that have no entry, so that window positions are equal
                        // tick steps. The step is the tick size times MULTIPLR cast to long; for
                        // example, tick 0.25 gives 25000000.
                        List<long> keyList = new List<long>();

                        //add all prices in range to array
                        for (long key = _volumeProfiles.ElementAt(0).Key; key <= _volumeProfiles.ElementAt(_volumeProfiles.Count - 1).Key; key = key + (long)(Instrument.MasterInstrument.TickSize * MULTIPLR))
                        {
                            keyList.Add(key);
                        }

                        List<long> peakList = new List<long>();
                        List<long> valleyList = new List<long>();
                        List<long> tmpVals;

                        //loop through all prices in range to search for peaks and valleys
                        for (int posX = PeakValleySensitivity; posX < keyList.Count - PeakValleySensitivity; posX++)
                        {
                            //initialize
                            tmpVals = new List<long>();

                            // Collects the 2 × Sensitivity + 1 volumes centred on posX. The outer
                            // loop bounds keep i inside keyList.
                            for (int i = posX - PeakValleySensitivity; i <= posX + PeakValleySensitivity; i++)
                            {
                                if (_volumeProfiles.ContainsKey(keyList[i]))
                                {
                                    tmpVals.Add(_volumeProfiles[keyList[i]]);
                                }
                                else
                                {
                                    // A tick with no entry counts as zero volume, which makes
                                    // levels next to gaps more likely to test as valleys.
                                    tmpVals.Add(0);
                                }
                            }
                            //chck if value for key exists
                            if (_volumeProfiles.ContainsKey(keyList[posX]))
                            {
                                // The comparison uses equality with the window maximum, so a flat
                                // run of equal top volumes yields several peaks. A completely flat
                                // window marks its centre as both a peak and a valley.
                                if (_volumeProfiles[keyList[posX]] == tmpVals.Max())
                                {
                                    peakList.Add(keyList[posX]);
                                }
                                if (_volumeProfiles[keyList[posX]] == tmpVals.Min())
                                {
                                    valleyList.Add(keyList[posX]);
                                }
                            }
                        }

                        // Peaks and valleys are drawn after the rows and value-area lines, so they
                        // paint over them.
                        foreach (long key in peakList)
                        {
                            this.DrawPeakValleyLine(key, graphics, startPoint, endPoint, this._peakLine);
                        }
                        foreach (long key in valleyList)
                        {
                            this.DrawPeakValleyLine(key, graphics, startPoint, endPoint, this._valleyLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds and draws a profile for bars startBar..endBar of the volume series. Every tick
        /// from the range low to the high is first seeded with zero, so empty ticks count as levels
        /// in the value-area and peak logic. Volume then comes from TORDETOR candles or from evenly
        /// spread bar volume, and the same value-area, row, line and peak steps as the composite
        /// follow. Right-aligned rows anchor at endPoint.X.
        /// </summary>
        private void DrawSessionProfile(Graphics graphics, int startBar, int endBar, Point startPoint, Point endPoint)
        {
            double high = GetHighestHigh(startBar, endBar);
            double low = GetLowestLow(startBar, endBar);
            SortedDictionary<long, long> sortedDictionary = new SortedDictionary<long, long>();
            // The do-while adds at least one key even if low is above high. Seeding uses the
            // chart's TickSize, while spreading uses the instrument's TickSize.
            double tmpPrice = low;
            do
            {
                var priceKey = Convert.ToInt64(tmpPrice * MULTIPLR);
                sortedDictionary.Add(priceKey, 0);
                tmpPrice += TickSize;
            } while (tmpPrice <= high);

            TORDETORBarsType barsType = this.Bars.BarsType as TORDETORBarsType;

            // Candles are read by bar number, so this assumes startBar..endBar index the candle
            // list. Bars past the end of the list are skipped.
            if (barsType != null && barsType.TORDETORLogicObject.Candles.Count > 0)
            {
                for (int barNo = startBar; barNo <= endBar; barNo++)
                {
                    if (barNo < barsType.TORDETORLogicObject.Candles.Count)
                    {
                        foreach (TORDETORCandleRow current in barsType.TORDETORLogicObject.Candles[barNo].CandleRows)
                        {
                            // Only rows inside the range whose Key matches a seeded key are
                            // counted. Rows with a Key that is not among the seeded keys are
                            // dropped rather than added.
                            if (current.PriceScale >= low && current.PriceScale <= high && sortedDictionary.ContainsKey(current.Key))
                            {
                                sortedDictionary[current.Key] = sortedDictionary[current.Key] + (current.BidVolume + current.AskVolume);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same even spread as BuildProfileFromBars, limited to this bar range. Keys that
                // drift off the seeded grid are added as new levels rather than dropped.
                var period = BarsArray[BarsArray.Length - 1];
                for (var barNo = startBar; barNo <= endBar; barNo++)
                {
                    var barHigh = period.GetHigh(barNo);
                    var barLow = period.GetLow(barNo);
                    var tmpTickSize = period.Instrument.MasterInstrument.TickSize;
                    var barVolume = period.GetVolume(barNo);

                    var barVolumePerPrice = 0L;
                    if ((barHigh - barLow) != 0)
                    {
                        barVolumePerPrice = barVolume / (Convert.ToInt64((barHigh - barLow) / tmpTickSize) + 1);
                    }
                    else
                    {
                        barVolumePerPrice = barVolume;
                    }
                    var tmpUsedVol = 0L;
                    for (var priceScale = barLow; priceScale <= barHigh; priceScale += tmpTickSize)
                    {
                        var priceKey = Convert.ToInt64(priceScale * MULTIPLR);
                        var tmpVolPerPrice = 0L;

                        // As in BuildProfileFromBars, the top level takes the remainder. For
                        // example, 7 over 3 levels gives 2, 2 and 3.
                        if (priceScale + tmpTickSize > barHigh)
                            tmpVolPerPrice = barVolume - tmpUsedVol;
                        else
                            tmpVolPerPrice = barVolumePerPrice;


                        if (sortedDictionary.ContainsKey(priceKey))
                        {
                            sortedDictionary[priceKey] = sortedDictionary[priceKey] + tmpVolPerPrice;
                        }
                        else
                        {
                            sortedDictionary.Add(priceKey, tmpVolPerPrice);
                        }

                        tmpUsedVol = tmpUsedVol + barVolumePerPrice;
                    }
                }
            }

            // Same value-area expansion as DrawCompositeProfile, run on this session's map. The
            // trace at that method applies here too.
            var poc = GetPocIndex(sortedDictionary);
            int maxVolumePriceIndex = poc;
            int minVolumePriceIndex = poc;
            int levelsPerStep = 2;
            var totalVol = sortedDictionary.Values.Sum();
            var volumeArea = Convert.ToInt64(totalVol * (this.VolumeAreaPercent / 100));
            var areaVolume = sortedDictionary.ElementAt(poc).Value;

            while (areaVolume < volumeArea)
            {
                var step = 0;
                long valPlusOne = 0L;
                long valMinusOne = 0L;
                while (step < levelsPerStep)
                {
                    step++;
                    // Look-ahead levels past either end count as zero.
                    valPlusOne += maxVolumePriceIndex + step >= sortedDictionary.Count ? 0 : sortedDictionary.ElementAt(maxVolumePriceIndex + step).Value;
                    valMinusOne += minVolumePriceIndex - step < 0 ? 0 : sortedDictionary.ElementAt(minVolumePriceIndex - step).Value;
                }

                if (valPlusOne <= 0 && valMinusOne <= 0)
                {
                    if (maxVolumePriceIndex + step < sortedDictionary.Count)
                    {
                        maxVolumePriceIndex = maxVolumePriceIndex + step;
                    }
                    else
                    {
                        minVolumePriceIndex = minVolumePriceIndex - step;
                    }
                }
                else
                {
                    if (valPlusOne > valMinusOne)
                    {
                        //start using price levels above
                        areaVolume += valPlusOne;
                        // The overshoot test here adds the pair first and takes it back before
                        // retrying with single levels. The result is the same as the composite's
                        // test-before-add.
                        if (areaVolume > volumeArea && levelsPerStep != 1)
                        {
                            areaVolume -= valPlusOne;
                            levelsPerStep = 1;
                            continue;
                        }
                        maxVolumePriceIndex += maxVolumePriceIndex + step < sortedDictionary.Count ? step : 1;
                    }
                    else
                    {
                        areaVolume += valMinusOne;
                        if (areaVolume > volumeArea && levelsPerStep != 1)
                        {
                            areaVolume -= valMinusOne;
                            levelsPerStep = 1;
                            continue;
                        }
                        // Moves down by the whole look-ahead when it stays at or above index 0,
                        // and by 1 otherwise.
                        minVolumePriceIndex -= minVolumePriceIndex - step >= 0 ? step : 1;
                    }
                }

                // Once both edges pass the ends, the area covers every level and the loop stops.
                if (maxVolumePriceIndex + step >= sortedDictionary.Count && minVolumePriceIndex < 0)
                {
                    maxVolumePriceIndex = sortedDictionary.Count - 1;
                    minVolumePriceIndex = 0;
                    break;
                }
            }

            int maxBarWidth = VolumeProfileWidth - ((int)this.SelectionLine.Width * 2);
            double maxVol = sortedDictionary.Values.Max();
            var lastPrice = Bars.LastPrice;
            var lastPriceY = ChartControl.GetYByValue(Bars, lastPrice);
            var tmpY = ChartControl.GetYByValue(Bars, lastPrice - TickSize) - lastPriceY;
            // Row height is one tick's pixel height at the last price, capped by ProfileBarHeight,
            // as in the composite.
            var barHeight = tmpY < ProfileBarHeight ? tmpY : ProfileBarHeight; //to return the smaller value

            if (sortedDictionary.Count > 0)
            {
                for (var priceIndex = 0; priceIndex < sortedDictionary.Count; priceIndex++)
                {
                    var vol = sortedDictionary.ElementAt(priceIndex).Value;
                    var price = sortedDictionary.ElementAt(priceIndex).Key / MULTIPLR;
                    if (vol > 0)
                    {
                        // Right-aligned session rows anchor at endPoint.X, which Plot sets to the
                        // chart width for the live session and to the session end X for earlier
                        // ones.
                        var barX = (_alignment == Alignment.LeftToRight) ? startPoint.X : endPoint.X;
                        var y = ChartControl.GetYByValue(Bars, price) - barHeight / 2;
                        var volumeRatio = vol / maxVol;
                        var barWidth = Math.Max(1, Convert.ToInt32(volumeRatio * maxBarWidth));
                        Rectangle rect;
                        if (_alignment == Alignment.LeftToRight)
                        {
                            rect = new Rectangle(barX, y, barWidth, barHeight);
                        }
                        else
                        {
                            rect = new Rectangle(barX - barWidth, y, barWidth, barHeight);
                        }
                        Color tmpCol = Color.FromArgb(_profileColorOpacity, VolumeProfileColor);
                        // Same colour choice as the composite: the value-area colour on indices
                        // low..high inclusive, the profile colour elsewhere, and the POC colour
                        // when ShowVPOC is on.
                        Color fillColor = (priceIndex < minVolumePriceIndex || priceIndex > maxVolumePriceIndex) ? tmpCol : VolumeAreaColor;
                        if (priceIndex == poc && ShowVPOC)
                        {
                            fillColor = VPOCColor;
                        }
                        LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, fillColor, fillColor, 90);
                        ColorBlend colorBlend = new ColorBlend(3);
                        colorBlend.Positions = new float[] { 0.0f, 0.5f, 1.0f };
                        colorBlend.Colors = new Color[] { Color.FromArgb(170, fillColor), Color.FromArgb(110, fillColor), Color.FromArgb(170, fillColor) };
                        linearGradientBrush.InterpolationColors = colorBlend;
                        linearGradientBrush.GammaCorrection = false;
                        graphics.FillRectangle(linearGradientBrush, rect);
                        linearGradientBrush.Dispose();
                        using (Pen rectPen = new Pen(Color.FromArgb(80, fillColor)))
                            graphics.DrawRectangle(rectPen, rect);
                    }
                }

                // The VAH line spans the session's X range and is shortened on the label side by
                // the text width plus a margin.
                if (maxVolumePriceIndex >= 0)
                {
                    var valueAreaHigh = sortedDictionary.ElementAt(maxVolumePriceIndex).Key / MULTIPLR;
                    int valueY = ChartControl.GetYByValue(Bars, valueAreaHigh);
                    string valueToPrint = Instrument.MasterInstrument.FormatPrice(valueAreaHigh) + " VAH ";
                    int x0 = 0;
                    Point pointStart = new Point(startPoint.X, valueY);
                    Point pointEnd = new Point(endPoint.X, valueY);
                    SizeF valWidthPoint = graphics.MeasureString(valueToPrint, ChartControl.Font);
                    x0 = (int)valWidthPoint.Width;
                    if (_alignment == Alignment.LeftToRight)
                    {
                        pointStart = new Point(startPoint.X + x0 + 4, valueY);
                    }
                    else
                    {
                        pointEnd = new Point(endPoint.X - (x0 + 6), valueY);
                    }
                    if (_showVAHLine)
                    {
                        using (Pen linePen = new Pen(VAHColor, 2))
                            graphics.DrawLine(linePen, pointStart, pointEnd);
                    }
                    if (_showArrowLabels)
                    {
                        DrawArrowLabel(graphics, new Point(startPoint.X, valueY), new Point(endPoint.X, valueY), valueToPrint, VAHColor);
                    }
                }
                // The VAL is handled like the VAH, using the low index of the value area.
                if (minVolumePriceIndex >= 0)
                {
                    var valueAreaLow = sortedDictionary.ElementAt(minVolumePriceIndex).Key / MULTIPLR;
                    var valueY = ChartControl.GetYByValue(Bars, valueAreaLow);
                    string valueToPrint = Instrument.MasterInstrument.FormatPrice(valueAreaLow) + " VAL ";
                    int x0 = 0;
                    Point pointStart = new Point(startPoint.X, valueY);
                    Point pointEnd = new Point(endPoint.X, valueY);
                    SizeF valWidthPoint = graphics.MeasureString(valueToPrint, ChartControl.Font);
                    x0 = (int)valWidthPoint.Width;
                    if (_alignment == Alignment.LeftToRight)
                    {
                        pointStart = new Point(startPoint.X + x0 + 4, valueY);
                    }
                    else
                    {
                        pointEnd = new Point(endPoint.X - (x0 + 6), valueY);
                    }
                    if (_showVALLine)
                    {
                        using (Pen linePen = new Pen(VALColor, 2))
                            graphics.DrawLine(linePen, pointStart, pointEnd);
                    }
                    if (_showArrowLabels)
                    {
                        DrawArrowLabel(graphics, new Point(startPoint.X, valueY), new Point(endPoint.X, valueY), valueToPrint, VALColor);
                    }
                }
                // This session's VWAP, rounded to the nearest tick, with its label in the double's
                // default string form.
                if (sortedDictionary.Count > 0)
                {
                    var tmpVWAPPrice = GetVwapPrice(sortedDictionary);
                    var yVWAP = ChartControl.GetYByValue(Bars, tmpVWAPPrice);
                    string valueToPrint = tmpVWAPPrice + " VWAP ";
                    int x0 = 0;
                    Point pointStart = new Point(startPoint.X, yVWAP);
                    Point pointEnd = new Point(endPoint.X, yVWAP);
                    SizeF valWidthPoint = graphics.MeasureString(valueToPrint, ChartControl.Font);
                    x0 = (int)valWidthPoint.Width;
                    if (_alignment == Alignment.LeftToRight)
                    {
                        pointStart = new Point(startPoint.X + x0 + 4, yVWAP);
                    }
                    else
                    {
                        pointEnd = new Point(endPoint.X - (x0 + 6), yVWAP);
                    }
                    if (ShowVWAPLine)
                    {
                        using (Pen linePen = new Pen(VWAPColor, 2))
                            graphics.DrawLine(linePen, pointStart, pointEnd);
                    }
                    if (_showArrowLabels)
                    {
                        DrawArrowLabel(graphics, new Point(startPoint.X, yVWAP), new Point(endPoint.X, yVWAP), valueToPrint, VWAPColor);
                    }
                }
                if (sortedDictionary.Count > 0)
                {
                    if (_peakValleyShowPriceLabel || _peakValleyShowPriceLines)
                    {
                        // Because the map was seeded with every tick, almost every key in this
                        // list exists, so missing-key zeros mostly come only from spreading drift.
                        List<long> keyList = new List<long>();

                        //add all prices in range to array
                        for (long key = sortedDictionary.ElementAt(0).Key; key <= sortedDictionary.ElementAt(sortedDictionary.Count - 1).Key; key = key + (long)(Instrument.MasterInstrument.TickSize * MULTIPLR))
                        {
                            keyList.Add(key);
                        }

                        List<long> peakList = new List<long>();
                        List<long> valleyList = new List<long>();
                        List<long> tmpVals;

                        //loop through all prices in range to search for peaks and valleys
                        for (int posX = PeakValleySensitivity; posX < keyList.Count - PeakValleySensitivity; posX++)
                        {
                            //initialize
                            tmpVals = new List<long>();

                            for (int i = posX - PeakValleySensitivity; i <= posX + PeakValleySensitivity; i++)
                            {
                                if (sortedDictionary.ContainsKey(keyList[i]))
                                {
                                    tmpVals.Add(sortedDictionary[keyList[i]]);
                                }
                                else
                                {
                                    tmpVals.Add(0);
                                }
                            }
                            if (sortedDictionary.ContainsKey(keyList[posX]))
                            {
                                if (sortedDictionary[keyList[posX]] == tmpVals.Max())
                                {
                                    peakList.Add(keyList[posX]);
                                }
                                if (sortedDictionary[keyList[posX]] == tmpVals.Min())
                                {
                                    valleyList.Add(keyList[posX]);
                                }
                            }
                        }

                        foreach (long key in peakList)
                        {
                            this.DrawPeakValleyLine(key, graphics, startPoint, endPoint, this._peakLine);
                        }
                        foreach (long key in valleyList)
                        {
                            this.DrawPeakValleyLine(key, graphics, startPoint, endPoint, this._valleyLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one peak or valley as a horizontal line and, optionally, a price tag at one end.
        /// The long key is widened to double, and dividing by MULTIPLR gives back the price. The
        /// font is built for this call and disposed at the end.
        /// </summary>
        private void DrawPeakValleyLine(double priceKey, Graphics graphics, Point startPoint, Point endPoint, Pen pen)
        {
            int tmpYVal = ChartControl.GetYByValue(Bars, priceKey / MULTIPLR);
            Font font = new Font(ChartControl.Font.FontFamily, (float)this._peakValleyLabelFontSize);
            String tmpMsg = Instrument.MasterInstrument.FormatPrice(priceKey / MULTIPLR);
            // The text width sizes both the tag and the gap cut out of the line.
            SizeF valWptPixel = graphics.MeasureString(tmpMsg, font);
            int textWidth = (int)valWptPixel.Width;

            //if show price lines
            if (_peakValleyShowPriceLines)
            {
                // With no tag, the line spans the full width from startPoint.X to endPoint.X.
                if (!_peakValleyShowPriceLabel)
                {
                    graphics.DrawLine(pen, new Point(startPoint.X, tmpYVal), new Point(endPoint.X, tmpYVal));
                }
                else
                {
                    // With a tag, the line stops textWidth + 4 pixels short of the side where the
                    // tag sits.
                    if (_peakValleyLabelalignment == Alignment.LeftToRight)
                    {
                        graphics.DrawLine(pen, new Point(startPoint.X, tmpYVal), new Point((endPoint.X - (textWidth + 4)), tmpYVal));
                    }
                    else
                    {
                        graphics.DrawLine(pen, new Point((startPoint.X + (textWidth + 4)), tmpYVal), new Point(endPoint.X, tmpYVal));
                    }
                }
            }
            //if show price lables
            if (_peakValleyShowPriceLabel)
            {
                //if Align Right
                if (this._peakValleyLabelalignment == Alignment.LeftToRight)
                {
                    //plot arrow shaped list
                    List<Point> listRight = new List<Point>();
                    // Five points form a tag flush with endPoint.X, one font height tall, with its
                    // tip pointing left. For example, with font height 12, text width 40, end X
                    // 800 and Y 300, the points are (800, 294), (800, 306), (762, 306), (756, 300)
                    // and (762, 294).
                    listRight.Add(new System.Drawing.Point(endPoint.X, tmpYVal - font.Height / 2));
                    listRight.Add(new System.Drawing.Point(endPoint.X, tmpYVal + font.Height / 2));
                    listRight.Add(new System.Drawing.Point((endPoint.X - textWidth + font.Height / 2 - 4), (tmpYVal + font.Height / 2)));
                    listRight.Add(new System.Drawing.Point((endPoint.X - textWidth - 4), tmpYVal));
                    listRight.Add(new System.Drawing.Point((endPoint.X - textWidth + font.Height / 2 - 4), tmpYVal - font.Height / 2));
                    graphics.DrawPolygon(pen, listRight.ToArray());

                    //write price
                    using (Brush textBrush = pen.Brush)
                        graphics.DrawString(tmpMsg, font, textBrush, new System.Drawing.Point(endPoint.X - textWidth, tmpYVal - font.Height / 2));
                }
                else
                {
                    //if Align Left
                    //plot arrow shape
                    List<Point> listLeft = new List<Point>();
                    // Mirror tag flush with startPoint.X, tip pointing right at startPoint.X +
                    // textWidth + 4. The text starts 2 pixels in from the edge.
                    listLeft.Add(new System.Drawing.Point(startPoint.X, tmpYVal - font.Height / 2));
                    listLeft.Add(new System.Drawing.Point(startPoint.X, tmpYVal + font.Height / 2));
                    listLeft.Add(new System.Drawing.Point((startPoint.X + textWidth - font.Height / 2 + 4), tmpYVal + font.Height / 2));
                    listLeft.Add(new System.Drawing.Point((startPoint.X + textWidth + 4), tmpYVal));
                    listLeft.Add(new System.Drawing.Point((startPoint.X + textWidth - font.Height / 2 + 4), tmpYVal - font.Height / 2));
                    graphics.DrawPolygon(pen, listLeft.ToArray());

                    //write price
                    using (Brush textBrush = pen.Brush)
                        graphics.DrawString(tmpMsg, font, textBrush, new System.Drawing.Point(startPoint.X + 2, tmpYVal - font.Height / 2));
                }
            }
            font.Dispose();
        }

        /// <summary>
        /// Draws a tag-shaped outline with the SelectionLine pen and writes the text inside it in
        /// the given colour. Its height is the chart font height plus the pen width. Left-to-right
        /// places the tag at endPoint.X with its tip pointing left; otherwise it sits at
        /// startPoint.X pointing right.
        /// </summary>
        private void DrawArrowLabel(Graphics graphics, Point startPoint, Point endPoint, string text, Color color)
        {
            if (_showArrowLabels)
            {
                int height = ChartControl.Font.Height + (int)this.SelectionLine.Width;
                SizeF size = graphics.MeasureString(text, ChartControl.Font);
                int textWidth = (int)size.Width;
                List<Point> list = new List<Point>();
                Point point;
                if (this._alignment == Alignment.LeftToRight)
                {
                    // For example, with endPoint (800, 200), text width 50 and height 13 (so
                    // height / 2 = 6), the points are (800, 194), (800, 207), (750, 207), (740,
                    // 200) and (750, 194).
                    point = new Point(endPoint.X, endPoint.Y - height / 2);
                    list.Add(point);
                    list.Add(new Point(point.X, point.Y + height));
                    list.Add(new Point(point.X - textWidth, point.Y + height));
                    list.Add(new Point(point.X - textWidth - (height / 2 + 4), point.Y + height / 2));
                    list.Add(new Point(point.X - textWidth, point.Y));
                    graphics.DrawPolygon(this.SelectionLine, list.ToArray());
                    using (SolidBrush textBrush = new SolidBrush(color))
                        graphics.DrawString(text, ChartControl.Font, textBrush, new Point(point.X - textWidth, point.Y));
                    // The return keeps the mirrored tag below from also being drawn.
                    return;
                }
                // For example, with startPoint (100, 200), text width 50 and height 13, the points
                // are (100, 194), (148, 194), (154, 200), (148, 206) and (100, 206), with the text
                // starting at (102, 194).
                list.Add(new Point(startPoint.X, startPoint.Y - height / 2));
                list.Add(new Point(startPoint.X + textWidth - height / 2 + 4, startPoint.Y - height / 2));
                list.Add(new Point(startPoint.X + textWidth + 4, startPoint.Y));
                list.Add(new Point(startPoint.X + textWidth - height / 2 + 4, startPoint.Y + height / 2));
                list.Add(new Point(startPoint.X, startPoint.Y + height / 2));
                graphics.DrawPolygon(this.SelectionLine, list.ToArray());
                point = new Point(startPoint.X + 2, startPoint.Y - height / 2);
                using (SolidBrush textBrush = new SolidBrush(color))
                    graphics.DrawString(text, ChartControl.Font, textBrush, point);
            }
        }

        #endregion

        /// <summary>
        /// Returns a fixed label that does not reflect any of the settings.
        /// </summary>
        public override string ToString()
        {
            return "TORDETOR/CPA ";
        }
    }
}
