/*
 * Turns metadata XML elements into Property objects and supplies Japanese display labels for every
 * property kind. Create picks a parser by the element's namespace (Dublin Core, core properties or
 * DC terms), asks it for a template that matches the element name and fills in the element's text
 * as the value. GetDescription maps each PropertyType to a fixed label, with a fallback for
 * anything not listed.
 */
namespace Cydevex.JukeDoX.Documents.MetaData
{
    static class PropertyCreator
    {
        /// <summary>
        /// Returns null when the namespace is none of the three handled ones, or when the chosen
        /// parser has no template for the element name, so callers must expect null.
        /// </summary>
        public static Property Create(System.Xml.Linq.XElement item)
        {
            if (item.Name.Namespace == Cydevex.JukeDoX.Documents.DublinCore.DublinCore.dc)
            {
                var template = Cydevex.JukeDoX.Documents.DublinCore.DublinCoreParser.GetTemplate(item.Name);
                if (template == null) return null;
                // XElement.Value is the concatenated text of the element and all its descendants,
                // so any nested markup is flattened into one string.
                template.Value = item.Value;
                return template;
            }
            // The three branches differ only in the namespace tested and the parser asked; they
            // are checked in the order dc, cp, dcterms, and the first match returns.
            if (item.Name.Namespace == CoreProperty.cp)
            {
                var template = CorePropertyParser.GetTemplate(item.Name);
                if (template == null) return null;
                template.Value = item.Value;
                return template;
            }
            if (item.Name.Namespace == Cydevex.JukeDoX.Documents.DublinCore.DcTerms.dcterms)
            {
                var template = Cydevex.JukeDoX.Documents.DublinCore.DcTermsParser.GetTemplate(item.Name);
                if (template == null) return null;
                template.Value = item.Value;
                return template;
            }
            return null;
        }
    }
    public static class PropertyTypeExtension
    {
        /// <summary>
        /// Labels are fixed Japanese strings, and no culture or resource lookup takes place.
        /// </summary>
        public static string GetDescription(this PropertyType self)
        {
            switch (self)
            {
                case PropertyType.Title: return "タイトル";
                // cp
                case PropertyType.CorePropertyCategory: return "カテゴリー";
                case PropertyType.CorePropertyContentStatus: return "ステータス";
                case PropertyType.CorePropertyKeywords: return "キーワード";
                case PropertyType.CorePropertyLastModifiedBy: return "最終更新者";
                case PropertyType.CorePropertyLastPrinted: return "最終印刷日時";
                case PropertyType.CorePropertyRevision: return "リビジョン";
                case PropertyType.CorePropertyVersion: return "バージョン";
                // dc
                case PropertyType.DcContributor: return "貢献者";
                case PropertyType.DcCoverage: return "範囲";
                case PropertyType.DcCreator: return "作者";
                case PropertyType.DcDescription: return "説明";
                case PropertyType.DcFormat: return "フォーマット";
                case PropertyType.DcIdentifier: return "組織ID";
                case PropertyType.DcLanguage: return "言語";
                case PropertyType.DcPublisher: return "発行者";
                case PropertyType.DcRelation: return "関連";
                case PropertyType.DcRights: return "権利";
                case PropertyType.DcSource: return "ソース";
                case PropertyType.DcSubject: return "キーワード";
                case PropertyType.DcTitle: return "題名";
                case PropertyType.DcType: return "タイプ";
                case PropertyType.DsDate: return "発行日";
                // dcterms
                case PropertyType.DcTermsCreated: return "作成日";
                case PropertyType.DcTermsMpdified: return "更新日";
                case PropertyType.EpubOption: return "EPUB追加情報";

                // File-system properties are labeled separately from the document's own created
                // and modified dates.
                case PropertyType.FileCreateTime: return "ファイル作成日時";
                case PropertyType.FileLastModifiedTime: return "ファイル最終更新日時";
                case PropertyType.FileName: return "ファイル名";
                case PropertyType.FileOwner: return "ファイル所有者";
                // Every Ncc label starts with the DAISY prefix, while the Opf entries below with
                // the same meaning carry none, so the two sets stay apart in the text.
                case PropertyType.NccCharset: return "文字コード";
                case PropertyType.NccDepth: return "DAISYナビゲーション深度";
                case PropertyType.NccFiles: return "DAISYファイル";
                case PropertyType.NccFootnotes: return "DAISY脚注";
                case PropertyType.NccGenerator: return "DAISY生成ツール";
                case PropertyType.NccKByteSize: return "DAISYキロバイトサイズ";
                case PropertyType.NccMaxPageNormal: return "DAISY最大通常ページ";
                case PropertyType.NccMultimediaType: return "DAISYマルチメディアタイプ";
                case PropertyType.NccNarrator: return "DAISYナレーター";
                case PropertyType.NccPageFront: return "DAISY表紙ページ";
                case PropertyType.NccPageNormal: return "DAISY通常ページ";
                case PropertyType.NccPageSpecial: return "DAISY特殊ページ";
                case PropertyType.NccProdNotes: return "DAISY編者註";
                case PropertyType.NccProducedDate: return "DAISY製作日時";
                case PropertyType.NccProducer: return "DAISY製作者";
                case PropertyType.NccRevision: return "DAISYリビジョン";
                case PropertyType.NccRevisionDate: return "DAISYリビジョン日時";
                case PropertyType.NccSetInfo: return "DAISYセットインフォ";
                case PropertyType.NccSidebars: return "DAISYサイドバー";
                case PropertyType.NccSourceDate: return "DAISY原作日時";
                case PropertyType.NccSourceEdition: return "DAISY原作版情報";
                case PropertyType.NccSourcePublisher: return "DAISY原作製作者";
                case PropertyType.NccSourceRights: return "DAISY原作権利";
                case PropertyType.NccSourceTitle: return "DAISY原作タイトル";
                case PropertyType.NccTocItems: return "DAISY目次項目";
                case PropertyType.NccTotalTime: return "DAISY総再生時間";
                case PropertyType.OpfAudioFormat: return "音声フォーマット";
                case PropertyType.OpfMultimediaContent: return "マルチメディアコンテンツ";
                case PropertyType.OpfMultimediaType: return "マルチメディアタイプ";
                case PropertyType.OpfNarrator: return "ナレーター";
                case PropertyType.OpfProducedDate: return "製作日時";
                case PropertyType.OpfProducer: return "製作者";
                // OpfRevision shares its label with CorePropertyRevision.
                case PropertyType.OpfRevision: return "リビジョン";
                case PropertyType.OpfRevisionDate: return "リビジョン日時";
                case PropertyType.OpfRevisionDescription: return "リビジョン説明";
                case PropertyType.OpfSourceDate: return "原作日時";
                case PropertyType.OpfSourceEdition: return "原作版情報";
                case PropertyType.OpfSourcePublisher: return "原作製作者";
                case PropertyType.OpfSourceRights: return "原作権利";
                case PropertyType.OpfSourceTitle: return "原作タイトル";
                case PropertyType.OpfTotalTime: return "総再生時間";
                // The PDF and EPUB extra-information types each get a single catch-all label.
                case PropertyType.PdfInfo: return "PDF追加情報";
                // Any other PropertyType value, including a number cast to the enum, gets the
                // unknown label instead of an exception.
                default: return "不明";
            }
        }
    }
}
