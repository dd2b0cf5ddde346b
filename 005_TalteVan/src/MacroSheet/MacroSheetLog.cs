/*
 * Sends log output to a rich text box on one of the add-in's forms through NLog.
 * InitializeRichTextBoxLogger builds the target and installs it as the whole logging
 * configuration; WriteLogMessage then expands the log panel of whichever form is open and writes
 * the message with an optional row prefix.
 */
using System.Drawing;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System;
using System.Linq;
using System.Windows.Forms;
using TalteVan.Forms;
using Application = System.Windows.Forms.Application;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheetLog
    {
        /// <summary>
        /// One logger named after this class, created once in the static constructor and shared by
        /// every call.
        /// </summary>
        private static readonly Logger Log;

        public MacroSheetLog()
        { }

        static MacroSheetLog()
        {
            Log = NLog.LogManager.GetCurrentClassLogger();
        }

        internal static void InitializeRichTextBoxLogger(string targetName = "AdminRichTextBox", string formName = "ExcelAdmin", string controlName = "rtbLog")
        {
            var richTextBox = new RichTextBoxTarget();
            richTextBox.Name = targetName;
            richTextBox.FormName = formName;
            richTextBox.ControlName = controlName;
            richTextBox.AutoScroll = true;
            richTextBox.MaxLines = 300;
                        
            // Remove the default coloring rules
            richTextBox.UseDefaultRowColoringRules = false;

            richTextBox.RowColoringRules.Add(
                new RichTextBoxRowColoringRule("level == LogLevel.Debug", "Gray", "White", FontStyle.Italic));
            richTextBox.RowColoringRules.Add(
                new RichTextBoxRowColoringRule("level == LogLevel.Info", "Blue", "White", FontStyle.Regular));
            richTextBox.RowColoringRules.Add(
                new RichTextBoxRowColoringRule("level == LogLevel.Warn", "Orange", "White", FontStyle.Regular));
            richTextBox.RowColoringRules.Add(
                new RichTextBoxRowColoringRule("level == LogLevel.Error", "Red", "White", FontStyle.Regular));
            richTextBox.RowColoringRules.Add(
                new RichTextBoxRowColoringRule("level == LogLevel.Fatal", "DarkRed", "White", FontStyle.Regular));

            // Timestamps are written in UTC, and the message starts on its own line after the
            // level.
            richTextBox.Layout = new SimpleLayout("${date:format=dd.MM.yyyy HH\\:mm\\:ss:useUTC=true} ${level}: ${newline} ${message} ${exception:format=ToString}");
                
            // Replaces any previous NLog configuration with this single target behind an
            // asynchronous wrapper, and sets Info as the minimum level that is logged.
            SimpleConfigurator.ConfigureForTargetLogging(
                new AsyncTargetWrapper(richTextBox), LogLevel.Info);
        }

        internal static void WriteLogMessage(string message, LogLevel logLevel, ushort rowNumber = 0, Exception ex = null)
        {
            var adminForm = Application.OpenForms.OfType<ExcelAdmin>().FirstOrDefault();
            var userForm = Application.OpenForms.OfType<ExcelUser>().FirstOrDefault();

            // The admin form takes precedence when both are open, and only the first open form of
            // each type is considered.
            if (adminForm != null)
            {
                adminForm.CollapseLogControl(false);
            }
            else if (userForm != null)
            {
                userForm.CollapseLogControl(false);
            }

            var rowString = string.Empty;

            // Zero means no row; any other value adds a localized row line, so row 12 gives
            // Text_Row formatted with 12 followed by a newline.
            if (rowNumber > 0)
            {
                rowString = string.Format(My.Resources.Languages.Language.Text_Row, rowNumber.ToString()) +
                            System.Environment.NewLine;
            }

            // Without an exception the text gets a leading dash and a trailing newline; with one,
            // the exception is handed to NLog so the layout's exception part can print it.
            if (ex == null)
            {
                Log.Log(logLevel, "- " + rowString + message + System.Environment.NewLine);
            }
            else
            {
                Log.Log(logLevel, rowString + message, ex);
            }
        }
    }
}
