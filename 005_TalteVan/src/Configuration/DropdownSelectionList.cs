/*
 * Type converter giving a property grid a fixed dropdown of language codes for
 * LocalSettings.Language; its list must stay equal to that class's _allowedLanguages.
 */
using System.ComponentModel;
using System.Configuration;
using System.Drawing.Design;
using Microsoft.VisualBasic;

namespace TalteVan.Configuration
{
	public class DropDownSelectionList : TypeConverter
	{
		public DropDownSelectionList()
		{
		}

		// Indicates that this type converter does support a list of standard values 
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Exclusive, so the grid offers only these codes and no free text.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new string[] { "de", "en", "pl" });
		}

	}
}
