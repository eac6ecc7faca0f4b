/*
 * Turns the pictures of one slide into cached image URIs, looking up image parts by relationship
 * id on the SlidePart given at construction.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;




namespace Cydevex.JukeDoX.Documents.PowerPoint.Chapter
{
	class ImageGetter
	{
		private readonly IPptxReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;
		private readonly SlidePart sp;
		public ImageGetter(SlidePart _sp, IPptxReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.setting = setting;
			this.readcache = readcache;
			this.sp = _sp;
		}

		/// <summary>
		/// Yields the cached image URI of the element when it is a picture that has a blip embed
		/// relationship id.
		/// </summary>
		public IEnumerable<Uri> GetImages(OpenXmlElement shape)
		{
			// Wrapping the element in a one-item array makes OfType act as a type test, so any
			// element that is not a Picture, such as a plain shape, yields no images.
			var pics = new[] { shape }.OfType<Picture>();
			foreach (var pic in pics)
			{
				var embedId = pic.BlipFill?.Blip?.Embed?.Value;
				if (string.IsNullOrWhiteSpace(embedId))
					continue;
				using (var sr = this.GetImage(embedId))
				{
					yield return this.readcache.WriteImageCache(sr);
				}
			}
		}

		/// <summary>
		/// Returns null when the id resolves to a part that is not an ImagePart, or when the lookup
		/// throws, for example for an id the slide does not have.
		/// </summary>
		private Stream GetImage(string s)
		{
			try
			{
				var p = sp.GetPartById(s);
				if (!(p is ImagePart))
					return null;
				return p.GetStream();
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
