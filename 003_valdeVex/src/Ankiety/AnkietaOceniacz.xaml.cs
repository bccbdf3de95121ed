/*
 * A WPF user control for one rated survey question, made of five numbered radio answers, a
 * question text and a notes box. The constructor makes the control its own data context so its
 * XAML can bind to Pytanie and PoleUwag. Callers read the chosen score through Ocena and the typed
 * remarks through Uwagi.
 */
using System.Windows.Controls;
using System.Windows;

namespace valdeVex.Ankiety
{
    public partial class AnkietaOceniacz : UserControl
    {
        /// <summary>
        /// Defaults to placeholder question text until the host sets Pytanie in XAML or in code.
        /// </summary>
        public static readonly DependencyProperty PytanieProperty =
        DependencyProperty.Register("Pytanie", typeof(string), typeof(AnkietaOceniacz),
        new FrameworkPropertyMetadata("Treść pytania"));

        /// <summary>
        /// A Visibility value that is Visible unless the host sets another; read and written
        /// through the PoleUwag wrapper.
        /// </summary>
        public static readonly DependencyProperty PoleUwagProperty =
        DependencyProperty.Register("PoleUwag", typeof(Visibility), typeof(AnkietaOceniacz),
        new FrameworkPropertyMetadata(Visibility.Visible));

        public AnkietaOceniacz()
        {
            this.InitializeComponent();
            // LayoutRoot exists only after InitializeComponent, and pointing its DataContext at
            // this control lets bindings inside the layout resolve to this control's properties.
            LayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Tests the answers from 1 to 5 and returns the first one that is checked. If Odpowiedz_4
        /// alone is checked, the result is 4; with none checked, the result is -1.
        /// </summary>
        public int Ocena
        {
            get
            {
                if (Odpowiedz_1.IsChecked.Value == true)
                    return 1;
                if (Odpowiedz_2.IsChecked.Value == true)
                    return 2;
                if (Odpowiedz_3.IsChecked.Value == true)
                    return 3;
                if (Odpowiedz_4.IsChecked.Value == true)
                    return 4;
                if (Odpowiedz_5.IsChecked.Value == true)
                    return 5;
                return -1;

            }
        }

        public string Pytanie
        {
            get
            {
                return (string)GetValue(AnkietaOceniacz.PytanieProperty);
            }
            set
            {
                SetValue(AnkietaOceniacz.PytanieProperty, value);
            }
        }

        public Visibility PoleUwag
        {
            get
            {
                return (Visibility)GetValue(AnkietaOceniacz.PoleUwagProperty);
            }
            set
            {
                SetValue(AnkietaOceniacz.PoleUwagProperty, value);
            }
        }

        /// <summary>
        /// Returns the control's Name, so each instance's group name follows its x:Name.
        /// </summary>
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
