/*
 * Describes a momentum pattern as paired buying and selling arrays of rows, each row a Bid and an
 * Ask TORDETORPatternType. The sized constructor creates Rows fresh rows in each array, and
 * SetDefault fills a preset only when Rows is 3. The == and != operators and Equals compare by
 * value: Rows first, then each row's Ask and Bid on both sides.
 */
using System;

namespace NinjaTrader.TORDETOR
{
    [Serializable]
    public class TORDETORMomentumPattern
    {
        /// <summary>
        /// This parameterless constructor leaves Rows at 0 and both arrays null. SetDefault is then
        /// a no-op, and two such patterns compare equal.
        /// </summary>
        public TORDETORMomentumPattern() { }

        /// <summary>
        /// Each slot gets its own row object, so editing one row never affects another.
        /// </summary>
        public TORDETORMomentumPattern(int rows)
        {
            this.Rows = rows;
            this.PatternBuying = new TORDETORPatternRow[rows];
            this.PatternSelling = new TORDETORPatternRow[rows];
            for (int i = 0; i < rows; i++)
            {
                this.PatternBuying[i] = new TORDETORPatternRow();
                this.PatternSelling[i] = new TORDETORPatternRow();
            }
        }

        /// <summary>
        /// Any Rows value other than 3 leaves every row at the enum's default. The selling preset
        /// is the buying preset with Bid and Ask swapped and the row order reversed; for example,
        /// buying Bid is LESSTHANSTRONG, NEGETIVETOWEAK, NEGETIVETOWEAK, and selling Ask is
        /// NEGETIVETOWEAK, NEGETIVETOWEAK, LESSTHANSTRONG.
        /// </summary>
        public void SetDefault()
        {
            if (this.Rows == 3)
            {
                this.PatternBuying[0].Bid = TORDETORPatternType.LESSTHANSTRONG;
                this.PatternBuying[1].Bid = TORDETORPatternType.NEGETIVETOWEAK;
                this.PatternBuying[2].Bid = TORDETORPatternType.NEGETIVETOWEAK;
                this.PatternBuying[0].Ask = TORDETORPatternType.STRONG;
                this.PatternBuying[1].Ask = TORDETORPatternType.STRONG;
                this.PatternBuying[2].Ask = TORDETORPatternType.STRONG;

                this.PatternSelling[0].Bid = TORDETORPatternType.STRONG;
                this.PatternSelling[1].Bid = TORDETORPatternType.STRONG;
                this.PatternSelling[2].Bid = TORDETORPatternType.STRONG;
                this.PatternSelling[0].Ask = TORDETORPatternType.NEGETIVETOWEAK;
                this.PatternSelling[1].Ask = TORDETORPatternType.NEGETIVETOWEAK;
                this.PatternSelling[2].Ask = TORDETORPatternType.LESSTHANSTRONG;
            }
        }

        #region Properties
        public int Rows { get; set; }
        public TORDETORPatternRow[] PatternBuying { get; set; }
        public TORDETORPatternRow[] PatternSelling { get; set; }
        #endregion

        #region Public Methods
         public override string ToString()
        {
            return ("Rows : " + this.Rows);
        }
        #region Compare Operators
        /// <summary>
        /// Both operands need at least Rows entries in each array, or indexing throws. The first
        /// differing field returns false, and equal sizes with no difference give true.
        /// </summary>
        public static bool operator ==(TORDETORMomentumPattern p1, TORDETORMomentumPattern p2)
        {
            if (ReferenceEquals(p1, p2))
                return true;
            if (ReferenceEquals(p1, null) || ReferenceEquals(p2, null))
                return false;
            if (p1.Rows == p2.Rows)
            {
                for (var i = 0; i < p1.Rows; i++)
                {
                    if (p1.PatternBuying[i].Ask != p2.PatternBuying[i].Ask)
                        return false;

                    if (p1.PatternBuying[i].Bid != p2.PatternBuying[i].Bid)
                        return false;

                    if (p1.PatternSelling[i].Ask != p2.PatternSelling[i].Ask)
                        return false;

                    if (p1.PatternSelling[i].Bid != p2.PatternSelling[i].Bid)
                        return false;
                }
                    return true;

            }
            else
                return false;
        }
        /// <summary>
        /// This operator mirrors == case by case and returns the opposite answer, so edit both
        /// together.
        /// </summary>
        public static bool operator !=(TORDETORMomentumPattern p1, TORDETORMomentumPattern p2)
        {
            if (ReferenceEquals(p1, p2))
                return false;
            if (ReferenceEquals(p1, null) || ReferenceEquals(p2, null))
                return true;
            if (p1.Rows == p2.Rows)
            {
                for (var i = 0; i < p1.Rows; i++)
                {
                    if (p1.PatternBuying[i].Ask != p2.PatternBuying[i].Ask)
                        return true;

                    if (p1.PatternBuying[i].Bid != p2.PatternBuying[i].Bid)
                        return true;

                    if (p1.PatternSelling[i].Ask != p2.PatternSelling[i].Ask)
                        return true;

                    if (p1.PatternSelling[i].Bid != p2.PatternSelling[i].Bid)
                        return true;
                }
                return false;

            }
            else
                return true;
        }
        /// <summary>
        /// A null or non-pattern argument is cast to null, and == then returns false because this
        /// is never null.
        /// </summary>
        public override bool Equals(object obj)
        {
            TORDETORMomentumPattern p2 = obj as TORDETORMomentumPattern;

            return this == p2;
        }

        /// <summary>
        /// Hashing by Rows alone stays consistent with ==, but every three-row pattern gets the
        /// same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Rows;
        }
        #endregion

        #endregion
    }

}
