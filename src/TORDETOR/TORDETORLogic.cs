/*
 * Builds custom candles from a stream of bid, ask and last ticks and paints them on a NinjaTrader
 * chart, along with optional order-flow studies. OnMarketDataReceived classifies each tick against
 * the quote and feeds trades into the current TORDETORCandle. It pushes that candle into the host
 * bars through the addBar and updateBar delegates and fills the candle list, which every drawing
 * method indexes by bar number. The Add and Remove methods only store settings and flags in
 * fields; DrawCandle and PaintBar read those fields later, so a study has to be added before
 * painting uses it. DrawCandle draws the body, wicks, per-price bid and ask numbers and the net
 * and COT text. When enabled, it also shortens wicks on exhaustion and overlays the two
 * volume-cluster studies, whose rows come from CalculateVolumeCluster and CalucateProfile.
 */
#region NinjaTrader Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;

#endregion

namespace NinjaTrader.TORDETOR
{
    /// <summary>
    /// Holds the candle state for one chart and all the drawing state for the studies; it is not
    /// synchronized beyond the two volatile width fields, so ticks and paints share these fields
    /// directly.
    /// </summary>
    public class TORDETORLogic : IDisposable
    {
        /// <summary>
        /// The first candle is created here but not yet added to the list; it joins _candles on its
        /// first accepted tick (see _firstCandleCreated), so Candles stays empty until then and
        /// PaintBar shows the status message.
        /// </summary>
        public TORDETORLogic()
        {
            _firstCandleCreated = false;
            _candles = new List<TORDETORCandle>();
            _currentCandle = new TORDETORCandle();
        }

        /// <summary>
        /// Scale that turns a price into an exact long dictionary key and back: 1.2345 * 100000000
        /// = 123450000, and 123450000 / MULTIPLR = 1.2345. DrawCandle uses it to look up
        /// trade-size-filtered values and CalucateProfile uses it to key its price ladder.
        /// </summary>
        private const double MULTIPLR = 100000000;
        /// <summary>
        /// Candle that receives ticks; it is replaced with a new instance when it reports itself
        /// closed or when a tick passes the session end.
        /// </summary>
        private TORDETORCandle _currentCandle;
        private List<TORDETORCandle> _candles;
        /// <summary>
        /// Only the constructor's candle is added through the first-candle path (with updateBar);
        /// every later candle is added as soon as it is created (with addBar).
        /// </summary>
        private bool _firstCandleCreated;
        /// <summary>
        /// Time of the tick that started the current candle; it is passed unchanged to every
        /// updateBar call for that candle, so the host bar keeps its start time.
        /// </summary>
        private DateTime barTime = Globals.MinDate;
        /// <summary>
        /// Set at the end of every OnMarketDataReceived call, including ticks that are ignored
        /// because they traded between bid and ask.
        /// </summary>
        private long _lastTickId = 0;
        private DateTime _lastTickTimeStamp = DateTime.MinValue;
        /// <summary>
        /// Start and end of the session the candles belong to; they are filled on the first tick
        /// while no candle exists and again whenever a tick is later than _sessionEndTime.
        /// </summary>
        private DateTime _sessionStartTime = DateTime.MinValue;
        private DateTime _sessionEndTime = DateTime.MinValue;
        /// <summary>
        /// False until the first AddDataClassification call; that call records the chart's current
        /// bar width instead of restoring a saved one.
        /// </summary>
        private bool _isDefaultValueSet;

        #region chart widget
        /// <summary>
        /// When the chart's "tsrTool" tool strip exists and has no "btnSave" item, disables its
        /// period and instrument buttons so they cannot be changed while these candles are shown.
        /// </summary>
        private void GetChartButton(ChartControl chartControl)
        {
            ToolStrip ct = chartControl.Controls["tsrTool"] as ToolStrip;

            if (ct != null && !ct.Items.ContainsKey("btnSave"))
            {
                ct.Items["btnPeriod"].Enabled = false;
                ct.Items["btnInstrument"].Enabled = false;
            }
        }
        #endregion

        #region ticker classification
        /// <summary>
        /// Snapshot of the last trade that OnMarketDataReceived accepted; DrawLastTradeHighlight
        /// reads it when painting the current bar, and a tick between bid and ask leaves it
        /// untouched.
        /// </summary>
        private TickType _tickType;
        private double _bidPrice;
        private double _offerPrice;
        private double _lastTradePrice;

        /// <summary>
        /// Places the last trade price relative to the quote. With a normal quote bid 10.00, ask
        /// 10.25: last 9.75 gives BelowBid, 10.00 AtBid, 10.10 BetweenBidAsk, 10.25 AtAsk and 10.50
        /// AboveAsk. Comparisons use exact double equality, so a price must match the bid or ask
        /// exactly to count as at it.
        /// </summary>
        private TickType CheckTickType(double bid, double ask, double last)
        {

            TickType tick;

            // Crossed quote (ask below bid): the ask is tested first. With ask 10.25, bid 10.50,
            // last 10.30 falls to BetweenBidAsk and 10.60 to AboveAsk. With a locked quote (bid
            // equal to ask) a trade at that price is BetweenBidAsk, so OnMarketDataReceived
            // ignores it.
            if (ask < bid)
                if (last < ask)
                    tick = TickType.BelowBid;
                else if (last == ask)
                    tick = TickType.AtAsk;
                else if (last < bid)
                    tick = TickType.BetweenBidAsk;
                else if (last == bid)
                    tick = TickType.AtBid;
                else
                    tick = TickType.AboveAsk;
            else if (bid < ask)
                if (last < bid)
                    tick = TickType.BelowBid;
                else if (last == bid)
                    tick = TickType.AtBid;
                else if (last < ask)
                    tick = TickType.BetweenBidAsk;
                else if (last == ask)
                    tick = TickType.AtAsk;
                else
                    tick = TickType.AboveAsk;
            else
              if (last < bid)
                tick = TickType.BelowBid;
            else if (last > ask)
                tick = TickType.AboveAsk;
            else
                tick = TickType.BetweenBidAsk;

            return tick;

        }
        #endregion

        public DateTime LastTickTimeStamp
        {
            get { return _lastTickTimeStamp; }

        }
        public long LastTickId
        {
            get { return _lastTickId; }
        }
        /// <summary>
        /// Returns the live list, not a copy; index i is the candle painted at bar index i by
        /// PaintBar, PlotVolumeCluster and PlotVolumeCluster2.
        /// </summary>
        public List<TORDETORCandle> Candles
        {
            get { return _candles; }
        }
        #region datacalssification

        #region Private Variables
        /// <summary>
        /// When false, PaintBar erases no candle areas and only draws the status message.
        /// </summary>
        private bool _isDataClassificationAdded;
        /// <summary>
        /// The filter is active only when this size is nonzero and the filter type is not None;
        /// then DrawCandle shows values from the candle's filtered dictionaries instead of the raw
        /// row volumes.
        /// </summary>
        private int _dcTradeSizeFilter;
        private TORDETORTradeSizeFilterType _dcTradeSizeFilterType;
        /// <summary>
        /// Initiating and terminating thresholds for the bid and ask ratios; DrawCandle uses them
        /// for number coloring and IsExhaustionHigh and IsExhaustionLow use them for pattern
        /// matching. They are only set by AddDataClassification, so exhaustion matching depends on
        /// that call too.
        /// </summary>
        private double _dcITV;
        private double _dcTTV;
        private bool _dcIsNarrow;
        private bool _dcShowZeroValues;
        private bool _dcShowNet;
        private Color _dcNetFontColor;
        private float _dcNetFontSize;
        private bool _dcShowCot;
        private Color _dcCotFontColor;
        private float _dcCotFontSize;
        private Pen _dcBodyUp;
        private Pen _dcBodyDown;
        private Pen _dcNutral;
        private Pen _dcWickUp;
        private Pen _dcWickDown;
        private OFADCColorParameter _dcColors;
        private Color _dcBodyUpBackgroundColor;
        private Color _dcBodyDownBackgroundColor;
        private Color _dcBodyNeutralBackgroundColor;
        /// <summary>
        /// Saved bar widths for narrow and normal mode; -1 means none has been recorded yet.
        /// PaintBar refreshes the slot for the current mode on every paint, and
        /// AddDataClassification restores the other slot when the mode changes.
        /// </summary>
        private volatile int _normalBarWidth = -1;
        private volatile int _narrowBarWidth = -1;
        #endregion

        #region Properties
        public bool IsNarrowChart { get { return _dcIsNarrow; } }
        public double InitiatingThreshold { get { return _dcITV; } }
        public double TerminatingThreshold { get { return _dcTTV; } }
        /// <summary>
        /// Master switch for DrawLastTradeHighlight; the last-trade and quote flags below only
        /// matter when it is set. These highlight properties are write-only and are read only by
        /// the drawing code.
        /// </summary>
        private bool _showHBBOLT;
        public bool ShowHighlightBBOLT
        {
            set { _showHBBOLT = value; }
        }
        private bool _showHighlightLastTrade;
        public bool ShowHighlightLastTrade
        {
            set { _showHighlightLastTrade = value; }
        }
        private Color _lastTradeColor;
        public Color LastTradeColor
        {
            set { _lastTradeColor = value; }
        }
        private int _lastTradeOpacity;
        public int LastTradeOpacity
        {
            set { _lastTradeOpacity = value; }
        }
        private bool _showHighlightBBO;
        public bool ShowHighlightBBO
        {
            set { _showHighlightBBO = value; }
        }
        private Color _bidHighlightColor;
        public Color BidHighlightColor
        {
            set { _bidHighlightColor = value; }
        }
        private int _bidHighlightOpacity;
        public int BidHighlightOpacity
        {
            set { _bidHighlightOpacity = value; }
        }
        private Color _offerHighlightColor;
        public Color OfferHighlightColor
        {
            set { _offerHighlightColor = value; }
        }
        private int _offerHighlightOpacity;
        public int OfferHighlightOpacity
        {
            set { _offerHighlightOpacity = value; }
        }
        #region DC Font
        public Color NetFontColor
        {
            get { return _dcNetFontColor; }
            set { _dcNetFontColor = value; }
        }
        public float NetFontSize
        {
            get { return _dcNetFontSize; }
            set { _dcNetFontSize = value; }
        }
        public Color CotFontColor
        {
            get { return _dcCotFontColor; }
            set { _dcCotFontColor = value; }
        }
        public float CotFontSize
        {
            get { return _dcCotFontSize; }
            set { _dcCotFontSize = value; }
        }

        #endregion DC Font
        #endregion

        #region private methods
        /// <summary>
        /// Paints the chart background over a candle's full price span before it is redrawn. With
        /// BarSpace 40: width = 40 * 25 / 100 = 10, halfWidth = (40 - 10) / 2 = 15, so the cleared
        /// box is 30 px wide and starts 15 px left of the bar's x, leaving a 10 px gap between
        /// bars.
        /// </summary>
        private void EraseCandleArea(ChartControl chartControl, Graphics graphics, Bars bars, TORDETORCandle candle, int barIndex)
        {
            double tickSize = bars.Instrument.MasterInstrument.TickSize;
            int lastPriceY = chartControl.GetYByValue(bars, bars.LastPrice);
            int width = chartControl.BarSpace * 25 / 100;
            int halfWidth = (chartControl.BarSpace - width) / 2;
            // Row height is the pixel distance of one tick near the last price plus one. For
            // example, if LastPrice sits at y 200 and one tick lower at y 210, height = 210 - 199
            // = 11 and yMargin = 5, so each price row is centered on its price line.
            int height = chartControl.GetYByValue(bars, bars.LastPrice - tickSize) - (lastPriceY - 1);
            int yMargin = height / 2;
            int highY = chartControl.GetYByValue(bars, candle.High) - yMargin;
            int lowY = chartControl.GetYByValue(bars, candle.Low) - yMargin;
            int x = chartControl.GetXByBarIdx(bars, barIndex) - halfWidth;
            // The box runs from the top of the high row to the bottom of the low row (lowY +
            // height), so both end rows are covered.
            using (Brush brush = new SolidBrush(chartControl.BackColor))
                graphics.FillRectangle(brush, new Rectangle(x, highY, halfWidth * 2, lowY + height - highY));
        }

