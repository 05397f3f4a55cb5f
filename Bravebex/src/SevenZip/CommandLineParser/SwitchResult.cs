/*
 * Holds the result of parsing one command-line switch: whether it was present, a trailing minus,
 * following strings and a character index.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
    public class SwitchResult
    {
        public bool ThereIs;
        public bool WithMinus;
        public ArrayList PostStrings = new ArrayList();
        public int PostCharIndex;

        public SwitchResult()
        {
            ThereIs = false;
        }
    };
}
