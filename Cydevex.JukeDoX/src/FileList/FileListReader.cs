/*
 * Parses a saved playlist: an optional first line "#n" giving the last index, then one line per
 * entry holding a quoted title, a quoted path and an optional true/false flag. Failures degrade
 * instead of throwing: a blank or missing playlist path gives no entries and index -1, an
 * unreadable file gives no entries, a line that can't be parsed is skipped, and a first line that
 * isn't a header gives index 0. GetItems combines both reads, and FileListWriter writes this
 * format.
 */
using Cydevex.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cydevex.JukeDoX.FileList
{
    public class FileListEntry
    {
        public string Title { get; set; }
        public string Path { get; set; }
        public bool SaveFlag { get; set; }
    }

    public class PlaylistData
    {
        public FileListEntry[] Entries { get; set; }
        public int LastIndex { get; set; }
    }
    public class FileListReader : IFileListReader
    {
        public PlaylistData GetItems(string playlistFile)
        {
            // Lines whose file or (DAISY) folder no longer exists are dropped, and the last index
            // counts only those kept.
            var entries = GetEntries(playlistFile).ToArray();
            var lastIndex = GetLastIndex(playlistFile);
            Func<FileListEntry, bool> exists = e => File.Exists(e.Path) || Directory.Exists(e.Path);
            // The last index follows entry positions, not file lines: index 3 with one missing
            // entry among the first three becomes 2, and -1 stays -1 because Take(-1) yields
            // nothing.
            return new PlaylistData
            {
                Entries = entries.Where(exists).ToArray(),
                LastIndex = lastIndex - entries.Take(lastIndex).Count(e => !exists(e))
            };
        }

        private IEnumerable<FileListEntry> GetEntries(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return Enumerable.Empty<FileListEntry>();
            }
            if (!File.Exists(path))
            {
                return Enumerable.Empty<FileListEntry>();
            }

            try
            {
                return ReadEntries(path);
            }
            catch (Exception)
            {
                return Enumerable.Empty<FileListEntry>();
            }
        }

        private IEnumerable<FileListEntry> ReadEntries(string path)
        {
            using (var fs = File.OpenRead(path))
            using (var reader = fs.ReadAsText().ToTextReader())
            {
                // The whole file is read and split before the using blocks dispose the reader;
                // only CreateEntry runs lazily, when GetItems calls ToArray.
                return GetLines(reader)
                    .Select(s => CreateEntry(s))
                    .Where(i => i != null);
            }
        }

        private static IEnumerable<string> GetLines(TextReader reader)
        {
            // Splits on Environment.NewLine and drops empty pieces, so blank lines give no entry.
            return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
        // A comma outside double quotes.
        private static readonly string delimiter = ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)";

        private FileListEntry CreateEntry(string s)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    return null;
                }
                // A header line such as "#3" has no comma, so it yields no entry.
                var spl = Regex.Split(s, delimiter);
                if (spl.Length < 2)
                {
                    return null;
                }
                var path = GetPath(spl[1]);
                return new FileListEntry
                {
                    Title = spl[0].Trim('"'),
                    Path = path,
                    SaveFlag = GetSaveFlag(spl)
                };
            }
            catch (Exception)
            {

                return null;
            }
        }

        private string GetPath(string v)
        {
            // Trim('"') strips only the outer quotes, and Normalize uses Unicode form C, so paths
            // come back in composed form.
            return v.Trim('"').Normalize();
        }

        private bool GetSaveFlag(string[] spl)
        {
            // bool.TryParse accepts "True" or "false" in any case, as FileListWriter writes them;
            // a missing or other third field gives false.
            if (spl.Length >= 3)
            {
                var s = spl[2].Trim('"');
                bool result = false;
                if (bool.TryParse(s, out result))
                {
                    return result;
                }
            }
            return false;
        }

        public int GetLastIndex(string path)
        {

            if (string.IsNullOrWhiteSpace(path))
            {
                return -1;
            }
            if (!File.Exists(path))
            {
                return -1;
            }
            return ReadLastIndex(path);
        }
        private static readonly string indexPtn = "^#(?<num>\\d+)$";

        private int ReadLastIndex(string path)
        {
            using (var fs = File.OpenRead(path))
            using (var reader = fs.ReadAsText().ToTextReader())
            {
                // An empty file gives null here; Regex.Match then throws and TryGetIndex returns
                // 0.
                var fline = reader.ReadLine();
                return TryGetIndex(fline);
            }
        }

        private int TryGetIndex(string fline)
        {
            try
            {
                Match m = Regex.Match(fline, indexPtn);
                if (m.Success)
                {
                    // A number too large for int also throws, which gives 0.
                    return int.Parse(m.Groups["num"].Value);
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
