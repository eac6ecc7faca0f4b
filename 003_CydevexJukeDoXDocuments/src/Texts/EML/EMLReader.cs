using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using MimeKit;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Texts.EML
{
    /// <summary>
    /// 電子メールを件名の章として読み、本文（テキスト部分）を段落ごとに入れます
    /// </summary>
    public class EMLReader : IDocumentReader
    {
        private readonly string origPath;
        private readonly IEMLReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public EMLReader(string path, IEMLReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                var path = this.readcache.CopyFile(this.origPath);

                var file = new FileMetaDataReader(this.origPath);

                // ヘッダ、転送エンコーディング、文字コードの解読は MimeKit に任せる
                var message = MimeMessage.Load(path, token);
                var name = string.IsNullOrWhiteSpace(message.Subject) ? file.NameWithoutExtenson : message.Subject;

                var tree = new ChapterTree() { Name = file.NameWithoutExtenson };
                tree.Children.Add(new DocumentChapter()
                {
                    HasParagraphs = true,
                    HasTables = false,
                    Name = name.GetFirstLine().Trim(),
                    Level = default(int?),
                    Paragraphs = new Paragraphs(this.GetParagraphs(message.TextBody ?? "", token).ToList()),
                });

                return new DocumentPackage()
                {
                    ChapterTree = tree,
                    Properties = file.GetProperties().ToList(),
                    Rubies = new List<RubyInfo>(),
                };
            });
        }

        // 本文の一行を一段落とし、空行は飛ばす
        private IEnumerable<Contents> GetParagraphs(string body, CancellationToken token)
        {
            foreach (var line in body.Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                token.ThrowIfCancellationRequested();
                var c = new Contents();
                c.AppendText(line);
                if (c.Any())
                {
                    yield return c;
                }
            }
        }
    }
}
