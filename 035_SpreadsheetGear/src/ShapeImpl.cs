using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using System;
using System.Collections.Generic;

internal partial class DrawingShapes : ShapeBase
{
  internal partial class ShapeImpl : IShape, IDrawingShape, IShapeWriter, ShapeBase, TextBody.IShapeSerializable, IShapeContainer
  {
    /// <summary>
    /// constructor for new Shape
    /// </summary>
    /// <param name="m">Model for this guy</param>
    internal ShapeImpl(Worksheet2 m, ShapeList2 par, ShapeImpl g)
    {
      // Constructing a shape counts it in its list. RemoveShape undoes this with AdjustCount(-1),
      // but only on the child and patriarch paths.
      _worksheet = m;
      _shapes = par;
      _parentGroup = g;
      _properties = new PropertySet.PropertyTable(this);
      // A shape built with no list is not counted anywhere.
      if (par != null)
        par.AdjustCount(1);
    }

    /// <summary>
    /// Create a copy of this shape and anything this guy owns.  Used when pasting shapes.
    /// </summary>
    internal ShapeImpl CloneShape(Worksheet2 model, ShapeList2 masterList, ShapeImpl groupBelongsTo, bool copyObj)
    {
      // The object id is taken only when there is a drawing object to copy and copyObj is set.
      // Otherwise the object copied below gets id 0.
      int copyObjID = 0;
      if (this._obj != null && copyObj)
        copyObjID = model.NextObjID();

      // A new shape id is always drawn from the target model, even when the copy keeps the
      // source's kid id.
      int newShapeID = model.NextShapeID(); 

      ShapeImpl newShape = new ShapeImpl(model, masterList, groupBelongsTo);
      newShape._shapeID = newShapeID;
      // With no master list there is no place to allocate a kid id, so the copy keeps this shape's
      // _id.
      newShape._id = (masterList != null) ? masterList.AllocateKidID() : this._id;

      if (this._chart != null)
        newShape._chart = this._chart.Copy(model, newShape);

      // Children are copied before this shape's anchors, with the new shape as their parent. When
      // the target group has child shapes, they are passed along as the list the copies go into.
      if (this._childShapes != null)
        this._childShapes.CopyInto(masterList, groupBelongsTo != null ? groupBelongsTo._childShapes : null, newShape, ref newShape._childShapes);
      
      if (this._clientAnchor != null)
        newShape._clientAnchor = this._clientAnchor.Copy(newShape);
      if (this._groupAnchor != null)
        newShape.GetGroupAnchor().CopyFrom(this._groupAnchor);
      
      // The drawing object is copied whether or not copyObj is set. copyObj only decides if it
      // gets a fresh id.
      if (this._obj != null)
        newShape._obj = this._obj.Copy(newShape, copyObjID);
      
      newShape._clientData = this._clientData;
      
      newShape._flags = this._flags;

      if (this._text != null)
        newShape._text = this._text.Copy(newShape);

      // This replaces the table made by the constructor. It is created bound to the new shape
      // first, then filled from the source.
      newShape._properties = new PropertySet.PropertyTable(newShape);
      newShape._properties.CopyFrom(this._properties);

      // copy geometry shape style data
      if (this._style != null)
        newShape._style = new ShapeStyle(this._style);

      newShape._type = this._type;

      return newShape;
    }

    /// <summary>
    /// Gets or sets the left position of the shape in points.
    /// </summary>
    public double Left
    {
      get
      {
        EnsureCurrent();
        // Without a client anchor, the position is derived from the parent group. This branch
        // therefore requires _parentGroup and its group anchor to be set.
        if (_clientAnchor != null)
          return _clientAnchor.LeftInPoints();
        else
        {
          double groupLeft   = _parentGroup.Left;
          double groupWidth  = _parentGroup.Width;
          return
            groupLeft +
            ((_groupAnchor.FromLeft() - _parentGroup._groupAnchor.ToLeft()) / (double)_parentGroup._groupAnchor.ToRowOffset())*
            groupWidth;
        }
      }
      set
      {
        EnsureCurrent();
        // The placement is only marked dirty when the anchor reports an actual change. Without a
        // client anchor, the value is ignored.
        if (_clientAnchor != null && _clientAnchor.SetLeftInPoints(value))
          SetDirty(ShapeChange.ePlacement);
      }
    }

    /// <summary>
    /// Gets the shape's line formatting.
    /// </summary>
    /// <value>
    /// A <b><see cref="ILineFormat"/></b> object that contains properties that specify the line 
    /// style, unique color, and weight of a shape.
    /// </value>
    /// <a name="LineFormat"></a>
    public ILineFormat Line
    {
      get 
      {
        // A new wrapper is returned on every call, so two reads are not the same instance.
        return new LineFormatImpl(this);
      }
    }

    /// <summary>
    /// Default for a shape's LockAspectRatio
    /// </summary>
    private uint LockDefault
    {
      get
      {
        // Only pictures get a non-zero default, so their aspect ratio reads as locked until it is
        // set explicitly.
        return (Type == ShapeType.Picture) 
          ? 0x00800080u
          : 0;
      }
    }

