/*
 * Holds a rectangular canvas window measured in grid cells, with constructors and Copy and Clone
 * that move all four fields together.
 */
namespace RalveTor
{
    public class CPaperWindow
    {
        // Cell 用于设置画布网格的单元格尺寸单位
        private const int cell = 80;
        public int Cell
        {
            get
            {
                // The value is a constant, so every instance reports the same cell size of 80.
                return CPaperWindow.cell;
            }
        }


        public int Left { get; set; } // 画布区域的起始X坐标（以n=80为单位）
        public int Width { get; set; } // 用n=80为单位
        public int Top { get; set; } // Y坐标   右下方是坐标平面的正方向
        public int Height { get; set; } // 用n=80为单位

        public CPaperWindow()
        { // 定义了默认初始值（默认值指定）
            Left = 0;
            // A default window of 32 by 22 cells spans 2560 by 1760 units.
            Width = 32;
            Top = 0;
            Height = 22;
        }

        public CPaperWindow(CPaperWindow cpw)
        {
            // A null cpw throws NullReferenceException here, as it does in Copy.
            Left = cpw.Left;
            Width = cpw.Width;
            Top = cpw.Top;
            Height = cpw.Height;
        }

        public CPaperWindow(int left, int width, int top, int height)
        { // 传入指定的window值
            Left = left;
            Width = width;
            Top = top;
            Height = height;
        }

        public CPaperWindow(int width, int hight)
        {
            // Only the size is given, so the window is anchored at the origin.
            Left = 0;
            Width = width;
            Top = 0;
            Height = hight;
        }

        public void Copy(CPaperWindow cpw)
        {
            Left = cpw.Left;
            Width = cpw.Width;
            Top = cpw.Top;
            Height = cpw.Height;
        }

        public CPaperWindow Clone()
        {
            // The result is a separate object, so later changes to it leave this window unchanged.
            return new CPaperWindow(Left, Width, Top, Height);
        }
    }
}
