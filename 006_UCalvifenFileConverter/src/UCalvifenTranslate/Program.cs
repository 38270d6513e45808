/*
 * Console entry point that runs only a string-splitting demonstration.
 */
using System;

namespace UCalvifenTranslate
{
    class Program
    {
        static void Main(string[] args)
        {
            test();
        }

        static void test()
        {
            // Repeated spaces yield empty entries, so the printed output is abddefghiklm.
            var wd = "abd def  ghi   klm.".Split(' ');

            foreach (string i in wd)
            {
                Console.Write(i);
            }
        }
    }
}
