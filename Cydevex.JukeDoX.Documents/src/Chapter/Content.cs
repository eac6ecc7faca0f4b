/*
 * Models chapter content as observable collections. A Content holds one payload chosen by its
 * constructor: text, an image Uri, an audio clip or a video clip. ContentType tells which payload
 * is set, and the others stay null. Contents is an ordered run of these, Paragraphs is a list of
 * runs, and a Table is rows of cell runs. Contents signals a Text change on every collection
 * change, so a binding on Text sees each added item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Documents.Chapter
{
    public class Audio
    {
        /// <summary>
        /// Stores the source and the start and end offsets as given.
        /// </summary>
        public Audio(Uri source, TimeSpan start, TimeSpan end)
        {
            this.Source = source;
            this.Start = start;
            this.End = end;
        }

        // Source
        public Uri Source { get; }

        // Start
        public TimeSpan Start { get; }

        // End
        public TimeSpan End { get; }
    }

    public class Video
    {
        /// <summary>
        /// Same shape as Audio: a source Uri with start and end offsets.
        /// </summary>
        public Video(Uri source, TimeSpan start, TimeSpan end)
        {
            this.Source = source;
            this.Start = start;
            this.End = end;
        }

        // Source
        public Uri Source { get; }

        // Start
        public TimeSpan Start { get; }

        // End
        public TimeSpan End { get; }
    }


    public class Content : INotifyPropertyChanged
    {
        public Content(string t)
        {
            this.ContentType = ContentType.Text;
            this.Text = t;
        }

        public Content(Uri imageSource)
        {
            this.ContentType = ContentType.Image;
            this.Image = imageSource;
        }

        public Content(Audio audio)
        {
            this.ContentType = ContentType.Audio;
            this.Audio = audio;
        }

        public Content(Video video)
        {
            this.ContentType = ContentType.Video;
            this.Video = video;
        }

        // ContentType
        public ContentType ContentType { get; }

        // Text
        public string Text { get; }

        // ImageSource 
        public Uri Image { get; }

        // Audio
        public Audio Audio { get; }

        // Video
        public Video Video { get; }

        // to string
        public override string ToString() => this.Text ?? string.Empty;

        // event handler
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            // Null-conditional call, so raising with no subscribers does nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class Contents : ObservableCollection<Content>
    {
        public Contents(IList<Content> list) : base(list)
        {
        }
        public Contents()
        {
        }

        // to string
        public string Text => this.ToString();

        // append text
        public void AppendText(params string[] texts)
        {
            // Null, empty or whitespace-only strings are dropped; the rest are added as separate
            // text items in argument order.
            foreach (var t in texts)
            {
                if (!string.IsNullOrWhiteSpace(t))
                {
                    this.Add(new Content(t));
                }
            }
            // Raises a Text change once more after the loop, even when no string was added.
            this.RaisePropertyChanged(nameof(Text));
        }

        // append image
        public void AppendImage(params Uri[] images)
        {
            // Known image Uris are read once before the loop, so a Uri already present is skipped,
            // but the same Uri passed twice in one call is added twice.
            var exists = this.Where(c => c.Image != null).Select(i => i.Image).ToArray();
            foreach (var image in images)
            {
                if (image != null && !exists.Contains(image))
                {
                    this.Add(new Content(image));
                }
            }
        }

        // add audio
        public void AppendAudio(params Audio[] audios)
        {
            foreach (var a in audios)
            {
                // Null clips are skipped, and unlike AppendImage no duplicate check is made;
                // AppendVideo works the same way.
                if (a != null)
                {
                    this.Add(new Content(a));
                }
            }
        }

        // add video
        public void AppendVideo(params Video[] videos)
        {
            foreach (var v in videos)
            {
                if (v != null)
                {
                    this.Add(new Content(v));
                }
            }
        }

        // to string
        public override string ToString() =>
            string.Concat(
                this.Where(c => c.ContentType == ContentType.Text)
                .Select(c => c.Text));

        // collection changed
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Base call first, so CollectionChanged subscribers see the change before the Text
            // notification.
            base.OnCollectionChanged(e);
            // Text is rebuilt from the items on each read, using only text items: text "a", an
            // image, then text "b" give "ab".
            this.RaisePropertyChanged(nameof(Text));
        }

        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            // Goes through ObservableCollection's OnPropertyChanged, which raises the same
            // PropertyChanged event the base uses for Count and indexer changes.
            this.OnPropertyChanged(new PropertyChangedEventArgs(name));
        }
    }

    public class Paragraphs : ObservableCollection<Contents>
    {
        public Paragraphs(IList<Contents> list) : base(list)
        {
        }

        public Paragraphs()
        {
        }

        public override string ToString()
        {
            // Joins each paragraph's text with no separator, so paragraphs "ab" and "c" give
            // "abc".
            return string.Concat(this.Select(e => e.ToString()));
        }
    }

    // table
    public class Table : ObservableCollection<TableRow>
    {
        public Table(IList<TableRow> list) : base(list)
        {
        }
    }

    // table row
    public class TableRow : ObservableCollection<Contents>
    {
        public TableRow(IList<Contents> list, int rowIndex) : base(list)
        {
            // RowIndex is stored as passed and treated as zero-based: RowNumber for index 0 is 1.
            this.RowIndex = rowIndex;
        }

        // IndexOf
        public int RowIndex { get; }

        // row number
        public int RowNumber => this.RowIndex + 1;
    }
}