        /// <summary>
        /// Writes a centered message over the panel bounds. The indicator is found by an exact name
        /// match that includes the leading space. If it is missing, the user is asked to add it. If
        /// it is present but no candle exists yet, a direct IQFeed connection still downloading
        /// shows the last historical tick time; otherwise the message says it is waiting for a
        /// tick. With candles present, nothing is drawn.
        /// </summary>
        private void DrawStatusMessage(ChartControl chartControl, Graphics graphics, Rectangle bounds, bool isDirectIQFeed, bool isHistoricalDownloadCompleted, DateTime lastHistoricalTickTime)
        {
            Font font = new System.Drawing.Font(chartControl.Font.FontFamily, chartControl.Font.Size, chartControl.Font.Style);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            Brush brush = new SolidBrush(chartControl.AxisColor);
            bool isIndicatorAdded = false;
            for (int i = 0; i < chartControl.Indicators.Length; i++)
            {
                if (chartControl.Indicators[i].Name == " TORDETOR/Ninja")
                {
                    isIndicatorAdded = true;
                    break;
                }
            }
            if (isIndicatorAdded)
            {
                if (_candles.Count < 1)
                {
                    if (isDirectIQFeed && !isHistoricalDownloadCompleted)
                        graphics.DrawString(string.Format("Downloading historical data {0}", lastHistoricalTickTime), font, brush, bounds, format);
                    else
                        graphics.DrawString("Waiting for tick . . .", font, brush, bounds, format);
                }
            }
            else
                graphics.DrawString("Please add TORDETOR/Ninja Indicator", font, brush, bounds, format);

        }
        /// <summary>
        /// Marks the current bar's last trade and quote in half-width boxes, one tick high. The
        /// left half stands for the bid side and the right half for the ask side, so each tick type
        /// decides which half each box uses. A BetweenBidAsk tick type draws nothing.
        /// </summary>
        private void DrawLastTradeHighlight(ChartControl chartControl, Graphics graphics, Bars bars, int barIndex)
        {
            if (_showHBBOLT)
            {
                double tickSize = bars.Instrument.MasterInstrument.TickSize;
                int lastTradeY = chartControl.GetYByValue(bars, _lastTradePrice);
                int height = chartControl.GetYByValue(bars, _lastTradePrice - tickSize) - (lastTradeY - 1);
                int width = (chartControl.BarSpace * 25) / 100;
                int halfWidth = (chartControl.BarSpace - width) / 2;
                int yMargin = height / 2;
                int x = chartControl.GetXByBarIdx(bars, barIndex) - halfWidth;
                int y;
                Rectangle rect;
                // For BelowBid and AboveAsk, the last-trade box and both quote boxes are drawn
                // independently. For AtBid and AtAsk, the quote box at the same price as the trade
                // is skipped when the trade is highlighted, so the trade box is not painted over.
                switch (_tickType)
                {
                    case TickType.BetweenBidAsk:
                        break;

                    case TickType.BelowBid:
                        if (_showHighlightLastTrade)
                        {
                            y = chartControl.GetYByValue(bars, _lastTradePrice) - yMargin;
                            rect = new Rectangle(x, y, halfWidth, height);
                            SolidBrush brush = new SolidBrush(Color.FromArgb(_lastTradeOpacity, _lastTradeColor));
                            graphics.FillRectangle(brush, rect);
                        }
                        if (_showHighlightBBO)
                        {
                            y = chartControl.GetYByValue(bars, _bidPrice) - yMargin;
                            rect = new Rectangle(x, y, halfWidth, height);
                            SolidBrush brush = new SolidBrush(Color.FromArgb(_bidHighlightOpacity, _bidHighlightColor));
                            graphics.FillRectangle(brush, rect);
                            y = chartControl.GetYByValue(bars, _offerPrice) - yMargin;
                            rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                            brush = new SolidBrush(Color.FromArgb(_offerHighlightOpacity, _offerHighlightColor));
                            graphics.FillRectangle(brush, rect);
                        }
                        break;

                    // Trade at the bid: the trade goes in the left half at its price, and the
                    // quote flag then adds only the offer on the right. Without the trade
                    // highlight, both bid and offer boxes are drawn.
                    case TickType.AtBid:
                        if (_showHighlightLastTrade)
                        {
                            y = chartControl.GetYByValue(bars, _lastTradePrice) - yMargin;
                            rect = new Rectangle(x, y, halfWidth, height);
                            SolidBrush brush = new SolidBrush(Color.FromArgb(_lastTradeOpacity, _lastTradeColor));
                            graphics.FillRectangle(brush, rect);
                            if (_showHighlightBBO)
                            {
                                y = chartControl.GetYByValue(bars, _offerPrice) - yMargin;
                                rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                                brush = new SolidBrush(Color.FromArgb(_offerHighlightOpacity, _offerHighlightColor));
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                        else
                        {
                            if (_showHighlightBBO)
                            {
                                y = chartControl.GetYByValue(bars, _bidPrice) - yMargin;
                                rect = new Rectangle(x, y, halfWidth, height);
                                SolidBrush brush = new SolidBrush(Color.FromArgb(_bidHighlightOpacity, _bidHighlightColor));
                                graphics.FillRectangle(brush, rect);
                                y = chartControl.GetYByValue(bars, _offerPrice) - yMargin;
                                rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                                brush = new SolidBrush(Color.FromArgb(_offerHighlightOpacity, _offerHighlightColor));
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                        break;

                    // Mirror of AtBid: the trade goes in the right half, and the quote flag adds
                    // only the bid box on the left.
                    case TickType.AtAsk:
                        if (_showHighlightLastTrade)
                        {
                            y = chartControl.GetYByValue(bars, _lastTradePrice) - yMargin;
                            rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                            SolidBrush brush = new SolidBrush(Color.FromArgb(_lastTradeOpacity, _lastTradeColor));
                            graphics.FillRectangle(brush, rect);
                            if (_showHighlightBBO)
                            {
                                y = chartControl.GetYByValue(bars, _bidPrice) - yMargin;
                                rect = new Rectangle(x, y, halfWidth, height);
                                brush = new SolidBrush(Color.FromArgb(_bidHighlightOpacity, _bidHighlightColor));
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                        else
                        {
                            if (_showHighlightBBO)
                            {
                                y = chartControl.GetYByValue(bars, _offerPrice) - yMargin;
                                rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                                SolidBrush brush = new SolidBrush(Color.FromArgb(_offerHighlightOpacity, _offerHighlightColor));
                                graphics.FillRectangle(brush, rect);
                                y = chartControl.GetYByValue(bars, _bidPrice) - yMargin;
                                rect = new Rectangle(x, y, halfWidth, height);
                                brush = new SolidBrush(Color.FromArgb(_bidHighlightOpacity, _bidHighlightColor));
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                        break;

                    case TickType.AboveAsk:
                        if (_showHighlightLastTrade)
                        {
                            y = chartControl.GetYByValue(bars, _lastTradePrice) - yMargin;
                            rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                            SolidBrush brush = new SolidBrush(Color.FromArgb(_lastTradeOpacity, _lastTradeColor));
                            graphics.FillRectangle(brush, rect);
                        }
                        if (_showHighlightBBO)
                        {
                            y = chartControl.GetYByValue(bars, _offerPrice) - yMargin;
                            rect = new Rectangle(x + halfWidth, y, halfWidth, height);
                            SolidBrush brush = new SolidBrush(Color.FromArgb(_offerHighlightOpacity, _offerHighlightColor));
                            graphics.FillRectangle(brush, rect);
                            y = chartControl.GetYByValue(bars, _bidPrice) - yMargin;
                            rect = new Rectangle(x, y, halfWidth, height);
                            brush = new SolidBrush(Color.FromArgb(_bidHighlightOpacity, _bidHighlightColor));
                            graphics.FillRectangle(brush, rect);
                        }
                        break;
                }
            }
        }
        #endregion

        #region public event

        /// <summary>
        /// Turns one market tick into candle updates. Only trades at or outside the quote are
        /// counted. A tick after the session end closes the current candle and, once inside the new
        /// session, starts a new one with addBar. Other accepted ticks go to the current candle;
        /// when that candle reports itself closed, the same tick also seeds a new candle. Each
        /// change to the host series goes through the addBar or updateBar delegate with the
        /// candle's OHLC, start time and volume.
        /// </summary>
        public void OnMarketDataReceived(Bars bars, double bid, double ask, double last, long volume, DateTime time, BarAction addBar, BarAction updateBar, bool isRealTime, bool isDirectIQFeed, long tickId)
        {
            // On the first tick, and again whenever no candle exists yet, this asks the bars'
            // session for the begin and end it gives for this tick's time, so the end-of-session
            // check below has a bound.
            if (_candles.Count == 0)
            {
                bars.Session.GetNextBeginEnd(time, out _sessionStartTime, out _sessionEndTime);
            }

            TickType tickType = CheckTickType(bid, ask, last);

            // BetweenBidAsk ticks skip all candle and highlight state; only the last tick time and
            // id at the end of the method are updated for them.
            if ((tickType == TickType.BelowBid) || (tickType == TickType.AtBid) || (tickType == TickType.AtAsk) || (tickType == TickType.AboveAsk))
            {
                _bidPrice = bid;
                _offerPrice = ask;
                _lastTradePrice = last;
                _tickType = tickType;

                // Session rollover: the running candle is marked closed even if no new candle can
                // start yet. When the tick is before the new session's start, nothing is added.
                // The next in-session tick then reaches the IsClosed branch below, which replaces
                // the closed candle.
                if (time > _sessionEndTime)
                {
                    bars.Session.GetNextBeginEnd(time, out _sessionStartTime, out _sessionEndTime);

                    _currentCandle.IsClosed = true;
                    if (time >= _sessionStartTime)
                    {
                        _currentCandle = new TORDETORCandle();
                        // The new candle gets this tick, and it is added and reported with addBar
                        // whether or not UpdateData accepts the tick. The two values passed after
                        // the prices come from the bars' period settings.
                        _currentCandle.UpdateData(tickType, last, volume, bars.Period.Value, bars.Period.Value2, 100, bars.Instrument);
                        barTime = time;
                        _candles.Add(_currentCandle);
                        addBar(bars, _currentCandle.Open, _currentCandle.High, _currentCandle.Low, _currentCandle.Close, barTime, _currentCandle.Volume, isRealTime);
                    }
                }
                else
                {
                    // Ticks stamped before the session start are dropped here without touching any
                    // candle.
                    if (time >= _sessionStartTime)
                    {
                        // Nothing reaches the host series unless the current candle reports that
                        // it took the tick.
                        if (_currentCandle.UpdateData(tickType, last, volume, bars.Period.Value, bars.Period.Value2, 100, bars.Instrument))
                        {
                            // The first accepted tick adds the constructor's candle to the list
                            // and reports it with updateBar rather than addBar, then sets the flag
                            // so this path runs only once.
                            if (!_firstCandleCreated)
                            {
                                barTime = time;
                                _candles.Add(_currentCandle);
                                updateBar(bars, _currentCandle.Open, _currentCandle.High, _currentCandle.Low, _currentCandle.Close, barTime, _currentCandle.Volume, isRealTime);
                                _firstCandleCreated = true;
                            }
                            else if (_currentCandle.IsClosed)
                            {
                                _currentCandle = new TORDETORCandle();
                                if (_currentCandle.UpdateData(tickType, last, volume, bars.Period.Value, bars.Period.Value2, 100, bars.Instrument))
                                {
                                    barTime = time;
                                    _candles.Add(_currentCandle);
                                    addBar(bars, _currentCandle.Open, _currentCandle.High, _currentCandle.Low, _currentCandle.Close, barTime, _currentCandle.Volume, isRealTime);
                                }
                            }
                            else
                            {
                                // Normal case: the open candle changed, so the host bar is
                                // rewritten with the start time saved when the candle began.
                                updateBar(bars, _currentCandle.Open, _currentCandle.High, _currentCandle.Low, _currentCandle.Close, barTime, _currentCandle.Volume, isRealTime);
                            }
                        }
                    }
                }


            }
            // Recorded after every call, whatever the tick type, so LastTickTimeStamp and
            // LastTickId follow the feed and not the candles.
            _lastTickTimeStamp = time;
            _lastTickId = tickId;

        }

        /// <summary>
        /// Draws one candle at a bar index, in layers: the body fill, then the volume cluster
        /// overlays, then the wicks, the current-bar highlight and the body outline. Outside narrow
        /// mode it then draws the per-price bid and ask numbers and the net and COT text. It reads
        /// the pens, colors, thresholds and flags set by AddDataClassification, AddExhaustion,
        /// AddVolumeCluster and AddVolumeCluster2, so those must be set before it runs.
        /// </summary>
        public void DrawCandle(ChartControl chartControl, Graphics graphics, Bars bars, TORDETORCandle candle, int barIndex)
        {
            Pen bodyPen = new Pen(Color.Gray, 2);
            Pen wickPen = new Pen(Color.Gray, 2);
            Brush brush = null;
            // Fallback fill used when a body background color is Transparent; its 1x1 rectangle
            // and transparent start color give an effectively blank body.
            Brush defaultBrush = new LinearGradientBrush(new Rectangle(1, 1, 1, 1), Color.Transparent, Color.White, 180);
            List<TORDETORCandleRow> rows = candle.CandleRows;
            double tickSize = bars.Instrument.MasterInstrument.TickSize;

            int lastPriceY = chartControl.GetYByValue(bars, bars.LastPrice);
            int width = (chartControl.BarSpace * 25) / 100;
            // Same 25% gap rule as EraseCandleArea, but a zero half width is raised to 1. With
            // BarSpace 1, (1 - 0) / 2 = 0 becomes 1, so the body and text boxes are at least 2 px
            // wide.
            int halfWidth = ((chartControl.BarSpace - width) / 2 == 0) ? 1 : (chartControl.BarSpace - width) / 2;

            int height = chartControl.GetYByValue(bars, bars.LastPrice - tickSize) - (lastPriceY - 1);
            int yMargin = height / 2;

            // Every y is moved up by half a row, so a price owns the row of height pixels centered
            // on its line; bottoms of rows are therefore y + height.
            int openY = chartControl.GetYByValue(bars, candle.Open) - yMargin;
            int closeY = chartControl.GetYByValue(bars, candle.Close) - yMargin;
            int highY = chartControl.GetYByValue(bars, candle.High) - yMargin;
            int lowY = chartControl.GetYByValue(bars, candle.Low) - yMargin;
            bool isExhaustionHigh = false;
            bool isExhaustionLow = false;

            int barX = chartControl.GetXByBarIdx(bars, barIndex) - halfWidth;

            // Refreshes the candle's trade-size-filtered bid and ask dictionaries with the current
            // filter before they are read in the row loop below.
            candle.UpdateDataTradeSizeFiltered(_dcTradeSizeFilter, _dcTradeSizeFilterType);

            // Wick color follows the probe direction; a candle without a probe uses the neutral
            // pen.
            if (candle.ProbeDirection == TORDETORDirection.Up)
                wickPen = _dcWickUp;
            else if (candle.ProbeDirection == TORDETORDirection.Down)
                wickPen = _dcWickDown;
            else
                wickPen = _dcNutral;

            Rectangle bodyRect;
            int upperWickStart, upperWickEnd, lowerWickStart, lowerWickEnd;

            // Up candle: the body spans from the top of the close row to the bottom of the open
            // row. With openY 120, closeY 100 and height 10, the rectangle is y 100, height 30
            // (three rows). The upper wick runs from high to the body top, and the lower wick from
            // the open row bottom to the low row bottom.
            if (candle.Close > candle.Open)
            {
                bodyPen = _dcBodyUp;
                bodyRect = new Rectangle(barX, closeY, halfWidth * 2, (openY - closeY) + height);
                // A Transparent background means the default brush is used. Otherwise the shared
                // gradient flag picks between a gradient to white and a solid fill; up and neutral
                // bodies use angle 180 and down bodies angle 0.
                if (_dcBodyUpBackgroundColor != Color.Transparent)
                    if (_showGradientColorNinja)
                    {
                        brush = new LinearGradientBrush(bodyRect, _dcBodyUpBackgroundColor, Color.White, 180);
                    }
                    else
                    {
                        brush = new SolidBrush(_dcBodyUpBackgroundColor);
                    }
                else
                    brush = defaultBrush;
                upperWickStart = highY;
                upperWickEnd = closeY;
                lowerWickStart = openY + height;
                lowerWickEnd = lowY + height;
            }
            else if (candle.Close < candle.Open)
            {
                // Down candle: mirror of the up case, with the body from the top of the open row
                // to the bottom of the close row and the wicks attached to open above and close
                // below.
                bodyPen = _dcBodyDown;
                bodyRect = new Rectangle(barX, openY, halfWidth * 2, (closeY - openY) + height);
                if (_dcBodyDownBackgroundColor != Color.Transparent)
                    if (_showGradientColorNinja)
                    {
                        brush = new LinearGradientBrush(bodyRect, _dcBodyDownBackgroundColor, Color.White, 0f);
                    }
                    else
                    {
                        brush = new SolidBrush(_dcBodyDownBackgroundColor);
                    }
                else
                    brush = defaultBrush;
                upperWickStart = highY;
                upperWickEnd = openY;
                lowerWickStart = closeY + height;
                lowerWickEnd = lowY + height;
            }
            else
            {
                // Open equals close: the body is the single open row, and both wicks attach to
                // that row.
                bodyPen = _dcNutral;
                bodyRect = new Rectangle(barX, openY, halfWidth * 2, height);
                if (_dcBodyNeutralBackgroundColor != Color.Transparent)
                    if (_showGradientColorNinja)
                    {
                        brush = new LinearGradientBrush(bodyRect, _dcBodyNeutralBackgroundColor, Color.White, 180);
                    }
                    else
                    {
                        brush = new SolidBrush(_dcBodyNeutralBackgroundColor);
                    }
                else
                    brush = defaultBrush;
                upperWickStart = highY;
                upperWickEnd = openY;
                lowerWickStart = closeY + height;
                lowerWickEnd = lowY + height;
            }

            if (halfWidth > 0)
                graphics.FillRectangle(brush, bodyRect);

            // Exhaustion is only tested when the study is added and either the show-after-probe
            // option is off or the candle has a probe direction; otherwise both flags stay false
            // and full wicks are drawn.
            if (_isExhaustionAdded)
            {
                if (!_showAfterProbe || candle.ProbeDirection != TORDETORDirection.None)
                {
                    isExhaustionHigh = IsExhaustionHigh(rows, _exhaustionPattern, _exaLogic);
                    isExhaustionLow = IsExhaustionLow(rows, _exhaustionPattern, _exaLogic);
                }
            }

            // Cluster overlays are drawn after the body fill and before the wicks and outline, so
            // they sit on the body but under the wick lines and the border.
            if (_isVolumeClusterAdded)
                DrawVolumeCluster(bars, chartControl, graphics, candle, barIndex, _vca, _rv, _iv, _vcColors, _showSecondaryColor, _showAdditionalColor, _showPeriodClassification);

            if (_isVolumeCluster2Added)
                DrawVolumeCluster2(bars, chartControl, graphics, candle, barIndex, _vca2, _vcColors2, _showPeriodClassification, _vap);


            // On exhaustion the upper wick starts one row lower (upperWickStart + height), leaving
            // the high row without a wick line. When the high is already the body edge, no line is
            // drawn at all.
            if (isExhaustionHigh)
            {
                if (upperWickStart != upperWickEnd)
                    graphics.DrawLine(wickPen, barX + halfWidth, upperWickStart + height, barX + halfWidth, upperWickEnd);
            }
            else
                graphics.DrawLine(wickPen, barX + halfWidth, upperWickStart, barX + halfWidth, upperWickEnd);


            // Mirror for the low: the lower wick ends one row higher, and nothing is drawn when
            // the low row is the body edge.
            if (isExhaustionLow)
            {
                if (lowerWickStart != lowerWickEnd)
                    graphics.DrawLine(wickPen, barX + halfWidth, lowerWickStart, barX + halfWidth, lowerWickEnd - height);
            }
            else
                graphics.DrawLine(wickPen, barX + halfWidth, lowerWickStart, barX + halfWidth, lowerWickEnd);

            // The trade and quote highlight is only drawn on the bar the series is currently
            // building, and never in narrow mode.
            if (!_dcIsNarrow)
            {
                if (bars.CurrentBar == barIndex)
                {
                    DrawLastTradeHighlight(chartControl, graphics, bars, barIndex);
                }
            }

            graphics.DrawRectangle(bodyPen, bodyRect);

            // Narrow mode stops after the outline: no per-price numbers and no net or COT labels.
            if (_dcIsNarrow)
                return;

            Font bidFont = new System.Drawing.Font(chartControl.Font.FontFamily, chartControl.Font.Size, chartControl.Font.Style);
            Font askFont = new System.Drawing.Font(chartControl.Font.FontFamily, chartControl.Font.Size, chartControl.Font.Style);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Each row gets an independent style for its bid and ask number, taken from the first
            // matching case in the order zero, strong, weak, positive, negative. With ITV 2 and
            // TTV -2: ratio 0 is zero, 3 is strong, 1 is positive, -1 is negative and -3 is weak.
            // A row whose case is switched off, or that matches none, shows no number on that
            // side.
            foreach (TORDETORCandleRow row in rows)
            {
                Brush bidBrush = new SolidBrush(chartControl.AxisColor);
                Brush askBrush = new SolidBrush(chartControl.AxisColor);
                bool isBidColorified = false, isAskColorified = false;

                if (row.BidRatio == 0 && _dcColors.ShowZeroColor)
                {
                    isBidColorified = true;

                    // For zero, positive and negative cases, the custom color replaces the axis
                    // color only under the Custom color code; strong and weak always use their own
                    // colors. The font size is set in every case.
                    if (_dcColors.ColorCode == ColorCodeType.Custom)
                        bidBrush = new SolidBrush(_dcColors.Color1);
                    bidFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor1, chartControl.Font.Style);
                }
                else if (row.BidRatio >= _dcITV && _dcColors.ShowStrongColor)
                {
                    isBidColorified = true;

                    bidBrush = new SolidBrush(_dcColors.Color2);
                    bidFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor2, chartControl.Font.Style);
                }
                else if (row.BidRatio <= _dcTTV && _dcColors.ShowWeakColor)
                {
                    isBidColorified = true;

                    bidBrush = new SolidBrush(_dcColors.Color3);
                    bidFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor3, chartControl.Font.Style);
                }
                else if (row.BidRatio > 0 && row.BidRatio < _dcITV && _dcColors.ShowPositiveColor)
                {
                    isBidColorified = true;

                    if (_dcColors.ColorCode == ColorCodeType.Custom)
                        bidBrush = new SolidBrush(_dcColors.Color4);
                    bidFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor4, chartControl.Font.Style);
                }
                else if (row.BidRatio > _dcTTV && row.BidRatio < 0 && _dcColors.ShowNegativeColor)
                {
                    isBidColorified = true;

                    if (_dcColors.ColorCode == ColorCodeType.Custom)
                        bidBrush = new SolidBrush(_dcColors.Color5);
                    bidFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor5, chartControl.Font.Style);
                }

                if (row.AskRatio == 0 && _dcColors.ShowZeroColor)
                {
                    isAskColorified = true;

                    if (_dcColors.ColorCode == ColorCodeType.Custom)
                        askBrush = new SolidBrush(_dcColors.Color6);
                    askFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor6, chartControl.Font.Style);
                }
                else if (row.AskRatio >= _dcITV && _dcColors.ShowStrongColor)
                {
                    isAskColorified = true;

                    askBrush = new SolidBrush(_dcColors.Color7);
                    askFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor7, chartControl.Font.Style);
                }
                else if (row.AskRatio <= _dcTTV && _dcColors.ShowWeakColor)
                {
                    isAskColorified = true;

                    askBrush = new SolidBrush(_dcColors.Color8);
                    askFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor8, chartControl.Font.Style);
                }
                else if (row.AskRatio > 0 && row.AskRatio < _dcITV && _dcColors.ShowPositiveColor)
                {
                    isAskColorified = true;

                    if (_dcColors.ColorCode == ColorCodeType.Custom)
                        askBrush = new SolidBrush(_dcColors.Color9);
                    askFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor9, chartControl.Font.Style);
                }
                else if (row.AskRatio > _dcTTV && row.AskRatio < 0 && _dcColors.ShowNegativeColor)
                {
                    isAskColorified = true;

                    if (_dcColors.ColorCode == ColorCodeType.Custom)
                        askBrush = new SolidBrush(_dcColors.Color10);
                    askFont = new System.Drawing.Font(chartControl.Font.FontFamily, _dcColors.SizeColor10, chartControl.Font.Style);
                }

                int rowY = chartControl.GetYByValue(bars, row.PriceScale) - yMargin;
                if (isBidColorified)
                {
                    Rectangle requiredRect = new Rectangle(barX, rowY, halfWidth, height);
                    // With the trade size filter active, the number comes from the filtered bid
                    // dictionary keyed by the row price times MULTIPLR, is shown only when
                    // positive, and ignores the show-zero option. Without the filter, zero volumes
                    // show only when that option is on.
                    if (_dcTradeSizeFilter != 0 && _dcTradeSizeFilterType != TORDETORTradeSizeFilterType.None)
                    {
                        long key = Convert.ToInt64(row.PriceScale * MULTIPLR);
                        if (candle.CandleRowsTradeFilteredBid.ContainsKey(key))
                        {
                            long bidValue = candle.CandleRowsTradeFilteredBid[key];
                            if (bidValue > 0)
                                graphics.DrawString(bidValue.ToString(), bidFont, bidBrush, requiredRect, sf);
                        }
                    }
                    else
                    {
                        if (_dcShowZeroValues || row.BidVolume > 0)
                            graphics.DrawString(row.BidVolume.ToString(), bidFont, bidBrush, requiredRect, sf);
                    }
                }

                if (isAskColorified)
                {
                    // Ask numbers use the right half of the bar, starting at barX + halfWidth, and
                    // follow the same filter and zero rules as the bid side.
                    Rectangle requiredRect = new Rectangle(barX + halfWidth, rowY, halfWidth, height);
                    if (_dcTradeSizeFilter != 0 && _dcTradeSizeFilterType != TORDETORTradeSizeFilterType.None)
                    {
                        long key = Convert.ToInt64(row.PriceScale * MULTIPLR);
                        if (candle.CandleRowsTradeFilteredAsk.ContainsKey(key))
                        {
                            long askValue = candle.CandleRowsTradeFilteredAsk[key];
                            if (askValue > 0)
                                graphics.DrawString(askValue.ToString(), askFont, askBrush, requiredRect, sf);
                        }
                    }
                    else
                    {
                        if (_dcShowZeroValues || row.AskVolume > 0)
                            graphics.DrawString(row.AskVolume.ToString(), askFont, askBrush, requiredRect, sf);
                    }
                }
            }


