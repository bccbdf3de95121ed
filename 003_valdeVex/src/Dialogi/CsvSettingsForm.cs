/*
 * Builds its whole layout in code, pre-fills the inputs from the public fields, then on OK checks
 * the two one-character boxes and copies the choices back into those fields. The preview always
 * reads the file as UTF-8, whatever encoding is chosen. It is not refreshed when the choice
 * changes. A cancelled dialog leaves encode, column and text at their defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace valdeVex.Dialogi
{
    /// <summary>
    /// Asks how a CSV file is written: its encoding, column separator and text qualifier. The
    /// fields are read after ShowDialog() returns OK; the first lines of the file are shown as a
    /// preview.
    /// </summary>
    public class CsvSettingsForm : Form
    {
        /// <summary>
        /// Defaults shown when the dialog opens. encode has to equal one of the combo box items so
        /// that a selection exists, because ButtonOk_Click calls ToString on SelectedItem.
        /// </summary>
        public string encode = "UTF-8";
        public char column = ';';
        public char text = '"';

        private readonly ComboBox comboBoxKodowanie = new ComboBox();
        private readonly TextBox textBoxKolumna = new TextBox();
        private readonly TextBox textBoxTekst = new TextBox();

        public CsvSettingsForm(string path)
        {
            Text = "Ustawienia pliku CSV";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(460, 300);

            comboBoxKodowanie.DropDownStyle = ComboBoxStyle.DropDownList;
            // DropDownList lets the user pick only from these four names, so encode only ever
            // holds one of them.
            comboBoxKodowanie.Items.AddRange(new object[] { "UTF-8", "windows-1250", "iso-8859-2", "utf-16" });
            comboBoxKodowanie.SelectedItem = encode;
            textBoxKolumna.Text = column.ToString();
            // MaxLength 1 limits typing to one character, but the box can still be left empty; the
            // OK handler rejects that case.
            textBoxKolumna.MaxLength = 1;
            textBoxTekst.Text = text.ToString();
            textBoxTekst.MaxLength = 1;

            TextBox podglad = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            // Takes at most 10 lines. Any failure (a missing file, no access, an invalid path) is
            // swallowed and leaves the preview empty, so the dialog still opens.
            try { podglad.Text = string.Join(Environment.NewLine, File.ReadLines(path, Encoding.UTF8).Take(10)); } catch (Exception) { }

            // A button with a DialogResult sets the form's result before its Click handlers run.
            // ButtonOk_Click can therefore undo the OK and keep the form open.
            Button buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button buttonAnuluj = new Button { Text = "Anuluj", DialogResult = DialogResult.Cancel };
            buttonOk.Click += ButtonOk_Click;
            // Enter triggers the OK button and its validation; Esc closes the dialog with Cancel.
            AcceptButton = buttonOk;
            CancelButton = buttonAnuluj;

            // Rows 0 to 2 hold a label and its input, with labels 170 px wide. Row 3 is the
            // preview, which spans both columns and takes the remaining height. Row 4 is the
            // button row.
            TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            panel.Controls.Add(new Label { Text = "Kodowanie:", AutoSize = true }, 0, 0);
            panel.Controls.Add(comboBoxKodowanie, 1, 0);
            panel.Controls.Add(new Label { Text = "Separator kolumn:", AutoSize = true }, 0, 1);
            panel.Controls.Add(textBoxKolumna, 1, 1);
            panel.Controls.Add(new Label { Text = "Ogranicznik tekstu:", AutoSize = true }, 0, 2);
            panel.Controls.Add(textBoxTekst, 1, 2);
            panel.Controls.Add(podglad, 0, 3);
            panel.SetColumnSpan(podglad, 2);
            podglad.Dock = DockStyle.Fill;
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            // With a RightToLeft flow, the first control added sits rightmost, so Anuluj is on the
            // right and OK to its left.
            FlowLayoutPanel przyciski = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            przyciski.Controls.Add(buttonAnuluj);
            przyciski.Controls.Add(buttonOk);
            panel.Controls.Add(przyciski, 0, 4);
            panel.SetColumnSpan(przyciski, 2);
            Controls.Add(panel);
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            if (textBoxKolumna.Text.Length != 1 || textBoxTekst.Text.Length != 1)
            {
                MessageBox.Show("Separator kolumn i ogranicznik tekstu muszą być pojedynczymi znakami.", "Ustawienia pliku CSV", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Resetting to None cancels the OK result the button already set, so the dialog
                // stays open and the public fields keep their earlier values.
                DialogResult = DialogResult.None;
                return;
            }
            // The fields are assigned only after both lengths are exactly 1, so Text[0] always
            // exists.
            encode = comboBoxKodowanie.SelectedItem.ToString();
            column = textBoxKolumna.Text[0];
            text = textBoxTekst.Text[0];
        }
    }
}
