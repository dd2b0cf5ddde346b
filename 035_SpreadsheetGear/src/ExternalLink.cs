/*
 * Handles links from one workbook to other workbooks or link sources, plus two small evaluation
 * helpers. Each ExternalLink targets either a LinkSource, which is written back as a ddeLink or
 * oleLink, or a workbook known by name and possibly also open. It keeps one DefinedName per sheet
 * of that workbook, and each entry's Index equals its array position. ExternalLinkCodec is the
 * collection: it builds a candidate with ᜐ(), configures it, passes it to ᜄ() and keeps the link
 * that call returns. Sheet insert, move and remove events go to every link, and only links whose
 * sourceWorkbook is that workbook change.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear.IO.Packaging;

internal partial class Calc
{
	internal partial class DivisionFunction : ValueWriter
	{
		/// <summary>
		/// Returns 0 when args.gve() is true, when the quotient maps to 0, when the product is
		/// infinite or NaN, or when it is below the smallest normal double. Otherwise it returns
		/// ᜀ(number / multiple) times the absolute multiple. For example, number 7 and multiple -2
		/// divide as 3.5, and if ᜀ gives 4 the result is 8.
		/// </summary>
		private double RoundToMultiple(ref EvalContext.EvalArgs args, double number, double multiple)
		{
			if (!args.gve())
			{
				// Only the magnitude of multiple is used, so -2 and 2 give the same result.
				multiple = Math.Abs(multiple);
				double result = Statistics.NumberMath.ᜀ(number / multiple);
				if (result != 0d)
				{
					result *= multiple;
					double magnitude = Math.Abs(result);
					// This test is false for both infinity and NaN, so an overflowing product
					// falls through to 0 instead of leaking out.
					if (magnitude <= double.MaxValue)
					{
						// 2.2250738585072014e-308 is the smallest positive normal double, so
						// subnormal products are flushed to 0.
						if (magnitude >= 2.2250738585072014e-308)
							return result;
						return 0d;
					}
				}
			}
			return 0d;
		}
	}

	/// <summary>
	/// Operand whose evaluation entry points all write ValueError.Name to the result sink, whatever
	/// the arguments are.
	/// </summary>
	internal class NameErrorOperand : ValueWriter
	{
		internal NameErrorOperand(EvalContext context, FormulaEvaluator.NodeKind kind, EvalResult[] arguments, EvalResult parent)
			: base(context, kind, FunctionFlags.ᜋ, arguments, parent)
		{
		}

		internal override void __n22961783c688a3947d7f4bb9(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			((IResultSink)result).ᜁ(ref args, SpreadsheetGear.ValueError.Name);
		}

		/// <summary>
		/// Delegates so that both read entry points produce the same error.
		/// </summary>
		internal override void __n425ca45b935a07a89990d32f(ref EvalContext.EvalArgs args, ReadOptions result)
		{
			__n22961783c688a3947d7f4bb9(ref args, result);
		}

		internal override void ខ(ref EvalContext.EvalArgs args, int index, IResultSink sink)
		{
			sink.ᜁ(ref args, SpreadsheetGear.ValueError.Name);
		}

		internal override void ជ(ref EvalContext.EvalArgs args)
		{
			args.gvp();
			args.gvu();
			((IResultSink)args.ᜍ()).ᜁ(ref args, SpreadsheetGear.ValueError.Name);
		}

		/// <summary>
		/// Ignores functionId and returns the same flag pair for every id.
		/// </summary>
		internal static FunctionFlags SelectFlags(int functionId)
		{
			return FunctionFlags.ᜇ | FunctionFlags.ᜋ;
		}

		internal override void __n9051f1935463e9de8c2722fb(EvalContext context)
		{
			this.ᜀ(context, SelectFlags(__na5a8ac1104f512852eb6b085()), fqn);
		}

		internal override void __nb513d086a8a5d0b440a8e44d(ref EvalContext.EvalArgs args)
		{
			args.ᜀ((EvalResult)this);
		}

		internal override void __n5b837a96e5810b91d95431a7()
		{
		}
	}

	internal sealed partial class ExternalLink :
		RecordBase<ExternalLink, ExternalLink.ExternalLinkCodec>,
		IComparableWorksheet<ExternalLink>
	{
		internal const char LinkMarker = '\u0003';

		/// <summary>
		/// One empty array shared by every link with no sheets, so sheetLinks is never null.
		/// Growing the list always allocates a new array and never writes into this one.
		/// </summary>
		private static DefinedName[] emptySheetLinks = new DefinedName[0];

		/// <summary>
		/// Created lazily by GetOrCreateLinkCache and dropped by Reset. Several writers dereference
		/// it without a null check.
		/// </summary>
		private ParseOptions.ExternalLinkCollection linkCache;
		/// <summary>
		/// Set by SetTarget. This flag and the two below take part in MatchesTarget and
		/// GetHashCode, and for sheet-based links they choose the registration slot.
		/// </summary>
		private bool secondaryFlag;
		private bool embeddedFlag;
		private bool sheetBasedFlag;
		private ExternalBookName bookName;
		private LinkSource linkSource;
		/// <summary>
		/// One entry per sheet of the target, and each entry's Index is kept equal to its position
		/// by the insert, move, remove and refresh methods.
		/// </summary>
		private DefinedName[] sheetLinks;
		/// <summary>
		/// Non-null only while the target workbook is open. SetTarget and ReplaceWorkbook fall back
		/// to bookName alone.
		/// </summary>
		private Workbook2 sourceWorkbook;

		#region Constructors

		internal ExternalLink(ExternalLinkCodec externalLinks) : base(externalLinks)
		{
			this.sheetLinks = emptySheetLinks;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Plain array access, so an index outside 0..GetSheetCount()-1 throws.
		/// </summary>
		internal DefinedName this[int index]
		{
			get { return this.sheetLinks[index]; }
		}

		/// <summary>
		/// Looks a sheet up by name using the cursor. The cursor position is read once before the
		/// loop, and a sheet is returned only when both sheetName.ᜁ and sheetName.ᜇ succeed. After
		/// a partial match the saved position is passed to sheetName.ᜂ before the next sheet is
		/// tried. Returns null when no sheet qualifies.
		/// </summary>
		internal DefinedName this[TextCursor sheetName]
		{
			get
			{
				int position = sheetName.ᜊ();
				DefinedName[] sheets = this.sheetLinks;
				for (int i = 0; i < sheets.Length; i++)
				{
					DefinedName sheet = sheets[i];
					SparseMap name = sheet.Address2();
					if (sheetName.ᜁ(ref name))
					{
						if (sheetName.ᜇ())
							return sheet;
						sheetName.ᜂ(position);
					}
				}
				return null;
			}
		}

		internal LinkSource GetLinkSource()
		{
			return this.linkSource;
		}

		internal ParseOptions.ExternalLinkCollection GetLinkCache()
		{
			return this.linkCache;
		}

		internal bool IsSourceAvailable()
		{
			return this.GetBookName() != null && this.GetBookName().ᜅ();
		}

		internal bool GetSecondaryFlag()
		{
			return this.secondaryFlag;
		}

		internal bool HasBookName()
		{
			return this.bookName != null;
		}

		/// <summary>
		/// This and IsSourceEmbedded choose the element WriteExternalLink emits, and an active link
		/// wins over an embedded one.
		/// </summary>
		internal bool IsLinkActive()
		{
			return this.linkSource != null && this.linkSource.ᜁ();
		}

		internal bool HasLinkSource()
		{
			return this.linkSource != null;
		}

		internal bool IsSourceEmbedded()
		{
			return this.linkSource != null && this.linkSource.fxr;
		}

		internal bool GetEmbeddedFlag()
		{
			return this.embeddedFlag;
		}

		internal bool GetSheetBasedFlag()
		{
			return this.sheetBasedFlag;
		}

		internal override ExternalLink __n9ba8e90e2376b82eff7294a5()
		{
			return this;
		}

		internal ExternalBookName GetBookName()
		{
			if (this.bookName != null)
				return this.bookName;
			return null;
		}

		internal int GetSheetCount()
		{
			return this.sheetLinks.Length;
		}

		internal Workbook2 GetSourceWorkbook()
		{
			return this.sourceWorkbook;
		}

		#endregion

		#region Sheet insert, move and remove

		/// <summary>
		/// Reacts only when this link targets workbook. For 3 sheets and index 1, it builds a
		/// 4-slot array: old 0 stays, the new entry goes into slot 1, and old 1 and 2 move to slots
		/// 2 and 3 with Index renumbered to match.
		/// </summary>
		internal void AddSheet(Workbook2 workbook, int index)
		{
			if (this.sourceWorkbook == workbook)
			{
				DefinedName[] sheets = new DefinedName[this.sheetLinks.Length + 1];
				if (index != 0)
					ArrayCopy.ᜀ(this.sheetLinks, 0, sheets, 0, index);
				sheets[index] = new DefinedName(this, workbook.ᜂ(index), index);
				for (int i = index + 1; i < sheets.Length; i++)
				{
					DefinedName sheet = this.sheetLinks[i - 1];
					sheet.Index(i);
					sheets[i] = sheet;
				}
				this.sheetLinks = sheets;
			}
		}

		/// <summary>
		/// Rotates entries in place. For fromIndex 1 and toIndex 3 the direction is +1: slots 1 and
		/// 2 take old entries 2 and 3 and are renumbered, then the moved entry lands in slot 3.
		/// When the two indexes are equal the loop is skipped and the entry is put back unchanged.
		/// </summary>
		internal void MoveSheet(Workbook2 workbook, int fromIndex, int toIndex)
		{
			if (this.sourceWorkbook == workbook)
			{
				DefinedName movedSheet = this.sheetLinks[fromIndex];
				int direction = Math.Sign(toIndex - fromIndex);
				for (int i = fromIndex; i != toIndex; i += direction)
				{
					DefinedName nextSheet = this.sheetLinks[i + direction];
					nextSheet.Index(i);
					this.sheetLinks[i] = nextSheet;
				}
				movedSheet.Index(toIndex);
				this.sheetLinks[toIndex] = movedSheet;
			}
		}

		/// <summary>
		/// Removes the inclusive range. With 5 sheets and range 1..2, the new length is 3: slot 0
		/// is copied, old 3 and 4 go to slots 1 and 2, and then every entry is renumbered.
		/// </summary>
		internal void RemoveSheets(Workbook2 workbook, int fromIndex, int toIndex)
		{
			if (this.sourceWorkbook == workbook)
			{
				DefinedName[] sheets = new DefinedName[this.sheetLinks.Length - (toIndex - fromIndex + 1)];
				if (fromIndex != 0)
					ArrayCopy.ᜀ(this.sheetLinks, 0, sheets, 0, fromIndex);
				if (toIndex + 1 < this.sheetLinks.Length)
					ArrayCopy.ᜀ(this.sheetLinks, toIndex + 1, sheets, fromIndex, this.sheetLinks.Length - (toIndex + 1));
				this.sheetLinks = sheets;
				for (int i = 0; i < sheets.Length; i++)
					sheets[i].Index(i);
			}
		}

		#endregion

		internal override void __n6235e2d6b703075f237d6e78()
		{
			// The base teardown runs before the link's own fields are cleared.
			base.__n6235e2d6b703075f237d6e78();
			this.Reset();
		}

		/// <summary>
		/// Resets each sheet entry before swapping in the shared empty array, and clears the cache,
		/// the name, the source, the workbook and all three flags.
		/// </summary>
		private void Reset()
		{
			this.linkCache = null;
			this.bookName = null;
			this.linkSource = null;
			for (int i = 0; i < this.sheetLinks.Length; i++)
				this.sheetLinks[i].Reset();
			this.sheetLinks = emptySheetLinks;
			this.sourceWorkbook = null;
			this.sheetBasedFlag = this.embeddedFlag = this.secondaryFlag = false;
		}

		internal override void __n8e460346e8391531988bbcb9(ExternalLink other)
		{
		}

		/// <summary>
		/// Visits the inclusive sheet range fromIndex..toIndex, and the first sheet is always
		/// visited even when fromIndex exceeds toIndex. args is passed by ref, so a call may change
		/// the four bounds. They are saved first and restored before each later sheet, so every
		/// sheet sees the same area.
		/// </summary>
		internal void FillCells(ref EvalContext.EvalArgs args, int fromIndex, int toIndex)
		{
			int top = args.gsg;
			int left = args.gsh;
			int bottom = args.gsi;
			int right = args.gsj;
			while (true)
			{
				this[fromIndex].FillRange(ref args);
				if (fromIndex++ >= toIndex)
					break;
				args.gsg = top;
				args.gsh = left;
				args.gsi = bottom;
				args.gsj = right;
			}
		}

		internal void ClearCells(ref EvalContext.EvalArgs args, int fromIndex, int toIndex)
		{
			int top = args.gsg;
			int left = args.gsh;
			int bottom = args.gsi;
			int right = args.gsj;
			while (true)
			{
				this[fromIndex].ClearRange(ref args);
				if (fromIndex++ >= toIndex)
					break;
				args.gsg = top;
				args.gsh = left;
				args.gsi = bottom;
				args.gsj = right;
			}
		}

		#region Matching

		/// <summary>
		/// Applies only to links without a link source whose sheet-based flag matches. Sheet-based
		/// links skip the workbook comparison and match on the secondary and embedded flags alone.
		/// </summary>
		internal bool MatchesTarget(ExternalBookName otherBookName, Workbook2 otherWorkbook, bool sheetBased, bool secondary, bool embedded)
		{
			if (!this.HasLinkSource() && this.sheetBasedFlag == sheetBased)
			{
				if (sheetBased || this.WorkbooksMatch(this.sourceWorkbook, this.bookName, otherWorkbook, otherBookName))
				{
					if (this.secondaryFlag == secondary)
						return this.GetEmbeddedFlag() == embedded;
				}
			}
			return false;
		}

		/// <summary>
		/// If both workbooks are open, the references are compared. If only one is open, it is
		/// tested against the other side's name. If neither is open, the names are compared through
		/// the static Workbook2.ᜀ with ᝬ(). A closed side must supply a non-null name.
		/// </summary>
		internal bool WorkbooksMatch(Workbook2 workbook, ExternalBookName name, Workbook2 otherWorkbook, ExternalBookName otherName)
		{
			if (workbook != null)
			{
				if (otherWorkbook != null)
					return workbook == otherWorkbook;
				return workbook.ᜀ(otherName.ᜄ(), false);
			}
			if (otherWorkbook != null)
				return otherWorkbook.ᜀ(name.ᜄ(), false);
			return Workbook2.ᜀ(this.ᝬ(), name.ᜄ(), otherName.ᜄ(), false);
		}

		/// <summary>
		/// A link with an open workbook starts from 7 and mixes in the workbook's base hash. A
		/// name-only link starts from the name's hash. A link-source link returns its source's hash
		/// directly. The flags then add distinct constants for true and false; for example,
		/// sheet-based, not secondary and not embedded add 11, 23 and 31.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 7;
			if (this.sourceWorkbook != null)
				hashCode = HashCombiner.ᜀ(hashCode, this.sourceWorkbook.GetBaseHashCode());
			else if (this.bookName != null)
				hashCode = this.bookName.ᜄ().ᜑ();
			else
				return this.linkSource.GetHashCode();
			hashCode = HashCombiner.ᜀ(hashCode, this.sheetBasedFlag ? 11 : 17, this.secondaryFlag ? 19 : 23, this.embeddedFlag ? 29 : 31);
			return hashCode;
		}

		/// <summary>
		/// Link-source links compare only with other link-source links, and the two kinds never
		/// compare equal. Workbook links defer to MatchesTarget with the other link's fields.
		/// </summary>
		internal bool IsSameLink(ExternalLink other)
		{
			if (this.HasLinkSource())
				return other.HasLinkSource() && this.linkSource.ᜀ(other.linkSource, this.ᝨ());
			if (other.HasLinkSource())
				return false;
			return this.MatchesTarget(other.bookName, other.sourceWorkbook, other.GetSheetBasedFlag(), other.secondaryFlag, other.embeddedFlag);
		}

		#endregion

		internal void ReleaseLinkCache()
		{
			if (this.linkCache != null)
				this.linkCache.ᜍ();
		}

		internal void ReloadLinkCache()
		{
			if (this.linkCache != null)
				this.linkCache.ᜎ();
		}

		/// <summary>
		/// Applies formats over the inclusive range, and the first sheet is always visited.
		/// </summary>
		internal void ApplyCellFormats(ref EvalContext.EvalArgs args, int fromIndex, int toIndex)
		{
			this[fromIndex].ApplyRangeFormat(ref args);
			while (++fromIndex <= toIndex)
				this[fromIndex].ApplyRangeFormat(ref args);
		}

		/// <summary>
		/// Indexes by the worksheet's own position, so the worksheet must belong to this link's
		/// source workbook.
		/// </summary>
		internal DefinedName GetSheet(Worksheet2 worksheet)
		{
			return this.sheetLinks[worksheet.Index];
		}

		internal void SetLinkSource(LinkSource source)
		{
			this.linkSource = source;
			dej();
		}

		/// <summary>
		/// A workbook whose dzw differs from this.ᝬ() is not kept. Its FullName becomes the name
		/// and the link stays name-only. ReadLinkTargets relies on this path with a null workbook.
		/// </summary>
		internal void SetTarget(string name, Workbook2 workbook, bool sheetBased, bool secondary, bool embedded)
		{
			if (workbook != null && workbook.dzw != this.ᝬ())
			{
				name = workbook.FullName;
				workbook = null;
			}
			if (workbook != null)
				this.bookName = workbook.ᜐ();
			else
			{
				this.bookName = new ExternalBookName();
				this.bookName.ᜀ(name);
			}
			this.sourceWorkbook = workbook;
			this.secondaryFlag = secondary;
			this.embeddedFlag = embedded;
			this.sheetBasedFlag = sheetBased;
			dej();
		}

		/// <summary>
		/// Resumable walk over the inclusive range, with the current sheet stored in
		/// options.ExtraFlags. It starts no earlier than fromIndex. It stops with false at the
		/// first sheet that fails, leaving ExtraFlags on that sheet so a later call continues
		/// there. Before each next sheet, SavedLeft and SavedTop restart at FirstColumn and
		/// FirstRow.
		/// </summary>
		internal bool TryVisitSheets(ref EvalContext.EvalArgs args, int fromIndex, int toIndex, ReadOptions options)
		{
			if (options.ExtraFlags < fromIndex)
				options.ExtraFlags = (byte)fromIndex;
			while (true)
			{
				if (!this[options.ExtraFlags].TryMatchDefinition(ref args, options))
					return false;
				if (options.ExtraFlags == toIndex)
					return true;
				options.ExtraFlags++;
				options.SavedLeft = options.FirstColumn;
				options.SavedTop = options.FirstRow;
			}
		}

		internal ParseOptions.ExternalLinkCollection GetOrCreateLinkCache()
		{
			if (this.linkCache == null)
				this.linkCache = new ParseOptions.ExternalLinkCollection(this);
			return this.linkCache;
		}

		internal void NotifySheets()
		{
			foreach (DefinedName sheet in this.sheetLinks)
				sheet.Recalculate();
		}

		#region Reading

		/// <summary>
		/// The reader callback collects entries into a list, and the array replaces sheetLinks only
		/// after reading ends.
		/// </summary>
		internal void LoadSheetLinks(IXmlReader reader)
		{
			ExternalSheetState state = new ExternalSheetState();
			state.Link = this;
			state.Reader = reader;
			state.Sheets = new List<DefinedName>();
			state.Reader.ᜁ(new ReaderCallback(state.ᜀ));
			this.sheetLinks = state.Sheets.ToArray();
		}

		internal void LoadDefinedNames(IXmlReader reader)
		{
			aev state = new aev();
			state.ᜁ = this;
			state.fxq = reader;
			state.fxq.ᜁ(new ReaderCallback(state.ᜀ));
		}

		#endregion

		#region Writing

		/// <summary>
		/// Wraps exactly one of ddeLink, oleLink or externalBook in an externalLink element and
		/// closes it afterwards.
		/// </summary>
		internal void WriteExternalLink(XmlWriter xout)
		{
			xout.ᜅ().WriteStartElement("externalLink", XmlNames.cla);
			if (this.IsLinkActive())
				this.WriteDdeLink(xout);
			else if (this.IsSourceEmbedded())
				this.WriteOleLink(xout);
			else
				this.WriteExternalBook(xout);
			xout.ᜇ();
		}

		/// <summary>
		/// linkCache is used without a check, so it must already exist, as it does after
		/// ReadOleLinks or ReadDdeLinks.
		/// </summary>
		internal void WriteDdeLink(XmlWriter xout)
		{
			xout.ᜁ("ddeLink");
			this.linkSource.ᜀ(xout);
			this.linkCache.WriteDdeItems(xout);
			xout.ᜇ();
		}

		internal void WriteOleLink(XmlWriter xout)
		{
			xout.ᜁ("oleLink");
			this.linkSource.ᜁ(xout);
			this.linkCache.WriteOleItems(xout);
			xout.ᜇ();
		}

		/// <summary>
		/// Chooses the relationship type for the target path. If the source is available and the
		/// path lies under the startup path, the startup type is used with the remainder; for
		/// example, startup "C:\S\" and target "C:\S\a.xlsx" give "a.xlsx". If the source is
		/// available elsewhere, the standard type is used with a path passed through XmlWriter.ᜀ
		/// along with ᝫ().FullName. If the source is unavailable, the path-missing type is used
		/// with the path unchanged.
		/// </summary>
		internal void WriteExternalBook(XmlWriter xout)
		{
			xout.ᜅ().WriteStartElement("externalBook");
			string rid = xout.ᜆ();
			string targetPath = this.GetBookName().ᜃ();
			if (this.IsSourceAvailable())
			{
				string startupDir = this.ᝬ().StartupPath;
				if (startupDir.Length != 0 && targetPath.StartsWith(startupDir))
				{
					targetPath = targetPath.Substring(startupDir.Length);
					xout.ᜀ(targetPath, "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlStartup", rid);
				}
				else
				{
					targetPath = XmlWriter.ᜀ(targetPath, this.ᝫ().FullName);
					xout.ᜀ(targetPath, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath", rid);
				}
			}
			else
			{
				xout.ᜀ(targetPath, "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing", rid);
			}
			xout.ᜅ().WriteAttributeString("xmlns", "r", null, XmlNames.clc);
			xout.ᜅ().WriteAttributeString("r", "id", null, rid);

			// The sheetNames element is omitted entirely when the link has no sheets.
			if (this.GetSheetCount() != 0)
			{
				xout.ᜁ("sheetNames");
				for (int i = 0; i < this.GetSheetCount(); i++)
				{
					xout.ᜁ("sheetName");
					xout.ᜁ("val", this[i].Address2());
					xout.ᜇ();
				}
				xout.ᜇ();
			}

			if (this.linkCache != null)
			{
				this.linkCache.WriteDefinedNames(xout);
			}

			// sheetDataSet is opened only for the first sheet that has values, so an empty set is
			// never written. sheetId is the array position.
			if (this.ᝫ().SaveLinkValues)
			{
				bool found = false;
				for (int i = 0; i < this.GetSheetCount(); i++)
				{
					IWorksheetBase cellValues = this[i].ResolvedFormula();
					if (cellValues != null)
					{
						if (!found)
						{
							xout.ᜁ("sheetDataSet");
							found = true;
						}
						xout.ᜁ("sheetData");
						xout.ᜀ("sheetId", i);
						cellValues.fgt(xout);
						xout.ᜇ();
					}
				}
				if (found)
					xout.ᜇ();
			}

			xout.ᜇ();
		}

		#endregion

		#region Register/Unregister

		/// <summary>
		/// Only sheet-based links are recorded, in the secondaryLink or primaryLink field reached
		/// through ᝪ(). GetRegisteredLink reads these fields.
		/// </summary>
		internal override void Register()
		{
			if (this.GetSheetBasedFlag())
			{
				if (this.secondaryFlag)
				{
					this.ᝪ().secondaryLink = this;
					return;
				}
				this.ᝪ().primaryLink = this;
			}
		}

		/// <summary>
		/// Clears the same slot Register filled, then resets all fields.
		/// </summary>
		internal override void Unregister()
		{
			if (this.GetSheetBasedFlag())
			{
				if (this.secondaryFlag)
					this.ᝪ().secondaryLink = null;
				else
					this.ᝪ().primaryLink = null;
			}
			this.Reset();
		}

		#endregion

		/// <summary>
		/// When the closing workbook is this link's target, the link becomes name-only under the
		/// book's FullName. The value from ᝯ() is read before any field changes and handed to
		/// base.ᜀ at the end. The shared ref flag makes the call on closingBook run once across all
		/// links. Sheet definitions are unbound, and the cache gets closingBook before the link
		/// lets go of it.
		/// </summary>
		internal void ReplaceWorkbook(Workbook2 closingBook, ref bool setWorkbookSetDirty)
		{
			if (this.sourceWorkbook == closingBook)
			{
				uint stamp = this.ᝯ();

				if (!setWorkbookSetDirty)
				{
					closingBook.ᜥ().gpq().ᜀ.ᜀ(this.ᝫ(), closingBook);
					setWorkbookSetDirty = true;
				}

				this.bookName = new ExternalBookName();
				this.bookName.ᜀ(closingBook.FullName);
				this.sourceWorkbook = null;
				for (int i = 0; i < this.sheetLinks.Length; i++)
					this.sheetLinks[i].SetDefinition(null);
				if (this.linkCache != null)
					this.linkCache.WriteAll(closingBook);
				base.ᜀ(stamp);
			}
		}

		/// <summary>
		/// Used only while the source workbook is open. It returns true at the first sheet in the
		/// inclusive range whose value call succeeds.
		/// </summary>
		internal bool EvaluateAcrossSheets(ref EvalContext.EvalArgs args, int fromIndex, int toIndex, EvalResult value, ValueKind kind)
		{
			if (this.GetSourceWorkbook() != null)
			{
				do
				{
					if (this[fromIndex].DefinitionValue().ᜀ(ref args, value, kind))
						return true;
				}
				while (++fromIndex <= toIndex);
			}
			return false;
		}

		/// <summary>
		/// Same save-and-restore of the four bounds as FillCells, but it calls ClearCells on each
		/// sheet of the inclusive range.
		/// </summary>
		internal void ApplyCellBorders(ref EvalContext.EvalArgs args, int fromIndex, int toIndex)
		{
			int top = args.gsg;
			int left = args.gsh;
			int bottom = args.gsi;
			int right = args.gsj;
			this[fromIndex].ClearCells(ref args);
			while (++fromIndex <= toIndex)
			{
				args.gsg = top;
				args.gsh = left;
				args.gsi = bottom;
				args.gsj = right;
				this[fromIndex].ClearCells(ref args);
			}
		}

		/// <summary>
		/// A name-only, non-sheet-based link first tries to bind to an open workbook found by its
		/// name. It then rebuilds sheetLinks to follow the source's sheets while reusing
		/// DefinedName objects. A match at the same position is tried first, then a scan of all old
		/// entries, and otherwise a new entry is created. Old entries left over get Index -1.
		/// Without a source, all definitions are unbound. The cache is marked for update in either
		/// case.
		/// </summary>
		internal void RefreshSheets()
		{
			if (!this.HasBookName())
				return;

			bool sheetsChanged = false;
			if (!this.GetSheetBasedFlag() && this.sourceWorkbook == null)
			{
				Workbook2 openBook = this.ᝬ().ᜀ(this.bookName.ᜄ());
				if (openBook != null)
				{
					uint stamp = this.ᝯ();
					this.bookName = openBook.ᜐ();
					this.sourceWorkbook = openBook;
					base.ᜀ(stamp);
					openBook.dzw.hsm.gpm();
				}
			}

			if (this.sourceWorkbook != null)
			{
				int sheetCount = this.sourceWorkbook.Sheets.Count;
				DefinedName[] oldSheets = this.sheetLinks;
				int oldCount = oldSheets.Length;
				// With equal counts the old array is edited in place. Nulling a slot and then
				// assigning newSheets[index] puts the same entry back.
				DefinedName[] newSheets = (sheetCount != oldCount) ? new DefinedName[sheetCount] : oldSheets;
				int reusedCount = 0;

				for (int index = 0; index < sheetCount; index++)
				{
					Worksheet2 worksheet = this.sourceWorkbook.ᜂ(index);

					// Keep the sheet in place when it still belongs to the same position.
					if (index < oldCount)
					{
						DefinedName samePosition = oldSheets[index];
						if (samePosition != null)
						{
							if (worksheet == samePosition.DefinitionValue())
							{
								oldSheets[index] = null;
								newSheets[index] = samePosition;
								reusedCount++;
								continue;
							}
							// An unbound entry at this position is kept if the worksheet accepts
							// its name through UpdateLastFormula, and it is then bound to that
							// worksheet.
							if (samePosition.DefinitionValue() == null && worksheet.UpdateLastFormula(samePosition.Address2()))
							{
								oldSheets[index] = null;
								newSheets[index] = samePosition;
								samePosition.SetDefinition(worksheet);
								reusedCount++;
								continue;
							}
						}
						sheetsChanged = true;
					}

					// At the first slot that cannot be kept in place, a fresh array is allocated.
					// The settled prefix is copied and nulled in the old array, so later scans
					// skip it. For example, with 3 sheets and a mismatch at index 1, slot 0 moves
					// over and old[0] becomes null.
					if (newSheets == oldSheets)
					{
						newSheets = new DefinedName[sheetCount];
						if (index != 0)
						{
							ArrayCopy.ᜀ(oldSheets, newSheets, index);
							for (int i = 0; i < index; i++)
								oldSheets[i] = null;
						}
					}

					// Otherwise look for the sheet elsewhere among the old ones.
					for (int i = 0; i < oldCount; i++)
					{
						DefinedName candidate = oldSheets[i];
						if (candidate == null)
							continue;
						if (worksheet == candidate.DefinitionValue())
						{
							oldSheets[i] = null;
							candidate.Index(index);
							newSheets[index] = candidate;
							reusedCount++;
							break;
						}
						// Unlike the same-position case, this accepts a name match even from an
						// entry that is still bound, and rebinds it.
						if (worksheet.UpdateLastFormula(candidate.Address2()))
						{
							oldSheets[i] = null;
							candidate.Index(index);
							newSheets[index] = candidate;
							candidate.SetDefinition(worksheet);
							reusedCount++;
							break;
						}
					}

					if (newSheets[index] == null)
						newSheets[index] = new DefinedName(this, worksheet, index);
				}

				this.sheetLinks = newSheets;

				// The leftover scan runs only when some old entries were not reused. Sheets
				// appended beyond the old count do not by themselves set sheetsChanged.
				if (reusedCount < oldCount)
				{
					for (int i = 0; i < oldSheets.Length; i++)
					{
						DefinedName dropped = oldSheets[i];
						if (dropped != null)
						{
							dropped.Index(-1);
							sheetsChanged = true;
						}
					}
				}

				if (sheetsChanged)
					this.ᝫ().ᝆ();
			}
			else if (this.sheetLinks != null)
			{
				for (int i = 0; i < this.sheetLinks.Length; i++)
					this.sheetLinks[i].SetDefinition(null);
			}

			if (this.GetLinkCache() != null)
				this.GetLinkCache().MarkAllForUpdate();
		}

		/// <summary>
		/// After a refresh, a link that still has no sheets, because its target is not open, copies
		/// the sheet names of source into new name-only entries.
		/// </summary>
		internal void UpdateFrom(ExternalLink source)
		{
			if (this.HasBookName())
			{
				RefreshSheets();
				if (this.sheetLinks.Length == 0)
				{
					int count = source.GetSheetCount();
					DefinedName[] sheets = new DefinedName[count];
					for (int i = 0; i < count; i++)
						sheets[i] = new DefinedName(this, source[i].Address2(), i);
					this.sheetLinks = sheets;
				}
			}
		}

		internal void RebuildSheets(Workbook2 workbook)
		{
			// Count and names come from workbook.ᜰ() and each sheet's eid(), with positions
			// 0..count-1.
			int count = workbook.ᜰ();
			DefinedName[] sheets = new DefinedName[count];
			for (int i = 0; i < count; i++)
				sheets[i] = new DefinedName(this, workbook.ᜂ(i).eid(), i);
			this.sheetLinks = sheets;
		}

		bool IComparableWorksheet<ExternalLink>.ឭ(ExternalLink other)
		{
			return this.IsSameLink(other);
		}

		internal sealed partial class ExternalLinkCodec : RecordBase<ExternalLink, ExternalLinkCodec>.gi
		{
			/// <summary>
			/// Filled and cleared by Register and Unregister of sheet-based links.
			/// </summary>
			internal ExternalLink primaryLink;
			internal ExternalLink secondaryLink;

			internal ExternalLinkCodec(Workbook2 workbook) : base(workbook, 0)
			{
				AllowDuplicates = true;
			}

			/// <summary>
			/// The matcher visits every link. An exact match takes precedence, and FallbackMatch is
			/// returned only when none was found.
			/// </summary>
			internal ExternalLink FindLink(TextCursor find)
			{
				SheetMatcher matcher = new SheetMatcher();
				matcher.Criteria = find;
				matcher.Match = null;
				matcher.FallbackMatch = null;
				ForEachUnordered(new Action<ExternalLink>(matcher.FindMatch));

				if (matcher.Match == null)
					return matcher.FallbackMatch;
				return matcher.Match;
			}

			/// <summary>
			/// Each of these broadcasts runs an applier over every link, passing the workbook and
			/// sheet indexes.
			/// </summary>
			internal void AddSheet(Workbook2 workbook, int index)
			{
				ExternalNameApplier applier = new ExternalNameApplier();
				applier.Name = workbook;
				applier.Index = index;
				ForEachUnordered(new Action<ExternalLink>(applier.ApplyName));
			}

			internal void MoveSheet(Workbook2 workbook, int fromIndex, int toIndex)
			{
				ExternalCellApplier applier = new ExternalCellApplier();
				applier.Range = workbook;
				applier.FirstIndex = fromIndex;
				applier.LastIndex = toIndex;
				ForEachUnordered(new Action<ExternalLink>(applier.ApplyCellRange));
			}

			internal void RemoveSheets(Workbook2 workbook, int fromIndex, int toIndex)
			{
				ExternalRangeApplier applier = new ExternalRangeApplier();
				applier.Cells = workbook;
				applier.FirstRow = fromIndex;
				applier.LastRow = toIndex;
				ForEachUnordered(new Action<ExternalLink>(applier.ApplyCellValues));
			}

			internal void ClearAllSheetCaches()
			{
				ForEachUnordered(ExternalLinkActions.RefreshAction ?? (ExternalLinkActions.RefreshAction = new Action<ExternalLink>(ExternalLinkActions.Instance.ClearSheetCaches)));
			}

			internal bool HasAnyLink()
			{
				ReferenceRegistrar registrar = new ReferenceRegistrar();
				registrar.Owner = this;
				registrar.Registered = false;
				ForEachUnordered(new Action<ExternalLink>(registrar.RegisterLink));
				return registrar.Registered;
			}

			internal void ResetAllLinks()
			{
				this.ᜍ();
				ForEachUnordered(ExternalLinkActions.ReleaseAction ?? (ExternalLinkActions.ReleaseAction = new Action<ExternalLink>(ExternalLinkActions.Instance.ResetLink)));
			}

			internal void RefreshAllLinks()
			{
				this.ᜎ();
				ForEachUnordered(ExternalLinkActions.ClearAction ?? (ExternalLinkActions.ClearAction = new Action<ExternalLink>(ExternalLinkActions.Instance.ReloadLink)));
			}

			/// <summary>
			/// The caller must use the link that ᜄ returns, which may differ from the candidate.
			/// </summary>
			internal ExternalLink AddLinkSource(LinkSource source)
			{
				ExternalLink link = this.ᜐ();
				link.SetLinkSource(source);
				return this.ᜄ(link);
			}

			/// <summary>
			/// When the slot is empty, it falls back to a sheet-based link to ᜉ() with refresh
			/// requested.
			/// </summary>
			internal ExternalLink GetRegisteredLink(bool secondary)
			{
				ExternalLink link = secondary ? this.secondaryLink : this.primaryLink;
				if (link == null)
					return this.GetOrAddWorkbookLink(this.ᜉ(), true, secondary, false, true);
				return link;
			}

			/// <summary>
			/// Sheets are refreshed only when ᜄ kept the candidate itself and refresh is true. If
			/// the link then still has no sheets, has a name, and its workbook's dzw differs from
			/// ᜊ(), the sheets are rebuilt directly from that workbook.
			/// </summary>
			internal ExternalLink GetOrAddWorkbookLink(Workbook2 workbook, bool sheetBased, bool secondary, bool embedded, bool refresh)
			{
				ExternalLink link = this.ᜐ();
				link.SetTarget(null, workbook, sheetBased, secondary, embedded);
				ExternalLink existing = this.ᜄ(link);
				if (link == existing & refresh)
				{
					link.RefreshSheets();
					if (link.GetSheetCount() == 0 && link.HasBookName() && workbook != null && workbook.dzw != this.ᜊ())
						link.RebuildSheets(workbook);
				}
				return existing;
			}

			/// <summary>
			/// Copies a link, possibly from another collection. A link-source link copies its
			/// source through linkSource.ᜀ(). A workbook link whose book is closed or belongs
			/// elsewhere is looked up by name in ᜊ(). The copy is sheet-based only when it targets
			/// the link's own workbook, and only then keeps the secondary flag. UpdateFrom runs
			/// when existing.ᝠ() is 0.
			/// </summary>
			internal ExternalLink AddLinkCopy(ExternalLink source)
			{
				ExternalLink link = this.ᜐ();
				ExternalLink existing;
				if (source.HasLinkSource())
				{
					link.SetLinkSource(source.linkSource.ᜀ());
				}
				else
				{
					Workbook2 workbook = source.GetSourceWorkbook();
					ExternalBookName name = source.GetBookName();
					if (workbook == null || source.ᝬ() != this.ᜊ())
					{
						workbook = this.ᜊ().ᜀ(name.ᜄ());
						if (workbook != null)
							name = workbook.ᜐ();
					}
					bool isOwnBook = workbook == link.ᝫ();
					link.SetTarget(name.ᜃ(), workbook, isOwnBook, isOwnBook & source.GetSecondaryFlag(), source.GetEmbeddedFlag());
				}
				existing = this.ᜄ(link);
				if (existing.ᝠ() == 0u)
					existing.UpdateFrom(source);
				return existing;
			}

			internal override ExternalLink __ne22aa5195d3e052c35b9387e()
			{
				return new ExternalLink(this);
			}

			internal void ClearLinkSheets()
			{
				ForEachUnordered(ExternalLinkActions.ResetAction ?? (ExternalLinkActions.ResetAction = new Action<ExternalLink>(ExternalLinkActions.Instance.RefreshLink)));
			}

			internal void LoadLinks(IXmlReader reader)
			{
				ExternalReferenceReader referenceReader = new ExternalReferenceReader();
				referenceReader.Target = this;
				referenceReader.Reader = reader;
				referenceReader.Reader.ᜁ(new ReaderCallback(referenceReader.ReadExternalReference));
			}

			/// <summary>
			/// Index starts at 1, and the closing call runs only when Index no longer equals 1
			/// after the pass.
			/// </summary>
			internal void WriteExternalReferences(XmlWriter xout)
			{
				ExternalReferencesWriter referencesWriter = new ExternalReferencesWriter();
				referencesWriter.Writer = xout;
				referencesWriter.Index = 1;
				this.ᜀ(new Action<ExternalLink>(referencesWriter.WriteExternalReference));
				if (referencesWriter.Index != 1)
					referencesWriter.Writer.ᜇ();
			}

			internal void LoadExternalLinks(IXmlReader reader)
			{
				ExternalLinkElementReader elementReader = new ExternalLinkElementReader();
				elementReader.Handler = this;
				elementReader.Reader = reader;
				elementReader.Reader.ᜰ();
				elementReader.Reader.ᜀ("externalLink", XmlNames.cla, new ReaderCallback(elementReader.ReadLinkElement));
			}

			/// <summary>
			/// The link is resolved through ᜄ and handed to the ckt chain before its items are
			/// read, so the items land in the cache of the instance that is kept.
			/// </summary>
			internal void ReadOleLinks(IXmlReader reader)
			{
				DdeLinkReader linkReader = new DdeLinkReader();
				linkReader.Reader = reader;
				linkReader.Owner = new LinkSource();
				linkReader.Reader.ᜀ(new ReaderCallback(linkReader.ReadDdeLink));
				ExternalLink link = this.ᜐ();
				link.SetLinkSource(linkReader.Owner);
				link = this.ᜄ(link);
				linkReader.Reader.ᜇ().ckt.ᜅ.ᜀ(link);
				link.GetOrCreateLinkCache().ReadDdeItems(linkReader.Reader);
			}

			internal void ReadDdeLinks(IXmlReader reader)
			{
				OleLinkReader linkReader = new OleLinkReader();
				linkReader.Reader = reader;
				linkReader.Owner = new LinkSource();
				// Setting fxr makes IsSourceEmbedded true, so WriteExternalLink writes this link
				// back as an oleLink unless IsLinkActive holds.
				linkReader.Owner.fxr = true;
				linkReader.Reader.ᜀ(new ReaderCallback(linkReader.ReadOleLink));
				ExternalLink link = this.ᜐ();
				link.SetLinkSource(linkReader.Owner);
				link = this.ᜄ(link);
				linkReader.Reader.ᜇ().ckt.ᜅ.ᜀ(link);
				link.GetOrCreateLinkCache().ReadOleItems(linkReader.Reader);
			}

			internal void ReadLinkTargets(IXmlReader reader)
			{
				ExternalBookReader bookReader = new ExternalBookReader();
				bookReader.Reader = reader;
				string id = bookReader.Reader.ᜠ().GetAttribute("id", XmlNames.clc);
				IPackageRelationship relationship = bookReader.Reader.ᜅ(id);
				string target = relationship.GetExternalTarget();
				string relationshipType = relationship.RelationshipType;
				switch (relationshipType)
				{
					case ("http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlStartup"):
						target = this.ᜊ().StartupPath + target;
						break;
					case ("http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath"):
					case ("http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlLibrary"):
						if (target.StartsWith("file:///"))
						{
							target = target.Substring(8);
							break;
						}
						else if (target.StartsWith("/"))
						{
							string path = this.ᜉ().FullName;
							// A drive is taken only from a path of the form "X:..." longer than
							// two characters whose mapped letter lies in A..Z.
							if ((path != null) && path.Length > 2 && path[1] == ':')
							{
								char driveLetter = this.ᜈ().ᜎ(path[0]);
								if (driveLetter >= 'A' && driveLetter <= 'Z')
									target = path.Substring(0, 2) + target;
							}

							target = target.Replace('/', '\\');
						}
						break;
				}

				bookReader.Owner = this.ᜐ();
				// Starts as a name-only link. ᜄ then yields the kept instance, which is handed to
				// the ckt chain before the book's content is read.
				bookReader.Owner.SetTarget(target, null, false, false, false);
				bookReader.Owner = this.ᜄ(bookReader.Owner);
				bookReader.Reader.ᜇ().ckt.ᜅ.ᜀ(bookReader.Owner);
				bookReader.Reader.ᜂ(new ReaderCallback(bookReader.ReadExternalBook));
			}
		}
	}
}
