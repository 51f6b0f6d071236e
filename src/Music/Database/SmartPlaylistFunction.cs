/*
 * Converts smart playlist settings to and from an XML string, and picks, orders and trims the song
 * rows that satisfy them. ToString writes each property field as an attribute of a SmartPlaylist
 * root and each rule as a Rule child, and FromString reads the same attribute names back,
 * rejecting unknown enum names through parse. SelectSongs filters rows with isMatch, which
 * combines per-rule results from isRuleMatch under AND or OR. It then either shuffles the rows
 * with a seeded generator or stable-sorts them on one column through compareValue, and finally
 * applies the song-count or size limit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// スマートプレイリストの設定の XML 変換と、設定に合う曲の選択
    /// </summary>
    public static class SmartPlaylistFunction
    {
        /// <summary>
        /// 設定を XML 文字列にします。
        /// </summary>
        public static string ToString(SmartPlaylistProperty prop)
        {
            // Enums and bools are written with their default ToString, so FromString must parse
            // those same names; integers use the invariant culture so the text does not depend on
            // the user's locale.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("SmartPlaylist");
            root.SetAttribute("AndMatch", prop.AndMatch.ToString());
            root.SetAttribute("AutoUpdate", prop.AutoUpdate.ToString());
            root.SetAttribute("ExceedLimit", prop.ExceedLimit.ToString());
            root.SetAttribute("LimitType", prop.LimitType.ToString());
            root.SetAttribute("LimitValue", prop.LimitValue.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("RandomSeed", prop.RandomSeed.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("SortOrder", prop.SortOrder.ToString());
            root.SetAttribute("SortOrderReverce", prop.SortOrderReverce.ToString());
            root.SetAttribute("UseRules", prop.UseRules.ToString());
            foreach (SmartPlaylistRuleRecord rule in prop.Rules)
            {
                XmlElement e = doc.CreateElement("Rule");
                e.SetAttribute("Target", rule.Target.ToString());
                e.SetAttribute("Operator", rule.Operator.ToString());
                // A null rule value is saved as an empty attribute, so it comes back as an empty
                // string rather than null.
                e.SetAttribute("Value", rule.Value ?? string.Empty);
                e.SetAttribute("DateUnit", rule.DateUnit.ToString());
                e.SetAttribute("RandomSeed", rule.RandomSeed.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("UseCondition", rule.UseCondition.ToString());
                root.AppendChild(e);
            }
            doc.AppendChild(root);
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                doc.Save(writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// XML 文字列から設定を戻します。形式が違えば例外になります。
        /// </summary>
        public static SmartPlaylistProperty FromString(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws on malformed text, and a missing attribute comes back from
            // GetAttribute as an empty string that then fails in bool.Parse, int.Parse or parse,
            // so partial settings are rejected rather than filled with defaults.
            doc.LoadXml(xml);
            XmlElement root = doc.DocumentElement;
            if (root.Name != "SmartPlaylist")
            {
                throw new FormatException(root.Name);
            }
            SmartPlaylistProperty prop = new SmartPlaylistProperty();
            prop.AndMatch = bool.Parse(root.GetAttribute("AndMatch"));
            prop.AutoUpdate = bool.Parse(root.GetAttribute("AutoUpdate"));
            prop.ExceedLimit = bool.Parse(root.GetAttribute("ExceedLimit"));
            prop.LimitType = parse<SmartPlaylistLimitType>(root.GetAttribute("LimitType"));
            prop.LimitValue = int.Parse(root.GetAttribute("LimitValue"), CultureInfo.InvariantCulture);
            prop.RandomSeed = int.Parse(root.GetAttribute("RandomSeed"), CultureInfo.InvariantCulture);
            prop.SortOrder = parse<SmartPlaylistSortOrderType>(root.GetAttribute("SortOrder"));
            prop.SortOrderReverce = bool.Parse(root.GetAttribute("SortOrderReverce"));
            prop.UseRules = bool.Parse(root.GetAttribute("UseRules"));
            // GetElementsByTagName returns matching descendants in document order, so rules come
            // back in the order ToString wrote them.
            foreach (XmlElement e in root.GetElementsByTagName("Rule"))
            {
                SmartPlaylistRuleRecord rule = new SmartPlaylistRuleRecord();
                rule.Target = parse<SmartPlaylistTarget>(e.GetAttribute("Target"));
                rule.Operator = parse<SmartPlaylistOperatorType>(e.GetAttribute("Operator"));
                rule.Value = e.GetAttribute("Value");
                rule.DateUnit = parse<SmartPlaylistDateUnit>(e.GetAttribute("DateUnit"));
                rule.RandomSeed = int.Parse(e.GetAttribute("RandomSeed"), CultureInfo.InvariantCulture);
                rule.UseCondition = bool.Parse(e.GetAttribute("UseCondition"));
                prop.Rules.Add(rule);
            }
            return prop;
        }

        /// <summary>
        /// Enum.IsDefined with a string matches member names case-sensitively and rejects numeric
        /// text, so "1" or a differently cased name throws FormatException before Enum.Parse could
        /// accept it.
        /// </summary>
        private static T parse<T>(string name)
        {
            if (!Enum.IsDefined(typeof(T), name))
            {
                throw new FormatException(name);
            }
            return (T)Enum.Parse(typeof(T), name);
        }

        /// <summary>
        /// 曲テーブル (T_SONG_MASTER のカラムを持つ行) から設定に合う曲を選び、並べて制限をかけます。
        /// </summary>
        public static IList<DataRow> SelectSongs(SmartPlaylistProperty prop, IEnumerable<DataRow> songs)
        {
            // Filtering comes first so that sorting and limits only see matching rows, and the
            // input order becomes the baseline for the stable sort.
            List<DataRow> list = new List<DataRow>();
            foreach (DataRow row in songs)
            {
                if (isMatch(prop, row))
                {
                    list.Add(row);
                }
            }

            if (prop.SortOrder == SmartPlaylistSortOrderType.Random)
            {
                // シードが同じなら同じ順
                Random random = new Random(prop.RandomSeed);
                // Fisher-Yates shuffle: position i swaps with a random index in 0..i, so with 3
                // rows, i = 2 draws j from 0..2 and then i = 1 draws j from 0..1.
                for (int i = list.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    DataRow work = list[i];
                    list[i] = list[j];
                    list[j] = work;
                }
            }
            else
            {
                // The enum name is used directly as the column name, so each sort member other
                // than Random must be a column of the rows; an unknown column throws from the
                // DataRow indexer.
                string column = prop.SortOrder.ToString();
                // 同じ値の曲は元の順を保つ
                List<KeyValuePair<int, DataRow>> keyed = new List<KeyValuePair<int, DataRow>>();
                for (int i = 0; i < list.Count; i++)
                {
                    keyed.Add(new KeyValuePair<int, DataRow>(i, list[i]));
                }
                // List.Sort is not stable by itself; falling back to the stored index makes it so,
                // and because that index is compared ascending even when SortOrderReverce flips
                // the value result, equal rows keep input order in both directions.
                keyed.Sort(delegate(KeyValuePair<int, DataRow> a, KeyValuePair<int, DataRow> b)
                {
                    int result = compareValue(a.Value[column], b.Value[column]);
                    if (prop.SortOrderReverce)
                    {
                        result = -result;
                    }
                    return result != 0 ? result : a.Key.CompareTo(b.Key);
                });
                list.Clear();
                foreach (KeyValuePair<int, DataRow> pair in keyed)
                {
                    list.Add(pair.Value);
                }
            }

            // Limits apply only when ExceedLimit is set, and LimitType None disables them even
            // then.
            if (prop.ExceedLimit && prop.LimitType != SmartPlaylistLimitType.None)
            {
                if (prop.LimitType == SmartPlaylistLimitType.Songs)
                {
                    // Keeps the first LimitValue rows; for example, 10 rows with LimitValue 3
                    // removes indices 3 through 9.
                    if (prop.LimitValue < list.Count)
                    {
                        list.RemoveRange(prop.LimitValue, list.Count - prop.LimitValue);
                    }
                }
                else
                {
                    // The cast to long comes before multiplying so the byte count does not
                    // overflow int; for example, 3 GigaBytes gives 3 × 1024 × 1024 × 1024 =
                    // 3,221,225,472 bytes.
                    long limitBytes = (long)prop.LimitValue * 1024 * 1024;
                    if (prop.LimitType == SmartPlaylistLimitType.GigaBytes)
                    {
                        limitBytes *= 1024;
                    }
                    long total = 0;
                    int count = 0;
                    // Counts rows while the running total stays within the limit, and the row that
                    // pushes it over is dropped. For example, a 10 MB limit with sizes of 4, 4 and
                    // 4 MB gives totals 4, 8 and 12, so count stops at 2. A null FILE_SIZE counts
                    // as zero bytes.
                    for (; count < list.Count; count++)
                    {
                        object size = list[count]["FILE_SIZE"];
                        total += size is DBNull ? 0 : Convert.ToInt64(size);
                        if (limitBytes < total)
                        {
                            break;
                        }
                    }
                    list.RemoveRange(count, list.Count - count);
                }
            }
            return list;
        }

        /// <summary>
        /// With UseRules off, every row matches. Disabled rules are skipped; under AND the first
        /// failing rule rejects the row, and under OR the first passing rule accepts it.
        /// </summary>
        private static bool isMatch(SmartPlaylistProperty prop, DataRow row)
        {
            if (!prop.UseRules)
            {
                return true;
            }
            // Records whether any enabled rule ran, because finishing the loop means AND passed
            // everything while OR matched nothing, and OR with no enabled rules still accepts the
            // row.
            bool used = false;
            foreach (SmartPlaylistRuleRecord rule in prop.Rules)
            {
                if (!rule.UseCondition)
                {
                    continue;
                }
                used = true;
                bool match = isRuleMatch(rule, row);
                if (prop.AndMatch && !match)
                {
                    return false;
                }
                if (!prop.AndMatch && match)
                {
                    return true;
                }
            }
            // 使う条件がなければすべての曲
            return prop.AndMatch || !used;
        }

        /// <summary>
        /// A null rule value is treated as an empty string for every comparison.
        /// </summary>
        private static bool isRuleMatch(SmartPlaylistRuleRecord rule, DataRow row)
        {
            string value = rule.Value ?? string.Empty;
            if (rule.Target == SmartPlaylistTarget.AnalyzedResult)
            {
                // 解析済み (_ANA_F = 2) の曲のカテゴリ (SoundNavigator.CategoryID、Silent = 1) の名前が値の一覧にあるか
                if (row.IsNull("_ANA_F") || (int)row["_ANA_F"] != 2 || row.IsNull("_SOM_X"))
                {
                    // Rows that are unanalyzed or have no category satisfy only a NotEqual rule,
                    // so every other operator excludes them.
                    return rule.Operator == SmartPlaylistOperatorType.NotEqual;
                }
                // The stored integer is cast to the category enum, and its name is looked up
                // exactly in the comma list: Split does not trim and IndexOf compares ordinally,
                // so "Calm, Urban" matches Calm but not Urban.
                string category = ((Analyze.SoundNavigator.CategoryID)(int)row["_SOM_X"]).ToString();
                bool contained = Array.IndexOf(value.Split(','), category) >= 0;
                // Every operator other than NotEqual, including Contains, Bigger and Smaller,
                // means membership here.
                return rule.Operator == SmartPlaylistOperatorType.NotEqual ? !contained : contained;
            }

            // Every other target names a column directly, and a null cell is compared as an empty
            // string.
            object cell = row[rule.Target.ToString()];
            string text = cell is DBNull ? string.Empty : Convert.ToString(cell, CultureInfo.InvariantCulture);
            int compared;
            long left, right;
            // Compares as integers only when both the cell text and the rule value parse as whole
            // numbers, so "9" is less than "10" here, whereas the culture text comparison would
            // put "9" after "10"; decimals such as "3.5" fall back to text.
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out left) &&
                long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out right))
            {
                compared = left.CompareTo(right);
            }
            else
            {
                compared = string.Compare(text, value, StringComparison.CurrentCultureIgnoreCase);
            }
            switch (rule.Operator)
            {
                case SmartPlaylistOperatorType.Equal:
                    return compared == 0;
                case SmartPlaylistOperatorType.NotEqual:
                    return compared != 0;
                // Contains ignores compared and looks for the value as a case-insensitive
                // substring, so an empty value matches every row.
                case SmartPlaylistOperatorType.Contains:
                    return text.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case SmartPlaylistOperatorType.Bigger:
                    return compared > 0;
                // Any remaining operator, which covers Smaller, means the cell is less than the
                // value.
                default:
                    return compared < 0;
            }
        }

        /// <summary>
        /// DBNull sorts before any value: two nulls give 0, null against a value gives -1, and a
        /// value against null gives 1. Non-string values use their own IComparable, which expects
        /// both sides to be of one type.
        /// </summary>
        private static int compareValue(object a, object b)
        {
            if (a is DBNull || b is DBNull)
            {
                return (a is DBNull ? 0 : 1) - (b is DBNull ? 0 : 1);
            }
            if (a is string)
            {
                return string.Compare((string)a, (string)b, StringComparison.CurrentCultureIgnoreCase);
            }
            return ((IComparable)a).CompareTo(b);
        }
    }
}
