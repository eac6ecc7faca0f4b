/*
 * Builds a fixed, read-only table of VoiceLanguage entries, each made from a culture code and a
 * Japanese display name, and resolves each code to a CultureInfo when the runtime knows it. Static
 * fields hold the individual entries, a static array gathers them in a set order, and every
 * instance of the collection wraps that array. Lookups by three-letter code scan the table in that
 * order, so the earlier of two equal entries is the one returned. Codes the runtime cannot resolve
 * still produce entries, only without culture data.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cydevex.Voices.SAPI {
    public class SAPIVoiceLanguages : ReadOnlyCollection<VoiceLanguage> {
        /// <summary>
        /// Each entry keeps the code it was given and the display text exactly as passed.
        /// ThreeLetterCode is copied from the resolved culture's Windows three-letter language
        /// name, so it is null whenever the code fails to resolve. PinyinSupported is false for
        /// every entry built here.
        /// </summary>
        private static VoiceLanguage CreateLanguage(string code, string display) {
            var c = GetCulture(code);
            return new VoiceLanguage {
                DisplayName = display,
                Code = code,
                ThreeLetterCode = c != null ? c.ThreeLetterWindowsLanguageName : null,
                Culture = c,
                PinyinSupported = false
            };
        }

        /// <summary>
        /// Turns a code into a CultureInfo and absorbs the constructor's exception for an unknown
        /// or malformed name, returning null. Which codes resolve depends on the cultures the
        /// runtime and operating system know, so the same table can carry different culture data on
        /// different machines.
        /// </summary>
        private static System.Globalization.CultureInfo GetCulture(string code) {
            try {
                return new System.Globalization.CultureInfo(code);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// The first five entries are Japanese, English, Korean and the two Chinese scripts; every
        /// entry after them runs in alphabetical order by code, from "af" to "zu".
        /// </summary>
        public static VoiceLanguage 日本語 = CreateLanguage("ja", "日本語");
        /// <summary>
        /// Codes in this table carry a language, or a language plus a script, but never a region,
        /// so each entry describes a neutral culture such as "en" rather than a specific one like
        /// "en-US".
        /// </summary>
        public static VoiceLanguage 英語 = CreateLanguage("en", "英語");
        public static VoiceLanguage 韓国語 = CreateLanguage("ko", "韓国語");
        /// <summary>
        /// Chinese is split by script subtag into two entries, "zh-Hans" and "zh-Hant", and no
        /// entry uses the bare code "zh".
        /// </summary>
        public static VoiceLanguage 簡体字中国語 = CreateLanguage("zh-Hans", "簡体字中国語");
        public static VoiceLanguage 繁体字中国語 = CreateLanguage("zh-Hant", "繁体字中国語");
        public static VoiceLanguage アフリカーンス語 = CreateLanguage("af", "アフリカーンス語");
        public static VoiceLanguage アムハラ語 = CreateLanguage("am", "アムハラ語");
        public static VoiceLanguage アラビア語 = CreateLanguage("ar", "アラビア語");
        public static VoiceLanguage マプドゥングン語 = CreateLanguage("arn", "マプドゥングン語");
        public static VoiceLanguage アッサム語 = CreateLanguage("as", "アッサム語");
        public static VoiceLanguage アゼルバイジャン語 = CreateLanguage("az", "アゼルバイジャン語");
        /// <summary>
        /// A language with several scripts gets one entry for the bare code and one for each script
        /// variant, such as "az", "az-Cyrl" and "az-Latn". Each variant resolves its own
        /// CultureInfo. If two of them report the same three-letter name, the string lookup at the
        /// end of the class returns the one listed first.
        /// </summary>
        public static VoiceLanguage アゼルバイジャン語_キリル = CreateLanguage("az-Cyrl", "アゼルバイジャン語 (キリル)");
        public static VoiceLanguage アゼルバイジャン語_ラテン = CreateLanguage("az-Latn", "アゼルバイジャン語 (ラテン)");
        public static VoiceLanguage バシュキール語 = CreateLanguage("ba", "バシュキール語");
        public static VoiceLanguage ベラルーシ語 = CreateLanguage("be", "ベラルーシ語");
        public static VoiceLanguage ブルガリア語 = CreateLanguage("bg", "ブルガリア語");
        public static VoiceLanguage バングラ語 = CreateLanguage("bn", "バングラ語");
        public static VoiceLanguage チベット語 = CreateLanguage("bo", "チベット語");
        public static VoiceLanguage ブルトン語 = CreateLanguage("br", "ブルトン語");
        public static VoiceLanguage ボスニア語 = CreateLanguage("bs", "ボスニア語");
        public static VoiceLanguage ボスニア語_キリル = CreateLanguage("bs-Cyrl", "ボスニア語 (キリル)");
        public static VoiceLanguage ボスニア語_ラテン = CreateLanguage("bs-Latn", "ボスニア語 (ラテン)");
        public static VoiceLanguage カタルニア語 = CreateLanguage("ca", "カタルニア語");
        public static VoiceLanguage チェロキー = CreateLanguage("chr", "チェロキー");
        /// <summary>
        /// Both "chr" and "chr-Cher" are kept as separate entries, each with its own culture
        /// object.
        /// </summary>
        public static VoiceLanguage チェロキー語_チェロキー = CreateLanguage("chr-Cher", "チェロキー語 (チェロキー)");
        public static VoiceLanguage コルシカ語 = CreateLanguage("co", "コルシカ語");
        public static VoiceLanguage チェコ語 = CreateLanguage("cs", "チェコ語");
        public static VoiceLanguage ウェールズ語 = CreateLanguage("cy", "ウェールズ語");
        public static VoiceLanguage デンマーク語 = CreateLanguage("da", "デンマーク語");
        public static VoiceLanguage ドイツ語 = CreateLanguage("de", "ドイツ語");
        public static VoiceLanguage 下ソルブ語 = CreateLanguage("dsb", "下ソルブ語");
        public static VoiceLanguage ディヘビ語 = CreateLanguage("dv", "ディヘビ語");
        public static VoiceLanguage ギリシャ語 = CreateLanguage("el", "ギリシャ語");
        public static VoiceLanguage スペイン語 = CreateLanguage("es", "スペイン語");
        public static VoiceLanguage エストニア語 = CreateLanguage("et", "エストニア語");
        public static VoiceLanguage バスク語 = CreateLanguage("eu", "バスク語");
        public static VoiceLanguage ペルシャ語 = CreateLanguage("fa", "ペルシャ語");
        public static VoiceLanguage フラニ語 = CreateLanguage("ff", "フラニ語");
        public static VoiceLanguage フラニ語_ラテン = CreateLanguage("ff-Latn", "フラニ語 (ラテン)");
        public static VoiceLanguage フィンランド語 = CreateLanguage("fi", "フィンランド語");
        public static VoiceLanguage フィリピノ語 = CreateLanguage("fil", "フィリピノ語");
        public static VoiceLanguage フェロー語 = CreateLanguage("fo", "フェロー語");
        public static VoiceLanguage フランス語 = CreateLanguage("fr", "フランス語");
        public static VoiceLanguage フリジア語 = CreateLanguage("fy", "フリジア語");
        public static VoiceLanguage アイルランド語 = CreateLanguage("ga", "アイルランド語");
        public static VoiceLanguage スコットランド_ゲール語 = CreateLanguage("gd", "スコットランド ゲール語");
        public static VoiceLanguage ガリシア語 = CreateLanguage("gl", "ガリシア語");
        public static VoiceLanguage グアラニー語 = CreateLanguage("gn", "グアラニー語");
        public static VoiceLanguage アルザス語 = CreateLanguage("gsw", "アルザス語");
        public static VoiceLanguage グジャラート語 = CreateLanguage("gu", "グジャラート語");
        public static VoiceLanguage ハウサ語 = CreateLanguage("ha", "ハウサ語");
        public static VoiceLanguage ハウサ語_ラテン = CreateLanguage("ha-Latn", "ハウサ語 (ラテン)");
        public static VoiceLanguage ハワイ語 = CreateLanguage("haw", "ハワイ語");
        public static VoiceLanguage ヘブライ語 = CreateLanguage("he", "ヘブライ語");
        public static VoiceLanguage ヒンディー語 = CreateLanguage("hi", "ヒンディー語");
        public static VoiceLanguage クロアチア語 = CreateLanguage("hr", "クロアチア語");
        public static VoiceLanguage 上ソルブ語 = CreateLanguage("hsb", "上ソルブ語");
        public static VoiceLanguage ハンガリー語 = CreateLanguage("hu", "ハンガリー語");
        public static VoiceLanguage アルメニア語 = CreateLanguage("hy", "アルメニア語");
        public static VoiceLanguage インドネシア語 = CreateLanguage("id", "インドネシア語");
        public static VoiceLanguage イボ語 = CreateLanguage("ig", "イボ語");
        public static VoiceLanguage イ語 = CreateLanguage("ii", "イ語");
        public static VoiceLanguage アイスランド語 = CreateLanguage("is", "アイスランド語");
        public static VoiceLanguage イタリア語 = CreateLanguage("it", "イタリア語");
        public static VoiceLanguage イヌクティトット語 = CreateLanguage("iu", "イヌクティトット語");
        public static VoiceLanguage イヌクティトット語_音節 = CreateLanguage("iu-Cans", "イヌクティトット語 (音節)");
        public static VoiceLanguage イヌクティトット語_ラテン = CreateLanguage("iu-Latn", "イヌクティトット語 (ラテン)");
        public static VoiceLanguage ジャワ語 = CreateLanguage("jv", "ジャワ語");
        public static VoiceLanguage ジャワ語_ラテン = CreateLanguage("jv-Latn", "ジャワ語 (ラテン)");
        public static VoiceLanguage グルジア語 = CreateLanguage("ka", "グルジア語");
        public static VoiceLanguage カザフ語 = CreateLanguage("kk", "カザフ語");
        public static VoiceLanguage グリーンランド語 = CreateLanguage("kl", "グリーンランド語");
        public static VoiceLanguage クメール語 = CreateLanguage("km", "クメール語");
        public static VoiceLanguage カナラ語 = CreateLanguage("kn", "カナラ語");
        public static VoiceLanguage コンカニ語 = CreateLanguage("kok", "コンカニ語");
        public static VoiceLanguage 中央クルド語 = CreateLanguage("ku", "中央クルド語");
        public static VoiceLanguage 中央クルド語_アラビア文字 = CreateLanguage("ku-Arab", "中央クルド語 (アラビア文字)");
        public static VoiceLanguage キルギス語 = CreateLanguage("ky", "キルギス語");
        public static VoiceLanguage ルクセングルグ語 = CreateLanguage("lb", "ルクセングルグ語");
        public static VoiceLanguage ラオス語 = CreateLanguage("lo", "ラオス語");
        public static VoiceLanguage リトアニア語 = CreateLanguage("lt", "リトアニア語");
        public static VoiceLanguage ラトビア語 = CreateLanguage("lv", "ラトビア語");
        public static VoiceLanguage マダガスカル語 = CreateLanguage("mg", "マダガスカル語");
        public static VoiceLanguage マオリ語 = CreateLanguage("mi", "マオリ語");
        public static VoiceLanguage マケドニア語_FYROM = CreateLanguage("mk", "マケドニア語 (FYROM)");
        public static VoiceLanguage マラヤーラム語 = CreateLanguage("ml", "マラヤーラム語");
        public static VoiceLanguage モンゴル語 = CreateLanguage("mn", "モンゴル語");
        public static VoiceLanguage モンゴル語_キリル = CreateLanguage("mn-Cyrl", "モンゴル語 (キリル)");
        public static VoiceLanguage モンゴル語_伝統的モンゴル文字 = CreateLanguage("mn-Mong", "モンゴル語 (伝統的モンゴル文字)");
        public static VoiceLanguage モホーク語 = CreateLanguage("moh", "モホーク語");
        public static VoiceLanguage マラーティー語 = CreateLanguage("mr", "マラーティー語");
        public static VoiceLanguage マレー語 = CreateLanguage("ms", "マレー語");
        public static VoiceLanguage マルタ語 = CreateLanguage("mt", "マルタ語");
        public static VoiceLanguage ミャンマー語 = CreateLanguage("my", "ミャンマー語");
        /// <summary>
        /// Norwegian appears three times, as "nb", "nn" and the broader "no", and each is resolved
        /// separately.
        /// </summary>
        public static VoiceLanguage ノルウェー語_ブークモール = CreateLanguage("nb", "ノルウェー語 (ブークモール)");
        public static VoiceLanguage ネパール語 = CreateLanguage("ne", "ネパール語");
        public static VoiceLanguage オランダ語 = CreateLanguage("nl", "オランダ語");
        public static VoiceLanguage ノルウェー語_ニーノシュク = CreateLanguage("nn", "ノルウェー語 (ニーノシュク)");
        public static VoiceLanguage ノルウェー語 = CreateLanguage("no", "ノルウェー語");
        public static VoiceLanguage ンコ語 = CreateLanguage("nqo", "ンコ語");
        public static VoiceLanguage セソト_サ_レボア語 = CreateLanguage("nso", "セソト サ レボア語");
        public static VoiceLanguage オクシタン語 = CreateLanguage("oc", "オクシタン語");
        public static VoiceLanguage オロモ語 = CreateLanguage("om", "オロモ語");
        public static VoiceLanguage オディア語 = CreateLanguage("or", "オディア語");
        public static VoiceLanguage パンジャブ語 = CreateLanguage("pa", "パンジャブ語");
        public static VoiceLanguage パンジャーブ語_アラビア文字 = CreateLanguage("pa-Arab", "パンジャーブ語 (アラビア文字)");
        public static VoiceLanguage ポーランド語 = CreateLanguage("pl", "ポーランド語");
        public static VoiceLanguage ダリー語 = CreateLanguage("prs", "ダリー語");
        /// <summary>
        /// The code "ps" is passed exactly as written, and the entry keeps the display text it is
        /// given without trimming it.
        /// </summary>
        public static VoiceLanguage パシュトゥー語 = CreateLanguage("ps", "パシュトゥー語 ");
        public static VoiceLanguage ポルトガル語 = CreateLanguage("pt", "ポルトガル語");
        public static VoiceLanguage キチェ語 = CreateLanguage("qut", "キチェ語");
        public static VoiceLanguage ケチュア語 = CreateLanguage("quz", "ケチュア語");
        public static VoiceLanguage ロマンシュ語 = CreateLanguage("rm", "ロマンシュ語");
        public static VoiceLanguage ルーマニア語 = CreateLanguage("ro", "ルーマニア語");
        public static VoiceLanguage ロシア語 = CreateLanguage("ru", "ロシア語");
        public static VoiceLanguage キニヤルワンダ語 = CreateLanguage("rw", "キニヤルワンダ語");
        public static VoiceLanguage サンスクリット語 = CreateLanguage("sa", "サンスクリット語");
        public static VoiceLanguage サハ語 = CreateLanguage("sah", "サハ語");
        public static VoiceLanguage シンド語 = CreateLanguage("sd", "シンド語");
        public static VoiceLanguage シンド語_アラビア文字 = CreateLanguage("sd-Arab", "シンド語 (アラビア文字)");
        /// <summary>
        /// Sami variants use separate language codes, some with two letters and some with three,
        /// such as "se", "sma" and "smj". CultureInfo accepts both lengths, so no script subtag is
        /// needed to tell them apart.
        /// </summary>
        public static VoiceLanguage サーミ語_北 = CreateLanguage("se", "サーミ語 (北)");
        public static VoiceLanguage シンハラ語 = CreateLanguage("si", "シンハラ語");
        public static VoiceLanguage スロバキア語 = CreateLanguage("sk", "スロバキア語");
        public static VoiceLanguage スロベニア語 = CreateLanguage("sl", "スロベニア語");
        public static VoiceLanguage サーミ語_南 = CreateLanguage("sma", "サーミ語 (南)");
        public static VoiceLanguage サーミ語_ルレ = CreateLanguage("smj", "サーミ語 (ルレ)");
        public static VoiceLanguage サーミ語_イナリ = CreateLanguage("smn", "サーミ語 (イナリ)");
        public static VoiceLanguage サーミ語_スコルト = CreateLanguage("sms", "サーミ語 (スコルト)");
        public static VoiceLanguage ショナ語 = CreateLanguage("sn", "ショナ語");
        public static VoiceLanguage ショナ語_ラテン = CreateLanguage("sn-Latn", "ショナ語 (ラテン)");
        public static VoiceLanguage ソマリ語 = CreateLanguage("so", "ソマリ語");
        public static VoiceLanguage アルバニア語 = CreateLanguage("sq", "アルバニア語");
        public static VoiceLanguage セルビア語 = CreateLanguage("sr", "セルビア語");
        public static VoiceLanguage セルビア語_キリル = CreateLanguage("sr-Cyrl", "セルビア語 (キリル)");
        public static VoiceLanguage セルビア語_ラテン = CreateLanguage("sr-Latn", "セルビア語 (ラテン)");
        public static VoiceLanguage 南ソト語 = CreateLanguage("st", "南ソト語");
        public static VoiceLanguage スウェーデン語 = CreateLanguage("sv", "スウェーデン語");
        public static VoiceLanguage スワヒリ語 = CreateLanguage("sw", "スワヒリ語");
        public static VoiceLanguage シリア語 = CreateLanguage("syr", "シリア語");
        public static VoiceLanguage タミール語 = CreateLanguage("ta", "タミール語");
        public static VoiceLanguage テルグ語 = CreateLanguage("te", "テルグ語");
        public static VoiceLanguage タジク語 = CreateLanguage("tg", "タジク語");
        public static VoiceLanguage タジク語_キリル = CreateLanguage("tg-Cyrl", "タジク語 (キリル)");
        public static VoiceLanguage タイ語 = CreateLanguage("th", "タイ語");
        public static VoiceLanguage ティグリニア語 = CreateLanguage("ti", "ティグリニア語");
        public static VoiceLanguage トルクメン語 = CreateLanguage("tk", "トルクメン語");
        public static VoiceLanguage セツワナ語 = CreateLanguage("tn", "セツワナ語");
        public static VoiceLanguage トルコ語 = CreateLanguage("tr", "トルコ語");
        public static VoiceLanguage ツォンガ語 = CreateLanguage("ts", "ツォンガ語");
        public static VoiceLanguage タタール語 = CreateLanguage("tt", "タタール語");
        public static VoiceLanguage タマジット語 = CreateLanguage("tzm", "タマジット語");
        public static VoiceLanguage タマジット語_ラテン = CreateLanguage("tzm-Latn", "タマジット語 (ラテン)");
        public static VoiceLanguage タマジット語_ティフィナグ = CreateLanguage("tzm-Tfng", "タマジット語 (ティフィナグ)");
        public static VoiceLanguage ウイグル語 = CreateLanguage("ug", "ウイグル語");
        public static VoiceLanguage ウクライナ語 = CreateLanguage("uk", "ウクライナ語");
        public static VoiceLanguage ウルドゥー語 = CreateLanguage("ur", "ウルドゥー語");
        public static VoiceLanguage ウズベク語 = CreateLanguage("uz", "ウズベク語");
        public static VoiceLanguage ウズベク語_キリル = CreateLanguage("uz-Cyrl", "ウズベク語 (キリル)");
        public static VoiceLanguage ウズベク語_ラテン = CreateLanguage("uz-Latn", "ウズベク語 (ラテン)");
        public static VoiceLanguage ベトナム語 = CreateLanguage("vi", "ベトナム語");
        public static VoiceLanguage ウォロフ語 = CreateLanguage("wo", "ウォロフ語");
        public static VoiceLanguage コサ語 = CreateLanguage("xh", "コサ語");
        public static VoiceLanguage ヨルバ語 = CreateLanguage("yo", "ヨルバ語");
        /// <summary>
        /// Standard Moroccan Tamazight has a bare-code entry and a Tifinagh-script entry, in the
        /// same way as the "tzm" group above.
        /// </summary>
        public static VoiceLanguage 標準モロッコ_タマジット語 = CreateLanguage("zgh", "標準モロッコ タマジット語");
        public static VoiceLanguage 標準モロッコ_タマジット語_ティフィナグ = CreateLanguage("zgh-Tfng", "標準モロッコ・タマジット語 (ティフィナグ)");
        /// <summary>
        /// This is the last table entry. A new language needs both a field like these and a place
        /// in the array below, because the collection is built only from that array.
        /// </summary>
        public static VoiceLanguage ズールー語 = CreateLanguage("zu", "ズールー語");


        /// <summary>
        /// C# runs static field initializers in textual order, so this array has to stay below
        /// every field it names; placed above them, it would capture unset values. It also holds
        /// the references read at initialization, so assigning a new value to one of the public
        /// fields later does not change the collection.
        /// </summary>
        private static readonly VoiceLanguage[] list = {
            日本語, 英語, 韓国語, 簡体字中国語, 繁体字中国語, アフリカーンス語, アムハラ語, アラビア語, マプドゥングン語,
            アッサム語, アゼルバイジャン語, アゼルバイジャン語_キリル, アゼルバイジャン語_ラテン, バシュキール語, ベラルーシ語, ブルガリア語, バングラ語, チベット語,
            ブルトン語, ボスニア語, ボスニア語_キリル, ボスニア語_ラテン, カタルニア語, チェロキー, チェロキー語_チェロキー,
            コルシカ語, チェコ語, ウェールズ語, デンマーク語, ドイツ語, 下ソルブ語, ディヘビ語, ギリシャ語, スペイン語,
            エストニア語, バスク語, ペルシャ語, フラニ語, フラニ語_ラテン, フィンランド語, フィリピノ語, フェロー語, フランス語, フリジア語, アイルランド語, スコットランド_ゲール語,
            ガリシア語, グアラニー語, アルザス語, グジャラート語, ハウサ語, ハウサ語_ラテン, ハワイ語, ヘブライ語, ヒンディー語, クロアチア語, 上ソルブ語, ハンガリー語,
            アルメニア語, インドネシア語, イボ語, イ語, アイスランド語, イタリア語, イヌクティトット語, イヌクティトット語_音節, イヌクティトット語_ラテン,
            ジャワ語, ジャワ語_ラテン, グルジア語, カザフ語, グリーンランド語, クメール語, カナラ語, コンカニ語, 中央クルド語, 中央クルド語_アラビア文字, キルギス語,
            ルクセングルグ語, ラオス語, リトアニア語, ラトビア語, マダガスカル語, マオリ語, マケドニア語_FYROM, マラヤーラム語, モンゴル語, モンゴル語_キリル, モンゴル語_伝統的モンゴル文字,
            モホーク語, マラーティー語, マレー語, マルタ語, ミャンマー語, ノルウェー語_ブークモール, ネパール語, オランダ語, ノルウェー語_ニーノシュク, ノルウェー語, ンコ語,
            セソト_サ_レボア語, オクシタン語, オロモ語, オディア語, パンジャブ語, パンジャーブ語_アラビア文字, ポーランド語, ダリー語, パシュトゥー語, ポルトガル語, キチェ語, ケチュア語, ロマンシュ語, ルーマニア語, ロシア語, キニヤルワンダ語,
            サンスクリット語, サハ語, シンド語, シンド語_アラビア文字, サーミ語_北, シンハラ語, スロバキア語, スロベニア語, サーミ語_南, サーミ語_ルレ, サーミ語_イナリ, サーミ語_スコルト, ショナ語, ショナ語_ラテン,
            ソマリ語, アルバニア語, セルビア語, セルビア語_キリル, セルビア語_ラテン, 南ソト語, スウェーデン語, スワヒリ語, シリア語,
            タミール語, テルグ語, タジク語, タジク語_キリル, タイ語, ティグリニア語, トルクメン語, セツワナ語, トルコ語, ツォンガ語, タタール語, タマジット語, タマジット語_ラテン,
            タマジット語_ティフィナグ, ウイグル語, ウクライナ語, ウルドゥー語, ウズベク語, ウズベク語_キリル, ウズベク語_ラテン, ベトナム語, ウォロフ語,
            コサ語, ヨルバ語, 標準モロッコ_タマジット語, 標準モロッコ_タマジット語_ティフィナグ, ズールー語
        };

        /// <summary>
        /// ReadOnlyCollection wraps the given list without copying it, so every instance, including
        /// the factory's shared one, sees the same array in the same order. Add or remove calls
        /// made through IList are rejected with NotSupportedException.
        /// </summary>
        public SAPIVoiceLanguages() : base(list) { }

        /// <summary>
        /// The match ignores case using invariant culture rules, so an input of "jpn" matches a
        /// stored "JPN". A null argument matches the first entry whose code did not resolve,
        /// because two nulls compare equal. An unknown code returns VoiceLanguage's default value.
        /// </summary>
        public VoiceLanguage GetLanguage(string threeLetterCode) {
            return this.FirstOrDefault(v => StringComparer.InvariantCultureIgnoreCase.Equals(v.ThreeLetterCode, threeLetterCode));
        }
    }
}
