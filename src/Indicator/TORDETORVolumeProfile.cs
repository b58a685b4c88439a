/*
 * Draws volume-at-price profiles over bar ranges the user picks on a NinjaTrader price chart. Each
 * profile marks the point of control (POC), a value area, a tighter cluster, a volume-weighted
 * average price and standard-deviation bands. A toolbar button arms drawing mode, and two clicks
 * on the chart panel fix a bar range. Each range becomes a profile record that holds its bar
 * indexes, a GUID, and three WinForms buttons (close, left drag, right drag) tagged with that
 * GUID. Plot runs on every repaint, places those buttons and calls DrawBoard and DrawVolume, which
 * rebuild each profile from the bars type's candle rows. Nothing is painted unless OnStartUp found
 * the companion indicator it searches for by name, and the toolbar and mouse hooks added by
 * AttachTool are removed in OnTermination.
 */
namespace NinjaTrader.Indicator {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using NinjaTrader.Data;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Linq;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using TORDETOR;
    using System.Drawing.Design;

    /// <summary>
    /// Profiles are computed only at paint time. OnBarUpdate is empty, so each repaint reads the
    /// candle data again for every visible profile instead of keeping running totals per bar.
    /// </summary>
    [Description("TORDETOR™ Volume Profile Indicator")]
    public class TORDETORVolumeProfile : Indicator {
        #region Variables

        /// <summary>
        /// The volume profiles drawn on the chart
        /// </summary>
        private List<TORDETORVolumeProfileChart> _volumeProfileCharts = new List<TORDETORVolumeProfileChart>();

        /// <summary>
        /// To show or hide volume profiles.
        /// </summary>
        private bool _isShowVPA = true;

        /// <summary>
        /// The sequence of the button
        /// </summary>
        private string currentInstanceKey = string.Empty;

        /// <summary>
        /// Multiplier that turns a price into a dictionary key
        /// </summary>
        private const double MULTIPLR = 100000000;

        /// <summary>
        /// Drag button width
        /// </summary>
        private const int dragButtonWidth = 6;

        /// <summary>
        /// Back up the x1 variable.
        /// </summary>
        private int _X1;

        /// <summary>
        /// Back up the y1 variable.
        /// </summary>
        private int _Y1;

        /// <summary>
        /// Back up the x2 variable.
        /// </summary>
        private int _X2;

        /// <summary>
        /// Back up the y2 variable.
        /// </summary>
        private int _Y2;

        /// <summary>
        /// A value indicating whether you selected anything on the chart panel to draw
        /// </summary>
        private bool _isDraw;

        /// <summary>
        /// A value indicating whether first mouse up or second mouse up so second mouse up draw area.
        /// </summary>
        private bool _isClicked;

        /// <summary>
        /// Number of VPA instances on the chart
        /// </summary>
        private int vPAInstanceCount;

        /// <summary>
        /// A value indicating whether the order flow indicator is on the chart
        /// </summary>
        private bool isNinjaAdded;

        [Browsable(false)]
        [XmlIgnore]
        public bool AttachToBars = true;

        #endregion

        #region Prpoerties

        /// <summary>
        /// The volume profiles drawn on the chart
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public List<TORDETORVolumeProfileChart> VolumeProfileDataCollection {
            // Returns the list object itself, not a copy. Plot, the drag and close handlers and
            // chartPanel_MouseUp all read and change this one list.
            get { return _volumeProfileCharts; }
            // Stores the list by reference. This is how Clone makes a copy share its profiles with
            // the original instance.
            set { _volumeProfileCharts = value; }
        }

        /// <summary>
        /// Drawing button in the tool bar.
        /// </summary>
        private ToolStripButton _volumeProfileButton;

        /// <summary>
        /// Drawing button in the tool bar.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public ToolStripButton VolumeProfileButton {
            // Filled by AttachTool when this instance gets a toolbar slot. chartPanel_MouseUp
            // unchecks it after a profile is finished, and ShowHideButton_Click enables or
            // disables it.
            get { return _volumeProfileButton; }
            set { _volumeProfileButton = value; }
        }

        /// <summary>
        /// Gets or sets VPShowHideButton
        /// </summary>
        private ToolStripButton _vPShowHideButton;

        /// <summary>
        /// Gets or sets VPShowHideButton
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public ToolStripButton VPShowHideButton {
            // Created by AttachTool only when DisplayShowHideToggle is on and a free slot exists.
            // Its checked state drives _isShowVPA through ShowHideButton_Click.
            get { return _vPShowHideButton; }
            set { _vPShowHideButton = value; }
        }

        /// <summary>
        /// Show or hide profile. Default: Tue
        /// </summary>
        private bool _showProfile = true;

        /// <summary>
        /// Show Profile.
        /// </summary>
        [Description("Show Profile.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rShow Profile")]
        public bool ShowProfile {
            // When false, DrawVolume skips the filled bars but still draws the value, cluster,
            // VPOC, VWAP and SD lines, because those are computed and drawn after the bar loop.
            get { return _showProfile; }
            set { _showProfile = value; }
        }


        /// <summary>
        /// Upper limit in pixels for each price bar's height. DrawVolume uses the smaller of this
        /// and the on-screen height of one tick, so bars for neighbouring ticks do not overlap when
        /// the chart is zoomed out.
        /// </summary>
        private int _profileBarHeight = 6;