    /// <summary>
    /// Gets a Boolean value indicating whether the picture is locked at its original proportions.
    /// </summary>
    /// <value>True if the picture is locked at its original proportions.</value>
    /// <a name="LockAspectRatio"></a>
    public bool LockAspectRatio 
    {
      get 
      {
        EnsureCurrent();
        // The bit under mask 128 is read. When the property is absent, LockDefault supplies the
        // value.
        return (Properties.Bool_GetDefault(PropertySet.PropertyId.LockAspectRatio, 128u, LockDefault));
      }
      set 
      {
        EnsureCurrent();
        Properties.Bool_Set(PropertySet.PropertyId.LockAspectRatio, 128u, value);
        SetDirty(ShapeChange.eLocking);
      }
    }

    /// <summary>
    /// Locks the shape to prevent editing.
    /// </summary>
    /// <value><b>true</b> to lock the shape. The default value is false.</value>
    /// <a name="Locked"></a>
    public bool Locked 
    {
      get
      {
        EnsureCurrent();
        // Shapes without a drawing object report unlocked, and the setter ignores them.
        if (_obj != null)
        {
          // The object must be loaded before its locked flag can be read.
          _obj.RequireLoaded();
          return _obj.GetLocked();
        }
        else
          return false;
      }

      set 
      {
        EnsureCurrent();
        if (_obj != null)
        {
          _obj.RequireLoaded();
          // The shape is only marked dirty when the flag actually changes.
          if (_obj.GetLocked() != value) 
          {
            _obj.SetLocked(value);
            SetDirty(ShapeChange.eLocking);
          }
        }
      }
    }

    /// <summary>
    /// internal getter for Name property.
    /// </summary>
    /// <value>The shape name</value>
    /// <a name="Name"></a>
    public string Name
    {
      get 
      {
        EnsureCurrent();
        string name = null;
        int tmp;
        PropertySet pv = _properties.Find(PropertySet.PropertyId.WzName, out tmp);
        // A stored empty name counts the same as no name, and falls through to the generated
        // default.
        if (pv != null)
          name = (pv.GetStringZ());
        
        if (name == null || name.Length == 0)
        {
          string space = " ";
          string baseName;
          // A drawing object whose type is not an auto shape supplies its own base name.
          if (_obj != null && ToShapeType(_obj.GetObjType()) != ShapeType.AutoShape)
          {
            baseName = _obj.GetBaseName();
          }
          else if (_type == PresetGeometry.NotPrimitive)
          {
            // Non-primitive geometry is named "Group" when it has children, otherwise "Freeform".
            baseName = (_childShapes == null) ? "Freeform" : "Group";
          }
          else
          {
            AutoShapeType st = ToAutoShapeType(_type);
            switch (st)
            {
              case AutoShapeType.Rectangle:
              case AutoShapeType.Oval:
              case AutoShapeType.Arc:
                baseName = st.ToString();
                break;
              default:
                ShapeType shat = ToShapeType(_type);
                switch (shat)
                {
                  case ShapeType.AutoShape:
                  case ShapeType.Callout:
                    switch (st)
                    {
                      case AutoShapeType.NoSymbol:
                        baseName = "\"No\" Symbol"; break;
                      case AutoShapeType.LeftRightArrow:
                        baseName = "Left-RightArrow"; break;
                      case AutoShapeType.LeftUpArrow:
                        baseName = "Left-UpArrow"; break;
                      case AutoShapeType.UpDownArrow:
                        baseName = "Up-DownArrow"; break;
                      case AutoShapeType.LeftRightUpArrow:
                        baseName = "Left-Right-UpArrow"; break;
                      case AutoShapeType.BentUpArrow:
                        baseName = "Bent-UpArrow"; break;
                      case AutoShapeType.FlowchartOffpageConnector:
                        baseName = "Flowchart: Off-pageConnector"; break;
                      case AutoShapeType.FlowchartProcess:
                      case AutoShapeType.FlowchartAlternateProcess:
                      case AutoShapeType.FlowchartDecision:
                      case AutoShapeType.FlowchartData:
                      case AutoShapeType.FlowchartPredefinedProcess:
                      case AutoShapeType.FlowchartInternalStorage:
                      case AutoShapeType.FlowchartDocument:
                      case AutoShapeType.FlowchartMultidocument:
                      case AutoShapeType.FlowchartTerminator:
                      case AutoShapeType.FlowchartPreparation:
                      case AutoShapeType.FlowchartManualInput:
                      case AutoShapeType.FlowchartManualOperation:
                      case AutoShapeType.FlowchartConnector:
                      case AutoShapeType.FlowchartCard:
                      case AutoShapeType.FlowchartPunchedTape:
                      case AutoShapeType.FlowchartSummingJunction:
                      case AutoShapeType.FlowchartOr:
                      case AutoShapeType.FlowchartCollate:
                      case AutoShapeType.FlowchartSort:
                      case AutoShapeType.FlowchartExtract:
                      case AutoShapeType.FlowchartMerge:
                      case AutoShapeType.FlowchartStoredData:
                      case AutoShapeType.FlowchartDelay:
                      case AutoShapeType.FlowchartSequentialAccessStorage:
                      case AutoShapeType.FlowchartMagneticDisk:
                      case AutoShapeType.FlowchartDirectAccessStorage:
                      case AutoShapeType.FlowchartDisplay:
                        // Only the first separator inserted into a flowchart name is ": ". After
                        // one use, space is reset to " " for any later insertions.
                        space = ": ";
                        baseName = st.ToString(); break;
                      case AutoShapeType.Star4Point:
                        baseName = "4-PointStar"; break;
                      case AutoShapeType.Star5Point:
                        baseName = "5-PointStar"; break;
                      case AutoShapeType.Star8Point:
                        baseName = "8-PointStar"; break;
                      case AutoShapeType.Star16Point:
                        baseName = "16-PointStar"; break;
                      case AutoShapeType.Star24Point:
                        baseName = "24-PointStar"; break;
                      case AutoShapeType.Star32Point:
                        baseName = "32-PointStar"; break;
                      case AutoShapeType.UTurnArrow:
                        baseName = "U-TurnArrow"; break;
                      case AutoShapeType.ActionButtonBackorPrevious:
                        baseName = "Action Button: Back or Previous"; break;
                      case AutoShapeType.ActionButtonBeginning:
                        baseName = "Action Button: Beginning"; break;
                      case AutoShapeType.ActionButtonCustom:
                        baseName = "Action Button: Custom"; break;
                      case AutoShapeType.ActionButtonDocument:
                        baseName = "Action Button: Document"; break;
                      case AutoShapeType.ActionButtonEnd:
                        baseName = "Action Button: End"; break;
                      case AutoShapeType.ActionButtonForwardorNext:
                        baseName = "Action Button: Forward or Next"; break;
                      case AutoShapeType.ActionButtonHelp:
                        baseName = "Action Button: Help"; break;
                      case AutoShapeType.ActionButtonHome:
                        baseName = "Action Button: Home"; break;
                      case AutoShapeType.ActionButtonInformation:
                        baseName = "Action Button: Information"; break;
                      case AutoShapeType.ActionButtonMovie:
                        baseName = "Action Button: Movie"; break;
                      case AutoShapeType.ActionButtonReturn:
                        baseName = "Action Button: Return"; break;
                      case AutoShapeType.ActionButtonSound:
                        baseName = "Action Button: Sound"; break;
                      default:
                        baseName = st.ToString(); break;
                    }
                    break;
                  default:
                    baseName = shat.ToString();
                    break;
                }
                break;
            }
          }

          int id = ObjID;
          CellContext cellsAPI = Worksheet.Context;
          // ConfigStr is a shared buffer on the context. It is reset so text from an earlier use
          // does not leak into the name.
          cellsAPI.ConfigStr.Reset();
          HeaderCodeMap su = cellsAPI.GetStringUtil();
          for( int i = 0; i < baseName.Length; i++ )
          {
            char ch = baseName[i];
            // A separator is inserted before a character only when both helper tests pass. The
            // test is never made on the first character, so the name never starts with a
            // separator.
            if( (i > 0) && su.IsAscii(ch) && su.IsLiteral(cellsAPI.ConfigStr.CharAt(cellsAPI.ConfigStr.GetLength() - 1)) )
            {
              cellsAPI.ConfigStr.Append(space);
              space = " ";
            }

            cellsAPI.ConfigStr.Append(ch);
          }
          cellsAPI.ConfigStr.Append(' ');
          // A positive ObjID is appended. Otherwise the low ten bits of _id are used. For example,
          // _id 1025 gives "... 1".
          cellsAPI.ConfigStr.Append((id > 0) ? id : _id & 0x3FF);

          name = cellsAPI.ConfigStr.ToString();
        }
          
        return name;
      }
      set 
      {
        EnsureCurrent();
        // Null is stored as an empty name, which makes the getter fall back to the generated
        // default.
        if (value == null) value ="";

        _properties.ChangeProperty(PropertySet.PropertyId.WzName, value);
        SetDirty(ShapeChange.eTextual);
      }
    }


