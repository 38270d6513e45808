/*
 * Builds one predefined line, chosen by casting cxn to BrlSystemLines, and writes it across the
 * cursor row from LM for RM - LM columns. Rows above AutoPage and cursor columns outside the
 * margins leave the page unchanged. A cxn matching no case leaves the list empty before the write.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_CallSystemLine : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.CallSystemLine);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage) { return cpg; }
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            List<char> cl = new List<char>();
            int rm_lm = cpr.RM - cpr.LM;
            switch ((BrlSystemLines)cxn)
            {
                case BrlSystemLines.NoteLine:
                    // The five-character tag sits near the centre. Width 32 gives 13 '3's, " @N3
                    // ", then 32 - 13 - 5 = 14 '3's, so an odd surplus goes to the right side.
                    cl.AddRange(Enumerable.Repeat('3', (rm_lm - 5) / 2));
                    cl.AddRange(" @N3 ");
                    cl.AddRange(Enumerable.Repeat('3', rm_lm - (rm_lm - 5) / 2 - 5));
                    break;
                case BrlSystemLines.OpenFrame:
                    cl.Add('6');
                    // A frame line is an opening character, width - 2 fill characters and a
                    // closing character, filling the width exactly.
                    cl.AddRange(Enumerable.Repeat('3', rm_lm - 2));
                    cl.Add('4'); break;
                case BrlSystemLines.CloseFrame:
                    cl.Add('H');
                    cl.AddRange(Enumerable.Repeat('3', rm_lm - 2));
                    cl.Add('J'); break;
                case BrlSystemLines.CenterLine:
                    // Six blanks on each side; a width of 32 leaves 20 '3's in the middle.
                    cl.AddRange(Enumerable.Repeat(' ', 6));
                    cl.AddRange(Enumerable.Repeat('3', rm_lm - 12));
                    cl.AddRange(Enumerable.Repeat(' ', 6));
                    break;
                case BrlSystemLines.EndLine:
                    cl.AddRange(Enumerable.Repeat('3', rm_lm));
                    break;
                case BrlSystemLines.DoubleEndLine:
                    cl.AddRange(Enumerable.Repeat('7', rm_lm));
                    break;
                case BrlSystemLines.Kota_Line:
                    // Two-character pairs are repeated width / 2 times, so an odd width yields a
                    // line one character short.
                    foreach (var item in Enumerable.Range(0, rm_lm / 2))
                    { cl.AddRange("[O"); }
                    break;
                case BrlSystemLines.TakoLine:
                    foreach (var item in Enumerable.Range(0, rm_lm / 2))
                    { cl.AddRange("O["); }
                    break;
                case BrlSystemLines.Me_Line:
                    cl.AddRange(Enumerable.Repeat('=', rm_lm));
                    break;
            }
            cpg.SetLineString(cpr.CurLn, new string(cl.ToArray()), cpr.LM, cpr.RM - cpr.LM);
            return cpg;
        }
    }
}