        /// <summary>
        /// ProfileBar Height
        /// </summary>
        [Description("Profile Bar Height")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rProfile Bar Height")]
        public int ProfileBarHeight {
            get { return _profileBarHeight; }
            // Values below 1 are raised to 1, so 0 or -3 both become 1 and a bar is never drawn
            // with zero or negative configured height.
            set { _profileBarHeight = Math.Max(1, value); }
        }

        /// <summary>
        /// The width of volume profile. Default: 100
        /// </summary>
        private int _volumeProfileWidth = 100;

        /// <summary>
        /// Volume Profile Width
        /// </summary>
        [Description("Volume Profile Width")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rProfile Width")]
        public int VolumeProfileWidth {
            // Pixel length of the bar for the busiest price level. DrawVolume subtracts twice the
            // selection line width and scales every other level against that, so with the default
            // 100 and a 1-px selection pen the longest bar is 98 px.
            get { return _volumeProfileWidth; }
            set { _volumeProfileWidth = value; }
        }

        /// <summary>
        /// opacity volume profile. Default: 255
        /// </summary>
        private int _volumeProfileColorOpacity = 255;
        /// <summary>
        /// Volume Profile Color Opacity
        /// </summary>
        [Description("Volume Profile Color Opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rProfile Color Opacity")]
        public int VolumeProfileColorOpacity {
            get { return _volumeProfileColorOpacity; }
            // Keeps the value within 0 to 255, the range Color.FromArgb accepts as alpha. For
            // example, 300 becomes 255 and -5 becomes 0.
            set { _volumeProfileColorOpacity = Math.Min(255, Math.Max(0, value)); }
        }


        /// <summary>
        /// The color of volume profile. Default: Gray
        /// </summary>
        private System.Drawing.Color _volumeProfileColor = System.Drawing.Color.Gray;
        /// <summary>
        /// Volume Profile Color
        /// </summary>
        [Description("Volume Profile Color")]
        [XmlIgnore()]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rProfile Color")]
        public System.Drawing.Color VolumeProfileColor {
            // The Color property is excluded from XML, so the color is saved and restored through
            // the string property below.
            get { return _volumeProfileColor; }
            set { _volumeProfileColor = value; }
        }

        /// <summary>
        /// VolumProfile color serialize
        /// </summary>
        [Browsable(false)]
        public string VolumeProfileColorSerialize {
            // String form of the profile color, used only for saving and loading settings. It is
            // hidden from the grid so the user edits the Color property instead.
            get { return NinjaTrader.Gui.Design.SerializableColor.ToString(_volumeProfileColor); }
            set { _volumeProfileColor = NinjaTrader.Gui.Design.SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Show or hide the volume profile behind the bars. Default: Tue
        /// </summary>
        private bool _behindBars = true;
        /// <summary>
        /// Show VPA behind the bars
        /// </summary>
        [Description("Shows VPA either behind the bars or in front of the bars.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rProfile Behind Bars")]
        public bool BehindBars {
            // Read only by GetZorder, which Initialize and OnStartUp call. A change therefore
            // takes effect when the indicator starts again, not on the next repaint.
            get { return _behindBars; }
            set { _behindBars = value; }
        }

        /// <summary>
        /// Alignment of volume profile display 
        /// Right to left / Left to right
        /// </summary>
        private Alignment _alignment;
        /// <summary>
        /// Alignment of volume profile display 
        /// Right to left / Left to right
        /// </summary>
        [Description("Right to left / Left to right alignment of volume profile display.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\r\rProfile Alignment")]

        [TypeConverter(typeof(TORDETORAlignmentConverter))]
        public Alignment Alignment {
            // Chooses the edge of a fixed profile's box that bars grow from: LeftToRight anchors
            // them at the left edge, otherwise at the right edge. ShowArrow also uses this value
            // alone to decide which side labels go on.
            get { return _alignment; }
            set { _alignment = value; }
        }

        /// <summary>
        /// Alignment of live profile margin 
        /// None / Right to left / Left to right
        /// </summary>
        private LiveAlignment _livealignment = LiveAlignment.None;


        /// <summary>
        /// Alignment of Live volume Profile at Left or Right 
        /// None / Left to Right / Right to Left
        /// </summary>
        [Description("None, Right to left / Left to right alignment of Attach Live Profile Margin.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\r\rAttach Live Profile Margin")]
        [TypeConverter(typeof(TORDETORLiveAlignmentConverter))]
        public LiveAlignment LiveAlignment {
            // None draws a live (dynamic) profile like any other. Any other value stretches a
            // dynamic profile from x = 4 to the right edge of the plot bounds, with bars growing
            // from the side this value names.
            get { return _livealignment; }
            set { _livealignment = value; }
        }


        /// <summary>
        /// Show or hide the VolumeArea. Default: True
        /// </summary>
        private bool _showValueArea = true;
        /// <summary>
        /// Show Value Area.
        /// </summary>
        [Description("Show Value Area.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\rShow Value Area")]
        public bool ShowValueArea {
            // Affects only bar colors for levels inside the value area. The VAH and VAL lines have
            // their own switches below.
            get { return _showValueArea; }
            set { _showValueArea = value; }
        }


        /// <summary>
        /// Percent of the total volume that forms the value area
        /// </summary>
        private int _volumeAreaPercent = 70;
        /// <summary>
        /// Volume Area Percent
        /// </summary>
        [Description("Volume Area Percent")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\rValue Area Percent")]
        public int VolumeAreaPercent {
            // Share of the profile's total volume that the value area must reach, applied with
            // integer math in DrawVolume. For example, a total of 1234 at 70 gives 1234 × 70 / 100
            // = 863. No range check is made here.
            get { return _volumeAreaPercent; }
            set { _volumeAreaPercent = value; }
        }

        /// <summary>
        /// The color for volume area
        /// </summary>
        private System.Drawing.Color _volumeAreaColor = System.Drawing.Color.Orange;
        /// <summary>
        /// Value Area Color
        /// </summary>
        [Description("Value Area Color")]
        [GridCategory("Parameters")]
        [XmlIgnore()]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\r\rValue Area Color")]
        public System.Drawing.Color VolumeAreaColor {
            get { return _volumeAreaColor; }
            set { _volumeAreaColor = value; }
        }

        /// <summary>
        /// volume area Color serialize
        /// </summary>
        [Browsable(false)]
        public string VolumeAreaColorSerialize {
            // Saved form of the value area color, because the Color property above is excluded
            // from XML.
            get { return NinjaTrader.Gui.Design.SerializableColor.ToString(_volumeAreaColor); }
            set { _volumeAreaColor = NinjaTrader.Gui.Design.SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Show or hide the volume cluster. Default: True
        /// </summary>
        private bool _showVolumeCluster = true;
        /// <summary>
        /// Show Volume Cluster.
        /// </summary>
        [Description("Show Volume Cluster.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\rShow Volume Cluster")]
        public bool ShowCluster {
            // When false, cluster levels fall back to the value area color if that is shown,
            // otherwise to the base profile color.
            get { return _showVolumeCluster; }
            set { _showVolumeCluster = value; }
        }

        /// <summary>
        /// Percent of the total volume that forms the volume cluster
        /// </summary>
        private int _volumeClusterPercent = 30;
        /// <summary>
        /// Volume Cluster Percent
        /// </summary>
        [Description("Volume Cluster Percent")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\rVolume Cluster Percent")]
        public int VolumeClusterPercent {
            // Fed into the same outward expansion as the value area but toward this share. With
            // the defaults the cluster target is smaller, for example 1234 × 30 / 100 = 370.
            get { return _volumeClusterPercent; }
            set { _volumeClusterPercent = value; }
        }

        /// <summary>
        /// The color for volume cluster
        /// </summary>
        private System.Drawing.Color _volumeClusterColor = System.Drawing.Color.DarkOrange;
        /// <summary>
        /// Volume Cluster Color
        /// </summary>
        [Description("Volume Cluster Color")]
        [GridCategory("Parameters")]
        [XmlIgnore()]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\r\rVolume Cluster Color")]
        public System.Drawing.Color VolumeClusterColor {
            get { return _volumeClusterColor; }
            set { _volumeClusterColor = value; }
        }

        /// <summary>
        /// Volume cluster color serialize
        /// </summary>
        [Browsable(false)]
        public string VolumeClusterColorSerialize {
            // Saved form of the cluster color; the Color property itself is excluded from XML.
            get { return NinjaTrader.Gui.Design.SerializableColor.ToString(_volumeClusterColor); }
            set { _volumeClusterColor = NinjaTrader.Gui.Design.SerializableColor.FromString(value); }
        }


        /// <summary>
        /// Show or hide the VPOC. Default: True
        /// </summary>
        private bool _showVPOC = true;
        /// <summary>
        /// Show VPOC
        /// </summary>
        [Description("Show VPOC")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\rShow VPOC")]
        public bool ShowVPOC {
            // When false, the POC level takes the cluster color, then the value area color, then
            // the base color, whichever is enabled first.
            get { return _showVPOC; }
            set { _showVPOC = value; }
        }


        /// <summary>
        /// The color for the VPOC bar
        /// </summary>
        private System.Drawing.Color _VPOCColor = System.Drawing.Color.Yellow;
        /// <summary>
        /// VPOC color
        /// </summary>
        [Description("VPOC bar color")]
        [GridCategory("Parameters")]
        [XmlIgnore]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\r\rVPOC Bar")]
        public System.Drawing.Color VPOCColor {
            // Used as the POC bar fill. Only its RGB shows, because the bar gradient in DrawVolume
            // sets its own alpha values.
            get { return _VPOCColor; }
            set { _VPOCColor = value; }
        }

        /// <summary>
        /// VPOC color serialize
        /// </summary>
        [Browsable(false)]
        public string VPOCColorSerialize {
            get { return NinjaTrader.Gui.Design.SerializableColor.ToString(_VPOCColor); }
            set { _VPOCColor = NinjaTrader.Gui.Design.SerializableColor.FromString(value); }
        }

        /// <summary>
        /// Show or hide the upper value line. Default: False
        /// </summary>
        private bool _showUpperValueLine;
        /// <summary>
        /// Show upper value line or not
        /// </summary>
        [Description("Show Upper Value Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\rShow Upper Value Line")]
        public bool ShowUpperValueLine {
            get { return _showUpperValueLine; }
            set { _showUpperValueLine = value; }
        }

        /// <summary>
        /// Upper value line
        /// </summary>
        private System.Drawing.Pen _UpperValueLine = new Pen(System.Drawing.Color.Orange, 5);
        /// <summary>
        /// upper value line
        /// </summary>
        [Description("Upper Value Line")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\rUpper Value Line")]
        [XmlIgnore()]
        public Pen UpperValueLine {
            // Returns the stored pen object. DrawVolume changes this pen's Color for one draw call
            // and then restores it.
            get { return _UpperValueLine; }
            set {
                // Builds a new Pen from the given pen's color, width and dash style, so later
                // edits to the pen passed in do not reach the stored one; other pen settings are
                // not carried over.
                _UpperValueLine = new System.Drawing.Pen(value.Color, value.Width);
                _UpperValueLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string UVLineSerialize {
            // XML form of the pen for saved settings, needed because the Pen property is excluded
            // from XML. Setting it replaces the stored pen with the one read back.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_UpperValueLine); }
            set { _UpperValueLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        /// <summary>
        /// Alpha applied to the VAH line only while it is drawn. The stored pen keeps its own color
        /// between repaints.
        /// </summary>
        private int _upperValueLineOpacity = 255;
        /// <summary>
        /// Upper value line color opacity
        /// </summary>
        [Description("Upper Value Line opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\r\rUpper Value Line - Opacity")]
        public int UpperValueLineOpacity {
            get { return _upperValueLineOpacity; }
            set { _upperValueLineOpacity = Math.Min(255, Math.Max(0, value)); }
        }

        /// <summary>
        /// Show or hide the lower value line. Default: False
        /// </summary>
        private bool _showLowerValueLine;
        /// <summary>
        /// Show Lower value line or not
        /// </summary>
        [Description("Show Lower Value Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\r\rShow Lower Value Line")]
        public bool ShowLowerValueLine {
            // The VAL line is drawn only when this is on and the value area's low index is not
            // negative.
            get { return _showLowerValueLine; }
            set { _showLowerValueLine = value; }
        }

        /// <summary>
        /// Lower value line
        /// </summary>
        private System.Drawing.Pen _LowerValueLine = new Pen(System.Drawing.Color.Orange, 5);
        /// <summary>
        /// Lower value line
        /// </summary>
        [Description("Lower Value Line")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\rLower Value Line")]
        [XmlIgnore()]
        public Pen LowerValueLine {
            get { return _LowerValueLine; }
            set {
                // Same copying rule as UpperValueLine: a fresh pen is built from the incoming
                // color, width and dash style.
                _LowerValueLine = new System.Drawing.Pen(value.Color, value.Width);
                _LowerValueLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string LVLineSerialize {
            // Saved form of the VAL pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_LowerValueLine); }
            set { _LowerValueLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        private int _lowerValueLineOpacity = 255;
        /// <summary>
        /// Lower value line color opacity
        /// </summary>
        [Description("Lower Value Line opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\r\rLower Value Line - Opacity")]
        public int LowerValueLineOpacity {
            get { return _lowerValueLineOpacity; }
            set { _lowerValueLineOpacity = Math.Min(255, Math.Max(0, value)); }
        }

        /// <summary>
        /// Show or hide the upper cluster line. Default: False
        /// </summary>
        private bool _showUpperClusterLine;
        /// <summary>
        /// Show upper cluster line or not
        /// </summary>
        [Description("Show Upper Cluster Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\rShow Upper Cluster Line")]
        public bool ShowUpperClusterLine {
            // Turns on the CAH line at the top level of the cluster range computed in DrawVolume.
            get { return _showUpperClusterLine; }
            set { _showUpperClusterLine = value; }
        }

        /// <summary>
        /// Upper cluster line
        /// </summary>
        private System.Drawing.Pen _UpperClusterLine = new Pen(System.Drawing.Color.Orange, 4);
        /// <summary>
        /// Upper cluster line
        /// </summary>
        [Description("Upper Cluster Line")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\rUpper Cluster Line")]
        [XmlIgnore()]
        public Pen UpperClusterLine {
            get { return _UpperClusterLine; }
            set {
                // Fresh pen built from the incoming pen's color, width and dash style, like the
                // other line pens.
                _UpperClusterLine = new System.Drawing.Pen(value.Color, value.Width);
                _UpperClusterLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string UCLineSerialize {
            // Saved form of the CAH pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_UpperClusterLine); }
            set { _UpperClusterLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        private int _upperClusterLineOpacity = 255;
        /// <summary>
        /// Upper cluster line color opacity
        /// </summary>
        [Description("Upper Cluster Line opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\r\rUpper Cluster Line - Opacity")]
        public int UpperClusterLineOpacity {
            get { return _upperClusterLineOpacity; }
            set { _upperClusterLineOpacity = Math.Min(255, Math.Max(0, value)); }
        }

        /// <summary>
        /// Show or hide the lower cluster line. Default: False
        /// </summary>
        private bool _showLowerClusterLine;
        /// <summary>
        /// Show lower cluster line or not
        /// </summary>
        [Description("Show Lower Cluster Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\r\rShow Lower Cluster Line")]
        public bool ShowLowerClusterLine {
            // Turns on the CAL line at the bottom level of the cluster range.
            get { return _showLowerClusterLine; }
            set { _showLowerClusterLine = value; }
        }

        /// <summary>
        /// Lower cluster line
        /// </summary>
        private System.Drawing.Pen _LowerClusterLine = new Pen(System.Drawing.Color.Orange, 4);
        /// <summary>
        /// lower cluster line
        /// </summary>
        [Description("Lower Cluster Line")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\r\r\r\rLower Cluster Line")]
        [XmlIgnore()]
        public Pen LowerClusterLine {
            get { return _LowerClusterLine; }
            set {
                _LowerClusterLine = new System.Drawing.Pen(value.Color, value.Width);
                _LowerClusterLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string LCLineSerialize {
            // Saved form of the CAL pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_LowerClusterLine); }
            set { _LowerClusterLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        private int _lowerClusterLineOpacity = 255;
        /// <summary>
        /// lower cluster line color opacity
        /// </summary>
        [Description("Lower Cluster Line opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\r\rLower Cluster Line - Opacity")]
        public int LowerClusterLineOpacity {
            get { return _lowerClusterLineOpacity; }
            set { _lowerClusterLineOpacity = Math.Min(255, Math.Max(0, value)); }
        }

        /// <summary>
        /// Show or hide the VPOC line. Default: False
        /// </summary>
        private bool _showVPOCLine;
        /// <summary>
        /// Show VPOC line or not
        /// </summary>
        [Description("Show VPOC Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\rShow VPOC Line")]
        public bool ShowVPOCLine {
            // Draws a line and optional label at the POC price. The POC bar fill is controlled
            // separately by ShowVPOC.
            get { return _showVPOCLine; }
            set { _showVPOCLine = value; }
        }

        /// <summary>
        /// VPOC line
        /// </summary>
        private System.Drawing.Pen _VPOCLine = new Pen(System.Drawing.Color.Yellow, 3);
        /// <summary>
        /// VPOC line
        /// </summary>
        [Description("VPOC line color and width")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\r\r\rVPOC Line")]
        public Pen VPOCLine {
            get { return _VPOCLine; }
            set {
                // Fresh pen built from the incoming color, width and dash style.
                _VPOCLine = new System.Drawing.Pen(value.Color, value.Width);
                _VPOCLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string VPOCLineSerialize {
            // Saved form of the VPOC pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_VPOCLine); }
            set { _VPOCLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        private int _vpocLineColorOpacity = 255;
        /// <summary>
        /// VPOC line color opacity
        /// </summary>
        [Description("VPOC color opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\r\rVPOC Line - Opacity")]
        public int VPOCLineColorOpacity {
            get { return _vpocLineColorOpacity; }
            set { _vpocLineColorOpacity = Math.Min(255, Math.Max(0, value)); }
        }

        /// <summary>
        /// Show or hide the VWAP line. Default: Tue
        /// </summary>
        private bool _showVWAPLine = true;
        /// <summary>
        /// Show VWAP line or not
        /// </summary>
        [Description("Show VWAP Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\rShow VWAP Line")]
        public bool ShowVWAPLine {
            // On by default. The VWAP line sits at the tick-rounded volume-weighted mean returned
            // by GetStandardDeviation.
            get { return _showVWAPLine; }
            set { _showVWAPLine = value; }
        }

        /// <summary>
        /// VWAP line
        /// </summary>
        private System.Drawing.Pen _VWAPLine = new Pen(System.Drawing.Color.White, 2);
        /// <summary>
        /// VWAP line
        /// </summary>
        [Description("VWAP Line")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\r\rVWAP Line")]
        [XmlIgnore]
        public Pen VWAPLine {
            get { return _VWAPLine; }
            set {
                // Fresh pen built from the incoming color, width and dash style.
                _VWAPLine = new System.Drawing.Pen(value.Color, value.Width);
                _VWAPLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string VWAPLineSerialize {
            // Saved form of the VWAP pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_VWAPLine); }
            set { _VWAPLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        private int _vwapLineColorOpacity = 255;
        /// <summary>
        /// VWAP line color opacity
        /// </summary>
        [Description("VWAP color opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\rVWAP Line - Opacity")]
        public int VWAPLineColorOpacity {
            get { return _vwapLineColorOpacity; }
            set { _vwapLineColorOpacity = Math.Min(255, Math.Max(0, value)); }
        }


        /// <summary>
        /// Show or hide the SD line. Default: False
        /// </summary>
        private bool _showStdDevLine;
        /// <summary>
        /// Show STD Dev Bands line or not
        /// </summary>
        [Description("Standard Deviation Line")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\rShow SD Line")]
        public bool ShowStdDevLine {
            // One pen draws all six band lines at plus and minus one, two and three deviations
            // around the VWAP. The bands get no labels.
            get { return _showStdDevLine; }
            set { _showStdDevLine = value; }
        }

        /// <summary>
        /// Standard Deviation line
        /// </summary>
        private System.Drawing.Pen _stdDevLine = new Pen(System.Drawing.Color.Purple, 1) { DashStyle = DashStyle.Dash };

        /// <summary>
        /// Standard Deviation lines
        /// </summary>
        [Description("Standard Deviation Line")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\r\rSD Line")]
        [XmlIgnore()]
        public Pen StandatdDeviationLine {
            get { return _stdDevLine; }
            set {
                // Fresh pen built from the incoming color, width and dash style.
                _stdDevLine = new System.Drawing.Pen(value.Color, value.Width);
                _stdDevLine.DashStyle = value.DashStyle;
            }
        }

        [Browsable(false)]
        public string StandatdDeviationLineSerialize {
            // Saved form of the SD pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_stdDevLine); }
            set { _stdDevLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }

        private int _stdDevLineColorOpacity = 255;
        /// <summary>
        /// Standard Deviation line color opacity
        /// </summary>
        [Description("Standard Deviation color opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\rSD Line - Opacity")]
        public int StdDevLineColorOpacity {
            get { return _stdDevLineColorOpacity; }
            set { _stdDevLineColorOpacity = Math.Min(255, Math.Max(0, value)); }
        }


        /// <summary>
        /// Show or hide the Show/Hide toolbar button. Default: False
        /// </summary>
        private bool _displayShowHideToggle = false;
        /// <summary>
        /// Show the Show/Hide toolbar button or not
        /// </summary>
        [Description("DIsplay Show/Hide Toggle.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\rDisplay Show/Hide Toggle")]
        public bool DisplayShowHideToggle {
            // Read only in AttachTool, so the Show/Hide button appears or disappears only when the
            // indicator starts up.
            get { return _displayShowHideToggle; }
            set { _displayShowHideToggle = value; }
        }

        /// <summary>
        /// Selection line
        /// </summary>
        private System.Drawing.Pen _selectionLine = new Pen(System.Drawing.Color.Gray, 1);
        /// <summary>
        /// Selection line
        /// </summary>
        [Description("Selection line color and width")]
        [GridCategory("Parameters")]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [XmlIgnore()]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\rSelection Line")]
        public Pen SelectionLine {
            // Pen for the selection preview, the profile box, and the outlines of the price
            // labels. Its width also insets box edges in Plot and pads label heights in DrawBoard
            // and ShowArrow.
            get { return _selectionLine; }
            set {
                _selectionLine = new System.Drawing.Pen(value.Color, value.Width);
                _selectionLine.DashStyle = value.DashStyle;
            }
        }
        [Browsable(false)]
        public string SelectionLineSerialize {
            // Saved form of the selection pen.
            get { return NinjaTrader.Gui.Design.SerializablePen.ToXml(_selectionLine); }
            set { _selectionLine = NinjaTrader.Gui.Design.SerializablePen.FromXml(value); }
        }


        /// <summary>
        /// Off by default. While it is false, ShowArrow returns without drawing any label.
        /// </summary>
        private bool _showArrowLabels;

        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("Show arrow labels")]
        [Description("Shows or hide arrow lables on side of VPA indicator.")]
        public bool ShowArrowLabels {
            get { return _showArrowLabels; }
            set { _showArrowLabels = value; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Copies settings onto the clone through the public setters. Pens are therefore rebuilt by
        /// each setter and opacities are clamped again.
        /// </summary>
        public override object Clone() {
            TORDETORVolumeProfile c = (TORDETORVolumeProfile)base.Clone();

            // The clone receives the same list object, so profiles added or closed through either
            // instance are seen by both.
            c.VolumeProfileDataCollection = this._volumeProfileCharts;
            c.VolumeAreaPercent = this._volumeAreaPercent;
            c.VolumeProfileWidth = this._volumeProfileWidth;
            c.VolumeProfileColor = this._volumeProfileColor;
            c.VolumeProfileColorOpacity = this._volumeProfileColorOpacity;
            c.ProfileBarHeight = this._profileBarHeight;
            c.VolumeAreaColor = this._volumeAreaColor;
            // Goes through the UpperValueLine setter, so the clone gets its own Pen with the same
            // color, width and dash style.
            c.UpperValueLine = this._UpperValueLine;
            c.UpperValueLineOpacity = this._upperValueLineOpacity;
            c.ShowUpperValueLine = this._showUpperValueLine;
            c.LowerValueLine = this._LowerValueLine;
            c.LowerValueLineOpacity = this._lowerValueLineOpacity;
            c.ShowLowerValueLine = this._showLowerValueLine;
            c.VWAPLine = this.VWAPLine;
            c.VWAPLineColorOpacity = this._vwapLineColorOpacity;
            c.ShowVWAPLine = this._showVWAPLine;
            c.VPOCLine = this._VPOCLine;
            c.VPOCLineColorOpacity = this._vpocLineColorOpacity;
            c.ShowVPOCLine = this._showVPOCLine;
            c.SelectionLine = this._selectionLine;
            // Both toolbar buttons are shared by reference, not recreated, so the clone refers to
            // the same toolbar items as the original.
            c.VolumeProfileButton = this._volumeProfileButton;
            c.VPShowHideButton = this._vPShowHideButton;
            c.LiveAlignment = _livealignment;
            c.VPOCColor = _VPOCColor;
            c.ShowVPOC = _showVPOC;


            return c;
        }

        /// <summary>
        /// Initialize the settings of indicator.
        /// </summary>
        protected override void Initialize() {
            // OnStartUp counts instances by comparing indicator names with this exact string,
            // including the leading space. Changing one without the other breaks the count.
            this.Name = " TORDETOR/VPA";
            DisplayInDataBox = false;
            // Set to false, but OnBarUpdate is empty, so this has no effect on the drawing, which
            // happens entirely in Plot.
            CalculateOnBarClose = false;
            PlotsConfigurable = false;
            PaintPriceMarkers = false;
            // Draws on the price panel, which is required because Plot and DrawVolume map prices
            // to pixels with GetYByValue against the chart's Bars.
            Overlay = true;
            // Set here, and set again in OnStartUp once the companion indicator has been found.
            ZOrder = GetZorder();
        }

        /// <summary>
        /// OnBarUpdate is fired when each bar is changed.
        /// </summary>
        protected override void OnBarUpdate() {
        }
        /// <summary>
        /// Counts the VPA instances on the chart and attaches the tool buttons.
        /// </summary>
        protected override void OnStartUp() {
            // Counts every indicator on the chart carrying this indicator's name, including this
            // instance. AttachTool uses the count to decide whether a second toolbar slot may be
            // claimed.
            for (int i = 0; i < this.ChartControl.Indicators.Length; i++) {
                if (this.ChartControl.Indicators[i].Name == " TORDETOR/VPA") {
                    // The counter is a field that starts at 0 and is only ever incremented here.
                    vPAInstanceCount = vPAInstanceCount + 1;
                }
                // The drawing features depend on this flag: Plot returns immediately when it stays
                // false.
                if (ChartControl.Indicators[i].Name == " TORDETOR/Ninja") {
                    isNinjaAdded = true;
                }
            }
            // Toolbar buttons and chart mouse handlers are attached only when the companion
            // indicator is present. Otherwise a warning is logged and no profile can be drawn.
            if (isNinjaAdded) {
                AttachTool();
                ZOrder = GetZorder();
            } else {
                Log("On VPA start up ninja not found", Cbi.LogLevel.Warning);
            }
        }

        /// <summary>
        /// OnTerminate is fired when this Indicator is removed from chart.
        /// </summary>
        protected override void OnTermination() {
            // Removes this instance's toolbar button, mouse handlers and per-profile controls so
            // they do not outlive the indicator.
            RemoveToolAndCleanUp();

        }

        /// <summary>
        /// Drawing all volume profile based on each _volumeProfileWidth
        /// </summary>
        public override void Plot(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, double min, double max) {
            // Without the companion indicator nothing is painted, including profiles already in
            // the shared list.
            if (!isNinjaAdded)
                return;

            // Guards the chart and instrument lookups that every later step needs.
            if (ChartControl == null || Bars.Instrument == null)
                return;

            try {
                #region Priece Calcultation

                // Preview while the second click is pending: _X1 holds the first click and _X2
                // follows the mouse through chartPanel_MouseMove.
                if (this._isDraw && this._isClicked) {
                    int fromIndex = 0;
                    int toIndex = 0;
                    // Puts the range in left-to-right order whichever way the user dragged. For
                    // example, clicks at x = 400 and then x = 150 give fromIndex from 150 and
                    // toIndex from 400.
                    if (_X2 > _X1) {
                        fromIndex = GetBarIndex(_X1);
                        toIndex = GetBarIndex(_X2);
                    } else {
                        fromIndex = GetBarIndex(_X2);
                        toIndex = GetBarIndex(_X1);
                    }
                    // A click right of the last bar is clamped, so the selection ends at the most
                    // recent bar.
                    if (toIndex > CurrentBar) {
                        toIndex = CurrentBar;
                    }
                    double highestPrice = GetHigh(fromIndex, toIndex);
                    double lowestPrice = GetLow(fromIndex, toIndex);

                    // The box is inset by the selection pen width on both sides, and its top and
                    // bottom come from the highest high and lowest low across the range.
                    int startX = ChartControl.GetXByBarIdx(Bars, fromIndex) + (int)SelectionLine.Width;
                    int startY = ChartControl.GetYByValue(Bars, highestPrice);
                    int endX = ChartControl.GetXByBarIdx(Bars, toIndex) - (int)SelectionLine.Width;
                    int endY = ChartControl.GetYByValue(Bars, lowestPrice);
                    this.DrawSelection(graphics, startX, endX, startY, endY, highestPrice, lowestPrice);
                }

                if (_volumeProfileCharts.Count > 0) {
                    foreach (TORDETORVolumeProfileChart volumeProfileChart in _volumeProfileCharts) {
                        if (_isShowVPA) {
                            // The per-profile try means a failure in one profile skips only that
                            // profile; the loop moves on to the next one.
                            try {
                                int fromIndex = volumeProfileChart.FromIndex;
                                // A dynamic profile always ends at CurrentBar, so each new bar
                                // joins the profile on the next repaint whatever ToIndex holds.
                                int toIndex = volumeProfileChart.IsDynamic == true ? CurrentBar : volumeProfileChart.ToIndex;

                                // Overlap test with the painted bars. For example, with bars 100
                                // to 200 painted, a range of 50 to 99 fails because toIndex is
                                // below 100, and its buttons are hidden instead.
                                if (toIndex >= ChartControl.FirstBarPainted && fromIndex <= ChartControl.LastBarPainted) {
                                    double highestPrice = GetHigh(fromIndex, toIndex);
                                    double lowestPrice = GetLow(fromIndex, toIndex);
                                    // Half a bar width is added at each end so the box covers the
                                    // full bodies of the first and last bars.
                                    int offset = ChartControl.BarWidth / 2;
                                    int startX = ChartControl.GetXByBarIdx(Bars, fromIndex) + (int)SelectionLine.Width - offset;
                                    int startY = ChartControl.GetYByValue(Bars, highestPrice);
                                    int endX = ChartControl.GetXByBarIdx(Bars, toIndex) - (int)SelectionLine.Width + offset;
                                    int endY = ChartControl.GetYByValue(Bars, lowestPrice);

                                    // Buttons are added to the panel the first time their profile
                                    // is in view. The Contains check keeps them from being added,
                                    // and their handlers attached, a second time, which would run
                                    // each click twice.
                                    if (!ChartControl.ChartPanel.Controls.Contains(volumeProfileChart.CloseButton)) {
                                        ChartControl.ChartPanel.Controls.Add(volumeProfileChart.CloseButton);
                                        volumeProfileChart.CloseButton.Click += ctlCloseButton_MouseClick;
                                    }

                                    // Same one-time attach for the left drag handle, whose MouseUp
                                    // changes the profile's FromIndex.
                                    if (!ChartControl.ChartPanel.Controls.Contains(volumeProfileChart.LeftDragButton)) {
                                        ChartControl.ChartPanel.Controls.Add(volumeProfileChart.LeftDragButton);
                                        volumeProfileChart.LeftDragButton.MouseUp += leftButton_MouseUp;
                                    }
                                    // Same one-time attach for the right drag handle, whose
                                    // MouseUp changes ToIndex and IsDynamic.
                                    if (!ChartControl.ChartPanel.Controls.Contains(volumeProfileChart.RightDragButton)) {
                                        ChartControl.ChartPanel.Controls.Add(volumeProfileChart.RightDragButton);
                                        volumeProfileChart.RightDragButton.MouseUp += rightButton_MouseUp;
                                    }
                                    // In live margin mode the dynamic profile's right edge becomes
                                    // the full plot width.
                                    if (volumeProfileChart.IsDynamic && _livealignment != LiveAlignment.None) {
                                        endX = bounds.Width;
                                    }

                                    volumeProfileChart.CloseButton.Visible = _isShowVPA;

                                    // The 16-px close button sits 15 px left of the box's right
                                    // edge, on the top edge.
                                    volumeProfileChart.CloseButton.Location = new System.Drawing.Point(endX - 15, startY);

                                    // Drag handles take the axis color on each repaint, so they
                                    // follow chart color changes.
                                    volumeProfileChart.LeftDragButton.BackColor = ChartControl.AxisColor;
                                    volumeProfileChart.LeftDragButton.Visible = _isShowVPA;
                                    volumeProfileChart.RightDragButton.BackColor = ChartControl.AxisColor;
                                    volumeProfileChart.RightDragButton.Visible = _isShowVPA;

                                    if (volumeProfileChart.IsDynamic && _livealignment != LiveAlignment.None) {
                                        // The 6-px handles are centered vertically (minus 3, half
                                        // their size). In live margin mode the left handle is
                                        // pinned at x = 2, next to the board's left edge at 4.
                                        volumeProfileChart.LeftDragButton.Location = new System.Drawing.Point(2, startY + (endY - startY) / 2 - 3);
                                    } else {
                                        volumeProfileChart.LeftDragButton.Location = new System.Drawing.Point(startX - 3, startY + (endY - startY) / 2 - 3);
                                    }
                                    // The right handle always sits at endX, which is the plot
                                    // width for a live-margin profile.
                                    volumeProfileChart.RightDragButton.Location = new System.Drawing.Point(endX - 3, startY + (endY - startY) / 2 - 3);

                                    //Draw square box which contains volume profile area
                                    if (volumeProfileChart.IsDynamic && _livealignment != LiveAlignment.None) {
                                        // Live margin profiles start their board at x = 4 instead
                                        // of the first bar's x.
                                        DrawBoard(graphics, 4, endX, startY, endY, highestPrice, lowestPrice);
                                    } else {
                                        DrawBoard(graphics, startX, endX, startY, endY, highestPrice, lowestPrice);
                                    }

                                    //Draw volume profiles
                                    if (_volumeProfileCharts.Count > 0) {
                                        // DrawVolume grows bars from point1.X toward point2.X, so
                                        // for right-to-left layouts the two corners are passed in
                                        // swapped order.
                                        if (volumeProfileChart.IsDynamic && _livealignment != LiveAlignment.None) {
                                            if (_livealignment == LiveAlignment.LeftToRight)
                                                DrawVolume(graphics, fromIndex, toIndex, new System.Drawing.Point(4, startY), new System.Drawing.Point(endX, endY), volumeProfileChart.IsDynamic);
                                            else
                                                DrawVolume(graphics, fromIndex, toIndex, new System.Drawing.Point(endX, endY), new System.Drawing.Point(4, startY), volumeProfileChart.IsDynamic);

                                        } else {
                                            // Fixed profiles use Alignment in the same way:
                                            // LeftToRight anchors at startX, otherwise at endX.
                                            if (_alignment == Alignment.LeftToRight)
                                                DrawVolume(graphics, fromIndex, toIndex, new System.Drawing.Point(startX, startY), new System.Drawing.Point(endX, endY), volumeProfileChart.IsDynamic);
                                            else
                                                DrawVolume(graphics, fromIndex, toIndex, new System.Drawing.Point(endX, endY), new System.Drawing.Point(startX, startY), volumeProfileChart.IsDynamic);
                                        }
                                    }
                                } else {
                                    // Profiles out of view hide their buttons, which are child
                                    // controls and would otherwise stay on screen.
                                    volumeProfileChart.CloseButton.Visible = false;
                                    volumeProfileChart.LeftDragButton.Visible = false;
                                    volumeProfileChart.RightDragButton.Visible = false;
                                }
                            } catch (Exception exc) {
                            }
                        } else {
                            // While the Show/Hide toggle is off, every profile's buttons are
                            // hidden and nothing is drawn, but the profiles remain in the list.
                            volumeProfileChart.CloseButton.Visible = false;
                            volumeProfileChart.LeftDragButton.Visible = false;
                            volumeProfileChart.RightDragButton.Visible = false;
                        }
                    }
                }
                #endregion
                return;
            } catch (Exception exc) {
            }
        }

        /// <summary>
        /// Ends a drag of the right handle. The handle's Tag holds the GUID that links it back to
        /// its profile.
        /// </summary>
        private void rightButton_MouseUp(object sender, MouseEventArgs e) {
            System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;

            TORDETORVolumeProfileChart volumeProfileChartData = _volumeProfileCharts.Find(v => v.GUID.Equals(button.Tag));

            if (ChartControl != null) {
                // e.X is relative to the button that raised the event, so adding the button's x
                // gives a panel x. For example, a button at x = 500 released 40 px to the right
                // gives 540.
                int toBarIndex = GetBarIndex(button.Location.X + e.X);
                if (toBarIndex > CurrentBar)
                    toBarIndex = CurrentBar;
                // A drop left of the start is ignored and the end stays put. The refresh still
                // runs, and Plot moves the handle back to the profile's edge.
                if (toBarIndex >= volumeProfileChartData.FromIndex) {
                    volumeProfileChartData.ToIndex = toBarIndex;
                    // Dropping on the last bar makes the profile dynamic so it follows new bars.
                    // Dropping anywhere earlier freezes it at that bar.
                    if (volumeProfileChartData.ToIndex == CurrentBar) {
                        volumeProfileChartData.IsDynamic = true;
                    } else {
                        volumeProfileChartData.IsDynamic = false;
                    }
                }
                ChartControl.Refresh();
            }
        }

        /// <summary>
        /// Ends a drag of the left handle. It changes only FromIndex and leaves IsDynamic as it
        /// was.
        /// </summary>
        private void leftButton_MouseUp(object sender, MouseEventArgs e) {
            System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;

            TORDETORVolumeProfileChart volumeProfileData = _volumeProfileCharts.Find(v => v.GUID.Equals(button.Tag));

            if (ChartControl != null) {
                System.Drawing.Point location = button.Location;
                int fromBarIndex = GetBarIndex(location.X + e.X);
                // A drop right of the profile's end is ignored, so FromIndex never passes ToIndex.
                if (volumeProfileData.ToIndex >= fromBarIndex) {
                    volumeProfileData.FromIndex = fromBarIndex;
                }

                ChartControl.Refresh();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Get zorder bases on BehindBar value
        /// </summary>
        /// <returns></returns>
        private int GetZorder() {
            // A higher ZOrder paints after the bars and so on top of them; 50 keeps the profile
            // underneath.
            if (!BehindBars) //move the volume profile in front of the bars
                return 10000;
            return 50;
        }

        /// <summary>
        /// Finding the bar index based on x
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private int GetBarIndex(int x) {
            // Maps a panel x to the nearest bar, using the first painted bar's x as the origin and
            // BarSpace as the pixel step.
            int startIndex = ChartControl.FirstBarPainted;
            int xx = ChartControl.GetXByBarIdx(Bars, startIndex);
            int sp = ChartControl.BarSpace;
            // Adding half a bar space before integer division rounds to the nearest bar. With bar
            // 100 at x = 300 and space 10, x = 314 gives (314 + 5 - 300) / 10 = 1, so bar 101. x =
            // 316 gives 2, so bar 102. C# division truncates toward zero, so x = 290 gives -5 / 10
            // = 0, which is bar 100.
            int barIndex = (x + sp / 2 - xx) / sp + startIndex;

            return barIndex;
        }

        /// <summary>
        /// Find the POC of the VolumeProfile
        /// </summary>
        /// <param name="volumeProfile"></param>
        /// <returns></returns>
        private int GetPointOfControl(Dictionary<long, long> volumeProfile) {
            // Returns the position of the level with the most volume in the dictionary's
            // enumeration. DrawVolume filled the dictionary from the lowest price upward, and all
            // index arithmetic relies on position following price order. An empty profile gives 0.
            int maxPOCIndex = 0;

            for (int i = 0; i < volumeProfile.Count; i++) {
                // ElementAt walks the dictionary from the start on each call, so this loop costs
                // time proportional to the square of the number of levels.
                if (volumeProfile.ElementAt(i).Value >= volumeProfile.ElementAt(maxPOCIndex).Value) {
                    if (volumeProfile.ElementAt(i).Value == volumeProfile.ElementAt(maxPOCIndex).Value) {
                        // Ties go to the level nearer the middle position. For example, with 10
                        // levels (middle 5) and equal peaks at 2 and 6, index 6 wins because |6 -
                        // 5| < |2 - 5|.
                        maxPOCIndex = (Math.Abs(i - volumeProfile.Count / 2) <
                                        Math.Abs(maxPOCIndex - volumeProfile.Count / 2))
                            ? i
                            : maxPOCIndex;
                    } else {
                        maxPOCIndex = i;
                    }
                }
            }
            return maxPOCIndex;
        }
        /// <summary>
        /// Standard Deviation calculation
        /// </summary>
        /// <param name="volumeProfile"></param>
        /// <param name="stdDev"></param>
        /// <returns></returns>
        private double GetStandardDeviation(Dictionary<long, long> volumeProfile, out double stdDev) {
            // Returns the volume-weighted mean price rounded to the tick, and puts a
            // volume-weighted standard deviation into stdDev. DrawVolume uses these as the VWAP
            // and band width.
            double mean = 0.0,
                sumPower = 0.0;
            long sum = volumeProfile.Values.Sum();
            double sumTimePrice = 0;
            // stdDev stays 0 when there is only one price level.
            stdDev = 0;
            foreach (KeyValuePair<long, long> point in volumeProfile) {
                // Dividing the key by MULTIPLR turns it back into a price; MULTIPLR is a double,
                // so the division is not integer division.
                sumTimePrice += (point.Key / MULTIPLR) * point.Value;
            }

            // If every level has zero volume, this is 0.0 divided by 0 in floating point, which
            // gives NaN.
            mean = sumTimePrice / sum;

            double modulo = mean % TickSize;

            // Rounds the mean to the nearest tick. With TickSize 0.25, a mean of 100.30 has
            // remainder 0.05 and becomes 100.25. A mean of 100.40 has remainder 0.15 and becomes
            // 100.40 - 0.15 + 0.25 = 100.50.
            if (modulo < TickSize / 2) {
                mean = mean - modulo;
            } else {
                mean = mean - modulo + TickSize;
            }

            foreach (KeyValuePair<long, long> point in volumeProfile) {
                double xData = point.Key / MULTIPLR;
                // Squared distances are taken from the rounded mean, not the raw one, each
                // weighted by its level's volume.
                sumPower += point.Value * ((xData - mean) * (xData - mean));
            }

            // Scales by N / (N - 1), where N is the number of price levels, not the volume. For
            // example, levels 100 and 101 with volume 1 each and tick 1 give a mean of 100.5,
            // rounded to 101, sumPower 1, and stdDev √(2 × 1 / (2 × 1)) = 1.
            if (volumeProfile.Count > 1)
                stdDev = Math.Sqrt(volumeProfile.Count * sumPower / (sum * (volumeProfile.Count - 1)));

            return mean;
        }

        /// <summary>
        /// Get the highest high from bar index x to bar index y
        /// </summary>
        /// <param name="barIndex1"></param>
        /// <param name="barIndex2"></param>
        /// <returns></returns>
        private double GetHigh(int barIndex1, int barIndex2) {
            // Inclusive range. Seeding with the first bar's high means a reversed range (second
            // index below the first) returns just that bar's high.
            double maxHigh = Bars.GetHigh(barIndex1);
            for (int i = barIndex1; i <= barIndex2; i++) {
                double high = Bars.GetHigh(i);
                if (high > maxHigh) {
                    maxHigh = high;
                }
            }
            return maxHigh;
        }

        /// <summary>
        /// Get the lowest low from bar index x to bar index y
        /// </summary>
        /// <param name="barIndex1"></param>
        /// <param name="barIndex2"></param>
        /// <returns></returns>
        private double GetLow(int barIndex1, int barIndex2) {
            // Mirror of GetHigh for lows, with the same inclusive range and the same
            // reversed-range behavior.
            double minLow = Bars.GetLow(barIndex1);
            for (int i = barIndex1; i <= barIndex2; i++) {
                double low = Bars.GetLow(i);
                if (low < minLow) {
                    minLow = low;
                }
            }
            return minLow;
        }

        /// <summary>
        /// Draw selection box
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="startX"></param>
        /// <param name="endX"></param>
        /// <param name="startY"></param>
        /// <param name="endY"></param>
        /// <param name="highPrice"></param>
        /// <param name="lowPrice"></param>
        private void DrawSelection(Graphics graphics, int startX, int endX, int startY, int endY, double highPrice,
                                    double lowPrice) {
            // Draws the dashed-out selection preview: the box outline with a tab at the top and
            // bottom edge holding the high and low prices, plus a faint blue fill.
            int fontHeight = ChartControl.Font.Height;

            SizeF sizhighPrice = graphics.MeasureString(highPrice.ToString(), ChartControl.Font);
            int highPriceTextWidth = (int)sizhighPrice.Width;

            SizeF sizelowPrice = graphics.MeasureString(lowPrice.ToString(), ChartControl.Font);
            int lowPriceTextWidth = (int)sizelowPrice.Width;

            // Labels are centered on the box width. For example, startX 100, endX 300, text 40 px
            // and font 14 px give tab x values 173, 180, 220 and 227.
            int bandWidth = endX - startX;

            System.Collections.Generic.List<System.Drawing.Point> highPriceBorder = new List<System.Drawing.Point>();
            // The tab's outer points are half a font height beyond the text on each side, which
            // gives the slanted ends.
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2 - fontHeight / 2,
                                                         startY));
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2,
                                                         startY - fontHeight / 2));
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2,
                                                         startY - fontHeight / 2));
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2 + fontHeight / 2,
                                                         startY));

            // The lower half of the high-price tab, drawn later as a separate line so the label is
            // framed by a six-sided outline across the top edge.
            System.Collections.Generic.List<System.Drawing.Point> highPriceRightArrow = new List<System.Drawing.Point>();
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2 + fontHeight / 2,
                                                         startY));
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2,
                                                         startY + fontHeight / 2));
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2,
                                                            startY + fontHeight / 2));
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2 - fontHeight / 2,
                                                         startY));

            // Listed from right to left because the outer polygon runs clockwise: this bottom tab
            // is traversed while going from the bottom-right corner toward the bottom-left.
            System.Collections.Generic.List<System.Drawing.Point> lowPriceBottomArrow = new List<System.Drawing.Point>();
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2 + fontHeight / 2,
                                                        endY));
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2,
                                                        endY + fontHeight / 2));
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2,
                                                           endY + fontHeight / 2));
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2 - fontHeight / 2,
                                                        endY));

            // The upper half of the low-price frame, which lies inside the box and is drawn as a
            // separate open line.
            System.Collections.Generic.List<System.Drawing.Point> lowPriceBorder = new List<System.Drawing.Point>();
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2 - fontHeight / 2,
                                                         endY));
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2,
                                                         endY - fontHeight / 2));
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2,
                                                         endY - fontHeight / 2));
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2 + fontHeight / 2,
                                                         endY));
            // Point order makes one outline: top-left, the top tab, top-right, bottom-right, the
            // bottom tab, then bottom-left.
            System.Collections.Generic.List<System.Drawing.Point> hightText = new List<System.Drawing.Point>();
            hightText.Add(new System.Drawing.Point(startX, startY));
            hightText.AddRange(highPriceBorder);
            hightText.Add(new System.Drawing.Point(endX, startY));
            hightText.Add(new System.Drawing.Point(endX, endY));
            hightText.AddRange(lowPriceBottomArrow);
            hightText.Add(new System.Drawing.Point(startX, endY));
            graphics.DrawPolygon(this.SelectionLine, hightText.ToArray());
            // Alpha 20 keeps the fill faint so the bars stay visible through the preview.
            graphics.FillPolygon(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(20, System.Drawing.Color.Blue)), hightText.ToArray());


            graphics.DrawLines(this.SelectionLine, highPriceRightArrow.ToArray());
            graphics.DrawLines(this.SelectionLine, lowPriceBorder.ToArray());

            // Text starts at the tab's left inner corner and half a font height above the edge, so
            // it is centered on the edge line.
            graphics.DrawString(highPrice.ToString(), ChartControl.Font, new System.Drawing.SolidBrush(ChartControl.AxisColor),
                                new PointF(startX + bandWidth / 2 - highPriceTextWidth / 2, startY - fontHeight / 2));
            graphics.DrawString(lowPrice.ToString(), ChartControl.Font, new System.Drawing.SolidBrush(ChartControl.AxisColor),
                                 new PointF(startX + bandWidth / 2 - lowPriceTextWidth / 2, endY - fontHeight / 2));
        }

        /// <summary>
        /// Draw volume profile board
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="startX"></param>
        /// <param name="endX"></param>
        /// <param name="startY"></param>
        /// <param name="endY"></param>
        /// <param name="highPrice"></param>
        /// <param name="lowPrice"></param>
        private void DrawBoard(Graphics graphics, int startX, int endX, int startY, int endY, double highPrice,
                                double lowPrice) {
            // Same outline as DrawSelection but without the fill. The font height here also
            // includes the selection pen width, which widens the label tabs slightly.
            int fontHeight = ChartControl.Font.Height + (int)SelectionLine.Width;

            SizeF sizhighPrice = graphics.MeasureString(highPrice.ToString(), ChartControl.Font);
            int highPriceTextWidth = (int)sizhighPrice.Width;

            SizeF sizelowPrice = graphics.MeasureString(lowPrice.ToString(), ChartControl.Font);
            int lowPriceTextWidth = (int)sizelowPrice.Width;

            int bandWidth = endX - startX;

            System.Collections.Generic.List<System.Drawing.Point> highPriceBorder = new List<System.Drawing.Point>();
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2 - fontHeight / 2,
                                                           startY));
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2,
                                                           startY - fontHeight / 2));
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2,
                                                           startY - fontHeight / 2));
            highPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2 + fontHeight / 2,
                                                           startY));

            System.Collections.Generic.List<System.Drawing.Point> highPriceRightArrow = new List<System.Drawing.Point>();
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2 + fontHeight / 2,
                                                         startY));
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + highPriceTextWidth / 2,
                                                         startY + fontHeight / 2));
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2,
                                                            startY + fontHeight / 2));
            highPriceRightArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - highPriceTextWidth / 2 - fontHeight / 2,
                                                         startY));

            System.Collections.Generic.List<System.Drawing.Point> lowPriceBottomArrow = new List<System.Drawing.Point>();
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2 + fontHeight / 2,
                                                        endY));
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2,
                                                        endY + fontHeight / 2));
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2,
                                                           endY + fontHeight / 2));
            lowPriceBottomArrow.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2 - fontHeight / 2,
                                                        endY));

            System.Collections.Generic.List<System.Drawing.Point> lowPriceBorder = new List<System.Drawing.Point>();
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2 - fontHeight / 2,
                                                         endY));
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 - lowPriceTextWidth / 2,
                                                         endY - fontHeight / 2));
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2,
                                                         endY - fontHeight / 2));
            lowPriceBorder.Add(new System.Drawing.Point(startX + bandWidth / 2 + lowPriceTextWidth / 2 + fontHeight / 2,
                                                         endY));

            System.Collections.Generic.List<System.Drawing.Point> hightText = new List<System.Drawing.Point>();
            hightText.Add(new System.Drawing.Point(startX, startY));
            hightText.AddRange(highPriceBorder);
            hightText.Add(new System.Drawing.Point(endX, startY));
            hightText.Add(new System.Drawing.Point(endX, endY));
            hightText.AddRange(lowPriceBottomArrow);
            hightText.Add(new System.Drawing.Point(startX, endY));
            // Only the outline is drawn, so the volume bars drawn afterward stay unshaded.
            graphics.DrawPolygon(this.SelectionLine, hightText.ToArray());


            graphics.DrawLines(this.SelectionLine, highPriceRightArrow.ToArray());
            graphics.DrawLines(this.SelectionLine, lowPriceBorder.ToArray());

            System.Drawing.SolidBrush axisBrush = new System.Drawing.SolidBrush(ChartControl.AxisColor);
            graphics.DrawString(highPrice.ToString(), ChartControl.Font, axisBrush,
                                new PointF(startX + bandWidth / 2 - highPriceTextWidth / 2, startY - fontHeight / 2));
            graphics.DrawString(lowPrice.ToString(), ChartControl.Font, axisBrush,
                                 new PointF(startX + bandWidth / 2 - lowPriceTextWidth / 2, endY - fontHeight / 2));
            // The label brush is disposed once both prices are written.
            axisBrush.Dispose();
        }

        /// <summary>
        /// Show volume profiles
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="fromIndex"></param>
        /// <param name="toIndex"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        private void DrawVolume(System.Drawing.Graphics graphics, int fromIndex, int toIndex, System.Drawing.Point point1,
                                System.Drawing.Point point2, bool dynamic) {
            //Starting and ending price and find the step
            double startingPrice = GetHigh(fromIndex, toIndex);
            // The profile covers every tick from the range's lowest low up to its highest high.
            double endingPrice = GetLow(fromIndex, toIndex);
            double price = endingPrice;

            Dictionary<long, long> volumeProfile = new Dictionary<long, long>();

            // The do-while adds at least one level, even when the high equals the low. For
            // example, low 100.00, high 100.75 and tick 0.25 give four levels.
            do {
                // Prices become integer keys so levels can be matched exactly. Convert.ToInt64
                // rounds to nearest, so 100.25 gives 10025000000 even if the double sits slightly
                // below.
                long pr = Convert.ToInt64(price * MULTIPLR);
                volumeProfile.Add(pr, 0);
                price += TickSize;
            }
            while (price <= startingPrice);




            #region calculate volume

            // If the chart's bars are not this custom type, the cast yields null and every level
            // keeps zero volume. The POC is then index 0, both expansion loops are skipped, no
            // bars are drawn, and GetStandardDeviation receives a zero total.
            var barsType = Bars.BarsType as TORDETORBarsType;

            if (barsType != null && barsType.TORDETORLogicObject.Candles.Count > 0) {
                for (int i = fromIndex; i <= toIndex; i++) {
                    // Bar indexes are used directly as candle positions, with a bounds check
                    // against the candle count.
                    if ((i < barsType.TORDETORLogicObject.Candles.Count)) {
                        foreach (TORDETORCandleRow candleRow in barsType.TORDETORLogicObject.Candles[i].CandleRows) {
                            // Only rows inside the price range whose Key already exists are
                            // counted, so row keys must use the same price × MULTIPLR scale. Each
                            // row adds its bid plus ask volume.
                            if ((candleRow.PriceScale >= endingPrice) && (candleRow.PriceScale <= startingPrice))
                                if (volumeProfile.ContainsKey(candleRow.Key))
                                    volumeProfile[candleRow.Key] += (candleRow.BidVolume + candleRow.AskVolume);
                        }
                    }
                }
            }

            #endregion

            #region prepare POC
            // The value area and the cluster both grow outward from the POC position.
            int pocIndex = GetPointOfControl(volumeProfile);
            int valueAreaHighIndex = pocIndex;
            int valueAreaLowIndex = pocIndex;
            int clusterHighIndex = pocIndex;
            int clusterLowIndex = pocIndex;
            // Each step looks at two levels on each side. It falls back to one level at a time
            // when taking two would overshoot the target.
            int levelsPerStep = 2;

            long totalVolume = volumeProfile.Values.Sum();
            // Integer math truncates: a total of 125 at 70 percent gives 8750 / 100 = 87.
            long valueAreaVolume = totalVolume * VolumeAreaPercent / 100;
            long areaVolume = volumeProfile.ElementAt(pocIndex).Value;
            long clusterVolume = totalVolume * VolumeClusterPercent / 100;

            // Each pass adds whichever side has more volume; ties go downward because going up
            // needs strictly more. For volumes [5,10,30,50,20,8,2] and target 87, the area starts
            // at 50. Two down gives 90, which overshoots, so the step becomes one. Adding 30 below
            // gives 80, then 20 above gives 100. The value area is positions 2 to 4.
            while (areaVolume < valueAreaVolume) {
                int countThreshold = 0;
                long increaseVolume = 0;
                long decreaseVolume = 0;
                while (countThreshold < levelsPerStep) {
                    countThreshold++;
                    increaseVolume += valueAreaHighIndex + countThreshold < volumeProfile.Count
                                    ? volumeProfile.ElementAt(valueAreaHighIndex + countThreshold).Value
                                    : 0;
                    decreaseVolume += valueAreaLowIndex - countThreshold < 0
                                    ? 0
                                    : volumeProfile.ElementAt(valueAreaLowIndex - countThreshold).Value;
                }
                // When both neighbors are empty, the edge jumps over empty levels without adding
                // volume: upward if there is room, otherwise downward.
                if ((increaseVolume <= 0) && (decreaseVolume <= 0)) {
                    if (valueAreaHighIndex + countThreshold < volumeProfile.Count)
                        valueAreaHighIndex += countThreshold;
                    else
                        valueAreaLowIndex -= countThreshold;
                } else if (increaseVolume > decreaseVolume) {
                    // The step drops to one level and the pass is repeated. Once lowered, it stays
                    // at one for the rest of this loop.
                    if (areaVolume + increaseVolume > valueAreaVolume && levelsPerStep != 1) {
                        levelsPerStep = 1;
                        continue;
                    }
                    // If fewer levels remain above than were summed, the edge still moves by only
                    // one, but the summed volume is added in full.
                    valueAreaHighIndex += (valueAreaHighIndex + countThreshold < volumeProfile.Count)
                                    ? countThreshold
                                    : 1;
                    areaVolume += increaseVolume;
                } else {
                    if (areaVolume + decreaseVolume > valueAreaVolume && levelsPerStep != 1) {
                        levelsPerStep = 1;
                        continue;
                    }
                    valueAreaLowIndex -= (valueAreaLowIndex - countThreshold >= 0) ? countThreshold : 1;

                    areaVolume += decreaseVolume;
                }
                // Stops once the top edge cannot move and the bottom has gone past 0, treating the
                // whole profile as the value area.
                if (valueAreaHighIndex + countThreshold >= volumeProfile.Count && valueAreaLowIndex < 0) {
                    valueAreaHighIndex = volumeProfile.Count - 1;
                    valueAreaLowIndex = 0;
                    break;
                }
            }
            // Resets for the cluster pass, which repeats the same algorithm toward clusterVolume.
            // With the example above, the target is 125 × 30 / 100 = 37, already met by the POC's
            // 50, so the cluster is the POC level alone.
            areaVolume = volumeProfile.ElementAt(pocIndex).Value;
            levelsPerStep = 2;
            while (areaVolume < clusterVolume) {
                int countThreshold = 0;
                long increaseVolume = 0;
                long decreaseVolume = 0;
                while (countThreshold < levelsPerStep) {
                    countThreshold++;
                    increaseVolume += clusterHighIndex + countThreshold < volumeProfile.Count
                                    ? volumeProfile.ElementAt(clusterHighIndex + countThreshold).Value
                                    : 0;
                    decreaseVolume += clusterLowIndex - countThreshold < 0
                                    ? 0
                                    : volumeProfile.ElementAt(clusterLowIndex - countThreshold).Value;
                }
                // Same empty-neighbor jump as in the value area loop.
                if ((increaseVolume <= 0) && (decreaseVolume <= 0)) {
                    if (clusterHighIndex + countThreshold < volumeProfile.Count)
                        clusterHighIndex += countThreshold;
                    else
                        clusterLowIndex -= countThreshold;
                } else if (increaseVolume > decreaseVolume) {
                    // Same overshoot rule as the value area, applied to the cluster target.
                    if (areaVolume + increaseVolume > clusterVolume && levelsPerStep != 1) {
                        levelsPerStep = 1;
                        continue;
                    }
                    clusterHighIndex += (clusterHighIndex + countThreshold < volumeProfile.Count) ? countThreshold : 1;
                    areaVolume += increaseVolume;
                } else {
                    if (areaVolume + decreaseVolume > clusterVolume && levelsPerStep != 1) {
                        levelsPerStep = 1;
                        continue;
                    }
                    clusterLowIndex -= (clusterLowIndex - countThreshold >= 0) ? countThreshold : 1;
                    areaVolume += decreaseVolume;
                }
                // Same stop condition as the value area: when the profile is used up, the cluster
                // covers every level.
                if (clusterHighIndex + countThreshold >= volumeProfile.Count && clusterLowIndex < 0) {
                    clusterHighIndex = volumeProfile.Count - 1;
                    clusterLowIndex = 0;
                    break;
                }
            }

            #endregion

            // Longest bar length after leaving room for the box outline on both sides.
            int width = this.VolumeProfileWidth - (int)SelectionLine.Width * 2;
            // There is always at least one level from the do-while, so Max has values to work on.
            // If that maximum is 0, every level is skipped below.
            double maxVolume = volumeProfile.Values.Max();

            #region Show or hide volume Profiles

            #region VolumeProfileChart
            double lastPrice = Bars.LastPrice;
            int priceYCordinate = ChartControl.GetYByValue(Bars, lastPrice); ;


            // Pixel height of one tick near the last price, on an axis where lower prices sit
            // lower on screen. For example, at 4 px per tick with ProfileBarHeight 6, bars are 4
            // px tall.
            int rectangleheight = ChartControl.GetYByValue(Bars, lastPrice - TickSize) - priceYCordinate;
            int rectangleHeight = rectangleheight > _profileBarHeight ? _profileBarHeight : rectangleheight;

            if (volumeProfile.Count > 0) {
                if (_showProfile) {
                    for (int i = 0; i < volumeProfile.Count; i++) {
                        long pVol = volumeProfile.ElementAt(i).Value;
                        double pLow = volumeProfile.ElementAt(i).Key / MULTIPLR;
                        // Levels with no volume get no bar, even inside the value area.
                        if (pVol > 0) {
                            int x = point1.X;
                            // Each bar is centered vertically on its price.
                            int y = ChartControl.GetYByValue(Bars, pLow) - rectangleHeight / 2;


                            double cw = pVol / maxVolume;
                            // Bars are scaled to the largest level and are at least 1 px long. For
                            // example, volume 30 against a maximum of 120 with width 98 gives
                            // 24.5; Convert.ToInt32 rounds half to even, so the bar is 24 px.
                            int vw = Math.Max(1, Convert.ToInt32(cw * width));
                            Rectangle rc = new System.Drawing.Rectangle();

                            // Left-to-right bars start at point1.X; right-to-left bars end there
                            // and extend leftward.
                            if (dynamic && _livealignment != LiveAlignment.None) {
                                if (_livealignment == LiveAlignment.LeftToRight) {
                                    rc = new System.Drawing.Rectangle(x, y, vw, rectangleHeight);
                                } else {
                                    rc = new System.Drawing.Rectangle(x - vw, y, vw, rectangleHeight);
                                }
                            } else {
                                if (_alignment == Alignment.LeftToRight) {
                                    rc = new System.Drawing.Rectangle(x, y, vw, rectangleHeight);
                                } else {
                                    rc = new System.Drawing.Rectangle(x - vw, y, vw, rectangleHeight);
                                }
                            }

                            // Only the RGB of fillColor reaches the screen, because the gradient
                            // below sets alpha to 70, 40 and 70 itself.
                            System.Drawing.Color baseCol = System.Drawing.Color.FromArgb(VolumeProfileColorOpacity, VolumeProfileColor);
                            System.Drawing.Color fillColor = baseCol;
                            // Color priority is POC, then cluster, then value area, then base. A
                            // level whose own feature is switched off takes the next enabled color
                            // in that order.
                            if (i == pocIndex) //POC
                            {

                                if (_showVPOC) {
                                    fillColor = this.VPOCColor;
                                } else {
                                    if (ShowCluster) {
                                        fillColor = VolumeClusterColor;
                                    } else {
                                        if (ShowValueArea) {
                                            fillColor = VolumeAreaColor;
                                        }
                                    }
                                }
                            } else if (i >= clusterLowIndex && i <= clusterHighIndex) {
                                if (ShowCluster) {
                                    fillColor = VolumeClusterColor;
                                } else {
                                    if (ShowValueArea) {
                                        fillColor = VolumeAreaColor;
                                    }
                                }
                            } else if (i >= valueAreaLowIndex && i <= valueAreaHighIndex) {
                                if (ShowValueArea) {
                                    fillColor = VolumeAreaColor;
                                }
                            }
                            // At 90 degrees the gradient runs vertically, so each bar is more
                            // opaque at its top and bottom edges (alpha 70) than at its middle
                            // (alpha 40).
                            LinearGradientBrush b = new LinearGradientBrush(rc, fillColor, fillColor, 90F);
                            ColorBlend cb = new ColorBlend(3);
                            cb.Positions = new float[] { 0F, 0.5F, 1F };
                            cb.Colors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(70, fillColor), System.Drawing.Color.FromArgb(40, fillColor), System.Drawing.Color.FromArgb(70, fillColor) };
                            b.InterpolationColors = cb;
                            b.GammaCorrection = false;
                            graphics.FillRectangle(b, rc);
                            b.Dispose();
                            // A thin outline at alpha 80 separates adjacent bars of the same
                            // color.
                            using (System.Drawing.Pen rcPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(80, fillColor)))
                                graphics.DrawRectangle(rcPen, rc);
                        }

                    }
                }

                #endregion

                #region Find Value Area
                double upperValue = 0;
                // The expansion loop can leave a negative position; this check skips the line in
                // that case.
                if (valueAreaHighIndex >= 0) {
                    upperValue = volumeProfile.ElementAt(valueAreaHighIndex).Key / MULTIPLR;
                    int renderPoint = ChartControl.GetYByValue(Bars, upperValue);
                    // The stored pen's color is swapped to the opacity-adjusted color for one
                    // DrawLine and then put back, so the pen that is saved and shown in the grid
                    // keeps the user's setting.
                    if (_showUpperValueLine) {
                        Color uColor = UpperValueLine.Color;
                        Pen uPen = UpperValueLine;
                        uPen.Color = System.Drawing.Color.FromArgb(_upperValueLineOpacity, UpperValueLine.Color);
                        graphics.DrawLine(uPen, new Point(point1.X, renderPoint), new Point(point2.X, renderPoint));
                        UpperValueLine.Color = uColor;
                        // The label reads the price followed by a tag and is drawn in the restored
                        // full-opacity color.
                        string arrowText = upperValue.ToString() + " VAH ";
                        this.ShowArrow(graphics, new Point(point1.X, renderPoint), arrowText, UpperValueLine.Color);
                    }
                }

                double lowerValue = 0;
                if (valueAreaLowIndex >= 0) {
                    // VAL uses the bottom position of the value area.
                    lowerValue = volumeProfile.ElementAt(valueAreaLowIndex).Key / MULTIPLR;
                    int renderPoint = ChartControl.GetYByValue(Bars, lowerValue);
                    if (_showLowerValueLine) {
                        Color lColor = LowerValueLine.Color;
                        Pen lPen = LowerValueLine;
                        lPen.Color = System.Drawing.Color.FromArgb(_lowerValueLineOpacity, LowerValueLine.Color);
                        graphics.DrawLine(lPen, new Point(point1.X, renderPoint), new Point(point2.X, renderPoint));
                        LowerValueLine.Color = lColor;
                        string arrowText = lowerValue.ToString() + " VAL ";
                        this.ShowArrow(graphics, new Point(point1.X, renderPoint), arrowText, LowerValueLine.Color);
                    }

                }

                double upperclusterValue = 0;
                if (clusterHighIndex >= 0) {
                    // CAH uses the top position of the cluster range.
                    upperclusterValue = volumeProfile.ElementAt(clusterHighIndex).Key / MULTIPLR;
                    int renderPoint = ChartControl.GetYByValue(Bars, upperclusterValue);
                    if (_showUpperClusterLine) {
                        Color ucColor = UpperClusterLine.Color;
                        Pen ucPen = UpperClusterLine;
                        ucPen.Color = System.Drawing.Color.FromArgb(_upperClusterLineOpacity, UpperClusterLine.Color);
                        graphics.DrawLine(ucPen, new Point(point1.X, renderPoint), new Point(point2.X, renderPoint));
                        UpperClusterLine.Color = ucColor;
                        string arrowText = upperclusterValue.ToString() + " CAH ";
                        this.ShowArrow(graphics, new Point(point1.X, renderPoint), arrowText, UpperClusterLine.Color);
                    }
                }

                double lowerclusterValue = 0;
                if (clusterLowIndex >= 0) {
                    // CAL uses the bottom position of the cluster range.
                    lowerclusterValue = volumeProfile.ElementAt(clusterLowIndex).Key / MULTIPLR;
                    int renderPoint = ChartControl.GetYByValue(Bars, lowerclusterValue);
                    if (_showLowerClusterLine) {
                        Color lcColor = LowerClusterLine.Color;
                        Pen lcPen = LowerClusterLine;
                        lcPen.Color = System.Drawing.Color.FromArgb(_lowerClusterLineOpacity, LowerClusterLine.Color);
                        graphics.DrawLine(lcPen, new Point(point1.X, renderPoint), new Point(point2.X, renderPoint));
                        LowerClusterLine.Color = lcColor;
                        string arrowText = lowerclusterValue.ToString() + " CAL ";
                        this.ShowArrow(graphics, new Point(point1.X, renderPoint), arrowText, LowerClusterLine.Color);
                    }
                }

                double vpocValue = 0;
                // GetPointOfControl starts from 0 and only assigns loop indexes, so this check
                // always passes.
                if (pocIndex >= 0) {
                    vpocValue = volumeProfile.ElementAt(pocIndex).Key / MULTIPLR;
                    int renderPoint = ChartControl.GetYByValue(Bars, vpocValue);
                    if (_showVPOCLine) {
                        Color vpocColor = VPOCLine.Color;
                        Pen vpocPen = VPOCLine;
                        vpocPen.Color = System.Drawing.Color.FromArgb(_vpocLineColorOpacity, VPOCLine.Color);
                        graphics.DrawLine(vpocPen, new Point(point1.X, renderPoint), new Point(point2.X, renderPoint));
                        VPOCLine.Color = vpocColor;
                        string arrowText = vpocValue.ToString() + " VPOC ";
                        this.ShowArrow(graphics, new Point(point1.X, renderPoint), arrowText, VPOCLine.Color);
                    }
                }
                #endregion

                #region VWAP and SD

                double vwap = 0;
                // Inside the outer Count check this always holds, so VWAP and the band positions
                // are computed on every call.
                if (volumeProfile.Count > 0) {
                    double dev = 0;
                    vwap = GetStandardDeviation(volumeProfile, out dev);
                    double bandUp1 = dev;
                    double bandUp2 = dev * 2;
                    double bandUp3 = dev * 3;
                    int vWapPoint = ChartControl.GetYByValue(Bars, vwap);
                    // Band prices are rounded to the tick before mapping to pixels. For example,
                    // VWAP 100.50 with deviation 0.30 and tick 0.25 puts the first upper band at
                    // 100.80, rounded to 100.75.
                    int sd1Up = ChartControl.GetYByValue(Bars, Instrument.MasterInstrument.Round2TickSize(vwap + bandUp1));
                    int sd1Down = ChartControl.GetYByValue(Bars, Instrument.MasterInstrument.Round2TickSize(vwap - bandUp1));
                    int sd2Up = ChartControl.GetYByValue(Bars, Instrument.MasterInstrument.Round2TickSize(vwap + bandUp2));
                    int sd2Down = ChartControl.GetYByValue(Bars, Instrument.MasterInstrument.Round2TickSize(vwap - bandUp2));
                    int sd3Up = ChartControl.GetYByValue(Bars, Instrument.MasterInstrument.Round2TickSize(vwap + bandUp3));
                    int sd3Down = ChartControl.GetYByValue(Bars, Instrument.MasterInstrument.Round2TickSize(vwap - bandUp3));

                    if (_showVWAPLine) {
                        Color vwapColor = VWAPLine.Color;
                        Pen vwapPen = VWAPLine;
                        // Same color swap and restore as the value lines, applied to the VWAP pen.
                        vwapPen.Color = System.Drawing.Color.FromArgb(_vwapLineColorOpacity, VWAPLine.Color);
                        graphics.DrawLine(vwapPen, new Point(point1.X, vWapPoint), new Point(point2.X, vWapPoint));
                        VWAPLine.Color = vwapColor;
                        string arrowText = vwap.ToString() + " VWAP ";
                        this.ShowArrow(graphics, new Point(point1.X, vWapPoint), arrowText, VWAPLine.Color);

                    }

                    if (_showStdDevLine) {
                        Color stdColor = _stdDevLine.Color;
                        Pen stdPen = _stdDevLine;
                        // One temporary color change covers all six band lines, and the color is
                        // restored after the last one.
                        stdPen.Color = System.Drawing.Color.FromArgb(_stdDevLineColorOpacity, _stdDevLine.Color);
                        graphics.DrawLine(stdPen, new Point(point1.X, sd1Up), new Point(point2.X, sd1Up));
                        graphics.DrawLine(stdPen, new Point(point1.X, sd1Down), new Point(point2.X, sd1Down));
                        graphics.DrawLine(stdPen, new Point(point1.X, sd2Up), new Point(point2.X, sd2Up));
                        graphics.DrawLine(stdPen, new Point(point1.X, sd2Down), new Point(point2.X, sd2Down));
                        graphics.DrawLine(stdPen, new Point(point1.X, sd3Up), new Point(point2.X, sd3Up));
                        graphics.DrawLine(stdPen, new Point(point1.X, sd3Down), new Point(point2.X, sd3Down));
                        _stdDevLine.Color = stdColor;
                    }
                }
                #endregion
                #endregion
            }
        }
        /// <summary>
        /// Draws a price label as a five-sided tag whose point sits half a font height from the
        /// given x. The side is chosen by Alignment only, not by LiveAlignment.
        /// </summary>
        private void ShowArrow(System.Drawing.Graphics graphics, System.Drawing.Point point, string text, System.Drawing.Color color) {
            if (_showArrowLabels) {
                Point startingPoint;
                int fontHeight = ChartControl.Font.Height + (int)SelectionLine.Width;

                int textWidth;
                System.Drawing.SizeF size = graphics.MeasureString(text, ChartControl.Font);
                textWidth = (int)size.Width;


                List<Point> vpocPriceArrow = new List<Point>();
                if (_alignment == Alignment.LeftToRight) {
                    // Left-to-right tags sit left of the profile. With point x 200, text 60 and
                    // font height 16, the tag spans 124 to 184, its tip is at 192, and the text
                    // starts at 124.
                    startingPoint = new System.Drawing.Point(point.X - textWidth - fontHeight, point.Y - fontHeight / 2);
                    vpocPriceArrow.Add(startingPoint);
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X + textWidth, startingPoint.Y));
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X + textWidth + fontHeight / 2, startingPoint.Y + fontHeight / 2));
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X + textWidth, startingPoint.Y + fontHeight));
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X, startingPoint.Y + fontHeight));

                    graphics.DrawPolygon(this.SelectionLine, vpocPriceArrow.ToArray());
                    using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(color))
                        graphics.DrawString(text, ChartControl.Font, textBrush, startingPoint);
                } else {
                    // Right-to-left tags sit right of the profile and point left. With the same
                    // numbers, the body spans 216 to 276 and the tip is at 208.
                    startingPoint = new Point(point.X + textWidth + fontHeight, point.Y - fontHeight / 2);
                    vpocPriceArrow.Add(startingPoint);
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X - textWidth, startingPoint.Y));
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X - textWidth - fontHeight / 2, startingPoint.Y + fontHeight / 2));
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X - textWidth, startingPoint.Y + fontHeight));
                    vpocPriceArrow.Add(new System.Drawing.Point(startingPoint.X, startingPoint.Y + fontHeight));
                    graphics.DrawPolygon(this.SelectionLine, vpocPriceArrow.ToArray());
                    // The text start is moved to the tag's left inner edge, because the first
                    // point above was the tag's right end.
                    startingPoint = new Point(point.X + fontHeight, point.Y - fontHeight / 2);
                    using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(color))
                        graphics.DrawString(text, ChartControl.Font, textBrush, startingPoint);
                }
            }
        }
        /// <summary>
        /// This is to attach the button 
        /// </summary>
        private void AttachTool() {
            // Finds the chart toolbar by its control key. Two drawing-button slots exist: the
            // first instance takes btnVPA1, and a later one takes btnVPA2 only if OnStartUp
            // counted more than one instance. A further instance gets neither a button nor mouse
            // handlers.
            try {
                ToolStrip toolStrip = ChartControl.Controls["tsrTool"] as ToolStrip;

                if (toolStrip != null) {
                    if (!toolStrip.Items.ContainsKey("btnVPA1")) {
                        this._volumeProfileButton = new System.Windows.Forms.ToolStripButton("TORDETOR/VPA", null, this.toolButton_Click, "btnVPA1");
                        this._volumeProfileButton.CheckOnClick = true;
                        toolStrip.Items.Add(this._volumeProfileButton);
                        // The key is remembered so RemoveToolAndCleanUp removes only this
                        // instance's button.
                        this.currentInstanceKey = "btnVPA1";
                        ChartControl.ChartPanel.MouseMove += chartPanel_MouseMove;
                        // The panel's MouseClick event drives the two-click drawing in
                        // chartPanel_MouseUp. It is hooked only for an instance that received a
                        // button.
                        ChartControl.ChartPanel.MouseClick += chartPanel_MouseUp;
                    } else if (!toolStrip.Items.ContainsKey("btnVPA2") && vPAInstanceCount > 1) {
                        this._volumeProfileButton = new System.Windows.Forms.ToolStripButton("TORDETOR/VPA", null, this.toolButton_Click, "btnVPA2");
                        this._volumeProfileButton.CheckOnClick = true;
                        toolStrip.Items.Add(this._volumeProfileButton);
                        this.currentInstanceKey = "btnVPA2";
                        ChartControl.ChartPanel.MouseMove += chartPanel_MouseMove;
                        ChartControl.ChartPanel.MouseClick += chartPanel_MouseUp;
                    }
                }

                // Show/Hide slots are claimed separately from the drawing-button slots, so an
                // instance can end up with btnVPA2 and btnShowHide1.
                if (_displayShowHideToggle) {
                    if (toolStrip != null && !toolStrip.Items.ContainsKey("btnShowHide1")) {
                        this._vPShowHideButton = new System.Windows.Forms.ToolStripButton("Show/Hide", null, this.ShowHideButton_Click, "btnShowHide1");
                        this._vPShowHideButton.CheckOnClick = true;
                        // The toggle starts checked whenever profiles are currently shown.
                        // Otherwise drawing is disabled along with it.
                        if (_isShowVPA) {
                            this._vPShowHideButton.Checked = true;
                        } else {
                            this._vPShowHideButton.Checked = false;
                            this._volumeProfileButton.Enabled = false;
                        }
                        toolStrip.Items.Add(this._vPShowHideButton);
                    } else if (toolStrip != null && !toolStrip.Items.ContainsKey("btnShowHide2") && vPAInstanceCount > 1) {
                        this._vPShowHideButton = new System.Windows.Forms.ToolStripButton("Show/Hide", null, this.ShowHideButton_Click, "btnShowHide2");
                        this._vPShowHideButton.CheckOnClick = true;
                        if (_isShowVPA) {
                            this._vPShowHideButton.Checked = true;
                        } else {
                            this._vPShowHideButton.Checked = false;
                            this._volumeProfileButton.Enabled = false;
                        }
                        toolStrip.Items.Add(this._vPShowHideButton);
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Remove the tool buttons and the profile controls
        /// </summary>
        private void RemoveToolAndCleanUp() {
            // Undoes AttachTool for this instance, and takes the controls of every profile in the
            // list off the panel.
            try {
                ToolStrip toolStrip = ChartControl.Controls["tsrTool"] as ToolStrip;

                if (toolStrip != null) {
                    // Handlers and profile controls are detached only when this instance's own
                    // button key is found on the toolbar.
                    if (toolStrip.Items.ContainsKey(currentInstanceKey)) {
                        toolStrip.Items.RemoveByKey(currentInstanceKey);
                        ChartControl.ChartPanel.MouseMove -= chartPanel_MouseMove;
                        ChartControl.ChartPanel.MouseClick -= chartPanel_MouseUp;
                        foreach (TORDETORVolumeProfileChart ctls in _volumeProfileCharts) {
                            ctls.CloseButton.Click -= ctlCloseButton_MouseClick;
                            ctls.LeftDragButton.MouseUp -= leftButton_MouseUp;
                            ctls.RightDragButton.MouseUp -= rightButton_MouseUp;
                            ChartControl.ChartPanel.Controls.Remove(ctls.CloseButton);
                            ChartControl.ChartPanel.Controls.Remove(ctls.LeftDragButton);
                            ChartControl.ChartPanel.Controls.Remove(ctls.RightDragButton);
                        }
                    }
                }

                // A toggle is removed only when its number matches this instance's drawing-button
                // key: btnShowHide1 with btnVPA1, and btnShowHide2 with btnVPA2.
                if (toolStrip != null && toolStrip.Items.ContainsKey("btnShowHide1") && currentInstanceKey == "btnVPA1") {
                    toolStrip.Items.RemoveByKey("btnShowHide1");
                } else if (toolStrip != null && toolStrip.Items.ContainsKey("btnShowHide2") && currentInstanceKey == "btnVPA2") {
                    toolStrip.Items.RemoveByKey("btnShowHide2");
                }
            } catch { }
        }

        /// <summary>
        /// Chart panel mouse up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chartPanel_MouseUp(object sender, MouseEventArgs e) {
            // Handles the two-click drawing, and acts only while drawing mode is armed. The first
            // click stores the start x; the second builds the profile. Only the x values pick
            // bars, because the vertical extent comes from the bars' highs and lows.
            try {
                if (_isDraw) {
                    if (_isClicked) {
                        _X2 = e.X;
                        _Y2 = e.Y;

                        _isClicked = false;
                        TORDETORVolumeProfileChart volumeProfileData = new TORDETORVolumeProfileChart();
                        // Orders the two clicks left to right, as the preview in Plot does.
                        if (_X2 > _X1) {
                            volumeProfileData.FromIndex = GetBarIndex(_X1);
                            volumeProfileData.ToIndex = GetBarIndex(_X2);
                        } else {
                            volumeProfileData.FromIndex = GetBarIndex(_X2);
                            volumeProfileData.ToIndex = GetBarIndex(_X1);
                        }
                        // Same clamp as the preview, so a click past the last bar ends the profile
                        // at CurrentBar.
                        if (volumeProfileData.ToIndex > CurrentBar) {
                            volumeProfileData.ToIndex = CurrentBar;
                        }
                        // A profile that reaches the last bar is created dynamic and will grow
                        // with new bars in Plot.
                        if (volumeProfileData.ToIndex == CurrentBar) {
                            volumeProfileData.IsDynamic = true;
                        }

                        // The "N" format gives 32 hex digits without hyphens. The same string goes
                        // into each button's Tag, which is how the click and drag handlers find
                        // the owning profile.
                        volumeProfileData.GUID = Guid.NewGuid().ToString("N");

                        volumeProfileData.CloseButton = new System.Windows.Forms.Button();
                        volumeProfileData.CloseButton.Text = "X";
                        volumeProfileData.CloseButton.Size = new Size(16, 16);
                        volumeProfileData.CloseButton.ForeColor = System.Drawing.Color.Red;
                        volumeProfileData.CloseButton.BackColor = System.Drawing.Color.Transparent;
                        volumeProfileData.CloseButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
                        volumeProfileData.CloseButton.Cursor = System.Windows.Forms.Cursors.Hand;
                        // Buttons start hidden; Plot adds them to the panel and positions them on
                        // the next repaint that has the profile in view.
                        volumeProfileData.CloseButton.Visible = false;
                        volumeProfileData.CloseButton.Tag = volumeProfileData.GUID;

                        volumeProfileData.LeftDragButton = new System.Windows.Forms.Button();
                        // Drag handles are square at dragButtonWidth pixels, which is why Plot
                        // offsets them by 3 to center them.
                        volumeProfileData.LeftDragButton.Size = new Size(dragButtonWidth, dragButtonWidth);
                        volumeProfileData.LeftDragButton.BackColor = ChartControl.AxisColor;
                        volumeProfileData.LeftDragButton.ForeColor = ChartControl.AxisColor;
                        volumeProfileData.LeftDragButton.FlatStyle = FlatStyle.Flat;
                        volumeProfileData.LeftDragButton.Cursor = System.Windows.Forms.Cursors.SizeWE;
                        volumeProfileData.LeftDragButton.Visible = false;
                        volumeProfileData.LeftDragButton.Tag = volumeProfileData.GUID;

                        volumeProfileData.RightDragButton = new System.Windows.Forms.Button();
                        volumeProfileData.RightDragButton.Size = new Size(dragButtonWidth, dragButtonWidth);
                        volumeProfileData.RightDragButton.BackColor = ChartControl.AxisColor;
                        volumeProfileData.RightDragButton.ForeColor = ChartControl.AxisColor;
                        volumeProfileData.RightDragButton.FlatStyle = FlatStyle.Flat;
                        volumeProfileData.RightDragButton.Cursor = System.Windows.Forms.Cursors.SizeWE;
                        volumeProfileData.RightDragButton.Visible = false;
                        volumeProfileData.RightDragButton.Tag = volumeProfileData.GUID;

                        this._volumeProfileCharts.Add(volumeProfileData);

                        // Resets the drawing state and unchecks the tool button, so each
                        // activation of the tool produces exactly one profile.
                        this._X1 = this._X2 = this._Y1 = this._Y2 = 0;
                        this._volumeProfileButton.Checked = false;
                        _isDraw = false;
                        _isClicked = false;
                    } else {
                        // First click: the preview starts following the mouse from here.
                        _X1 = e.X;
                        _Y1 = e.Y;
                        _isClicked = true;
                    }
                }
            } catch (Exception exc) {
            }
        }

        /// <summary>
        /// Chart panel mouse move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chartPanel_MouseMove(object sender, MouseEventArgs e) {
            // While the second click is pending, tracks the mouse and repaints, so Plot redraws
            // the preview box at the new position.
            if (_isDraw) {
                if (_isClicked) {
                    _X2 = e.X;
                    _Y2 = e.Y;
                    if (ChartControl != null) ChartControl.Refresh();
                }
            }
        }

        /// <summary>
        /// Clicked close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctlCloseButton_MouseClick(object sender, EventArgs e) {
            // Closes one profile: its three buttons are removed from the panel and disposed, and
            // the profile is dropped from the shared list.
            try {
                System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;
                TORDETORVolumeProfileChart volumeProfile = _volumeProfileCharts.Find(v => v.GUID.Equals(button.Tag));

                if (ChartControl != null) {
                    ChartControl.ChartPanel.Controls.Remove(volumeProfile.CloseButton);
                    ChartControl.ChartPanel.Controls.Remove(volumeProfile.LeftDragButton);
                    ChartControl.ChartPanel.Controls.Remove(volumeProfile.RightDragButton);
                    volumeProfile.CloseButton.Dispose();
                    volumeProfile.LeftDragButton.Dispose();
                    volumeProfile.RightDragButton.Dispose();

                    _volumeProfileCharts.Remove(volumeProfile);

                    ChartControl.Refresh();
                }
            } catch (Exception exc) {
                // Errors during closing are shown to the user in a message box.
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Clicked the tool button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolButton_Click(object sender, EventArgs e) {
            try {
                // Drawing mode follows the button's checked state.
                this._isDraw = ((ToolStripButton)sender).Checked;
                if (!this._isDraw) {
                    // Unchecking the button cancels a pending first click and repaints to clear
                    // the preview.
                    this._X1 = this._X2 = this._Y1 = this._Y2 = 0;
                    this._isClicked = false;
                    if (ChartControl != null) ChartControl.Refresh();
                }
            } catch (Exception exc) {
                MessageBox.Show(exc.Message);
            }
        }
        private void ShowHideButton_Click(object sender, EventArgs e) {
            // Hiding profiles also disables the drawing button, so no new profile can be started
            // while profiles are hidden.
            if (((sender as ToolStripButton).Checked)) {
                _isShowVPA = true;
                _volumeProfileButton.Enabled = true;
            } else {
                _isShowVPA = false;
                _volumeProfileButton.Enabled = false;
            }
            // The repaint makes Plot apply the new visibility to every profile's buttons.
            if (ChartControl != null) ChartControl.Refresh();
        }

        #endregion

        #region ToString

        /// <summary>
        /// Fixed label with a trailing space, independent of the instance's settings.
        /// </summary>
        public override string ToString() {
            return "TORDETOR/VPA ";
        }

        #endregion
    }
}
