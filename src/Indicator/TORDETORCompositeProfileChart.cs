/*
 * Serializable record of a composite profile on a chart: the chart instance GUID, a bar index
 * range, a dynamic flag and its close button.
 */
using System;
using System.Windows.Forms;

namespace NinjaTrader.Indicator
{
    [Serializable]
    public class TORDETORCompositeProfileChart
    {
        public string GUID //chart instance GUID
        {
            get;
            set;
        }
        public int FromIndex
        {
            get;
            set;
        }
        public int ToIndex
        {
            get;
            set;
        }
        public bool IsDynamic
        {
            get;
            set;
        }
        public Button CloseButton;
    }
}
