// Stand-in for the Parse SDK and its server: a class's rows, in the REST form, are read from
// <className>.json in the folder PARSE_DATA names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse;

public class ParseObject
{
    readonly JsonElement row;
    readonly string folder;
    ParseObject(JsonElement row, string folder) { this.row = row; this.folder = folder; }

    public static ParseQuery<ParseObject> GetQuery(string className) => new ParseQuery<ParseObject>(Rows(className));

    static IEnumerable<ParseObject> Rows(string className)
    {
        var folder = Path.GetFullPath(Environment.GetEnvironmentVariable("PARSE_DATA") ?? ".");
        var file = Path.Combine(folder, className + ".json");
        if (!File.Exists(file)) yield break;
        foreach (var row in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray())
            yield return new ParseObject(row, folder);
    }

    internal JsonElement Field(string key) => row.TryGetProperty(key, out var value) ? value : default;

    // A file's relative url is taken from the data folder.
    public T Get<T>(string key) => typeof(T) == typeof(ParseFile)
        ? (T)(object)new ParseFile { Url = new Uri(new Uri(folder + "/"), row.GetProperty(key).GetProperty("url").GetString()) }
        : row.GetProperty(key).Deserialize<T>();
}

public class ParseFile { public Uri Url { get; internal set; } }

public class ParseQuery<T> where T : ParseObject
{
    readonly IEnumerable<T> rows;
    internal ParseQuery(IEnumerable<T> rows) { this.rows = rows; }

    public ParseQuery<T> WhereEqualTo(string key, object value) =>
        new ParseQuery<T>(rows.Where(row => JsonElement.DeepEquals(row.Field(key), JsonSerializer.SerializeToElement(value))));

    // Ascending; numbers compare as numbers.
    public ParseQuery<T> OrderBy(string key) => new ParseQuery<T>(rows.OrderBy(row => row.Field(key), Comparer<JsonElement>.Create((a, b) =>
        a.ValueKind == JsonValueKind.Number && b.ValueKind == JsonValueKind.Number
            ? a.GetDouble().CompareTo(b.GetDouble()) : string.CompareOrdinal(a.ToString(), b.ToString()))));

    /// <summary>
    /// Every matching row comes back here, while a Parse query with no limit returns at most 100.
    /// </summary>
    public Task<IEnumerable<T>> FindAsync() => Task.Run(() => (IEnumerable<T>)rows.ToList());
}
