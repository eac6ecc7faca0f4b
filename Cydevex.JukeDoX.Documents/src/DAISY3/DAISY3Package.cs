/*
 * Opens a DAISY 3 book: its files are copied from the original folder into the cache's copy folder
 * and parsed from there. The nested Initializer does the constructor's work in a fixed order. It
 * reads the OPF first, then the NCX the OPF names, then every manifest item with the SMIL or
 * DTBook media type, because the later steps take their references from the OPF. Package files are
 * addressed by URIs under a fixed http root, and a URI's path is turned back into a path relative
 * to the book folder whenever a file must be read. Images are copied on request and written into
 * the read cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Cydevex.IO;


namespace Cydevex.JukeDoX.Documents.DAISY3
{
    class DAISY3Package
    {
        public DAISY3Package(string origFolder, object setting, IDocumentReadCacheService readcache)
        {
            this.setting = setting;
            this.readcache = readcache;
            this.origFolder = origFolder;
            // The copy folder is fetched once and handed to the Initializer, so every copy made
            // for this package lands in the same folder.
            this.copyFolder = readcache.GetCopyFolder();

            var ini = new Initializer(origFolder, copyFolder, readcache);
            this.OPF = ini.OpenOpf();
            this.NCX = ini.OpenNCX(this.OPF.NavigationRef);
            this.Smils = ini.OpenSmils(this.OPF);
            this.DTBooks = ini.OpenDTBooks(this.OPF);
        }

        public DAISY3OPFDocument OPF { get; }

        public DAISY3NCXDocument NCX { get; }

        public Dictionary<Uri, DAISY3SmilDocument> Smils { get; }

        public Dictionary<Uri, DAISY3DTBookDocument> DTBooks { get; }

        private string CopyFile(string relPath)
        {
            return readcache.CopyFile(relPath, origFolder, copyFolder);
        }

        private string GetCopiedPath(Uri uri)
        {
            var surl = uri.LocalPath;                       //スラッシュ付で返ってくる
            surl = surl.TrimStart('/');                     //foreachの  "/" + kv.Key で上書きできないのでスラッシュを消す

            // E.g. a URI whose LocalPath is '/sub/pic.jpg' is copied as 'sub/pic.jpg', relative to
            // the original folder.
            return CopyFile(surl);
        }

        public Uri GetImage(Uri uri)
        {
            // The copied file is opened and handed to the read cache, then closed when
            // WriteImageCache returns; the URI the cache gives back is the result.
            using (var src = System.IO.File.OpenRead(GetCopiedPath(uri)))
            {
                return readcache.WriteImageCache(src);
            }
        }


        class Initializer
        {
            public Initializer(string origFolder, string copyFolder, IDocumentReadCacheService readcache)
            {
                this.origFolder = origFolder;
                this.copyFolder = copyFolder;
                this.readCache = readcache;
            }

            private string CopyFile(string relPath)
            {
                return readCache.CopyFile(relPath, origFolder, copyFolder);
            }

            private string GetCopiedPath(Uri uri)
            {
                var surl = uri.LocalPath;                       //スラッシュ付で返ってくる
                surl = surl.TrimStart('/');                     //foreachの  "/" + kv.Key で上書きできないのでスラッシュを消す


                return CopyFile(surl);
            }

            public DAISY3OPFDocument OpenOpf()
            {
                // The first .opf found anywhere under the folder is used. It is copied to the same
                // path under the copy folder, subfolder included.
                var origOpfPath = Directory.EnumerateFiles(origFolder, "*.opf", SearchOption.AllDirectories).FirstOrDefault();

                // If no .opf file exists, origOpfPath is null, and taking its path below throws.
                var opfPath = CopyFile(origOpfPath.Substring(origFolder.Length).TrimStart('\\', '/'));
                var opfURI = new Uri(opfPath);
                // The trailing slash makes the copy folder a directory URI, so MakeRelativeUri
                // yields the path below it; e.g. a copy at 'sub/book.opf' under the copy folder
                // gives a package URI of 'sub/book.opf' under the fixed root.
                var rootURI = new Uri(copyFolder + "/");

                var relativeUri = rootURI.MakeRelativeUri(opfURI);
                var packageUri = new Uri(root, relativeUri);

                using (var src = File.OpenRead(opfPath))
                {
                    return new DAISY3OPFDocument(src.ReadAsText(), packageUri);
                }
            }

            public DAISY3NCXDocument OpenNCX(Uri uri)
            {
                // The NCX is read from the copy of its file but keeps its package URI, and the
                // SMIL and DTBook documents do the same.
                using (var src = File.OpenRead(GetCopiedPath(uri)))
                {
                    return new DAISY3NCXDocument(src.ReadAsText(), uri);
                }
            }

            public Dictionary<Uri, DAISY3SmilDocument> OpenSmils(DAISY3OPFDocument opf)
            {
                // Manifest items are chosen by an exact, case-sensitive match on media type. The
                // result is keyed by each document's Uri, and two documents with the same Uri make
                // ToDictionary throw.
                return opf.Manifest
                    .Where(m => m.MediaType == SmilMediaType)
                    .Select(m => OpenSmil(m))
                    .ToDictionary(d => d.Uri);
            }

            private DAISY3SmilDocument OpenSmil(DAISY3ManifestItem m)
            {
                using (var src = File.OpenRead(GetCopiedPath(m.Ref)))
                {
                    return new DAISY3SmilDocument(src.ReadAsText(), m.Ref);
                }
            }

            public Dictionary<Uri, DAISY3DTBookDocument> OpenDTBooks(DAISY3OPFDocument opf)
            {
                // DTBook items are selected the same way and keyed by their Uri.
                return opf.Manifest
                    .Where(m => m.MediaType == DTBookMediaType)
                    .Select(m => OpenDTBook(m))
                    .ToDictionary(d => d.Uri);
            }

            private DAISY3DTBookDocument OpenDTBook(DAISY3ManifestItem m)
            {
                using (var src = File.OpenRead(GetCopiedPath(m.Ref)))
                {
                    return new DAISY3DTBookDocument(src.ReadAsText(), m.Ref);
                }
            }

            private static readonly Uri root = new Uri("http://example.com");
            private static readonly string SmilMediaType = "application/smil";
            private static readonly string DTBookMediaType = "application/x-dtbook+xml";
            private readonly string origFolder;
            private readonly string copyFolder;
            private readonly IDocumentReadCacheService readCache;
        }

        private readonly string origFolder;

        private readonly object setting;
        private readonly IDocumentReadCacheService readcache;
        private readonly string copyFolder;
    }

}
