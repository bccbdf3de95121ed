// Stand-in for the GenericParsing package, which no registry here serves: only the members that
// FileReader.GetDataTableFromCsv uses. The file is read for real by Microsoft.VisualBasic's
// TextFieldParser, honouring the column delimiter, text qualifier, encoding and header row.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace GenericParsing
{
    public class GenericParserAdapter : IDisposable
    {
        string sciezka;
        Encoding kodowanie = Encoding.UTF8;

        public int MaxBufferSize { get; set; } = 4096;
        /// <summary>
        /// 0 reads every row.
        /// </summary>
        public int MaxRows { get; set; }
        public char? ColumnDelimiter { get; set; } = ',';
        public char? TextQualifier { get; set; } = '"';
        public bool FirstRowHasHeader { get; set; }

        public GenericParserAdapter(string path)
        {
            sciezka = path;
        }

        public void SetDataSource(string path, Encoding encoding)
        {
            sciezka = path;
            kodowanie = encoding;
        }

        public DataTable GetDataTable()
        {
            char q = TextQualifier ?? '"';
            string tekst = File.ReadAllText(sciezka, kodowanie);
            // TextFieldParser knows only '"' as the qualifier, so another qualifier trades places
            // with '"' while parsing and back in every field.
            if (q != '"')
                tekst = Zamien(tekst, q);

            DataTable dt = new DataTable();
            using (TextFieldParser parser = new TextFieldParser(new StringReader(tekst)))
            {
                parser.SetDelimiters((ColumnDelimiter ?? ',').ToString());
                parser.HasFieldsEnclosedInQuotes = TextQualifier.HasValue;
                parser.TrimWhiteSpace = false;
                bool naglowek = FirstRowHasHeader;
                while (!parser.EndOfData && (MaxRows <= 0 || dt.Rows.Count < MaxRows))
                {
                    string[] pola = parser.ReadFields();
                    if (q != '"')
                        pola = pola.Select(p => Zamien(p, q)).ToArray();

                    for (int i = dt.Columns.Count; i < pola.Length; i++)
                    {
                        string nazwa = naglowek ? pola[i] : "";
                        dt.Columns.Add(nazwa == "" || dt.Columns.Contains(nazwa) ? "Column" + (i + 1) : nazwa);
                    }
                    if (naglowek)
                        naglowek = false;
                    else
                        dt.Rows.Add(pola);
                }
            }
            return dt;
        }

        static string Zamien(string tekst, char q)
        {
            return new string(tekst.Select(c => c == q ? '"' : c == '"' ? q : c).ToArray());
        }

        public void Dispose()
        {
        }
    }
}
