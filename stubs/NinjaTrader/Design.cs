// Stand-in for NinjaTrader 7 (NinjaTrader.Core.dll), the host program that loads TORDETOR: only the
// NinjaTrader.Gui.Design attributes, editors and converters that the add-on names, doing what NinjaTrader does with them.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace NinjaTrader.Gui.Design
{
	/// <summary>A property's name in NinjaTrader's property grids.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		/// <summary>A name's leading "\r"s order NinjaTrader's grid: the more, the higher.</summary>
		public DisplayNameAttribute(string displayName) : base(displayName) { }

		/// <summary>Renames a property of a collection that a GetProperties override returns.</summary>
		public static void SetDisplayName(PropertyDescriptorCollection properties, string propertyName, string displayName)
		{
			PropertyDescriptor property = properties.Find(propertyName, true);
			if (property == null)
				return;
			int index = properties.IndexOf(property);
			properties.RemoveAt(index);
			properties.Insert(index, new RenamedPropertyDescriptor(property, displayName));
		}

		private class RenamedPropertyDescriptor : PropertyDescriptor
		{
			private readonly PropertyDescriptor _inner;
			private readonly string _displayName;

			public RenamedPropertyDescriptor(PropertyDescriptor inner, string displayName) : base(inner)
			{
				_inner = inner;
				_displayName = displayName;
			}

			public override string DisplayName { get { return _displayName; } }
			public override Type ComponentType { get { return _inner.ComponentType; } }
			public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
			public override Type PropertyType { get { return _inner.PropertyType; } }
			public override bool CanResetValue(object component) { return _inner.CanResetValue(component); }
			public override object GetValue(object component) { return _inner.GetValue(component); }
			public override void ResetValue(object component) { _inner.ResetValue(component); }
			public override void SetValue(object component, object value) { _inner.SetValue(component, value); }
			public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(component); }
		}
	}

	/// <summary>Marks a generated method for NinjaTrader's strategy wizard.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class WizardConditionAttribute : Attribute
	{
		public WizardConditionAttribute(string condition) { }
	}

	/// <summary>Colours as strings for NinjaTrader's XML settings.</summary>
	public static class SerializableColor
	{
		public static string ToString(Color color)
		{
			return ColorTranslator.ToHtml(color) + (color.IsNamedColor ? "" : ";" + color.A);
		}

		public static Color FromString(string value)
		{
			string[] parts = value.Split(';');
			Color color = ColorTranslator.FromHtml(parts[0]);
			return parts.Length > 1 ? Color.FromArgb(int.Parse(parts[1], CultureInfo.InvariantCulture), color) : color;
		}
	}

	/// <summary>Pens as strings for NinjaTrader's XML settings.</summary>
	public static class SerializablePen
	{
		public static string ToXml(Pen pen)
		{
			return string.Join("|", SerializableColor.ToString(pen.Color), pen.Width.ToString(CultureInfo.InvariantCulture), pen.DashStyle.ToString());
		}

		public static Pen FromXml(string value)
		{
			string[] parts = value.Split('|');
			return new Pen(SerializableColor.FromString(parts[0]), float.Parse(parts[1], CultureInfo.InvariantCulture))
				{ DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), parts[2]) };
		}
	}

	/// <summary>Shows a pen as "colour, width, style" in the property grid.</summary>
	public class PenConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			Pen pen = value as Pen;
			if (pen != null && destinationType == typeof(string))
				return string.Format("{0}, {1}px, {2}", pen.Color.Name, pen.Width, pen.DashStyle);
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return false;
		}
	}

	/// <summary>Edits a pen's colour, width and dash style in a small dialog.</summary>
	public class PenEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			Pen pen = value as Pen;
			IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (pen == null || service == null)
				return value;
			using (Form form = new Form { Text = "Pen", Width = 260, Height = 170, FormBorderStyle = FormBorderStyle.FixedDialog })
			{
				Button color = new Button { Text = "Color", BackColor = pen.Color, Left = 10, Top = 10, Width = 220 };
				NumericUpDown width = new NumericUpDown { Left = 10, Top = 40, Width = 220, Minimum = 1, Maximum = 20, Value = (decimal)Math.Max(1, pen.Width) };
				ComboBox style = new ComboBox { Left = 10, Top = 70, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
				style.Items.AddRange(Enum.GetValues(typeof(DashStyle)).Cast<object>().Where(s => (DashStyle)s != DashStyle.Custom).ToArray());
				style.SelectedItem = pen.DashStyle;
				Button ok = new Button { Text = "OK", Left = 150, Top = 100, DialogResult = DialogResult.OK };
				color.Click += delegate
				{
					using (ColorDialog dialog = new ColorDialog { Color = color.BackColor })
						if (dialog.ShowDialog() == DialogResult.OK)
							color.BackColor = dialog.Color;
				};
				form.Controls.AddRange(new Control[] { color, width, style, ok });
				form.AcceptButton = ok;
				if (service.ShowDialog(form) != DialogResult.OK)
					return value;
				return new Pen(color.BackColor, (float)width.Value) { DashStyle = (DashStyle)style.SelectedItem };
			}
		}
	}
}
