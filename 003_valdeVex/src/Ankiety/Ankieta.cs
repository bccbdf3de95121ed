/*
 * Holds one user's survey answers (scores with optional notes, one yes/no answer, free-text fields
 * and contact details) and turns them into a single form-encoded query string. Callers fill the
 * properties and then call Pobierz_DaneDlaAPI. The result also carries the license NIP, the
 * license web address and the version, all read from UstawieniaGlobalne at the moment of the call.
 */
using System.Net;

namespace valdeVex.Ankiety
{
    public class Ankieta
    {
        /// <summary>
        /// Scores are plain ints and nothing here limits their range. Each is written as its
        /// decimal text under its own key: p1 to p9, plus p12 for Ocena_Ogolna.
        /// </summary>
        public int Wygoda_UI { get; set; }
        public string Wygoda_UI_Note { get; set; }

        public int Obsluga_UI { get; set; }
        public string Obsluga_UI_Note { get; set; }

        public int Support { get; set; }
        public string Support_Note { get; set; }

        public int Zrozumialosc_UI { get; set; }
        public string Zrozumialosc_UI_Note { get; set; }
        public int Synchro_Tw { get; set; }
        public string Synchro_Tw_Note { get; set; }

        public int Synchro_Stany { get; set; }
        public string Synchro_Stany_Note { get; set; }

        public int Synchro_Zam { get; set; }
        public string Synchro_Zam_Note { get; set; }

        public int Cena { get; set; }
        public string Cena_Note { get; set; }

        public int Wspomaganie_Pracy { get; set; }
        public string Wspomaganie_Pracy_Note { get; set; }

        /// <summary>
        /// The only yes/no answer in the survey; it goes out as 1 or 0 under p10 rather than as
        /// True/False.
        /// </summary>
        public bool Uzywa_Innych { get; set; }
        public string Uzywa_Innych_Note { get; set; }

        public string Skad_Znaja { get; set; }

        public int Ocena_Ogolna { get; set; }
        public string Opinia { get; set; }

        public string Wybrane_Poniewaz { get; set; }

        public string Email { get; set; }
        public string Imie_Nazwisko { get; set; }
        public string Stanowisko { get; set; }
        public string Firma { get; set; }

        public bool Zgoda { get; set; }
        public string NIP { get; set; }
        public string WWW { get; set; }

        /// <summary>
        /// Only Wybrane_Poniewaz starts as an empty string; every other string property stays null
        /// until it is set.
        /// </summary>
        public Ankieta()
        {
            this.Wybrane_Poniewaz = "";
        }

        /// <summary>
        /// Appends key=value pairs in a fixed order, so the output always starts directly with p1=
        /// and has no leading question mark. A key appears even when its value is empty.
        /// </summary>
        public string Pobierz_DaneDlaAPI()
        {

            // Texts typed by the user are URL-encoded, and a null string becomes empty. For
            // example, a score of 4 with no note gives "p1=4&p1n=", and the note "A&B" gives
            // "p1n=A%26B".
            string opis = "p1="+this.Wygoda_UI.ToString() + "&p1n=" + WebUtility.UrlEncode(this.Wygoda_UI_Note);
            opis += "&p2=" + this.Obsluga_UI.ToString() + "&p2n=" + WebUtility.UrlEncode(this.Obsluga_UI_Note);
            opis += "&p3=" + this.Support.ToString() + "&p3n=" + WebUtility.UrlEncode(this.Support_Note);
            opis += "&p4=" + this.Zrozumialosc_UI.ToString() + "&p4n=" + WebUtility.UrlEncode(this.Zrozumialosc_UI_Note);

            opis += "&p5=" + this.Synchro_Tw.ToString() + "&p5n=" + WebUtility.UrlEncode(this.Synchro_Tw_Note);
            opis += "&p6=" + this.Synchro_Stany.ToString() + "&p6n=" + WebUtility.UrlEncode(this.Synchro_Stany_Note);
            opis += "&p7=" + this.Synchro_Zam.ToString() + "&p7n=" + WebUtility.UrlEncode(this.Synchro_Zam_Note);

            opis += "&p8=" + this.Cena.ToString() + "&p8n=" + WebUtility.UrlEncode(this.Cena_Note);
            opis += "&p9=" + this.Wspomaganie_Pracy.ToString() + "&p9n=" + WebUtility.UrlEncode(this.Wspomaganie_Pracy_Note);

            opis += "&p10=" + (this.Uzywa_Innych ? "1" : "0") + "&p10n=" + WebUtility.UrlEncode(this.Uzywa_Innych_Note);
            // p11 carries only text, with no score, and p13 below carries only a note key.
            opis += "&p11=" + WebUtility.UrlEncode(this.Skad_Znaja);

            opis += "&p12=" + this.Ocena_Ogolna.ToString() + "&p12n=" + WebUtility.UrlEncode(this.Opinia);

            opis += "&p13n=" + WebUtility.UrlEncode(this.Wybrane_Poniewaz);

            opis += "&em=" + WebUtility.UrlEncode(this.Email);
            opis += "&in=" + WebUtility.UrlEncode(this.Imie_Nazwisko);

            opis += "&st=" + WebUtility.UrlEncode(this.Stanowisko);
            opis += "&fir=" + WebUtility.UrlEncode(this.Firma);

            opis += "&zg=" + (this.Zgoda ? "1" : "0");

            // These three values are appended as stored, without the URL-encoding applied to the
            // user's texts.
            opis += "&nip=" + UstawieniaGlobalne.LicencjaNIP;
            opis += "&www=" + UstawieniaGlobalne.LicencjaAdresWWW;
            opis += "&v=" + UstawieniaGlobalne.Wersja;
            // The last two pairs are fixed tags, the same in every survey string.
            opis += "&s=shoper";
            opis += "&e=gt";
            
            return opis;

        }
    }


}
