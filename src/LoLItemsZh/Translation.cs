/*
 * Translates English item text into Chinese by looking up a token in a generated table, and leaves
 * the text unchanged whenever the result cannot be checked. Entry precompiles an anchored regex
 * for English templates that contain {n} placeholders. Translate matches the live English text
 * against that regex and puts the captured numbers into the Chinese template. It keeps the
 * translation only if the markup tags and the numbers match the original. StatsLiteral separately
 * relabels known stat lines in text that contains <br>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LoLItemsZh
{
    public sealed class Entry
    {
        public readonly string ClassName;
        public readonly string Token;
        public readonly string English;
        public readonly string Chinese;
        private static readonly Regex Placeholder = new Regex("\\{(\\d+)\\}");
        internal readonly Regex Pattern;
        internal readonly bool Dynamic;

        public Entry(string className, string token, string english, string chinese)
        {
            ClassName = className;
            Token = token;
            English = english;
            Chinese = chinese;
            // An entry is dynamic when its English text holds at least one {n} placeholder; only
            // those entries get a Pattern.
            Dynamic = Placeholder.IsMatch(english);
            if (!Dynamic) return;
            var sb = new System.Text.StringBuilder(@"\A");
            int last = 0;
            // Literal segments are escaped and each {n} becomes a named group v<n> that captures a
            // number; "Heal {0} HP" matches the whole of "Heal 12.5 HP" and captures v0 = "12.5".
            foreach (Match match in Placeholder.Matches(english))
            {
                sb.Append(Regex.Escape(english.Substring(last, match.Index - last)));
                sb.Append("(?<v" + match.Groups[1].Value + @">[-+]?\d[\d.,]*(?:[eE][-+]?\d+)?)");
                last = match.Index + match.Length;
            }
            sb.Append(Regex.Escape(english.Substring(last))).Append(@"\z");
            // The 30 ms timeout bounds how long one match can run.
            Pattern = new Regex(sb.ToString(), RegexOptions.CultureInvariant, TimeSpan.FromMilliseconds(30));
        }
    }

    public static class Translation
    {
        /// <summary>
        /// ToDictionary throws during type initialization if two generated entries share a token.
        /// </summary>
        private static readonly Dictionary<string, Entry> Entries = GeneratedData.Entries.ToDictionary(e => e.Token, StringComparer.Ordinal);
        private static readonly Regex Placeholder = new Regex("\\{(\\d+)\\}");
        /// <summary>
        /// Any CJK character marks text as already translated, so it is passed through untouched.
        /// </summary>
        private static readonly Regex Han = new Regex("[\\u3400-\\u9fff]");
        private static readonly Regex Tags = new Regex("<[^>]*>");
        private static readonly Regex Numbers = new Regex("[-+]?\\d+(?:[.,]\\d+)*(?:[eE][-+]?\\d+)?");
        private static readonly KeyValuePair<string, string>[] Labels = new[]
        {
            new KeyValuePair<string, string>(@"Bonus damage dealt: ", @"累计额外伤害："),
            new KeyValuePair<string, string>(@"Damage dealt: ", @"累计造成伤害："),
            new KeyValuePair<string, string>(@"Bonus crit chance: ", @"额外暴击几率："),
            new KeyValuePair<string, string>(@"Bonus crit damage: ", @"额外暴击伤害："),
            new KeyValuePair<string, string>(@"Total gold gained: ", @"累计获得金币："),
            new KeyValuePair<string, string>(@"Cooldown reduction: ", @"冷却缩减："),
            new KeyValuePair<string, string>(@"Extra procCoef: ", @"额外触发系数："),
            new KeyValuePair<string, string>(@"Times activated: ", @"累计触发次数："),
            new KeyValuePair<string, string>(@"Health gained: ", @"累计获得生命："),
            new KeyValuePair<string, string>(@"Barrier given: ", @"累计提供屏障："),
            new KeyValuePair<string, string>(@"Healing: ", @"累计治疗量：")
        };

        public static IEnumerable<Entry> All => GeneratedData.Entries;

        public static string Translate(string token, string original)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(original) || Han.IsMatch(original) || !Entries.TryGetValue(token, out Entry entry))
                return original;
            if (!entry.Dynamic)
                return original == entry.English ? entry.Chinese : original;
            var match = entry.Pattern.Match(original);
            if (!match.Success) return original;
            var result = Placeholder.Replace(entry.Chinese, value => match.Groups["v" + value.Groups[1].Value].Value);
            // Tags are compared as sorted multisets, so reordering them is allowed but adding or
            // dropping one is not.
            var originalTags = Tags.Matches(original).Cast<Match>().Select(m => m.Value).OrderBy(x => x, StringComparer.Ordinal);
            if (!originalTags.SequenceEqual(Tags.Matches(result).Cast<Match>().Select(m => m.Value).OrderBy(x => x, StringComparer.Ordinal))) return original;
            // A template that drops, duplicates or alters a captured number fails this check and
            // yields the original.
            var originalNumbers = Numbers.Matches(original).Cast<Match>().Select(m => m.Value).OrderBy(x => x, StringComparer.Ordinal);
            return originalNumbers.SequenceEqual(Numbers.Matches(result).Cast<Match>().Select(m => m.Value).OrderBy(x => x, StringComparer.Ordinal)) ? result : original;
        }

        public static bool IsStatsLiteral(string text) => !string.IsNullOrEmpty(text) && text.Contains("<br>") && Labels.Any(pair => text.Contains(pair.Key));

        public static string StatsLiteral(string text)
        {
            if (!IsStatsLiteral(text)) return text;
            // string.Replace is ordinal and case-sensitive; each Chinese label replaces its
            // English label wherever it appears.
            foreach (var pair in Labels) text = text.Replace(pair.Key, "<style=cStack>" + pair.Value + "</style> ");
            return text;
        }
    }
}