    /// <summary>
    /// Gets the parent of the shape
    /// </summary>
    /// <value>The parent of the shape. If this shape is a top level shape then this is a null.</value>
    /// <remarks>
    /// <para>Gets the parent of this shape if it is part of a group, otherwise null. In either 
    /// case the parent is also a [(IShape)]Shape object.
    /// </para>
    /// </remarks>
    /// <a name="ParentGroup"></a>
    public IShape ParentGroup
    {
      get 
      {
        return _parentGroup;
      }
    }

    /// <summary>
    /// Gets an object that contains all pricture-specific formatting properties for the shape.
    /// </summary>
    /// <value>The PictureFormat object for this shape.</value>
    /// <a name="PictureFormat"></a>
    public IPictureFormat PictureFormat
    {
      get 
      {
        // The wrapper is created on first use and reused afterwards.
        if (_pictureFormatImpl == null)
          _pictureFormatImpl = new PictureFormatImpl(this);
        return _pictureFormatImpl;
      }
    }

    internal DrawingObject Obj
    {
      get 
      {
        return _obj;
      }
    }

    /// <summary>
    /// true iff the shape has text in it (Note that Graphs do NOT have text in them or, at least, their
    /// text is stored elsewhere...)
    /// </summary>
    internal bool HasText
    {
      get 
      {
        return _text != null;
      }
    }

    /// <summary>
    /// A value indicating how the shape is anchored on or over the worksheet
    /// </summary>
    /// <value>A value indicating how the shape is anchored on or over the worksheet</value>
    /// <a name="Placement"></a>
    public Placement Placement
    {
      get 
      {
        EnsureCurrent();
        // A shape without a client anchor always reports FreeFloating, and setting Placement on it
        // does nothing.
        return _clientAnchor != null 
          ? _clientAnchor.GetRawPlacement()
          : Placement.FreeFloating;
      }
      set 
      {
        EnsureCurrent();
        if (_clientAnchor != null)
        {
          _clientAnchor.SetPlacement(value);
          Worksheet.SetDirty(this, ShapeChange.ePlacement);
        }
      }
    }


