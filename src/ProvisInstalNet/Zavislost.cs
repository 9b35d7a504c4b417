/*
 * Holds one application name with a version range and tests a version against it. Parse and Format
 * share a space-separated form such as "ABC 5 7". A missing upper bound becomes -1, and Format
 * leaves it out again.
 */
using System;
using System.Collections.Generic;

namespace Mivezo.ProvisInstalNet
{
    public class Zavislost
    {
        public string Aplikace;
        public int Od;
        public int Do;

        public string Format()
        {
            string txt = string.Format("{0} {1}", Aplikace, Od);
            if (Do >= 0)
                txt += string.Format(" {0}", Do);
            return txt;
        }

        public void Parse(List<string> args)
        {
            Aplikace = args[0].ToUpper();
            Od = int.Parse(args[1]);
            Do = -1;
            if (args.Count >= 3)
                Do = int.Parse(args[2]);
        }

        public void Parse(string[] args)
        {
            Aplikace = args[0].ToUpper();
            Od = int.Parse(args[1]);
            Do = -1;
            if (args.Length >= 3)
                Do = int.Parse(args[2]);
        }

        /// <summary>
        /// Both bounds are inclusive: with Od 5 and Do 7, versions 5 and 7 pass and 8 fails. A Do
        /// of -1 accepts every version from Od upward.
        /// </summary>
        public bool Splnena(int verze)
        {
            if (verze < Od)
                return false;
            if (Do == -1)
                return true;
            return verze <= Do;
        }

    }
}
