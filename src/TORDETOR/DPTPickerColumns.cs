using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NinjaTrader.TORDETOR
{
    /// <summary>
    /// DPT grid column whose cells hold a named Color, picked from the list of known colours.
    /// </summary>
    public class ColorPickerColumn : DataGridViewComboBoxColumn
    {
        public ColorPickerColumn()
        {
            CellTemplate = new ColorPickerCell();
            HeaderText = "Color";
            Width = 80;
            foreach (KnownColor knownColor in Enum.GetValues(typeof(KnownColor)))
            {
                // System colours such as window or control colours are left out, so the list holds
                // only fixed named colours.
                if (!Color.FromKnownColor(knownColor).IsSystemColor)
                    Items.Add(knownColor.ToString());
            }
        }
    }

    /// <summary>
    /// DPT grid column whose cells hold a DashStyle, picked from the list of dash styles.
    /// </summary>
    public class LineStylePickerColumn : DataGridViewComboBoxColumn
    {
        public LineStylePickerColumn()
        {
            CellTemplate = new LineStylePickerCell();
            HeaderText = "Style";
            Width = 80;
            foreach (DashStyle dashStyle in Enum.GetValues(typeof(DashStyle)))
            {
                // Custom is left out because it draws from a dash pattern, which a name alone does
                // not carry.
                if (dashStyle != DashStyle.Custom)
                    Items.Add(dashStyle.ToString());
            }
        }
    }

    /// <summary>
    /// Combo box cell whose Value is of ValueType, shown and picked by name (its converter's). An empty cell reads as the
    /// column's NullValue, so a new row holds it; an empty pick (Mono ends a grid's first combo edit at once) keeps the value.
    /// </summary>
    public abstract class PickerCell : DataGridViewComboBoxCell
    {
        protected override object GetValue(int rowIndex)
        {
            // With no owning column there is no NullValue to fall back to, so the cell reads as
            // null.
            return base.GetValue(rowIndex) ?? (OwningColumn == null ? null : OwningColumn.DefaultCellStyle.NullValue);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // The converter's invariant name matches the column's Items strings, so the combo box
            // finds the entry.
            return TypeDescriptor.GetConverter(ValueType).ConvertToInvariantString(value);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            string name = Convert.ToString(formattedValue);
            // Convert.ToString turns a null pick into an empty string, so a null pick also keeps
            // the current value.
            return name.Length == 0 ? Value : TypeDescriptor.GetConverter(ValueType).ConvertFromInvariantString(name);
        }
    }

    public class ColorPickerCell : PickerCell
    {
        public override Type ValueType
        {
            get { return typeof(Color); }
        }
    }

    public class LineStylePickerCell : PickerCell
    {
        public override Type ValueType
        {
            get { return typeof(DashStyle); }
        }
    }
}
