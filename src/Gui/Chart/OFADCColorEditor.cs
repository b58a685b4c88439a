/*
 * Property-grid editor for OFADCColorParameter values. It shows an OFADCColorDialog modally and
 * returns the dialog's ParameterValue when the user presses OK. If there is no editor service, the
 * value is of another type, or the dialog is cancelled, the original value is returned.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;


namespace NinjaTrader.Gui.Chart
{
	public class OFADCColorEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// The dialog is built from the current parameter and disposed after it closes.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (provider != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc != null && value is TORDETOR.OFADCColorParameter)
				{
					using (TORDETOR.OFADCColorDialog dialog = new TORDETOR.OFADCColorDialog((value as TORDETOR.OFADCColorParameter)))
					{
						if (dialog.ShowDialog() == DialogResult.OK)
						{
							value = dialog.ParameterValue;
						}
					}
				}
			}
			return value;
		}
	}
}