    /// <summary>
    /// Specifies whether the object is printed when the sheet is printed.
    /// </summary>
    /// <value>
    /// <b>true</b> to specify that the object is printed when the sheet is printed.
    /// </value>
    /// <a name="PrintObject"></a>
    public bool PrintObject 
    {
      get 
      {
        EnsureCurrent();
        // Shapes without a drawing object report printable, and the setter ignores them.
        if (_obj == null)
          return true;
        return _obj.GetPrintable();
      }

      set 
      {
        EnsureCurrent();
        if (_obj == null)
          return;
        _obj.SetPrintable(value);
        SetDirty(ShapeChange.ePrintable);
      }
    }


    /// <summary>
    /// Gets the parent sheet (via <b>Shape</b>) of the specified shape.
    /// </summary>
    /// <value>The parent sheet. </value>
    /// <a name="Sheet"></a>
    public ISheet Sheet
    {
      get 
      {
        return Worksheet;
      }
    }

    /// <summary>
    /// Gets a ITextFrame object that that represents the text for a shape.
    /// </summary>
    /// <a name='TextFrame'></a>
    public ITextFrame TextFrame							 
    {
      get
      {
        return new TextFrameImpl(this);
      }
    }

    /// <summary>
    /// Returns the resulting top offset(top line position) of the shape in points.
    /// </summary>
    /// <value>a double representing the points.</value>
    /// <a name='Top'></a>
    public double Top 
    {

      get
      {
        EnsureCurrent();

        if (_clientAnchor != null)
          return _clientAnchor.TopInPoints();
        else
        {
          double groupTop    = _parentGroup.Top;
          double groupHeight = _parentGroup.Height;
          return
            groupTop +
            ((_groupAnchor.FromTop()-_parentGroup._groupAnchor.ToTop()) / (double)_parentGroup._groupAnchor.ToRow())*
            groupHeight;
        }
      }
      set 
      {
        EnsureCurrent();

        if (_clientAnchor != null && _clientAnchor.SetTopInPoints(value))
          SetDirty(ShapeChange.ePlacement);
      }
    }

    /// <summary>
    /// Gets the top left cell of the shape
    /// </summary>
    /// <value>Gets the top left cell of the shape</value>
    /// <a name='TopLeftCell'></a>
    public IRange TopLeftCell							 
    {
      get
      {
        EnsureCurrent();
        ClientAnchor p = GetTopLevelAnchor();

        return Worksheet.Cells[p.TopRow(), p.LeftColumn()];
      }      
    }

    /// <summary>
    /// Gets the type of the shape as a preset geometry value.
    /// </summary>
    internal PresetGeometry RawType
    {
      get { return _type; }
    }

    /// <summary>
    /// Gets a value indicating the type of shape.
    /// </summary>
    /// <value>
    /// A value that indicates the type of shape. Can be one of the 
    /// <see cref="SpreadsheetGear.Shapes.ShapeType"/> values.
    /// </value>
    /// <a name='Type'></a>
    public ShapeType Type 
    {
      get
      {
        EnsureCurrent();

        // Non-primitive geometry is reported as Group when it has children, otherwise FreeForm.
        if (_type == PresetGeometry.NotPrimitive)
          return (_childShapes != null) ? ShapeType.Group : ShapeType.FreeForm;

        ShapeType ret = ToShapeType(_type);
        // A callout geometry without a pin point is reported as a plain AutoShape.
        if (ret == ShapeType.Callout)
          return Properties.HasCalloutPinPoint() ? ShapeType.Callout : ShapeType.AutoShape;

        // For other geometries, the drawing object's type takes precedence over the geometry's
        // type.
        if (_obj != null)
          return ToShapeType(_obj.GetObjType());

        return ret;
      }
    }

    /// <summary>
    /// True if the shape is flipped vertically about its midpoint.
    /// </summary>
    /// <a name='VerticalFlip'></a>
    public bool VerticalFlip 
    {
      get
      {
        return ((_flags & ShapeFlags.verticalFlip) != 0);
      }

      set
      {
        EnsureCurrent();

        if (value)
          _flags |= ShapeFlags.verticalFlip;
        else
          _flags &= ~ShapeFlags.verticalFlip;

        SetDirty(ShapeChange.eSurface);
      }
    }

    /// This is here for internal use because Excel will turn off the "flipV" bit for comments with the 
    /// "Below" setting although the shape is still flipped vertically.
    internal bool verticalFlip
    {
      // Unlike VerticalFlip, this neither calls EnsureCurrent nor marks the shape dirty.
      get { return ((_flags & ShapeFlags.verticalFlip) != 0); }
      set
      {
        if (value)
          _flags |= ShapeFlags.verticalFlip;
        else
          _flags &= ~ShapeFlags.verticalFlip;
      }
    }

    /// <summary>
    /// Returns or sets a value indicating whether the specified shape, OLE control, control, or embedded ActiveX control is visible
    /// </summary>
    /// <a name="Visible"></a>
    public bool Visible 
    {
      get
      {
        EnsureCurrent();
        CommentImpl comment = Note;
        // A hidden comment hides the shape, even when the shape's own hidden flag is clear.
        if (comment != null && !comment.Visible)
          return false;
        return !Hidden; 
      }
      
      set
      {
        EnsureCurrent();
        // Hidden equal to value means the requested visibility differs from the current one. Only
        // then is the flag written and the shape marked dirty.
        if (Hidden == value)
        {
          SetHiddenFlag(value);
          SetDirty(ShapeChange.ePlacement);
        }
      }
    }


