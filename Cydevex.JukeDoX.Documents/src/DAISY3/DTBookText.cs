/*
 * One id segment of a DTBook, with a flag that is set once GetText has handed out its block.
 */
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DTBookText
    {
        public bool IsAlreadyUsed { get; set; }
        public XElement Elenent { get; set; }
        public string Id { get; set; }
        public XNode[] Nodes { get; set; }
        public DAISY3ContentBlock Texts { get; set; }
    }
}
