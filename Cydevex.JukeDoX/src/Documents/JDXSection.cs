/*
 * Wraps a Paragraphs collection as a section, exposes it as a sequence of Contents, and flattens
 * it to text by joining each paragraph's Text with Environment.NewLine.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Documents {
    public class JDXSection : INotifyPropertyChanged {
        public JDXSection(Paragraphs paragraphs) {
            Paragraphs = paragraphs;
        }


        public Paragraphs Paragraphs { get; }


        public IEnumerable<Contents> GetParagraphs() {
            return this.Paragraphs;
        }

        /// <summary>
        /// Two paragraphs "a" and "b" give "a", a newline, then "b"; an empty collection gives an
        /// empty string.
        /// </summary>
        public override string ToString() {
            var sec = this.GetParagraphs() ;
            var buf = sec.Select(p => p.Text).ToArray();
            return String.Join(Environment.NewLine, buf);
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Assigns the value and raises PropertyChanged only when it differs under the default
        /// comparer, and returns whether it changed.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "") {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName]string name = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
