/*
 * Defined names and the formula references that point at them live here. NameReference and
 * UnionNameReference are expression nodes: each evaluation call is passed on to the target
 * DefinedName or, for a union reference, to its range target, and the result is post-processed
 * when ᜨ() holds. DefinedName holds the name text (gdz), the optional local sheet (geb), the
 * expression (gea), the flag set (gdx) and a calc slot (gec) that guards against re-entry.
 * DefinedNameCollection keeps a lazily sorted array (geq) in which every name with an expression
 * comes before those without, and ger counts that leading run, which is all the public indexers,
 * Count and enumeration expose. Any change to text, scope or expression presence must go through
 * ResetCache, which also clears the per-sheet SheetDefinedNames arrays once such a view has been
 * created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.CustomFunctions;

internal partial class DefinedNames
{
  internal sealed partial class NameReference : DefinedNames.zz
  {
    /// <summary>
    /// Casts without checking, so other must already be a NameReference. Two references match when
    /// they share the same sheet object and the same ᝫ() of their targets and their target names
    /// have equal text by IsSameNameText, even when they are distinct DefinedName records.
    /// </summary>
    internal override bool IsSameReference(DefinedNames.zz other)
    {
      DefinedNames.NameReference reference = (DefinedNames.NameReference) other;
      return object.ReferenceEquals((object) this.ᜂ, (object) reference.ᜂ) && object.ReferenceEquals((object) this.gbm.ᝫ(), (object) reference.gbm.ᝫ()) && this.gbm.IsSameNameText(reference.gbm);
    }

    /// <summary>
    /// Returns the hash cached in gbn rather than recomputing it. RefreshHash must keep gbn
    /// current, because the engine stores this node under that value.
    /// </summary>
    public override int GetHashCode() => this.gbn;

    /// <summary>
    /// The formula flags copy only the listed bits of the target's flags; Rebind applies the same
    /// mask when it recomputes them.
    /// </summary>
    internal NameReference(DefinedNames.zs.ᜁ kind, DefinedNames.DefinedName name, ox sheet)
      : base(kind, NameReference.ComputeFlags(kind, name), name.GetFormulaFlags() & (ផ.ᜁ | ផ.ᜂ | ផ.ᜃ | ផ.ᜅ | ផ.ᜆ | ផ.ᜇ | ផ.ᜈ | ផ.ᜉ | ផ.ᜊ | ផ.ᜋ | ផ.ᜌ | ផ.ᜍ | ផ.ᜎ | ផ.ᜏ | ផ.ᜐ), 0)
    {
      this.gbm = name;
      this.ᜂ = sheet;
      // Must run after gbm and ᜂ are assigned, since ComputeHash reads the kind, the sheet and the
      // target's text.
      this.gbn = this.ComputeHash();
    }

    [SpecialName]
    internal DefinedNames.DefinedName Target() => this.gbm;

    [SpecialName]
    internal ox Sheet() => this.ᜂ;

    internal override void ReleaseTarget()
    {
      // The target's dla() runs only while ᜭ() is zero, which is the same test DetachFromBook uses
      // before its matching dlc().
      if (this.ᜭ() == 0U)
        this.gbm.dla();
      base.ReleaseTarget();
    }

    /// <summary>
    /// Passes withSheet false, so the name is written without a sheet prefix; plain only selects
    /// which RunList append is used.
    /// </summary>
    internal void ResolveName(ref RunList text, bool plain) => this.gbm.WriteName(ref text, false, plain);

    /// <summary>
    /// The hash is recomputed from the current target, and the node is re-registered only when the
    /// hash changed. The node is removed under its old hash before gbn is updated and added back
    /// afterwards, because the engine could not find it under the new value.
    /// </summary>
    internal void RefreshHash()
    {
      int hash = this.ComputeHash();
      if (this.gbn != hash)
      {
        global::ល engine = this.gbm.ᝬ().ict;
        engine.ᜄ((DefinedNames.zz) this);
        this.gbn = hash;
        engine.ᜀ((DefinedNames.zz) this);
      }
    }

    /// <summary>
    /// The target fills result, and then result.gdf runs only when ᜨ() holds; EvaluateReference
    /// follows the same two steps.
    /// </summary>
    internal override void EvaluateValue(ref global::ល.ail context, DefinedNames.afa result)
    {
      this.gbm.EvaluateValue(ref context, result);
      if (!this.ᜨ())
        return;
      result.gdf(ref context);
    }

    internal override void EvaluateReference(ref global::ល.ail context, DefinedNames.afa result)
    {
      this.gbm.EvaluateReference(ref context, result);
      if (!this.ᜨ())
        return;
      result.gdf(ref context);
    }

    internal override int EvaluateNumber(ref global::ល.ail context, ref double value)
    {
      return this.gbm.EvaluateNumber(ref context, ref value);
    }

    internal override int EvaluateCount(ref global::ល.ail context) => this.gbm.EvaluateCount(ref context);

    internal override void EvaluateRange(ref global::ល.ail context, ref ox.rc range)
    {
      this.gbm.EvaluateRange(ref context, ref range);
    }

    internal override double EvaluateDouble(ref global::ល.ail context) => this.gbm.EvaluateDouble(ref context);

    internal override void PrepareEvaluation(ref global::ល.ail context) => this.gbm.PrepareEvaluation(ref context);

    internal override DefinedNames.zz Accept(DefinedNames.ᝯ visitor) => visitor.ទ((DefinedNames.zz) this);

    internal Function GetCustomFunction() => this.gbm.CustomFunction();

    /// <summary>
    /// force is ORed with ᜨ(), so either one makes the target evaluate with the flag set.
    /// </summary>
    internal override DefinedNames.zz.aab EvaluateWithArgs(ref global::ល.ail context, int argumentCount, DefinedNames.zx arguments, bool force = false)
    {
      return this.gbm.EvaluateContent(ref context, argumentCount, arguments, this.ᜨ() | force);
    }

    internal string FormatName(bool plain) => this.gbm.FormatNameText(plain);

    internal override void Recalculate(ref global::ល.ail context) => this.gbm.Recalculate(ref context);

    /// <summary>
    /// engine.ᜧ selects between two passes. When it is false, the target may be swapped for a
    /// better-matching record. When it is true, as during LoadFromReader's rebinding pass, the
    /// target's own expression is rebound once. In both cases the flags and the hash are recomputed
    /// at the end, because the target may have changed.
    /// </summary>
    internal override void Rebind(global::ល engine)
    {
      if (!engine.ᜧ)
      {
        DefinedNames.DefinedName replacement = (DefinedNames.DefinedName) null;
        // Without a sheet there is nothing to resolve against, so replacement stays null and the
        // target is kept.
        if (this.ᜂ != null)
        {
          if (this.gbm.LocalSheet() != null)
          {
            // A sheet-local target without an expression is swapped for whatever FindName finds
            // for the same text with no scope; with no sheet qualifier in the text, that is the
            // workbook-level name.
            if (this.gbm.Expression() == null)
              replacement = this.ᜂ.foy.ᜠ().FindName(this.gbm.NameText(), (ox) null);
          }
          else
            replacement = this.ᜂ.foy.ᜠ().GetOrCreateNameText(this.gbm.NameText(), this.ᜂ, true);
        }
        // The swap is done only for a different record: dla on the new target and dlc on the old
        // one keep the pair balanced with ReleaseTarget and DetachFromBook.
        if (replacement != null && (object) replacement != (object) this.gbm)
        {
          replacement.dla();
          this.gbm.dlc();
          this.gbm = replacement;
        }
      }
      else
      {
        // TryStartCalc moves gec from -1 to 0 and fails if it is already in use, so names that
        // refer to each other are rebound only once. ResetCalcIndex returns gec to -1 afterwards.
        DefinedNames.zz expression = this.gbm.Expression();
        if (expression != null && expression.fyc() && this.gbm.TryStartCalc())
        {
          expression.Rebind(engine);
          this.gbm.ResetCalcIndex();
        }
      }
      // Flags are recomputed from the possibly new target with the same mask as the constructor;
      // RefreshHash follows because the hash uses the target's text.
      this.ᜀ(engine, NameReference.ComputeFlags(this.fyl(), this.gbm), this.gbm.GetFormulaFlags() & (ផ.ᜁ | ផ.ᜂ | ផ.ᜃ | ផ.ᜅ | ផ.ᜆ | ផ.ᜇ | ផ.ᜈ | ផ.ᜉ | ផ.ᜊ | ផ.ᜋ | ផ.ᜌ | ផ.ᜍ | ផ.ᜎ | ផ.ᜏ | ផ.ᜐ));
      this.RefreshHash();
    }

    internal void ExportValue(out alz value) => this.gbm.ExportValue(out value);

    /// <summary>
    /// The base detach runs first; the target's dlc() runs only when ᜭ() is zero, the same
    /// condition as in ReleaseTarget.
    /// </summary>
    internal override void DetachFromBook(global::ល engine)
    {
      base.DetachFromBook(engine);
      if (this.ᜭ() != 0U)
        return;
      this.gbm.dlc();
    }

    /// <summary>
    /// The name is written between the zz.ᜀ and zz.ᜁ calls for parent. Plain text is chosen when
    /// context.hdo.ifc() is non-null or context.hee is a ឝ, and then ᜁ appends whatever this node
    /// adds after the name.
    /// </summary>
    internal override void BuildFormulaText(ref global::ល.ail context, DefinedNames.zz parent, ref RunList text)
    {
      DefinedNames.zz.ᜀ(parent, ref text);
      bool external = context.hdo.ifc() != null;
      this.ResolveName(ref text, external || context.hee is DefinedNames.ឝ);
      this.ᜁ(ref context, ref text);
      DefinedNames.zz.ᜁ(parent, ref text);
    }

    /// <summary>
    /// Writes the kind, then the target's index plus one, so index 0 is written as 1; ᝥ() is the
    /// position EnsureSortedNames assigned to the name.
    /// </summary>
    internal override void WriteTokens(ref global::ល.ail context)
    {
      context.hep.ᜀ(this.fyl());
      context.hep.fxe(this.gbm.ᝥ() + 1);
      context.hep.ᜄ(2);
    }

    protected override DefinedNames.zz CloneFor(ref global::ល.aig state, DefinedNames.zs.ᜁ kind)
    {
      return (DefinedNames.zz) new DefinedNames.NameReference(kind, this.gbm, this.ᜂ);
    }

    /// <summary>
    /// The result is ᜃ alone unless DefinedNames.ᜂ accepts the kind and the target's formula flags
    /// carry ᜐ, in which case ᜅ is added.
    /// </summary>
    private static ផ ComputeFlags(DefinedNames.zs.ᜁ kind, DefinedNames.DefinedName name)
    {
      if (!DefinedNames.ᜂ(kind) || (name.GetFormulaFlags() & ផ.ᜐ) == 0)
        return ផ.ᜃ;
      return ផ.ᜃ | ផ.ᜅ;
    }

    /// <summary>
    /// Combines the kind, the sheet's base hash (or 79 when there is no sheet) and the hash of the
    /// target's text. Because the text hash is used, two references that IsSameReference treats as
    /// equal through IsSameNameText also get the same hash.
    /// </summary>
    private int ComputeHash()
    {
      return HashUtil.ᜀ((int) this.fyl(), this.ᜂ != null ? this.ᜂ.GetBaseHashCode() : 79, this.gbm.NameText().ᜑ());
    }
  }

  internal sealed partial class UnionNameReference : DefinedNames.zz
  {
    /// <summary>
    /// Equality is by object identity of all three parts: name, sheet and range. A null part
    /// matches only null.
    /// </summary>
    internal override bool IsSameReference(DefinedNames.zz other)
    {
      DefinedNames.UnionNameReference reference = (DefinedNames.UnionNameReference) other;
      return object.ReferenceEquals((object) this.gbo, (object) reference.gbo) && object.ReferenceEquals((object) this.ᜂ, (object) reference.ᜂ) && object.ReferenceEquals((object) this.gbp, (object) reference.gbp);
    }

    /// <summary>
    /// Starts from the kind and mixes in the base hash of each non-null part in the order sheet,
    /// range, name; null parts are skipped, not hashed as a constant.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = (int) this.fyl();
      if (this.ᜂ != null)
        hash = HashUtil.ᜀ(hash, this.ᜂ.GetBaseHashCode());
      if (this.gbp != null)
        hash = HashUtil.ᜀ(hash, this.gbp.GetBaseHashCode());
      if (this.gbo != null)
        hash = HashUtil.ᜀ(hash, this.gbo.GetBaseHashCode());
      return hash;
    }

    /// <summary>
    /// When a range is given, the formula flags come from range.ᜌ(); otherwise they come from the
    /// name, so name must be non-null in that case.
    /// </summary>
    internal UnionNameReference(DefinedNames.zs.ᜁ kind, DefinedNames.ᝮ sheet, DefinedNames.yv range, DefinedNames.DefinedName name)
      : base(kind, UnionNameReference.ComputeFlags(kind, sheet, range, name), range != null ? range.ᜌ() : name.GetFormulaFlags(), 0)
    {
      this.ᜂ = sheet;
      this.gbp = range;
      this.gbo = name;
    }

    [SpecialName]
    internal DefinedNames.DefinedName NameTarget() => this.gbo;

    [SpecialName]
    internal DefinedNames.yv RangeTarget() => this.gbp;

    [SpecialName]
    internal DefinedNames.ᝮ Sheet() => this.ᜂ;

    /// <summary>
    /// While ᜭ() is zero, dla is called on the sheet and on either the range or, when there is no
    /// range, the name. DetachFromBook later calls dlc on the same objects.
    /// </summary>
    internal override void ReleaseTargets()
    {
      if (this.ᜭ() == 0U)
      {
        this.ᜂ.dla();
        if (this.gbp != null)
          this.gbp.dla();
        else
          this.gbo.dla();
      }
      base.ReleaseTargets();
    }

    /// <summary>
    /// A name target is written with withSheet true, so a sheet-local name brings its own quoted
    /// sheet prefix; a range target writes itself.
    /// </summary>
    internal void ResolveName(ref RunList text, bool plain)
    {
      if (this.gbp == null)
        this.gbo.WriteName(ref text, true, plain);
      else
        this.gbp.ᜀ(ref text, plain);
    }

    /// <summary>
    /// Evaluation prefers the name target when gbo is set and falls back to the range. As in
    /// NameReference, result.gdf runs afterwards when ᜨ() holds.
    /// </summary>
    internal override void EvaluateValue(ref global::ល.ail context, DefinedNames.afa result)
    {
      if (this.gbo != null)
        this.gbo.EvaluateValue(ref context, result);
      else
        this.gbp.ᜀ(ref context, result);
      if (!this.ᜨ())
        return;
      result.gdf(ref context);
    }

    internal override void EvaluateReference(ref global::ល.ail context, DefinedNames.afa result)
    {
      if (this.gbo != null)
        this.gbo.EvaluateReference(ref context, result);
      else
        this.gbp.ᜁ(ref context, result);
      if (!this.ᜨ())
        return;
      result.gdf(ref context);
    }

    internal override void PrepareEvaluation(ref global::ល.ail context)
    {
      if (this.gbo != null)
        this.gbo.PrepareEvaluation(ref context);
      else
        this.gbp.ᜀ(ref context);
    }

    /// <summary>
    /// Dispatches to whichever target exists, passing ᜨ() ORed with force to either one.
    /// </summary>
    internal override DefinedNames.zz.aab EvaluateWithArgs(ref global::ល.ail context, int argumentCount, DefinedNames.zx arguments, bool force = false)
    {
      return this.gbo == null ? this.gbp.ᜀ(ref context, argumentCount, arguments, this.ᜨ() | force) : this.gbo.EvaluateContent(ref context, argumentCount, arguments, this.ᜨ() | force);
    }

    internal override DefinedNames.zz Accept(DefinedNames.ᝯ visitor) => visitor.ធ((DefinedNames.zz) this);

    internal Function GetCustomFunction() => this.gbo == null ? this.gbp.ᜁ() : this.gbo.CustomFunction();

    internal string FormatName(bool plain) => this.gbo == null ? this.gbp.ᜀ(plain) : this.gbo.FormatNameText(plain);

    internal override void Recalculate(ref global::ល.ail context)
    {
      if (this.gbo != null)
        this.gbo.Recalculate(ref context);
      else
        this.gbp.ᜁ(ref context);
    }

    internal override DefinedNames.ᝮ GetSheet() => this.ᜂ;

    /// <summary>
    /// For a range target, the canonical entry this.gbp.ᝪ()[this.gbp] replaces gbp when it is a
    /// different object. For a name target, a name marked as procedure (the orphaned flag) is
    /// replaced by the workbook-level name of the same text, which is created when missing. Each
    /// swap removes the node from the engine and adds it back, since GetHashCode depends on the
    /// parts. The flags are then recomputed.
    /// </summary>
    internal override void Rebind(global::ល engine)
    {
      ផ flags;
      if (this.gbp != null)
      {
        flags = this.gbp.ᜍ();
        // The lookup returns the collection's stored entry equal to gbp; when that is gbp itself,
        // nothing changes.
        DefinedNames.yv current = this.gbp.ᝪ()[this.gbp];
        if ((object) current != (object) this.gbp)
        {
          // Removal must happen before gbp changes so the engine can still find the node under its
          // old hash; it is re-added after the swap.
          engine.ᜄ((DefinedNames.zz) this);
          current.dla();
          this.gbp.dlc();
          this.gbp = current;
          engine.ᜀ((DefinedNames.zz) this);
        }
      }
      else
      {
        if (this.gbo.IsProcedure())
        {
          ReadContext context = this.ᜂ.ᜇ().ᜎ();
          // Looks for the workbook-level name with requireExpression false, so any existing record
          // with the text is reused. Only when none exists is a new one added, with builtIn true.
          DefinedNames.DefinedName replacement = context.ᜠ().GetOrCreateNameText(this.gbo.NameText(), (ox) null, false) ?? context.ᜠ().AddDefinedName(this.gbo.NameText(), (ox) null, true);
          replacement.dla();
          context.ᜥ().ᜄ((DefinedNames.zz) this);
          this.gbo.dlc();
          this.gbo = replacement;
          context.ᜥ().ᜀ((DefinedNames.zz) this);
        }
        // Same guarded single rebind of the target's expression as in NameReference.Rebind, used
        // only during the ᜧ pass.
        if (engine.ᜧ)
        {
          DefinedNames.zz expression = this.gbo.Expression();
          if (expression != null && expression.fyc() && this.gbo.TryStartCalc())
          {
            expression.Rebind(engine);
            this.gbo.ResetCalcIndex();
          }
        }
        flags = this.gbo.GetFormulaFlags();
      }
      // Unlike NameReference, this path never calls a hash refresh; the swaps above already
      // re-register the node around each change.
      this.ᜀ(engine, UnionNameReference.ComputeFlags(this.fyl(), this.ᜂ, this.gbp, this.gbo), flags);
    }

    internal void ExportValue(out alz value)
    {
      if (this.gbp != null)
        this.gbp.ᜀ(out value);
      else
        this.gbo.ExportValue(out value);
    }

    /// <summary>
    /// Mirrors ReleaseTargets: after the base detach, and only when ᜭ() is zero, dlc is called on
    /// the sheet and on either the range or the name.
    /// </summary>
    internal override void DetachFromBook(global::ល engine)
    {
      base.DetachFromBook(engine);
      if (this.ᜭ() != 0U)
        return;
      this.ᜂ.dlc();
      if (this.gbp != null)
        this.gbp.dlc();
      else
        this.gbo.dlc();
    }

    /// <summary>
    /// Three layouts. A range for which ᜊ().ᜈ() holds is written as sheet plus name, and that span
    /// is quoted when needed. With no context.hee, a sheet prefix is added unless the name is
    /// sheet-local. Otherwise, plain text is chosen the same way as in NameReference.
    /// </summary>
    internal override void BuildFormulaText(ref global::ល.ail context, DefinedNames.zz parent, ref RunList text)
    {
      DefinedNames.zz.ᜀ(parent, ref text);
      if (this.gbp != null && this.gbp.ᜊ().ᜈ())
      {
        // ᜂ.ᜁ writes the sheet part and reports whether it needs quoting; start marks where the
        // quoted span begins.
        bool quoted = this.ᜂ.ᜁ(ref context, ref text);
        int start = text.ᜇ();
        this.ResolveName(ref text, true);
        this.ᜁ(ref context, ref text);
        // The span from start is quoted either because the sheet part asked for it or because
        // DefinedNames.ᜀ decides the combined text needs it.
        if (quoted || DefinedNames.ᜀ(context.hfo(), ref text, start, text.ᜇ() - start, false))
          text.ᜀ(start, text.ᜇ() - start, '\'');
      }
      else
      {
        if (context.hee == null)
        {
          // A sheet-local name is skipped here because ResolveName writes its sheet through
          // WriteName with withSheet true; a range passes ᜉ(), and a name passes -1.
          if (this.gbo == null || !this.gbo.IsSheetLocal())
            this.ᜂ.ᜀ(ref context, this.gbp != null ? this.gbp.ᜉ() : -1, ref text, true);
          this.ResolveName(ref text, true);
        }
        else
        {
          bool external = context.hdo.ifc() != null;
          this.ResolveName(ref text, external || context.hee is DefinedNames.ឝ);
        }
        this.ᜁ(ref context, ref text);
      }
      DefinedNames.zz.ᜁ(parent, ref text);
    }

    /// <summary>
    /// Writes the kind, the sheet, the one-based index of the name (or of the range when there is
    /// no name), then a zero.
    /// </summary>
    internal override void WriteTokens(ref global::ល.ail context)
    {
      context.hep.ᜀ(this.fyl());
      context.hep.ᜀ(this.ᜂ);
      context.hep.fxe((this.gbo != null ? this.gbo.ᝥ() : this.gbp.ᝥ()) + 1);
      context.hep.fxe(0);
    }

    protected override DefinedNames.zz CloneFor(ref global::ល.aig state, DefinedNames.zs.ᜁ kind)
    {
      return (DefinedNames.zz) new DefinedNames.UnionNameReference(kind, this.ᜂ, this.gbp, this.gbo);
    }

    /// <summary>
    /// Always includes ᜃ and ᜄ, unlike NameReference.ComputeFlags. ᜅ is added when DefinedNames.ᜂ
    /// accepts the kind and the flags of the range (or of the name, when there is no range) contain
    /// ᜐ.
    /// </summary>
    private static ផ ComputeFlags(DefinedNames.zs.ᜁ kind, DefinedNames.ᝮ sheet, DefinedNames.yv range, DefinedNames.DefinedName name)
    {
      return !DefinedNames.ᜂ(kind) || ((range != null ? range.ᜌ() : name.GetFormulaFlags()) & ផ.ᜐ) == 0 ? ផ.ᜃ | ផ.ᜄ : ផ.ᜃ | ផ.ᜄ | ផ.ᜅ;
    }
  }

  internal sealed partial class DefinedName : 
    RecordBase<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection>,
    IName,
    DefinedNames.zu,
    IEquatableItem<DefinedNames.DefinedName>
  {
    /// <summary>
    /// A released record (ᝠ() zero), text that fails gdz.ᜆ(), or empty text gives "#InvalidIName!".
    /// A local name prints as sheet, '!', name, using the sheet's ToString without quoting.
    /// </summary>
    public override string ToString()
    {
      if (this.ᝠ() == 0U || !this.gdz.ᜆ() || this.gdz.ᜇ() == 0)
        return "#InvalidIName!";
      return this.geb != null ? this.geb.ToString() + "!" + (object) this.gdz : this.gdz.ToString();
    }

    /// <summary>
    /// Casts obj directly, so an object of another type throws InvalidCastException. It matches on
    /// the same three fields GetHashCode uses: text, sheet and local flag.
    /// </summary>
    public override bool Equals(object obj) => this.IsSameAs((DefinedNames.DefinedName) obj);

    /// <summary>
    /// EnsureSorted must run first, because ᝥ() is the position that EnsureSortedNames assigns
    /// through ᜈ when it builds the sorted array.
    /// </summary>
    int IName.Index
    {
      get
      {
        this.ᝮ();
        this.EnsureSorted();
        return this.ᝥ();
      }
    }

    string IName.Comment
    {
      // A stored null reads back as the empty string. The setter stores an empty string as null,
      // which is what makes WriteXml leave out the comment attribute.
      get => this.gdw == null ? string.Empty : this.gdw;
      set
      {
        this.ᝮ();
        this.gdw = value != string.Empty ? value : (string) null;
      }
    }

    /// <summary>
    /// With no expression, the text of a Name error is returned. Otherwise the expression is
    /// evaluated on the local sheet (or sheet 0) at row 0, column 0, and each kind of result is
    /// turned into a string.
    /// </summary>
    [SpecialName]
    internal string DisplayText()
    {
      if (this.gea == null)
        return this.ᝨ().ᜀ(ValueError.Name);
      ox sheet = this.geb ?? this.ᝫ().ᜂ(0);
      global::ល engine = this.ᝣ();
      global::ល.aik scope = engine.gzz();
      DefinedNames.afa value = engine.ᜀ(sheet, this.gea, 0, 0, false);
      // Any result kind not handled is replaced with a Value error and examined again, so the loop
      // goes around once more for that error.
      while (true)
      {
        switch (value.gdi())
        {
          case DefinedNames.ᢈ.ᜁ:
            RunList text = RunList.hwe;
            text.ᜀ(value.fxh, this.ᝨ());
            return text.ToString();
          case DefinedNames.ᢈ.ᜀ:
            return "";
          case DefinedNames.ᢈ.ᜄ:
            return this.ᝨ().ᜀ(value.fxx());
          case DefinedNames.ᢈ.ᜂ:
            return value.fxi.ToString();
          // These two kinds produce an object through scope.ᜀ; a null object gives the empty
          // string instead of a call on null.
          case DefinedNames.ᢈ.ᜅ:
            object rangeValue = value.ᜉ(ref scope.ᜀ).ᜎ(scope.ᜀ.hce.grv);
            return rangeValue == null ? "" : rangeValue.ToString();
          case DefinedNames.ᢈ.ᜇ:
            object arrayValue = value.ᜋ(ref scope.ᜀ).ᜎ(scope.ᜀ.hce.grv);
            return arrayValue == null ? "" : arrayValue.ToString();
          default:
            value.ᜃ(ValueError.Value);
            continue;
        }
      }
    }

    /// <summary>
    /// A workbook-level name returns its bare text. A local name is built as sheet name, optional
    /// quotes, '!' and name in the shared defaults.icz buffer, so the string must be taken before
    /// another member reuses that buffer.
    /// </summary>
    string IName.Name
    {
      get
      {
        this.ᝮ();
        if (this.geb == null)
          return this.gdz.ToString();
        DefaultsSource defaults = this.ᝬ();
        defaults.icz.ᜅ(0);
        RunList sheetName = this.geb.eps();
        defaults.icz.ᜁ(ref sheetName);
        if (DefinedNames.ᜀ(this.ᝨ(), ref sheetName, false))
          defaults.icz.ᜅ('\'');
        defaults.icz.ᜃ('!');
        defaults.icz.ᜁ(ref this.gdz);
        return defaults.icz.ToString();
      }
      // Null throws ArgumentNullException. For a local name, a leading "SheetName!" that matches
      // the name's own sheet is stripped. If the text then differs, it must not clash with another
      // name in the same scope and must parse as a legal name; otherwise ArgumentException is
      // thrown.
      set
      {
        this.ᝮ();
        if (value == null)
          throw new ArgumentNullException();
        ox sheet = this.LocalSheet();
        if (sheet != null)
        {
          RunList sheetName = sheet.eps();
          // Characters before '!' are compared one by one through ᝨ().ᜎ. With sheet "Data",
          // "Data!Total" matches for four characters; index then reaches the separator at 4, which
          // equals the sheet length, so value becomes "Total". "Dat!X" reaches the separator at 3,
          // short of the length 4, and is kept unchanged.
          int separator = value.IndexOf('!');
          if (separator >= 0)
          {
            int index = 0;
            while (true)
            {
              if (index == separator)
              {
                if (index == sheetName.ᜇ())
                  value = value.Substring(separator + 1);
                break;
              }
              if (index == sheetName.ᜇ() || this.ᝨ().ᜎ(sheetName.ᜄ(index)) != this.ᝨ().ᜎ(value[index]))
                break;
              ++index;
            }
          }
        }
        // When gdz.ᜇ(value) is true, the setter returns here, before the duplicate check and any
        // notification.
        if (this.gdz.ᜇ(value))
          return;
        // The lookup uses the sheet's Names for a local name and the workbook's Names otherwise,
        // so the same text is allowed in a different scope.
        IName existing = (sheet != null ? sheet.Names : this.ᝫ().Names)[value];
        if (existing != null && !object.ReferenceEquals((object) existing, (object) this))
          throw new ArgumentException("Setting SpreadsheetGear.IName.Name would create duplicate defined name");
        RunList newName = new RunList(value);
        DefaultsSource defaults = this.ᝬ();
        alz parsed = new alz(defaults.ift(), newName);
        if (parsed.ᜀ(defaults))
        {
          // The record key must be read while gdz still holds the old text, because base.ᜀ(key)
          // re-files the record from that old key after the text changes.
          uint key = this.ᝯ();
          this.gdz = newName;
          base.ᜀ(key);
          // Clears the sorted arrays, since the new text can move the name to another position;
          // the engine notifications follow.
          this.OwnerCollection().ResetCache();
          defaults.ict.emh.ᜂ(true);
          this.ᝬ().ict.gzy();
          this.ᝫ().ᜀ(akn.ᜅ);
        }
        else
          throw new ArgumentException("Illegal defined name.");
      }
    }

    public string RefersTo
    {
      get
      {
        this.ᝮ();
        DefaultsSource defaults = this.ᝬ();
        // Writes in the workbook's default reference style with forFile false, so references are
        // relative to the calc origin and not to row 0, column 0.
        this.WriteFormulaText(this.ᝬ().ifd(), false, ref defaults.icz);
        return defaults.icz.ToString();
      }
      // Null throws. The text is copied into the shared defaults.icy buffer and parsed with
      // fromFile false, so SetFormulaText notifies dependents and throws ArgumentException when
      // the formula does not parse.
      set
      {
        this.ᝮ();
        if (value == null)
          throw new ArgumentNullException();
        DefaultsSource defaults = this.ᝬ();
        defaults.icy.ᜅ(value);
        this.SetFormulaText(defaults.icy, defaults.ift(), false, this.ᝬ().ifd());
        this.ᝫ().ᜀ(akn.ᜅ);
      }
    }

    public string RefersToR1C1
    {
      get
      {
        this.ᝮ();
        DefaultsSource defaults = this.ᝬ();
        // Same as RefersTo, but the text is always written in R1C1 style, whatever the default is.
        this.WriteFormulaText(ReferenceStyle.R1C1, false, ref defaults.icz);
        return defaults.icz.ToString();
      }
      set
      {
        this.ᝮ();
        if (value == null)
          throw new ArgumentNullException();
        DefaultsSource defaults = this.ᝬ();
        defaults.icy.ᜅ(value);
        // Parses the text as R1C1 whatever the workbook default is.
        this.SetFormulaText(defaults.icy, defaults.ift(), false, ReferenceStyle.R1C1);
        this.ᝫ().ᜀ(akn.ᜅ);
      }
    }

    public IRange RefersToRange
    {
      get
      {
        this.ᝮ();
        // GetRange returns null for a name without an expression; a workbook-level name is
        // resolved against ᝫ().ekb().
        return this.GetRange(this.ScopeOrDefault());
      }
    }

    public bool Visible
    {
      get => this.IsVisible();
      set
      {
        this.ᝮ();
        // Returning early on an unchanged value avoids the ᜀ(akn.ᜅ) notification below.
        if (this.IsVisible() == value)
          return;
        this.SetVisible(value);
        this.ᝫ().ᜀ(akn.ᜅ);
      }
    }

    public void Delete()
    {
      this.ᝮ();
      // The record is kept, but its expression is removed. EnsureSortedNames then sorts it after
      // every name with an expression, outside the ger entries that Count, the indexers and
      // enumeration expose.
      this.DeleteCore();
      this.ᝫ().ᜀ(akn.ᜅ);
    }

    internal void DeleteCore() => this.SetFormula((DefinedNames.zz) null, true);

    /// <summary>
    /// gec starts at -1, the idle value that TryStartCalc requires; names are visible by default.
    /// </summary>
    internal DefinedName(DefinedNames.DefinedName.DefinedNameCollection collection)
      : base(collection)
    {
      this.gdz = RunList.hwe;
      this.gec = -1;
      this.SetVisible(true);
    }

    /// <summary>
    /// The function is looked up through the engine by the name's plain text, without the sheet
    /// prefix.
    /// </summary>
    [SpecialName]
    internal Function CustomFunction() => this.ᝬ().ict.ᜀ(this.FormatNameText(true));

    /// <summary>
    /// context.ᜀ must accept the expression before it is evaluated, and context.ᜁ releases it
    /// afterwards. A missing expression or a refused entry returns ᜁ | ᜂ without evaluating
    /// anything.
    /// </summary>
    internal DefinedNames.zz.aab EvaluateContent(ref global::ល.ail context, int argumentCount, DefinedNames.zx arguments, bool force)
    {
      if (this.gea != null && context.ᜀ((object) this.gea))
      {
        DefinedNames.zz.aab result = this.gea.EvaluateWithArgs(ref context, argumentCount, arguments, force);
        context.ᜁ((object) this.gea);
        return result;
      }
      return DefinedNames.zz.aab.ᜁ | DefinedNames.zz.aab.ᜂ;
    }

    internal string FormatNameText(bool plain)
    {
      return this.gdz.ᜌ(plain || !this.gdz.ᜉ() ? 0 : 6);
    }

    [SpecialName]
    internal bool IsBuiltIn() => (this.gdx & DefinedNames.DefinedName.afj.ᜀ) != 0;

    [SpecialName]
    internal void SetBuiltIn(bool value)
    {
      if (value)
        this.gdx |= DefinedNames.DefinedName.afj.ᜀ;
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜀ;
    }

    /// <summary>
    /// The byte stores the order plus one, so a fresh record (0) reads as -1, meaning no built-in
    /// index. SetSortOrder(5) stores 6 and reads back 5. Values from -1 to 254 round-trip; 255
    /// wraps to 0 and reads back as -1.
    /// </summary>
    [SpecialName]
    internal int SortOrder() => (int) this.gdv - 1;

    [SpecialName]
    internal void SetSortOrder(int value) => this.gdv = (byte) (value + 1);

    [SpecialName]
    internal DefinedNames.DefinedName.DefinedNameCollection OwnerCollection() => this.ᝪ();

    /// <summary>
    /// Reads the orphaned flag that HandleSheetDeletion sets when a local name cannot be moved to
    /// workbook scope; UnionNameReference.Rebind replaces such targets.
    /// </summary>
    [SpecialName]
    internal bool IsProcedure() => this.IsOrphaned();

    [SpecialName]
    internal bool HasCalcSlot() => this.gec >= 0;

    [SpecialName]
    internal bool IsEmpty() => this.gdz.ᜈ("");

    [SpecialName]
    internal bool IsSheetLocal() => this.IsLocal();

    /// <summary>
    /// False for empty text, or when the local sheet's Index is not below ᝫ().ᜰ().
    /// </summary>
    [SpecialName]
    internal bool IsValid() => (this.geb == null || this.geb.Index < this.ᝫ().ᜰ()) && this.gdz.ᜇ() != 0;

    [SpecialName]
    internal override DefinedNames.DefinedName Self() => this;

    [SpecialName]
    internal RunList NameText() => this.gdz;

    [SpecialName]
    internal ox LocalSheet() => this.geb;

    [SpecialName]
    internal DefinedNames.zz Expression() => this.gea;

    /// <summary>
    /// A name without an expression reports ផ.ᜀ, which is the value the reference constructors then
    /// mask.
    /// </summary>
    [SpecialName]
    internal ផ GetFormulaFlags() => this.gea == null ? ផ.ᜀ : this.gea.ᜏ();

    [SpecialName]
    internal ox ScopeOrDefault() => this.geb ?? this.ᝫ().ekb();

    /// <summary>
    /// The sorted cache is cleared first, so the name is dropped from geq even when it has no
    /// expression to release.
    /// </summary>
    internal override void ReleaseReferences()
    {
      this.ᝪ().ResetCache();
      if (this.gea == null)
        return;
      this.gea.ReleaseTarget();
    }

    /// <summary>
    /// The sheet prefix is written only for a local name when withSheet is set, and the prefixed
    /// form always appends the name with ᜁ whatever plain says. Without a prefix, plain chooses
    /// between the ᜁ and ᜂ appends.
    /// </summary>
    internal void WriteName(ref RunList text, bool withSheet, bool plain)
    {
      if (this.geb != null & withSheet)
      {
        int start = text.ᜇ();
        this.geb.ᜀ(ref text);
        // Only the characters written since start, the sheet part, are tested and quoted, before
        // the '!' is added.
        if (DefinedNames.ᜀ(this.ᝨ(), ref text, start, text.ᜇ() - start, false))
          text.ᜀ(start, text.ᜇ() - start, '\'');
        text.ᜃ('!');
        text.ᜁ(ref this.gdz);
      }
      else if (plain)
        text.ᜁ(ref this.gdz);
      else
        text.ᜂ(ref this.gdz);
    }

    /// <summary>
    /// Acts only on names local to a sheet whose Index lies in firstIndex..lastIndex. The formula
    /// is cleared with notification. If the record is still live, it is moved to workbook scope
    /// when no workbook-level name with that text exists; otherwise it stays local and is marked
    /// orphaned. For example, deleting sheet 2 turns its local "Total" into a global "Total" with
    /// no formula, unless a global "Total" already exists.
    /// </summary>
    internal void HandleSheetDeletion(int firstIndex, int lastIndex)
    {
      if (this.geb == null || firstIndex > this.geb.Index || this.geb.Index > lastIndex)
        return;
      this.SetFormula((DefinedNames.zz) null, true);
      // Clearing the formula can release the record; a released record is left alone.
      if (this.ᝠ() == 0U)
        return;
      if (this.ᝪ().GetOrCreateNameText(this.gdz, (ox) null, false) == null)
      {
        // Scope and the local flag are part of the record's identity, so the key is taken before
        // they change and the record is re-filed afterwards.
        uint key = this.ᝯ();
        this.geb = (ox) null;
        this.SetLocal(false);
        base.ᜀ(key);
        this.OwnerCollection().ResetCache();
      }
      else
        this.SetOrphaned(true);
      this.ᝬ().ict.gzy();
    }

    internal void EnsureSorted() => this.OwnerCollection().EnsureSortedNames();

    /// <summary>
    /// Clears text, expression and sheet without calling DetachFromBook on the expression, unlike
    /// ResetToEmpty.
    /// </summary>
    internal override void ResetFields()
    {
      base.ResetFields();
      this.gdz.ᜅ(0);
      this.gea = (DefinedNames.zz) null;
      this.geb = (ox) null;
    }

    /// <summary>
    /// Names with an expression sort before names without one, which lets EnsureSortedNames count
    /// ger as a leading run. Ties are broken by text, then by scope: a local name sorts before a
    /// global name of the same text, and two local names are ordered by sheet name. For example,
    /// global "B" with a formula, local "A" with a formula and "C" without one sort as A, B, C.
    /// </summary>
    internal int CompareTo(DefinedNames.DefinedName other)
    {
      if ((this.Expression() != null) != (other.Expression() != null))
        return this.Expression() == null ? 1 : -1;
      int result = RunList.ᜀ(ref this.gdz, ref other.gdz, this.ᝬ().ift());
      if (result != 0)
        return result;
      if (object.ReferenceEquals((object) this.geb, (object) other.geb) && this.IsLocal() == other.IsLocal())
        return 0;
      if (this.geb == null)
        return 1;
      return other.geb == null ? -1 : this.geb.ᜀ(other.geb.eps());
    }

    internal override void OnIndexChanged(DefinedNames.DefinedName other)
    {
    }

    internal void ResetCalcIndex() => this.gec = -1;

    /// <summary>
    /// Mixes text hash, the sheet's base hash (or 7 for no sheet) and 11 or 13 for the local flag,
    /// which are the same three parts IsSameAs compares.
    /// </summary>
    public override int GetHashCode()
    {
      return HashUtil.ᜀ(this.gdz.ᜑ(), this.geb != null ? this.geb.GetBaseHashCode() : 7, this.IsLocal() ? 11 : 13);
    }

    /// <summary>
    /// Besides identity, a match needs non-empty text, the same sheet object, the same local flag
    /// and equal text by ift().ᜅ.
    /// </summary>
    internal bool IsSameAs(DefinedNames.DefinedName other)
    {
      return object.ReferenceEquals((object) this, (object) other) || this.gdz.ᜇ() != 0 && object.ReferenceEquals((object) this.geb, (object) other.geb) && this.IsLocal() == other.IsLocal() && this.ᝬ().ift().ᜅ(ref this.gdz, ref other.gdz);
    }

    /// <summary>
    /// Compares text only, ignoring sheet and scope; NameReference equality depends on this looser
    /// test.
    /// </summary>
    internal bool IsSameNameText(DefinedNames.DefinedName other)
    {
      return object.ReferenceEquals((object) this, (object) other) || this.gdz.ᜇ() != 0 && this.ᝬ().ift().ᜅ(ref this.gdz, ref other.gdz);
    }

    /// <summary>
    /// context.ᜀ is the entry step that uses gec, and its matching exit call with wasActive and
    /// depth must follow every successful entry so gec is restored. A missing expression or a
    /// refused entry makes result a Name error. The other Evaluate methods below follow the same
    /// pattern.
    /// </summary>
    internal void EvaluateValue(ref global::ល.ail context, DefinedNames.afa result)
    {
      bool wasActive;
      int depth;
      if (this.gea != null && context.ᜀ((object) this, ref this.gec, out wasActive, out depth))
      {
        this.gea.EvaluateValue(ref context, result);
        context.ᜀ((object) this, ref this.gec, wasActive, depth);
      }
      else
        ((DefinedNames.zv) result).ᜁ(ref context, ValueError.Name);
    }

    internal void EvaluateReference(ref global::ល.ail context, DefinedNames.afa result)
    {
      bool wasActive;
      int depth;
      if (this.gea != null && context.ᜀ((object) this, ref this.gec, out wasActive, out depth))
      {
        this.gea.EvaluateReference(ref context, result);
        context.ᜀ((object) this, ref this.gec, wasActive, depth);
      }
      else
        ((DefinedNames.zv) result).ᜁ(ref context, ValueError.Name);
    }

    internal int EvaluateNumber(ref global::ល.ail context, ref double value)
    {
      bool wasActive;
      int depth;
      if (this.gea != null && context.ᜀ((object) this, ref this.gec, out wasActive, out depth))
      {
        int result = this.gea.EvaluateNumber(ref context, ref value);
        context.ᜀ((object) this, ref this.gec, wasActive, depth);
        return result;
      }
      // On failure the error goes to the context and 0 is returned as a placeholder.
      context.ᜀ(ValueError.Name);
      return 0;
    }

    internal int EvaluateCount(ref global::ល.ail context)
    {
      bool wasActive;
      int depth;
      if (this.gea != null && context.ᜀ((object) this, ref this.gec, out wasActive, out depth))
      {
        int result = this.gea.EvaluateCount(ref context);
        context.ᜀ((object) this, ref this.gec, wasActive, depth);
        return result;
      }
      context.ᜀ(ValueError.Name);
      return 0;
    }

    internal void EvaluateRange(ref global::ល.ail context, ref ox.rc range)
    {
      bool wasActive;
      int depth;
      if (this.gea != null && context.ᜀ((object) this, ref this.gec, out wasActive, out depth))
      {
        this.gea.EvaluateRange(ref context, ref range);
        context.ᜀ((object) this, ref this.gec, wasActive, depth);
      }
      else
        context.ᜀ(ref range, ValueError.Name);
    }

    internal double EvaluateDouble(ref global::ល.ail context)
    {
      bool wasActive;
      int depth;
      if (this.gea != null && context.ᜀ((object) this, ref this.gec, out wasActive, out depth))
      {
        double result = this.gea.EvaluateDouble(ref context);
        context.ᜀ((object) this, ref this.gec, wasActive, depth);
        return result;
      }
      context.ᜀ(ValueError.Name);
      return 0.0;
    }

    /// <summary>
    /// The expression is passed even when it is null, together with gec, ged and the Name error, so
    /// the context handles the empty case.
    /// </summary>
    internal void PrepareEvaluation(ref global::ល.ail context) => context.ᜀ(this.gea, ref this.gec, ref this.ged, ValueError.Name);

    /// <summary>
    /// TryStartCalc makes sure each name is visited once even through mutual references. The
    /// visitor's result replaces the expression with notification, between the ᜇ and ᜈ calls, and
    /// gec is reset afterwards so later passes can visit again.
    /// </summary>
    internal void Accept(DefinedNames.ᝯ visitor)
    {
      if (this.gea == null || !this.TryStartCalc())
        return;
      visitor.ᜇ();
      this.SetFormula(this.gea.Accept(visitor), true);
      this.ResetCalcIndex();
      visitor.ᜈ();
    }

    /// <summary>
    /// Same single-entry guard as Accept: a name already in progress (gec not -1) is skipped.
    /// </summary>
    internal void Recalculate(ref global::ល.ail context)
    {
      if (this.gea == null || !this.TryStartCalc())
        return;
      this.gea.Recalculate(ref context);
      this.ResetCalcIndex();
    }

    /// <summary>
    /// Writes '=' followed by the expression. File output is relative to row 0, column 0, while
    /// display text uses the calc origin. scope.ᜀ.her is set only for the duration of the write.
    /// Without an expression the buffer is cleared instead.
    /// </summary>
    internal void WriteFormulaText(ReferenceStyle style, bool forFile, ref RunList text)
    {
      if (this.Expression() != null)
      {
        text.ᜄ('=');
        DefaultsSource defaults = this.OwnerCollection().ᜊ();
        int row = 0;
        int column = 0;
        if (!forFile)
          this.GetCalcOrigin(out row, out column);
        global::ល.aik scope = defaults.ict.gzz();
        scope.ᜀ.her = true;
        defaults.ict.ᜀ(ref scope.ᜀ, this.ScopeOrDefault(), row, column, this.Expression(), style, ref text);
        scope.ᜀ.her = false;
      }
      else
        text.ᜅ(0);
    }

    internal void ExportValue(out alz value) => value = new alz(this.ᝬ().ift(), this.gdz);

    /// <summary>
    /// Text is copied into gdz before the state is applied, so ApplyBuiltInName in the state step
    /// can match it against the built-in table.
    /// </summary>
    internal void ApplyDefinition(RunList name, ox sheet, DefinedNames.zz expression, bool visible, bool builtIn, string comment = null, int functionGroup = 0)
    {
      this.gdz.ᜅ(ref name);
      this.ApplyDefinitionState(sheet, expression, visible, builtIn, comment, functionGroup);
    }

    /// <summary>
    /// Copies text, visibility, built-in status, comment and function group, but never the
    /// expression, which the caller supplies separately.
    /// </summary>
    internal void CopyFrom(DefinedNames.DefinedName source, ox sheet)
    {
      this.ApplyDefinition(source.NameText(), sheet, (DefinedNames.zz) null, source.Visible, source.IsBuiltIn(), source.gdw, (int) source.gdy);
    }

    internal void SetDefaultFlags()
    {
      this.SetFunction(true);
      this.SetMacro(true);
    }

    internal void ApplyDefinitionRef(ref alz name, ox sheet, bool visible, bool builtIn, string comment = null, int functionGroup = 0)
    {
      name.ᜂ(ref this.gdz);
      this.ApplyDefinitionState(sheet, (DefinedNames.zz) null, visible, builtIn, comment, functionGroup);
    }

    /// <summary>
    /// The local flag always follows whether sheet is null. functionGroup is cast to a byte, so
    /// only values from 0 to 255 survive. The formula is set without notification, and dld() runs
    /// last.
    /// </summary>
    internal void ApplyDefinitionState(ox sheet, DefinedNames.zz expression, bool visible, bool builtIn, string comment, int functionGroup)
    {
      this.geb = sheet;
      this.SetLocal(sheet != null);
      this.SetVisible(visible);
      this.gdw = comment;
      this.gdy = (byte) functionGroup;
      if (builtIn)
        this.ApplyBuiltInName();
      this.SetFormula(expression, false);
      this.dld();
    }

    /// <summary>
    /// A match in the built-in table sets the flag, the sort order and the table's own spelling of
    /// the text. With no match the order becomes -1 and the flag is cleared.
    /// </summary>
    private void ApplyBuiltInName()
    {
      int index = this.FindBuiltInIndex();
      this.SetSortOrder(this.FindBuiltInIndex());
      if (index >= 0)
      {
        this.gdx |= DefinedNames.DefinedName.afj.ᜀ;
        this.gdz.ᜅ(ref this.ᝬ().ift().ᜦ[index]);
      }
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜀ;
    }

    internal bool TryResolve(ox sheet, ref wl target)
    {
      return this.gea != null && this.gea.ឞ(sheet, ref target);
    }

    private int FindBuiltInIndex() => this.ᝨ().ᜅ(ref this.gdz);

    /// <summary>
    /// Returns null without an expression. Two expression types build the range directly at the
    /// calc origin; any other expression is evaluated, and its result is converted with gdm().
    /// </summary>
    internal IRange GetRange(ox sheet)
    {
      if (this.gea == null)
        return (IRange) null;
      global::ល engine = sheet.fpk();
      int row;
      int column;
      this.GetCalcOrigin(out row, out column);
      return this.gea is DefinedNames.ᡲ rangeExpression ? rangeExpression.ᜀ(sheet, row, column) : (this.gea is DefinedNames.ក areaExpression ? areaExpression.ᜀ(sheet, row, column) : engine.ᜀ(sheet, this.gea, row, column, false).gdm());
    }

    /// <summary>
    /// Reads attributes into this scratch record, then looks for an existing record equal to it
    /// (same text, sheet and local flag). When one exists, the fields are copied into that record
    /// and it is re-keyed, so the returned record may not be this. The formula text is parsed last,
    /// with fromFile true.
    /// </summary>
    private DefinedNames.DefinedName LoadFromXml(IStyleReader reader)
    {
      this.gdz.ᜅ(0);
      this.gdw = (string) null;
      this.gdy = (byte) 0;
      // Flags start as visible only; a hidden attribute clears that bit, and other attributes add
      // theirs.
      this.gdx = DefinedNames.DefinedName.afj.ᜂ;
      reader.ᜀ(new ChangeHandler(() => this.ReadAttribute(reader)));
      this.dld();
      DefinedNames.DefinedName result = this.ᝪ()[this];
      if (result == null)
      {
        result = this;
      }
      else
      {
        // The existing record's key is read before its fields are overwritten, so it can be
        // re-filed under the copied text and scope.
        uint key = result.ᝯ();
        result.gdv = this.gdv;
        result.gdw = this.gdw;
        result.gdy = this.gdy;
        result.gdx = this.gdx;
        result.gdz = this.gdz;
        result.geb = this.geb;
        ((RecordBase<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection>) result).ᜀ(key);
      }
      DefaultsSource defaults = this.ᝬ();
      reader.ᜀ(ref defaults.icy);
      if (defaults.icy.ᜇ() != 0)
      {
        // dla and dlc bracket the parse in try/finally, so dlc runs even when SetFormulaText
        // throws for a bad formula.
        result.dla();
        try
        {
          result.SetFormulaText(defaults.icy, reader.ᜆ(), true, ReferenceStyle.A1);
        }
        finally
        {
          result.dlc();
        }
      }
      return result;
    }

    private void ReadAttribute(IStyleReader reader)
    {
      switch (reader.cel())
      {
        case "name":
          string text = reader.ctm();
          // Names with the "_xlnm." prefix are stored without those six characters, take their
          // sort order from the built-in table and are marked built-in.
          if (!text.StartsWith("_xlnm."))
          {
            this.gdz.ᜅ(text);
            return;
          }
          this.gdz.ᜂ(text, 6, text.Length - 6);
          this.SetSortOrder(this.FindBuiltInIndex());
          this.gdx = this.gdx | DefinedNames.DefinedName.afj.ᜀ;
          return;
        case "comment":
          this.gdw = reader.ctm();
          return;
        case "customMenu":
        case "description":
        case "help":
        case "statusBar":
          reader.ᜦ();
          return;
        case "localSheetId":
          this.geb = this.ᝫ().ᜄ(reader.cev());
          this.SetLocal(true);
          return;
        // A false value falls through to break and leaves the visible bit set; publishToServer and
        // workbookParameter work the same way.
        case "hidden":
          if (!reader.ces())
            break;
          this.gdx = this.gdx & ~DefinedNames.DefinedName.afj.ᜂ;
          return;
        case "function":
        case "vbProcedure":
        case "xlm":
        case "functionGroupId":
        case "shortcutKey":
          reader.ᜦ();
          return;
        case "publishToServer":
          if (!reader.ces())
            break;
          this.gdx = this.gdx | DefinedNames.DefinedName.afj.ᜄ;
          return;
        case "workbookParameter":
          if (!reader.ces())
            break;
          this.gdx = this.gdx | DefinedNames.DefinedName.afj.ᜅ;
          return;
        // Attributes not listed here are handed to reader.ᜯ().
        default:
          reader.ᜯ();
          break;
      }
    }

    /// <summary>
    /// Built-in names get the "_xlnm." prefix back in the shared icy buffer. The name attribute is
    /// written before WriteFormulaText reuses that buffer, and the formula is written from offset
    /// 1, which drops the '=' that WriteFormulaText puts first.
    /// </summary>
    internal void WriteXml(IStyleWriter writer)
    {
      DefinedNames.DefinedName.afj flags = this.gdx;
      DefaultsSource defaults = this.ᝬ();
      writer.ᜁ("definedName");
      RunList name;
      if ((flags & DefinedNames.DefinedName.afj.ᜀ) != 0)
      {
        defaults.icy.ᜅ("_xlnm.");
        defaults.icy.ᜁ(ref this.gdz);
        name = defaults.icy;
      }
      else
        name = this.gdz;
      writer.ᜁ("name", ref name);
      if (this.gdw != null)
        writer.ᜂ("comment", this.gdw);
      if (this.IsLocal())
        writer.ᜀ("localSheetId", this.geb.Index);
      // The hidden attribute is written only when the visible bit is clear, matching
      // ReadAttribute, which clears that bit on hidden.
      if ((flags & DefinedNames.DefinedName.afj.ᜂ) == 0)
        writer.ᜀ("hidden", true);
      if ((flags & DefinedNames.DefinedName.afj.ᜄ) != 0)
        writer.ᜀ("publishToServer", true);
      if ((flags & DefinedNames.DefinedName.afj.ᜅ) != 0)
        writer.ᜀ("workbookParameter", true);
      if (this.Expression() != null)
      {
        this.WriteFormulaText(ReferenceStyle.A1, true, ref defaults.icy);
        writer.ᜁ(ref defaults.icy, 1, defaults.icy.ᜇ() - 1);
      }
      writer.ᜇ();
    }

    /// <summary>
    /// Unlike ResetFields, this detaches the expression from the book before dropping it, and it
    /// clears the local flag.
    /// </summary>
    internal override void ResetToEmpty()
    {
      this.ᝪ().ResetCache();
      this.gdz = RunList.hwe;
      this.geb = (ox) null;
      this.SetLocal(false);
      if (this.gea == null)
        return;
      this.gea.DetachFromBook(this.ᝫ().ᜥ());
      this.gea = (DefinedNames.zz) null;
    }

    private void GetCalcOrigin(out int row, out int column)
    {
      this.ᝫ().ejk.ᜂ().ᜀ(out row, out column);
    }

    /// <summary>
    /// Text that goes through the formula parser (always for file input, or when formula.ᜄ('=')
    /// holds) is parsed on the local sheet. Without a local sheet, file input uses sheet 0 and
    /// other input uses ᝫ().ekq(). A failed parse throws ArgumentException naming the name and its
    /// text. Other text is built by engine.ᜂ without the parser. defaults.ict.ᜐ() runs on every
    /// path, including the throw.
    /// </summary>
    internal void SetFormulaText(RunList text, aky settings, bool fromFile, ReferenceStyle style)
    {
      DefaultsSource defaults = this.OwnerCollection().ᜊ();
      try
      {
        alz formula = new alz(settings, text);
        global::ល engine = defaults.ict;
        if (fromFile || formula.ᜄ('='))
        {
          ox sheet = this.geb;
          if (sheet == null)
            sheet = fromFile ? this.ᝫ().ᜄ(0) : this.ᝫ().ekq();
          // File formulas are relative to row 0, column 0; other text uses the calc origin.
          int row = 0;
          int column = 0;
          if (!fromFile)
            this.GetCalcOrigin(out row, out column);
          DefinedNames.zz expression = engine.ᜀ(ref formula, sheet, row, column, global::អ.ᜁ, style, this.geb, global::ល.aig.aih.ᜂ, false, true, false, false);
          if (expression != null)
          {
            // Notification is skipped for file input.
            this.SetFormula(expression, !fromFile);
            return;
          }
        }
        else
        {
          this.SetFormula(engine.ᜂ(engine.ᜀ(ref formula, this.ᝫ())), true);
          return;
        }
        throw new ArgumentException(string.Format("Invalid defined name '{0}' formula: \"{1}\".", (object) this.gdz.ToString(), (object) text.ToString()));
      }
      finally
      {
        defaults.ict.ᜐ();
      }
    }

    /// <summary>
    /// Handles three transitions: gaining an expression (dla and a sorted-cache reset), replacing
    /// one, or losing one (dlc and a sorted-cache reset). The cache is reset only when presence
    /// changes, because that alone moves the name between the two parts of the sorted array. When
    /// both old and new are null, the first check returns, so expression is non-null in the first
    /// branch.
    /// </summary>
    internal void SetFormula(DefinedNames.zz expression, bool notify)
    {
      if (object.ReferenceEquals((object) this.gea, (object) expression))
        return;
      DefaultsSource defaults = this.ᝬ();
      defaults.ᜀ((DefinedNames.zu) this, this.gea);
      ផ previousFlags = ផ.ᜀ;
      bool wasVolatile = false;
      global::ល engine = defaults.ict;
      if (this.gea == null)
      {
        expression.ᜏ();
        this.gea = expression;
        // The new expression's target is released only when this record is live (ᝠ() non-zero).
        if (this.ᝠ() != 0U)
          expression.ReleaseTarget();
        this.dla();
        this.OwnerCollection().ResetCache();
      }
      else
      {
        // The old expression's flags and volatility are captured before it is detached, because
        // the notification below depends on them.
        previousFlags = this.gea.ᜏ();
        wasVolatile = this.gea.ᜱ();
        if (expression != null)
        {
          // The new expression is prepared and released before the old one is detached.
          expression.ᜏ();
          expression.ReleaseTarget();
          this.gea.DetachFromBook(engine);
          this.gea = expression;
        }
        else
        {
          this.gea.DetachFromBook(engine);
          this.gea = (DefinedNames.zz) null;
          this.dlc();
          this.OwnerCollection().ResetCache();
        }
      }
      if (!notify)
        return;
      // engine.gzv() runs when DefinedNames.ᜁ accepts the old flags or the old expression was ᜱ();
      // gzy() runs on every notifying change.
      if (DefinedNames.ᜁ(previousFlags) | wasVolatile)
        engine.gzv();
      engine.gzy();
    }

    /// <summary>
    /// gec == -1 means the name is idle. Claiming it sets 0 and returns true; callers must call
    /// ResetCalcIndex to free it again.
    /// </summary>
    internal bool TryStartCalc()
    {
      if (this.gec != -1)
        return false;
      this.gec = 0;
      return true;
    }

    internal void RecalcExpression()
    {
      if (this.gea == null || !this.gea.fyc())
        return;
      this.gea.Rebind(this.ᝬ().ict);
    }

    /// <summary>
    /// The options word packs 1 for hidden, 2 for function, 8 for macro, 32 for built-in, and the
    /// function group shifted left by 6 when it is below 64. ReadBinary unpacks the group with
    /// (options &amp; 4032) &gt;&gt; 6. A built-in name with a known sort order is written as a
    /// single character whose code is that order.
    /// </summary>
    internal void WriteBinaryRecord(IBinaryWriter writer)
    {
      writer.ᜀ(IBinaryWriter.ahc.Name);
      ushort options = 0;
      if (!this.IsVisible())
        options = (ushort) 1;
      if (this.IsFunction())
        options |= (ushort) 2;
      if (this.IsMacro())
        options |= (ushort) 8;
      if (this.gdy < (byte) 64)
        options |= (ushort) ((uint) this.gdy << 6);
      RunList name = this.gdz;
      if (this.IsBuiltIn())
      {
        options |= (ushort) 32;
        int sortOrder = this.SortOrder();
        if (sortOrder >= 0)
        {
          name = new RunList(1);
          name.ᜃ((char) sortOrder);
        }
      }
      writer.gjn((int) options);
      writer.gji(0);
      int length = name.ᜇ();
      // wide is 0 when name.ᜄ() holds and 1 otherwise; it is written just before the name and
      // passed to the name writer.
      int wide = name.ᜄ() ? 0 : 1;
      writer.gji(length);
      DefinedNames.zs.ᜃ formula = default(DefinedNames.zs.ᜃ);
      DefinedNames.zs.ᜃ extra = default(DefinedNames.zs.ᜃ);
      if (this.gea != null)
      {
        writer.gje().ict.ᜀ(this.gea, false, false, out formula, out extra);
        writer.gjn(formula.ᜁ());
      }
      else
        writer.gjn(0);
      writer.gjn(0);
      // Local names store sheet Index plus one and global names store 0; ReadBinary subtracts one,
      // so global names read back as -1 and get no sheet.
      writer.gjn(this.geb == null ? 0 : this.geb.Index + 1);
      writer.gji(0);
      writer.gji(0);
      writer.gji(0);
      writer.gji(0);
      writer.gji(wide);
      writer.ᜀ(ref name, length, wide);
      // The expression's bytes, and the extra bytes after them, are written only when the formula
      // part is non-empty.
      if (formula.ᜁ() != 0)
      {
        writer.ᜁ(formula.ᜀ(), 0, formula.ᜁ());
        if (extra.ᜁ() != 0)
          writer.ᜁ(extra.ᜀ(), 0, extra.ᜁ());
      }
      writer.ᜊ();
    }

    [SpecialName]
    private bool IsOrphaned() => (this.gdx & DefinedNames.DefinedName.afj.ᜁ) != 0;

    [SpecialName]
    private void SetOrphaned(bool value)
    {
      if (value)
        this.gdx |= DefinedNames.DefinedName.afj.ᜁ;
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜁ;
    }

    [SpecialName]
    private bool IsVisible() => (this.gdx & DefinedNames.DefinedName.afj.ᜂ) != 0;

    [SpecialName]
    private void SetVisible(bool value)
    {
      if (value)
        this.gdx |= DefinedNames.DefinedName.afj.ᜂ;
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜂ;
    }

    [SpecialName]
    private bool IsMacro() => (this.gdx & DefinedNames.DefinedName.afj.ᜆ) != 0;

    [SpecialName]
    private void SetMacro(bool value)
    {
      if (value)
        this.gdx |= DefinedNames.DefinedName.afj.ᜆ;
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜆ;
    }

    [SpecialName]
    private bool IsFunction() => (this.gdx & DefinedNames.DefinedName.afj.ᜇ) != 0;

    [SpecialName]
    private void SetFunction(bool value)
    {
      if (value)
        this.gdx |= DefinedNames.DefinedName.afj.ᜇ;
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜇ;
    }

    [SpecialName]
    private bool IsLocal() => (this.gdx & DefinedNames.DefinedName.afj.ᜃ) != 0;

    [SpecialName]
    private void SetLocal(bool value)
    {
      if (value)
        this.gdx |= DefinedNames.DefinedName.afj.ᜃ;
      else
        this.gdx &= ~DefinedNames.DefinedName.afj.ᜃ;
    }

    /// <summary>
    /// Replaces the formula with notification, but only while base.ᜁ holds.
    /// </summary>
    void DefinedNames.zu.ᜀ(global::ល engine, DefinedNames.zz expression)
    {
      if (!base.ᜁ)
        return;
      this.SetFormula(expression, true);
    }

    bool IEquatableItem<DefinedNames.DefinedName>.ឬ(DefinedNames.DefinedName other) => this.IsSameAs(other);

    [DefaultMember("Item")]
    internal sealed partial class DefinedNameCollection : 
      RecordBase<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection>.RecordEntry,
      INames,
      IEnumerable,
      IComparer<DefinedNames.DefinedName>
    {
      /// <summary>
      /// Only the first ger entries, the names with expressions, are reachable; a larger index
      /// throws IndexOutOfRangeException.
      /// </summary>
      IName INames.this[int index]
      {
        get
        {
          this.ᜌ();
          this.EnsureSortedNames();
          if (index >= 0 && index < this.ger)
            return (IName) this.geq[index];
          throw new IndexOutOfRangeException();
        }
      }

      /// <summary>
      /// Uses the shared icz buffer and no scope, so an unqualified text finds only the
      /// workbook-level name.
      /// </summary>
      IName INames.this[string name]
      {
        get
        {
          this.ᜌ();
          this.ᜊ().icz.ᜅ(name);
          return (IName) this.FindName(this.ᜊ().icz, (ox) null);
        }
      }

      int INames.Count
      {
        get
        {
          this.ᜌ();
          this.EnsureSortedNames();
          return this.ger;
        }
      }

      /// <summary>
      /// Adds at workbook scope using the default reference style, then raises the workbook's
      /// ᜀ(akn.ᜅ) notification.
      /// </summary>
      IName INames.Add(string name, string refersTo)
      {
        this.ᜌ();
        DefinedNames.DefinedName added = this.AddName(name, refersTo, this.ᜊ().ifd(), (ox) null);
        this.ᜉ().ᜀ(akn.ᜅ);
        return (IName) added;
      }

      IName INames.Add(string name, string refersTo, ReferenceStyle referenceStyle)
      {
        this.ᜌ();
        DefinedNames.DefinedName added = this.AddName(name, refersTo, referenceStyle, (ox) null);
        this.ᜉ().ᜀ(akn.ᜅ);
        return (IName) added;
      }

      /// <summary>
      /// True for any live record owned by this collection, including names without expressions
      /// that enumeration leaves out.
      /// </summary>
      bool INames.Contains(IName name)
      {
        this.ᜌ();
        if (name != null)
        {
          DefinedNames.DefinedName candidate = (DefinedNames.DefinedName) name;
          if (candidate.ᝠ() != 0U && object.ReferenceEquals((object) candidate.ᝪ(), (object) this))
            return true;
        }
        return false;
      }

      /// <summary>
      /// When geq holds trailing names without expressions, the first ger entries are copied into a
      /// new array, so enumeration sees only names with expressions.
      /// </summary>
      public IEnumerator GetEnumerator()
      {
        this.ᜌ();
        this.EnsureSortedNames();
        DefinedNames.DefinedName[] names = this.geq;
        if (this.ger != names.Length)
        {
          names = new DefinedNames.DefinedName[this.ger];
          el.ᜀ((Array) this.geq, (Array) names, this.ger);
        }
        return names.GetEnumerator();
      }

      internal DefinedNameCollection(ReadContext context)
        : base(context, 3)
      {
      }

      /// <summary>
      /// Looks up the name without adding a record. Text qualified with a sheet other than scope
      /// returns null; unqualified text takes scope as its sheet.
      /// </summary>
      [SpecialName]
      internal DefinedNames.DefinedName FindName(RunList text, ox scope)
      {
        ox sheet;
        alz name;
        if (this.TryParseName(ref text, out sheet, out name, this.ᜊ().ifd()))
        {
          if (sheet != null)
          {
            if (scope != null && !object.ReferenceEquals((object) sheet, (object) scope))
              return (DefinedNames.DefinedName) null;
          }
          else
            sheet = scope;
          return this.GetOrCreateName(ref name, sheet, false);
        }
        return (DefinedNames.DefinedName) null;
      }

      /// <summary>
      /// Null arguments throw. The loop body either returns or breaks, so it runs at most once and
      /// any parse failure or scope mismatch ends in ArgumentException. Unqualified text with no
      /// scope first reuses a name local to ᝫ().ekq() that already has a formula, then a
      /// workbook-level name, and only then creates a new record. The formula is then set between
      /// dla and dlc.
      /// </summary>
      internal DefinedNames.DefinedName AddName(string name, string refersTo, ReferenceStyle referenceStyle, ox scope)
      {
        if (name == null || refersTo == null)
          throw new ArgumentNullException();
        DefaultsSource defaults = this.ᜊ();
        defaults.icz.ᜅ(name);
        ox sheet;
        alz parsedName;
        while (this.TryParseName(ref defaults.icz, out sheet, out parsedName, referenceStyle))
        {
          if (sheet != null)
          {
            if (scope != null && !object.ReferenceEquals((object) sheet, (object) scope))
              break;
          }
          else
            sheet = scope;
          DefinedNames.DefinedName definedName = (DefinedNames.DefinedName) null;
          if (sheet == null)
            definedName = this.GetOrCreateName(ref parsedName, this.ᜉ().ekq(), true);
          if (definedName == null)
            definedName = this.GetOrCreateName(ref parsedName, sheet, false);
          if (definedName == null)
          {
            definedName = this.ᜐ();
            // builtIn true only asks ApplyBuiltInName to check the table; the flag is set only for
            // a match.
            definedName.ApplyDefinitionRef(ref parsedName, sheet, true, true, (string) null, 0);
          }
          defaults.icy.ᜅ(refersTo);
          definedName.dla();
          try
          {
            definedName.SetFormulaText(defaults.icy, defaults.ift(), false, referenceStyle);
          }
          finally
          {
            definedName.dlc();
          }
          return definedName;
        }
        throw new ArgumentException("Illegal defined name.");
      }

      internal void ShiftIndices(int firstIndex, int lastIndex)
      {
        this.ForEachUnordered(name => name.HandleSheetDeletion(firstIndex, lastIndex));
      }

      /// <summary>
      /// Does nothing while geq is cached. Otherwise it sorts a snapshot with CompareTo, numbers
      /// each name with ᜈ, and counts ger up to the first name without an expression; the loop then
      /// numbers the rest without counting. For example, five names of which three have formulas
      /// give ger 3 and indices 0 to 4.
      /// </summary>
      internal void EnsureSortedNames()
      {
        if (this.geq != null)
          return;
        DefinedNames.DefinedName[] names = this.ValuesUnordered;
        this.geq = names;
        if (names.Length > 1)
          alv.ᜀ<DefinedNames.DefinedName>(names, 0, names.Length, (IComparer<DefinedNames.DefinedName>) this, true);
        this.ger = 0;
        while (this.ger < names.Length)
        {
          DefinedNames.DefinedName name = names[this.ger];
          name.ᜈ(this.ger);
          if (name.Expression() == null)
          {
            int index = this.ger;
            while (++index < names.Length)
              names[index].ᜈ(index);
            break;
          }
          ++this.ger;
        }
      }

      /// <summary>
      /// Notification is off, so the engine is not told about each cleared name.
      /// </summary>
      internal void ClearAllFormulas() => this.ForEachUnordered(name => name.SetFormula((DefinedNames.zz) null, false));

      /// <summary>
      /// Skips originals where ᝩ() is set and reuses a target name of the same text. A new copy
      /// keeps its own orphaned and local bits and takes every other flag bit, the sort order and a
      /// translated expression from the original. original.ᜀ(copy) then links the two.
      /// </summary>
      private void CopyName(ox source, DefinedNames.DefinedName original, ox target, DefinedNames.ᝰ copier)
      {
        if (original.ᝩ() != null)
          return;
        DefinedNames.DefinedName copy = this.GetOrCreateNameText(original.NameText(), target, false);
        if (copy == null)
        {
          copy = this.ᜐ();
          copy.ApplyDefinition(original.NameText(), target, (DefinedNames.zz) null, original.Visible, false, original.gdw, (int) original.gdy);
          DefinedNames.DefinedName.afj copiedFlags = ~(DefinedNames.DefinedName.afj.ᜁ | DefinedNames.DefinedName.afj.ᜃ);
          copy.gdx = copy.gdx & ~copiedFlags | original.gdx & copiedFlags;
          copy.gdv = original.gdv;
          copier.ᜇ();
          copy.SetFormula(copier.ᜀ(original.Expression(), 0, 0, 0, 0, global::អ.ᜁ, target, false), false);
          copier.ᜈ();
        }
        ((RecordBase<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection>) original).ᜀ(copy);
        copier.ᜂ().ᜐ();
      }

      /// <summary>
      /// A name qualifies only with an expression, and when it is either local to sheet or global
      /// with an expression for which ᜀ(sheet) holds.
      /// </summary>
      private bool ReferencesSheet(DefinedNames.DefinedName name, ox sheet)
      {
        DefinedNames.zz expression = name.Expression();
        return expression != null && (object.ReferenceEquals((object) name.geb, (object) sheet) || name.geb == null && expression.ᜀ(sheet));
      }

      /// <summary>
      /// Within one book the matches are collected first because CopyName can add records to the
      /// very collection being iterated. Across books, copying happens during the iteration over
      /// the source collection.
      /// </summary>
      internal void CopyNamesToSheet(ox source, ox target, DefinedNames.ᝰ copier)
      {
        if (object.ReferenceEquals((object) source.foy, (object) target.foy))
        {
          List<DefinedNames.DefinedName> matches = new List<DefinedNames.DefinedName>();
          source.foy.ᜠ().ForEachUnordered(name =>
          {
            if (this.ReferencesSheet(name, source))
              matches.Add(name);
          });
          for (int index = 0; index < matches.Count; ++index)
            this.CopyName(source, matches[index], target, copier);
        }
        else
          source.foy.ᜠ().ForEachUnordered(name =>
          {
            if (this.ReferencesSheet(name, source))
              this.CopyName(source, name, target, copier);
          });
      }

      /// <summary>
      /// Despite the name, this only looks up. A probe from ᜐ() is filled with text, sheet and
      /// local flag and matched by equality. With requireExpression, a match without an expression
      /// counts as not found. The probe is handed back through ᜃ.
      /// </summary>
      internal DefinedNames.DefinedName GetOrCreateName(ref alz name, ox sheet, bool requireExpression)
      {
        DefinedNames.DefinedName probe = this.ᜐ();
        name.ᜂ(ref probe.gdz);
        probe.geb = sheet;
        probe.SetLocal(sheet != null);
        DefinedNames.DefinedName found = this[probe];
        if (found != null && found.Expression() == null && requireExpression)
          found = (DefinedNames.DefinedName) null;
        this.ᜃ(probe);
        return found;
      }

      internal DefinedNames.DefinedName GetOrCreateNameText(RunList name, ox sheet, bool requireExpression)
      {
        DefinedNames.DefinedName probe = this.ᜐ();
        // The probe's own text is saved and restored, so the probe handed back through ᜃ does not
        // keep the caller's RunList.
        RunList previousName = probe.gdz;
        probe.gdz = name;
        probe.geb = sheet;
        probe.SetLocal(sheet != null);
        DefinedNames.DefinedName found = this[probe];
        if (found != null && found.Expression() == null && requireExpression)
          found = (DefinedNames.DefinedName) null;
        probe.gdz = previousName;
        this.ᜃ(probe);
        return found;
      }

      internal void VisitNames(DefinedNames.ᝯ visitor)
      {
        this.ForEachUnordered(name => name.Accept(visitor));
      }

      /// <summary>
      /// Unlike the public members, the whole sorted array is returned, names without expressions
      /// included.
      /// </summary>
      internal DefinedNames.DefinedName[] NamesArray()
      {
        this.EnsureSortedNames();
        return this.geq;
      }

      /// <summary>
      /// The list is accepted only when its count equals Count, every record is live, and it is
      /// already in CompareTo order. Then ger counts its names with expressions, each name is
      /// numbered, and the list becomes the cached geq. Otherwise it returns and geq is kept.
      /// </summary>
      internal void SetNames(agw<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection> names)
      {
        DefinedNames.DefinedName previous = (DefinedNames.DefinedName) null;
        this.ger = 0;
        int count = names.Count;
        if (count != this.Count)
          return;
        for (int index = 0; index < count; ++index)
        {
          DefinedNames.DefinedName current = names.ᜀ(index);
          if (current.ᝠ() == 0U || previous != null && previous.CompareTo(current) > 0)
            return;
          if (current.Expression() != null)
            ++this.ger;
          current.ᜈ(index);
          previous = current;
        }
        this.geq = names.ToArray();
      }

      internal DefinedNames.DefinedName.DefinedNameCollection.SheetDefinedNames CreateSheetView(ox sheet) => new DefinedNames.DefinedName.DefinedNameCollection.SheetDefinedNames(sheet);

      /// <summary>
      /// Two passes over the first ger entries, one to count and one to fill, collect the names
      /// with expressions that are local to sheet by object identity; workbook-level names are not
      /// included.
      /// </summary>
      internal void GetNamesForSheet(ox sheet, out DefinedNames.DefinedName[] names)
      {
        this.EnsureSortedNames();
        int count = 0;
        for (int index = 0; index < this.ger; ++index)
        {
          if (object.ReferenceEquals((object) this.geq[index].geb, (object) sheet))
            ++count;
        }
        DefinedNames.DefinedName[] result = new DefinedNames.DefinedName[count];
        int position = 0;
        for (int index = 0; index < this.ger; ++index)
        {
          DefinedNames.DefinedName name = this.geq[index];
          if (object.ReferenceEquals((object) name.geb, (object) sheet))
            result[position++] = name;
        }
        names = result;
      }

      internal DefinedNames.DefinedName AddDefinedName(RunList name, ox sheet, bool builtIn)
      {
        DefinedNames.DefinedName added = this.ᜐ();
        added.ApplyDefinition(name, sheet, (DefinedNames.zz) null, true, builtIn, (string) null, 0);
        return added;
      }

      internal DefinedNames.DefinedName AddDefinedRef(alz name, ox sheet, bool builtIn)
      {
        DefinedNames.DefinedName added = this.ᜐ();
        added.ApplyDefinitionRef(ref name, sheet, true, builtIn, (string) null, 0);
        return added;
      }

      /// <summary>
      /// An index within the list returns its entry. A larger index with create appends new
      /// numbered records until it exists; for example, a count of 2 and index 4 add records 2, 3
      /// and 4. A negative index, or a missing one without create, calls ᜊ().ᜣ() and returns null.
      /// </summary>
      internal DefinedNames.DefinedName GetNameAt(agw<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection> names, int index, bool create)
      {
        if (index >= 0)
        {
          if (index < names.Count)
            return names.ᜀ(index);
          if (create)
          {
            while (index >= names.Count)
            {
              DefinedNames.DefinedName name = this.CreateNew();
              name.ᜈ(names.Count);
              names.ᜁ(name);
            }
            return names.ᜀ(index);
          }
        }
        this.ᜊ().ᜣ();
        return (DefinedNames.DefinedName) null;
      }

      internal override DefinedNames.DefinedName CreateNew() => new DefinedNames.DefinedName(this);

      /// <summary>
      /// The name is valid only if the whole text is consumed, the parsed name passes ᜀ, and the
      /// parser reports one of two kinds. The second kind also needs a sheet to resolve, while the
      /// first may leave sheet null.
      /// </summary>
      internal bool TryParseName(ref RunList text, out ox sheet, out alz name, ReferenceStyle referenceStyle)
      {
        sheet = (ox) null;
        name = new alz(this.ᜊ().ift(), text);
        alu parser = default(alu);
        DefinedNames.zs.ᜁ kind = parser.ᜀ(this.ᜊ(), ref name, 0, 0, referenceStyle, false);
        if (name.ᜇ())
        {
          name = parser.ᜃ;
          if (name.ᜀ(this.ᜊ()))
          {
            switch (kind)
            {
              case DefinedNames.zs.ᜁ.ᜡ:
                sheet = parser.ᜀ(this.ᜉ());
                return true;
              case DefinedNames.zs.ᜁ.ᜮ:
                sheet = parser.ᜀ(this.ᜉ());
                return sheet != null;
            }
          }
        }
        return false;
      }

      /// <summary>
      /// Each definedName element is loaded, and the record LoadFromXml returns is recorded on the
      /// reader. Other elements go to reader.ceo(). Rebinding runs after all elements are read, so
      /// every name exists first. engine.ᜧ is set for the pass, which sends NameReference.Rebind
      /// down its single-rebind branch.
      /// </summary>
      internal void LoadFromReader(IStyleReader reader)
      {
        bool needsRebind = false;
        reader.ᜁ(new ChangeHandler(() =>
        {
          if (reader.cem() == "definedName")
          {
            DefinedNames.DefinedName name = this.ᜐ();
            name = name.LoadFromXml(reader);
            reader.ᜇ().cri.ᜃ.ᜁ(name);
            DefinedNames.zz expression = name.Expression();
            if (expression == null || !expression.fyc())
              return;
            needsRebind = true;
          }
          else
            reader.ceo();
        }));
        if (!needsRebind)
          return;
        agw<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection> loaded = reader.ᜇ().cri.ᜃ;
        global::ល engine = this.ᜇ();
        engine.ᜧ = true;
        for (int index = 0; index < loaded.Count; ++index)
        {
          DefinedNames.zz expression = loaded.ᜀ(index).Expression();
          if (expression != null && expression.fyc())
            expression.Rebind(engine);
        }
        engine.ᜧ = false;
      }

      /// <summary>
      /// Writes nothing when there are no records or the first sorted name has no expression.
      /// Otherwise only the leading run of names with expressions is written.
      /// </summary>
      internal void WriteXmlNames(IStyleWriter writer)
      {
        if (this.Count == 0)
          return;
        this.EnsureSortedNames();
        DefinedNames.DefinedName[] names = this.geq;
        if (names.Length == 0 || names[0].Expression() == null)
          return;
        writer.ᜁ("definedNames");
        for (int index = 0; index < names.Length && names[index].Expression() != null; ++index)
          names[index].WriteXml(writer);
        writer.ᜇ();
      }

      /// <summary>
      /// Reads the fields in the order WriteBinaryRecord writes them. The record at reader.gia is
      /// created if needed, and its key is kept before the text is read. The built-in status is
      /// worked out: a one-character name is looked up by code, and any other by text. A name that
      /// parses as an A1 reference gets a leading '_', as "A1" becomes "_A1". The record is then
      /// re-keyed and the formula parsed.
      /// </summary>
      internal void ReadBinary(IBinaryWriter reader)
      {
        reader.gib = true;
        ushort options = reader.ᜠ();
        reader.gjk();
        int nameLength = reader.gjk();
        int formulaSize = reader.ᜠ();
        reader.gjg(2);
        int sheetIndex = reader.gjo() - 1;
        ox sheet = sheetIndex >= 0 ? reader.gjd().ᜄ(sheetIndex) : (ox) null;
        reader.gjk();
        int descriptionLength = reader.gjk();
        int helpLength = reader.gjk();
        reader.gjk();
        int encoding = reader.gjk();
        DefinedNames.DefinedName name = this.GetNameAt(reader.ghz.ᜃ, reader.gia, true);
        uint previousKey = name.ᝯ();
        reader.ᜀ(nameLength, encoding, ref name.gdz);
        if (nameLength == 1)
        {
          int builtInIndex = this.ᜊ().ift().ᜄ(ref name.gdz);
          if (builtInIndex >= 0)
          {
            name.SetSortOrder(builtInIndex);
            options |= (ushort) 32;
          }
        }
        else
        {
          int builtInIndex = name.FindBuiltInIndex();
          name.SetSortOrder(builtInIndex);
          if (builtInIndex >= 0)
            options |= (ushort) 32;
        }
        alz parsedName = new alz(this.ᜊ().ift(), name.gdz);
        als reference;
        if (parsedName.ᜀ(0, 0, out reference, ReferenceStyle.A1))
          name.gdz.ᜁ(0, '_');
        bool visible = ((int) options & 1) == 0;
        name.ApplyDefinitionState(sheet, (DefinedNames.zz) null, visible, false, (string) null, ((int) options & 4032) >> 6);
        if (((int) options & 2) != 0)
          name.SetFunction(true);
        if (((int) options & 8) != 0)
          name.SetMacro(true);
        if (((int) options & 32) != 0)
          name.gdx |= DefinedNames.DefinedName.afj.ᜀ;
        // Each clash with an existing name adds another '_' and drops the built-in status: "Total"
        // becomes "_Total", then "__Total" if that exists too.
        while (this[name] != null)
        {
          name.gdz.ᜁ(0, '_');
          name.SetSortOrder(-1);
          name.gdx &= ~DefinedNames.DefinedName.afj.ᜀ;
        }
        ((RecordBase<DefinedNames.DefinedName, DefinedNames.DefinedName.DefinedNameCollection>) name).ᜀ(previousKey);
        if (formulaSize != 0)
          name.SetFormula(this.ᜊ().ict.ᜀ(formulaSize, reader, (DefinedNames.yv) null, true, true, global::អ.ᜁ, sheet, true, false, false, false), false);
        // Description and help strings are read into the shared icz buffer only to move past them;
        // their text is not kept.
        if (descriptionLength != 0)
          reader.ᜀ(descriptionLength, (int) reader.gjk(), ref this.ᜊ().icz);
        if (helpLength != 0)
          reader.ᜀ(helpLength, (int) reader.gjk(), ref this.ᜊ().icz);
        if (previousKey != 0U)
          ((global::ក) reader).ᜃ = true;
        ++reader.gia;
        reader.gib = false;
      }

      /// <summary>
      /// Clears the sorted array and, once any sheet view exists (gep), each sheet's cached array.
      /// A sheet view fills its array through GetNamesForSheet, which builds geq first, so
      /// returning early when geq is already null skips no filled view.
      /// </summary>
      internal void ResetCache()
      {
        if (this.geq == null)
          return;
        this.geq = (DefinedNames.DefinedName[]) null;
        if (!this.gep)
          return;
        for (int count = this.ᜉ().ᜰ(), index = 0; index < count; ++index)
        {
          DefinedNames.DefinedName.DefinedNameCollection.SheetDefinedNames sheetNames = this.ᜉ().ᜂ(index).ent;
          if (sheetNames != null)
            sheetNames.InvalidateCache();
        }
      }

      internal void RefreshAll() => this.ForEachUnordered(name => name.RecalcExpression());

      /// <summary>
      /// Iterates geq directly, with no EnsureSortedNames call, so the array must already be built;
      /// every record is written, names without expressions included.
      /// </summary>
      internal void WriteBinaryNames(IBinaryWriter writer)
      {
        foreach (DefinedNames.DefinedName name in this.geq)
          name.WriteBinaryRecord(writer);
      }

      int IComparer<DefinedNames.DefinedName>.Compare(DefinedNames.DefinedName x, DefinedNames.DefinedName y) => x.CompareTo(y);

      internal sealed partial class SheetDefinedNames : INames, IEnumerable
      {
        /// <summary>
        /// Indexes this sheet's local names with expressions, loaded lazily; an out-of-range index
        /// throws IndexOutOfRangeException.
        /// </summary>
        public IName this[int index]
        {
          get
          {
            this.EnsureLoaded();
            this.LoadNames();
            if (index >= 0 && index < this.ges.Length)
              return (IName) this.ges[index];
            throw new IndexOutOfRangeException();
          }
        }

        /// <summary>
        /// Scoped to this sheet, so a text qualified with another sheet's name yields null.
        /// </summary>
        IName INames.this[string name]
        {
          get
          {
            this.EnsureLoaded();
            this.Defaults().icz.ᜅ(name);
            return (IName) this.Collection().FindName(this.Defaults().icz, this.geu);
          }
        }

        public int Count
        {
          get
          {
            this.EnsureLoaded();
            this.LoadNames();
            return this.ges.Length;
          }
        }

        IName INames.Add(string name, string refersTo)
        {
          this.EnsureLoaded();
          DefinedNames.DefinedName added = this.Collection().AddName(name, refersTo, this.Defaults().ifd(), this.geu);
          this.Collection().ᜉ().ᜀ(akn.ᜅ);
          return (IName) added;
        }

        IName INames.Add(string name, string refersTo, ReferenceStyle referenceStyle)
        {
          this.EnsureLoaded();
          DefinedNames.DefinedName added = this.Collection().AddName(name, refersTo, referenceStyle, this.geu);
          this.Collection().ᜉ().ᜀ(akn.ᜅ);
          return (IName) added;
        }

        /// <summary>
        /// Checks ᝡ() and that the name's sheet is this view's sheet by identity; the owning
        /// collection is not compared.
        /// </summary>
        bool INames.Contains(IName name)
        {
          this.EnsureLoaded();
          if (name != null)
          {
            DefinedNames.DefinedName candidate = (DefinedNames.DefinedName) name;
            if (candidate.ᝡ() != 0U && object.ReferenceEquals((object) candidate.geb, (object) this.geu))
              return true;
          }
          return false;
        }

        public IEnumerator GetEnumerator()
        {
          this.EnsureLoaded();
          this.LoadNames();
          return this.ges.GetEnumerator();
        }

        /// <summary>
        /// Setting gep on the collection makes ResetCache walk the sheets and invalidate their
        /// views from now on.
        /// </summary>
        internal SheetDefinedNames(ox sheet)
        {
          this.geu = sheet;
          this.Collection().gep = true;
        }

        internal void EnsureLoaded() => this.geu.epn();

        /// <summary>
        /// Built once from the book's sorted array and kept until ResetCache calls InvalidateCache.
        /// </summary>
        internal void LoadNames()
        {
          if (this.ges != null)
            return;
          this.geu.foy.ᜠ().GetNamesForSheet(this.geu, out this.ges);
        }

        internal void InvalidateCache() => this.ges = (DefinedNames.DefinedName[]) null;

        [SpecialName]
        private DefaultsSource Defaults() => this.geu.fow;

        [SpecialName]
        private DefinedNames.DefinedName.DefinedNameCollection Collection() => this.geu.foy.ᜠ();
      }
    }
  }
}
