/*
 * Opens an EPUB3 zip and, in one decompression that is disposed when the constructor ends, loads
 * the container document, the OPF it names, the navigation document the OPF names, and the XHTML
 * documents listed in the spine. Each step needs the one before it. Zip entry paths become
 * absolute URIs under a fixed base so relative references resolve, and they are turned back into
 * entry paths by stripping the leading slash. Images are read later by decompressing the file
 * again.
 */
using Cydevex.IO;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.MetaData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    class EPUB3Package
    {
        /// <summary>
        /// Only the path part of URIs built on this base is used to find zip entries.
        /// </summary>
        static readonly Uri baseUri = new Uri("http://example.com");
        readonly string zipFilePath;
        readonly IDocumentReadCacheService readcache;
        readonly IEPUBReaderSetting setting = null;

        public  EPUB3Package(string zipPath, IEPUBReaderSetting setting, IDocumentReadCacheService readcache)
        {
            zipFilePath = zipPath;
            this.setting = setting;
            this.readcache = readcache;
            Zip = new ZipDecompressor(zipFilePath);
            using (var zip = Zip.Decompress())
            {
                ContainerDocument = Initializer.OpenContainerDocument(zip);
                var opfPath = ContainerDocument.GetRootFilePath();
                // For example, "OEBPS/content.opf" becomes a URI with LocalPath
                // "/OEBPS/content.opf", which GetZipPath turns back into the entry path.
                Uri opfUri = new Uri(baseUri, opfPath);
                Opf = Initializer.OpenOpf(opfPath, opfUri, zip);
                var naviUri = Opf.NavigationRef;
                // The navigation URI comes from the OPF manifest, so the OPF must be loaded first.
                var navigationPath = GetZipPath(naviUri);
                Navigation = Initializer.OpenNavigation(navigationPath, naviUri, zip);

                ContentDocuments = Initializer.OpenContentDocuments(Opf, zip, setting);
            }
        }

        ZipDecompressor Zip { get; }
        ContainerDocument ContainerDocument { get; }

        public EPUB3OpfDocument Opf { get; }
        public EPUB3NavigationDocument Navigation { get; }

        public Dictionary<Uri, EPUB3XHtmlDocument> ContentDocuments { get;  }

        /// <summary>
        /// LocalPath is unescaped, so "%20" becomes a space and matches the entry name stored in
        /// the zip.
        /// </summary>
        static string GetZipPath(Uri uri)
        {
            return uri.LocalPath.TrimStart('/');
        }

        static class Initializer
        {
            static readonly string defaultContainerDocPath = "META-INF/container.xml";
            static readonly string xhtmlMediaType = "application/xhtml+xml";

            public static ContainerDocument OpenContainerDocument(ZipWrappter zip)
            {
                using (var stream = zip.Open(defaultContainerDocPath))
                {
                    return new ContainerDocument(stream.ReadAsText());
                }
            }

            public static EPUB3OpfDocument OpenOpf(string opfPath, Uri opfUri, ZipWrappter zip)
            {
                using (var stream = zip.Open(opfPath))
                {
                    return new EPUB3OpfDocument(stream.ReadAsText(), opfUri);
                }
            }

            public static EPUB3NavigationDocument OpenNavigation(string navPath, Uri navUri, ZipWrappter zip)
            {
                using (var stream = zip.Open(navPath))
                {
                    return new EPUB3NavigationDocument(stream.ReadAsText(), navUri);
                }
            }

            public static Dictionary<Uri, EPUB3XHtmlDocument> OpenContentDocuments(EPUB3OpfDocument opf, ZipWrappter zip, IEPUBReaderSetting setting)
            {
                Dictionary<Uri, EPUB3XHtmlDocument> dic = new Dictionary<Uri, EPUB3XHtmlDocument>();
                foreach (var spine in opf.Spine)
                {
                    // Every spine idref must have a manifest item with the same ID, or First
                    // throws.
                    var mani = opf.Manifest.First(m => m.ID == spine.IdRef);
                    // Only items whose media type is exactly "application/xhtml+xml" are loaded;
                    // other spine items are skipped.
                    if (mani.MediaType == xhtmlMediaType)
                    {
                        var doc = OpenXHtmlContentDocument(mani, zip, setting);
                        // Keys are the manifest refs; a document reached twice by the same ref
                        // makes Add throw.
                        dic.Add(doc.Uri, doc);
                    }
                }
                return dic;
            }
            private static EPUB3XHtmlDocument OpenXHtmlContentDocument(EPUB3ManifestItem mani, ZipWrappter zip, IEPUBReaderSetting setting)
            {
                var path = GetPathInZip(mani.Ref);
                using (var stream = zip.Open(path))
                {
                    return new EPUB3XHtmlDocument(stream.ReadAsText(), mani.Ref, setting);
                }
            }
            private static string GetPathInZip(Uri uri)
            {
                return uri.LocalPath.TrimStart('/');
            }
        }

        /// <summary>
        /// The constructor's decompression is already disposed, so a fresh one is opened for each
        /// image; the cache service turns the entry stream into the URI returned.
        /// </summary>
        public Uri GetImage(Uri uri)
        {
            var path = GetZipPath(uri);

            using (var zip = Zip.Decompress())
            {
                using (var stream = zip.Open(path))
                {
                    return readcache.WriteImageCache(stream);
                }
            }
        }
    }
}
