// Stand-in for GNU.Gettext (gettext-cs-utils): Catalog reads a .po file; its header gives the locale.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GNU.Gettext
{
	public class CatalogEntry
	{
		internal readonly List<string> translations = new List<string>();

		public string GetTranslation(int index)
		{
			return index < translations.Count ? translations[index] : "";
		}
	}

	public class Catalog
	{
		readonly Dictionary<string, CatalogEntry> entries = new Dictionary<string, CatalogEntry>();

		// From the header's "Language:" line.
		public string LocaleCode { get; private set; }

		public void Load(string poFile)
		{
			StringBuilder target = null;
			var parts = new List<(string keyword, StringBuilder text)>();
			foreach (string raw in File.ReadAllLines(poFile, Encoding.UTF8))
			{
				string line = raw.Trim();
				if (line.StartsWith("\""))
				{
					target?.Append(Unquote(line));
					continue;
				}
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				int space = line.IndexOf(' ');
				if (space < 0)
					continue;
				string keyword = line.Substring(0, space);
				if ((keyword == "msgctxt" || keyword == "msgid") && parts.Exists(p => p.keyword.StartsWith("msgstr")))
				{
					Add(parts);
					parts.Clear();
				}
				target = new StringBuilder(Unquote(line.Substring(space + 1).Trim()));
				parts.Add((keyword, target));
			}
			Add(parts);
		}

		void Add(List<(string keyword, StringBuilder text)> parts)
		{
			string context = null, id = null;
			var entry = new CatalogEntry();
			foreach (var (keyword, text) in parts)
				if (keyword == "msgctxt")
					context = text.ToString();
				else if (keyword == "msgid")
					id = text.ToString();
				else if (keyword.StartsWith("msgstr"))
					entry.translations.Add(text.ToString());
			if (id == null)
				return;
			if (id.Length == 0 && context == null)
				foreach (string header in entry.GetTranslation(0).Split('\n'))
					if (header.StartsWith("Language:"))
						LocaleCode = header.Substring(9).Trim();
			entries[Key(id, context)] = entry;
		}

		public CatalogEntry FindItem(string key, string context)
		{
			return entries.TryGetValue(Key(key, context), out CatalogEntry entry) ? entry : null;
		}

		static string Key(string id, string context)
		{
			return context == null ? id : context + "\u0004" + id;
		}

		static string Unquote(string quoted)
		{
			var text = new StringBuilder();
			for (int i = 1; i < quoted.Length - 1; i++)
			{
				char c = quoted[i];
				if (c == '\\' && i + 1 < quoted.Length - 1)
				{
					c = quoted[++i];
					c = c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c;
				}
				text.Append(c);
			}
			return text.ToString();
		}
	}
}