            // Layout of the label line. When both net and COT are shown, each box loses 3 px to
            // make room for a 6 px slash. With halfWidth 15: net at barX is 12 wide, the slash at
            // barX + 12 is 6 wide, and COT at barX + 18 is 12 wide, which fills the 30 px bar.
            int availableWidth = halfWidth;
            int widthFromPercentage = halfWidth;
            if (_dcShowNet && _dcShowCot)
            {
                availableWidth -= 3;
                widthFromPercentage -=3;
            }
            if (_dcShowNet)
            {
                Font netFont = new System.Drawing.Font(chartControl.Font.FontFamily, NetFontSize, chartControl.Font.Style);
                Brush netBrush = new SolidBrush(NetFontColor);
                int net = candle.NetVolume;
                string texttodraw = net.ToString();

                Rectangle requiredRect;
                // An upward probe puts the label one row above the high row. Any other direction,
                // including none, puts it 2 px below the bottom of the low row.
                if (candle.ProbeDirection == TORDETORDirection.Up)
                    requiredRect = new Rectangle(barX, highY - height, availableWidth, height - 2);
                else
                    requiredRect = new Rectangle(barX, lowY + height + 2, availableWidth, height);

                // The box is cleared to the chart background first, so the text stays readable
                // over grid lines or cluster fills.
                graphics.FillRectangle(new SolidBrush(chartControl.BackColor), requiredRect);
                graphics.DrawString(texttodraw, netFont, netBrush, requiredRect, sf);
            }
            if (_dcShowCot)
            {
                string texttodraw = "";
                Font cotFont = new System.Drawing.Font(chartControl.Font.FontFamily, CotFontSize, chartControl.Font.Style);
                Brush cotBrush = new SolidBrush(CotFontColor);

                string cot = candle.CotVolume.ToString();

                Rectangle requiredRect1;

                // The slash is drawn in the axis font and color only when the net value sits to
                // its left, and the COT box then shifts right past it.
                if (_dcShowNet)
                {
                    texttodraw = "/";
                    Font axisFont = new System.Drawing.Font(chartControl.Font.FontFamily, chartControl.Font.Size, chartControl.Font.Style);
                    Brush axisBrush = new SolidBrush(chartControl.AxisColor);

                    if (candle.ProbeDirection == TORDETORDirection.Up)
                        requiredRect1 = new Rectangle(barX + availableWidth, highY - height, 6, height - 2);
                    else
                        requiredRect1 = new Rectangle(barX + availableWidth, lowY + height + 2, 6, height);

                    graphics.FillRectangle(new SolidBrush(chartControl.BackColor), requiredRect1);
                    graphics.DrawString(texttodraw, axisFont, axisBrush, requiredRect1, sf);

                    availableWidth += 6;
                }

                if (candle.ProbeDirection == TORDETORDirection.Up)
                    requiredRect1 = new Rectangle(barX + availableWidth, highY - height, widthFromPercentage, height - 2);
                else
                    requiredRect1 = new Rectangle(barX + availableWidth, lowY + height + 2, widthFromPercentage, height);

                graphics.FillRectangle(new SolidBrush(chartControl.BackColor), requiredRect1);
                graphics.DrawString(cot, cotFont, cotBrush, requiredRect1, sf);
            }
        }

