/*
 * Uses a spreadsheet shape's text as a checkbox, where any non-empty text counts as checked. The
 * constructor sets the font, takes the first character of existing text as the mark, and falls
 * back to a fixed character when the text is empty. With no value given, the shape keeps its
 * current state.
 */
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace Sysatro.Dorvoza.PluLib {
    public class ShapeCheckBox {
        IShape checkBox;
        string check;
        public ShapeCheckBox(IShape checkBox, bool? value = null) {
            this.checkBox = checkBox;
            checkBox.TextFrame.Characters.Font.Name = "Wingdings";
            checkBox.TextFrame.Characters.Font.Size = 9;
            if (checkBox.TextFrame.Characters.Text!="") {
                this.check = checkBox.TextFrame.Characters.Text[0].ToString();
                if (value == null)
                    value = true;
            }
            else {
                this.check = 'ü'.ToString();
                if (value == null)
                    value = false;
            }
            // The value is never null by this point, so Checked is always written, which also
            // trims existing text to its first character.
            if (value != null)
                Checked = value.Value;
        }
        public bool Checked {
            get { return checkBox.TextFrame.Characters.Text != ""; }
            set { checkBox.TextFrame.Characters.Text = (value ? check : ""); }
        }
        public bool Visible {
            get { return checkBox.Visible; }
            set { checkBox.Visible = value; }
        }
        public IRange Cell {
            get { return checkBox.TopLeftCell; }
        }
    }
}
