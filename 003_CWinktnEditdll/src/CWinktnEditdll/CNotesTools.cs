/*
 * Routes note-insertion and note-moving requests to one of four note handlers picked by name,
 * falling back to the first handler when none claims the name.
 */
using RalveTor;
using System.Linq;

// 注釈ツール
namespace CWinktnEditdll
{
    internal class CNotesTools
    {
        private CNotesTools_base[] Factory = { new CNotesToolsAuto(), new CNotesToolsAutoAfterWord(),
                                                new CNotesToolsOldAuto(), new CNotesToolsJapanese() };

        internal bool InsertNoteList(string name, CBook cbk, CCalvifenPram cpr, bool pl = true)
        {
            // Array order decides which handler wins when several match, and CNotesToolsAuto
            // doubles as the default.
            var my = Factory.FirstOrDefault(c => c.IsMyName(name)) ?? Factory.First();
            return my.InsertNoteList(cbk, cpr, pl);
        }

        internal bool MoveNotesToBelowInPage(string name, CBook cbk, CCalvifenPram cpr)
        {
            var my = Factory.FirstOrDefault(c => c.IsMyName(name)) ?? Factory.First();
            return my.MoveNotesToBelowInPage(cbk, cpr);
        }
    }
}
