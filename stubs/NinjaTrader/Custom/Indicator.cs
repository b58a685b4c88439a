// Stand-in for NinjaTrader 7's Custom folder, which NinjaTrader compiles with the add-on: the partial bases that the
// NinjaScript generated regions extend. These files compile into the add-on assembly (src/TORDETOR.csproj).
namespace NinjaTrader.Indicator
{
	public partial class Indicator : IndicatorBase
	{
	}
}

namespace NinjaTrader.Strategy
{
	public partial class Strategy : StrategyBase
	{
		protected NinjaTrader.Indicator.Indicator _indicator;
	}
}

namespace NinjaTrader.MarketAnalyzer
{
	public partial class Column : ColumnBase
	{
		protected NinjaTrader.Indicator.Indicator _indicator;
	}
}
