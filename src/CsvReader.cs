/*
 * Writes and reads delimited text rows, where a CsvRow holds the fields of one row plus its raw
 * line. The writer joins values with the pipe separator and quotes any value containing a quote or
 * comma. The reader splits a line on commas and honours quoted fields. Newlines are escaped as
 * backslash-n on writing and turned back into newlines on reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class CsvRow : List<string>
{
    public string LineText { get; set; }
}

public class CsvFileWriter : StreamWriter
{
    public const char CsvSeparator = '|';

    public CsvFileWriter (Stream stream)
        : base(stream)
    {
    }

    public CsvFileWriter (string filename)
        : base(filename)
    {
    }

    public void WriteRow (CsvRow row)
    {
        var builder = new StringBuilder ();
        bool firstColumn = true;
        foreach (string value in row) {
            if (!firstColumn)
                builder.Append (CsvSeparator);
            
            // For example, a"b is written as "a""b", while a value with no quote or comma is
            // written bare with only its newlines escaped.
            if (value.IndexOfAny (new[] { '"', ',' }) != -1)
                builder.AppendFormat ("\"{0}\"", value.Replace ("\"", "\"\"").Replace ("\n", "\\n"));
            else
                builder.Append (value.Replace ("\n", "\\n"));

            firstColumn = false;
        }
        row.LineText = builder.ToString ();
        WriteLine (row.LineText);
    }
}

public class CsvFileReader : StreamReader
{
    public CsvFileReader (Stream stream)
        : base(stream)
    {
    }

    public CsvFileReader (string filename)
        : base(filename)
    {
    }

    public bool ReadRow (CsvRow row)
    {
        // An empty line ends reading just as end of stream does, since both return false.
        row.LineText = ReadLine ();
        if (String.IsNullOrEmpty (row.LineText))
            return false;
        
        int pos = 0;
        // Counts the fields parsed so far. The row object is reused, so existing entries are
        // overwritten before any new ones are added.
        int rows = 0;
        
        while (pos < row.LineText.Length) {
            string value;
            if (row.LineText [pos] == '"') {
                pos++;
                
                int start = pos;
                while (pos < row.LineText.Length) {
                    if (row.LineText [pos] == '"') {
                        pos++;
                        // A doubled quote is kept and scanning continues. A single quote ends the
                        // field, and pos steps back onto it so the skip loop below moves past it.
                        // With "a""b",c the first field reads as a"b and the second as c.
                        if (pos >= row.LineText.Length || row.LineText [pos] != '"') {
                            pos--;
                            break;
                        }
                    }
                    pos++;
                }
                value = row.LineText.Substring (start, pos - start);
                value = value.Replace ("\"\"", "\"");
            } else {
                int start = pos;
                while (pos < row.LineText.Length && row.LineText [pos] != ',')
                    pos++;
                value = row.LineText.Substring (start, pos - start);
            }
            // Applied to quoted and bare fields alike.
            value = value.Replace ("\\n", "\n");
            if (rows < row.Count)
                row [rows] = value;
            else
                row.Add (value);
            rows++;

            while (pos < row.LineText.Length && row.LineText [pos] != ',')
                pos++;
            // A trailing comma adds no empty last field, so the line a, yields a single field.
            if (pos < row.LineText.Length)
                pos++;
        }
        // Drops entries left over from a longer previous row.
        while (row.Count > rows)
            row.RemoveAt (rows);

        return (row.Count > 0);
    }
}
