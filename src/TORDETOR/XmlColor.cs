/*
 * Lets XmlSerializer store a System.Drawing.Color as one ARGB integer in the element text.
 * Implicit conversions in both directions let Color properties be marked with
 * XmlElement(typeof(XmlColor)).
 */
namespace NinjaTrader.TORDETOR
{
    using System.Drawing;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlColor
    {
        private Color _color;

        public XmlColor()
        {
        }

        public XmlColor(Color color)
        {
            this._color = color;
        }

        /// <summary>
        /// A null XmlColor throws NullReferenceException here.
        /// </summary>
        public static implicit operator Color(XmlColor x)
        {
            return x._color;
        }

        public static implicit operator XmlColor(Color c)
        {
            return new XmlColor(c);
        }

        /// <summary>
        /// The color is written as element text through ToArgb, alpha included, and read back
        /// through FromArgb. A named colour comes back with the same ARGB value but no longer as a
        /// named colour.
        /// </summary>
        [XmlText]
        public int Default
        {
            get
            {
                return this._color.ToArgb();
            }
            set
            {
                this._color = Color.FromArgb(value);
            }
        }
    }
}
