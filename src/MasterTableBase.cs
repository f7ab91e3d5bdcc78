/*
 * Turns a CSV under Resources into typed rows. Load reads the asset, ParseCsv splits it into
 * cells, the header row is matched to properties of T by reflection, and ConvertCell turns each
 * cell into its property's type. Each Load replaces All, so a missing asset or empty text leaves
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Loads a CSV under Resources (the first row names the columns) into one T per row. Cells follow
/// RFC 4180 quoting; an empty cell reads as "" for a string and 0 or false otherwise.
/// </summary>
public class MasterTableBase<T> where T : MasterBase, new()
{
    public List<T> All { get; private set; } = new List<T>();

    protected void Load(string path)
    {
        All = new List<T>();

        var textAsset = Resources.Load<TextAsset>(path);
        if (textAsset == null)
        {
            Debug.LogError(string.Format("{0}が存在しません", path));
            return;
        }

        var rows = ParseCsv(textAsset.text);
        if (rows.Count == 0)
        {
            return;
        }

        // The property named by each column, private setters included
        var header = rows[0];
        var properties = new PropertyInfo[header.Count];
        for (var i = 0; i < header.Count; i++)
        {
            // A header with no matching property leaves a null entry, so that column is skipped in
            // every row; names are trimmed but matched case-sensitively.
            properties[i] = typeof(T).GetProperty(header[i].Trim(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        for (var r = 1; r < rows.Count; r++)
        {
            var row = rows[r];
            var data = new T();

            for (var i = 0; i < properties.Length; i++)
            {
                if (properties[i] == null)
                {
                    continue;
                }

                // A short row reads its missing trailing cells as empty; cells beyond the header
                // count are ignored.
                var cell = i < row.Count ? row[i] : "";
                properties[i].SetValue(data, ConvertCell(cell, properties[i].PropertyType));
            }

            All.Add(data);
        }
    }

    private static object ConvertCell(string cell, Type type)
    {
        if (type == typeof(string))
        {
            return cell;
        }

        if (cell == "")
        {
            // Gives the type's default, e.g. 0 for int and false for bool.
            return Activator.CreateInstance(type);
        }

        if (type == typeof(bool))
        {
            // Only exactly "1" is true; "true" and "0" both read as false.
            return cell == "1";
        }

        // The invariant culture keeps "1.5" a decimal on any device locale; a cell that does not
        // convert throws out of Load, keeping the rows added so far.
        return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits RFC 4180 CSV into rows of cells, skipping empty lines.
    /// </summary>
    private static List<List<string>> ParseCsv(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new StringBuilder();
        var inQuotes = false;

        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];

            if (inQuotes)
            {
                // Inside quotes a doubled quote is a literal one, so "a""b" reads as a"b, and
                // commas and newlines stay text.
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    inQuotes = false;
                }
                else
                {
                    cell.Append(c);
                }
                continue;
            }

            switch (c)
            {
                // A quote outside quotes only switches the mode, so x"y"z reads as xyz.
                case '"':
                    inQuotes = true;
                    break;
                case ',':
                    row.Add(cell.ToString());
                    cell.Clear();
                    break;
                // Carriage returns are dropped so that CRLF files split like LF ones.
                case '\r':
                    break;
                case '\n':
                    row.Add(cell.ToString());
                    cell.Clear();
                    AddRow(rows, row);
                    row = new List<string>();
                    break;
                default:
                    cell.Append(c);
                    break;
            }
        }

        // The last line may lack a newline, so the pending cell and row are flushed here.
        row.Add(cell.ToString());
        AddRow(rows, row);

        return rows;
    }

    private static void AddRow(List<List<string>> rows, List<string> row)
    {
        // A blank line yields one empty cell and is dropped; a line of only commas is kept.
        if (row.Count == 1 && row[0] == "")
        {
            return;
        }

        rows.Add(row);
    }
}
