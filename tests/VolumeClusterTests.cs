using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	[Collection("Chart")]
	public class VolumeClusterTests
	{
		// Data Type 4 guesses the side from the tick direction: up ticks are at the ask, down ticks at the bid. The first
		// tick seeds the guess; then a probe up of six ticks from 4500.25 to 4501.75 and back four ticks, where the
		// last tick (4500.75) opens the second candle.
		private static readonly double[] ProbeUp =
			{ 4500, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5, 4501.75, 4501.5, 4501.25, 4501, 4500.75 };

		/// <summary>The same candle upside down: a probe down from 4500.75 to 4499.25, back to 4500.25.</summary>
		private static readonly double[] ProbeDown = ProbeUp.Select(p => 9001 - p).ToArray();

		/// <summary>Volume 10 a tick, the one at the given index heavier.</summary>
		private static long[] Volumes(int heavyIndex, long heavy)
		{
			return ProbeUp.Select((p, i) => i == heavyIndex ? heavy : 10L).ToArray();
		}

		private static TORDETORLogic Logic(Bars bars)
		{
			return ((TORDETORBarsType)bars.BarsType).TORDETORLogicObject;
		}

		private static TORDETORCandle FirstCandle(double[] prices, long[] volumes)
		{
			Bars bars = TestChart.NewBars(4);
			TestChart.Build(bars, prices, volumes, new TORDETORDataClassification());
			Assert.True(Logic(bars).Candles.Count >= 2);
			return Logic(bars).Candles[0];
		}

		[Theory]
		// the heaviest row at the probe's start, six ticks from its end: initiating (BIT up, SIT down)
		[InlineData(false, 1, 4500.25, TORDETORPeriodClassificationType.BIT)]
		[InlineData(true, 1, 4500.75, TORDETORPeriodClassificationType.SIT)]
		// four ticks from the end: between the spreads (NAU, NAD)
		[InlineData(false, 3, 4500.75, TORDETORPeriodClassificationType.NAU)]
		[InlineData(true, 3, 4500.25, TORDETORPeriodClassificationType.NAD)]
		// one tick from the end, on the way back: responsive (RS up, RB down)
		[InlineData(false, 8, 4501.5, TORDETORPeriodClassificationType.RS)]
		[InlineData(true, 8, 4499.5, TORDETORPeriodClassificationType.RB)]
		public void ThePeriodIsClassedByHowFarItsVolumeClusterIsFromTheProbesEnd(bool down, int heavyIndex, double primary, TORDETORPeriodClassificationType expected)
		{
			TORDETORCandle candle = FirstCandle(down ? ProbeDown : ProbeUp, Volumes(heavyIndex, 200));
			Assert.Equal(down ? TORDETORDirection.Down : TORDETORDirection.Up, candle.ProbeDirection);

			TORDETORPeriodClassificationType classification;
			List<double> primaryPrices, secondaryPrices, additionalPrices;
			double price = new TORDETORLogic().CalculateVolumeCluster(0.25, candle, 0.618, 4, 6, out classification, out primaryPrices, out secondaryPrices, out additionalPrices);

			Assert.Equal(expected, classification);
			Assert.Equal(primary, price);
			Assert.Equal(new[] { primary }, primaryPrices);
		}

		[Fact]
		public void TheClusterHasPrimarySecondaryAndAdditionalRows()
		{
			// rows, low to high: 10, 40, 10, 20, 50, 110, 10; the three rows round 4501.25 hold the most (180)
			long[] volumes = Volumes(8, 100);
			volumes[9] = 40;
			volumes[2] = 40;
			TORDETORCandle candle = FirstCandle(ProbeUp, volumes);
			Assert.Equal(new[] { 10, 40, 10, 20, 50, 110, 10 }, candle.CandleRows.OrderBy(r => r.PriceScale).Select(r => r.Sum));

			TORDETORPeriodClassificationType classification;
			List<double> primaryPrices, secondaryPrices, additionalPrices;
			new TORDETORLogic().CalculateVolumeCluster(0.25, candle, 0.618, 4, 6, out classification, out primaryPrices, out secondaryPrices, out additionalPrices);

			// the cluster value is 180 / 3 * 0.618 = 37: the busiest row of the three is primary, another one over 37
			// secondary, a row over 37 outside the three additional
			Assert.Equal(new[] { 4501.5 }, primaryPrices);
			Assert.Equal(new[] { 4501.25 }, secondaryPrices);
			Assert.Equal(new[] { 4500.5 }, additionalPrices);
			Assert.Equal(TORDETORPeriodClassificationType.RS, classification);

			// a lower concentration (0.382: 22) takes in more rows; the spreads decide the class
			new TORDETORLogic().CalculateVolumeCluster(0.25, candle, 0.382, 1, 2, out classification, out primaryPrices, out secondaryPrices, out additionalPrices);
			Assert.Equal(new[] { 4501.25 }, secondaryPrices);
			Assert.Equal(new[] { 4500.5 }, additionalPrices);
			Assert.Equal(TORDETORPeriodClassificationType.NAU, classification);
		}

		[Fact]
		public void ACandleOfFewerThanThreeRowsHasNoCluster()
		{
			Bars bars = TestChart.NewBars(4);
			TestChart.Build(bars, ProbeUp, Volumes(1, 200), new TORDETORDataClassification());
			TORDETORCandle open = Logic(bars).Candles[1];
			Assert.True(open.CandleRows.Count < 3);

			TORDETORPeriodClassificationType classification;
			List<double> primaryPrices, secondaryPrices, additionalPrices;
			Assert.Equal(0, new TORDETORLogic().CalculateVolumeCluster(0.25, open, 0.618, 4, 6, out classification, out primaryPrices, out secondaryPrices, out additionalPrices));
			Assert.Equal(TORDETORPeriodClassificationType.None, classification);
			Assert.Empty(primaryPrices);
		}

		[Fact]
		public void TheIndicatorFillsItsSeriesFromTheCandles()
		{
			Bars bars = TestChart.NewBars(4);
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster();
			TestChart.Build(bars, ProbeUp, Volumes(8, 200), new TORDETORDataClassification(), vca);
			TORDETORCandle first = Logic(bars).Candles[0];

			Assert.Equal(4501.5, vca.PrimaryPrice.Get(0));
			Assert.Equal("RS", vca.PeriodClassfication.Get(0));
			Assert.Equal("Up", vca.ProbeDirection.Get(0));
			Assert.Equal(first.NetVolume, vca.NetVolume.Get(0));
			Assert.Equal(first.CotVolume, vca.CotVolume.Get(0));
			Assert.NotEqual(0, vca.NetVolume.Get(0));
			// the price lists are those of the bar last processed: the open candle, too small for a cluster yet
			Assert.NotNull(vca.PrimaryPrices);
			Assert.NotNull(vca.SecndaryPrices);
			Assert.NotNull(vca.AdditionalPrices);
		}

		[Fact]
		public void TheSpreadSettersRefuseAResponsiveSpreadNotUnderTheInitiatingSpread()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster();
			Assert.Equal("Responsive value must be less than initiating value", Assert.ThrowsAny<Exception>(() => vca.ResponsiveValue = 6).Message);
			Assert.Equal("Initiating value must be greater than responsive value", Assert.ThrowsAny<Exception>(() => vca.InitiatingValue = 4).Message);
			Assert.Equal(4, vca.ResponsiveValue);
			Assert.Equal(6, vca.InitiatingValue);

			// as the property grid sets them: the setter's message comes out of the reflection wrapper
			PropertyDescriptor responsive = TypeDescriptor.GetProperties(vca)["ResponsiveValue"];
			Exception refused = Assert.ThrowsAny<Exception>(() => responsive.SetValue(vca, 7));
			Assert.Equal("Responsive value must be less than initiating value", (refused is TargetInvocationException ? refused.InnerException : refused).Message);
			Assert.Equal(4, vca.ResponsiveValue);

			vca.InitiatingValue = 9;
			responsive.SetValue(vca, 7);
			Assert.Equal(7, vca.ResponsiveValue);
		}

		[Fact]
		public void TheLevelConverterShowsLevelsAsDigits()
		{
			TypeConverter converter = TypeDescriptor.GetProperties(new TORDETORVolumeCluster())["ClusterConcentration"].Converter;
			Assert.IsType<OFAVCValueConvert>(converter);
			foreach (TypeConverter levels in new[] { converter, new OFADCValueConvert(typeof(TORDETORLevelValue)) })
				for (int level = 1; level <= 5; level++)
				{
					Assert.Equal(level.ToString(), levels.ConvertToString((TORDETORLevelValue)level));
					Assert.Equal((TORDETORLevelValue)level, levels.ConvertFromString(level.ToString()));
				}
			Assert.Equal(5, converter.GetStandardValues().Count);
			Assert.Equal(TORDETORLevelValue.One, converter.ConvertFromString("9"));

			PropertyDescriptor strong = TypeDescriptor.GetProperties(new TORDETORDataClassification())["StrongBidAskLevel"];
			Assert.IsType<OFADCValueConvert>(strong.Converter);
		}

		[Fact]
		public void TheTradeSizeConverterShowsTheFilterTypesByName()
		{
			TypeConverter converter = TypeDescriptor.GetProperties(new TORDETORDataClassification())["TradeSizeFilterType"].Converter;
			Assert.IsType<TORDETORTradeSizeFilterValueConvert>(converter);
			foreach (TORDETORTradeSizeFilterType type in Enum.GetValues(typeof(TORDETORTradeSizeFilterType)))
			{
				Assert.Equal(type.ToString(), converter.ConvertToString(type));
				Assert.Equal(type, converter.ConvertFromString(type.ToString()));
			}
			Assert.Equal(3, converter.GetStandardValues().Count);
			Assert.Equal(TORDETORTradeSizeFilterType.None, converter.ConvertFromString("Other"));
		}
	}
}
