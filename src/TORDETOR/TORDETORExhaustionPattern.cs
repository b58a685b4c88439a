/*
 * Describes an exhaustion pattern as paired high and low arrays of rows, each row a Bid and an Ask
 * TORDETORPatternType. The sized constructor creates Rows fresh rows in each array, and SetDefault
 * then fills a preset only for three rows. The == and != operators and Equals compare patterns by
 * value: first Rows, then each row's four fields.
 */
using System;

namespace NinjaTrader.TORDETOR
{
    [Serializable]
    public class TORDETORExhaustionPattern
    {
        /// <summary>
        /// This parameterless constructor leaves Rows at 0 and both arrays null. SetDefault then
        /// does nothing, and == treats two such patterns as equal.
        /// </summary>
        public TORDETORExhaustionPattern() { }

        /// <summary>
        /// Each slot gets its own row object, so editing one row never changes another.
        /// </summary>
        public TORDETORExhaustionPattern(int rows)
        {
            this.Rows = rows;
            this.PatternHigh = new TORDETORPatternRow[rows];
            this.PatternLow = new TORDETORPatternRow[rows];
            for (int i = 0; i < rows; i++)
            {
                this.PatternHigh[i] = new TORDETORPatternRow();
                this.PatternLow[i] = new TORDETORPatternRow();
            }
        }

        /// <summary>
        /// Any Rows value other than 3 leaves every row at the enum's default. In the preset, the
        /// low rows are the high rows with Bid and Ask swapped; for example, row 0 high is Bid ZERO
        /// and Ask WEAK, and row 0 low is Bid WEAK and Ask ZERO.
        /// </summary>
        public void SetDefault()
        {
            if (this.Rows == 3)
            {
                this.PatternHigh[0].Bid = TORDETORPatternType.ZERO;
                this.PatternHigh[1].Bid = TORDETORPatternType.STRONG;
                this.PatternHigh[2].Bid = TORDETORPatternType.POSITIVETOSTRONG;
                this.PatternHigh[0].Ask = TORDETORPatternType.WEAK;
                this.PatternHigh[1].Ask = TORDETORPatternType.NEGETIVETOWEAK;
                this.PatternHigh[2].Ask = TORDETORPatternType.LESSTHANSTRONG;

                this.PatternLow[0].Bid = TORDETORPatternType.WEAK;
                this.PatternLow[1].Bid = TORDETORPatternType.NEGETIVETOWEAK;
                this.PatternLow[2].Bid = TORDETORPatternType.LESSTHANSTRONG;
                this.PatternLow[0].Ask = TORDETORPatternType.ZERO;
                this.PatternLow[1].Ask = TORDETORPatternType.STRONG;
                this.PatternLow[2].Ask = TORDETORPatternType.POSITIVETOSTRONG;
            }
        }
        
        #region Properties
        public int Rows { get; set; }
        public TORDETORPatternRow[] PatternHigh { get; set; }
        public TORDETORPatternRow[] PatternLow { get; set; }
        #endregion

        #region Public Methods
         public override string ToString()
        {
            return ("Rows : " + this.Rows);
        }
        #region Compare Operators
        /// <summary>
        /// Both operands must hold at least Rows entries in both arrays, or indexing throws. The
        /// first differing field returns false at once, and equal sizes with no difference give
        /// true.
        /// </summary>
        public static bool operator ==(TORDETORExhaustionPattern p1, TORDETORExhaustionPattern p2)
        {
            if (ReferenceEquals(p1, p2))
                return true;
            if (ReferenceEquals(p1, null) || ReferenceEquals(p2, null))
                return false;
            if (p1.Rows == p2.Rows)
            {
                for (var i = 0; i < p1.Rows; i++)
                {
                    if (p1.PatternHigh[i].Ask != p2.PatternHigh[i].Ask)
                        return false;

                    if (p1.PatternHigh[i].Bid != p2.PatternHigh[i].Bid)
                        return false;

                    if (p1.PatternLow[i].Ask != p2.PatternLow[i].Ask)
                        return false;

                    if (p1.PatternLow[i].Bid != p2.PatternLow[i].Bid)
                        return false;
                }
                    return true;

            }
            else
                return false;
        }
        /// <summary>
        /// This operator mirrors == exactly and returns the opposite answer in every case, so the
        /// two must be changed together.
        /// </summary>
        public static bool operator !=(TORDETORExhaustionPattern p1, TORDETORExhaustionPattern p2)
        {
            if (ReferenceEquals(p1, p2))
                return false;
            if (ReferenceEquals(p1, null) || ReferenceEquals(p2, null))
                return true;
            if (p1.Rows == p2.Rows)
            {
                for (var i = 0; i < p1.Rows; i++)
                {
                    if (p1.PatternHigh[i].Ask != p2.PatternHigh[i].Ask)
                        return true;

                    if (p1.PatternHigh[i].Bid != p2.PatternHigh[i].Bid)
                        return true;

                    if (p1.PatternLow[i].Ask != p2.PatternLow[i].Ask)
                        return true;

                    if (p1.PatternLow[i].Bid != p2.PatternLow[i].Bid)
                        return true;
                }
                return false;

            }
            else
                return true;
        }
        /// <summary>
        /// A null or non-pattern argument becomes null, and since this is not null, the == operator
        /// returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            TORDETORExhaustionPattern p2 = obj as TORDETORExhaustionPattern;

            return this == p2;
        }

        /// <summary>
        /// Patterns with the same Rows share a hash, which keeps hashing consistent with ==. All
        /// three-row patterns land in the same bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Rows;
        }
        #endregion

        #endregion
    }

}
