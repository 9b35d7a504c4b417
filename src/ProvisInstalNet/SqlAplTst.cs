/*
 * Decodes the options of application 'S' from a registration code. TestAplOmez takes an option
 * letter, reads the bits it needs from fixed positions (1 to 5) of the 'S' group through
 * IRegistrace.KodOmezeni, and returns the value along with a text passed through
 * ZString.NaPreklad. The return type depends on the letter: a version string for Q, an int person
 * limit for P and N, a bool for the single-bit options, a caption for '?', and null for any other
 * letter. Several letters share one position character, each using different bits of it.
 */
using System;
using System.Text;
using Mivezo.Provis.Knihovny;

namespace Mivezo.ProvisInstalNet
{
    public class SqlAplTst
    {
        /// <summary>
        /// The application letter whose group is read. TestAplOmez resets it to 'S' on every call,
        /// so a value set from outside does not change the result.
        /// </summary>
        public char Id = 'S';

        public object TestAplOmez(IRegistrace reg, char omezeni, out string textove)
        {
            Id = 'S';
            textove = "";
            int posun;
            // Letters are case-insensitive. A position beyond the group's end reads as 0 and gives
            // the first case of each switch (version 5.00, 100 persons, option off). With the
            // shown Registrace, a code that has no 'S' group makes KodOmezeni throw.
            switch (char.ToUpper(omezeni))
            {
                case 'Q':

                    // Bits 0 to 4 of position 1 are weighted 1, 2, 4, 8 and 16, which is the same
                    // as KodOmezeni(Id, 1, 0, 5). '3' gives 3 and "5.03", and 'A' gives 10 and
                    // "5.10". 'B' (11) and above fall to the default "0.00", except 'Y' and 'Z'
                    // (32, 33): they lose bit 5 and read as 0 and 1, giving "5.00" and "5.01".
                    posun = reg.KodOmezeni(Id, 1, 0, 1) + reg.KodOmezeni(Id, 1, 1, 1) * 2 + reg.KodOmezeni(Id, 1, 2, 1) * 4 + reg.KodOmezeni(Id, 1, 3, 1) * 8 + reg.KodOmezeni(Id, 1, 4, 1) * 16;
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Verze aplikace: verze 5.00"); return "5.00";
                        case 1: textove = ZString.NaPreklad("Verze aplikace: verze 5.01"); return "5.01";
                        case 2: textove = ZString.NaPreklad("Verze aplikace: verze 5.02"); return "5.02";
                        case 3: textove = ZString.NaPreklad("Verze aplikace: verze 5.03"); return "5.03";
                        case 4: textove = ZString.NaPreklad("Verze aplikace: verze 5.04"); return "5.04";
                        case 5: textove = ZString.NaPreklad("Verze aplikace: verze 5.05"); return "5.05";
                        case 6: textove = ZString.NaPreklad("Verze aplikace: verze 5.06"); return "5.06";
                        case 7: textove = ZString.NaPreklad("Verze aplikace: verze 5.07"); return "5.07";
                        case 8: textove = ZString.NaPreklad("Verze aplikace: verze 5.08"); return "5.08";
                        case 9: textove = ZString.NaPreklad("Verze aplikace: verze 5.09"); return "5.09";
                        case 10: textove = ZString.NaPreklad("Verze aplikace: verze 5.10"); return "5.10";
                        default: textove = ZString.NaPreklad("neznámá verze"); return "0.00";
                    }

                case 'P':
                    // Position 2 is shared: bits 0 to 2 give this limit, bit 3 is T and bit 4 is
                    // S. For example, '9' (binary 01001) gives 1 here, meaning 300 persons, and
                    // also sets T to true. The cases are not in numeric order (2 is 1000 and 3 is
                    // 600), and values 4 to 6 fall to the default 0.
                    posun = reg.KodOmezeni(Id, 2, 0, 1) + reg.KodOmezeni(Id, 2, 1, 1) * 2 + reg.KodOmezeni(Id, 2, 2, 1) * 4;
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Stravné: do 100 zpracovávaných osob"); return 100;
                        case 1: textove = ZString.NaPreklad("Stravné: do 300 zpracovávaných osob"); return 300;
                        case 3: textove = ZString.NaPreklad("Stravné: do 600 zpracovávaných osob"); return 600;
                        case 2: textove = ZString.NaPreklad("Stravné: do 1000 zpracovávaných osob"); return 1000;
                        case 7: textove = ZString.NaPreklad("Stravné: bez omezení počtu osob"); return 99999;
                        default: textove = ZString.NaPreklad("neznámé omezení"); return 0;
                    }