        /// <summary>
        /// Paint pass for the visible bars. It saves the chart's current bar width into the slot
        /// for the current mode, then clears the background under each visible candle; it does not
        /// draw candles itself. Without the data classification study, or with no candles yet, it
        /// shows the status message instead.
        /// </summary>
        public void PaintBar(ChartControl chartControl, Graphics graphics, Bars bars, int fromIdx, int toIdx, Rectangle bounds, int barWidth, bool isDirectIQFeed, bool isHistoricalDownloadCompleted, DateTime lastHistoricalTickTime)
        {
            if (_isDataClassificationAdded)
            {
                if (_dcIsNarrow)
                {
                    _narrowBarWidth = bars.BarsData.ChartStyle.BarWidthUI;
                }
                else
                {
                    _normalBarWidth = bars.BarsData.ChartStyle.BarWidthUI;
                }

                // Turns the inclusive last index into an exclusive bound: toIdx 10 becomes 11, so
                // bar 10 is erased. The loop is also capped by the candle count, so bars without a
                // candle are skipped.
                if (toIdx >= 0 && toIdx < bars.Count)
                    toIdx = toIdx + 1;

                if (_candles.Count > 0)
                {
                    for (int i = fromIdx; i < toIdx && i < _candles.Count; i++)
                    {
                        EraseCandleArea(chartControl, graphics, bars, _candles[i], i);
                    }
                }
                else
                    DrawStatusMessage(chartControl, graphics, bounds, isDirectIQFeed, isHistoricalDownloadCompleted, lastHistoricalTickTime);

            }
            else
                DrawStatusMessage(chartControl, graphics, bounds, isDirectIQFeed, isHistoricalDownloadCompleted, lastHistoricalTickTime);

        }

        /// <summary>
        /// Stores the data classification settings and adjusts the chart: grid lines, bar width and
        /// bar spacing. The bar width logic keeps one saved width per mode. The first call records
        /// the chart's width (in narrow mode a width of 150 is first replaced by 20). Later calls
        /// restore the saved width of the requested mode when the mode changes, or use 20 or 150
        /// when that mode never had a width recorded.
        /// </summary>
        public void AddDataClassification(ChartControl chartControl, Bars bars, int tradeSizeFilter, TORDETORTradeSizeFilterType tradeSizeFilterType, double dcITV, double dcTTV, bool dcIsNarrow, bool dcShowNet, bool dcShowCot, Pen bodyUp, Pen bodyDown, Pen neutral, Pen wickUp, Pen wickDown, OFADCColorParameter dcColors, bool showZeroValues, Color bodyUpBackgroundColor, Color bodyDownBackgroundColor, Color bodyNeutralBackgroundColor, bool showGradientColor)
        {
            // This gradient flag is the one DrawCandle uses for body fills, separate from the two
            // cluster gradient flags.
            _showGradientColorNinja = showGradientColor;
            if (dcIsNarrow)
            {
                if (!_isDefaultValueSet)
                {
                    if (bars.BarsData.ChartStyle.BarWidthUI == 150)
                        bars.BarsData.ChartStyle.BarWidthUI = 20;

                    _narrowBarWidth = bars.BarsData.ChartStyle.BarWidthUI;

                    _isDefaultValueSet = true;
                }
                else
                {
                    if (_narrowBarWidth == -1)
                    {
                        _narrowBarWidth = 20;
                        bars.BarsData.ChartStyle.BarWidthUI = _narrowBarWidth;
                    }
                    else
                    {
                        // Compares against the mode stored by the previous call; _dcIsNarrow is
                        // only overwritten further down, so this test must stay before that
                        // assignment.
                        if (dcIsNarrow != _dcIsNarrow)
                            bars.BarsData.ChartStyle.BarWidthUI = _narrowBarWidth;
                    }
                }
            }
            else
            {
                if (!_isDefaultValueSet)
                {
                    _normalBarWidth = bars.BarsData.ChartStyle.BarWidthUI;

                    _isDefaultValueSet = true;
                }
                else
                {
                    if (_normalBarWidth == -1)
                    {
                        _normalBarWidth = 150;
                        bars.BarsData.ChartStyle.BarWidthUI = _normalBarWidth;
                    }
                    else
                    {
                        if (dcIsNarrow != _dcIsNarrow)
                            bars.BarsData.ChartStyle.BarWidthUI = _normalBarWidth;
                    }
                }
            }

            chartControl.VerticalGridLines = false;
            chartControl.HorizontalGridLinesPen.Color = Color.DimGray;
            // Bar spacing follows the chosen bar width, so all box widths in the drawing methods
            // (25% gap, halfWidth) scale with it.
            chartControl.BarSpace = bars.BarsData.ChartStyle.BarWidthUI;
 
            _dcTradeSizeFilter = tradeSizeFilter;
            _dcTradeSizeFilterType = tradeSizeFilterType;
            _dcITV = dcITV;
            _dcTTV = dcTTV;
            _dcIsNarrow = dcIsNarrow;
            _dcShowCot = dcShowCot;
            _dcShowNet = dcShowNet;
            _dcBodyUp = bodyUp;
            _dcBodyDown = bodyDown;
            _dcNutral = neutral;
            _dcWickUp = wickUp;
            _dcWickDown = wickDown;
            _dcColors = dcColors;
            _dcShowZeroValues = showZeroValues;
            _dcBodyUpBackgroundColor = bodyUpBackgroundColor;
            _dcBodyDownBackgroundColor = bodyDownBackgroundColor;
            _dcBodyNeutralBackgroundColor = bodyNeutralBackgroundColor;

            _isDataClassificationAdded = true;
        }

        #endregion

        #endregion

        #region volumeclaster
        #region Private Variables
        private bool _isVolumeClusterAdded;
        private bool _isVolumeCluster2Added;
        private bool _showSecondaryColor;
        private bool _showAdditionalColor;
        private bool _showPeriodClassification;

        /// <summary>
        /// Three separate gradient switches: candle bodies, cluster 1 drawn with the candles and
        /// cluster 2 drawn with the candles. Each Add method sets only its own switch.
        /// </summary>
        private bool _showGradientColorNinja;
        private bool _showGradientColorVCA;
        private bool _showGradientColorVCA2;

        private bool _showPOC;
        private bool _showCluster;
        private bool _showValueArea;
        private bool _showVWAP;

        /// <summary>
        /// Multiplier applied to a third of the highest Sum3 to get the threshold for secondary and
        /// additional cluster rows.
        /// </summary>
        private double _vca;
        /// <summary>
        /// Percent of the bar's profile volume that the cluster area must hold; DrawCandle passes
        /// it as the vca argument of DrawVolumeCluster2.
        /// </summary>
        private int _vca2;
        /// <summary>
        /// Tick distances for the period classification: the responsive value is the lower bound
        /// and the initiating value the upper bound (see CalculateVolumeCluster).
        /// </summary>
        private int _rv;
        private int _iv;
        /// <summary>
        /// Percent of the bar's profile volume that the value area must hold.
        /// </summary>
        private int _vap;
        private OFAVCColorPrameter _vcColors;
        private OFAVC2ColorPrameter _vcColors2;
        private OFAVC2ColorLogic _vc2ColorLogic;

        #endregion

        #region Pubilc Methods
        /// <summary>
        /// Draws the volume cluster of the painted bars in the panel being painted, for a " TORDETOR/VCA" in its own
        /// panel, with its own settings (the price panel's cluster is drawn with the candles, with the settings that
        /// AddVolumeCluster stored).
        /// </summary>
        public void PlotVolumeCluster(IndicatorBase indicator, ChartControl chartControl, Graphics graphics, double vca, int rv, int iv, OFAVCColorPrameter colors, bool showSecondaryColor, bool showAdditionalColor, bool showPeriodClassification, bool showGradientColor)
        {
            // Range bound: a last painted index inside the series becomes exclusive by adding one,
            // and one at or past the end is clamped to the bar count. With 100 bars, 99 becomes
            // 100 and 120 becomes 100. The loop is also capped by the candle count.
            int firstBarPainted = chartControl.FirstBarPainted;
            int lastBarPainted = chartControl.LastBarPainted;

            if (lastBarPainted >= 0 && lastBarPainted < indicator.Bars.Count)
                lastBarPainted = lastBarPainted + 1;
            else if (lastBarPainted >= indicator.Bars.Count)
                lastBarPainted = indicator.Bars.Count;

            for (int i = firstBarPainted; i < lastBarPainted && i < Candles.Count; i++)
            {
                DrawVolumeCluster(indicator, chartControl, graphics, Candles[i], i, vca, rv, iv, colors, showSecondaryColor, showAdditionalColor, showPeriodClassification, showGradientColor);
            }
        }


