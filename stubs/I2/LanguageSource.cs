// Stand-in for I2 Localization's LanguageSource: the terms table read from a terms file.
// The file is CSV: the first row is "Key" then one "Name [code]" a language; each next row a term and its texts.
// Terms are matched without regard to case; an empty text falls back to the first language's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
	public class LanguageSource
	{
		public readonly List<string> Languages = new List<string>();
		public readonly List<string> Codes = new List<string>();
		public readonly List<string> Terms = new List<string>();
		private readonly Dictionary<string, List<string>> mTexts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public static LanguageSource Load(string path)
		{
			LanguageSource source = new LanguageSource();
			string[] lines = File.ReadAllLines(path, Encoding.UTF8);
			List<string> header = SplitCsvLine(lines[0]);
			for (int i = 1; i < header.Count; i++)
			{
				string column = header[i].Trim();
				int open = column.IndexOf('[');
				source.Languages.Add(open < 0 ? column : column.Substring(0, open).Trim());
				source.Codes.Add(open < 0 ? "" : column.Substring(open + 1).TrimEnd(']').Trim());
			}
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0)
					continue;
				List<string> cells = SplitCsvLine(lines[i]);
				source.Terms.Add(cells[0]);
				source.mTexts[cells[0]] = cells.GetRange(1, cells.Count - 1);
			}
			return source;
		}

		public bool TryGetTranslation(string term, string language, out string translation)
		{
			translation = "";
			List<string> texts;
			if (term == null || !mTexts.TryGetValue(term, out texts))
				return false;
			int index = Languages.IndexOf(language);
			if (index >= 0 && index < texts.Count)
				translation = texts[index];
			if (translation.Length == 0 && texts.Count > 0)
				translation = texts[0];
			return true;
		}

		// Splits one CSV row; a quoted cell may hold commas and doubled quotes.
		private static List<string> SplitCsvLine(string line)
		{
			List<string> cells = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else if (c == '"')
					quoted = !quoted;
				else if (c == ',' && !quoted)
				{
					cells.Add(cell.ToString());
					cell.Clear();
				}
				else
					cell.Append(c);
			}
			cells.Add(cell.ToString());
			return cells;
		}
	}
}
