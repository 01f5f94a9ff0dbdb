/*
 * Holds the options for reading and writing delimited text; the constructors chain to a single one
 * that sets every default.
 */
using System.Text;

namespace Mivimex.Csv
{
	public class CsvSettings
	{
		/// <summary>
		/// With no arguments: no header row, a tab separator, UTF-8, and a double-quote qualifier
		/// left switched off.
		/// </summary>
		public CsvSettings()
			: this(false)
		{

		}

		public CsvSettings(bool hasColumns)
			: this(hasColumns, '\t')
		{

		}

		public CsvSettings(bool hasColumns, char columnSeparator)
		{
			Encoding = Encoding.UTF8;
			HasColumns = hasColumns;
			ColumnSeparator = columnSeparator;
			RowSeparator = '\0';
			Qualifier = '\"';
			TrimSpace = false;
			UseCrLfRowSeparator = true;
			UseQualifier = false;
		}

		public Encoding Encoding { get; set; }
		public char ColumnSeparator { get; set; }
		public bool HasColumns { get; set; }
		public char Qualifier { get; set; }
		public char RowSeparator { get; set; }
		public bool TrimSpace { get; set; }
		public bool UseCrLfRowSeparator { get; set; }
		public bool UseQualifier { get; set; }
	}
}