    internal PlacementMode PoppedUp
    {
      get { return _poppedUp; }
      set
      {
        // The shape is only marked dirty when the mode actually changes.
        if (this.PoppedUp != value)
        {
          _poppedUp = value;
          SetDirty(ShapeChange.ePoppedUp);
        }
      }
    }

    /// <summary>
    /// True if the shape is not visible (causes Excel to glaze it over with white)
    /// </summary>
    internal bool Hidden
    {
      get { return Properties.Bool_GetDefault(PropertySet.PropertyId.fHidden, 2u, 33281u); }
    }
    internal void SetHiddenFlag(bool hide) {this.Properties.Bool_Set(PropertySet.PropertyId.fHidden, 2u, !hide); }


    /// <summary>
    /// Returns the resulting width of the selected shape in points.
    /// </summary>
    /// <a name='Width'></a>
    public double Width 
    {
      get
      {
        EnsureCurrent();

        if (_clientAnchor != null)
          return _clientAnchor.WidthInPoints();
        else
        {
          double groupWidth = _parentGroup.Width;
          
          return
            ((_groupAnchor.FromRowOffset() / (double)_parentGroup._groupAnchor.ToRowOffset())*
            groupWidth);
        }

      }
      set 
      {
        EnsureCurrent();
        if (_clientAnchor != null)
        {
          bool changed = false;
          // The height is scaled first, using the width before it changes, so the ratio is
          // preserved. For example, 100x50 set to width 200 gives height 100.
          if (LockAspectRatio)
            changed = _clientAnchor.SetHeightInPoints(_clientAnchor.HeightInPoints() * (value / _clientAnchor.WidthInPoints()));
          // |= keeps a change reported by the height step, even if the width itself was unchanged.
          changed |= _clientAnchor.SetWidthInPoints(value);
          if (changed)
            SetDirty(ShapeChange.ePlacement);
        }
      }
    }

    /// <summary>
    /// Moves the object to the specified number of increments left of the left margin.
    /// </summary>
    /// <param name="increment">The amount by which this object will be increased relative to its current location.</param>
    public void IncrementLeft(double increment) 
    {
      EnsureCurrent();
      // Left is clamped at 0. For example, Left 10 with increment -25 gives 0, not -15.
      Left = Math.Max(Left + increment, 0);
    }

    /// <summary>
    /// Moves the object to the specified number of increments down from the top edge of the worksheet.
    /// </summary>
    /// <param name="increment">Specifies the amount by which this object will be increased relative to its current location.</param>
    public void IncrementTop(double increment) 
    {
      EnsureCurrent();
      // Top is clamped at 0, the same way as IncrementLeft.
      Top = Math.Max(Top + increment, 0);
    }

    /// <summary>
    /// Changes the height of the shape by the scale factor.
    /// </summary>
    /// <param name="factor">Specifies the scale as a multiple of the shape's original height</param>
    /// <param name="useOriginalSize">Specifies either to scale the shape from the shape's original size(<b>true</b>)
    /// or from the shape's current size(<b>false</b>).</param>
    /// <param name="position">Specifies which part of the picture retains its position.</param>
    public void ScaleHeight(double factor, bool useOriginalSize, ScaleFrom position) 
    {
      EnsureCurrent();

      double top = Top;
      double newTop = top;

      double height = Height;
      // The height never goes below 0.5 points, whatever the factor, including zero or negative
      // factors.
      double newHeight = Math.Max(height * factor, 0.5);
      double newWidth = 0;
      if (useOriginalSize && this.Type == ShapeType.Picture)
      {
        float picHeight, picWidth, picDesiredWidth, picDesiredHeight;
        Worksheet.ToModel().GetPictureHeightAndWidth(this.PictureFormat, out picWidth, out picHeight, out picDesiredWidth, out picDesiredHeight);
        // For pictures, the size is rebuilt from the picture's own values. For example, picHeight
        // 300 with picDesiredHeight 96 and factor 1 gives 300*72/96 = 225 points.
        newHeight = Math.Max(picHeight * 72.0 / picDesiredHeight * factor, 0.5);
        // A locked aspect ratio also computes a matching width, which triggers the two-dimension
        // path below.
        if (LockAspectRatio)
          newWidth = Math.Max(picWidth * 72.0 / picDesiredWidth * factor, 0.5);
      }
      switch (position)
      {
        // TopLeft keeps the top edge fixed, and Middle keeps the centre fixed. Any other value
        // keeps the bottom edge fixed. For example, height 100 growing to 150 moves the top by -25
        // for Middle, or by -50 otherwise.
        case ScaleFrom.TopLeft:
          break;
        case ScaleFrom.Middle:
          newTop -= (newHeight - height)/2.0;
          break;
        default: 
          newTop -= (newHeight - height);
          break;
      }

      // Top is set before Height, so the new height is applied at the shifted position.
      if (top != newTop)
        Top = newTop;

      if (newWidth != 0)
      {
        // The lock is cleared so the Width setter does not rescale the height just set. The lock
        // is then restored to its previous value.
        bool originalLockAspectRatio = LockAspectRatio;
        LockAspectRatio = false;
        Height = newHeight;
        Width = newWidth;
        LockAspectRatio = originalLockAspectRatio;
      }
      else if (height != newHeight)
        Height = newHeight;
    }

