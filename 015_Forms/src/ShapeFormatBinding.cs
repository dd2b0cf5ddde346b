/*
 * Binds properties of the selected shapes to form controls: auto shape type, form-control
 * settings, placement and printing, locking, and size. Every nested binding follows one pattern:
 * LoadValues fills its controls from SelectedShapes, or from neutral defaults when no shape is
 * selected, and change handlers pass their sender to ᜀ. __nfaf7c8fd2b0e4ed0f43a2b0b(sender)
 * creates one command on SelectedShapes, sets only the value belonging to that sender and passes
 * the command to ᜀ. ShapeFormatFlags bits decide which properties are read at all, and the
 * controls for cleared bits show empty or false values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

internal abstract class ShapeFormatBinding : ChartControlBase
{
    internal ShapeFormatBinding(ParentHost host, System.Windows.Forms.Control control) : base(host, control) { }
    internal ShapeFormatBinding(ParentHost host, System.Windows.Forms.Control control, System.Windows.Forms.ErrorProvider errorProvider) : base(host, control, errorProvider) { }


    // Active Helpers.
    internal bool IsShapeSelected() { return ᜊ().ᝅ(); }

    internal ControlOptionFlags ShapeFormatFlags() { return ᜊ().__n25c3e08079179a1bda69f77f(); }

    internal SpreadsheetGear.Shapes.IShapeRange SelectedShapes() { return ᜊ().ᝠ(); }


    // Enable/Disable
    internal override void __n81b4e79f44288b0cdecc9b91()
    {
        // Without the object from ᜐ() nothing changes; otherwise the enabled state follows
        // __ne73de782351f36465f8d7c26, a different query from the one FormatBinding uses.
        if (ᜐ() != null)
            ᜐ().Enabled = ᜊ().__ne73de782351f36465f8d7c26();
    }


    // AutoShapes
    internal class AutoShapeTypeBinding : ShapeFormatBinding
    {
        AutoShapePicker picker;
        internal AutoShapeTypeBinding(ParentHost host, System.Windows.Forms.Control control, AutoShapePicker shapePicker)
            : base(host, control)
        {
            // The picker is cast to ChangeNotifier<cq> to hand OnPickerChanged to that type's ᜀ;
            // the cast throws at run time if the picker is not of that type.
            picker = shapePicker;
            ((ChangeNotifier<cq>)picker).ᜀ(new System.EventHandler(OnPickerChanged));
        }


        internal override void LoadValues()
        {
            SpreadsheetGear.Shapes.AutoShapeType sst;
            bool sst_d;
            if (this.IsShapeSelected())
            {
                sst = this.SelectedShapes().AutoShapeType;
                sst_d = this.SelectedShapes().AutoShapeTypeDefined;
            }
            else
            {
                // With no shape selected the type is Unknown and marked undefined, so the ᜊ()
                // branch below runs instead of passing Unknown to the picker.
                sst = SpreadsheetGear.Shapes.AutoShapeType.Unknown;
                sst_d = false;
            }

            // An undefined type from a real selection takes the same ᜊ() branch as having no
            // selection.
            if (sst_d)
                picker.ᜀ(sst);
            else
                picker.ᜊ();
        }


        internal override void __nfaf7c8fd2b0e4ed0f43a2b0b(object sender)
        {
            if (this.IsShapeSelected())
            {
                __n31947bfb9e0da96472aaac41.ᜃ cmd = new __n31947bfb9e0da96472aaac41.ᜃ(this.SelectedShapes());
                // Only a picker sender sets a value; any other sender still sends the command to ᜀ
                // without one.
                if (sender == picker)
                    cmd.ᜀ(picker.ᜂ());
                this.ᜀ(cmd);
            }
        }

        private void OnPickerChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }
    }


    // Control format
    internal class ControlFormatBinding : ShapeFormatBinding
    {
        System.Windows.Forms.TextBox textTextBox;
        System.Windows.Forms.TextBox linkedCellTextBox;
        System.Windows.Forms.TextBox listFillRangeTextBox;
        System.Windows.Forms.TextBox dropDownLinesTextBox;
        System.Windows.Forms.NumericUpDown minUpDown;
        System.Windows.Forms.NumericUpDown maxUpDown;
        System.Windows.Forms.NumericUpDown smallChangeUpDown;
        System.Windows.Forms.NumericUpDown largeChangeUpDown;
        AppliesToEditor textEditor;
        AppliesToEditor linkedCellEditor;
        AppliesToEditor listFillRangeEditor;
        /// <summary>
        /// Indices 0, 1 and 2 stand for control values 0, 1 and 2 both when loading and when
        /// building the command, so a list with fewer than three buttons throws once index 2 is
        /// reached.
        /// </summary>
        System.Collections.Generic.List<System.Windows.Forms.RadioButton> valueRadioButtons;
        internal ControlFormatBinding(ParentHost host, System.Windows.Forms.Control control, System.Windows.Forms.ErrorProvider errorProvider, System.Windows.Forms.TextBox textBox, System.Windows.Forms.TextBox linkedCellBox, System.Windows.Forms.TextBox listFillRangeBox, System.Windows.Forms.TextBox dropDownLinesBox, System.Windows.Forms.NumericUpDown minBox, System.Windows.Forms.NumericUpDown maxBox, System.Windows.Forms.NumericUpDown smallChangeBox, System.Windows.Forms.NumericUpDown largeChangeBox, System.Collections.Generic.List<System.Windows.Forms.RadioButton> valueButtons)
            : base(host, control, errorProvider)
        {
            textTextBox = textBox;
            linkedCellTextBox = linkedCellBox;
            listFillRangeTextBox = listFillRangeBox;
            dropDownLinesTextBox = dropDownLinesBox;
            // Text, linked cell and list fill range boxes get AppliesToEditor wrappers. The lines
            // box goes to ᜀ with NumericBinding.ᜅ, 0.0 and 30000.0, and the four up-downs go with
            // NumericBinding.ᜄ, 0.0 and 0.0. The results are kept in ᜋ to ᜏ, which this class does
            // not declare.
            textEditor = this.ᜀ(textTextBox, true);
            linkedCellEditor = this.ᜀ(linkedCellTextBox, true);
            listFillRangeEditor = this.ᜀ(listFillRangeTextBox, true);
            ᜋ = this.ᜀ(dropDownLinesBox, NumericBinding.ᜅ, 0.0, 30000.0);
            minUpDown = minBox;
            ᜌ = this.ᜀ(minBox, NumericBinding.ᜄ, 0.0, 0.0);
            maxUpDown = maxBox;
            ᜍ = this.ᜀ(maxBox, NumericBinding.ᜄ, 0.0, 0.0);
            smallChangeUpDown = smallChangeBox;
            ᜎ = this.ᜀ(smallChangeBox, NumericBinding.ᜄ, 0.0, 0.0);
            largeChangeUpDown = largeChangeBox;
            ᜏ = this.ᜀ(largeChangeBox, NumericBinding.ᜄ, 0.0, 0.0);
            valueRadioButtons = valueButtons;

            // CheckedChanged fires when a button is cleared as well as when it is checked, so a
            // click that moves the check from one button to another reaches OnValueChanged once
            // for each of the two.
            for (int s = 0; s < valueButtons.Count; s++)
                valueRadioButtons[s].CheckedChanged += OnValueChanged;
        }

        internal override void LoadValues()
        {
            // Empty text and an undefined value are what the controls show when no shape is
            // selected or a property's flag bit is clear.
            string text = "";
            string cl = "";
            string il = "";
            string mn = "";
            string minRaw = "";
            string maxRaw = "";
            string scRaw = "";
            string lcRaw = "";
            int val = 0;
            bool valD = false;

            if (this.IsShapeSelected())
            {
                ControlOptionFlags fk = this.ShapeFormatFlags();
                SpreadsheetGear.Shapes.IControlFormat cf = this.GetControlFormat();
                // Each ControlOptionFlags bit gates one group of reads, so properties the selected
                // control lacks are never queried; a set MinMax bit reads Min, Max and
                // SmallChange, and LargeChange is read only if its own bit is also set.
                if ((fk & ControlOptionFlags.Text) != 0)
                    text = this.SelectedShapes().TextFrame.Characters.Text;
                if ((fk & ControlOptionFlags.LinkedCell) != 0)
                    cl = cf.LinkedCell;
                if ((fk & ControlOptionFlags.ListFillRange) != 0)
                    il = cf.ListFillRange;
                if ((fk & ControlOptionFlags.DropDownLines) != 0)
                    mn = cf.DropDownLines.ToString();
                if ((fk & ControlOptionFlags.MinMax) != 0)
                {
                    minRaw = cf.Min.ToString();
                    maxRaw = cf.Max.ToString();
                    scRaw = cf.SmallChange.ToString();
                    if ((fk & ControlOptionFlags.LargeChange) != 0)
                        lcRaw = cf.LargeChange.ToString();
                }
                if ((fk & ControlOptionFlags.Value) != 0)
                {
                    val = (int)cf.Value;
                    valD = true;
                }
            }

            textEditor.ᜁ(text);
            linkedCellEditor.ᜁ(cl);
            listFillRangeEditor.ᜁ(il);
            ᜋ.ᜁ(mn);
            ᜌ.ᜁ(minRaw);
            ᜍ.ᜁ(maxRaw);
            ᜎ.ᜁ(scRaw);
            ᜏ.ᜁ(lcRaw);

            if (valD)
            {
                // 0 checks the first button and 2 the third; 1 and every other number check the
                // second, so a Value of 5 shows as valueRadioButtons[1].
                switch (val)
                {
                    case 0:
                        valueRadioButtons[0].Checked = true;
                        break;
                    default:
                    case 1:
                        valueRadioButtons[1].Checked = true;
                        break;
                    case 2:
                        valueRadioButtons[2].Checked = true;
                        break;
                }
            }
            else
            {
                // An undefined value clears every button rather than checking any.
                for (int s = 0; s < valueRadioButtons.Count; s++)
                    valueRadioButtons[s].Checked = false;
            }

            // aok() runs on each wrapper only after all eight have received their text through ᜁ.
            textEditor.aok();
            linkedCellEditor.aok();
            listFillRangeEditor.aok();
            ᜋ.aok();
            ᜌ.aok();
            ᜍ.aok();
            ᜎ.aok();
            ᜏ.aok();
        }

        internal override void __nfaf7c8fd2b0e4ed0f43a2b0b(object sender)
        {
            if (this.IsShapeSelected())
            {
                // Text changes are assigned straight to the selection's TextFrame and skip the
                // command and ᜀ; every other sender goes through one command.
                if (sender == textTextBox)
                    this.SelectedShapes().TextFrame.Characters.Text = textEditor.aoi();
                else
                {
                    __n31947bfb9e0da96472aaac41.ᜄ cmd = new __n31947bfb9e0da96472aaac41.ᜄ(this.SelectedShapes());
                    // Each listed sender leads to one setter: the text boxes pass their editor's
                    // aoi(), the lines box ᜋ.ᜃ(), the up-downs their wrapper's ᜂ(), and the radio
                    // buttons their own index.
                    if (sender == linkedCellTextBox)
                        cmd.ᜀ(linkedCellEditor.aoi());
                    else if (sender == listFillRangeTextBox)
                        cmd.ᜁ(listFillRangeEditor.aoi());
                    else if (sender == dropDownLinesTextBox)
                        cmd.ᜀ(ᜋ.ᜃ());
                    else if (sender == minUpDown)
                        cmd.ᜀ(ᜌ.ᜂ());
                    else if (sender == maxUpDown)
                        cmd.ᜁ(ᜍ.ᜂ());
                    else if (sender == smallChangeUpDown)
                        cmd.ᜂ(ᜎ.ᜂ());
                    else if (sender == largeChangeUpDown)
                        cmd.ᜃ(ᜏ.ᜂ());
                    else if (sender == valueRadioButtons[0])
                        cmd.ᜄ(0);
                    else if (sender == valueRadioButtons[1])
                        cmd.ᜄ(1);
                    else if (sender == valueRadioButtons[2])
                        cmd.ᜄ(2);
                    this.ᜀ(cmd);
                }
            }
        }

        internal override bool __n2867d8891449678317a1adea(object sender)
        {
            // Returns false when any step throws. Because sender is read with as, a non-TextBox
            // sender leaves tb null, and tb.Text then throws and gives false. The text box always
            // passes. Linked cell and list fill range are written to the first shape's
            // ControlFormat here, only when the text differs, so an exception from that setter is
            // what rejects the entry. With no shape selected, both pass.
            bool rv = true;
            try
            {
                TextBox tb = sender as TextBox;
                string val = tb.Text;
                if (tb == textTextBox)
                    rv = true;
                else if (tb == linkedCellTextBox)
                {
                    if (this.IsShapeSelected())
                    {
                        SpreadsheetGear.Shapes.IControlFormat cf = this.GetControlFormat();
                        if (!string.Equals(cf.LinkedCell, val))
                            cf.LinkedCell = val;
                    }
                }
                else if (tb == listFillRangeTextBox && this.IsShapeSelected())
                {
                    SpreadsheetGear.Shapes.IControlFormat cf = this.GetControlFormat();
                    if (!string.Equals(cf.ListFillRange, val))
                        cf.ListFillRange = val;
                }
            }
            catch (System.Exception)
            {
                rv = false;
            }
            return rv;
        }

        private void OnValueChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }

        /// <summary>
        /// Goes through GetShape, so control format is read in LoadValues and written during
        /// validation for the first selected shape only.
        /// </summary>
        private SpreadsheetGear.Shapes.IControlFormat GetControlFormat()
        {
            return this.GetShape().ControlFormat;
        }

        private SpreadsheetGear.Shapes.IShape GetShape()
        {
            // Index 0 of SelectedShapes; with several shapes selected the rest are ignored here.
            return this.SelectedShapes()[0];
        }
    }


    // Placement
    internal class PlacementBinding : ShapeFormatBinding
    {
        private System.Collections.Generic.List<RadioButton> placementRadioButtons;
        private System.Windows.Forms.CheckBox printObjectCheckBox;
        internal PlacementBinding(ParentHost host, System.Windows.Forms.Control control, System.Collections.Generic.List<RadioButton> placementButtons, System.Windows.Forms.CheckBox printObjectBox)
            : base(host, control)
        {
            // Button indices map to placements, 0 MoveAndSize, 1 FreeFloating and 2 Move, in
            // LoadValues and in the command path alike; the buttons and the check box each forward
            // changes through their own handler to ᜀ.
            placementRadioButtons = placementButtons;
            printObjectCheckBox = printObjectBox;
            printObjectCheckBox.CheckStateChanged += new System.EventHandler(this.OnPrintObjectChanged);

            for (int s = 0; s < placementButtons.Count; s++)
                placementRadioButtons[s].CheckedChanged += new System.EventHandler(this.OnPlacementChanged);
        }

        internal override void LoadValues()
        {
            // Defaults for no selection: placement undefined, FreeFloating button disabled, and
            // print object false and defined, with the PrintObject bit treated as clear.
            SpreadsheetGear.Shapes.Placement st = SpreadsheetGear.Shapes.Placement.MoveAndSize;
            bool std = false;
            bool pr = false;
            bool pf = false, pfd = true;
            bool pod = false;
            if (this.IsShapeSelected())
            {
                // AllowFreeFloating decides only whether the FreeFloating button is enabled;
                // Placement is read either way.
                pr = (this.ShapeFormatFlags() & ControlOptionFlags.AllowFreeFloating) != 0;
                st = this.SelectedShapes().Placement;
                std = this.SelectedShapes().PlacementDefined;
                pod = (this.ShapeFormatFlags() & ControlOptionFlags.PrintObject) != 0;
                // PrintObject is read only when its bit is set; otherwise the box keeps false with
                // defined true.
                if (pod)
                {
                    pf = this.SelectedShapes().PrintObject;
                    pfd = this.SelectedShapes().PrintObjectDefined;
                }
            }

            if (std)
            {
                // Values outside the three named cases fall to default and check the FreeFloating
                // button.
                switch (st)
                {
                    case SpreadsheetGear.Shapes.Placement.MoveAndSize:
                        placementRadioButtons[0].Checked = true;
                        break;
                    default:
                    case SpreadsheetGear.Shapes.Placement.FreeFloating:
                        placementRadioButtons[1].Checked = true;
                        break;
                    case SpreadsheetGear.Shapes.Placement.Move:
                        placementRadioButtons[2].Checked = true;
                        break;
                }
            }
            else
            {
                for (int s = 0; s < placementRadioButtons.Count; s++)
                    placementRadioButtons[s].Checked = false;
            }
            // Applied after the switch, so a FreeFloating placement can appear checked on a
            // disabled button when the AllowFreeFloating bit is clear.
            placementRadioButtons[1].Enabled = pr;
            PickerLayout.ᜀ(printObjectCheckBox, pf, pfd, pod);
        }

        internal override void __nfaf7c8fd2b0e4ed0f43a2b0b(object sender)
        {
            if (this.IsShapeSelected())
            {
                // One command type serves both the buttons and the check box; its ᜀ is called with
                // a Placement for a button and with a bool for the box.
                __n31947bfb9e0da96472aaac41.ᜈ cmd = new __n31947bfb9e0da96472aaac41.ᜈ(this.SelectedShapes());

                if (sender == placementRadioButtons[0])
                    cmd.ᜀ(SpreadsheetGear.Shapes.Placement.MoveAndSize);
                else if (sender == placementRadioButtons[1])
                    cmd.ᜀ(SpreadsheetGear.Shapes.Placement.FreeFloating);
                else if (sender == placementRadioButtons[2])
                    cmd.ᜀ(SpreadsheetGear.Shapes.Placement.Move);
                else if (sender == printObjectCheckBox)
                    cmd.ᜀ(printObjectCheckBox.Checked);

                this.ᜀ(cmd);
            }
        }

        private void OnPlacementChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }

        private void OnPrintObjectChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }
    }

    // Locking
    internal class LockBinding : ShapeFormatBinding
    {
        System.Windows.Forms.CheckBox lockedCheckBox, lockTextCheckBox;
        internal LockBinding(ParentHost host, System.Windows.Forms.Control control, System.Windows.Forms.CheckBox lockedBox, System.Windows.Forms.CheckBox lockTextBox)
            : base(host, control)
        {
            lockedCheckBox = lockedBox;
            lockTextCheckBox = lockTextBox;
            lockedCheckBox.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            lockTextCheckBox.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
        }

        internal override void LoadValues()
        {
            // Each box defaults to false, defined true, and false for the last PickerLayout.ᜀ
            // argument; that holds with no shape selected or with the box's flag bit clear.
            bool lk = false;
            bool lkd = true;
            bool lkr = false;
            bool txtLock = false;
            bool txtLockD = true;
            bool txtLockR = false;
            if (this.IsShapeSelected())
            {
                ControlOptionFlags fk = this.ShapeFormatFlags();
                // The Locked and LockText bits feed the last PickerLayout.ᜀ argument and decide
                // whether the property is read at all.
                lkr = (fk & ControlOptionFlags.Locked) != 0;
                if (lkr)
                {
                    lk = this.SelectedShapes().Locked;
                    lkd = this.SelectedShapes().LockedDefined;
                }
                txtLockR = (fk & ControlOptionFlags.LockText) != 0;
                if (txtLockR)
                {
                    // LockText is read from the selection's TextFrame, not from the shape range
                    // itself.
                    SpreadsheetGear.Shapes.ITextFrame tf = this.SelectedShapes().TextFrame;
                    txtLock = tf.LockText;
                    txtLockD = tf.LockTextDefined;
                }
            }

            PickerLayout.ᜀ(lockedCheckBox, lk, lkd, lkr);
            PickerLayout.ᜀ(lockTextCheckBox, txtLock, txtLockD, txtLockR);
        }
        
        internal override void __nfaf7c8fd2b0e4ed0f43a2b0b(object sender)
        {
            if (this.IsShapeSelected())
            {
                // At most one setter runs: ᜀ for the locked box, ᜁ for the lock text box.
                __n31947bfb9e0da96472aaac41.ᜉ cmd = new __n31947bfb9e0da96472aaac41.ᜉ(this.SelectedShapes());
                if (sender == lockedCheckBox)
                    cmd.ᜀ(lockedCheckBox.Checked);
                else if (sender == lockTextCheckBox)
                    cmd.ᜁ( lockTextCheckBox.Checked);
                this.ᜀ(cmd);
            }
        }

        private void OnCheckStateChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }
    }


    // Size
    internal class SizeBinding : ShapeFormatBinding
    {
        System.Windows.Forms.NumericUpDown widthUpDown, heightUpDown;
        internal SizeBinding(ParentHost host, System.Windows.Forms.Control control, System.Windows.Forms.ErrorProvider errorProvider, System.Windows.Forms.NumericUpDown widthBox, System.Windows.Forms.NumericUpDown heightBox)
            : base(host, control, errorProvider)
        {
            widthUpDown = widthBox;
            heightUpDown = heightBox;

            // Width and height boxes go to ᜀ with NumericBinding.ᜄ, 0.0 and 0.0, and the results
            // are kept in ᜂ and ᜃ, which this class does not declare.
            ᜂ = this.ᜀ(widthBox, NumericBinding.ᜄ, 0.0, 0.0);
            ᜃ = this.ᜀ(heightBox, NumericBinding.ᜄ, 0.0, 0.0);
        }

        internal override void LoadValues()
        {
            double wd = 0.0;
            bool wdd = false;
            double ht = 0.0;
            bool htd = false;
            if (this.IsShapeSelected())
            {
                wd = this.SelectedShapes().Width;
                wdd = this.SelectedShapes().WidthDefined;
                ht = this.SelectedShapes().Height;
                htd = this.SelectedShapes().HeightDefined;
            }

            // An undefined size, including every size when no shape is selected, shows empty text;
            // a defined one passes through PickerLayout.ᜁ first.
            if (wdd)
                ᜂ.ᜁ(PickerLayout.ᜁ(wd));
            else
                ᜂ.ᜁ("");
            if (htd)
                ᜃ.ᜁ(PickerLayout.ᜁ(ht));
            else
                ᜃ.ᜁ("");

            ᜂ.aok();
            ᜃ.aok();
        }

        internal override void __nfaf7c8fd2b0e4ed0f43a2b0b(object sender)
        {
            if (this.IsShapeSelected())
            {
                __n31947bfb9e0da96472aaac41.ᜊ cmd = new __n31947bfb9e0da96472aaac41.ᜊ(this.SelectedShapes());
                // Values pass through PickerLayout.ᜀ before reaching the command; width uses the
                // command's ᜃ and height its ᜀ.
                if (sender == widthUpDown)
                    cmd.ᜃ(PickerLayout.ᜀ(ᜂ.ᜂ()));
                else if (sender == heightUpDown)
                    cmd.ᜀ(PickerLayout.ᜀ(ᜃ.ᜂ()));
                this.ᜀ(cmd);
            }
        }

        private void OnValueChanged(object sender, System.EventArgs e)
        {
            this.ᜀ(sender);
        }
    }
}
