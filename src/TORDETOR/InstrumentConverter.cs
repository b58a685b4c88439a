/*
 * Builds the IQFeed symbol for a NinjaTrader instrument from the master instrument's IQFeed
 * provider name plus a suffix chosen by instrument type. Futures get "#" or "#C" for a continuous
 * contract, or a month letter and two-digit year for a dated one. Options get year, day, a
 * month-and-right letter and the strike, and other instrument types get no suffix.
 */
namespace NinjaTrader.TORDETOR
{
    using System;
    using System.Globalization;

    using NinjaTrader.Cbi;

    public static class InstrumentConverter
    {
        public static string GetIQFeedSymbol(Instrument ninjaInstrument)
        {
            string iqFeedInstrumentSymbol = ninjaInstrument.MasterInstrument.GetProviderName(NinjaTrader.Cbi.Provider.IQFeed);

            //Expiry-related convertion details refer to http://www.iqfeed.net/symbolgenerator/index.cfm?DataType=options&Permission=1 

            if (ninjaInstrument.MasterInstrument.InstrumentType == InstrumentType.Future)
            {
                // A full name containing "##-##" is treated as the continuous contract;
                // back-adjusted merging selects the "#C" form, and any other merge policy selects
                // plain "#".
                if (ninjaInstrument.FullName.Contains("##-##"))
                {
                    if (ninjaInstrument.MasterInstrument.MergePolicy
                        == NinjaTrader.Data.MergePolicy.BackAdjusted)
                    {
                        iqFeedInstrumentSymbol += "#C";
                    }
                    else
                    {
                        iqFeedInstrumentSymbol += "#";
                    }
                }
                else
                {
                    // A dated future gets the month letter and year of its expiry, so a September
                    // expiry adds "U" followed by the last two digits of the year.
                    iqFeedInstrumentSymbol += GetMonthCode(ninjaInstrument.Expiry);
                }
            }
            else if (ninjaInstrument.MasterInstrument.InstrumentType == InstrumentType.Option)
            {
                iqFeedInstrumentSymbol += GetOptionSymbol(ninjaInstrument);
            }

            return iqFeedInstrumentSymbol;
        }

        private static string GetMonthCode(DateTime dateTime)
        {
            string monthCode = "";
            // Months map to the standard futures letters F, G, H, J, K, M, N, Q, U, V, X and Z;
            // DateTime.Month is always 1 to 12, so the default branch never runs.
            switch (dateTime.Month)
            {
                case 1:
                    monthCode = "F";
                    break;
                case 2:
                    monthCode = "G";
                    break;
                case 3:
                    monthCode = "H";
                    break;
                case 4:
                    monthCode = "J";
                    break;
                case 5:
                    monthCode = "K";
                    break;
                case 6:
                    monthCode = "M";
                    break;
                case 7:
                    monthCode = "N";
                    break;
                case 8:
                    monthCode = "Q";
                    break;
                case 9:
                    monthCode = "U";
                    break;
                case 10:
                    monthCode = "V";
                    break;
                case 11:
                    monthCode = "X";
                    break;
                case 12:
                    monthCode = "Z";
                    break;
                default:
                    break;
            }
            monthCode = monthCode + dateTime.ToString("yy");
            return monthCode;
        }

        private static string GetOptionSymbol(Instrument instrument)
        {
            DateTime currInstrDateTime = instrument.Expiry;

            // The year comes first, then the day of the month, each as two digits; the month is
            // carried by the letter appended next.
            string symbol = currInstrDateTime.ToString("yydd");

            // Calls use the letters A to L and puts use M to X for months 1 to 12, so a month-3
            // expiry gives "C" for a call and "O" for a put; any other Right appends no letter.
            if (instrument.Right == Right.Call)
            {
                symbol += (char)(('A') - 1 + instrument.Expiry.Month);
            }
            else if (instrument.Right == Right.Put)
            {
                symbol += (char)(('M') - 1 + instrument.Expiry.Month);
            }

            // The invariant culture keeps a period as the decimal separator whatever the machine's
            // regional settings.
            symbol += instrument.StrikePrice.ToString(CultureInfo.InvariantCulture);

            return symbol;
        }
    }
}
