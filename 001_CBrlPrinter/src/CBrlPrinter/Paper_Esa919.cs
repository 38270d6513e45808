/*
 * Esa919 paper: builds print lines with the single-sided or the double-sided line builder,
 * whichever accepts the current print style and page 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CEsaPaper_Esa919 : CEsaPaper_Base
    {
        public override brlprinter Device { get { return brlprinter.esa919; } }
        public override bool IsMyPrinter(brlprinter brlp)
        {
            if (this.Device != brlp) return false;
            return true;
        }
        public override string BrlPrinterName { get { return Device.ToString(); } }

        #region <========= Printable Object  ========>
        private readonly CMakePrintList_Base[] Factory = {
            new CMakePrintListEsa919_SingleSided(),  // 片面
            new CMakePrintListEsa919_DoubleSided()  // 両面
        };
        #endregion
        // 印刷手続き GetPrintLines
        public override List<PrintLine> GetPrintLines()
        {
            // 印刷スタイルに合うものを選択する
            var printer = Factory.FirstOrDefault(d => d.IsMyName(PrintStyle, cpg1));
            // When neither builder accepts, the single-sided builder at index 0 is used.
            if (printer != null) return printer.GetBrlLinesListForPrint(cpg1, cpg2, 21);
            // 該当しないときは、Factoryの先頭で作る
            return Factory[0].GetBrlLinesListForPrint(cpg1, cpg2, 21);
        }
    }
}
