// Stand-in for DuoVia.FuzzyStrings (not served here): FuzzyMatch, the second sort key of the venue search in
// HomeViewModel.cs. A real similarity score: the mean of the character-bigram Dice coefficient and the normalised
// Levenshtein similarity of the two texts, compared case-insensitively with punctuation ignored.
using System;
using System.Collections.Generic;
using System.Text;

namespace DuoVia.FuzzyStrings
{
    public static class FuzzyStringExtensions
    {
        /// <summary>
        /// Similarity of two texts in [0, 1]: 1 for texts equal once lower-cased and stripped of punctuation,
        /// 0 when either is null or empty; higher means closer.
        /// </summary>
        public static double FuzzyMatch(this string strA, string strB)
        {
            var a = Normalise(strA);
            var b = Normalise(strB);
            if (a.Length == 0 || b.Length == 0)
            {
                return 0;
            }
            if (a == b)
            {
                return 1;
            }
            return (DiceCoefficient(a, b) + LevenshteinSimilarity(a, b)) / 2;
        }

        /// <summary>
        /// Lower-case letters and digits; punctuation and symbols dropped; whitespace runs become one space.
        /// </summary>
        static string Normalise(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            var builder = new StringBuilder(text.Length);
            var pendingSpace = false;
            foreach (var c in text)
            {
                if (char.IsLetterOrDigit(c))
                {
                    if (pendingSpace && builder.Length > 0)
                    {
                        builder.Append(' ');
                    }
                    pendingSpace = false;
                    builder.Append(char.ToLowerInvariant(c));
                }
                else if (char.IsWhiteSpace(c))
                {
                    pendingSpace = true;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 2 * shared bigrams / all bigrams, counting repeated bigrams as often as they occur.
        /// </summary>
        static double DiceCoefficient(string a, string b)
        {
            if (a.Length < 2 || b.Length < 2)
            {
                return a == b ? 1 : 0;
            }

            var counts = new Dictionary<(char, char), int>();
            for (var i = 0; i < a.Length - 1; i++)
            {
                var bigram = (a[i], a[i + 1]);
                counts.TryGetValue(bigram, out var count);
                counts[bigram] = count + 1;
            }

            var shared = 0;
            for (var i = 0; i < b.Length - 1; i++)
            {
                var bigram = (b[i], b[i + 1]);
                if (counts.TryGetValue(bigram, out var count) && count > 0)
                {
                    counts[bigram] = count - 1;
                    shared++;
                }
            }

            return 2.0 * shared / ((a.Length - 1) + (b.Length - 1));
        }

        /// <summary>
        /// 1 - edit distance / length of the longer text.
        /// </summary>
        static double LevenshteinSimilarity(string a, string b)
        {
            var previous = new int[b.Length + 1];
            var current = new int[b.Length + 1];
            for (var j = 0; j <= b.Length; j++)
            {
                previous[j] = j;
            }

            for (var i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (var j = 1; j <= b.Length; j++)
                {
                    var substitution = previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1);
                    current[j] = Math.Min(Math.Min(previous[j] + 1, current[j - 1] + 1), substitution);
                }
                var swap = previous;
                previous = current;
                current = swap;
            }

            return 1.0 - (double)previous[b.Length] / Math.Max(a.Length, b.Length);
        }
    }
}
