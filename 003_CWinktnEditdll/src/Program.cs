using RalveTor;
using static RalveTor.clsAction;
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
