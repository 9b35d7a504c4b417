/*
 * Checks an application code against a serial number and reads option bits out of it. The code is
 * a sequence of dash-separated groups, looked up by their first character, followed by a final
 * group of four check characters. KontrolaAplikacniho recomputes the four check characters one at
 * a time, using digits of SerCislo, the option groups and the check characters already computed,
 * and compares the result with the stored code. The KodOmezeni overloads build on one another:
 * from the group for a letter, to a character's index in Znaky, to single bits and multi-bit
 * values. SerCislo and Aplikacni must both be set first.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Mivezo.ProvisInstalNet
{
    /// <summary>
    /// Kontrola registračního čísla 
    /// <para/>
    /// Kontrolní znak = zbytek dělení (16-bitového obsahu) kontrolované části číslem 31.
    /// <para/>
    /// Kontrolní znak se bere z pole:
    /// {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F','G','H','I','J','K','L','M','N','P','R','S','T','U','V','W','X','Y','Z'}
    /// vynechávají se znaky O a Q.
    /// </summary>
    public class Registrace : IRegistrace
    {
        #region RegClass
        /// <summary>
        /// (RegClass) znaky pro kontrolní cifry. Neobsahuje znaky O a Q
        /// </summary>
        private string Znaky = "0123456789ABCDEFGHIJKLMNPRSTUVWXYZ";
        #endregion

        #region Member variables

        /// <summary>
        /// Backing field of Aplikacni. Once the format checks pass, KontrolaAplikacniho rewrites
        /// this field step by step and leaves its recomputed code here. That value equals the
        /// original only when the check succeeds.
        /// </summary>
        public string _aplikacni;
        /// <summary>
        /// (RegClass) Seriové číslo PROVIS
        /// </summary>
        public string SerCislo;

        /// <summary>
        /// Aplikační číslo - nemuže být null
        /// </summary>
        public string Aplikacni
        {
            get { return _aplikacni; }
            set { _aplikacni = value; }
        }
        #endregion

        #region Aplikacni

        /// <summary>
        /// (RegClass) Vrátí část omezujícího kódu odpovídající dané aplikaci.
        /// </summary>
        public string KodOmezeni(char aplikace)
        {
            aplikace = char.ToUpper(aplikace);
            // Takes everything before the last dash, which drops the check group. For example,
            // "S1A2-K3-ABCD" gives "S1A2-K3", and the letter 'S' then returns the first group
            // starting with it, "S1A2". Returns null when no group starts with the letter.
            string omezeni = Aplikacni.Substring(0, this.Aplikacni.LastIndexOf('-')).ToUpper();
            string[] optsets = omezeni.Split(new char[] { '-' });
            foreach (string opts in optsets)
            {
                if (opts[0] != aplikace)
                    continue;
                return opts;
            }
            return null;
        }

        /// <summary>
        /// (RegClass) Vrátí int složený z bitů omezení pro dané aplikaci
        /// </summary>
        public int KodOmezeni(char aplikace, int pozice, int bit, int pocet)
        {
            int retval = 0;
            // Collects bits from bit upward into the low end of the result. For example, with a
            // position value of 10 (binary 1010), bit 1 and pocet 3 read bits 1, 2 and 3 as 1, 0,
            // 1, and the method returns 5.
            for (int i = 0; i < pocet; i++)
                retval |= (KodOmezeni(aplikace, pozice, bit + i) << i);
            return retval;
        }

        /// <summary>
        /// (RegClass) Zda je nastaven bit v omezujícím kódu - metoda zjistí hodnotu pro danou aplikaci
        /// </summary>
        public int KodOmezeni(char aplikace, int pozice, int bit)
        {
            int val = KodOmezeni(aplikace, pozice);
            return (val & (1 << bit)) != 0 ? 1 : 0;
        }

        /// <summary>
        /// (RegClass) Vrátí pro pozici v omezujícím kódu daného aplikační modul
        /// </summary>
        public int KodOmezeni(char aplikace, int pozice)
        {
            // A group for the letter must exist, because optset is dereferenced. A position past
            // the end of the group counts as 0, so a short group reads as all options off.
            // Otherwise the value is the character's index in Znaky ('A' gives 10, 'P' gives 24).
            // A character missing from Znaky gives -1, so every bit then tests as set. Position 0
            // is the letter itself.
            string optset = KodOmezeni(aplikace);
            if (pozice >= optset.Length)
                return 0;
            int val = this.Znaky.IndexOf(optset[pozice]);
            return val;
        }

        /// <summary>
        /// (RegClass) Zkontroluje aplikační číslo.
        /// Aplikační číslo smí obsahovat jen povolené znaky a pomlčky,
        /// poslední skupina jsou čtyři kontrolní znaky.
        /// </summary>
        public bool KontrolaAplikacniho()
        {
            if (_aplikacni == null)
                return false;

            string aplikacni = _aplikacni.ToUpper().Trim();
            string aplikacek = _aplikacni;
            string kontrolni;
            string source;
            string kod;
            bool isValid = false; 

            // Only Znaky's letters and digits plus the dash are allowed, checked after
            // upper-casing and trimming, so O and Q are rejected.
            if (System.Text.RegularExpressions.Regex.IsMatch(aplikacni, "[^A-NPR-Z0-9-]"))
                return false;
            if (aplikacni.StartsWith("-"))
                return false;
            if (aplikacni.EndsWith("-"))
                return false;
            if (aplikacni.Contains("--"))
                return false;

            // At least one option group plus the four-character check group is required.
            string[] cislice = aplikacni.Split(new char[] { '-' });
            if (cislice.Length < 2)
                return false;
            if (cislice[cislice.Length - 1].Length != 4)
                return false;

            for (int i = 0; i <= cislice.Length - 1; i++)
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(aplikacni, "^[A-NPR-Z]"))
                    return false;
            }

            try
            {
                if (aplikacni.IndexOf('-') < 0)
                {
                    kod = "0000";
                    aplikacni += "-";
                }
                else
                {
                    kod = aplikacni.Substring(_aplikacni.LastIndexOf('-') + 1);
                    aplikacni = aplikacni.Substring(0, _aplikacni.LastIndexOf('-') + 1);
                }
                if (kod.Length < 4)
                    kod = (kod + "0000").Substring(0, 4);

                // The four check characters are computed in order, and each is written into kod
                // and _aplikacni before the next step. This order matters because steps 2 to 4
                // read the code's own check group through ZjistCislo('K'): step 2 reads check
                // character 1, step 3 reads character 2 and step 4 reads character 3. The incoming
                // check characters therefore act only as placeholders.
                _aplikacni = aplikacni + kod;

                // 1. kontrolní znak
                source = ZjistCislo('S', 2, 0, false);
                // The step 1 source is serial digit 2, then all option characters with dashes
                // removed, then serial digit 0. For example, serial 1234 ("001234") and code
                // "S12-...." give "1" + "S12" + "0" = "1S120".
                source += ZjistCislo('A', 0, 1, false);
                source += ZjistCislo('S', 0, 0, false);

                kontrolni = KontrCislo(source, 'Z');

                kod = kontrolni + kod[1].ToString() + kod[2].ToString() + kod[3].ToString();
                _aplikacni = aplikacni + kod;


                // 2. kontrolní znak
                source = ZjistCislo('S', 3, 0, false);
                source += ZjistCislo('A', 0, 2, false);
                source += ZjistCislo('S', 1, 0, false);
                source += ZjistCislo('K', 0, 0, false);

                kontrolni = KontrCislo(source, 'Z');
                kod = kod[0].ToString() + kontrolni + kod[2].ToString() + kod[3].ToString();
                _aplikacni = aplikacni + kod;


                // 3. kontrolní znak
                source = ZjistCislo('S', 0, 1, false);
                // Passing true reverses the option part before every character is taken, so this
                // step reads it back to front. Step 4 does the same for the serial.
                source += ZjistCislo('A', 0, 1, true);
                source += ZjistCislo('K', 1, 0, false);

                kontrolni = KontrCislo(source, 'Z');
                kod = kod[0].ToString() + kod[1].ToString() + kontrolni + kod[3].ToString();
                _aplikacni = aplikacni + kod;


                // 4. kontrolní znak
                source = ZjistCislo('S', 0, 1, true);
                source += ZjistCislo('A', 0, 1, true);
                source += ZjistCislo('K', 2, 0, false);

                kontrolni = KontrCislo(source, 'Z');
                kod = kod[0].ToString() + kod[1].ToString() + kod[2].ToString() + kontrolni;

                _aplikacni = aplikacni + kod;

                // The recomputed code is compared with the untouched original value. A code given
                // in lower case or with surrounding spaces therefore fails even when its
                // characters are right.
                isValid = _aplikacni == aplikacek;
                return isValid;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// (RegClass) Zjistí z aplikačniho čísla potřebnou hodnotu
        /// </summary>
        public string ZjistCislo(char druh, int pozice, int krok, bool obracene)
        {
            StringBuilder output = new StringBuilder(256);
            string cislo;

            // 'S' is the serial as at least six zero-padded digits (1234 gives "001234", and a
            // non-numeric serial gives ""). 'A' is the option part with dashes removed. 'K' is the
            // check group after the last dash.
            switch (druh)
            {
                case 'S':
                    int vysl;
                    if (int.TryParse(this.SerCislo, out vysl))
                        cislo = string.Format("{0:D6}", int.Parse(SerCislo));
                    else
                        cislo = "";
                    break;
                case 'A':
                    cislo = Aplikacni.Substring(0, this.Aplikacni.LastIndexOf('-'));
                    cislo = cislo.Replace("-", "");
                    break;
                case 'K':
                    cislo = Aplikacni.Substring(this.Aplikacni.LastIndexOf('-') + 1);
                    break;
                default:
                    throw new System.Exception("Neznámý druh čísla");
            }

            cislo = cislo.Trim();

            // Reversing happens before pozice is applied, so "001234" becomes "432100" and
            // positions count from its old end.
            if (obracene)
            {
                for (int i = 0; i < cislo.Length; i++)
                    output.Insert(0, cislo[i]);
                cislo = output.ToString();
                output = new StringBuilder(256);
            }

            // With krok 0, only the single character at pozice is returned, and this throws if
            // pozice is out of range. Otherwise every krok-th character from pozice is returned:
            // pozice 0 with krok 1 gives the whole string.
            if (krok == 0)
            {
                output.Append(cislo[pozice]);
            }
            else
            {
                for (int i = pozice; i < cislo.Length; i += krok)
                    output.Append(cislo[i]);
            }

            return output.ToString();
        }

        /// <summary>
        /// (RegClass) Spočte kontrolní číslici pro dané číslo
        /// </summary>
        /// <param name="src">zdrojové číslo do kalkulace</param>
        /// <param name="typ">typ výstupní hodnoty ('S' číslo, jinak znak)</param>
        protected string KontrCislo(string src, char typ)
        {
            // num is 16-bit and wraps modulo 65536 on overflow in an unchecked context. This is
            // the 16-bit content that the class summary refers to.
            ushort num = 0;
            string vystup;

            for (int i = 0; i < src.Length; i++)
            {
                char c = src[i];

                // Characters outside Znaky, such as lower case letters, count as '0'. A digit
                // multiplies the running total by 10 and a letter by 36, then the character's
                // index is added. For "1S120": 1, then 1*36+26=62, then 621, 6212, 62120.
                if (this.Znaky.IndexOf(c) < 0)
                    c = '0';
                if (c >= '0' && c <= '9')
                    num *= 10;
                else
                    num *= 36;

                num += (ushort)this.Znaky.IndexOf(c);
            }

            if (typ == 'S')
            {
                vystup = string.Format("{0:D5}", num);
            }
            else
            {
                // 62120 % 31 = 27, which is 'T'. Because 31 is smaller than the 34 characters of
                // Znaky, a check character is always one of the first 31 and never X, Y or Z. With
                // typ 'S', the total is returned as five digits instead.
                vystup = this.Znaky.Substring(num % 31, 1);
            }
            return vystup;
        }

        #endregion //Aplikacni
    }
}