    /// <summary>
    /// Changes the width of the shape by the scale factor.
    /// </summary>
    /// <param name="factor">Specifies the scale as a multiple of the shape's original width.</param>
    /// <param name="useOriginalSize">Specifies either to scale the shape from the shape's original size(<b>true</b>)
    /// or from the shape's current size(<b>false</b>).</param>
    /// <param name="position">Specifies which part of the picture retains its position.</param>
    public void ScaleWidth(double factor, bool useOriginalSize, ScaleFrom position) 
    {
      EnsureCurrent();

      double left = Left;
      double newLeft = left;

      double width = Width;
      // The width never goes below 0.5 points, as in ScaleHeight.
      double newWidth = Math.Max(width * factor, 0.5);
      double newHeight = 0;
      if (useOriginalSize && this.Type == ShapeType.Picture)
      {
        float picHeight, picWidth, picDesiredWidth, picDesiredHeight;
        Worksheet.ToModel().GetPictureHeightAndWidth(this.PictureFormat, out picWidth, out picHeight, out picDesiredWidth, out picDesiredHeight);
        // This follows the same original-size computation as ScaleHeight. For example, picWidth
        // 192 with picDesiredWidth 96 and factor 2 gives 288 points.
        newWidth = Math.Max(picWidth * 72.0 / picDesiredWidth * factor, 0.5);
        if (LockAspectRatio)
          newHeight = Math.Max(picHeight * 72.0 / picDesiredHeight * factor, 0.5);
      }

      switch (position)
      {
        // TopLeft keeps the left edge fixed, and Middle keeps the centre fixed. Any other value
        // keeps the right edge fixed.
        case ScaleFrom.TopLeft:
          break;
        case ScaleFrom.Middle:
          newLeft -= (newWidth - width)/2.0;
          break;
        default: 
          newLeft -= (newWidth - width);
          break;
      }
      if (left != newLeft)
        Left = newLeft;

      if (newHeight != 0)
      {
        // The lock is cleared so the Width setter does not rescale the height just set, then
        // restored.
        bool originalLockAspectRatio = LockAspectRatio;
        LockAspectRatio = false;
        Height = newHeight;
        Width = newWidth;
        LockAspectRatio = originalLockAspectRatio;
      }
      else if (width != newWidth)
        Width = newWidth;
    }

    /// <summary>
    /// Selects the shape.
    /// </summary>
    /// <param name="replace">false to add the specified shape to the current selection. Is used only for shapes.</param>
	  public void Select(bool replace)
    {
      EnsureCurrent();
      Worksheet2 range = Worksheet;
      ((IWorksheetWindowInfo)range.GetWindowInfo()).SetSelection(new ShapeRange(range, this), replace);
    }

    /// <summary>
    /// Moves a shape or range of shapes one level back in the z-order.
    /// </summary>
    public void SendBackward()
    {
      EnsureCurrent();
      // All z-order operations act on the root shape list, not on the enclosing group's list.
      _shapes.RootShapes().MoveBeforePrev(this);
      SetDirty(ShapeChange.eZOrder);
    }

    /// <summary>
    /// Moves the shape or range of shapes to the back of the z-order.
    /// </summary>
    public void SendToBack()
    {
      EnsureCurrent();
      _shapes.RootShapes().MoveToStart(this);
      SetDirty(ShapeChange.eZOrder);
    }

    /// <summary>
    /// Gets the z-ordering position of the shape.
    /// </summary>
    /// <value>The z-ordering position of the shape.</value>
    public int ZOrderPosition
    {
      get
      {
        EnsureCurrent();
        // The position is the index in the root shape list, so it is -1-style lookup semantics of
        // IndexOf that decide the result for shapes not in that list.
        return _shapes.RootShapes().IndexOf(this);
      }
    }

    /// <summary>
    /// Brings the specified shape or range of shapes one level forward in the z-order.
    /// </summary>
	  public void BringForward()
	  {
      EnsureCurrent();
      _shapes.RootShapes().MoveAfterNext(this);
      SetDirty(ShapeChange.eZOrder);
	  }
	  
    /// <summary>
    /// Brings the shape or range of shapes to the front of the z-order.
    /// </summary>
	  public void BringToFront()
 	  {
      EnsureCurrent();
      _shapes.RootShapes().MoveToEnd(this);
      SetDirty(ShapeChange.eZOrder);
	  }


		/// <summary>
		/// Deletes the shape.
		/// </summary>
		public void Delete()
	  {
      EnsureCurrent();
      RemoveShape(true);
	  }

    internal void RemoveShape(bool allowWorksheetDisposeCheck)
    {
      // PreDispose runs first, while the shape's links to its list, parent and objects are still
      // intact.
      Worksheet.PreDispose(this, allowWorksheetDisposeCheck, InternalDropdownType);
      // The sort-order change is only recorded when the worksheet check is allowed. ValidateShape
      // removes with false, so no change is recorded there.
      if (allowWorksheetDisposeCheck)
        Worksheet.SetDirty(this, ShapeChange.eSortOrder);

      // Pending dirty state is cleared on every part, so nothing belonging to a removed shape is
      // reported as changed later.
      if (_text != null)
        _text.ClearCommentDirty();

      if (_chart != null)
        _chart.ClearChildDirty();

      if (_obj != null)
        _obj.ClearDirty();

      if (_properties != null)
        for (int i = 0; i < _properties.Count; i++)
          _properties.GetAt(i).ClearDirtyFlags();

      ShapeImpl parent = _parentGroup;
      // A group removes its children one at a time from the front. The loop relies on child
      // removal eventually setting _childShapes to null.
      if (_childShapes != null && _childShapes.Count4() > 0)
      {
        // Dispose of all of ourselves....
        while (_childShapes != null)
          _childShapes.GetAt(0).RemoveShape(allowWorksheetDisposeCheck);
      }
      else if (parent != null)
      {
        // The count adjustment here balances the AdjustCount(1) made in the constructor.
        _shapes.AdjustCount(-1);
        parent.RemoveChild(this, allowWorksheetDisposeCheck);
      }
      else if (_shapes != null && _shapes.PatriarchShape() == this)
      {
        // if the patriarch...
        _shapes.AdjustCount(-1);
      }

      // All links are dropped, and the shape is marked disposed. Only fields are reset; nothing
      // else is torn down here.
      _parentGroup = null;
      _shapes = null;
      _childShapes = null;
      _properties = null;
      _obj = null;
      _chart = null;
      _text = null;

      _disposed = true;
    }

