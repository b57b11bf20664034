// Stand-in for the RTLTMPro package (RTLTextMeshPro: right-to-left text for TextMeshPro): own
// plain code so the project's scripts run outside Unity. OriginalText is the text as authored;
// the displayed text is it laid out for a left-to-right renderer, line by line:
//  - each character is right-to-left (Hebrew, Arabic and their presentation forms), left-to-right
//    (other letters and all digits) or neutral (spaces, punctuation, symbols);
//  - a run is a stretch of one direction, taking in the neutrals between two characters of that
//    direction; the other neutrals are runs of their own;
//  - each right-to-left run is reversed (a combining mark stays after its letter);
//  - a line whose first letter is right-to-left has the order of its runs reversed, and its
//    neutral runs reversed too.
// Brackets that end up reversed are mirrored. Arabic letters are not reshaped into their joined
// forms.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;

namespace RTLTMPro
{
    public class RTLTextMeshPro : TextMeshProUGUI
    {
        [SerializeField] protected string originalText;

        /// <summary>The text as authored.</summary>
        public string OriginalText => originalText;

        /// <summary>Reads the displayed text; setting it sets OriginalText and updates the display.</summary>
        public override string text
        {
            get => base.text;
            set
            {
                if (originalText == value) return;
                originalText = value;
                UpdateText();
            }
        }

        /// <summary>Writes OriginalText for display.</summary>
        public void UpdateText()
        {
            if (originalText == null) originalText = "";
            base.text = RtlLayout.Fix(originalText);
        }
    }

    internal static class RtlLayout
    {
        private enum Dir { L, R, N }

        private static bool IsRtl(char c)
            => c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF';

        private static Dir Of(char c)
        {
            if (char.IsDigit(c)) return Dir.L;
            if (IsRtl(c)) return Dir.R;
            if (char.IsLetter(c)) return Dir.L;
            return Dir.N;
        }

        public static string Fix(string input)
        {
            var lines = input.Split('\n');
            for (int i = 0; i < lines.Length; i++) lines[i] = FixLine(lines[i]);
            return string.Join("\n", lines);
        }

        private static string FixLine(string line)
        {
            // runs of one class, then neutrals between two runs of one direction join them
            var runs = new List<(Dir dir, string text)>();
            foreach (char c in line)
            {
                var d = Of(c);
                // a combining mark belongs with the letter before it
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark && runs.Count > 0) d = runs[runs.Count - 1].dir;
                if (runs.Count > 0 && runs[runs.Count - 1].dir == d) runs[runs.Count - 1] = (d, runs[runs.Count - 1].text + c);
                else if (d != Dir.N && runs.Count >= 2 && runs[runs.Count - 1].dir == Dir.N && runs[runs.Count - 2].dir == d)
                {
                    var neutral = runs[runs.Count - 1].text;
                    runs.RemoveAt(runs.Count - 1);
                    runs[runs.Count - 1] = (d, runs[runs.Count - 1].text + neutral + c);
                }
                else runs.Add((d, c.ToString()));
            }

            Dir first = Dir.N;
            foreach (var r in runs) if (r.dir != Dir.N) { first = r.dir; break; }
            bool rtlLine = first == Dir.R;

            var sb = new StringBuilder(line.Length);
            for (int k = 0; k < runs.Count; k++)
            {
                var r = runs[rtlLine ? runs.Count - 1 - k : k];
                if (r.dir == Dir.R) sb.Append(Reverse(r.text));
                else if (r.dir == Dir.N && rtlLine) sb.Append(Reverse(r.text));
                else sb.Append(r.text);
            }
            return sb.ToString();
        }

        /// <summary>Reversed by letter (a letter keeps its combining marks after it), brackets mirrored.</summary>
        private static string Reverse(string s)
        {
            var clusters = new List<string>();
            foreach (char c in s)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark && clusters.Count > 0)
                    clusters[clusters.Count - 1] += c;
                else clusters.Add(c.ToString());
            }
            clusters.Reverse();
            return Mirror(string.Concat(clusters));
        }

        private static string Mirror(string s)
        {
            var chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                switch (chars[i])
                {
                    case '(': chars[i] = ')'; break;
                    case ')': chars[i] = '('; break;
                    case '[': chars[i] = ']'; break;
                    case ']': chars[i] = '['; break;
                    case '{': chars[i] = '}'; break;
                    case '}': chars[i] = '{'; break;
                    case '<': chars[i] = '>'; break;
                    case '>': chars[i] = '<'; break;
                }
            return string.Concat(chars);
        }
    }
}
