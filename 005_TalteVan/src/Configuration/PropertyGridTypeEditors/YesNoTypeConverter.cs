/*
 * Shows a bool property as a localized yes or no word and parses that word back. Both directions
 * read the Language resources at call time, so the words follow the current UI culture, which the
 * LocalSettings.Language setter changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalteVan.My.Resources.Languages;
namespace TalteVan.Configuration.PropertyGridTypeEditors
{
	public class YesNoTypeConverter : TypeConverter
	{

		public YesNoTypeConverter()
		{
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) ? true : base.CanConvertFrom(context, sourceType);
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) ? true : base.CanConvertTo(context, destinationType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value.GetType() == typeof(string))
			{
				// Both sides are lowercased and then compared ordinally, so "YES" matches a Yes
				// resource of "Yes"; any other text throws with a message naming both accepted
				// words.
				if (Operators.CompareString(Conversions.ToString(value).ToLower(), Language.YesNoTypeConverter_Yes.ToLower(), false) == 0)
				{
					return true;
				}
				else if (Operators.CompareString(Conversions.ToString(value).ToLower(), Language.YesNoTypeConverter_No.ToLower(), false) == 0)
				{
					return false;
				}
				else
				{
					throw new System.ApplicationException(string.Format(Language.YesNoTypeConverter_MustBeYesNo, Language.YesNoTypeConverter_Yes, Language.YesNoTypeConverter_No));
				}

			}
			else
			{
				// Input that is not a string goes to the base converter.
				return base.ConvertFrom(context, culture, RuntimeHelpers.GetObjectValue(value));
			}
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Conversions.ToBoolean converts the value, then true maps to the Yes word and false
			// to the No word.
			return destinationType == typeof(string) ? Interaction.IIf(Conversions.ToBoolean(value), Language.YesNoTypeConverter_Yes, Language.YesNoTypeConverter_No) : base.ConvertTo(context, culture, RuntimeHelpers.GetObjectValue(value), destinationType);
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// Offers true and false as a dropdown; exclusivity is not overridden, so the grid also
		/// accepts typed text, which ConvertFrom then checks.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var results = new bool[] {true, false};
			return new StandardValuesCollection(results);
		}

	}
	
}
