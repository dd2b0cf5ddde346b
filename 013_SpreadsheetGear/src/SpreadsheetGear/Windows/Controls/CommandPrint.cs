/*
 * Carries out a print or print-preview command in WPF for either a sheet with a PrintWhat choice
 * or a collection of printables. Preview builds the document with the ticket of a fresh
 * PrintDialog and shows it in a PrintPreviewWindow, whose Configure callback re-enters
 * ExecutePrint with the dialog forced on. ExecutePrint may first obtain a PrintDialog, then prints
 * with that dialog's queue and ticket, or with the document's defaults when there is no dialog.
 */
using System;
using System.Windows;
using System.Windows.Xps.Serialization;
using System.Security;
using System.Windows.Controls;
using System.Printing;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;
using SpreadsheetGear.Windows.Printing;
using System.Collections.Generic;

namespace SpreadsheetGear.Windows.Controls
{
	public class CommandPrint : SpreadsheetGear.Commands.CommandPrint
	{
		public CommandPrint(ISheet sheet, PrintWhat printWhat, bool printPreview, bool showPrintDialog) : base(sheet, printWhat, printPreview, showPrintDialog)
		{
		}

		public CommandPrint(System.Collections.Generic.ICollection<IPrintable> printables, bool printPreview, bool showPrintDialog) : base(printables, printPreview, showPrintDialog)
		{
		}

		[SecuritySafeCritical]
		protected override bool Execute()
		{
			if (this.IsPrintPreview)
				this.ExecutePrintPreview();
			else
				this.ExecutePrint();
			// Success is reported in both branches, even when the user cancels the print dialog.
			return true;
		}

		[SecuritySafeCritical]
		private void ExecutePrintPreview()
		{
			PrintDialog printDialog = new PrintDialog();
			PrintQueue printQueue = printDialog.PrintQueue;
			PrintTicket printTicket = printDialog.PrintTicket;

			// Create the print document.
			WorkbookPrintDocument printDocument;
			// A non-null Printables collection takes precedence over Sheet and PrintWhat, and both
			// print paths below make the same choice.
			if (this.Printables != null)
				printDocument = new WorkbookPrintDocument(this.Printables, printTicket);
			else
				printDocument = new WorkbookPrintDocument(this.Sheet, this.PrintWhat, printTicket);

			// Create and show the preview dialog.
			PrintPreviewWindow printPreview = new PrintPreviewWindow(printDocument);
			printPreview.Configure = delegate(object s, EventArgs e)
			{
				this.ExecutePrint(true);
			};
			printPreview.ShowDialog();
		}

		[SecuritySafeCritical]
		private void ExecutePrint(bool showPrintDialog = false)
		{
			bool print = true;
			PrintDialog printDialog = null;
			
			if (this.IsShowPrintDialog || showPrintDialog)
			{
				// Modal dialogs are shown with any active workbook set lock unwound.
				int unlockCount = WorkbookSet.UnwindLock();
				try
				{
					// When hosted in an ElementHost or when integration is used, the print dialog
					// comes from PrintDialogFactoryMethodHandler if one has been set.
					WorkbookView wbv = this.WorkbookView as WorkbookView;
					// When a factory is set and the view sits in an ElementHost or integration is
					// on, no dialog is shown here: a null result cancels the print, and any other
					// dialog is used as returned.
					if (((wbv != null && wbv.OwnerElementHost != null) || UseIntegration) && PrintDialogFactoryMethodHandler != null)
					{
						printDialog = PrintDialogFactoryMethodHandler();
						if (printDialog != null)
							print = true;
						else
							print = false;
					}
					else
					{
						printDialog = new PrintDialog();
						bool newPrint = printDialog.ShowDialog() == true;
						print = newPrint;
					}
				}
				finally
				{
					WorkbookSet.RewindLock(unlockCount);
				}
			}

			// If the print was cancelled print will be false
			if (print)
			{
				WorkbookPrintDocument printDocument;
				// Without a dialog the document is built without a ticket and printed with its
				// defaults; with one, the dialog's ticket shapes the document and its queue and
				// ticket are used to print.
				if (printDialog == null)
				{
					if (this.Printables != null)
						printDocument = new WorkbookPrintDocument(this.Printables);
					else
						printDocument = new WorkbookPrintDocument(this.Sheet, this.PrintWhat);
					printDocument.Print();
				}
				else
				{
					if (this.Printables != null)
						printDocument = new WorkbookPrintDocument(this.Printables, printDialog.PrintTicket);
					else
						printDocument = new WorkbookPrintDocument(this.Sheet, this.PrintWhat, printDialog.PrintTicket);
					printDocument.Print(printDialog.PrintQueue, printDialog.PrintTicket);
				}
			}
		}
		/// <summary>
		/// Static, so one factory serves every CommandPrint; it is read only in the hosted or
		/// integration case.
		/// </summary>
		internal static Func<PrintDialog> PrintDialogFactoryMethodHandler;
	}
}
