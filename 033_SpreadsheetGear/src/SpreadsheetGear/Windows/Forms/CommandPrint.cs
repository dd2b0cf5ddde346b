// Moved out of SpreadsheetGear.Windows.Forms.cs: the Windows Forms print command, which rests on
// the engine's printing (WorkbookPrintDocument) absent from the commit. Left out of the build.
namespace SpreadsheetGear.Windows.Forms {
using System;
using System.Drawing;
using Generic = System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;

public class CommandPrint : SpreadsheetGear.Commands.CommandPrint {
	 public CommandPrint(ISheet sheet, SpreadsheetGear.Printing.PrintWhat printWhat, bool printPreview, bool showPrintDialog) : base(sheet, printWhat, printPreview, showPrintDialog) { }
	 public CommandPrint(Generic.ICollection<IPrintable> printables, bool printPreview, bool showPrintDialog) : base(printables, printPreview, showPrintDialog) { }

	 /// <summary>
   /// Protected overridable which returns a PrintDocument.  This is used by
   /// the default Execute implementation to call Print.  This is a response to
   /// an end user feature request.  This greatly expands the reasons why a
   /// derived class may want to override Execute and then call the derived
   /// class version of CreatePrintDocument which returns their PrintDocument.
	 /// </summary>
	 protected virtual PrintDocument CreatePrintDocument(ISheet sheet, SpreadsheetGear.Printing.PrintWhat printWhat) {
		return new SpreadsheetGear.Drawing.Printing.WorkbookPrintDocument(sheet, printWhat);
	 }
	 /// <summary>
	 /// The collection overload is used when Printables is non-null, and the sheet overload
	 /// otherwise. Override both if every print path should use a custom document.
	 /// </summary>
	 protected virtual PrintDocument CreatePrintDocument(Generic.ICollection<IPrintable> printables) {
		return new SpreadsheetGear.Drawing.Printing.WorkbookPrintDocument(printables);
	 }

	 /// <summary>
	 /// Overrides SpreadsheetGear.Commands.CommandPrint to
	 /// actually perform the operation.
	 /// </summary>
	 protected override bool Execute() {
		 PrintDocument printDocument;
		 // Printables wins over Sheet and PrintWhat whenever it is non-null. The collection
		 // constructor sets it, and the sheet constructor is expected to leave it null.
		 if (Printables != null)
			 printDocument = CreatePrintDocument(Printables);
		 else
			 printDocument = CreatePrintDocument(Sheet, PrintWhat);

		 // The document is disposed on every path: after the preview closes, after the dialog is
		 // dismissed, or after a direct print. An override of CreatePrintDocument must therefore
		 // return a new instance that no other code keeps using.
		 using (printDocument) {
			 // Preview takes precedence. When both IsPrintPreview and IsShowPrintDialog are set,
			 // only the preview is shown and the print dialog never opens.
			 if (IsPrintPreview) {
				 using (PrintPreviewDialog printPreviewDialog = new WorkbookPrintPreviewDialog()) {
					 printPreviewDialog.Document = printDocument;
					 printPreviewDialog.ShowDialog();
				 }
			 } else if (IsShowPrintDialog) {
				 using (PrintDialog printDialog = new PrintDialog()) {
					 printDialog.Document = printDocument;
					 // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so this tests
					 // the bitness of the running process rather than of the OS. A 32-bit process
					 // on a 64-bit OS keeps the default UseEXDialog value.
					 if (IntPtr.Size > 4)
						printDialog.UseEXDialog = true; // Must be true for 64 bit OS.
					 // Print runs only on OK. Cancelling the dialog prints nothing, but Execute
					 // still reports success.
					 if (printDialog.ShowDialog() == DialogResult.OK)
						 printDocument.Print();
				 }
			 } else
				 printDocument.Print();
		 }

		 // This is true whether or not anything was printed, including when the preview or dialog
		 // was closed without printing.
		 return true;
	 }
}

} // Namespace.