    internal void ValidateShape() 
    {
      CommentImpl cb = _text as CommentImpl;
      // Unsupported shapes, and shapes holding an unsupported comment, are removed without the
      // worksheet dispose check.
      if (_unsupported || (cb != null && !cb.IsSupported()))
        RemoveShape(false);
      else 
      {
        // Supported shapes keep themselves but delete all of their children.
        if (_childShapes != null) 
          _childShapes.DeleteAll();
      }
    }

    internal void ApplyChildSettings(ShapeList2 masterList, ShapeImpl groupParent, int top, int left, int bottom, int right, int cdxChild, int cdyChild, int cxGroup, int cyGroup, bool returnUnTrans)
    {
      if (_childShapes != null)
        _childShapes.ApplyToNotes(masterList, groupParent, top, left, bottom, right, cdxChild, cdyChild, cxGroup, cyGroup, returnUnTrans);
    }
    
    internal void CollectChildren(int row1, int column1, int row2, int column2, ref List<ShapeEntry> entries)
    {
      if (_childShapes != null)
        _childShapes.FindNotesInRange(row1, column1, row2, column2, ref entries);
    }

    /// <summary>
    /// See if we are named the name that is proposed.  Case is ignored
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    internal bool IsNameTaken(string name)
    {
      return Worksheet.GetStringUtil().Compare(Name, name); 
    }

    internal ShapeImpl FindByObjectId(int objID)
    {
      // The search is depth first: this shape is checked first, then the child list is searched.
      if (ObjID == objID)
        return this;
      else if (_childShapes != null)
        return _childShapes.FindById(objID);
      else
        return null;
    }
      /// <summary>
    /// returns the shape with the given shapeID
    /// </summary>
    /// <returns>the shape, i the specified shapeId exist or null.</returns>
    internal ShapeImpl FindByMsoId(int shapeId)
    {
      if( MsoID == shapeId )
        return this;
		  else if( _childShapes != null )
        return _childShapes.FindByOrdinal( shapeId );
		  else
        return null;
    }

    internal void ApplyVisitor(Calc.IShapeVisitor rec)
    {
      // Children are visited before this shape's own object, chart, anchor and text.
      if (_childShapes != null)
        _childShapes.ApplyVisitor(rec);

      if (_obj != null)
        _obj.CopyOutToWorkbook( rec );

      if (_chart != null)
        _chart.ToWorkbook( rec );

      if (_clientAnchor != null)
        _clientAnchor.ToWorkbook( rec );

      if (_text != null)
        _text.ToWorkbook( rec, Worksheet );
    }

    /// <summary>
    /// Call this method when you want to visit all shapes and be guaranteed that
    /// a child shape will be visited BEFORE the shape that owns it.
    /// </summary>
    internal void ForEachShape(Action<ShapeImpl> action)
    {
      if (_childShapes != null)
        _childShapes.ForEach(action);
      action(this);
    }

    internal void DetachObjects()
    {
      // Detach and AttachObjects mirror each other, handling children, then the object, then the
      // chart. They are expected to be called in pairs.
      if( _childShapes != null )
        _childShapes.ResetAll();

      if( _obj != null )
        _obj.Detach();

      if( _chart != null )
        _chart.Detach();
    }

    internal void AttachObjects()
    {
      if( _childShapes != null )
        _childShapes.FinalizeAll();

      if( _obj != null )
        _obj.Attach();

      if( _chart != null )
        _chart.Attach();
    }

    internal IComment FindComment(int row, int column)
    {
      CommentImpl comment = _text as CommentImpl;
      // Only a shape whose text is a comment at exactly this cell matches. Any other shape returns
      // null.
      return comment != null && comment.Row() == row && comment.Column() == column
        ? comment
        : null;
    }

    internal bool IsComment { get { return Note != null; } }

    internal bool IsCommentInRect(int row1, int column1, int row2, int column2)
    {
      CommentImpl comment = this.Note;
      if (comment != null)
      {
        int row = comment.Row();
        int column = comment.Column();
        // The bounds are inclusive on both ends.
        return
          row1 <= row && row <= row2 &&
          column1 <= column && column <= column2;
      }
      return false;
    }
    internal void DeleteCommentsInRect(int row1, int column1, int row2, int column2)
    {
      if (IsCommentInRect(row1, column1, row2, column2))
        this.Delete();
    }

