/*
 * Converts enum values to and from display text for a property grid and localizes them through
 * DescriptionAttribute. A field's Description is used as a resource name in the Language
 * resources, and GetString falls back to that name when no resource exists. ConvertFrom reverses
 * this by scanning the fields for matching localized text. If none matches, it parses the plain
 * member name and finally falls back to the enum's zero member.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Resources;

using TalteVan.My.Resources.Languages;
namespace TalteVan.Configuration.PropertyGridTypeEditors
{
	public class EnumTypeConverter : EnumConverter
	{
		private readonly Type _enumType;
		public EnumTypeConverter(Type type) : base(type)
		{
			_enumType = type;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			return destType == typeof(string);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			System.Reflection.FieldInfo fieldInfo = null;
			try
			{
				// For an undefined value, Enum.GetName yields null and GetField then throws, so
				// control goes to the catch, which substitutes the member named for 0.
				fieldInfo = _enumType.GetField(Enum.GetName(_enumType, value));
			}
			catch (Exception ex)
			{
				if (_enumType.GetFields().Length > 0)
				{
					try
					{
						fieldInfo = _enumType.GetField(Enum.GetName(_enumType, 0));
					}
					catch
					{
						fieldInfo = _enumType.GetFields().ElementAt(1);
					}
				}
			}
			object s;
			if (fieldInfo != null)
			{
				DescriptionAttribute descriptionAttribute = (DescriptionAttribute) (Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)));
				if (descriptionAttribute != null)
				{
					s = GetString(descriptionAttribute.Description);
				}
				else
				{
					// A member without a Description is shown by its plain name.
					s = value.ToString();
				}
			}

			else
			{
				s = null;
			}

			return s;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
		{
			return srcType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			System.Reflection.FieldInfo[] fi = _enumType.GetFields();
			for (int i = 0, loopTo = fi.Length - 1; i <= loopTo; i++)
			{
				var x = fi[i];
				var descriptionAttribute = (DescriptionAttribute) (Attribute.GetCustomAttribute(x, typeof(DescriptionAttribute)));
				// Compared exactly, case included, against the text ConvertTo produces, so a
				// localized label maps back to its member.
				if (descriptionAttribute != null && ((string) value == GetString(descriptionAttribute.Description)))
				{
					return Enum.Parse(_enumType, x.Name);
				}
			}

			try
			{
				return Enum.Parse(_enumType, (string) value);
			}
			catch (Exception ex)
			{
				if (_enumType.GetFields().Length > 0)
				{
					try
					{
						return _enumType.GetField(Enum.GetName(_enumType, 0)).GetValue(null);
					}
					catch
					{
						return _enumType.GetFields().ElementAt(1).GetValue(null);
					}
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// For example, a Description of "Mode_Full" with no matching resource is shown as
		/// "Mode_Full"; a null name returns null.
		/// </summary>
		private static string GetString(string name)
		{
			string results = null;
			if (name != null)
			{
				var rm = Language.ResourceManager;
				if (rm != null)
				{
					results = rm.GetString(name);
				}
				if (results == null)
				{
					results = name;
				}
			}

			return results;
		}
	}
}
