/*
 * Declares an entry point whose Main takes arguments but runs nothing.
 */
using RalveTor;
using UCalvifenTranslate;
namespace CWinktnEditdll
{
    internal class Program
    {
        static void Main(string[] args)
        {
        }
    }
}
