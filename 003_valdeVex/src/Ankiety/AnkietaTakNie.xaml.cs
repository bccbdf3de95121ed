/*
 * A WPF user control for a yes/no survey question with a notes box. Like the rating control, it
 * binds its layout root to itself. It exposes the answer, the question text and the notes as
 * properties.
 */
using System.Windows.Controls;
using System.Windows;

namespace valdeVex.Ankiety
{
    public partial class AnkietaTakNie : UserControl
    {
        public static readonly DependencyProperty PytanieProperty =
        DependencyProperty.Register("Pytanie", typeof(string), typeof(AnkietaTakNie),
        new FrameworkPropertyMetadata("Treść pytania"));

        public AnkietaTakNie()
        {
            this.InitializeComponent();
            AnkietaTakNieLayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Three-state result: false when Nie is checked, true when Tak is checked, and null when
        /// neither is. Nie is tested first, so if both were checked the result would be false.
        /// </summary>
        public bool? Odpowiedz
        {

            get
            {
                if (Odpowiedz_Nie.IsChecked == true)
                    return false;
                if (Odpowiedz_Tak.IsChecked == true)
                    return true;
                return null;

            }
        }

        public string Pytanie
        {
            get
            {
                return (string)GetValue(AnkietaTakNie.PytanieProperty);
            }
            set
            {
                SetValue(AnkietaTakNie.PytanieProperty, value);
            }
        }

        public string NazwaGrupy
        {
            get
            {
                return this.Name;
            }
        }

        public string Uwagi
        {
            get
            {
                return this.textBoxUwagi.Text;
            }
        }
    }



}