        /// <summary>
        /// Stores the price-panel cluster settings read by DrawCandle. The Bars overload of
        /// DrawVolumeCluster takes its gradient choice and its classification-text switch from
        /// these fields, not from its own arguments.
        /// </summary>
        public void AddVolumeCluster(double vca, int rv, int iv, OFAVCColorPrameter colors, bool showSecondaryColor, bool showAdditionalColor, bool showPeriodClassification, bool showGradientColor)
        {
            _vca = vca;
            _rv = rv;
            _iv = iv;
            _vcColors = colors;
            _showSecondaryColor = showSecondaryColor;
            _showAdditionalColor = showAdditionalColor;
            _showPeriodClassification = showPeriodClassification;
            _showGradientColorVCA = showGradientColor;
            _isVolumeClusterAdded = true;
        }
        #endregion

        #region add and remove studies

        /// <summary>
        /// Enables exhaustion wicks in DrawCandle. The pattern rows are matched against the
        /// thresholds set by AddDataClassification.
        /// </summary>
        public void AddExhaustion(TORDETORExhaustionPattern exhaustionPattern, bool showAfterProbe, EXAMOALogic exalogic)
        {
            _isExhaustionAdded = true;
            _showAfterProbe = showAfterProbe;
            _exhaustionPattern = exhaustionPattern;
            _exaLogic = exalogic;
        }

        /// <summary>
        /// Each Remove method only clears its flag; the stored settings stay in place until the
        /// matching Add call replaces them.
        /// </summary>
        public void RemoveDataClassification()
        {
            _isDataClassificationAdded = false;
        }
        public void RemoveExhaustion()
        {
            _isExhaustionAdded = false;
        }
        public void RemoveVolumeCluster()
        {
            _isVolumeClusterAdded = false;
        }
        public void RemoveVolumeCluster2()
        {
            _isVolumeCluster2Added = false;
        }
        #endregion

        #region Exhaustion
        #region private varibale
        private bool _isExhaustionAdded;
        private bool _showAfterProbe;
        private TORDETORExhaustionPattern _exhaustionPattern;
        private EXAMOALogic _exaLogic;
        #endregion

