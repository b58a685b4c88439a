// Stand-in for NinjaTrader 7 (NinjaTrader.Core.dll): namespaces that add-on files import without using a type of
// them here. A namespace exists only with a type in it, so each holds one empty marker.
namespace NinjaTrader.Core
{
	public static class CoreNamespace { }
}

namespace NinjaTrader.Gui.Tools
{
	public static class ToolsNamespace { }
}

namespace NinjaTrader.Gui.ChartStyle
{
	public static class ChartStyleNamespace { }
}
