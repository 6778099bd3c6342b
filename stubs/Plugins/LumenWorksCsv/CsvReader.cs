// Replaces LumenWorks.Framework.IO.Csv (fast CSV reader): a record-at-a-time CSV reader with quoted
// fields, doubled quotes inside quotes and line breaks inside quoted fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>What the indexer answers for a field the current record does not have.</summary>
    public enum MissingFieldAction
    {
        ParseError,
        ReplaceByNull,
    }

    /// <summary>Thrown when a record breaks the CSV rules or lacks a field.</summary>
    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Reads comma-separated records. Empty lines are skipped, unquoted values are trimmed. A malformed
    /// record still counts as read; its error is thrown when one of its fields is read.
    /// </summary>
    public class CsvReader : IDisposable
    {
        private readonly TextReader reader;
        private readonly bool hasHeaders;
        private readonly List<string> fields = new List<string>();
        private MalformedCsvException recordError;
        private long recordIndex = -1;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            this.reader = reader;
            this.hasHeaders = hasHeaders;
        }

        public MissingFieldAction MissingFieldAction { get; set; }

        public string this[int field]
        {
            get
            {
                if (recordError != null)
                {
                    throw recordError;
                }
                if (field < 0)
                {
                    throw new ArgumentOutOfRangeException("field");
                }
                if (field < fields.Count)
                {
                    return fields[field];
                }
                if (MissingFieldAction == MissingFieldAction.ReplaceByNull)
                {
                    return null;
                }
                throw new MalformedCsvException("Record " + recordIndex + " has no field " + field + ".");
            }
        }

        /// <summary>Moves to the next record; false at the end of the data.</summary>
        public bool ReadNextRecord()
        {
            if (recordIndex < 0 && hasHeaders && !ReadRecord())
            {
                return false;
            }
            return ReadRecord();
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        private bool ReadRecord()
        {
            fields.Clear();
            recordError = null;
            int c = reader.Peek();
            while (c == '\r' || c == '\n')
            {
                reader.Read();
                c = reader.Peek();
            }
            if (c < 0)
            {
                return false;
            }
            recordIndex++;
            var value = new StringBuilder();
            while (true)
            {
                value.Clear();
                SkipSpaces();
                bool endOfRecord;
                if (reader.Peek() == '"')
                {
                    reader.Read();
                    if (!ReadQuoted(value))
                    {
                        Fail("Record " + recordIndex + ": a quoted field is not closed.");
                        return true;
                    }
                    SkipSpaces();
                    c = reader.Read();
                    if (c >= 0 && c != ',' && c != '\r' && c != '\n')
                    {
                        Fail("Record " + recordIndex + ": unexpected '" + (char)c + "' after a quoted field.");
                        return true;
                    }
                    fields.Add(value.ToString());
                    endOfRecord = c != ',';
                }
                else
                {
                    c = reader.Read();
                    while (c >= 0 && c != ',' && c != '\r' && c != '\n')
                    {
                        value.Append((char)c);
                        c = reader.Read();
                    }
                    fields.Add(value.ToString().TrimEnd(' ', '\t'));
                    endOfRecord = c != ',';
                }
                if (endOfRecord)
                {
                    if (c == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }
                    return true;
                }
            }
        }

        /// <summary>Reads up to the closing quote; a doubled quote stands for one quote.</summary>
        private bool ReadQuoted(StringBuilder value)
        {
            while (true)
            {
                int c = reader.Read();
                if (c < 0)
                {
                    return false;
                }
                if (c == '"')
                {
                    if (reader.Peek() != '"')
                    {
                        return true;
                    }
                    reader.Read();
                }
                value.Append((char)c);
            }
        }

        private void SkipSpaces()
        {
            while (reader.Peek() == ' ' || reader.Peek() == '\t')
            {
                reader.Read();
            }
        }

        /// <summary>Keeps the error for the indexer and skips the rest of the line.</summary>
        private void Fail(string message)
        {
            recordError = new MalformedCsvException(message);
            int c = reader.Peek();
            while (c >= 0 && c != '\r' && c != '\n')
            {
                reader.Read();
                c = reader.Peek();
            }
        }
    }
}