        /// <summary>
        /// Tests the top of a candle for exhaustion. With user-defined logic, PatternHigh row i is
        /// matched against candle row Count - 1 - i, so pattern row 0 checks the last row in the
        /// list. Every pattern row needs both its bid and ask rule to pass. A candle with fewer
        /// rows than the pattern gives false, and so does a pattern with zero rows, since both
        /// flags start false. Otherwise the last four rows' Sum values must strictly fall toward
        /// the end of the list.
        /// </summary>
        public bool IsExhaustionHigh(List<TORDETORCandleRow> candleData, TORDETORExhaustionPattern exhaustionPattern, EXAMOALogic exaLogic)
        {
            if (exaLogic == EXAMOALogic.UserDefined)
            {
                if (candleData.Count >= exhaustionPattern.Rows)
                {
                    bool isBidConditionMeet = false;
                    bool isAskConditionMeet = false;

                    for (int i = 0; i < exhaustionPattern.Rows; i++)
                    {
                        TORDETORPatternRow patternRow = exhaustionPattern.PatternHigh[i];
                        TORDETORCandleRow candleRow = candleData[candleData.Count - i - 1];

                        // The rule types map to: ANY always passes, ZERO needs a ratio of 0,
                        // STRONG >= ITV, WEAK <= TTV, GREATERTHANWEAK > TTV, LESSTHANSTRONG < ITV,
                        // POSITIVETOSTRONG > 0 and NEGETIVETOWEAK < 0. A type not listed leaves
                        // the flag as the previous row set it.
                        switch (patternRow.Bid)
                        {
                            case TORDETORPatternType.ANY:
                                isBidConditionMeet = true;
                                break;

                            case TORDETORPatternType.ZERO:
                                if (candleRow.BidRatio == 0)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.STRONG:
                                if (candleRow.BidRatio >= _dcITV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.WEAK:
                                if (candleRow.BidRatio <= _dcTTV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.GREATERTHANWEAK:
                                if (candleRow.BidRatio > _dcTTV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.LESSTHANSTRONG:
                                if (candleRow.BidRatio < _dcITV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.POSITIVETOSTRONG:
                                if (candleRow.BidRatio > 0)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.NEGETIVETOWEAK:
                                if (candleRow.BidRatio < 0)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;
                        }

                        switch (patternRow.Ask)
                        {
                            case TORDETORPatternType.ANY:
                                isAskConditionMeet = true;
                                break;

                            case TORDETORPatternType.ZERO:
                                if (candleRow.AskRatio == 0)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.STRONG:
                                if (candleRow.AskRatio >= _dcITV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.WEAK:
                                if (candleRow.AskRatio <= _dcTTV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.GREATERTHANWEAK:
                                if (candleRow.AskRatio > _dcTTV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.LESSTHANSTRONG:
                                if (candleRow.AskRatio < _dcITV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.POSITIVETOSTRONG:
                                if (candleRow.AskRatio > 0)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.NEGETIVETOWEAK:
                                if (candleRow.AskRatio < 0)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;
                        }

                        // Stops at the first row that fails, so the check after the loop sees that
                        // row's failing flag and returns false.
                        if (!isBidConditionMeet || !isAskConditionMeet)
                            break;
                    }

                    if (isBidConditionMeet && isAskConditionMeet)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
            else
            {
                // Default logic needs more than three rows. With Sum values 50, 40, 30, 20 on rows
                // Count - 4 through Count - 1 it returns true; any equal or rising step, such as
                // 50, 40, 40, 20, returns false.
                if (candleData.Count > 3)
                {
                    if ((candleData[candleData.Count - 1].Sum < candleData[candleData.Count - 2].Sum) && (candleData[candleData.Count - 2].Sum < candleData[candleData.Count - 3].Sum) && (candleData[candleData.Count - 3].Sum < candleData[candleData.Count - 4].Sum))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of IsExhaustionHigh for the bottom of the candle. PatternLow row i is matched
        /// against candle row i, starting from the first row in the list. The default logic needs
        /// Sum to rise strictly over rows 0 to 3, for example 20, 30, 40, 50.
        /// </summary>
        public bool IsExhaustionLow(List<TORDETORCandleRow> candleData, TORDETORExhaustionPattern exhaustionPattern, EXAMOALogic exaLogic)
        {
            if (exaLogic == EXAMOALogic.UserDefined)
            {
                if (candleData.Count >= exhaustionPattern.Rows)
                {
                    bool isBidConditionMeet = false;
                    bool isAskConditionMeet = false;
                    for (int i = 0; i < exhaustionPattern.Rows; i++)
                    {
                        TORDETORPatternRow patternRow = exhaustionPattern.PatternLow[i];
                        TORDETORCandleRow candleRow = candleData[i];

                        switch (patternRow.Bid)
                        {
                            case TORDETORPatternType.ANY:
                                isBidConditionMeet = true;
                                break;

                            case TORDETORPatternType.ZERO:
                                if (candleRow.BidRatio == 0)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.STRONG:
                                if (candleRow.BidRatio >= _dcITV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.WEAK:
                                if (candleRow.BidRatio <= _dcTTV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.GREATERTHANWEAK:
                                if (candleRow.BidRatio > _dcTTV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.LESSTHANSTRONG:
                                if (candleRow.BidRatio < _dcITV)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.POSITIVETOSTRONG:
                                if (candleRow.BidRatio > 0)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.NEGETIVETOWEAK:
                                if (candleRow.BidRatio < 0)
                                {
                                    isBidConditionMeet = true;
                                }
                                else
                                {
                                    isBidConditionMeet = false;
                                }
                                break;
                        }

                        switch (patternRow.Ask)
                        {
                            case TORDETORPatternType.ANY:
                                isAskConditionMeet = true;
                                break;

                            case TORDETORPatternType.ZERO:
                                if (candleRow.AskRatio == 0)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.STRONG:
                                if (candleRow.AskRatio >= _dcITV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.WEAK:
                                if (candleRow.AskRatio <= _dcTTV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.GREATERTHANWEAK:
                                if (candleRow.AskRatio > _dcTTV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.LESSTHANSTRONG:
                                if (candleRow.AskRatio < _dcITV)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.POSITIVETOSTRONG:
                                if (candleRow.AskRatio > 0)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;

                            case TORDETORPatternType.NEGETIVETOWEAK:
                                if (candleRow.AskRatio < 0)
                                {
                                    isAskConditionMeet = true;
                                }
                                else
                                {
                                    isAskConditionMeet = false;
                                }
                                break;
                        }

                        // Same early exit as the high test: the first failing row ends the scan
                        // with a false result.
                        if (!isBidConditionMeet || !isAskConditionMeet)
                            break;
                    }

                    if (isBidConditionMeet && isAskConditionMeet)
                    {
                        return true;
                    }
                    else
                        return false;

                }
            }
            else
            {
                if (candleData.Count > 3)
                {
                    if ((candleData[0].Sum < candleData[1].Sum) && (candleData[1].Sum < candleData[2].Sum) && (candleData[2].Sum < candleData[3].Sum))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region volume cluster
        /// <summary>
        /// Cluster for the separate indicator panel; its gradient and classification-text choices
        /// come from the arguments. The tiers are filled in the order additional, secondary,
        /// primary, so primary rows end on top. Candles with fewer than three rows are skipped.
        /// </summary>
        public void DrawVolumeCluster(IndicatorBase indicator, ChartControl chartControl, Graphics graphics, TORDETORCandle candle, int barIndex, double vca, int rv, int iv, OFAVCColorPrameter colors, bool showSecondaryColor, bool showAdditionalColor, bool showPeriodClassification, bool showGradientColor)
        {
            if (candle.CandleRows.Count >= 3)
            {
                TORDETORPeriodClassificationType periodClassification;
                List<double> primaryPrices, secondaryPrices, additionalPrices;

                CalculateVolumeCluster(indicator.Instrument.MasterInstrument.TickSize, candle, vca, rv, iv, out periodClassification, out primaryPrices, out secondaryPrices, out additionalPrices);

                if (showAdditionalColor)
                    DrawVolumeClusterColor(3, indicator.Bars, chartControl, graphics, barIndex, additionalPrices, candle, periodClassification, colors, showGradientColor);

                if (showSecondaryColor)
                    DrawVolumeClusterColor(2, indicator.Bars, chartControl, graphics, barIndex, secondaryPrices, candle, periodClassification, colors, showGradientColor);

                DrawVolumeClusterColor(1, indicator.Bars, chartControl, graphics, barIndex, primaryPrices, candle, periodClassification, colors, showGradientColor);

                if (showPeriodClassification)
                    DrawVolumeClusterText(indicator.Bars, chartControl, graphics, barIndex, candle.High, candle.Low, candle.ProbeDirection, periodClassification);
            }
        }

        /// <summary>
        /// Price-panel cluster called from DrawCandle. The tier switches and the vca, rv and iv
        /// values come from the arguments, but the gradient and the classification text come from
        /// the fields set by AddVolumeCluster.
        /// </summary>
        public void DrawVolumeCluster(Bars bars, ChartControl chartControl, Graphics graphics, TORDETORCandle candle, int barIndex, double vca, int rv, int iv, OFAVCColorPrameter colors, bool showSecondaryColor, bool showAdditionalColor, bool showStructureChartClassification)
        {
            if (candle.CandleRows.Count >= 3)
            {
                TORDETORPeriodClassificationType periodClassification;
                List<double> primaryPrices, secondaryPrices, additionalPrices;

                CalculateVolumeCluster(bars.Instrument.MasterInstrument.TickSize, candle, vca, rv, iv, out periodClassification, out primaryPrices, out secondaryPrices, out additionalPrices);

                if (showAdditionalColor)
                    DrawVolumeClusterColor(3, bars, chartControl, graphics, barIndex, additionalPrices, candle, periodClassification, colors, _showGradientColorVCA);

                if (showSecondaryColor)
                    DrawVolumeClusterColor(2, bars, chartControl, graphics, barIndex, secondaryPrices, candle, periodClassification, colors, _showGradientColorVCA);

                DrawVolumeClusterColor(1, bars, chartControl, graphics, barIndex, primaryPrices, candle, periodClassification, colors, _showGradientColorVCA);

                if (_showPeriodClassification)
                    DrawVolumeClusterText(bars, chartControl, graphics, barIndex, candle.High, candle.Low, candle.ProbeDirection, periodClassification);
            }

        }

        /// <summary>
        /// Splits a candle's rows into cluster tiers and classifies the candle. Around each row
        /// with the highest Sum3, that row and its direct neighbours form a window. The window's
        /// largest Sum is primary, and other window rows reaching the threshold are secondary. Rows
        /// left in the list that reach the threshold are additional. The classification compares
        /// the primary price with the high or low in ticks. It returns the primary price used for
        /// that comparison, or 0 when there are fewer than three rows, no primary rows or no probe
        /// direction.
        /// </summary>
        public double CalculateVolumeCluster(double TickSize, TORDETORCandle candle, double VolumeClusterAverage, int _responsiveValue, int _initiatingValue, out TORDETORPeriodClassificationType periodClassification, out List<double> primaryPrices, out List<double> secondaryPrices, out List<double> additionalPrices)
        {

            List<TORDETORCandleRow> candleData = candle.CandleRows;

            periodClassification = TORDETORPeriodClassificationType.None;
            primaryPrices = new List<double>();
            secondaryPrices = new List<double>();
            additionalPrices = new List<double>();

            if (candleData.Count >= 3)
            {

                int maxSum3 = candleData.Max(r => r.Sum3);
                // Threshold: maxSum3 / 3 uses integer division before the multiplier. With maxSum3
                // 100 and a multiplier of 2, 100 / 3 = 33 and 33 * 2 = 66, so rows need a Sum of
                // 66 or more.
                int clusterValue = Convert.ToInt32(((maxSum3 / 3) * VolumeClusterAverage));
                // Every row sharing the highest Sum3 is a peak, so equal peaks each build their
                // own window.
                List<TORDETORCandleRow> foundRows = candleData.FindAll(r => r.Sum3.Equals(maxSum3));

                foreach (TORDETORCandleRow row in foundRows)
                {
                    int index = candleData.IndexOf(row);
                    List<TORDETORCandleRow> list = new List<TORDETORCandleRow>();
                    TORDETORCandleRow clusterRow;
                    // The window takes the row above and below only when they exist, so a peak at
                    // either end of the list has a two-row window.
                    if (index > 0)
                    {
                        clusterRow = candle.CandleRows[index - 1];
                        list.Add(clusterRow);
                    }

                    list.Add(row);
                    if (index < candleData.Count - 1)
                    {
                        clusterRow = candle.CandleRows[index + 1];
                        list.Add(clusterRow);
                    }


                    // Ties for the highest Sum in the window all become primary.
                    int mostHigh = list.Max(r => r.Sum);

                    foreach (TORDETORCandleRow r in list)
                    {
                        if (r.Sum.Equals(mostHigh))
                        {
                            primaryPrices.Add(r.PriceScale);
                        }
                        else if (r.Sum >= clusterValue)
                        {
                            secondaryPrices.Add(r.PriceScale);
                        }
                        // Window rows are removed from the list before the remaining-row scan, so
                        // they cannot also be counted as additional. With several peaks, later
                        // peaks are looked up in this shortened list, and the scan below runs once
                        // per peak.
                        candleData.Remove(r);
                    }

                    foreach (TORDETORCandleRow r in candleData)
                    {
                        if (r.Sum >= clusterValue)
                        {
                            additionalPrices.Add(r.PriceScale);
                        }
                    }
                }

                if (primaryPrices.Count > 0)
                {
                    if (candle.ProbeDirection == TORDETORDirection.Up)
                    {
                        double priceVCH = primaryPrices.Max();
                        // Up probe: ticks from the candle high down to the highest primary price.
                        // With tick 0.25, high 100.00 and primary 99.00, position = 4.
                        int position = Convert.ToInt32(((candle.High - priceVCH) / TickSize));

                        // With iv 3 and rv 2: position 4 > 2 gives BIT, position 1 < 2 gives RS,
                        // and position 2 gives NAU. A position equal to iv already passes the
                        // first test, so NAU only covers rv through iv - 1.
                        if (position > (_initiatingValue - 1))
                            periodClassification = TORDETORPeriodClassificationType.BIT;
                        else if (position < _responsiveValue)
                            periodClassification = TORDETORPeriodClassificationType.RS;
                        else if (position >= _responsiveValue && position <= _initiatingValue)
                            periodClassification = TORDETORPeriodClassificationType.NAU;

                        return priceVCH;
                    }
                    else if (candle.ProbeDirection == TORDETORDirection.Down)
                    {
                        double priceVCL = primaryPrices.Min();
                        // Down probe: ticks from the lowest primary price down to the candle low.
                        // The same thresholds give SIT, RB or NAD.
                        int position = Convert.ToInt32((priceVCL - candle.Low) / TickSize);

                        if (position > (_initiatingValue - 1))
                            periodClassification = TORDETORPeriodClassificationType.SIT;
                        else if (position < _responsiveValue)
                            periodClassification = TORDETORPeriodClassificationType.RB;
                        else if (position >= _responsiveValue && position <= _initiatingValue)
                            periodClassification = TORDETORPeriodClassificationType.NAD;

                        return priceVCL;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Fills one full-width row per price in the list with the color for a tier (1 primary, 2
        /// secondary, 3 additional). The base colors are the static Primery, Secondary and
        /// Additional colors. A candle with a probe direction instead uses the tier's color for its
        /// period classification; a classification of None keeps the base color.
        /// </summary>
        public void DrawVolumeClusterColor(int colorCode, Bars bars, ChartControl chartControl, Graphics graphics, int barIndex, List<double> prices, TORDETORCandle candle, TORDETORPeriodClassificationType periodClassification, OFAVCColorPrameter VolumeClusterColors, bool _showGradientColor)
        {

            Brush brush = null;


            double tickSize = bars.Instrument.MasterInstrument.TickSize;
            double lastPrice = bars.LastPrice;

            int lastPriceY = chartControl.GetYByValue(bars, lastPrice);
            int height = chartControl.GetYByValue(bars, lastPrice - tickSize) - (lastPriceY - 1);

            int width = (chartControl.BarSpace * 25) / 100;
            int halfWidth = (chartControl.BarSpace - width) / 2;
            int yMargin = height / 2;

            int barX = chartControl.GetXByBarIdx(bars, barIndex) - halfWidth;

            foreach (double price in prices)
            {
                int rowY = chartControl.GetYByValue(bars, price) - yMargin;
                Rectangle rowRect = new Rectangle(barX, rowY, halfWidth * 2, height);
                float gradientAngle = 183;
                // Placeholder brush, built before the angle is chosen below. It is what gets used
                // when gradients are on but halfWidth is 0, and for any tier number other than 1,
                // 2 or 3.
                brush = new LinearGradientBrush(new Rectangle(1, 1, 1, 1), OFAVCColorPrameter.Primery, Color.White, gradientAngle);

                // Gradients run at angle 183, or at 0 for down candles, matching the body gradient
                // direction in DrawCandle.
                if (candle.Close < candle.Open)
                    gradientAngle = 0;

                if (colorCode == 1)
                {
                    if (!_showGradientColor)
                    {
                        brush = new SolidBrush(OFAVCColorPrameter.Primery);
                    }
                    else if (halfWidth > 0)
                    {
                        brush = new LinearGradientBrush(rowRect, OFAVCColorPrameter.Primery, Color.White, gradientAngle);
                    }

                    if (candle.ProbeDirection != TORDETORDirection.None)
                    {
                        switch (periodClassification)
                        {
                            case TORDETORPeriodClassificationType.BIT:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.BITColor1);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.BITColor1, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.SIT:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.SITColor1);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.SITColor1, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.RS:
                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.RSColor1);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.RSColor1, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.RB:
                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.RBColor1);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.RBColor1, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.NAU:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.NAUColor1);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.NAUColor1, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.NAD:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.NADColor1);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.NADColor1, Color.White, gradientAngle);
                                }

                                break;
                        }
                    }
                }

                if (colorCode == 2)
                {
                    if (!_showGradientColor)
                    {
                        brush = new SolidBrush(OFAVCColorPrameter.Secondary);
                    }
                    else if (halfWidth > 0)
                    {
                        brush = new LinearGradientBrush(rowRect, OFAVCColorPrameter.Secondary, Color.White, gradientAngle);
                    }

                    if (candle.ProbeDirection != TORDETORDirection.None)
                    {
                        switch (periodClassification)
                        {
                            case TORDETORPeriodClassificationType.BIT:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.BITColor2);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.BITColor2, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.SIT:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.SITColor2);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.SITColor2, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.RS:
                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.RSColor2);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.RSColor2, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.RB:
                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.RBColor2);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.RBColor2, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.NAU:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.NAUColor2);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.NAUColor2, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.NAD:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.NADColor2);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.NADColor2, Color.White, gradientAngle);
                                }

                                break;
                        }
                    }
                }

                if (colorCode == 3)
                {
                    if (!_showGradientColor)
                    {
                        brush = new SolidBrush(OFAVCColorPrameter.Additional);
                    }
                    else if (halfWidth > 0)
                    {
                        brush = new LinearGradientBrush(rowRect, OFAVCColorPrameter.Additional, Color.White, gradientAngle);
                    }

                    if (candle.ProbeDirection != TORDETORDirection.None)
                    {
                        switch (periodClassification)
                        {
                            case TORDETORPeriodClassificationType.BIT:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.BITColor3);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.BITColor3, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.SIT:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.SITColor3);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.SITColor3, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.RS:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.RSColor3);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.RSColor3, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.RB:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.RBColor3);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.RBColor3, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.NAU:

                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.NAUColor3);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.NAUColor3, Color.White, gradientAngle);
                                }

                                break;

                            case TORDETORPeriodClassificationType.NAD:
                                if (!_showGradientColor)
                                {
                                    brush = new SolidBrush(VolumeClusterColors.NADColor3);
                                }
                                else if (halfWidth > 0)
                                {
                                    brush = new LinearGradientBrush(rowRect, VolumeClusterColors.NADColor3, Color.White, gradientAngle);
                                }

                                break;
                        }
                    }
                }

                // Fills the row with whichever brush the tier and classification left; rows at the
                // same price drawn later by a higher tier cover this one.
                graphics.FillRectangle(brush, rowRect);
            }
        }

        /// <summary>
        /// Writes the period classification name for a candle with a probe direction. It goes two
        /// rows above the high row for an up probe, bottom-aligned, or two rows below the low row
        /// for a down probe, top-aligned. With height 10 and highy 100, the up box starts at y 80.
        /// The box is cleared to the background first.
        /// </summary>
        public void DrawVolumeClusterText(Bars bars, ChartControl chartControl, Graphics graphics, int barIndex, double high, double low, TORDETORDirection probeDirection, TORDETORPeriodClassificationType periodClassification)
        {
            if (probeDirection != TORDETORDirection.None)
            {
                int lastPriceY = chartControl.GetYByValue(bars, bars.LastPrice);
                int height = chartControl.GetYByValue(bars, bars.LastPrice - bars.Instrument.MasterInstrument.TickSize) - (lastPriceY - 1);
                int width = (chartControl.BarSpace * 25) / 100;
                int halfWidth = (chartControl.BarSpace - width) / 2;
                int yMargin = height / 2;

                int x = chartControl.GetXByBarIdx(bars, barIndex) - halfWidth;
                int highy = chartControl.GetYByValue(bars, high) - yMargin;
                int lowy = chartControl.GetYByValue(bars, low) - yMargin;


                Rectangle rect;

                Brush brush = new SolidBrush(chartControl.AxisColor);

                Font font = new System.Drawing.Font(chartControl.Font.FontFamily, chartControl.Font.Size, chartControl.Font.Style);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;

                if (probeDirection == TORDETORDirection.Up)
                {
                    rect = new Rectangle(x, highy - (height * 2), halfWidth * 2, height);
                    sf.LineAlignment = StringAlignment.Far;
                }
                else
                {
                    rect = new Rectangle(x, lowy + (height * 2), halfWidth * 2, height);
                    sf.LineAlignment = StringAlignment.Near;
                }

                graphics.FillRectangle(new SolidBrush(chartControl.BackColor), rect);
                graphics.DrawString(periodClassification.ToString(), font, brush, rect, sf);
            }

        }
        #endregion

        #region volume cluster 2

        /// <summary>
        /// Price-panel version of cluster 2, called from DrawCandle. The color logic, gradient
        /// choice and POC, cluster, value area and VWAP switches come from the fields set by
        /// AddVolumeCluster2; vca and vap come from the arguments.
        /// </summary>
        public void DrawVolumeCluster2(Bars bars, ChartControl chartControl, Graphics graphics, TORDETORCandle candle, int barIndex, int vca, OFAVC2ColorPrameter colors, bool showStructureChartClassification, int vap)
        {
            if (candle.CandleRows.Count >= 3)
            {
                double tickSize = bars.Instrument.MasterInstrument.TickSize;

                List<double> primaryPrices;
                double vpoc, vwap, vah, val, cah, cal;
                List<double> clusterAreaPrices, valueAreaPrices;

                CalculateVolumeCluster2(barIndex, tickSize, candle, vap, vca, bars, out primaryPrices, out vpoc, out vwap, out vah, out val, out cah, out cal, out clusterAreaPrices, out valueAreaPrices);

                DrawVolumeClusterColor2(1, bars, chartControl, graphics, barIndex, primaryPrices, candle, colors, _showGradientColorVCA2, _vc2ColorLogic, _showPOC, _showCluster, _showValueArea, _showVWAP, vpoc, vwap, vah, val, cah, cal, clusterAreaPrices, valueAreaPrices);
            }

        }

        /// <summary>
        /// Paints the profile layers for one candle, in order: the value area, the cluster area,
        /// the POC row and the VWAP row, so each later layer covers the earlier ones where they
        /// overlap. The color set (buy, sell or neutral) comes from comparing the reference price
        /// with the level the chosen color logic names.
        /// </summary>
        public void DrawVolumeClusterColor2(int colorCode, Bars bars, ChartControl chartControl, Graphics graphics, int barIndex, List<double> prices, TORDETORCandle candle, OFAVC2ColorPrameter VolumeClusterColors, bool showGradientColor, OFAVC2ColorLogic colorLogic, bool showPOC, bool showCluster, bool showValueArea, bool showVWAP, double vpoc, double vwap, double vah, double val, double cah, double cal, List<double> clusterAreaPrices, List<double> valueAreaPrices)
        {
            Brush brush = null;

            double tickSize = bars.Instrument.MasterInstrument.TickSize;
            // A closed candle is judged by its own close; the forming candle is judged by the
            // series' last price. The same price sets the row height.
            double lastPrice = candle.IsClosed ? candle.Close : bars.LastPrice;

            int lastPriceY = chartControl.GetYByValue(bars, lastPrice);
            int height = chartControl.GetYByValue(bars, lastPrice - tickSize) - (lastPriceY - 1);

            int width = (chartControl.BarSpace * 25) / 100;
            int halfWidth = (chartControl.BarSpace - width) / 2;
            int yMargin = height / 2;

            int barX = chartControl.GetXByBarIdx(bars, barIndex) - halfWidth;

            Color bgColor = OFAVC2ColorPrameter.Primery;
            string color = string.Empty;

            // Cluster logic is Buy above cah, Sell below cal and Neutral inside. Value logic does
            // the same with vah and val. POC and VWAP logic compare against that single level, so
            // only an exact match is Neutral. Logic None leaves color empty.
            switch (colorLogic)
            {
                #region ClusterLogic
                case OFAVC2ColorLogic.ClusterLogic:
                    if (lastPrice > cah)
                    {
                        color = "Buy";
                    }
                    else if (lastPrice < cal)
                    {
                        color = "Sell";
                    }
                    else
                    {
                        color = "Neutral";
                    }
                    break;
                #endregion
                #region POCLogic
                case OFAVC2ColorLogic.POCLogic:
                    if (lastPrice > vpoc)
                    {
                        color = "Buy";
                    }
                    else if (lastPrice < vpoc)
                    {
                        color = "Sell";
                    }
                    else
                    {
                        color = "Neutral";
                    }
                    break;
                #endregion
                #region ValueLogic

                case OFAVC2ColorLogic.ValueLogic:
                    if (lastPrice > vah)
                    {
                        color = "Buy";
                    }
                    else if (lastPrice < val)
                    {
                        color = "Sell";
                    }
                    else
                    {
                        color = "Neutral";
                    }
                    break;
                #endregion
                #region WVAPLogic

                case OFAVC2ColorLogic.VWAPLogic:
                    if (lastPrice > vwap)
                    {
                        color = "Buy";
                    }
                    else if (lastPrice < vwap)
                    {
                        color = "Sell";
                    }
                    else
                    {
                        color = "Neutral";
                    }
                    break;
                    #endregion
            }

            // With logic None, every layer uses its buy color instead of the neutral color that
            // the empty string would otherwise reach.
            if (showValueArea)
            {
                if (colorLogic == OFAVC2ColorLogic.None)
                {
                    bgColor = VolumeClusterColors.VABuyColor;
                }
                else if (color.Equals("Buy"))
                {
                    bgColor = VolumeClusterColors.VABuyColor;
                }
                else if (color.Equals("Sell"))
                {
                    bgColor = VolumeClusterColors.VASellColor;
                }
                else
                {
                    bgColor = VolumeClusterColors.VANeutralColor;
                }
                foreach (double price in valueAreaPrices)
                {
                    SetBrushForColorCode(colorCode, bars, chartControl, graphics, candle, showGradientColor, ref brush, height, halfWidth, yMargin, barX, price, bgColor);
                }
            }

            if (showCluster)
            {
                if (colorLogic == OFAVC2ColorLogic.None)
                {
                    bgColor = VolumeClusterColors.ClusterBuyColor;
                }
                else if (color.Equals("Buy"))
                {
                    bgColor = VolumeClusterColors.ClusterBuyColor;
                }
                else if (color.Equals("Sell"))
                {
                    bgColor = VolumeClusterColors.ClusterSellColor;
                }
                else
                {
                    bgColor = VolumeClusterColors.ClusterNeutralColor;
                }
                foreach (double price in clusterAreaPrices)
                {
                    SetBrushForColorCode(colorCode, bars, chartControl, graphics, candle, showGradientColor, ref brush, height, halfWidth, yMargin, barX, price, bgColor);
                }
            }

            // The POC is one row at vpoc; the None override is applied after the color choice, so
            // it wins.
            if (showPOC)
            {
                if (color.Equals("Buy"))
                {
                    bgColor = VolumeClusterColors.POCBuyColor;
                }
                else if (color.Equals("Sell"))
                {
                    bgColor = VolumeClusterColors.POCSellColor;
                }
                else
                {
                    bgColor = VolumeClusterColors.POCNeutralColor;
                }

                if (colorLogic == OFAVC2ColorLogic.None)
                {
                    bgColor = VolumeClusterColors.POCBuyColor;
                }

                SetBrushForColorCode(colorCode, bars, chartControl, graphics, candle, showGradientColor, ref brush, height, halfWidth, yMargin, barX, vpoc, bgColor);
            }

            if (showVWAP)
            {
                if (color.Equals("Buy"))
                {
                    bgColor = VolumeClusterColors.VwapBuyColor;
                }
                else if (color.Equals("Sell"))
                {
                    bgColor = VolumeClusterColors.VwapSellColor;
                }
                else
                {
                    bgColor = VolumeClusterColors.VwapNeutralColor;
                }

                if (colorLogic == OFAVC2ColorLogic.None)
                {
                    bgColor = VolumeClusterColors.VwapBuyColor;
                }

                // When the VWAP row coincides with a drawn POC or cluster edge, it is halved to
                // keep the other row visible. With halfWidth 15, the VWAP box is 14 px wide from
                // the left edge instead of 30. Since && binds before ||, each cluster edge
                // comparison is tied to the cluster switch.
                if ((vwap == vpoc && showPOC) || (vwap == cah && showCluster || vwap == cal && showCluster))
                {
                    halfWidth = halfWidth / 2;
                }

                SetBrushForColorCode(colorCode, bars, chartControl, graphics, candle, showGradientColor, ref brush, height, halfWidth, yMargin, barX, vwap, bgColor);
            }
        }


        /// <summary>
        /// Indicator-panel version of PlotVolumeCluster, with the same exclusive and clamped range
        /// over the painted bars. Every setting comes from the arguments rather than the stored
        /// fields.
        /// </summary>
        public void PlotVolumeCluster2(IndicatorBase indicator, ChartControl chartControl, Graphics graphics, int vca, OFAVC2ColorPrameter colors, int vap, bool showPOC, bool showCluster, bool showValueArea, bool showVWAP, bool showGradientColor, OFAVC2ColorLogic colorLogic)
        {
            int firstBarPainted = chartControl.FirstBarPainted;
            int lastBarPainted = chartControl.LastBarPainted;

            if (lastBarPainted >= 0 && lastBarPainted < indicator.Bars.Count)
                lastBarPainted = lastBarPainted + 1;
            else if (lastBarPainted >= indicator.Bars.Count)
                lastBarPainted = indicator.Bars.Count;

            for (int i = firstBarPainted; i < lastBarPainted && i < Candles.Count; i++)
            {
                DrawVolumeCluster2(indicator, chartControl, graphics, Candles[i], i, vca, colors, vap, showPOC, showCluster, showValueArea, showVWAP, showGradientColor, colorLogic);
            }
        }

        /// <summary>
        /// Stores the cluster 2 settings that DrawCandle reads through the Bars overload of
        /// DrawVolumeCluster2; vca goes to _vca2 and is passed on as the cluster area percent.
        /// </summary>
        public void AddVolumeCluster2(int vca, OFAVC2ColorPrameter colors, bool showGradientColor, int vap, bool showPOC, bool showCluster, bool showValueArea, bool showVWAP, OFAVC2ColorLogic ColorLogic)
        {
            _vap = vap;
            _vcColors2 = colors;
            _vca2 = vca;
            _vc2ColorLogic = ColorLogic;
            _showPOC = showPOC;
            _showCluster = showCluster;
            _showValueArea = showValueArea;
            _showVWAP = showVWAP;
            _showGradientColorVCA2 = showGradientColor;
            _isVolumeCluster2Added = true;
        }

        /// <summary>
        /// Zeroes all outputs, then lets CalucateProfile compute the profile levels and price
        /// lists; primaryPrices is returned empty and the return value is always 0.
        /// </summary>
        public double CalculateVolumeCluster2(int barIndex, double TickSize, TORDETORCandle candle, int vap, int vca, Bars bars, out List<double> primaryPrices, out double vpoc, out double vwap, out double vah, out double val, out double cah, out double cal, out List<double> clusterAreaPrices, out List<double> valueAreaPrices)
        {
            primaryPrices = new List<double>();

            val = 0;
            cal = 0;
            cah = 0;
            vah = 0;
            vwap = 0;
            vpoc = 0;
            CalucateProfile(barIndex, TickSize, candle, vap, vca, bars, out vpoc, out vwap, out vah, out val, out cah, out cal, out clusterAreaPrices, out valueAreaPrices);


            return 0;
        }

        public void DrawVolumeCluster2(IndicatorBase indicator, ChartControl chartControl, Graphics graphics, TORDETORCandle candle, int barIndex, int vca, OFAVC2ColorPrameter colors, int vap, bool showPOC, bool showCluster, bool showValueArea, bool showVWAP, bool showGradientColor, OFAVC2ColorLogic colorLogic)
        {
            if (candle.CandleRows.Count >= 3)
            {
                double tickSize = indicator.Instrument.MasterInstrument.TickSize;

                List<double> primaryPrices;
                double vpoc, vwap, vah, val, cah, cal;
                List<double> clusterAreaPrices, valueAreaPrices;

                CalculateVolumeCluster2(barIndex, tickSize, candle, vap, vca, indicator.Bars, out primaryPrices, out vpoc, out vwap, out vah, out val, out cah, out cal, out clusterAreaPrices, out valueAreaPrices);

                DrawVolumeClusterColor2(1, indicator.Bars, chartControl, graphics, barIndex, primaryPrices, candle, colors, showGradientColor, colorLogic, showPOC, showCluster, showValueArea, showVWAP, vpoc, vwap, vah, val, cah, cal, clusterAreaPrices, valueAreaPrices);
            }
        }

        #region private method to draw chart
        /// <summary>
        /// Fills one full-width row at a price. Only tier 1 picks between a solid fill and a
        /// gradient to white at angle 183 (0 for down candles). Other tier numbers fill with the
        /// 1x1 placeholder gradient; both callers in this class pass tier 1.
        /// </summary>
        private static void SetBrushForColorCode(int colorCode, Bars bars, ChartControl chartControl, Graphics graphics, TORDETORCandle candle, bool showGradientColor, ref Brush brush, int height, int halfWidth, int yMargin, int x, double price, Color color)
        {
            int y = chartControl.GetYByValue(bars, price) - yMargin;
            Rectangle rect = new Rectangle(x, y, halfWidth * 2, height);
            float gradientAngle = 183;

            brush = new LinearGradientBrush(new Rectangle(1, 1, 1, 1), color, Color.White, gradientAngle);

            if (candle.Close < candle.Open)
                gradientAngle = 0;

            if (colorCode == 1)
            {
                if (!showGradientColor)
                {
                    brush = new SolidBrush(color);
                }
                else if (halfWidth > 0)
                {
                    brush = new LinearGradientBrush(rect, color, Color.White, gradientAngle);
                }
            }

            graphics.FillRectangle(brush, rect);

        }
        #endregion

        #region private method to calculate POC, VWAP, VAH, VAL, CAH, CAL
        /// <summary>
        /// Returns the position of the highest volume in the profile's enumeration order, which
        /// CalucateProfile builds from low price to high. Ties go to the position closer to Count /
        /// 2, and an equal distance keeps the earlier position. Volumes 5, 9, 3, 9, 2: the middle
        /// is 2, and positions 1 and 3 are both one away, so 1 is kept.
        /// </summary>
        private int FindPocIndex(Dictionary<long, long> volumeProfile)
        {
            int pocIndex = 0;
            int counter = 0;
            while (counter < volumeProfile.Count)
            {
                if (volumeProfile.ElementAt(counter).Value >= volumeProfile.ElementAt(pocIndex).Value)
                {
                    if (volumeProfile.ElementAt(counter).Value == volumeProfile.ElementAt(pocIndex).Value)
                    {
                        pocIndex = (Math.Abs(counter - (volumeProfile.Count / 2)) < Math.Abs(pocIndex - (volumeProfile.Count / 2))) ? counter : pocIndex;
                    }
                    else
                    {
                        pocIndex = counter;
                    }
                }
                counter++;
            }
            return pocIndex;
        }
        /// <summary>
        /// Volume-weighted average price, rounded to the nearest tick. Each key is turned back into
        /// a price, multiplied by its volume, summed and divided by the total volume. With tick
        /// 0.25, 100.10 leaves a remainder of 0.10, which is below 0.125, so it rounds to 100.00;
        /// 100.20 leaves 0.20 and rounds to 100.25. With zero total volume the double division
        /// gives NaN, which passes through the rounding.
        /// </summary>
        private double CalculateVwap(Dictionary<long, long> volumeProfile, double instrumentTickSize)
        {
            double retVal = 0;
            long totalVolume = volumeProfile.Values.Sum();
            double totalValue = 0;

            foreach (KeyValuePair<long, long> e in volumeProfile)
            {
                totalValue += ((e.Key / MULTIPLR) * e.Value);
            }

            double vwap = totalValue / totalVolume;

            double remainder = vwap % instrumentTickSize;
            if (remainder < instrumentTickSize / 2)
            {
                retVal = vwap - remainder;
            }
            else
            {
                retVal = vwap - remainder + instrumentTickSize;
            }
            return retVal;
        }

        private double GetHigh(Bars bars, int index)
        {
            return bars.GetHigh(index);
        }

        private double GetLow(Bars bars, int index)
        {
            return bars.GetLow(index);
        }

        /// <summary>
        /// Builds a tick-by-tick volume profile for the host bar and finds its POC, value area and
        /// cluster area. The price range comes from the series bar's high and low, not from the
        /// candle. Starting at the POC, each area grows by comparing the next two rows above with
        /// the next two below and adding the larger side. Growth continues until the area holds the
        /// target share of total volume or both edges have run past the ends.
        /// </summary>
        private void CalucateProfile(int barIndex, double instrumentTickSize, TORDETORCandle candle, int vap, int vca, Bars bars, out double vpoc, out double vwap, out double vah, out double val, out double cah, out double cal, out List<double> clusterAreaPrices, out List<double> valueAreaPrices)
        {
            double barHigh = GetHigh(bars, barIndex);
            double barLow = GetLow(bars, barIndex);

            double vapPrice = barLow;

            clusterAreaPrices = new List<double>();
            valueAreaPrices = new List<double>();
            Dictionary<long, long> volumeProfile = new Dictionary<long, long>();

            #region fill volumeprofile with vap as key and value as zero.
            // A do-while, so even a bar whose high equals its low gets one zero entry. Keys rise
            // one tick at a time from the low, which is the order FindPocIndex and the index walks
            // below depend on.
            do
            {
                long key = Convert.ToInt64(vapPrice * MULTIPLR);
                volumeProfile.Add(key, 0);
                vapPrice = vapPrice + instrumentTickSize;

            } while (vapPrice <= barHigh);

            #endregion
            #region populating volumeprofile with volume at that time.
            foreach (TORDETORCandleRow row in candle.CandleRows)
            {
                // Only candle rows inside the bar's range whose key exists in the ladder add their
                // bid plus ask volume; a row whose key is not in the ladder is left out.
                if (row.PriceScale >= barLow && row.PriceScale <= barHigh)
                {
                    if (volumeProfile.ContainsKey(row.Key))
                        volumeProfile[row.Key] = volumeProfile[row.Key] + (row.BidVolume + row.AskVolume);
                }
            }
            #endregion
            int pocindex = FindPocIndex(volumeProfile);
            int indexUp = pocindex;
            int indexDn = pocindex;
            int directionMult = 2;
            int currentIndex = pocindex;
            int currentIndexLow = pocindex;

            long totalVolume = volumeProfile.Values.Sum();
            // Integer percent targets: with a total of 999 and vca 70, 999 * 70 / 100 = 699
            // (truncated).
            long insideVolume = (totalVolume * vca) / 100;
            long insideVolumeh2 = (totalVolume * vap) / 100;

            long volume = volumeProfile.ElementAt(pocindex).Value;

            // Cluster area walk, using currentIndex as the upper edge and currentIndexLow as the
            // lower edge. Each round sums up to directionMult rows beyond each edge and treats
            // rows past the ends as 0. Example with target 700, POC volume 300, the two rows above
            // holding 250 and the two below 200: the upper edge moves up two rows and the area
            // grows to 550.
            while (volume < insideVolume)
            {
                int priceClassification = 0;
                long volumeUp = 0;
                long volumeDn = 0;
                while (priceClassification < directionMult)
                {
                    priceClassification++;
                    volumeUp += (currentIndex + priceClassification >= volumeProfile.Count) ? 0 : volumeProfile.ElementAt(currentIndex + priceClassification).Value;
                    volumeDn += ((currentIndexLow - priceClassification) < 0) ? 0 : volumeProfile.ElementAt(currentIndexLow - priceClassification).Value;
                }
                // When both sides are empty, the upper edge jumps past the empty rows, or the
                // lower edge does once the upper side is at the end, so the walk can cross gaps in
                // the profile.
                if (volumeUp <= 0 && volumeDn <= 0)
                {
                    if ((currentIndex + priceClassification) < volumeProfile.Count)
                    {
                        currentIndex = currentIndex + priceClassification;
                    }
                    else
                    {
                        currentIndexLow = currentIndexLow - priceClassification;
                    }
                }
                else
                {
                    if (volumeUp > volumeDn)
                    {
                        // If the larger side would overshoot the target, the step drops to a
                        // single row and the round is redone. Once single steps are in use, an
                        // overshooting row is still added.
                        if (volume + volumeUp > insideVolume)
                        {
                            if (directionMult != 1)
                            {
                                directionMult = 1;
                                continue;
                            }
                        }
                        // A two-row step that would leave the profile moves the edge by one
                        // instead.
                        currentIndex = (currentIndex + priceClassification < volumeProfile.Count) ? currentIndex + priceClassification : currentIndex + 1;
                        volume = volume + volumeUp;
                    }
                    else
                    {
                        if (volume + volumeDn > insideVolume)
                        {
                            if (directionMult != 1)
                            {
                                directionMult = 1;
                                continue;
                            }
                        }
                        currentIndexLow = ((currentIndexLow - priceClassification) >= 0) ? currentIndexLow - priceClassification : currentIndexLow - 1;
                        volume = volume + volumeDn;
                    }
                }
                // Both edges past the ends means the whole profile is in the area; the edges are
                // set to Count and 0 and the walk stops.
                if (currentIndex >= volumeProfile.Count && currentIndexLow < 0)
                {
                    currentIndex = volumeProfile.Count;
                    currentIndexLow = 0;
                    break;
                }
            }
            volume = volumeProfile.ElementAt(pocindex).Value;
            directionMult = 2;
            // Value area walk: the same steps as the cluster walk, restarted from the POC with its
            // own edges and the vap target.
            while (volume < insideVolumeh2)
            {
                int priceClassification = 0;
                long volumeUp = 0;
                long volumeDn = 0;
                while (priceClassification < directionMult)
                {
                    priceClassification++;
                    volumeUp += (indexUp + priceClassification >= volumeProfile.Count) ? 0 : volumeProfile.ElementAt(indexUp + priceClassification).Value;
                    volumeDn += ((indexDn - priceClassification) < 0) ? 0 : volumeProfile.ElementAt(indexDn - priceClassification).Value;
                }
                if (volumeUp <= 0 && volumeDn <= 0)
                {
                    if ((indexUp + priceClassification) < volumeProfile.Count)
                    {
                        indexUp = indexUp + priceClassification;
                    }
                    else
                    {
                        indexDn = indexDn - priceClassification;
                    }
                }
                else
                {
                    if (volumeUp > volumeDn)
                    {
                        if (volume + volumeUp > insideVolumeh2)
                        {
                            if (directionMult != 1)
                            {
                                directionMult = 1;
                                continue;
                            }
                        }
                        indexUp = (indexUp + priceClassification < volumeProfile.Count) ? indexUp + priceClassification : indexUp + 1;
                        volume = volume + volumeUp;
                    }
                    else
                    {
                        if (volume + volumeDn > insideVolumeh2)
                        {
                            if (directionMult != 1)
                            {
                                directionMult = 1;
                                continue;
                            }
                        }
                        indexDn = (indexDn - priceClassification >= 0) ? indexDn - priceClassification : indexDn - 1;
                        volume = volume + volumeDn;
                    }
                }

                if (indexUp >= volumeProfile.Count && indexDn < 0)
                {
                    indexUp = volumeProfile.Count;
                    indexDn = 0;
                    break;
                }
            }

            // The value area edges become prices by reading their keys and dividing by MULTIPLR.
            vah = 0;
            if (indexUp >= 0)
            {
                KeyValuePair<long, long> volumeProfileRowAdd = volumeProfile.ElementAt(indexUp);
                vah = volumeProfileRowAdd.Key / MULTIPLR;
            }

            val = 0;
            if (indexDn >= 0)
            {
                KeyValuePair<long, long> volumeProfileRowAdd = volumeProfile.ElementAt(indexDn);
                val = volumeProfileRowAdd.Key / MULTIPLR;
            }
            // Lists every tick price from val up to vah, indexUp - indexDn + 1 prices in all, for
            // DrawVolumeClusterColor2 to fill row by row.
            for (int y = 0; y <= (indexUp - indexDn); y++)
            {
                valueAreaPrices.Add(val + (instrumentTickSize * y));
            }

            vpoc = 0;
            if (pocindex >= 0)
            {
                KeyValuePair<long, long> volumeProfileRowAdd = volumeProfile.ElementAt(pocindex);
                vpoc = volumeProfileRowAdd.Key / MULTIPLR;
            }

            vwap = 0;
            if (volumeProfile.Count > 0)
            {
                vwap = CalculateVwap(volumeProfile, instrumentTickSize);
            }

            // The cluster area edges are turned into prices the same way, and the loop below lists
            // its tick prices from cal upward.
            cah = 0;
            if (currentIndex >= 0)
            {
                KeyValuePair<long, long> volumeProfileRowAdd = volumeProfile.ElementAt(currentIndex);
                cah = volumeProfileRowAdd.Key / MULTIPLR;
            }

            cal = 0;
            if (currentIndexLow >= 0)
            {
                KeyValuePair<long, long> volumeProfileRowAdd = volumeProfile.ElementAt(currentIndexLow);
                cal = volumeProfileRowAdd.Key / MULTIPLR;
            }
            for (int y = 0; y <= (currentIndex - currentIndexLow); y++)
            {
                clusterAreaPrices.Add(cal + (instrumentTickSize * y));
            }
        }
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Drops the current candle and empties the shared candle list, so Candles returns an empty
        /// list from here on.
        /// </summary>
        public void Dispose()
        {
            _currentCandle = null;
            _candles.Clear();
        }
    }
}
