/*
 * Draws an overlay for charts whose bars are TORDETORBarsType. It reads each bar's candle from the
 * bars type's logic object, publishes net volume, COT volume, probe direction and exhaustion
 * high/low flags as series, and outlines the candle's high or low when exhaustion is found there.
 * OnStartUp hands the pattern, show-after-probe flag and logic setting to the logic object, and
 * OnTermination removes them. Plot recomputes exhaustion for every visible bar on each paint and
 * plays the audio alert when the current bar's flag switches on. On any other bars type, every
 * method does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using NinjaTrader.Data;
using TORDETOR = NinjaTrader.TORDETOR;
using NinjaTrader.Gui.Design;
using System.Collections.Generic;
using System.Drawing.Text;
using NinjaTrader.Indicator;

namespace NinjaTrader.Indicator
{
	[Description("TORDETOR™ Exhaustion Analysis Indicator")]
	public class TORDETORExhaustion : Indicator
    {
        #region Variables

        /// <summary>
        /// Passed with _exhaustionPattern to the logic object's IsExhaustionHigh/IsExhaustionLow
        /// and to AddExhaustion.
        /// </summary>
        private TORDETOR.EXAMOALogic _exaLogic;
        private TORDETOR.TORDETORExhaustionPattern _exhaustionPattern;
        private bool _showAfterProbe;
        private bool _audioAlert;

        [Browsable(false)]
        [XmlIgnore()]
        public bool AttachToBars = true;

        /// <summary>
        /// Width-2 pens whose Color gets the opacity alpha only while a rectangle is drawn, then is
        /// set back.
        /// </summary>
        private Pen    _exhaustionHighColor = new Pen(Color.White, 2);
        /// <summary>
        /// Alpha from 0 (invisible) to 255 (opaque), applied at draw time rather than stored in the
        /// pen.
        /// </summary>
        private int    _exhaustionHighColorOpacity = 255;
        private Pen    _exhaustionLowColor = new Pen(Color.White, 2);
        private int    _exhaustionLowColorOpacity = 255;
        private string _audioFileFullName = String.Empty;
        private IntSeries _netVolume;
        private IntSeries _cotVolume;
        private StringSeries _probeDirection;
        private BoolSeries _exhaustionHigh;
        private BoolSeries _exhaustionLow;
        /// <summary>
        /// Flags seen for the current bar on the last Plot call, so an alert plays only when a flag
        /// goes from false to true.
        /// </summary>
        private bool prevExhaustionHigh, prevExhaustionLow;

        #endregion

        #region Parameters

        [Description("Exhaustion Logic Setting.")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\rExhaustion Logic Setting")]
        [TypeConverter(typeof(MOALogicConverter))]
        public TORDETOR.EXAMOALogic EXALogic
        {
            get { return _exaLogic; }
            set { _exaLogic = value; }
        }

        [Description("Exhaustion pattern setting")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\rExhaustion")]
        public TORDETOR.TORDETORExhaustionPattern ExhaustionPattern
        {
            get { return _exhaustionPattern; }
            set { _exhaustionPattern = value; }
        }

        [Description("Show after probe is identified")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\rShow After Probe")]
        public bool ShowAfterProbe
        {
            get { return _showAfterProbe; }
            set { _showAfterProbe = value; }
        }

        /// <exclude />
        [Description("Exhaustion high color")]
        [GridCategory("Parameters")]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\rExhaustion High")]
        [TypeConverter(typeof(PenConverter))]
        [XmlIgnore()]
        public Pen ExhaustionHighColor
        {
            get { return _exhaustionHighColor; }
            // Builds a new Pen from the given colour, width and dash style instead of keeping the
            // caller's instance; a null value throws.
            set { _exhaustionHighColor = new Pen (value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <exclude />
        [Description("Exhaustion high color opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\rExhaustion High - Opacity")]
        public int ExhaustionHighColorOpacity
        {
            get { return _exhaustionHighColorOpacity; }
            // Clamped into 0–255, e.g. 300 becomes 255 and -5 becomes 0.
            set { _exhaustionHighColorOpacity = Math.Min(255, Math.Max(0, value)); }
        }
        
        /// <exclude />
        [Description("Exhaustion low color")]
        [GridCategory("Parameters")]
        [Editor(typeof(PenEditor), typeof(UITypeEditor))]
        [Gui.Design.DisplayName("\rExhaustion Low")]
        [TypeConverter(typeof(PenConverter))]
        [XmlIgnore()]
        public Pen ExhaustionLowColor
        {
            get { return _exhaustionLowColor; }
            set { _exhaustionLowColor = new Pen (value.Color, value.Width) { DashStyle = value.DashStyle }; }
        }

        /// <exclude />
        [Description("Exhaustion low color opacity")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\rExhaustion Low - Opacity")]
        public int ExhaustionLowColorOpacity
        {
            get { return _exhaustionLowColorOpacity; }
            set { _exhaustionLowColorOpacity = Math.Min(255, Math.Max(0, value)); }
        }

        // XML serialization requires a string rather than Color
        [Browsable(false)]
        public string ExhaustionHighSerialize
        {
            // The setter replaces the whole pen, and the separate opacity property is not part of
            // this string.
            get { return SerializablePen.ToXml(_exhaustionHighColor); }
            set { _exhaustionHighColor = SerializablePen.FromXml(value); }
        }

        [Browsable(false)]
        public string ExhaustionLowSerialize
        {
            get { return SerializablePen.ToXml(_exhaustionLowColor); }
            set { _exhaustionLowColor = SerializablePen.FromXml(value); }
        }

        #endregion

        #region series
        /// <exclude />
        [Browsable(false)]
        [XmlIgnore()]
        public IntSeries NetVolume
        {
            get { return _netVolume; }
        }

        /// <exclude />
        [Browsable(false)]
        [XmlIgnore()]
        public IntSeries CotVolume
        {
            get { return _cotVolume; }
        }

        /// <summary>
        /// Holds the candle's ProbeDirection enum value as text.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore()]
        public StringSeries ProbeDirection
        {
            get { return _probeDirection; }
        }

        /// <exclude />
        [Browsable(false)]
        [XmlIgnore()]
        public BoolSeries ExhaustionHigh
        {
            get { return _exhaustionHigh; }
        }

        /// <exclude />
        [Browsable(false)]
        [XmlIgnore()]
        public BoolSeries ExhaustionLow
        {
            get { return _exhaustionLow; }
        }

        #endregion

        #region Audio Alert Settings

        [Description("Audio Alert")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\rAudio Alert")]
        [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
        public bool AudioAlert
        {
            get { return _audioAlert; }
            set { _audioAlert = value; }
        }

        /// <summary>
        /// PlayAudioAlert plays nothing while this is null or empty.
        /// </summary>
        [Description("Audio .wav File Name")]
        [GridCategory("Parameters")]
        [Gui.Design.DisplayName("\r\r\rAudio .wav File Name ")]
        [Editor(typeof(TORDETORMomentumFileBrowseEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string AudioFileFullName
        {
            get { return _audioFileFullName; }
            set { _audioFileFullName = value; }
        }

        #endregion

        #region Methods

        protected override	void Initialize()
        {
            Name = " TORDETOR/EXA";
            _netVolume = new IntSeries(this);
            _cotVolume = new IntSeries(this);
            _probeDirection = new StringSeries(this);
            _exhaustionHigh = new BoolSeries(this);
            _exhaustionLow = new BoolSeries(this);
            // Built and set to its defaults here so the same instance is ready when OnStartUp
            // registers it and OnBarUpdate and Plot evaluate it.
            _exhaustionPattern = new TORDETOR.TORDETORExhaustionPattern(3);
            _exhaustionPattern.SetDefault();
            DisplayInDataBox = false;
            // With CalculateOnBarClose false, OnBarUpdate runs on each incoming tick, so the
            // current bar's series follow the candle as it grows.
            CalculateOnBarClose = false;
            PlotsConfigurable = false;
            PaintPriceMarkers = false;
            // Overlay puts the rectangles on the price panel; ZOrder is set again in OnStartUp.
            Overlay = true;
            ZOrder = 300;
        }

        protected override void OnBarUpdate()
        {
            TORDETORBarsType tordetorBarsType = this.Bars.BarsType as TORDETORBarsType;
            // The candle list is indexed by bar number, so CurrentBar must be below Candles.Count;
            // otherwise this bar's series values are not set.
            if (tordetorBarsType != null && tordetorBarsType.TORDETORLogicObject.Candles.Count > 0 && this.CurrentBar < tordetorBarsType.TORDETORLogicObject.Candles.Count)
            {
                TORDETOR.TORDETORCandle candle = tordetorBarsType.TORDETORLogicObject.Candles[this.CurrentBar];
                List<TORDETOR.TORDETORCandleRow> candleRows = candle.CandleRows;
                NetVolume.Set(candle.NetVolume);
                CotVolume.Set(candle.CotVolume);
                ProbeDirection.Set(candle.ProbeDirection.ToString());

                //determine the exhaustion logic
                bool isExhausationHigh = tordetorBarsType.TORDETORLogicObject.IsExhaustionHigh(candleRows, _exhaustionPattern, _exaLogic);
                ExhaustionHigh.Set(isExhausationHigh);
                bool isExhausationLow = tordetorBarsType.TORDETORLogicObject.IsExhaustionLow(candleRows, _exhaustionPattern, _exaLogic);
                ExhaustionLow.Set(isExhausationLow);
            }
        }

        protected override void OnStartUp()
        {
            this.ZOrder = 300;
            TORDETORBarsType tordetorBarsType = this.Bars.BarsType as TORDETORBarsType;
            if (tordetorBarsType != null)
            {
                // Registration here is paired with RemoveExhaustion in OnTermination.
                tordetorBarsType.TORDETORLogicObject.AddExhaustion(_exhaustionPattern, _showAfterProbe, this.EXALogic);
            }
        }

        protected override	void OnTermination()
        {
            TORDETORBarsType tordetorBarsType = this.Bars.BarsType as TORDETORBarsType;
            if (tordetorBarsType != null)
            {
                tordetorBarsType.TORDETORLogicObject.RemoveExhaustion();
            }
        }

        public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
        {
            // ChartControl is null when no chart is hosting the indicator, and then nothing is
            // painted.
            if (this.ChartControl != null && this.Bars != null)
            {
                TORDETORBarsType tordetorBarsType = this.Bars.BarsType as TORDETORBarsType;
                if (tordetorBarsType != null && tordetorBarsType.TORDETORLogicObject.Candles.Count > 0)
                {
                    int startIdx = this.ChartControl.FirstBarPainted;
                    int endIdx = this.ChartControl.LastBarPainted;
                    // LastBarPainted is inclusive, so it becomes an exclusive bound capped at
                    // Bars.Count; e.g. FirstBarPainted 10, LastBarPainted 49, Count 100 paints
                    // bars 10–49, and a negative LastBarPainted is left as it is.
                    if (endIdx >= 0 && endIdx < this.Bars.Count) endIdx++;
                    else if (endIdx >= this.Bars.Count) endIdx = this.Bars.Count;

                    // Also stopped at Candles.Count, since there can be fewer candles than bars.
                    for (int barIndex = startIdx; barIndex < endIdx && barIndex < tordetorBarsType.TORDETORLogicObject.Candles.Count; barIndex++)
                    {
                        TORDETOR.TORDETORCandle candle = tordetorBarsType.TORDETORLogicObject.Candles[barIndex];
                        // Uses the current property values each paint instead of the
                        // ExhaustionHigh/ExhaustionLow series.
                        bool isExhausationHigh = tordetorBarsType.TORDETORLogicObject.IsExhaustionHigh(candle.CandleRows, this.ExhaustionPattern, this.EXALogic);
                        bool isExhausationLow = tordetorBarsType.TORDETORLogicObject.IsExhaustionLow(candle.CandleRows, this.ExhaustionPattern, this.EXALogic);

                        // Alerts come only from the bar being updated, and the prev flags carry
                        // over between paints and to the next bar: high flags false, true, true,
                        // false, true over five paints alert on the second and fifth, and a new
                        // bar that is exhausted right after an exhausted bar plays nothing.
                        if (this.CurrentBar == barIndex)
                        {
                            if (isExhausationHigh && !prevExhaustionHigh)
                            {
                                PlayAudioAlert();
                                prevExhaustionHigh = isExhausationHigh;
                            }
                            else
                                prevExhaustionHigh = isExhausationHigh;

                            if (isExhausationLow && !prevExhaustionLow)
                            {
                                PlayAudioAlert();
                                prevExhaustionLow = isExhausationLow;
                            }
                            else
                                prevExhaustionLow = isExhausationLow;
                        }

                        PlotExhaustion(graphics, candle, barIndex, isExhausationHigh, isExhausationLow);
                    }
                }
            }
        }

        /// <summary>
        /// Outlines a rectangle one tick tall, centred on the candle's high and/or low; when
        /// ShowAfterProbe is on, a candle whose ProbeDirection is None draws nothing.
        /// </summary>
        void PlotExhaustion(Graphics graphics, TORDETOR.TORDETORCandle tordetorCandle, int barIndex, bool exhaustionHigh, bool exhaustionLow)
        {
            //No exhaust to plot
            if (ShowAfterProbe && tordetorCandle.ProbeDirection == TORDETOR.TORDETORDirection.None) return;

            List<TORDETOR.TORDETORCandleRow> candleRows = tordetorCandle.CandleRows;
            int lastPriceY = this.ChartControl.GetYByValue(this, this.Bars.LastPrice);
            int tickSizeY = this.ChartControl.GetYByValue(this, this.Bars.LastPrice - this.TickSize);
            // Screen Y grows downward, so the price one tick lower has the larger Y; e.g.
            // lastPriceY 200 and tickSizeY 210 give 210 - 199 = 11 pixels.
            int barHeight = tickSizeY - (lastPriceY - 1);
            int borderWidth = this.ChartControl.BarSpace * 25/100;
            // 25% of the bar spacing is left as a gap and the rectangle spans barWidth * 2 centred
            // on the bar; BarSpace 20 gives a gap of 5, barWidth 7 and a 14-pixel rectangle
            // starting at x - 7.
            int barWidth = (this.ChartControl.BarSpace - borderWidth) / 2;

            // Shifts the rectangle up by half its height so the price level runs through its
            // middle.
            int offsetY = barHeight/2;
            int highY = this.ChartControl.GetYByValue(this, tordetorCandle.High) - offsetY;
            int lowY = this.ChartControl.GetYByValue(this, tordetorCandle.Low) - offsetY;
            int x = this.ChartControl.GetXByBarIdx(this.Bars, barIndex) - barWidth;

            Pen borderPen = new Pen(this.ChartControl.AxisColor, 2);
            borderPen.Dispose(); // nothing draws with it: the exhaustion colours' pens below take its place

            if (exhaustionHigh)
            {
                // borderPen is the same object as the stored pen, so its colour is saved, given
                // the opacity alpha for this draw and restored afterwards; without that the alpha
                // would stay in the stored pen.
                Color color = ExhaustionHighColor.Color;
                borderPen = ExhaustionHighColor;
                borderPen.Color = Color.FromArgb(ExhaustionHighColorOpacity, ExhaustionHighColor.Color);
                Rectangle rectangle = new Rectangle(x, highY, barWidth * 2, barHeight);
                graphics.DrawRectangle(borderPen, rectangle);
                ExhaustionHighColor.Color = color;
            }

            if (exhaustionLow)
            {
                // Same save, apply alpha, draw and restore sequence, on the low pen.
                Color color = ExhaustionLowColor.Color;
                borderPen = ExhaustionLowColor;
                borderPen.Color = Color.FromArgb(ExhaustionLowColorOpacity, ExhaustionLowColor.Color);
                Rectangle rectangle = new Rectangle(x, lowY, barWidth * 2, barHeight);
                graphics.DrawRectangle(borderPen, rectangle);
                ExhaustionLowColor.Color = color;
            }
            
        }

        #endregion

        #region Play Audio Alert
        private void PlayAudioAlert()
        {
            // Plays only when alerts are enabled and a file name is set.
            if (_audioAlert && _audioFileFullName != null && _audioFileFullName != String.Empty)
            {
                PlaySound(_audioFileFullName);
            }
        }
        #endregion


        /// <summary>
        /// Returns the fixed label text.
        /// </summary>
        public override string ToString()
        {
            return "TORDETOR/EXA " ;
        }
    }
}
