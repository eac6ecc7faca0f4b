// Stands in for the parts of the Java class library (IKVM's OpenJDK build) and of IKVM's own
// bridge classes that the PDF reader calls: iterables, streams and readers, Rectangle2D.Float,
// BufferedImage and ImageIO (JPEG output through System.Drawing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using UglyToad.PdfPig.Content;

namespace java.lang
{
	public interface Iterable
	{
		java.util.Iterator iterator();
	}
}

namespace java.util
{
	public interface Iterator
	{
		bool hasNext();
		object next();
	}

	public interface Set : java.lang.Iterable
	{
	}

	/// <summary>A read-only iterable over a .NET sequence; also serves as a Set of distinct items.</summary>
	internal class EnumerableSet : Set
	{
		private readonly IEnumerable items;

		public EnumerableSet(IEnumerable items)
		{
			this.items = items;
		}

		public Iterator iterator()
		{
			return new EnumeratorIterator(this.items.GetEnumerator());
		}

		private class EnumeratorIterator : Iterator
		{
			private readonly IEnumerator e;
			private bool? ahead;

			public EnumeratorIterator(IEnumerator e)
			{
				this.e = e;
			}

			public bool hasNext()
			{
				if (this.ahead == null)
					this.ahead = this.e.MoveNext();
				return this.ahead.Value;
			}

			public object next()
			{
				if (!this.hasNext())
					throw new InvalidOperationException("no more elements");
				this.ahead = null;
				return this.e.Current;
			}
		}
	}
}

namespace java.io
{
	public class InputStream : IDisposable
	{
		internal readonly Stream stream;

		internal InputStream(Stream stream)
		{
			this.stream = stream;
		}

		public void Dispose()
		{
			this.stream.Dispose();
		}
	}

	public class OutputStream : IDisposable
	{
		internal readonly Stream stream;

		internal OutputStream(Stream stream)
		{
			this.stream = stream;
		}

		public void Dispose()
		{
			this.stream.Dispose();
		}
	}

	public class ByteArrayOutputStream : OutputStream
	{
		public ByteArrayOutputStream()
			: base(new MemoryStream())
		{
		}

		public byte[] toByteArray()
		{
			return ((MemoryStream)this.stream).ToArray();
		}
	}

	public class Reader : IDisposable
	{
		internal readonly TextReader reader;

		internal Reader(TextReader reader)
		{
			this.reader = reader;
		}

		public void Dispose()
		{
			this.reader.Dispose();
		}
	}

	/// <summary>Decodes with the platform's default charset, or the named one, as Java's InputStreamReader does.</summary>
	public class InputStreamReader : Reader
	{
		public InputStreamReader(InputStream input)
			: base(new StreamReader(input.stream, Encoding.Default))
		{
		}

		public InputStreamReader(InputStream input, string charsetName)
			: base(new StreamReader(input.stream, Encoding.GetEncoding(charsetName)))
		{
		}
	}

	public class BufferedReader : Reader
	{
		public BufferedReader(Reader reader)
			: base(reader.reader)
		{
		}

		/// <summary>The next line without its line break, or null at the end.</summary>
		public string readLine()
		{
			return this.reader.ReadLine();
		}
	}
}

namespace java.awt.geom
{
	/// <summary>A rectangle measured from the top left, y growing downward.</summary>
	public abstract class Rectangle2D
	{
		internal abstract bool contains(double x, double y);

		public class Float : Rectangle2D
		{
			private readonly float x, y, width, height;

			public Float(float x, float y, float w, float h)
			{
				this.x = x;
				this.y = y;
				this.width = w;
				this.height = h;
			}

			internal override bool contains(double px, double py)
			{
				return px >= this.x && py >= this.y && px < this.x + this.width && py < this.y + this.height;
			}
		}
	}
}

namespace java.awt.image
{
	/// <summary>An image of a PDF page, as PdfPig reads it.</summary>
	public class BufferedImage
	{
		internal readonly IPdfImage image;

		internal BufferedImage(IPdfImage image)
		{
			this.image = image;
		}
	}
}

namespace javax.imageio
{
	public static class ImageIO
	{
		/// <summary>This stand-in always encodes in memory, so there is no disk cache to switch.</summary>
		public static void setUseCache(bool useCache)
		{
		}

		/// <summary>
		/// Writes the image as JPEG ("jpg" or "jpeg"); false for any other format. A JPEG stored in
		/// the PDF is written as it is; other images are decoded by PdfPig and re-encoded.
		/// </summary>
		public static bool write(java.awt.image.BufferedImage im, string formatName, java.io.OutputStream output)
		{
			if (formatName != "jpg" && formatName != "jpeg")
				return false;
			if (im.image.TryGetPng(out var png))
			{
				using (var bitmap = new System.Drawing.Bitmap(new MemoryStream(png)))
					bitmap.Save(output.stream, ImageFormat.Jpeg);
				return true;
			}
			var raw = im.image.RawMemory.ToArray();
			if (raw.Length < 2 || raw[0] != 0xFF || raw[1] != 0xD8)
				throw new IOException("The image cannot be decoded.");
			output.stream.Write(raw, 0, raw.Length);
			return true;
		}
	}
}

namespace ikvm.io
{
	/// <summary>A Java input stream over a .NET stream.</summary>
	public class InputStreamWrapper : java.io.InputStream
	{
		public InputStreamWrapper(Stream stream)
			: base(stream)
		{
		}
	}
}

namespace ikvm.lang
{
	/// <summary>A .NET enumerator over a Java iterable.</summary>
	public class IterableEnumerator : IEnumerator
	{
		private readonly java.lang.Iterable iterable;
		private java.util.Iterator iterator;

		public IterableEnumerator(java.lang.Iterable iterable)
		{
			this.iterable = iterable;
			this.Reset();
		}

		public object Current { get; private set; }

		public bool MoveNext()
		{
			if (!this.iterator.hasNext())
				return false;
			this.Current = this.iterator.next();
			return true;
		}

		public void Reset()
		{
			this.iterator = this.iterable.iterator();
		}
	}
}