    internal void CheckCommentVisibility(int row1, int column1, int row2, int column2, ref bool visibleAfter, ref bool nonVisibleAfter)
    {
      if (IsCommentInRect(row1, column1, row2, column2))
      {
        // The flags are only ever set to true, never cleared, so the caller must initialise them
        // and can pass the same pair across many shapes.
        if (_text.AsComment().Visible)
          visibleAfter = true; // now not all comments are visible after the operation
        else
          nonVisibleAfter = true; // now not all comments are not visible after the operation
      }
    }

    internal ShapeList ChildShapes
    {
      get { return _childShapes; }
    }

    internal DrawingObject.ShapeKind InternalDropdownType
    {
      get
      {
        if (_obj != null)
          return _obj.GetKind();
        return DrawingObject.ShapeKind.None;
      }
    }

    internal bool IsAutoFilterDropdown
    {
      get
      {
        if (_obj != null)
        {
          DrawingObject.ShapeKind kind = _obj.GetKind();
          if (kind == DrawingObject.ShapeKind.AutoFilter)
            return true;
        }
        return false;
      }
    }

    internal bool IsChild
    {
      get { return (_flags & ShapeFlags.child) != 0; }
    }

    internal bool IsGroup
    {
      get { return (_flags & ShapeFlags.group) != 0; }
    }

    internal bool IsPatriarch
    {
      get { return (_flags & ShapeFlags.patriarch) != 0; }
    }

    internal bool IsUnsupported
    {
      get { return _unsupported; }
    }

    internal ShapeList ParentShapes
    {
      get
      {
        // A shape without a parent group belongs to the top-level list of its shape list.
        if (_parentGroup == null)
          return _shapes.TopLevelShapes();
        return _parentGroup.ChildShapes;
      }
    }

    internal ShapeImpl Next
    {
      get { return _next; }
    }

    internal ShapeImpl Prev
    {
      get { return _prev; }
    }

    /// <summary>
    /// Gets the outermost group (below the patriarch) that holds this shape, or the shape itself.
    /// </summary>
    internal IShape TopLevelShape
    {
      get
      {
        ShapeImpl shape = this;
        // The walk stops below the patriarch, or at the first parent that is not a group. For a
        // top-level shape, this returns the shape itself.
        while (shape._parentGroup != null && !shape._parentGroup.IsPatriarch && shape._parentGroup.Type == ShapeType.Group)
          shape = shape._parentGroup;
        return shape;
      }
    }

    internal PresetGeometry _Type
    {
      get { return _type; }
    }

    public Worksheet2 Worksheet
    {
      get { return _worksheet; }
    }

    public Workbook2 Workbook
    {
      get { return _worksheet.Workbook; }
    }

    public void EnsureCurrent()
    {
      Worksheet.EnsureCurrent();
    }

    internal bool HasStyle
    {
      get { return _style != null; }
    }

    internal void CollectComments(ref AreaRef area, ref Dictionary<CellAddress, CommentImpl> comments, bool pin)
    {
      if (IsCommentInRect(area.FirstRow(), area.FirstColumn(), area.LastRow(), area.LastColumn()))
      {
        // The dictionary is created only when the first matching comment is found, so a null
        // result means no comments were in the area.
        if (comments == null)
          comments = new Dictionary<CellAddress, CommentImpl>();
        CommentImpl comment = _text.AsComment();
        // Dictionary.Add throws if two comments report the same cell.
        comments.Add(new CellAddress(comment.Row(), comment.Column()), comment);
        if (comment.Visible)
        {
          ClientAnchor anchor = ((ShapeImpl)comment.Shape)._clientAnchor;
          // Pinning fixes both ends of the anchor and skips the refresh. Otherwise the end is
          // refreshed before the start.
          if (pin)
          {
            anchor.PinStart(true);
            anchor.PinEnd(true);
            return;
          }
          anchor.RefreshEnd();
          anchor.RefreshStart();
        }
      }
    }

    internal void SetCommentVisibility(int row1, int column1, int row2, int column2, bool visible)
    {
      // Only comments inside the inclusive rectangle are changed.
      if (IsCommentInRect(row1, column1, row2, column2))
        _text.AsComment().Visible = visible;
    }

    TextBody IShapeContainer.GetText(int index)
    {
      // The index is ignored: a shape has at most one text body, which is created on demand.
      return GetOrCreateText();
    }

    internal TextBody GetOrCreateText()
    {
      if (_text != null)
        return _text;
      // The text body is created lazily with no initial content and kept for later calls.
      return _text = new TextBody(this, null);
    }

    internal bool HasDataAttached()
    {
      return (_childShapes != null && _childShapes.AnyMatches()) || (_clientAnchor != null && _clientAnchor.HasData());
    }

    internal void SetChildFlags(int row1, int column1, int row2, int column2, bool flag1, bool flag2, bool flag3)
    {
      if (_childShapes != null)
        _childShapes.ApplyFormat(row1, column1, row2, column2, flag1, flag2, flag3);
      if (_clientAnchor != null)
        _clientAnchor.ApplyFormat(row1, column1, row2, column2, flag1, flag2, flag3);
    }

    internal ChartImpl GetOrCreateChart()
    {
      if (_chart != null)
        return _chart;
      // The chart is created lazily and kept for later calls.
      return _chart = new ChartImpl(Worksheet, this);
    }

    internal ShapeList GetOrCreateChildShapes(ShapeList parentList)
    {
      if (_childShapes != null)
        return _childShapes;
      // The ShapeList constructor assigns _childShapes through the ref argument, which is why its
      // result is not stored.
      new ShapeList(Worksheet, parentList, ref _childShapes);
      return _childShapes;
    }
  }
}
