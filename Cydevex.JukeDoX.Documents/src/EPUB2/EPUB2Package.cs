/*
 * Opens an EPUB 2 zip archive and loads its container, package, navigation and content documents
 * into memory during construction. The constructor decompresses the archive once and follows a
 * chain of lookups: container.xml gives the OPF path, the OPF gives the NCX reference, and the OPF
 * spine gives the content documents. Each step therefore needs the result of the one before.
 * Archive entry names come from URIs resolved against a fixed absolute base, taking the local path
 * without its leading slash. Only images are read later, by reopening the archive in GetImage.
 */
using System.Collections.Generic;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.IO;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    internal class EPUB2Package
    {
        /// <summary>
        /// The base only needs to be absolute so that relative archive paths can be combined into
        /// URIs. For example, opfPath "OEBPS/content.opf" gives a URI whose LocalPath is
        /// "/OEBPS/content.opf", and GetZipPath turns that back into "OEBPS/content.opf".
        /// </summary>
        private static readonly System.Uri baseUri = new System.Uri("http://example.com");

        private readonly string zipFilePath;
        private readonly IDocumentReadCacheService readcache;
        private readonly IEPUBReaderSetting setting;
        public EPUB2Package(string zipPath, IEPUBReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.zipFilePath = zipPath;
            this.setting = setting;
            this.readcache = readcache;
            this.Zip = new ZipDecompressor(zipFilePath);

            // Every document is built from text read fully out of its entry stream inside this
            // block, so the parsed objects do not depend on the decompressed handle after it is
            // disposed.
            using (var z = this.Zip.Decompress())
            {
                this.ContainerDocument = Initializer.OpenContainerDocument(z);

                var opfPath = this.ContainerDocument.GetRootFilePath();
                var opfUri = new System.Uri(baseUri, opfPath);
                this.Opf = Initializer.OpenOpf(opfPath, opfUri, z);

                // The NCX URI comes from the OPF manifest, so the OPF must be opened before the
                // NCX.
                var ncxUri = this.Opf.NavigationRef;
                var ncxPath = GetZipPath(ncxUri);
                this.Ncx = Initializer.OpenNcx(ncxPath, ncxUri, z);

                this.ContentDocuments = Initializer.OpenContentDocuments(this.Opf, z, setting);
            }
        }

        private ZipDecompressor Zip
        {
            get;
        }

        private ContainerDocument ContainerDocument
        {
            get;
        }

        public EPUB2OpfDocument Opf
        {
            get;
        }

        public EPUB2NcxDocument Ncx
        {
            get;
        }

        public Dictionary<System.Uri, IEPUB2ContentDocument> ContentDocuments
        {
            get;
        }

        private static string GetZipPath(System.Uri uri)
        {
            // LocalPath requires an absolute URI. Trimming the leading slash turns it into a
            // relative zip entry name.
            return uri.LocalPath.TrimStart('/');
        }

        public System.Uri GetImage(System.Uri uri)
        {
            var path = GetZipPath(uri);
            // The archive is reopened on each call because the handle used by the constructor was
            // disposed when construction finished. The image stream goes to the read cache, and
            // the URI the cache returns is handed back to the caller.
            using (var z = this.Zip.Decompress())
            using (var s = z.Open(path))
            {
                return this.readcache.WriteImageCache(s);
            }
        }

        private static class Initializer
        {
            /// <summary>
            /// This is the fixed entry whose content supplies the OPF path through GetRootFilePath.
            /// </summary>
            private static readonly string defaultContainerDocPath = "META-INF/container.xml";

            public static ContainerDocument OpenContainerDocument(ZipWrappter z)
            {
                using (var s = z.Open(defaultContainerDocPath))
                {
                    return new ContainerDocument(s.ReadAsText());
                }

            }

            public static EPUB2OpfDocument OpenOpf(string opfPath, System.Uri opfUri, ZipWrappter z)
            {
                using (var s = z.Open(opfPath))
                {
                    return new EPUB2OpfDocument(s.ReadAsText(), opfUri);
                }
            }

            public static EPUB2NcxDocument OpenNcx(string ncxPath, System.Uri ncxUri, ZipWrappter z)
            {
                using (var s = z.Open(ncxPath))
                {
                    return new EPUB2NcxDocument(s.ReadAsText(), ncxUri);
                }
            }

            private static readonly string xhtmlMediaType = "application/xhtml+xml";
            private static readonly string dtBookMediaType = "application/x-dtbook+xml";

            public static Dictionary<System.Uri, IEPUB2ContentDocument> OpenContentDocuments(EPUB2OpfDocument opf, ZipWrappter z, IEPUBReaderSetting setting)
            {
                var res
                    = new Dictionary<System.Uri, IEPUB2ContentDocument>();

                foreach (var s in opf.Spine)
                {
                    // Each spine itemref is matched to the manifest item with the same ID, and
                    // First throws InvalidOperationException if none exists.
                    var mani = System.Linq.Enumerable.First(opf.Manifest, m => m.ID == s.IdRef);
                    // Only XHTML and DTBook media types are loaded and other spine entries are
                    // skipped. Add throws ArgumentException if two loaded documents share the same
                    // URI.
                    if (mani.MediaType == xhtmlMediaType)
                    {
                        var d = OpenXHtmlContentDocument(mani, z, setting);
                        res.Add(d.Uri, d);
                    }
                    else if (mani.MediaType == dtBookMediaType)
                    {
                        var d = OpenDtbookContentDocument(mani, z, setting);
                        res.Add(d.Uri, d);
                    }

                }

                return res;
            }

            private static IEPUB2ContentDocument OpenXHtmlContentDocument(EPUB2ManifestItem mani, ZipWrappter zip, IEPUBReaderSetting setting)
            {
                var path = GetPathInZip(mani.Ref);
                using (var s = zip.Open(path))
                {
                    return new EPUB2XHtmlDocument(s.ReadAsText(), mani.Ref, setting);
                }
            }

            private static IEPUB2ContentDocument OpenDtbookContentDocument(EPUB2ManifestItem mani, ZipWrappter zip, IEPUBReaderSetting setting)
            {
                var path = GetPathInZip(mani.Ref);
                using (var s = zip.Open(path))
                {
                    return new EPUB2DtBookDocument(s.ReadAsText(), mani.Ref, setting);
                }
            }

            private static string GetPathInZip(System.Uri uri)
            {
                // This performs the same conversion as GetZipPath: a manifest Ref such as one with
                // LocalPath "/OEBPS/ch1.xhtml" becomes the entry "OEBPS/ch1.xhtml".
                return uri.LocalPath.TrimStart('/');
            }
        }
    }
}
