// A plain stand-in for the Unity Localization package (not the package): each string table is
// a plain file Localization/<table>.tsv beside the program, one "key<TAB>text" a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Localization
{
	public class LocalizedStringDatabase
	{
		readonly Dictionary<string, Tables.StringTable> tables = new Dictionary<string, Tables.StringTable>();

		/// <summary>The named table, or null when there is none.</summary>
		public Tables.StringTable GetTable(string tableReference)
		{
			if (tables.TryGetValue(tableReference, out var table)) return table;
			string path = Path.Combine(AppContext.BaseDirectory, "Localization", tableReference + ".tsv");
			if (!File.Exists(path)) return null;
			table = new Tables.StringTable();
			foreach (var line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) table.entries[line.Substring(0, tab)] = new Tables.StringTableEntry(line.Substring(tab + 1));
			}
			return tables[tableReference] = table;
		}
	}
}

namespace UnityEngine.Localization.Tables
{
	public class StringTable
	{
		internal readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();
		/// <summary>The entry for the key, or null for an unknown key.</summary>
		public StringTableEntry GetEntry(string key) => key != null && entries.TryGetValue(key, out var e) ? e : null;
	}

	public class StringTableEntry
	{
		readonly string text;
		internal StringTableEntry(string text) { this.text = text; }
		public string GetLocalizedString() => text;
	}
}

namespace UnityEngine.Localization.Settings
{
	public static class LocalizationSettings
	{
		public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
	}
}
