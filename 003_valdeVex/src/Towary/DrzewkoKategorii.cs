/*
 * Two data classes describe a category tree. Each KategoriaDrzewka holds its child categories, its
 * links (PowiazanieDrzewko) and a list of ERP product IDs. It also points to its parent through
 * IdRodzica. Each link stores its kind, a value, an ID and a colour string fixed by its kind when
 * it is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace valdeVex.Towary
{
    public class PowiazanieDrzewko
    {
        public RodzajWiazaniaNexo Rodzaj { get; set; }

        public string Wartosc { get; set; }
        public int IdRodzaju { get; set; }
        public int IdKategoriiDrzewka { get; set; }
        public string Kolor { get; set; }

        /// <summary>
        /// IdKategoriiDrzewka is not set here, so it stays 0.
        /// </summary>
        public PowiazanieDrzewko(RodzajWiazaniaNexo rodzaj, string wartosc, int idRodzaju)
        {
            Rodzaj = rodzaj;
            Wartosc = wartosc;
            IdRodzaju = idRodzaju;
            // Grupa is tested first, then Wydziel, and every other kind falls to the last string.
            if (Rodzaj == RodzajWiazaniaNexo.Grupa)
                Kolor = "#12" + "9C2D14";
            else if (Rodzaj == RodzajWiazaniaNexo.Wydziel)
                Kolor = "#12" + "C8D11F";
            else
                Kolor = "#12" + "3C8BEA";
            
        }
        /// <summary>
        /// This repeats the three-argument constructor's colour choice, so a change to one branch
        /// must be copied here too.
        /// </summary>
        public PowiazanieDrzewko(RodzajWiazaniaNexo rodzaj, string wartosc, int idRodzaju,int idKat)
        {
            Rodzaj = rodzaj;
            Wartosc = wartosc;
            IdRodzaju = idRodzaju;
            IdKategoriiDrzewka = idKat;
            if (Rodzaj == RodzajWiazaniaNexo.Grupa)
                Kolor = "#12" + "9C2D14";
            else if (Rodzaj == RodzajWiazaniaNexo.Wydziel)
                Kolor = "#12" + "C8D11F";
            else
                Kolor = "#12" + "3C8BEA";
            
            
        }


    }
    public class KategoriaDrzewka
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
        public int IdRodzica { get; set; }

        public bool Glowna { get; set; }
        public int Pozycja { get; set; }
      
        public bool Expand { get; set; }
        public bool Selected { get; set; }
        public bool Nowa { get; set; }

        /// <summary>
        /// ObservableCollection raises change notifications when children are added or removed;
        /// both constructors create it empty, never null.
        /// </summary>
        public ObservableCollection<KategoriaDrzewka> Podkategorie { get; set; }
        public List<PowiazanieDrzewko> Powiazania { get; set; }
        public List<int> ErpIDTowarow { get; set; }
        /// <summary>
        /// ID -1 marks a category without a stored ID yet; Nowa is left false.
        /// </summary>
        public KategoriaDrzewka()
        {
            this.ID = -1;
            this.Nazwa = "";
            this.IdRodzica = 0;
            this.Glowna = false;
            this.Pozycja = 0;
            this.Expand = false;
            this.Selected = false;
            this.Podkategorie = new ObservableCollection<KategoriaDrzewka>();
            this.Powiazania = new List<PowiazanieDrzewko>();
            this.ErpIDTowarow = new List<int>();
        }

        /// <summary>
        /// glowna and pozycja default to false and 0, and Expand and Selected always start false.
        /// </summary>
        public KategoriaDrzewka(int id, string nazwa, int rodzicId, bool glowna = false, int pozycja = 0)
        {
            ID = id;
            Nazwa = nazwa;
            IdRodzica = rodzicId;
            Glowna = glowna;
            Pozycja = pozycja;
            Expand = false;
            Selected = false;
            Podkategorie = new ObservableCollection<KategoriaDrzewka>();
            Powiazania = new List<PowiazanieDrzewko>();
            ErpIDTowarow = new List<int>();
        }
    }

}
