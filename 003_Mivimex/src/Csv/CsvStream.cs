/*
 * Splits delimited text from a StreamReader into fields, giving one row per call to
 * EnumerateRowValues. ReadRowValue runs a character state machine that peeks each character,
 * classifies it with IsEndOfColumn, IsEndOfRow and IsQualifier, and consumes it with NextChar. The
 * reader's position is the only state carried between calls. Each ReadRowValue call leaves the
 * reader just past its column separator, or past the row separators that follow, ready for the
 * next field or row. Empty fields come back as null, and input that breaks the qualifier rules
 * raises an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Mivimex.Csv
{
    /// <summary>
    /// Encapsule un StreamReader, et fournit l'accès aux valeurs du stream.
    /// </summary>
    class CsvStream
    {
        /// <summary>
        /// Its read position is the parser's only state between calls, so every method here
        /// advances the same reader in sequence.
        /// </summary>
        private StreamReader    _reader;
        private CsvSettings     _settings;

        internal CsvStream(StreamReader reader, CsvSettings settings)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            _reader     = reader;
            _settings   = settings;
        }
        /// <summary>
        /// Yields nothing if the reader is already at its end; otherwise it yields fields until one
        /// reports the end of its row, so "a,,b" then a line break yields "a", null and "b". With
        /// trimSpace set, a field of only spaces becomes an empty string rather than null.
        /// </summary>
        internal IEnumerable<string> EnumerateRowValues(bool trimSpace)
        {
            if (!_reader.EndOfStream)
            {
                int     num         = 0;
                bool    endOfRow    = false;
                while (!endOfRow)
                {
                    string value    = ReadRowValue(out endOfRow);
                    // Only a null first value that also ends its row is dropped, so a line holding
                    // a single empty field yields no values, while a null later in a row is still
                    // yielded.
                    if (num == 0 && value == null)
                    {
                        //
                        // Pour les fichiers qui se terminent par une ligne blanche,
                        // il ne faut pas exposer une valeur nulle de plus.
                        // Il se peut que la ligne soit blanche, mais à ce niveau, c'est à vérifier.
                        //
                        if (endOfRow)
                        {
                            break;
                        }
                    }

                    if (trimSpace && value != null)
                    {
                        value           = value.Trim();
                    }

                    yield return value;

                    num++;
                }
            }
        }

        /// <summary>
        /// Reads one field and reports through endOfRow whether it closed its row. At the end of
        /// the stream it returns null with endOfRow true, so "a," at the end of a file gives a last
        /// null field.
        /// </summary>
        private string ReadRowValue(out bool endOfRow)
        {
            //
            // Pour faciliter la lecture du code en cas de debugging.
            //
            int state   = 0;

            if (_reader.EndOfStream)
            {
                endOfRow    = true;
                return null;
            }

            StringBuilder       sb      = new StringBuilder();

            // Each character is peeked before any decision and only consumed at the bottom of the
            // loop, so the separator that ends a field is still unread when the loop breaks.
            while (true)
            {
                var ch  = !_reader.EndOfStream
                        ? PeekChar()
                        : char.MinValue;

                // State 0 is the field start, 1 an unqualified field, 2 inside qualifiers, 3 just
                // after a qualifier met inside qualifiers, 4 a column end, 5 a row end and 99
                // malformed input. Without UseQualifier, a qualifier at the start is kept as data.
                switch (state)
                {
                    case 0:
                        if (_reader.EndOfStream || IsEndOfRow(ch))
                        {
                            state   = 5;
                            break;
                        }
                        else if (IsEndOfColumn(ch))
                        {
                            state   = 4;
                            break;
                        }
                        else if (IsQualifier(ch) && _settings.UseQualifier)
                        {
                            state   = 2;
                            break;
                        }

                        sb.Append(ch);

                        state       = 1;
                        break;
                        
                    case 1:
                        if (_reader.EndOfStream || IsEndOfRow(ch))
                        {
                            state   = 5;
                            break;
                        }
                        else if (IsEndOfColumn(ch))
                        {
                            state   = 4;
                            break;
                        }
                       
                        sb.Append(ch);
                        
                        state       = 1;
                        break;

                    case 2:
                        // Inside qualifiers, a column or row separator or the end of the stream
                        // counts as malformed, so a qualified field cannot hold separators or line
                        // breaks.
                        if (_reader.EndOfStream || IsEndOfColumn(ch) || IsEndOfRow(ch))
                        {
                            state   = 99;
                            break;
                        }
                        else if (IsQualifier(ch))
                        {
                            state   = 3;
                            break;
                        }

                        sb.Append(ch);

                        break;

                    // A doubled qualifier stands for one qualifier: with a double quote as
                    // qualifier, "b""c" reads b, enters state 3, appends one quote, returns to
                    // state 2, reads c and closes, giving b"c. Any other character after a closing
                    // qualifier is malformed.
                    case 3:
                        if (_reader.EndOfStream || IsEndOfRow(ch))
                        {
                            state   = 5;
                            break;
                        }
                        else if (IsEndOfColumn(ch))
                        {
                            state   = 4;
                            break;
                        }
                        else if (IsQualifier(ch))
                        {
                            sb.Append(ch);

                            state   = 2;
                            break;
                        }

                        state       = 99;
                        break;

                    default:
                        break;
                }

                if (state == 4 || state == 5 || state == 99)
                {
                    break;
                }

                NextChar();
            }
            switch (state)
            {
                case 4:
                    endOfRow        = false;
                    // Consumes the column separator that the loop left unread.
                    NextChar();
                    break;
                    
                case 5:
                    endOfRow        = true;
                    // Blank lines after the row are skipped with its end, so a file whose last
                    // lines are blank is at its end once its last row is read.
                    while (SkipEndOfRow()) { }
                    break;
                    
                default:
                    // Only state 99 reaches this branch, since the loop breaks on states 4, 5 and
                    // 99 alone.
                    throw new Exception("Source csv malformée.");
            }

            // An empty unqualified field and an empty qualified field both return null, so callers
            // cannot tell them apart.
            if (sb.Length != 0)
            {
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Teste si un caractère est la séparateur de colonne donné dans les paramètres.
        /// </summary>
        private bool IsEndOfColumn(char ch)
        {
            return ch == _settings.ColumnSeparator;
        }
        /// <summary>
        /// Teste si un caractère est  la séparateur de ligne donné dans les paramètres.
        /// </summary>
        private bool IsEndOfRow(char ch)
        {
            // In CrLf mode, either '\r' or '\n' alone ends a row and RowSeparator is ignored.
            if (_settings.UseCrLfRowSeparator)
            {
                return (ch == '\r'
                     || ch == '\n');
            }
            else
            {
                return ch == _settings.RowSeparator;
            }
        }
        /// <summary>
        /// Teste si un caractère est le qualificateur donné dans les paramètres.
        /// </summary>
        private bool IsQualifier(char ch)
        {
            return ch == _settings.Qualifier;
        }
        private bool NextChar()
        {
            // Reads and discards one character, returning false only when Read reports the end of
            // the stream.
            int     ch      = _reader.Read();
            return ch != -1;
        }
        /// <summary>
        /// Obtient le caractère courant du stream.
        /// </summary>
        private char PeekChar()
        {
            if (_reader.EndOfStream)
            {
                throw new EndOfStreamException();
            }

            // The cast happens only after the EndOfStream check, so Peek's end marker of -1 is not
            // turned into a character here.
            int ch  = _reader.Peek();

            return (char)ch;
        }
        /// <summary>
        /// Saute les caractère formant le séparateur de rangée.
        /// </summary>
        private bool SkipEndOfRow()
        {
            // Returns true when it consumed one row separator, and false at the end of the stream
            // or when the next character is not a row end, which stops the caller's loop. In CrLf
            // mode the pairs \r\n and \n\r each count as one separator, so \r\n\r\n takes two
            // calls.
            if (_reader.EndOfStream)
            {
                return false;
            }

            if (_settings.UseCrLfRowSeparator)
            {
                var ch  = PeekChar();
                if (ch == '\n')
                {
                    var nextRead    = NextChar();
                    if (nextRead)
                    {
                        var ch1         = PeekChar();
                        if (ch1 == '\r')
                        {
                            NextChar();
                        }
                    }
                    return true;
                }
                else if (ch == '\r')
                {
                    var nextRead    = NextChar();
                    if (nextRead)
                    {
                        var ch1         = PeekChar();
                        if (ch1 == '\n')
                        {
                            NextChar();
                        }
                    }
                    return true;
                }
            }
            else
            {
                var ch      = PeekChar();
                if (IsEndOfRow(ch))
                {
                    NextChar();
                    return true;
                }
            }

            return false;
        }
    }
}
