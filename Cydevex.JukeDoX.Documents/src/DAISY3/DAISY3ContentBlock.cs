/*
 * A list of DAISY3ContentParagraph items that make up the text of one DTBook segment; the
 * list-taking constructor wraps the given list rather than copying it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3ContentBlock : Collection<DAISY3ContentParagraph>
    {
        /// <summary>
        /// 外部で作成したリストを利用して新しいインスタンス
        /// </summary>
        /// <param name="list">リスト</param>
        /// <exception cref="ArgumentNullException">listがnull</exception>
        public DAISY3ContentBlock(IList<DAISY3ContentParagraph> list)
            : base(list)
        {
        }

        /// <summary>
        /// 新しいインスタンス
        /// </summary>
        public DAISY3ContentBlock()
        : base()
        {
        }
    }
}