                case 'S':
                    posun = reg.KodOmezeni(Id, 2, 4, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Spořitelna: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Spořitelna: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }
                case 'T':
                    posun = reg.KodOmezeni(Id, 2, 3, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Poštovní poukázky: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Poštovní poukázky: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }
                // Position 4 holds bit 0 for H, K and V, bit 2 for R, bit 3 for A and bit 4 for M.
                case 'M':
                    posun = reg.KodOmezeni(Id, 4, 4, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Školní matrika: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Školní matrika: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                // Position 5 holds bit 0 for D, bit 1 for F and bit 2 for X.
                case 'F':
                    posun = reg.KodOmezeni(Id, 5, 1, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Prodej zboží - bufet: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Prodej zboží - bufet: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                case 'N':
                    // Position 3: bits 0 to 3 give the internet-ordering limit, and bit 4 is Z.
                    // 'E' (14, binary 01110) gives 14, the passive-access case returning -99999,
                    // with Z off. 'U' (28, binary 11100) gives 12, which has no case and returns
                    // 0, with Z on. Values 7 to 13 all fall to the default.
                    posun = reg.KodOmezeni(Id, 3, 0, 1) + reg.KodOmezeni(Id, 3, 1, 1) * 2 + reg.KodOmezeni(Id, 3, 2, 1) * 4 + reg.KodOmezeni(Id, 3, 3, 1) * 8;
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Objednávání internetem: ne"); return 0;
                        case 1: textove = ZString.NaPreklad("Objednávání internetem: do 5 zpracovávaných osob"); return 5;
                        case 2: textove = ZString.NaPreklad("Objednávání internetem: do 50 zpracovávaných osob"); return 50;
                        case 3: textove = ZString.NaPreklad("Objednávání internetem: do 100 zpracovávaných osob"); return 100;
                        case 4: textove = ZString.NaPreklad("Objednávání internetem: do 300 zpracovávaných osob"); return 300;
                        case 5: textove = ZString.NaPreklad("Objednávání internetem: do 600 zpracovávaných osob"); return 600;
                        case 6: textove = ZString.NaPreklad("Objednávání internetem: do 1000 zpracovávaných osob"); return 1000;
                        case 15: textove = ZString.NaPreklad("Objednávání internetem: bez omezení počtu osob"); return 99999;
                        case 14: textove = ZString.NaPreklad("Objednávání internetem: pasivní přístup"); return -99999;
                        default: textove = ZString.NaPreklad("neznámé omezení"); return 0;
                    }


                case 'R':
                    posun = reg.KodOmezeni(Id, 4, 2, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Rozvoz stravy: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Rozvoz stravy: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                case 'X':
                    posun = reg.KodOmezeni(Id, 5, 2, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Úhrada externích služeb: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Úhrada externích služeb: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                // H, K and V read the same bit, so they always return the same answer.
                case 'H':
                case 'K':
                case 'V':
                    posun = reg.KodOmezeni(Id, 4, 0, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Objednávání a Výdej na ID média: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Objednávání a Výdej na ID média: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }
                case 'Z':
                    posun = reg.KodOmezeni(Id, 3, 4, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Burza jídel: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Burza jídel: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                case 'A':
                    posun = reg.KodOmezeni(Id, 4, 3, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Podpora více kont: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Podpora více kont: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                case 'D':
                    posun = reg.KodOmezeni(Id, 5, 0, 1);
                    switch (posun)
                    {
                        case 0: textove = ZString.NaPreklad("Náhradní stravenka: ne"); return false;
                        case 1: textove = ZString.NaPreklad("Náhradní stravenka: ANO"); return true;
                        default: textove = ZString.NaPreklad("???"); return false;
                    }

                // Returns only a caption and does not read the code.
                case '?':
                    StringBuilder retval = new StringBuilder();
                    retval.AppendLine(ZString.NaPreklad("Stravné (NET)"));
                    return retval.ToString();

            }
            // A letter without a case, such as 'B', returns null and leaves textove empty.
            return null;
        }
    }
}
