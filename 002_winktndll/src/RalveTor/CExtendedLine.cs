/*
 * Holds one line of text in two forms, a string and a char list, along with CR, LF, step and
 * line-mode settings. Setting either Line or LLine rebuilds the other form, so the two stay equal.
 */
using System.Collections.Generic;
using System.Linq;

// 拡張ドット用

namespace RalveTor {
    public class CExtendedLine {
        string line;
        public bool Cr = false, Lf = false;
        public int Step = 33;
        public CLineMode LineMode = CLineMode.LimeNormalLine;
        /// <summary>
        /// LLine returns this same list, so edits made through it do not change the string until
        /// LLine is set again.
        /// </summary>
        List<char> lline = new List<char>();

        public CExtendedLine() {}

        public CExtendedLine(int cl) {
            Line = new string(' ', cl);
            MakeListFromString();
        }

        private List<char> MakeListFromString() {
            lline.Clear();
            if (line == null){
                return lline;
            }
            lline.AddRange(line);
            return lline;
        }
        private string MakeStringFromList() {
            if (lline == null) {
                return line = "";
            }
            return line = new string(lline.ToArray());
        }
        public string Line {
            get { return line; }
            set { line = value; MakeListFromString(); }
        }
        public List<char> LLine {
            get { return lline; }
            set { lline.Clear(); lline.AddRange(value); MakeStringFromList(); }
        }

        /// <summary>
        /// Copies through the Line setter, so this object builds its own list instead of sharing
        /// the source's.
        /// </summary>
        public bool Copy(CExtendedLine es) {
            this.Line = es.Line;
            this.Cr = es.Cr;
            this.Lf = es.Lf;
            this.Step = es.Step;
            this.LineMode = es.LineMode;
            return true;
        }

        public CExtendedLine Clone() {
            CExtendedLine el = new CExtendedLine();
            el.Copy(this);
            return el;
        }

        /// <summary>
        /// True for null, empty or all-whitespace text.
        /// </summary>
        public bool IsNullOrSpaces() {
            return string.IsNullOrWhiteSpace(line);
        }
    }
}
