/*
 * Loads a DAISY 2 book by copying each file it needs into a cache folder through the read cache
 * service and parsing the copies. The constructor runs the Initializer steps in a fixed order: the
 * NCC, then the optional master SMIL, then the SMILs those reference, then the text documents the
 * SMILs point to. Each step reads the results of the one before. Document URIs sit under a fixed
 * root and mirror each file's place in the folder, and GetPath turns such a URI back into a path
 * under the original folder.
 */
using Cydevex.IO;
using Cydevex.JukeDoX.Documents.EBook;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal class DAISY2Package
    {
 
        /// <summary>
        /// Fixed base for every document URI, so relative references inside documents resolve to
        /// absolute URIs. Only the path part is later used to locate files.
        /// </summary>
        static readonly Uri root = new Uri("http://example.com");

        private readonly string origFolder;
        private readonly object setting;
        private readonly IDocumentReadCacheService readcache;
        private readonly string copyFolder;

        public DAISY2Package(string origFolder,  object setting, IDocumentReadCacheService readcache)
        {
            this.setting = setting;
            this.readcache = readcache;
            this.origFolder = origFolder;
            this.copyFolder = readcache.GetCopyFolder();
            var initializer = new Initializer(origFolder, copyFolder, readcache);
            NCC = initializer.OpenNcc();
            MasterSmil = initializer.OpenMasterSmil();
            Smils = initializer.OpenSmils(NCC, MasterSmil);
            XHtmls = initializer.OpenXHtmls(Smils);

        }


        public NccDocument NCC { get; }

        public MasterSmilDocument MasterSmil { get; }

        public KeyedCollection<Uri,  DAISY2SmilDocument> Smils { get;}

        public Dictionary<Uri, DAISY2XHTML> XHtmls { get; }

        /// <summary>
        /// Reads the image from the original folder, not from the copy, and returns the URI the
        /// image cache gives for the written data. The stream is closed before returning.
        /// </summary>
        public Uri GetImage(Uri uri)
        {
            var path = GetPath(uri);
            using (var st = File.OpenRead(path))
            {
                return readcache.WriteImageCache(st);
            }
        }

        /// <summary>
        /// The leading slash is trimmed because Path.Combine returns its second argument alone when
        /// that argument is rooted. A URI with path /img/a.jpg becomes img/a.jpg joined to the
        /// original folder.
        /// </summary>
        private string GetPath(Uri uri)
        {
            var re = uri.LocalPath;
            re = re.TrimStart('/');
            return Path.Combine(this.origFolder, re);
        }

        class Initializer
        {
            private readonly string origFolder;
            private readonly string copyFolder;
            private readonly IDocumentReadCacheService readCache;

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
                var re = uri.LocalPath;
                re = re.TrimStart('/');
                return this.CopyFile(re);
            }

            public NccDocument OpenNcc()
            {
                var ncc = this.CopyFile("ncc.html");
                var nccFileUri = new Uri(ncc);
                // The trailing slash makes MakeRelativeUri treat the copy folder as a directory. A
                // copy at copy-folder/ncc.html then yields the relative URI ncc.html, and the
                // NCC's URI becomes the root plus /ncc.html.
                var copyFolderUri = new Uri(copyFolder + "/");
                var relativeUri = copyFolderUri.MakeRelativeUri(nccFileUri);
                var nccUri = new Uri(root, relativeUri);
                using (var st = File.OpenRead(ncc))
                {
                    return new NccDocument(st.ReadAsText(), nccUri);
                }
            }

            public MasterSmilDocument OpenMasterSmil()
            {
                var masterSmilPath = this.CopyFile("master.smil");
                // A null copy path is taken to mean the book has no master SMIL, which makes
                // GetSmilUris fall back to the NCC.
                if (masterSmilPath == null) return null;
                var masterSmilFileUri = new Uri(masterSmilPath);
                var copyFolderUri = new Uri(copyFolder + "/");
                var relativeUri = copyFolderUri.MakeRelativeUri(masterSmilFileUri);
                var masterSmilUri = new Uri(root, relativeUri);
                using (var st = File.OpenRead(masterSmilPath))
                {
                    return new MasterSmilDocument(st.ReadAsText(), masterSmilUri);
                }
            }

            /// <summary>
            /// Each SMIL is read from its copy but keyed by its document URI. The collection throws
            /// ArgumentException when two SMILs share a URI, which the Distinct in GetSmilUris
            /// avoids.
            /// </summary>
            public KeyedCollection<Uri,DAISY2SmilDocument> OpenSmils(NccDocument ncc, MasterSmilDocument masterSmil)
            {
                var result = new DAISY2SmilCollection();
                var uris = GetSmilUris(ncc, masterSmil);
                foreach (var u in uris)
                {
                    var path = GetCopiedPath(u);
                    using (var st = File.OpenRead(path))
                    {
                        var smil = new DAISY2SmilDocument(st.ReadAsText(), u);
                        result.Add(smil);
                    }
                }
                return result;
            }

            private IEnumerable<Uri> GetSmilUris(NccDocument ncc, MasterSmilDocument masterSmil)
            {
                if (masterSmil != null)
                {
                    return masterSmil.GetSmilRefs().Distinct();
                }
                else
                {
                    return ncc.GetSmilRefs().Select(u => u.ToDocumentUri()).Distinct();
                }
            }

            public Dictionary<Uri, DAISY2XHTML> OpenXHtmls(KeyedCollection<Uri,DAISY2SmilDocument> smils)
            {
                var xh = new Dictionary<Uri, DAISY2XHTML>();
                var uris = GetXHtmlUris(smils);
                foreach (var u in uris)
                {
                    var path = GetCopiedPath(u);
                    var docUri = u.ToDocumentUri();
                    if (!xh.ContainsKey(docUri))
                    {
                        using (var st = File.OpenRead(path))
                        {
                            var xhtml = new DAISY2XHTML(st.ReadAsText(), docUri);
                            xh.Add(xhtml.Uri, xhtml);
                        }
                    }
                }
                return xh;
            }


            private IEnumerable<Uri> GetXHtmlUris(IEnumerable<DAISY2SmilDocument> smil)
            {
                // Flattens the items of all SMILs in collection order and keeps only their text
                // references.
                return smil.SelectMany(s => s.Sequense).Where(e => e.Text != null).Select(e => e.Text);
            }
        }
    }
}
