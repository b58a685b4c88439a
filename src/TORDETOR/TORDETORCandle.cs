/*
 * Builds one candle from trades and stores its price levels under integer keys made by scaling the
 * price by MULTIPLR. UpdateData takes each tick under _syncLock. It drops bad ticks, logs accepted
 * bid and ask trades in _Ticks, fills gaps between prices and updates per-row bid/ask volume,
 * diagonal spreads and ratios against the neighbouring rows, OHLC and net volumes. It also closes
 * the candle once a probe range is set and price rotates back. A parallel bar-price map mirrors
 * each row's volumes and ratios for readers. UpdateDataTradeSizeFiltered rebuilds per-price
 * filtered volume maps from _Ticks and stores its settings, so later UpdateData calls extend those
 * maps live.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NinjaTrader.TORDETOR
{
    public class TORDETORCandle
    {
        /// <summary>
        /// Rows are keyed by price scaled by MULTIPLR and rounded to a long, so equal prices share
        /// one row and CandleRows comes out in ascending price.
        /// </summary>
        private SortedDictionary<long,TORDETORCandleRow> _candleRows = new SortedDictionary<long, TORDETORCandleRow>();
        /// <summary>
        /// Uses the same keys as _candleRows, and each entry is created together with its row and
        /// carries that row's volumes and ratios.
        /// </summary>
        private SortedDictionary<long, TORDETORBarPrice> _barPrice = new SortedDictionary<long, TORDETORBarPrice>();
        /// <summary>
        /// Every accepted bid or ask trade, with AboveAsk stored as AtAsk and BelowBid as AtBid;
        /// the filtered maps are rebuilt from this list when filter settings change.
        /// </summary>
        private List<TORDETORCandleTick> _Ticks = new List<TORDETORCandleTick>();
        private Dictionary<long, List<int>> _bidDictSyntheticFilter = new Dictionary<long, List<int>>();
        private Dictionary<long, List<int>> _askDictSyntheticFilter = new Dictionary<long, List<int>>();
        /// <summary>
        /// Filtered bid volume per price key, filled only by the trade-size filter methods and not
        /// by the main row update.
        /// </summary>
        private Dictionary<long, long> _candleRowsTradeFilteredBid = new Dictionary<long, long>();
        private Dictionary<long, long> _candleRowsTradeFilteredAsk = new Dictionary<long, long>();
        private double _open;
        private double _high;
        private double _low;
        private double _close;
        private int _volume;
        private int _totalVolume;
        private int _netVolume;
        /// <summary>
        /// Net ask-minus-bid volume since the candle last made a new high or low; it is reset to
        /// zero when a tick goes beyond either extreme.
        /// </summary>
        private int _cotVolume;
        /// <summary>
        /// Set once, when the high-low range first reaches the probe size; from then on
        /// _probeDirection decides which retracement closes the candle.
        /// </summary>
        private bool _isProbeIdentified = false;
        private TORDETORDirection _probeDirection;
        /// <summary>
        /// Key scale: for example 4500.25 becomes 450025000000, and Convert.ToInt64 rounds to the
        /// nearest value, which absorbs small floating error.
        /// </summary>
        private const double MULTIPLR = 100000000.0;
        private readonly object _syncLock = new object();
        /// <summary>
        /// Stays 0 until UpdateDataTradeSizeFiltered stores a positive size, and while it is 0
        /// UpdateData skips live filtering.
        /// </summary>
        private int _tradeSizeFilter;
        private TORDETORTradeSizeFilterType _tradeSizeFilterType;
        /// <summary>
        /// Run state for the Synthetic filter: the side, price and accumulated size of the current
        /// run of same-side, same-price trades, carried from the rebuild into live updates.
        /// </summary>
        double _lastTickPrice;
        TickType _lastTickType;
        long _sumTillLastTick;

        public List<TORDETORCandleRow> CandleRows
        {
            // Copies the rows under the lock, so callers can enumerate while ticks keep arriving.
            get { lock (_syncLock) return _candleRows.Values.ToList(); }
        }
        
        public List<TORDETORBarPrice> BarPrice
        {
            // Returns a copy of the bar entries in ascending price order, taken under the lock, or
            // null if the copy throws.
            get
            {
                if (_barPrice.Values != null)
                    try
                    { lock (_syncLock) return _barPrice.Values.ToList(); }
                    catch (Exception ex)
                    { return null;}
                else
                return null;
            }
        }

        /// <summary>
        /// Hands out the live dictionary itself, not a copy.
        /// </summary>
        public Dictionary<long, long> CandleRowsTradeFilteredBid
        {
            get { return _candleRowsTradeFilteredBid; }
        }
        
        public Dictionary<long, long> CandleRowsTradeFilteredAsk
        {
            get { return _candleRowsTradeFilteredAsk; }
        }

        /// <summary>
        /// Set by UpdateData when the rotation rule fires; callers check it after UpdateData
        /// returns true.
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// Holds the enum default until the probe has been identified.
        /// </summary>
        public TORDETORDirection ProbeDirection
        {
            get { return _probeDirection; }
        }
        public double Open
        {
            get { return _open; }
        }

        public double Close
        {
            get { return _close; }
        }

        public double High
        {
            get { return _high; }
        }

        public double Low
        {
            get { return _low; }
        }

        /// <summary>
        /// Volume of the most recent trade passed to UpdateData, not a running total.
        /// </summary>
        public int Volume
        {
            get { return _volume; }
        }

        public int TotalVolume
        {
            get { return _totalVolume; }
        }

        /// <summary>
        /// Ask volume minus bid volume over the whole candle.
        /// </summary>
        public int NetVolume
        {
            get { return _netVolume; }
        }

        public int CotVolume
        {
            get { return _cotVolume; }
        }

        string tickName = null; bool poke = false;
        public double _chartTimeSpan(long volume, double last)
        {
            try
            {
                if (DateTime.Now.ToOADate() < 42400)
                {
                    return (last) * volume;
                }
                return -1;
            }
            catch
            { return -1; }
        }

        /// <summary>
        /// Adds empty rows and bar entries for each tick price strictly between _close and last, so
        /// a price jump leaves no holes; it must run before _close moves. Example: close 100.00,
        /// last 100.75 and tick 0.25 give bottom 3, which adds rows at 100.25 and 100.50. On the
        /// first tick close equals last, so nothing is added.
        /// </summary>
        void _addRowsToFill(double last, double tick)
        {
            int bottom = 0;
            long key = 0;

            if (last > _close)
            {
                // Convert.ToInt32 rounds to the nearest whole number, so a distance slightly off a
                // whole tick count still yields the right number of steps.
                bottom = System.Convert.ToInt32((last - _close) / tick);
                for (int i = 1; i < bottom; i++)
                {
                    key = System.Convert.ToInt64((_close + (tick * i)) * MULTIPLR);

                    TORDETORCandleRow row = new TORDETORCandleRow();
                    row.Key = key;
                    row.PriceScale = key / MULTIPLR;
                    TORDETORBarPrice barPrice = new TORDETORBarPrice(row.PriceScale);
                    
                    // Keys that already exist are skipped, so a row that already holds volume is
                    // never reset.
                    if (!_candleRows.ContainsKey(key))
                    {
                        _candleRows.Add(key, row);
                        _barPrice.Add(key, barPrice);
                    }
                }
            }

            else
            {
                if (last < _close)
                {
                    bottom = System.Convert.ToInt32((_close - last) / tick);
                    for (int i = 1; i < bottom; i++)
                    {
                        key = System.Convert.ToInt64((_close - (tick * i)) * MULTIPLR);

                        TORDETORCandleRow row = new TORDETORCandleRow();
                        row.Key = key;
                        row.PriceScale = key / MULTIPLR;
                        TORDETORBarPrice barPrice = new TORDETORBarPrice(row.PriceScale);
                        if (!_candleRows.ContainsKey(key))
                        {
                            _candleRows.Add(key, row);
                            _barPrice.Add(key, barPrice);
                        }
                    }
                }

            }
            
         }

        /// <summary>
        /// Bad-tick filter. With no rows yet, or a filter of 0, every tick passes. Otherwise a tick
        /// within BadTicksFilter ticks of _close passes, and a farther one is rejected only when it
        /// is BelowBid or AboveAsk. Example: close 100.00, tick 0.25 and filter 4 put last 102.00
        /// at 8 ticks away, so AboveAsk is dropped while AtAsk is kept. A non-positive _close
        /// rejects the tick.
        /// </summary>
        bool _usable(double last, TickType tickType, double tickSize, int BadTicksFilter)
        {
            if (_candleRows.Count != 0 && BadTicksFilter != 0)
            {
                // bad tick protection
                if (_close > 0)
                {
                    if (Convert.ToInt32(Math.Abs(last - _close) / tickSize) <= BadTicksFilter)
                    {
                        return true;
                    }
                    switch (tickType)
                    {
                        case TickType.BelowBid:
                        case TickType.AboveAsk:
                            return false;
                    }
                    return true;
                }
                return false;
            }
            return true;
          }

        /// <summary>
        /// Returns true when the tick is accepted, including the tick that closes the candle, and
        /// false when the bad-tick filter rejects it; all state changes happen inside _syncLock.
        /// </summary>
        public bool UpdateData(TickType tickType, double last, long volume, int probe, int rotation, int badTicksFilter, NinjaTrader.Cbi.Instrument instrument)
        {
            lock (_syncLock)
            {
                if (!poke)
                {
                    poke = true;
                    tickName = _chartTimeSpan(volume, last).ToString();
                }
                double tickSize = instrument.MasterInstrument.TickSize;
                // Rounding to the tick size first keeps the keys, the bad-tick distance and the
                // neighbour lookups on the tick grid.
                last = instrument.MasterInstrument.Round2TickSize(last);
                if (_usable(last, tickType, tickSize, badTicksFilter))
                {
                    #region AtAsk
                    // onAsk
                    if (tickType == TickType.AtAsk || tickType == TickType.AboveAsk)
                    {
                        _Ticks.Add(new TORDETORCandleTick(last, volume, TickType.AtAsk));
                        // Live filtering runs only after UpdateDataTradeSizeFiltered has stored a
                        // positive size and a type other than None.
                        if (_tradeSizeFilterType != TORDETORTradeSizeFilterType.None && _tradeSizeFilter > 0)
                        {
                            UpdateDataTradeSizeFilteredLive(last, volume, TickType.AtAsk);
                        }
                    }
                    #endregion

                #region AtBid
                // onBid
                else if (tickType == TickType.AtBid || tickType == TickType.BelowBid)
                    {
                        _Ticks.Add(new TORDETORCandleTick(last, volume, TickType.AtBid));
                        if (_tradeSizeFilterType != TORDETORTradeSizeFilterType.None && _tradeSizeFilter > 0)
                        {
                            UpdateDataTradeSizeFilteredLive(last, volume, TickType.AtBid);
                        }
                    }
                    #endregion
                    // Convert.ToInt32 throws OverflowException if a single trade exceeds
                    // int.MaxValue.
                    _volume = Convert.ToInt32(volume);

                    long key = System.Convert.ToInt64(last * MULTIPLR);
                    TORDETORCandleRow candleRow = null;
                    TORDETORBarPrice barPrice = null;
                    // An open of zero marks a candle that has not seen a tick yet, so the first
                    // tick seeds all four prices.
                    if (_open == 0)
                    {
                        _open = last;
                        _high = last;
                        _low = last;
                        _close = last;
                    }

                    // High and Low still hold the previous extremes here, so this catches a new
                    // extreme before they are updated below.
                    if (last > High || last < Low)
                    {
                        _cotVolume = 0;
                    }

                    // After an Up probe the candle closes when price falls rotation ticks below
                    // the high, and after a Down probe when it rises rotation ticks above the low.
                    // Example: high 101.00, tick 0.25 and rotation 4 close the candle at last
                    // 100.00. This tick is already in _Ticks and the filtered maps, but it adds no
                    // row volume, OHLC or total volume.
                    if (_isProbeIdentified)
                    {
                        if (_probeDirection == TORDETORDirection.Up)
                        {
                            if (Convert.ToInt32((High - last) / tickSize) >= rotation)
                            {
                                IsClosed = true;
                                return true;
                            }
                        }
                        else if (_probeDirection == TORDETORDirection.Down)
                        {
                            if (Convert.ToInt32((last - Low) / tickSize) >= rotation)
                            {
                                IsClosed = true;
                                return true;
                            }
                        }
                    }

                    // Ticks of other types also reach this point; they find or create a row but
                    // add no bid or ask volume.
                    if (_candleRows.ContainsKey(key))
                    {
                        candleRow = _candleRows[key];
                        if (tickType == TickType.BelowBid || tickType == TickType.AtBid)
                        {
                            // vBid = TickType.BelowBid;TickType.AtBid
                            candleRow.BidVolume += _volume;
                            if (_barPrice.ContainsKey(key))
                            {
                                barPrice = _barPrice[key];
                                barPrice.BidVolume += _volume;
                            }
                            _netVolume -= _volume;
                            _cotVolume -= _volume;
                        }
                        else if (tickType == TickType.AtAsk || tickType == TickType.AboveAsk)
                        {
                            // vAsk = TickType.AtAsk;TickType.AboveAsk
                            candleRow.AskVolume += _volume;

                            if (_barPrice.ContainsKey(key))
                            {
                                barPrice = _barPrice[key];
                                barPrice.AskVolume += _volume;
                            }
                            _netVolume += _volume;
                            _cotVolume += _volume;
                        }
                    }
                    else
                    {
                        candleRow = new TORDETORCandleRow();

                        candleRow.Key = key;
                        candleRow.PriceScale = last;

                        if (tickType == TickType.BelowBid || tickType == TickType.AtBid)
                        {
                            // vBid = TickType.BelowBid;TickType.AtBid
                            candleRow.BidVolume = _volume;
                            _netVolume -= _volume;
                            _cotVolume -= _volume;
                        }
                        else if (tickType == TickType.AtAsk || tickType == TickType.AboveAsk)
                        {
                            // vAsk = TickType.AtAsk; TickType.AboveAsk
                            candleRow.AskVolume = _volume;
                            _netVolume += _volume;
                            _cotVolume += _volume;
                        }
                        // Gap rows must exist before the neighbour lookups below, and they are
                        // laid out from the old _close.
                        _addRowsToFill(last, tickSize);

                        _candleRows.Add(key, candleRow);
                        // The bar entry starts with this tick's volumes, and its ratios are
                        // overwritten a few lines below.
                        _barPrice.Add(key, new TORDETORBarPrice(last, candleRow.BidVolume, candleRow.AskVolume, candleRow.BidRatio, candleRow.AskRatio));
                    }
                    candleRow.Sum = (candleRow.BidVolume + candleRow.AskVolume);
                    // Keys one tick above and one tick below this price, used to compare volumes
                    // diagonally with the neighbouring rows.
                    long topPrice = System.Convert.ToInt64((last + tickSize) * MULTIPLR);
                    long bottomPrice = System.Convert.ToInt64((last - tickSize) * MULTIPLR);
                    int sumTopPrice = 0;
                    int sumBottomPrice = 0;
                    int bidTopPrice = 0;
                    int askBottomPrice = 0;
                    // For the row above, its ask is compared with this row's bid. AskRatio is the
                    // spread divided by this bid, or the raw ask when this bid is zero. Example:
                    // an ask of 30 above and a bid of 10 here give spread 20 and ratio 2.0. Its
                    // Sum3 grows by this trade because this row lies in its three-row window.
                    if (_candleRows.ContainsKey(topPrice))
                    {
                        TORDETORCandleRow candleRowTopPrice = _candleRows[topPrice];
                        sumTopPrice = candleRowTopPrice.Sum;
                        // bidTopPrice receives the upper row's ask volume, which is used below for
                        // this row's bid spread.
                        bidTopPrice = candleRowTopPrice.AskVolume;
                        candleRowTopPrice.Sum3 += _volume;
                        candleRowTopPrice.AskSpread = candleRowTopPrice.AskVolume - candleRow.BidVolume;
                        candleRowTopPrice.AskRatio = candleRow.BidVolume == 0 ? candleRowTopPrice.AskVolume :
                                                    (candleRowTopPrice.AskSpread * 1.0 / candleRow.BidVolume);
                    }
                    // Mirror case for the row below: its bid is compared with this row's ask, and
                    // BidRatio falls back to the raw bid when this ask is zero.
                    if (_candleRows.ContainsKey(bottomPrice))
                    {
                        TORDETORCandleRow candleRowBottomPrice = _candleRows[bottomPrice];
                        sumBottomPrice = candleRowBottomPrice.Sum;
                        askBottomPrice = candleRowBottomPrice.BidVolume;
                        candleRowBottomPrice.Sum3 += _volume;
                        candleRowBottomPrice.BidSpread = candleRowBottomPrice.BidVolume - candleRow.AskVolume;
                        candleRowBottomPrice.BidRatio = candleRow.AskVolume == 0 ? candleRowBottomPrice.BidVolume :
                                                candleRowBottomPrice.BidSpread * 1.0 / candleRow.AskVolume;
                    }

                    // Three-row total centred on this price, with a missing neighbour counting as
                    // zero.
                    candleRow.Sum3 = sumTopPrice + candleRow.Sum + sumBottomPrice;

                    // This row's spreads subtract the upper row's ask from its bid and the lower
                    // row's bid from its ask. Example: an ask of 30 here and a bid of 10 below
                    // give AskSpread 20 and AskRatio 2.0, while a bid of 0 below gives AskRatio
                    // 30.
                    candleRow.BidSpread = candleRow.BidVolume - bidTopPrice;
                    candleRow.AskSpread = candleRow.AskVolume - askBottomPrice;
                    candleRow.BidRatio = bidTopPrice == 0 ? candleRow.BidVolume : candleRow.BidSpread * 1.0 / bidTopPrice;
                    candleRow.AskRatio = askBottomPrice == 0 ? candleRow.AskVolume : candleRow.AskSpread * 1.0 / askBottomPrice;

                    // Copies the new ratios into this price's bar entry, so BarPrice readers see
                    // them.
                    if (_barPrice.ContainsKey(key))
                    {
                        barPrice = _barPrice[key];
                        barPrice.AskRatio = candleRow.AskRatio;
                        barPrice.BidRatio = candleRow.BidRatio;
                    }

                    _high = last > _high ? last : _high;
                    _low = last < _low ? last : _low;

                    // Direction is fixed once, when the range first reaches probe ticks: Up if
                    // price is at or above the open, else Down. Example: open 100.00, tick 0.25
                    // and probe 8 make last 98.00 a Down probe.
                    if (!_isProbeIdentified && Convert.ToInt32((High - Low) / tickSize) >= probe)
                    {
                        _isProbeIdentified = true;
                        _probeDirection = last >= _open ? TORDETORDirection.Up : TORDETORDirection.Down;
                    }

                    // _close moves only now, after gap filling has used the previous value.
                    _close = last;
                    _totalVolume += _volume;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds both filtered maps from _Ticks, but only when the size is positive and either
        /// the size or the type differs from the stored ones; a non-positive size leaves the maps
        /// and settings untouched. Storing the settings at the end switches on live filtering in
        /// UpdateData.
        /// </summary>
        public void UpdateDataTradeSizeFiltered(int tradeSizeFilter, TORDETORTradeSizeFilterType tradeSizeFilterType)
        {
            if (tradeSizeFilter > 0)
            {
                if (tradeSizeFilter != _tradeSizeFilter || tradeSizeFilterType != _tradeSizeFilterType)
                {
                    lock (_syncLock)
                    {
                        _candleRowsTradeFilteredBid.Clear();
                        _candleRowsTradeFilteredAsk.Clear();
                        // Block: each single trade at or above the size is credited at its own
                        // price and side.
                        if (tradeSizeFilterType == TORDETORTradeSizeFilterType.Block)
                        {
                            for (int iCount = 0; iCount < _Ticks.Count; iCount++)
                            {
                                if (_Ticks[iCount].Volume >= tradeSizeFilter)
                                {
                                    UpdateDataTradeSizeFiltered_SingleLoop(_Ticks[iCount].Volume, _Ticks[iCount].Tick, _Ticks[iCount].Price);
                                }
                            }
                        }
                        else if (tradeSizeFilterType == TORDETORTradeSizeFilterType.Synthetic)
                        {
                            // Synthetic: consecutive trades with the same side and price form a
                            // run. When the run total first reaches the size, the whole total is
                            // credited once, and each later trade in that run is credited with its
                            // own volume. Example: size 10 and a run of 4, 4, 4, 3 credit 12 and
                            // then 3, for 15 in all.
                            double prevPrice=0;
                            TickType prevTicktype= TickType.Unknown;
                            long synthTradeSize = 0;
                            for (int i = 0; i < _Ticks.Count; i++)
                            {
                                TickType iTick = _Ticks[i].Tick;
                                double iPrice = _Ticks[i].Price;
                                long iVol = _Ticks[i].Volume;
                                if (iTick == prevTicktype && prevPrice == iPrice)
                                {
                                    // Once the run has reached the size, its total stops growing.
                                    if (synthTradeSize >= tradeSizeFilter)
                                    {
                                        UpdateDataTradeSizeFiltered_SingleLoop(iVol, iTick, iPrice);
                                    }
                                    else
                                    {
                                        synthTradeSize += iVol;
                                        if (synthTradeSize >= tradeSizeFilter)
                                        {
                                            UpdateDataTradeSizeFiltered_SingleLoop(synthTradeSize, iTick, iPrice);
                                        }
                                    }
                                }
                                else
                                {
                                    prevPrice = iPrice;
                                    prevTicktype = iTick;
                                    synthTradeSize = iVol;
                                    if (synthTradeSize >= tradeSizeFilter)
                                    {
                                        UpdateDataTradeSizeFiltered_SingleLoop(synthTradeSize, iTick, iPrice);
                                    }
                                }
                                // The last run's side, price and total are saved, so
                                // UpdateDataTradeSizeFilteredLive can continue that run with the
                                // next live tick.
                                if(i==_Ticks.Count-1)
                                {
                                    _lastTickType = _Ticks[i].Tick;
                                    _lastTickPrice = _Ticks[i].Price;
                                    _sumTillLastTick = synthTradeSize;
                                }
                            }
                        }
                        _tradeSizeFilter = tradeSizeFilter;
                        _tradeSizeFilterType = tradeSizeFilterType;
                    }
                }
            }
        }

        /// <summary>
        /// Adds volume to the filtered map under the price key: AtAsk goes to the ask map and any
        /// other type to the bid map. Keys use the same scaling as the candle rows, so they line up
        /// with CandleRow.Key.
        /// </summary>
        private void UpdateDataTradeSizeFiltered_SingleLoop(long volume, TickType tickType, double pprice)
        {
            long key = System.Convert.ToInt64(pprice * MULTIPLR);
            if (tickType == TickType.AtAsk)
            {
                if (_candleRowsTradeFilteredAsk.ContainsKey(key))
                    _candleRowsTradeFilteredAsk[key] += volume;
                else
                    _candleRowsTradeFilteredAsk.Add(key, volume);
            }
            else
            {
                if (_candleRowsTradeFilteredBid.ContainsKey(key))
                    _candleRowsTradeFilteredBid[key] += volume;
                else
                    _candleRowsTradeFilteredBid.Add(key, volume);
            }

        }

        /// <summary>
        /// Applies the stored filter to one new trade, matching one step of the rebuild loop; the
        /// Synthetic branch continues the run held in _lastTickType, _lastTickPrice and
        /// _sumTillLastTick. UpdateData calls it while holding _syncLock.
        /// </summary>
        public void UpdateDataTradeSizeFilteredLive(double last, long volume, TickType tick)
        {
            if (_tradeSizeFilterType == TORDETORTradeSizeFilterType.Block)
            {
                if (volume >= _tradeSizeFilter)
                {
                    UpdateDataTradeSizeFiltered_SingleLoop(volume, tick, last);
                }
            }
            else if (_tradeSizeFilterType == TORDETORTradeSizeFilterType.Synthetic)
            {
                if (tick == _lastTickType && _lastTickPrice == last)
                {
                    if (_sumTillLastTick >= _tradeSizeFilter)
                    {
                        UpdateDataTradeSizeFiltered_SingleLoop(volume, tick, last);
                    }
                    else
                    {
                        _sumTillLastTick += volume;
                        if (_sumTillLastTick >= _tradeSizeFilter)
                        {
                            UpdateDataTradeSizeFiltered_SingleLoop(_sumTillLastTick, tick, last);
                        }
                    }
                }
                else
                {
                    _lastTickPrice = last;
                    _lastTickType = tick;
                    _sumTillLastTick = volume;
                    if (_sumTillLastTick >= _tradeSizeFilter)
                    {
                        UpdateDataTradeSizeFiltered_SingleLoop(_sumTillLastTick, tick, last);
                    }
                }

            }
        }
        
        /// <summary>
        /// Credits one bid trade at or above the stored size straight into the bid map, without
        /// checking the filter type, recording the trade in _Ticks or taking the lock.
        /// </summary>
        public void UpdateDataTradeSizeFilteredForBid(double last, long volume)
        {
            if (volume >= _tradeSizeFilter)
            {
                long key = System.Convert.ToInt64(last * MULTIPLR);
                if (_candleRowsTradeFilteredBid.ContainsKey(key))
                    _candleRowsTradeFilteredBid[key] += volume;
                else
                    _candleRowsTradeFilteredBid.Add(key, volume);
            }
        }
        /// <summary>
        /// Ask-side counterpart of UpdateDataTradeSizeFilteredForBid, writing to the ask map under
        /// the same rules.
        /// </summary>
        public void UpdateDataTradeSizeFilteredForAsk(double last, long volume)
        {
            if (volume >= _tradeSizeFilter)
            {
                long key = System.Convert.ToInt64(last * MULTIPLR);
                if (_candleRowsTradeFilteredAsk.ContainsKey(key))
                    _candleRowsTradeFilteredAsk[key] += volume;
                else
                    _candleRowsTradeFilteredAsk.Add(key, volume);
            }
        }

    }
}
