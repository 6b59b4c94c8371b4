/*
 * Stand-in for the maker's helper library Fendavel.MSystemHlp, which is not to be had: only the
 * member the back end calls, writing each line to standard output.
 */
using System;

namespace Fendavel.MSystemHlp
{
    public static class OutputHelper
    {
        public static void WriteLine(string aMessage)
        {
            Console.WriteLine(aMessage);
        }
    }
}
