using System.CodeDom.Compiler;
using System.Linq;

using RalveTor;

namespace CBrlPrinter
{
  // EsaBase의 Factory Class
  public static class CEsaPaperForBrlPrinter 
  {
    /// <summary>
    /// Keep the default paper first.
    /// </summary>
    static CEsaPaper_Base[] Papers = new CEsaPaper_Base[]
    {new CEsaPaper_Esa721(), new CEsaPaper_Esa300c(), new CEsaPaper_Esa300(), new CEsaPaper_Esa300x2(),  new CEsaPaper_Esa300x2a(), new CEsaPaper_Esa919(), new CEsaPaper_Esa2000l(), new CEsaPaper_Ten100() };
    
    /// <summary>
    /// The first paper whose IsMyPrinter accepts bp wins, so array order settles overlaps; with no
    /// match the first entry is returned instead of null.
    /// </summary>
    public static CEsaPaper_Base GetPaperForPrinter(brlprinter bp) { return Papers.FirstOrDefault(c => c.IsMyPrinter(bp)) ?? Papers.First(); }
  }

  public class ExtendedBrlPrintCommand 
  {
    public int StartPnt = 0;        //< 인쇄하기 시작할 행
    public int Count = 0;           //< 인쇄할 행의 개수
    public Type_Print Typ = Type_Print.None;  //< 인쇄 종류
    public char CellChr = 'L';      //< 인쇄할 기호 'L' , '_'
    public int EndPnt = 32;         //< 인쇄하기 마칠 행
    public int CellPnt = 1;         //< 인쇄할 행의 열번째 칸부터
    public string LineStr = string.Empty;
  }

  public class CMakePrintList
  {
    
  }

}  // name space end
