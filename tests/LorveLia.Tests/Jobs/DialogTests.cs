using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LorveLia.Entities;
using LorveLia.Tables;
using LorveLia.Units;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class DialogTests
    {
        /// <summary>Runs an action and hands each modal form it opens once to answer (the licence reminder gets OK);
        /// a form still open after 5 s is closed, and an exception thrown by answer is rethrown after the action.</summary>
        static void Drive(Action action, Func<Form, bool> answer)
        {
            // The callback gets each open form again and again. seen counts these calls, and past
            // 100 the form is closed so an answer that leaves it open cannot hang the run.
            var seen = new Dictionary<Form, int>();
            Exception failure = null;
            Host.WithDialogs(action, f =>
            {
                // The reminder is answered before any counting, so answer never sees it and the
                // opened lists asserted below never contain it.
                if (f.GetType().Name == "AboutBox") return Host.PressOk(f);
                seen[f] = seen.TryGetValue(f, out int n) ? n + 1 : 1;
                if (seen[f] > 100) { f.Close(); return true; }
                // Later calls for a form already handed over do nothing, so answer runs once per
                // form even while its queued call is still pending.
                if (seen[f] > 1) return true;
                // Answered from the form's message loop, not inside the tick: Mono's timer does not tick
                // again while its Tick handler runs, so a nested dialog opened there would never be answered.
                f.BeginInvoke((Action)(() =>
                {
                    // An answer returning false closes the form, which is how a handler dismisses
                    // forms it does not expect.
                    try { if (!answer(f)) f.Close(); }
                    catch (Exception e) { failure = failure ?? e; f.Close(); }
                }));
                return true;
            });
            // Only the first failure is kept. It is rethrown once the action has returned, as the
            // inner exception.
            if (failure != null) throw new Exception("dialog answer failed", failure);
        }

        /// <summary>
        /// First throws when no control matches, so a renamed control fails the test here. With no
        /// name, the first control of that type in Host.All's order is taken.
        /// </summary>
        static T Find<T>(Control f, string name = null) where T : Control =>
            Host.All(f).OfType<T>().First(c => name == null || c.Name == name);

        static void Click(Control f, string button) => Find<Button>(f, button).PerformClick();

        /// <summary>Raises a protected On... event method, as a user's click or mouse move does.</summary>
        static void Raise(Control c, string method, EventArgs e) =>
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        /// <summary>
        /// Raise looks the method up by the exact runtime type of e, so this must be
        /// DataGridViewCellEventArgs itself and not a subclass.
        /// </summary>
        static void ClickCell(DataGridView grid, int col, int row) => Raise(grid, "OnCellClick", new DataGridViewCellEventArgs(col, row));

        /// <summary>
        /// Cell values are compared as strings, so value must be passed as a string: an int never
        /// equals a cell's text. First throws when no row matches.
        /// </summary>
        static int Row(DataGridView grid, int col, object value) =>
            grid.Rows.Cast<DataGridViewRow>().First(r => Equals(r.Cells[col].Value?.ToString(), value)).Index;

        /// <summary>Picks palette index 1-9 in the PaletteForm's row of basic colours.</summary>
        static void PickBasicColor(Form palette, int index)
        {
            var panel = Find<Panel>(palette, "panel2");
            // The panel is split into nine equal swatches. With a width of 180 each is 20 px, and
            // index 3 gives x = 2·20 + 2 = 42, just inside the swatch's left edge.
            var e = new MouseEventArgs(MouseButtons.Left, 1, (index - 1) * (panel.Width / 9) + 2, 2, 0);
            // Move, then release at the same point, as a real pointer does over a swatch.
            Raise(panel, "OnMouseMove", e);
            Raise(panel, "OnMouseUp", e);
        }

        /// <summary>Types an index into the PaletteForm's colour index box: the text, then the last key's KeyUp.</summary>
        static void TypeColorIndex(Form palette, string index)
        {
            var box = Find<TextBox>(palette, "textColorBox");
            box.Text = index;
            // Setting Text raises no key events, so this KeyUp stands in for the last keystroke.
            // The key code itself is arbitrary.
            Raise(box, "OnKeyUp", new KeyEventArgs(Keys.D0));
        }

        /// <summary>
        /// The host is shared between tests, so each gets a new drawing: layer Walls in colour 1,
        /// DASHED (dash 5, gap 2) and one line with colour index 256 on Walls.
        /// </summary>
        static Host Drawing()
        {
            var host = Host.Shared;
            host.NewDrawing();
            var c = host.Control;
            c.AddLayer("Walls", 1);
            c.DXF.Linetypes.Add(new Linetype("DASHED", new List<double> { 5, -2 }));
            c.AddLine(new Vector3(0, 0, 0), new Vector3(100, 50, 0), 256, "Walls");
            // Cleared so the tests can tell whether a dialog marked the drawing modified.
            c.DXF.Modified = false;
            return host;
        }

        [Fact]
        public void ShowLayers_lists_the_layers_and_OK_applies_colour_linetype_visibility_and_a_new_layer()
        {
            var c = Drawing().Control;
            c.LayersDialogText = "Layer manager";
            string title = null; var names = new List<string>(); var opened = new List<string>();
            int palettes = 0;
            Drive(() => c.ShowLayers(), f =>
            {
                opened.Add(f.GetType().Name);
                switch (f.GetType().Name)
                {
                    case "LayersForm":
                        title = f.Text;
                        var grid = Find<DataGridView>(f);
                        // Read before the layer is added, so only the layers from Drawing are
                        // listed.
                        names.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
                        // Adding a layer rebuilds the rows, so row indexes are looked up only
                        // after this.
                        Click(f, "buttonAddLayer");     // -> InputDialog (adds at once and rebuilds the rows)
                        int walls = Row(grid, 1, "Walls");
                        ClickCell(grid, 6, walls);      // colour -> PaletteForm
                        ClickCell(grid, 7, walls);      // linetype -> LinetypeForm
                        ClickCell(grid, 2, walls);      // switch off
                        ClickCell(grid, 0, walls);      // make current
                        ClickCell(grid, 6, Row(grid, 1, "Doors"));  // colour -> PaletteForm, index typed
                        return Host.PressOk(f);
                    case "PaletteForm":
                        // The first palette opened (for Walls) picks basic colour 3. The second
                        // (for Doors) has 140 typed.
                        if (palettes++ == 0) PickBasicColor(f, 3);
                        else TypeColorIndex(f, "140");
                        return Host.PressOk(f);
                    case "LinetypeForm":
                        Find<ComboBox>(f).SelectedItem = "DASHED";
                        return Host.PressOk(f);
                    case "InputDialog":
                        Find<TextBox>(f).Text = "Doors";
                        Click(f, "ButtonOk");
                        return true;
                }
                return false;
            });
            // The order follows the clicks: the layer is added before either palette or the
            // linetype form opens.
            Assert.Equal(new[] { "LayersForm", "InputDialog", "PaletteForm", "LinetypeForm", "PaletteForm" }, opened);
            Assert.Equal("Layer manager", title);
            // Sorted because the grid's row order is not part of what is checked.
            Assert.Equal(new[] { "0", "Walls" }, names.OrderBy(n => n));
            Layer l = c.DXF.Layers["Walls"];
            Assert.Equal(3, l.Color.Index);
            Assert.Equal("DASHED", l.Linetype.Name);
            Assert.False(l.IsVisible);
            Assert.Equal("Walls", c.DXF.CurrentLayer);
            Assert.NotNull(c.DXF.Layers["Doors"]);
            Assert.Equal(140, c.DXF.Layers["Doors"].Color.Index);
            Assert.True(c.DXF.Modified);
        }

        [Fact]
        public void ShowLayers_keeps_the_edits_made_before_a_new_layer_is_added()
        {
            var c = Drawing().Control;
            Drive(() => c.ShowLayers(), f =>
            {
                if (f.GetType().Name == "PaletteForm") { PickBasicColor(f, 3); return Host.PressOk(f); }
                if (f.GetType().Name == "InputDialog") { Find<TextBox>(f).Text = "Doors"; Click(f, "ButtonOk"); return true; }
                // Anything not handled above is the LayersForm.
                var grid = Find<DataGridView>(f);
                int walls = Row(grid, 1, "Walls");
                ClickCell(grid, 6, walls);      // colour -> PaletteForm
                ClickCell(grid, 2, walls);      // switch off
                ClickCell(grid, 0, walls);      // make current
                // Clicked after the edits, so the rebuilt rows must carry them over.
                Click(f, "buttonAddLayer");     // -> InputDialog, after the edits
                return Host.PressOk(f);
            });
            Layer l = c.DXF.Layers["Walls"];
            Assert.Equal(3, l.Color.Index);
            Assert.False(l.IsVisible);
            Assert.Equal("Walls", c.DXF.CurrentLayer);
            Assert.NotNull(c.DXF.Layers["Doors"]);
        }

        [Fact]
        public void ShowLayers_Cancel_leaves_the_layers_as_they_were()
        {
            var c = Drawing().Control;
            Drive(() => c.ShowLayers(), f =>
            {
                var grid = Find<DataGridView>(f);
                int walls = Row(grid, 1, "Walls");
                ClickCell(grid, 2, walls);
                // Column 4 toggles the lock, as the IsLocked assertion below shows.
                ClickCell(grid, 4, walls);
                ClickCell(grid, 0, walls);
                return Host.Press(f, DialogResult.Cancel);
            });
            Layer l = c.DXF.Layers["Walls"];
            Assert.True(l.IsVisible);
            Assert.False(l.IsLocked);
            Assert.Equal(1, l.Color.Index);
            Assert.Equal("0", c.DXF.CurrentLayer);
            // Cancel must not mark the drawing modified.
            Assert.False(c.DXF.Modified);
        }

        [Fact]
        public void ShowDrawingInfo_shows_the_drawing_counts_and_an_entity_s_properties()
        {
            var c = Drawing().Control;
            c.DrawingInfoDialogText = "About this drawing";
            string title = null; var facts = new Dictionary<string, string>();
            Drive(() => c.ShowDrawingInfo(), f =>
            {
                switch (f.GetType().Name)
                {
                    case "DXFInfoForm":
                        title = f.Text;
                        var grid = Find<DataGridView>(f, "dataGridViewDrawing");
                        foreach (DataGridViewRow r in grid.Rows) facts[(string)r.Cells[0].Value] = r.Cells[1].Value?.ToString();
                        f.Close();
                        return true;
                }
                return false;
            });
            Assert.Equal("About this drawing", title);
            Assert.Equal("1", facts["Entities #"]);
            // Compared with the drawing's own counts, since the default layers and linetypes come
            // with the new drawing.
            Assert.Equal(c.DXF.Layers.Count.ToString(), facts["Layers #"]);
            Assert.Equal(c.DXF.Linetypes.Count.ToString(), facts["Linetypes #"]);
        }

        [Fact]
        public void ShowDrawingInfo_previews_a_block_and_lists_polylines_apart_from_polyface_meshes()
        {
            var c = Drawing().Control;
            c.AddBlock("B1", Vector3.Zero, new List<EntityObject> { new Line(new Vector3(0, 0, 0), new Vector3(10, 0, 0)) { Color = AciColor.ByBlock } });
            c.AddInsert("B1", new Vector3(50, 50, 0));
            c.AddPolyline(new List<PolylineVertex> { new PolylineVertex(0, 0, 0), new PolylineVertex(10, 0, 0), new PolylineVertex(10, 10, 0) });
            c.DXF.AddEntity(new PolyfaceMesh(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) }, new[] { new short[] { 1, 2, 3 } }));
            var listed = new Dictionary<string, int>();
            Drive(() => c.ShowDrawingInfo(), f =>
            {
                if (f.GetType().Name != "DXFInfoForm") return false;
                var blocks = Find<DataGridView>(f, "dataGridViewBlocks");
                ClickCell(blocks, 5, Row(blocks, 0, "B1"));            // the block preview
                var grid = Find<DataGridView>(f, "dataGridViewEntities");
                var list = Find<DataGridView>(f, "dataGridEntityList");
                foreach (var type in new[] { "POLYLINE (Polyface Meshes)", "POLYLINE" })
                {
                    ClickCell(grid, 2, Row(grid, 0, type));            // the list of that type
                    listed[type] = list.Rows.Count;
                }
                f.Close();
                return true;
            });
            // Showing the preview must leave the block's ByBlock colour as it was.
            Assert.True(c.DXF.Blocks["B1"].Entities[0].Color.IsByBlock);
            Assert.Equal(1, listed["POLYLINE (Polyface Meshes)"]);
            Assert.Equal(1, listed["POLYLINE"]);
        }

        [Fact]
        public void ShowDrawingInfo_of_selected_entities_counts_only_those_and_opens_their_properties_and_hatch_data()
        {
            var c = Drawing().Control;
            var circle = c.AddCircle(new Vector3(0, 0, 0), 5);
            var hatch = c.AddHatch("SOLID", new List<EntityObject> { c.AddRectangle(new Vector2(20, 0), new Vector2(30, 10)) });
            var counts = new Dictionary<string, string>(); object shown = null; string data = null;
            Drive(() => c.ShowDrawingInfo(new List<EntityObject> { circle, hatch }), f =>
            {
                switch (f.GetType().Name)
                {
                    case "DXFInfoForm":
                        var grid = Find<DataGridView>(f, "dataGridViewEntities");
                        foreach (DataGridViewRow r in grid.Rows) counts[(string)r.Cells[0].Value] = r.Cells[1].Value?.ToString();
                        var list = Find<DataGridView>(f, "dataGridEntityList");
                        ClickCell(grid, 2, Row(grid, 0, "CIRCLE"));            // the list of circles
                        // With one circle listed, its row is 0. The last column opens its
                        // properties.
                        ClickCell(list, list.ColumnCount - 1, 0);              // -> PropertiesForm
                        ClickCell(grid, 2, Row(grid, 0, "HATCH"));             // the list of hatches
                        // The next-to-last column of the hatch row opens its hatch data.
                        ClickCell(list, list.ColumnCount - 2, 0);              // -> EntityViewer
                        f.Close();
                        return true;
                    case "PropertiesForm":
                        shown = Find<PropertyGrid>(f).SelectedObject;
                        return Host.PressOk(f);
                    case "EntityViewer":
                        data = Find<TextBox>(f).Text;
                        return Host.PressOk(f);
                }
                return false;
            });
            Assert.Equal("1", counts["CIRCLE"]);
            Assert.Equal("1", counts["HATCH"]);
            // The drawing's line is not among the selected entities, so it must not be counted.
            Assert.False(counts.ContainsKey("LINE"));
            Assert.Equal("2", counts["Total entities"]);
            Assert.Same(circle, shown);
            Assert.StartsWith("Number of boundary paths: 1", data);
        }

        [Fact]
        public void Clear_paints_the_control_over_with_its_back_colour_and_keeps_the_drawing()
        {
            var host = Drawing();
            var c = host.Control;
            c.ZoomExtents();
            c.Refresh();
            // Lets the queued paint run before the screen is read.
            Application.DoEvents();
            Func<int> inked = () =>
            {
                using (var bmp = new System.Drawing.Bitmap(c.Width, c.Height))
                {
                    using (var g = System.Drawing.Graphics.FromImage(bmp))
                        g.CopyFromScreen(c.PointToScreen(System.Drawing.Point.Empty), System.Drawing.Point.Empty, bmp.Size);
                    int n = 0, back = c.BackColor.ToArgb();
                    for (int y = 0; y < bmp.Height; y++)
                        for (int x = 0; x < bmp.Width; x++) if (bmp.GetPixel(x, y).ToArgb() != back) n++;
                    return n;
                }
            };
            // More than 50 pixels must differ from the back colour before Clear, so the zero after
            // it shows a change.
            Assert.True(inked() > 50);
            c.Clear();
            Assert.Equal(0, inked());
            Assert.Single(c.DXF.Entities);
        }

        [Fact]
        public void ShowDimStyles_OK_keeps_the_edited_style_and_the_current_one_while_Cancel_restores_it()
        {
            var c = Drawing().Control;
            c.DXF.DimensionStyles.Add(new DimensionStyle("Big") { TextHeight = 2.5 });
            var listed = new List<string>();
            // Kept to show that Cancel's restore leaves other table objects as they were.
            string h0 = c.DXF.Layers["Walls"].Handle;
            Drive(() => c.ShowDimStyles(), f =>
            {
                var combo = Find<ComboBox>(f, "ComboBox1");
                listed.AddRange(combo.Items.Cast<string>());
                combo.SelectedItem = "Big";
                ((DimensionStyle)Find<PropertyGrid>(f).SelectedObject).TextHeight = 7;
                Click(f, "buttonSetCurrent");
                return Host.PressOk(f);
            });
            Assert.Contains("Big", listed);
            Assert.Contains("Standard", listed);
            Assert.Equal(7, c.DXF.DimensionStyles["Big"].TextHeight);
            Assert.Equal("Big", c.DXF.DrawingVariables.DimStyle);

            // Here Big's height is edited and Standard made current, and then Cancel must restore
            // both the height of 7 and Big as current.
            Drive(() => c.ShowDimStyles(), f =>
            {
                Find<ComboBox>(f, "ComboBox1").SelectedItem = "Big";
                ((DimensionStyle)Find<PropertyGrid>(f).SelectedObject).TextHeight = 1;
                Find<ComboBox>(f, "ComboBox1").SelectedItem = "Standard";
                Click(f, "buttonSetCurrent");
                return Host.Press(f, DialogResult.Cancel);
            });
            Assert.Equal(7, c.DXF.DimensionStyles["Big"].TextHeight);
            Assert.Equal("Big", c.DXF.DrawingVariables.DimStyle);
            Assert.Equal(h0, c.DXF.Layers["Walls"].Handle);
            // The restored style must still be owned by the drawing's style table.
            Assert.Same(c.DXF.DimensionStyles, c.DXF.DimensionStyles["Big"].Owner);
        }

        [Fact]
        public void ShowProperties_shows_the_object_given_or_found_by_its_handle()
        {
            var c = Drawing().Control;
            var line = c.DXF.Entities[0];
            c.PropertiesDialogText = "Line data";
            var shown = new List<object>(); var labels = new List<string>(); string title = null;
            Func<Form, bool> read = f =>
            {
                title = f.Text;
                shown.Add(Find<PropertyGrid>(f).SelectedObject);
                labels.Add(Find<Label>(f, "labelInfo").Text);
                return Host.PressOk(f);
            };
            Drive(() => c.ShowProperties(line.Handle), read);
            // Cast to object so the object overload is chosen and not the one taking a handle
            // string.
            Drive(() => c.ShowProperties((object)c.DXF.Layers["Walls"]), read);
            Drive(() => c.ShowProperties("FFFFF"), read);
            Assert.Equal("Line data", title);
            Assert.Same(line, shown[0]);
            // The label holds two spaces between the type name and the handle part.
            Assert.Equal("Line  (handle " + line.Handle + ")", labels[0]);
            Assert.Same(c.DXF.Layers["Walls"], shown[1]);
            Assert.Null(shown[2]);
            Assert.Equal("No object with handle FFFFF.", labels[2]);
        }

        [Fact]
        public void ShowProperties2_lists_the_object_s_properties_with_their_values()
        {
            var c = Drawing().Control;
            var line = (Line)c.DXF.Entities[0];
            string text = null;
            Drive(() => c.ShowProperties2(line), f =>
            {
                text = Find<Label>(f).Text;
                f.Close();
                return true;
            });
            Assert.StartsWith("Properties of the selected object:", text);
            Assert.Contains("EndPoint (Vector3): " + line.EndPoint, text);
            Assert.Contains("Handle (String): " + line.Handle, text);
        }

        [Fact]
        public void ShowPalette_returns_the_picked_colour_on_OK_and_the_given_one_on_Cancel()
        {
            var c = Host.Shared.Control;
            var red = AciColor.Red;
            string title = null, shownText = null; bool byLayer = true;
            AciColor picked = null;
            Drive(() => picked = c.ShowPalette(red), f =>
            {
                title = f.Text;
                shownText = Find<TextBox>(f, "textColorBox").Text;
                PickBasicColor(f, 5);
                return Host.PressOk(f);
            });
            Assert.Equal(c.ColorPaletteDialogText, title);
            Assert.Equal("1", shownText);
            Assert.Equal(5, picked.Index);

            Drive(() => picked = c.ShowPalette(red, true), f =>
            {
                byLayer = Find<Button>(f, "buttonByLayer").Enabled;
                PickBasicColor(f, 5);
                return Host.Press(f, DialogResult.Cancel);
            });
            Assert.False(byLayer);
            // Cancel returns the very instance that was passed in.
            Assert.Same(red, picked);

            Drive(() => picked = c.ShowPalette(red), f =>
            {
                Click(f, "buttonByLayer");
                return Host.Press(f, DialogResult.Cancel);
            });
            Assert.Same(red, picked);
            // Pressing ByLayer before Cancel leaves the given colour's index at 1.
            Assert.Equal(1, red.Index);

            Drive(() => picked = c.ShowPalette(red), f =>
            {
                var panel = Find<Panel>(f, "panel1");   // the strip right of the 24 columns holds no swatch
                // x = Width/24·24 is the first pixel past 24 equal columns: a width of 250 gives
                // 240. y lands 2 px into the fifth of ten rows.
                var e = new MouseEventArgs(MouseButtons.Left, 1, panel.Width / 24 * 24, panel.Height / 10 * 4 + 2, 0);
                Raise(panel, "OnMouseMove", e);
                Raise(panel, "OnMouseUp", e);
                return Host.PressOk(f);
            });
            Assert.Same(red, picked);

            bool okEnabled = true;
            Drive(() => c.ShowPalette(red), f =>
            {
                // A fractional index is not a colour index, so OK must be disabled.
                TypeColorIndex(f, "1.5");
                okEnabled = Find<Button>(f, "ButtonOk").Enabled;
                return Host.Press(f, DialogResult.Cancel);
            });
            Assert.False(okEnabled);
        }

        [Fact]
        public void ShowDrawingUnits_shows_the_unit_formats_and_OK_sets_them_while_Cancel_does_not()
        {
            var c = Drawing().Control;
            var vars = c.DXF.DrawingVariables;
            vars.LUnits = LinearUnitType.Engineering; vars.LUprec = 2;
            vars.AUnits = AngleUnitType.Radians; vars.AUprec = 1;
            c.DrawingUnitsDialogText = "Units";
            var shown = new List<string>(); string title = null;
            Drive(() => c.ShowDrawingUnits(), f =>
            {
                title = f.Text;
                foreach (var n in new[] { "comboBoxLengthType", "comboBoxLengthPrecision", "comboBoxAngleType", "comboBoxAnglePrecision" })
                    shown.Add(Find<ComboBox>(f, n).Text);
                Find<ComboBox>(f, "comboBoxLengthType").SelectedItem = "Scientific";
                // The index chosen here becomes the angle precision, as AUprec 4 below shows.
                Find<ComboBox>(f, "comboBoxAnglePrecision").SelectedIndex = 4;
                Click(f, "ButtonOk");
                return true;
            });
            Assert.Equal("Units", title);
            // Precision 2 shows as "0.00" and precision 1 as "0.0".
            Assert.Equal(new[] { "Engineering", "0.00", "Radians", "0.0" }, shown);
            Assert.Equal(LinearUnitType.Scientific, vars.LUnits);
            Assert.Equal(4, vars.AUprec);
            Assert.True(c.DXF.Modified);

            // Cleared so the Cancel below can be shown to leave it unset.
            c.DXF.Modified = false;
            Drive(() => c.ShowDrawingUnits(), f =>
            {
                Find<ComboBox>(f, "comboBoxLengthType").SelectedItem = "Decimal";
                return Host.Press(f, DialogResult.Cancel);
            });
            Assert.Equal(LinearUnitType.Scientific, vars.LUnits);
            Assert.False(c.DXF.Modified);
        }

        [Fact]
        public void ShowPlotSettings_shows_the_Plot_properties_and_OK_stores_them_while_Cancel_does_not()
        {
            var c = Host.Shared.Control;
            c.PlotScale = 2; c.PlotOrientation = PlotOrientationType.Portrait; c.PlotMarginLeft = 5;
            decimal scale = 0; object orientation = null; bool ok = false;
            Drive(() => ok = c.ShowPlotSettings(), f =>
            {
                scale = Find<NumericUpDown>(f, "numericScale").Value;
                orientation = Find<ComboBox>(f, "comboBoxOrientation").SelectedItem;
                Find<ComboBox>(f, "comboBoxOrientation").SelectedItem = PlotOrientationType.Landscape;
                Find<NumericUpDown>(f, "numericMarginLeft").Value = 12.5M;
                Click(f, "ButtonOk");
                return true;
            });
            Assert.True(ok);
            Assert.Equal(2, scale);
            Assert.Equal(PlotOrientationType.Portrait, orientation);
            Assert.Equal(PlotOrientationType.Landscape, c.PlotOrientation);
            // 12.5 is exact in binary, so the decimal 12.5M arrives as exactly 12.5f and exact
            // equality holds.
            Assert.Equal(12.5f, c.PlotMarginLeft);
            Assert.Equal(2f, c.PlotScale);

            Drive(() => ok = c.ShowPlotSettings(), f =>
            {
                Find<NumericUpDown>(f, "numericScale").Value = 9;
                return Host.Press(f, DialogResult.Cancel);
            });
            // ShowPlotSettings returns false on Cancel and stores none of the edits.
            Assert.False(ok);
            Assert.Equal(2f, c.PlotScale);
        }
    }
}
