/*
 * Plain data holders for DPT lines. DPTLine carries a line's index, price, colour, dash style and
 * notes, and DPTEventArgs bundles one such line with a line index and a list of prices for event
 * handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace NinjaTrader.TORDETOR
{
    /// <summary>
    /// EventArgs for a DPT line.
    /// </summary>
    public class DPTEventArgs : EventArgs
    {
        public DPTLine DPTLine { get; set; }
        public int LineIndex { get; set; }
        public List<double> CurrentPriceList { get; set; }

        public DPTEventArgs()
        {
            // Created empty so handlers can add prices without a null check.
            CurrentPriceList = new List<double>();
        }
    }

    /// <summary>
    /// Stores DPT line attributes.
    /// </summary>
    public class DPTLine
    {
        public long Index { get; set; }
        public Double Price { get; set; }
        public Color Color { get; set; }
        public DashStyle Style { get; set; }
        public string Notes { get; set; }
    }
}
