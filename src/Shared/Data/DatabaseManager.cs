using System.Collections.Generic;

/// <summary>
/// Knows every database entry that is loaded and finds them by path.
/// </summary>
public static class DatabaseManager
{
    public struct DatabaseEntry
    {
        public DatabaseEntry(DatabaseScriptableValueBase database)
        {
            Database = database;
        }

        public DatabaseScriptableValueBase Database { get; }
        public string Path { get { return Database.Path; } }
    }

    private static readonly List<DatabaseScriptableValueBase> sEntries = new List<DatabaseScriptableValueBase>();

    internal static void Register(DatabaseScriptableValueBase database)
    {
        if (!sEntries.Contains(database))
        {
            sEntries.Add(database);
        }
    }

    internal static void Unregister(DatabaseScriptableValueBase database)
    {
        sEntries.Remove(database);
    }

    /// <summary>
    /// The entry of the given path and type, or null when none is loaded.
    /// </summary>
    public static T Find<T>(string path) where T : DatabaseScriptableValueBase
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        foreach (DatabaseScriptableValueBase entry in sEntries)
        {
            if (entry != null && entry is T typed && entry.Path == path)
            {
                return typed;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds to the list every loaded entry whose path starts with the prefix, in path order.
    /// </summary>
    public static void GetExistingEntriesStartingWith(List<DatabaseEntry> entries, string prefix)
    {
        int start = entries.Count;
        foreach (DatabaseScriptableValueBase entry in sEntries)
        {
            if (entry != null && entry.Path.StartsWith(prefix, System.StringComparison.Ordinal))
            {
                entries.Add(new DatabaseEntry(entry));
            }
        }
        entries.Sort(start, entries.Count - start, Comparer<DatabaseEntry>.Create((a, b) => string.CompareOrdinal(a.Path, b.Path)));
    }
}
