/*
 * A single trade at one price, storing its volume and TickType as a value type.
 */
namespace NinjaTrader.TORDETOR
{
    public struct TORDETORCandleTick
    {
        public double Price;
        public long Volume;
        public TickType Tick;
        public TORDETORCandleTick(double price, long volume, TickType tick)
        {
            this.Price = price;
            this.Volume = volume;
            this.Tick = tick;
        }
    }
}
