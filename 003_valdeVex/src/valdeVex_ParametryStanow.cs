/*
 * Holds stock-related settings as static, mutable fields shared across the program; Magazyny
 * starts empty, PomniejszStanO starts at 0, and PominPowiazania starts true.
 */
using System.Collections.Generic;

namespace valdeVex
{
    public static class valdeVex_ParametryStanow
    {
        public static List<string> Magazyny = new List<string>(); //nazwy magazynow
        public static int PomniejszStanO = 0;
        public static bool DeaktywujProduktGdyStanZero = false;
        public static bool UwzgledniajRezerwacje = false;
        public static bool PominPowiazania = true;
    }
}
