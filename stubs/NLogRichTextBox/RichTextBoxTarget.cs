// Stand-in for NLog's rich-text-box target (NLog.Targets.RichTextBoxTarget): writes each log
// event, coloured by the first matching row rule, into the RichTextBox named ControlName on the
// open form named FormName. NLog's own layouts and conditions do the formatting and matching.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NLog.Conditions;

namespace NLog.Targets
{
    public class RichTextBoxRowColoringRule
    {
        public RichTextBoxRowColoringRule(string condition, string fontColor, string backColor, FontStyle style)
        {
            Condition = ConditionParser.ParseExpression(condition);
            FontColor = fontColor;
            BackgroundColor = backColor;
            Style = style;
        }

        public ConditionExpression Condition { get; }
        public string FontColor { get; }
        public string BackgroundColor { get; }
        public FontStyle Style { get; }
    }

    [Target("RichTextBox")]
    public class RichTextBoxTarget : TargetWithLayout
    {
        public string FormName { get; set; }
        public string ControlName { get; set; }
        public bool AutoScroll { get; set; }
        public int MaxLines { get; set; }
        /// <summary>
        /// Nothing reads this flag. In NLog, when it is true and no rules are given, built-in
        /// colours are applied by level. In this stub, such lines stay uncoloured.
        /// </summary>
        public bool UseDefaultRowColoringRules { get; set; } = true;
        public IList<RichTextBoxRowColoringRule> RowColoringRules { get; } = new List<RichTextBoxRowColoringRule>();

        protected override void Write(LogEventInfo logEvent)
        {
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == FormName);
            var box = form?.Controls.Find(ControlName, true).OfType<RichTextBox>().FirstOrDefault();
            if (box == null || box.IsDisposed) return;
            var text = Layout.Render(logEvent);
            var rule = RowColoringRules.FirstOrDefault(r => true.Equals(r.Condition.Evaluate(logEvent)));
            Action append = () => Append(box, text, rule);
            if (box.InvokeRequired) box.BeginInvoke(append);
            else append();
        }

        private void Append(RichTextBox box, string text, RichTextBoxRowColoringRule rule)
        {
            if (box.IsDisposed) return;
            box.SelectionStart = box.TextLength;
            box.SelectionLength = 0;
            if (rule != null)
            {
                box.SelectionColor = Color.FromName(rule.FontColor);
                box.SelectionBackColor = Color.FromName(rule.BackgroundColor);
                box.SelectionFont = new Font(box.Font, rule.Style);
            }
            box.AppendText(text + Environment.NewLine);
            if (MaxLines > 0 && box.Lines.Length > MaxLines)
                box.Lines = box.Lines.Skip(box.Lines.Length - MaxLines).ToArray();
            if (AutoScroll)
            {
                box.SelectionStart = box.TextLength;
                box.ScrollToCaret();
            }
        }
    }
}
