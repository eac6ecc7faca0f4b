/*
 * Holds the items of one paragraph as plain objects; the DTBook parser fills it with trimmed
 * strings, and the chapter reader turns each item into Content through ToString.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3ContentParagraph : Collection<object>
    {
        /// <summary>
        /// 外部で作成したリストを利用して新しいインスタンス
        /// </summary>
        /// <param name="list">リスト</param>
        /// <exception cref="System.ArgumentNullException">listがnull</exception>
        public DAISY3ContentParagraph(IList<object> list)
            : base(list)
        {
        }

        /// <summary>
        /// 新しいインスタンス
        /// </summary>
        public DAISY3ContentParagraph()
        : base()
        {
        }
    }
}
