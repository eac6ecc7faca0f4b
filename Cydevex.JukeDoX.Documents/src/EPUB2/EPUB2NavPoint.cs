/*
 * Models an NCX navPoint with its parsed subtree, plus extension helpers the chapter reader uses
 * to match nav points to content documents. Parse recurses through nested navPoint elements in the
 * NCX namespace and resolves each content src against the NCX file's Uri. The extensions walk the
 * tree in preorder, visiting each node before its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
	internal class EPUB2NavPoint
	{
		public Uri ContentSource { get; set; }
		public string LabelText { get; set; }
		public int PlayOrder { get; set; }
		public EPUB2NavPoint[] Children { get; set; }

		public static class Parser
		{
			private static readonly XNamespace ncx = XNamespace.Get("http://www.daisy.org/z3986/2005/ncx/");
			private static readonly XName navPoint = ncx.GetName("navPoint");
			private static readonly XName content = ncx.GetName("content");
			private static readonly XName navInfo = ncx.GetName("navInfo");
			private static readonly XName navLabel = ncx.GetName("navLabel");
			private static readonly XName text = ncx.GetName("text");
			private static readonly XName audio = ncx.GetName("audio");
			private static readonly XName img = ncx.GetName("img");

			private static readonly XName src = XNamespace.None.GetName("src");
			private static readonly XName playOrder = XNamespace.None.GetName("playOrder");


			public static EPUB2NavPoint Parse(XElement e, Uri uri)
			{
				return new EPUB2NavPoint
				{
					PlayOrder = GetPlayOrder(e),
					LabelText = GetText(GetLabel(e)),
					ContentSource = GetContentSource(e, uri),
					Children = GetChildren(e).Select(c => Parse(c, uri)).ToArray(),
				};
			}

			private static Uri GetContentSource(XElement element, Uri ncxUri)
			{
				string href = element.Element(content)?.Attribute(src)?.Value;
				// A missing or empty src, or one that cannot form a Uri, leaves ContentSource null
				// instead of failing the whole NCX.
				if (href.IsNullOrEmpty())
				{
					return null;
				}
				try
				{
					return new Uri(ncxUri, href);
				}
				catch (Exception)
				{
					return null;
				}
			}
			private static XElement GetLabel(XElement element)
			{
				return element.Element(navLabel);
			}

			private static string GetText(XElement element)
			{
				if (element == null) return null;
				var e = element.Element(text);
				if (e == null) return null;
				return e.Value;
			}

			private static int GetPlayOrder(XElement element)
			{
				string attr = element.Attribute(playOrder)?.Value;
				int n = 0;
				// A missing or non-numeric playOrder becomes 0.
				if (int.TryParse(attr, out n))
				{
					return n;
				}
				return 0;
			}

			/// <summary>
			/// Returns only direct navPoint children; the recursion in Parse reaches the deeper
			/// levels.
			/// </summary>
			private static IEnumerable<XElement> GetChildren(XElement np)
			{
				return np.Elements(navPoint);
			}
		}
	}
	internal static class EPUB2NavPointExtension
	{
		public static bool IsPointing(this EPUB2NavPoint self, Uri docUri)
		{
			var navUri = self.ContentSource.ToDocumentUri();
			return docUri == navUri;
		}
		public static IEnumerable<EPUB2NavPoint> GetSelfAndDescendants(this EPUB2NavPoint self)
		{
			yield return self;
			foreach (var e in self.Children.SelectMany(c => c.GetSelfAndDescendants()))
			{
				yield return e;
			}
		}
		public static IEnumerable<EPUB2NavPoint> GetDescendants(this EPUB2NavPoint self)
		{
			foreach (var e in self.Children.SelectMany(c => c.GetSelfAndDescendants()))
			{
				yield return e;
			}
		}
		/// <summary>
		/// True when any descendant, not counting this point itself, targets a document other than
		/// docUri.
		/// </summary>
		public static bool HasOtherDocumentChild(this EPUB2NavPoint self, Uri docUri)
		{
			return self.GetDescendants().Any(c => !c.IsPointing(docUri));
		}
		/// <summary>
		/// Flattens a forest in preorder: each root is followed by its whole subtree.
		/// </summary>
		public static IEnumerable<EPUB2NavPoint> GetAllNavPoints(this EPUB2NavPoint[] array)
		{
			return array.SelectMany(n => n.GetSelfAndDescendants());
		}
	}
}
