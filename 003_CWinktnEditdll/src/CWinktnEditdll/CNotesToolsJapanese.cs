/*
 * Supplies the Japanese settings to the note tools base: note-sign patterns, an empty note head, a
 * " 33" tail, no leading spaces, and note signs returned unchanged.
 */
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    internal class CNotesToolsJapanese : CNotesTools_base
    {
        internal override string MyName { get => "japanese"; }

        protected override Regex RgxNoteSign { get => new Regex(@";#[A-J]{1,3}2"); }

        protected override Regex RgxNoteSignForDictionary { get => new Regex(@"^;(#[A-J]{1,3}){0,1}2"); }

        protected override string HeadOfNote { get => ""; }

        protected override string TailOfNote { get => " 33"; }

        protected override string TopSpacesInLine { get => ""; }

        protected override string GetNoteSign(string ns)
        {
            return ns;
        }
    }
}
