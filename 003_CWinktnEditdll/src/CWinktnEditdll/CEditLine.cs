/*
 * Hands one typed character to the first handler in a fixed table that accepts the active edit
 * mode and character; that handler returns the page, or the page passed in comes back unchanged
 * when no handler matches.
 */
using System.Linq;
using System.Windows;
using RalveTor;


namespace CWinktnEditdll
{
    public class CEditLine
    {
        /// <summary>
        /// Order matters, because the first handler whose IsMyName accepts the mode and character
        /// wins.
        /// </summary>
        private CEditBrlLine_Base[] Factory = new CEditBrlLine_Base[]
        {
            new CEditBrlLineInsertWordWrapWrite(),  // 挿入
            new CEditBrlLineInsertWordWrapWrite_Back(),
            new CEditBrlLineInsertWordWrapWrite_Enter(),

            new CEditBrlLineOverWriteInLine(),  // 上書き
            new CEditBrlLineOverWriteInLine_Back(),
            new CEditBrlLineOverWriteInLine_Enter(),

            new CEditBrlLineInsertWriteInLine(),  // 挿入
            new CEditBrlLineInsertWriteInLine_Back(),
            new CEditBrlLineInsertWriteInLine_Enter(),

            new CEditBrlLineOverWordWrapWrite(),  // 行上書
            new CEditBrlLineOverWordWrapWrite_Back(),
            new CEditBrlLineOverWordWrapWrite_Enter(),
            
        };

        // 1文字書き込む
        public CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            // Reset before dispatch so the chosen handler starts from a typed-character state and
            // a zero result.
            cpr.IChar = 'p';   // 文字入力後 文字と処理の組み合わせ  p: 打ち込んだ文字 f: 機能文字 c:修飾文字
            cpr.IResult = 0;

            // Lines before AutoPage use Autopage_EditMode and later lines use EditMode; for
            // example, CurLn 2 with AutoPage 5 selects Autopage_EditMode.
            return (Factory.FirstOrDefault(c => c.IsMyName(cpr.CurLn < cpr.AutoPage ? cpr.Autopage_EditMode : cpr.EditMode, cx)))
                ?.EditChar(cbk, edpg, cpr, cx, sw) ?? edpg;
        }
    }
}
