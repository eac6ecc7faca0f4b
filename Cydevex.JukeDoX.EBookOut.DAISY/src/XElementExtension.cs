/*
 * Adds shorthand setters for the unqualified id, href and class attributes used by the DAISY
 * builders, and an equality test on an attribute's value.
 */
using System.Xml.Linq;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// The attributes the DAISY builders set, all without a namespace.
	/// </summary>
	static class XElementExtension
	{
		public static void SetIdAttribute(this XElement e, string id)
		{
			e.SetAttributeValue("id", id);
		}

		public static void SetHrefAttribute(this XElement e, string href)
		{
			e.SetAttributeValue("href", href);
		}

		public static void SetClassAttribute(this XElement e, string className)
		{
			e.SetAttributeValue("class", className);
		}

		public static bool HasAttributeValue(this XElement e, string name, string value)
		{
			// A missing attribute casts to null, so it matches only a null value, and comparison
			// is ordinal.
			return (string)e.Attribute(name) == value;
		}
	}
}
