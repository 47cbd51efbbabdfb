/*
 * Draws one DXF entity onto the control's current graphics surface and holds the control's public
 * property accessors. `_DrawEntity` first drops entities that are hidden, frozen, non-plotting or
 * degenerate. It then works out a pen width from the lineweight, a color from the entity, layer,
 * block and transparency settings, the plot mode and any highlighting, and a dash pattern from the
 * linetype. It then hands the entity to the matching `Draw*` routine. It shares state with those
 * routines through fields rather than parameters: `Pwidth`, `myPen`, `globalNormal`, `BlockColor`,
 * `BlockDimensionColor`, the `Block*` transform fields and the highlight flags. That state must be
 * set before the type-specific call and reset after it. The properties mostly wrap backing fields;
 * a few setters trigger a redraw, a cursor update or a file read.
 */
using LorveLia.Units;
using LorveLia.Entities;
using LorveLia.Tables;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>
    ///<para> LorveLia component to view, plot to scale, and select entities in a AutoCAD DXF (Drawing eXchange Format) file.</para>
    /// </summary>
    [DefaultEvent("Error"), DefaultProperty("FileName"), ToolboxBitmap(typeof(LorveLiaControl), "Toolbox.bmp"), ToolboxItem(true)]
    public partial class LorveLiaControl : UserControl
    {

        /// <summary>
        /// Renders one entity with the shared pen, or returns without drawing. `laye`, when given,
        /// supplies the color for entities that sit on layer "0". The method reads and writes
        /// control-wide fields set by the block and dimension drawing code (`isBlockEntity`,
        /// `isBlockDimensionEntity`, `BlockColor`, `BlockDimensionColor`), so its result depends on
        /// whether it is called for a top-level entity or from inside a block or dimension.
        /// </summary>
        private void _DrawEntity(EntityObject entity, Layer laye = null)
        {
            // A null or invisible entity is skipped with no state changed, so callers can pass
            // unfiltered collections.
            if (entity == null)
            {
                return;
            }
            if (!entity.IsVisible)
            {
                return;
            }
            // Layer visibility is checked only outside block dimensions; entities drawn as part of
            // a dimension block still reach the colour test below even when their layer is hidden.
            if (!isBlockDimensionEntity)
            {
                if (!entity.Layer.IsVisible)
                {
                    return;
                }
            }
            // Frozen layers are skipped in every context, including inside blocks and dimensions.
            if (entity.Layer.IsFrozen)
            {
                return;
            }
            // While printing, entities on layers whose Plot flag is off are left off the page but
            // still drawn on screen.
            if (OnPrinting)
            {
                if (!entity.Layer.Plot)
                {
                    return;
                }
            }

            // Any exception thrown from here to the end is caught by the empty catch, so a bad
            // entity is silently left undrawn and the caller continues with the next one.
            try
            {
                // With a hidden layer, which can only reach here from inside a block dimension,
                // the entity is drawn only if its colour is ByBlock.
                if (entity.Layer.IsVisible || entity.Color.IsByBlock)

                {
                    // A hatch with no boundary paths has nothing to fill, so it returns before a
                    // pen is created.
                    if (entity.Type == EntityType.Hatch)

                    {
                        if (((Hatch)(entity)).BoundaryPaths.Count == 0)
                        {
                            return;
                        }
                    }
                    // Leaders, heavy polylines and lightweight polylines need at least two
                    // vertexes to form a segment; with zero or one they are skipped.
                    if (entity.Type == EntityType.Leader)

                    {
                        if (((Leader)(entity)).Vertexes.Count < 2)
                        {
                            return;
                        }
                    }
                    if (entity.Type == EntityType.Polyline)

                    {
                        if (((Polyline)(entity)).Vertexes.Count < 2)
                        {
                            return;
                        }
                    }
                    if (entity.Type == EntityType.LightWeightPolyline)

                    {
                        if (((LwPolyline)(entity)).Vertexes.Count < 2)
                        {
                            return;
                        }
                    }
                    Color clr;
                    // Hatches keep whatever `Pwidth` already holds; every other entity type starts
                    // at width 0, which GDI+ draws as a one-pixel line.
                    if (entity.Type != EntityType.Hatch)
                    {
                        Pwidth = 0;
                        // Lineweights only affect the width when the drawing's LwDisplay variable
                        // is on; otherwise the width stays 0 on screen.
                        if (m_DXFdoc.DrawingVariables.LwDisplay == true)
                        {
                            Lineweight lw = entity.Lineweight;
                            // Entities inside a block dimension take the dimension's lineweight
                            // instead of their own.
                            if (isBlockDimensionEntity == true)
                            {
                                lw = DimLineWeight;
                            }
                            // Default and ByBlock leave the width at 0. ByLayer reads the layer's
                            // value. Any other value is parsed from its enum name.
                            switch (lw)
                            {
                                case Lineweight.Default:

                                    break;
                                case Lineweight.ByBlock:
                                    break;
                                case Lineweight.ByLayer:
                                    // Only a concrete layer lineweight changes the width; a layer
                                    // set to Default, ByBlock or ByLayer leaves it at 0.
                                    Lineweight lw1 = entity.Layer.Lineweight;
                                    switch (lw1)
                                    {
                                        case Lineweight.Default:
                                            break;
                                        case Lineweight.ByBlock:
                                            break;
                                        case Lineweight.ByLayer:
                                            break;
                                        default:
                                            Lineweight lwdim;
                                            lwdim = entity.Layer.Lineweight;
                                            // The enum name minus its first character is parsed as
                                            // a number. For example, a name of the form W50 gives
                                            // 50. A name that doesn't parse throws, and the outer
                                            // catch then skips the entity.
                                            float dimlw = Convert.ToSingle(lwdim.ToString().Substring(1));
                                            // A parsed lineweight of 0 keeps the thinnest pen.
                                            if (dimlw == 0)
                                            {
                                                Pwidth = 0;
                                                break;
                                            }
                                            // Inside block dimensions the width is converted
                                            // according to the drawing's INSUNITS. Any other unit
                                            // setting matches no case and leaves `Pwidth` at 0.
                                            if (isBlockDimensionEntity == true)
                                            {
                                                switch (m_DXFdoc.DrawingVariables.InsUnits)
                                                {
                                                    case DrawingUnits.Millimeters:
                                                        Pwidth = (float)(dimlw / 10000);
                                                        break;
                                                    case DrawingUnits.Inches:
                                                        Pwidth = (float)(dimlw / 254);
                                                        break;
                                                    case DrawingUnits.Unitless:
                                                        Pwidth = _PixelToWorld((int)(dimlw / 20));
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Outside dimensions the value is divided by 20 and
                                                // truncated to whole pixels before conversion to
                                                // world units. For example, 50 gives 2 pixels, and
                                                // any value below 20 gives 0 pixels.
                                                Pwidth = _PixelToWorld((int)(dimlw / 20));
                                            }
                                            break;
                                    }
                                    break;

                                default:
                                    // Here the entity's own lineweight name is parsed: a leading
                                    // "W" is dropped if present, otherwise the whole trimmed name
                                    // is parsed.
                                    string lwd = lw.ToString().Trim();
                                    float lwi = 0;
                                    if (lwd.Substring(0, 1) == "W")
                                    {
                                        lwi = Convert.ToSingle(lwd.Substring(1));
                                    }
                                    else
                                    {
                                        lwi = Convert.ToSingle(lwd);
                                    }

                                    // The same INSUNITS mapping as for layer lineweights applies,
                                    // here to the entity's own value. For example, 50 in
                                    // millimetres gives 0.05 drawing units.
                                    if (isBlockDimensionEntity == true)
                                    {
                                        switch (m_DXFdoc.DrawingVariables.InsUnits)
                                        {
                                            case DrawingUnits.Millimeters:
                                                Pwidth = lwi / 1000;
                                                break;
                                            case DrawingUnits.Inches:
                                                Pwidth = lwi / 254;
                                                break;
                                            case DrawingUnits.Unitless:
                                                Pwidth = _PixelToWorld((int)(lwi / 20));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // For example, 35 / 20 = 1.75, which truncates to 1 pixel
                                        // of world width.
                                        Pwidth = _PixelToWorld((int)(lwi / 20));
                                    }
                                    break;
                            }
                        }
                    }

                    // The entity's own colour is the starting point; the branches below replace it
                    // for ByLayer, ByBlock, default-index, layer "0" and highlight cases.
                    clr = entity.Color.ToColor();
                    if (OnPrinting == true)
                    {
                        // A positive plot pen width overrides the computed lineweight for every
                        // printed entity.
                        if (m_PlotPenWidth > 0)
                        {
                            Pwidth = m_PlotPenWidth;
                        }
                        // A zero width is replaced by 0.001 when printing, so the pen has a small
                        // positive width on the page.
                        if (Pwidth == 0)
                        {
                            Pwidth = (float)0.001f;
                        }
                    }
                    // ByLayer entities take the layer colour. The default colour index falls back
                    // to the control's ForeColor. On a locked layer the HSV value is halved, so a
                    // pure red becomes a darker red at half brightness.
                    if (entity.Color.IsByLayer)

                    {
                        clr = entity.Layer.Color.ToColor();
                        if (entity.Layer.Color.Index == AciColor.Default.Index)
                        {
                            clr = base.ForeColor;
                        }
                        if (entity.Layer.IsLocked)
                        {
                            double h3, s3, v3;
                            Global.ColorToHSV(clr, out h3, out s3, out v3);
                            clr = Global.ColorFromHSV(h3, s3, v3 * 0.5);
                        }
                    }
                    else
                    {
                        // ByBlock colour resolves to the enclosing insert's colour when inside a
                        // block. Outside a block it resolves to the layer colour. Inside a block
                        // dimension it ends as `BlockDimensionColor`, which is assigned after the
                        // inner if/else.
                        if (entity.Color.IsByBlock)

                        {
                            if (isBlockDimensionEntity==false)
                            {
                                if (isBlockEntity == true)
                                {
                                    clr = BlockColor;
                                }
                                else
                                {
                                    clr = entity.Layer.Color.ToColor();
                                }
                            }
                            else
                            {
                                if (isBlockEntity == true)
                                {
                                    clr = BlockColor;
                                }
                                else
                                {
                                    clr = BlockDimensionColor;
                                }
                                clr = BlockDimensionColor;
                            }
                        }
                        else
                        {
                            // An explicit colour is used as is outside dimensions. Inside a block
                            // dimension, the colour from the first assignment is dimmed when the
                            // entity's layer is locked.
                            if (isBlockDimensionEntity == false)
                            {
                                clr = entity.Color.ToColor();

                            }
                            else
                            {
                                if (entity.Layer.IsLocked)
                                {
                                    double h1, s1, v1;
                                    Global.ColorToHSV(clr, out h1, out s1, out v1);
                                    clr = Global.ColorFromHSV(h1, s1, v1 * 0.5);
                                }
                            }
                        }
                    }
                    // An entity whose own colour is the default index is drawn in ForeColor on
                    // screen and in black when printing. This overrides the branches above.
                    if (entity.Color.Index == AciColor.Default.Index)

                    {
                        if (OnPrinting == false)
                        {
                            clr = base.ForeColor;
                        }
                        else
                        {
                            clr = Color.Black;
                        }
                    }
                    // When a layer is passed in, entities on layer "0" take that layer's colour,
                    // again using ForeColor for the default index.
                    if (laye != null)
                    {
                        if (entity.Layer.Name == "0")
                        {
                            clr = laye.Color.ToColor();
                            if (laye.Color.Index == AciColor.Default.Index)
                            {
                                clr = base.ForeColor;
                            }
                        }
                    }
                    // Transparency 0 to 100 becomes an alpha channel when drawing on screen. For
                    // example, 30 gives (100 - 30) / 100 * 255 = 178.5, truncated to 178, and 0
                    // gives fully opaque 255. Printing ignores transparency.
                    if (entity.Transparency.Value >= 0)
                    {
                        if (OnPrinting == false)
                        {
                            if (entity.Layer.Transparency.Value == 100)
                            {
                                entity.Layer.Transparency.Value = 0;
                            }
                            // Only the alpha changes; the red, green and blue channels of the
                            // resolved colour are kept.
                            clr = Color.FromArgb((int)((100 - (entity.Transparency.Value)) / (100d) * 255d), (int)clr.R, (int)clr.G, (int)clr.B);
                        }
                    }
                    // When the entity has no transparency of its own (-1, ByLayer or ByBlock), the
                    // layer's transparency is applied with the same alpha formula, again only on
                    // screen.
                    if (entity.Transparency.Value == -1 || entity.Transparency.IsByLayer || entity.Transparency.IsByBlock)
                    {
                        if ((OnPrinting == false) && entity.Layer.Transparency.Value >= 0)
                        {
                            if (entity.Layer.Transparency.Value == 100)
                            {
                                entity.Layer.Transparency.Value = 0;
                            }
                            clr = Color.FromArgb((int)((100 - (entity.Layer.Transparency.Value)) / (100d) * 255d), (int)clr.R, (int)clr.G, (int)clr.B);
                        }
                    }

                    // Plot rendering is applied after all colour resolution. Monochrome turns
                    // every colour black. GrayScale and Color both turn pure white black, so white
                    // geometry remains visible on white paper.
                    if (OnPrinting == true)
                    {
                        switch (m_PlotRendering)
                        {
                            case PlotRenderingType.Monochrome:

                                clr = Color.Black;
                                break;
                            case PlotRenderingType.GrayScale:
                                // `Color.Name` is "White" for the named colour and the
                                // lowercase-compared hex "ffffffff" for an unnamed opaque white,
                                // so both forms are caught.
                                if (clr.Name.ToLower() == "ffffffff" || clr.Name.ToLower() == "white")
                                {
                                    clr = Color.Black;
                                }
                                else
                                {
                                    clr = _GetGrayValue(clr);
                                }
                                break;
                            case PlotRenderingType.Color:
                                if (clr.Name.ToLower() == "ffffffff" || clr.Name.ToLower() == "white")
                                {
                                    clr = Color.Black;
                                }
                                break;

                        }
                    }
                    // Selected entities and entities in the highlighted list are drawn in the
                    // highlight colour and also get grab squares after drawing, through
                    // `m_HighlightSquares`.
                    if (m_DXFdoc.SelectedEntities.Contains(entity))
                    {
                        clr = m_HighlightColor;
                        m_HighlightSquares = true;
                    }
                    if (m_HighLightedEntities.Contains(entity))
                    {
                        clr = m_HighlightColor;
                        m_HighlightSquares = true;
                    }
                    // These highlight overrides run after plot rendering, so a highlighted entity
                    // keeps the highlight colour even in monochrome output.
                    if (OnHighLight == true)
                    {
                        clr = m_HighlightColor;
                    }
                    // Hover highlighting needs the hover-enable flags and a handle match with
                    // `EntityUnderHandle`. For an insert it also sets `forceColor`, which is left
                    // set on return, so the children drawn through `DrawInsert` are painted in the
                    // highlight colour too.
                    if (EnanceEntity == true && m_HighlightEntityOnHover == true && EntityUnderHandle == entity.Handle)
                    {
                        clr = m_HighlightColor;
                        if (entity.Type == EntityType.Insert)
                        {
                            forceColor = true;
                        }
                    }
                    if (forceColor == true)
                    {
                        clr = m_HighlightColor;
                    }


                    // When the top-level insert sits on a locked layer, every colour drawn for it
                    // is halved in brightness last, including the highlight colour.
                    if (RootLayerLocked == true)
                    {
                        double h1, s1, v1;
                        Global.ColorToHSV(clr, out h1, out s1, out v1);
                        clr = Global.ColorFromHSV(h1, s1, v1 * 0.5);
                    }


                    // One pen per entity is stored in `myPen` for the type-specific `Draw*`
                    // routines to use; it is disposed once the switch returns.
                    myPen = new Pen(clr, Pwidth);
                    myPen.Width = Pwidth;
                    myPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
                    // Dash patterns apply to every type except hatches. An entity with an explicit
                    // linetype uses that linetype's segments; a ByLayer entity uses its layer's
                    // linetype segments.
                    if (entity.Type != EntityType.Hatch)
                    {
                        if (entity.Linetype.Name != "ByLayer")
                        {
                            if (entity.Linetype.Segments.Count > 0)
                            {
                                myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                                // The dash scale starts from the entity's linetype scale. The
                                // linetype's own scale replaces it if positive, and the result is
                                // multiplied by a quarter of the entity scale. For example,
                                // linetype scale 2 and entity scale 4 give 2 * (4 / 4) = 2.
                                double sclin = entity.LinetypeScale;
                                if (entity.Linetype.Scale > 0)
                                {
                                    sclin = entity.Linetype.Scale;
                                }
                                if (entity.LinetypeScale > 0)
                                {
                                    sclin = sclin * (entity.LinetypeScale / 4);
                                }
                                myPen.DashPattern = DashSegments(entity.Linetype.Segments, sclin);
                                // When `DashSegments` yields a single-element pattern, the pen
                                // falls back to a solid line.
                                if (myPen.DashPattern.Count() == 1)
                                {
                                    myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                }
                            }
                        }
                        else
                        {
                            if (entity.Layer.Linetype.Segments.Count > 0)
                            {

                                myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                                // The same scale rule applies here, starting from the layer
                                // linetype's scale. For example, a layer linetype scale of 1 with
                                // entity scale 8 gives 1 * (8 / 4) = 2.
                                double sclyp = entity.Layer.Linetype.Scale;
                                if (entity.Linetype.Scale > 0)
                                {
                                    sclyp = entity.Linetype.Scale;
                                }
                                if (entity.LinetypeScale > 0)
                                {
                                    sclyp = sclyp * (entity.LinetypeScale / 4);
                                }
                                myPen.DashPattern = DashSegments(entity.Layer.Linetype.Segments, sclyp);
                                if (myPen.DashPattern.Count() == 1)
                                {
                                    myPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                }
                            }
                        }
                    }

                    // Dispatches on the entity type to the routine that draws it with `myPen`.
                    // Types with no case are passed over without drawing.
                    switch (entity.Type)
                    {
                        case EntityType.AcadProxyEntity:
                            DrawAcadProxyEntitye((AcadProxyEntity)(entity));
                            break;

                        // Planar entities (arc, circle, lightweight polyline, multiline, polyline)
                        // temporarily install their own normal as `globalNormal` and restore the
                        // previous one afterwards, so nesting inside blocks leaves the caller's
                        // normal intact.
                        case EntityType.Arc:
                            Vector3 gNorm = globalNormal;
                            globalNormal = entity.Normal;
                            DrawArc((Arc)(entity));
                            globalNormal = gNorm;
                            break;

                        case EntityType.AttributeDefinition:
                            DrawAttributeDefinition((AttributeDefinition)(entity));
                            break;

                        case EntityType.Circle:
                            gNorm = globalNormal;
                            globalNormal = entity.Normal;
                            DrawCircle((Circle)(entity));
                            globalNormal = gNorm;
                            break;

                        // Dimensions, tables and leaders draw their sub-parts in
                        // `BlockDimensionColor`. It is set here from the entity colour, or from
                        // the layer colour dimmed when the layer is locked, before the draw call.
                        case EntityType.Dimension:
                            if (entity.Color.IsByLayer==false)
                            {
                                BlockDimensionColor = entity.Color.ToColor();
                            }
                            else
                            {
                                BlockDimensionColor = entity.Layer.Color.ToColor();
                                if (entity.Layer.IsLocked)
                                {
                                    double h1, s1, v1;
                                    Global.ColorToHSV(BlockDimensionColor, out h1, out s1, out v1);
                                    BlockDimensionColor = Global.ColorFromHSV(h1, s1, v1 * 0.5);
                                }
                            }

                            // If the entity itself resolved to the highlight colour, its sub-parts
                            // are highlighted too.
                            if (clr == m_HighlightColor)
                            {
                                BlockDimensionColor = m_HighlightColor;
                            }
                            DrawDimension((Dimension)(entity));
                            break;

                        case EntityType.AcadTable:
                            if (entity.Color.IsByLayer== false)
                            {
                                BlockDimensionColor = entity.Color.ToColor();
                            }
                            else
                            {
                                BlockDimensionColor = entity.Layer.Color.ToColor();
                                if (entity.Layer.IsLocked)
                                {
                                    double h1, s1, v1;
                                    Global.ColorToHSV(BlockDimensionColor, out h1, out s1, out v1);
                                    BlockDimensionColor = Global.ColorFromHSV(h1, s1, v1 * 0.5);
                                }
                            }

                            if (clr == m_HighlightColor)
                            {
                                BlockDimensionColor = m_HighlightColor;
                            }
                            DrawAcadTable((AcadTable)(entity));
                            break;
                        case EntityType.Helix:
                            DrawHelix((Helix)(entity));
                            break;
                        case EntityType.Ellipse:
                            DrawEllipse((Ellipse)(entity));
                            break;

                        case EntityType.Face3D:
                            DrawFace3D((Face3D)(entity));
                            break;

                        case EntityType.Hatch:
                            DrawHatch((Hatch)(entity));
                            break;

                        case EntityType.Image:
                            DrawImage((LorveLia.Entities.Image)(entity));
                            break;

                        case EntityType.Ole2Frame:
                            DrawOle2Frame((Ole2Frame)(entity));
                            break;
                        // Inserts whose Block is null are skipped entirely. Otherwise `BlockColor`
                        // becomes the insert's colour, or its layer colour dimmed when the layer
                        // is locked, for ByBlock children.
                        case EntityType.Insert:
                            if (((Insert)(entity)).Block != null)
                            {
                                if (entity.Color.IsByLayer == false)
                                {
                                    BlockColor = entity.Color.ToColor();
                                }
                                else
                                {
                                    BlockColor = entity.Layer.Color.ToColor();
                                    if (entity.Layer.IsLocked)
                                    {
                                        double h1, s1, v1;
                                        Global.ColorToHSV(BlockColor, out h1, out s1, out v1);
                                        BlockColor = Global.ColorFromHSV(h1, s1, v1 * 0.5);
                                    }
                                }

                                // A top-level insert resets the running block position, transform,
                                // rotation and scale, and records its own rotation, scale and
                                // transformation as the initial values.
                                if (isBlockEntity == false && isBlockDimensionEntity == false)
                                {
                                    BlockPos = Vector3.Zero;
                                    BlockTrans = Matrix.Identity;
                                    BlockRotation = 0;
                                    BlockScale = new Vector3(1, 1, 1);
                                    BlockRotationInit = ((Insert)(entity)).Rotation;
                                    BlockScaleInit = ((Insert)(entity)).Scale;

                                    // The block is looked up by name in the document's block
                                    // table, so the insert's block must be registered there.
                                    BlockTransInit = GetTransformation(m_DXFdoc.Blocks[((Insert)(entity)).Block.Name], (Insert)(entity));


                                    // The initial position is the insert point minus the
                                    // transformed block origin. For example, an insert at (10,0)
                                    // of a block with origin (2,0) under the identity
                                    // transformation gives (8,0).
                                    BlockPosInit = ((Insert)(entity)).Position - BlockTransInit * m_DXFdoc.Blocks[((Insert)(entity)).Block.Name].Origin;
                                    // `RootLayerLocked` and `RootBlockColor` are set only for
                                    // top-level inserts, so nested children inherit the root
                                    // insert's lock state and colour.
                                    RootLayerLocked = false;
                                    if (((Insert)(entity)).Color.IsByLayer==false)
                                    {
                                        RootBlockColor = ((Insert)(entity)).Color;
                                    }
                                    else
                                    {
                                        RootBlockColor = ((Insert)(entity)).Layer.Color;
                                        if (entity.Layer.IsLocked)
                                        {
                                            RootLayerLocked = true;
                                        }
                                    }

                                }
                                else
                                {
                                    // A nested insert reuses the initial values computed for the
                                    // root insert instead of recomputing them.
                                    BlockPos = BlockPosInit;
                                    BlockTrans = BlockTransInit;
                                    BlockScale = BlockScaleInit;
                                }


                                DrawInsert((Insert)(entity));

                                // The initial scale is reset to (1,1,1) after each insert is
                                // drawn.
                                BlockScaleInit = new Vector3(1, 1, 1);

                            }
                            break;

                        case EntityType.Leader:
                            if (entity.Color.IsByLayer == false)
                            {
                                BlockDimensionColor = entity.Color.ToColor();
                            }
                            else
                            {
                                BlockDimensionColor = entity.Layer.Color.ToColor();
                                if (entity.Layer.IsLocked)
                                {
                                    double h1, s1, v1;
                                    Global.ColorToHSV(BlockDimensionColor, out h1, out s1, out v1);
                                    BlockDimensionColor = Global.ColorFromHSV(h1, s1, v1 * 0.5);
                                }
                            }
                            if (clr == m_HighlightColor)
                            {
                                BlockDimensionColor = m_HighlightColor;
                            }
                            DrawLeader((Leader)(entity));
                            break;

                        case EntityType.LightWeightPolyline:
                            gNorm = globalNormal;
                            globalNormal = entity.Normal;
                            DrawLightWeightPolyline((LwPolyline)(entity));
                            globalNormal = gNorm;
                            break;

                        case EntityType.Line:
                            DrawLine((Line)(entity));
                            break;

                        case EntityType.Mesh:
                            DrawMesh((Mesh)(entity));
                            break;

                        case EntityType.MLine:
                            gNorm = globalNormal;
                            globalNormal = entity.Normal;
                            DrawMLine((MLine)(entity));
                            globalNormal = gNorm;
                            break;

                        case EntityType.MText:
                            DrawMText((MText)(entity));
                            break;

                        case EntityType.Point:
                            DrawPoint((LorveLia.Entities.Point)(entity));
                            break;

                        case EntityType.PolyfaceMesh:
                            DrawPolyfaceMesh((PolyfaceMesh)(entity));
                            break;
                        case EntityType.Polyline:
                            gNorm = globalNormal;
                            globalNormal = entity.Normal;
                            DrawPolyline((Polyline)(entity));
                            globalNormal = gNorm;
                            break;

                        case EntityType.Ray:
                            DrawRay((LorveLia.Entities.Ray)(entity));
                            break;

                        case EntityType.Region:
                            DrawRegion((LorveLia.Entities.Region)(entity));
                            break;
                        case EntityType.Body:
                            DrawBody((Body)(entity));
                            break;

                        case EntityType.Surface:
                            DrawSurface((Surface)(entity));
                            break;

                        case EntityType.Solid3D:
                            DrawSolid3D((Solid3D)(entity));
                            break;

                        case EntityType.Solid:
                            DrawSolid((Solid)(entity));
                            break;

                        case EntityType.Spline:
                            DrawSpline((Spline)(entity));
                            break;

                        case EntityType.Text:
                            DrawTextPrivate((Text)(entity));
                            break;

                        case EntityType.Tolerance:
                            DrawTolerance((Tolerance)(entity));
                            break;

                        case EntityType.Trace:
                            DrawTrace((Trace)(entity));
                            break;

                        case EntityType.Underlay:
                            DrawUnderlay((Underlay)(entity));
                            break;

                        case EntityType.Viewport:
                            DrawViewport((Viewport)(entity));
                            break;

                        case EntityType.Wipeout:
                            DrawWipeout((Wipeout)(entity));
                            break;
                        case EntityType.XLine:
                            DrawXLine((XLine)(entity));
                            break;

                    }
                    // The width is zeroed and the pen released after every drawn entity, so the
                    // next entity starts clean.
                    Pwidth = 0;
                    myPen.Dispose();
                    // highlight item
                    if (OnHighLight == true || m_HighlightSquares == true)
                    {
                        // Grab squares collected while drawing are painted only for highlighted
                        // entities: normal squares first, then highlighted ones.
                        if (Squares.Count > 0)
                        {
                            _DrawSmallSquares(false);
                        }
                        if (SquaresHighLight.Count > 0)
                        {
                            _DrawSmallSquares(true);
                        }
                        // The offsets `xt` and `yt` are cleared after the squares are drawn.
                        xt = 0;
                        yt = 0;
                    }
                    // End highlight items
                    m_HighlightSquares = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Size of the grab-point squares, stored without validation.
        /// </summary>
        [Browsable(false)]
        public int GrabPointsSize { get { return m_GrabPointsSize; } set { m_GrabPointsSize = value; } }
        /// <summary>
        /// Plain string field accessor; nothing in this class reads it here.
        /// </summary>
        [Browsable(false)]
        public string DistributionCode { get { return m_DistributionCode; } set { m_DistributionCode = value; } }
        #region Declarations
        /// <summary>
        /// Read-only timing values; each returns its backing field unchanged.
        /// </summary>
        [Browsable(false)]
        public TimeSpan DrawTime { get { return m_DrawTime; } }
        [Browsable(false)]
        public TimeSpan PlotTime { get { return m_PlotTime; } }
        [Browsable(false)]
        public TimeSpan ReadTime { get { return m_ReadTime; } }
        [Browsable(false)]
        public TimeSpan WriteTime { get { return m_WriteTime; } }
        #endregion

        #region Properties
        /// <summary>
        /// Read-only corners of the drawing extents held in backing fields.
        /// </summary>
        [Browsable(false)]
        public Vector2 LowerLeftCorner { get { return m_LowerLeftCorner; } }
        [Browsable(false)]
        public Vector2 UpperRightCorner { get { return m_UpperRightCorner; } }

        /// <summary>
        /// Gets/sets the display of unconnected points.
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [Description("Gets/sets the display of unconnected points.")]
        public bool HighlightNotContinuous { get { return m_HighlightNotContinuous; } set { m_HighlightNotContinuous = value; } }

        [Browsable(false)]
        [Category("Appearance")]
        [Description("Gets/sets the display of grab points.")]
        public bool HighlightGrabPointsOnHover { get { return m_HighlightGrabPointsOnHover; } set { m_HighlightGrabPointsOnHover = value; } }
        [Browsable(false)]
        [Category("Appearance")]
        [Description("Gets/sets object snap on/off.")]
        public bool ObjectSnap { get { return m_ObjectSnap; } set { m_ObjectSnap = value; } }

        /// <summary>
        /// Gets/sets the object osnap type mode.
        /// </summary>
        [Browsable(false)]
        [Category("Behavior")]
        [Description("Gets/sets the object osnap type mode.")]
        [DefaultValue(ObjectOsnapTypeFlags.None)]
        public ObjectOsnapTypeFlags ObjectOsnapMode
        {
            get { return m_ObjectOsnapMode; }
            // Changing the object snap mode raises the drawing-changed notification so the view
            // can react to the new mode.
            set
            {
                m_ObjectOsnapMode = value;
                OnDrawingChanged();
            }
        }
        [Category("Info")]
        [Description("Returns the current version of the control.")]
        public string Version { get { return m_Version; } }
        /// <summary>
        /// Renders the current document once into a control-sized bitmap and caches it. Without a
        /// loaded document it returns null.
        /// </summary>
        [Browsable(false)]
        public Bitmap Image
        {
            get
            {
                // Once built, the same cached bitmap is returned on every later call made while
                // `m_Image` stays non-null, even if the drawing changes.
                if (m_Image == null)
                {
                    if (m_DXFdoc != null)
                    {
                        // The bitmap size follows the control's current Width and Height, which
                        // must both be positive for the Bitmap constructor.
                        myBitmap = new Bitmap(base.Width, base.Height);
                        ctlGraphics = Graphics.FromImage(myBitmap);
                        ctlGraphics.Clear(base.BackColor);
                        // The call order sets up graphics first, then the images drawn outside the
                        // DXF, then the DXF itself, then the remaining non-DXF overlays, so later
                        // layers draw on top.
                        InitGraphics();
                        DrawNoDXFImages();
                        DrawDXF();
                        DrawNoDXF();
                        m_Image = myBitmap;

                    }
                }

                // Returns the cached bitmap, or null when no document was loaded.
                return m_Image;
            }
        }

        [DefaultValue(GridDisplayType.Normal)]
        [Description("Returns/sets the grid display mode.")]
        [Category("Appearance")]
        public GridDisplayType GridDisplay { get { return m_GridDisplay; } set { m_GridDisplay = value; } }

        [Description("Gets/sets the displaying of grid ruler.")]
        [Category("Appearance")]
        public bool ShowGridRuler
        {
            get { return m_ShowGridRuler; }
            // Setting the grid-ruler flag forces an immediate repaint, unlike `GridDisplay` above,
            // which only stores the value.
            set
            {
                m_ShowGridRuler = value;
                Refresh();
            }
        }

        /// <summary>
        ///   Gets/sets if the entity is highlighted on cursor hover.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Gets/sets if the entity is highlighted on cursor hover.")]
        public bool HighlightEntityOnHover { get { return m_HighlightEntityOnHover; } set { m_HighlightEntityOnHover = value; } }

        #region Focused
        /// <summary>
        /// Returns the current point in world coordinates
        /// </summary>
        [Category("Focus")]
        [Description("Returns the current point in world coordinates.")]
        [Browsable(false)]
        public Vector2 CurrentWCSpoint { get { return m_CurrentWCSpoint; } }

        /// <summary>
        /// Gets or sets the custom cursor that is displayed when the mouse pointer is over the control.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the custom cursor that is displayed when the mouse pointer is over the control.")]
        [Browsable(true)]
        public CustomCursorType CustomCursor
        {
            get { return m_CustomCursor; }
            // Changing the cursor type or colour reapplies the cursor at once through `SetCursor`.
            set
            {
                m_CustomCursor = value;
                SetCursor();
            }
        }
        /// <summary>
        /// Gets or sets the color of custom cursor.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the color of custom cursor.")]
        [Browsable(true)]
        public Color CustomCursorColor
        {
            get { return m_CustomCursorColor; }
            set
            {
                m_CustomCursorColor = value;
                SetCursor();
            }
        }
        /// <summary>
        /// Gets or sets the color of rubber band if solid.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the color of rubber band if solid.")]
        [Browsable(true)]
        public Color RubberBandColor
        {
            get { return m_RubberBandColor; }
            // Only stores the colour; no repaint is triggered.
            set
            {
                m_RubberBandColor = value;
            }
        }
        #endregion Focused

        #region Colors

        /// <summary>
        /// Plot settings are plain stored values read during printing; none of these setters
        /// validates or redraws.
        /// </summary>
        [DefaultValue(typeof(Vector2), "0.0, 0.0")]
        [Description("Returns/sets the lower-left corner of the plottable area.")]
        [Category("Plot")]
        [Browsable(false)]
        public Vector2 PlotOffset { get { return m_PlotOffset; } set { m_PlotOffset = value; } }
        [DefaultValue(1.0f)]
        [Description("Returns/sets the plot scale factor. ")]
        [Category("Plot")]
        public float PlotScale { get { return m_PlotScale; } set { m_PlotScale = value; } }
        /// <summary>
        /// A value above 0 replaces every computed lineweight when printing, as applied in
        /// `_DrawEntity`.
        /// </summary>
        [DefaultValue(0.0f)]
        [Description("Returns/sets the width (in drawing units) of the plotted lines or arcs.")]
        [Category("Plot")]
        public float PlotPenWidth { get { return m_PlotPenWidth; } set { m_PlotPenWidth = value; } }
        /// <summary>
        /// Width-to-height ratio used for plotting; stored without checks, so 0 or negative values
        /// are accepted.
        /// </summary>
        [DefaultValue(1.0f)]
        [Description("Returns/sets the aspect ratio of the plotted drawing. This aspect ratio is the relationship between the drawing's two dimensions, expressed as width divided by height.")]
        [Category("Plot")]
        public float PlotAspectRatio { get { return m_PlotAspectRatio; } set { m_PlotAspectRatio = value; } }
        /// <summary>
        /// The four margins are independent stored floats with a default of 0.
        /// </summary>
        [DefaultValue(0.0f)]
        [Description("Returns/sets the bottom margin of the plotting page.")]
        [Category("Plot")]
        public float PlotMarginBottom { get { return m_PlotMarginBottom; } set { m_PlotMarginBottom = value; } }
        [DefaultValue(0.0f)]
        [Description("Returns/sets the top margin of the plotting page.")]
        [Category("Plot")]
        public float PlotMarginTop { get { return m_PlotMarginTop; } set { m_PlotMarginTop = value; } }
        [DefaultValue(0.0f)]
        [Description("Returns/sets the left margin of the plotting page.")]
        [Category("Plot")]
        public float PlotMarginLeft { get { return m_PlotMarginLeft; } set { m_PlotMarginLeft = value; } }
        [DefaultValue(0.0f)]
        [Description("Returns/sets the right margin of the plotting page.")]
        [Category("Plot")]
        public float PlotMarginRight { get { return m_PlotMarginRight; } set { m_PlotMarginRight = value; } }

        /// <summary>
        /// Gets/sets the background color.
        /// </summary>
        [Description("Returns/sets the background color.")]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "0x212830")]
        public new Color BackColor { get { return base.BackColor; } set { base.BackColor = value; } }
        /// <summary>
        /// Gets/sets the foreground color to display graphics in the control.
        /// </summary>
        [Description("Returns/sets the foreground color used to display graphics in the control.")]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "0xFFFFFF")]
        public new Color ForeColor { get { return base.ForeColor; } set { base.ForeColor = value; } }
        #endregion

        #region Data
        /// <summary>
        /// Gets/sets the DXF file to display in the control.
        /// </summary>
        [Description("Returns/sets the DXF file to display in the control.")]
        [Category("Data")]
        public string FileName
        {
            get { return m_FileName; }
            // Setting a non-null file name loads it immediately through `ReadDXF`; a null value
            // only clears the stored name and keeps the current document.
            set
            {
                m_FileName = value;
                if (m_FileName != null)
                {
                    ReadDXF(m_FileName, true);
                }
            }
        }
        /// <summary>
        /// Gets/sets the DXF document.
        /// </summary>
        [Browsable(false)]
        public DxfDocument DXF
        {
            // The setter replaces the document reference without reading a file or redrawing, and
            // it doesn't change `FileName`.
            get { return m_DXFdoc; }
            set { m_DXFdoc = value; }
        }
        #endregion

        #region ViewPort
        /// <summary>
        /// Gets/sets the zoom factor multiplier (x 100) used by the ZoomIn, ZoomOut, ZoomSpotIn and ZoomSpotOut methods.
        /// </summary>
        [DefaultValue(25.0f)]
        [Description("Returns/sets the increase/decrease factor (x 100) for zooming using ZoomIn, ZoomOut, ZoomSpotIn and ZoomSpotOut methods.")]
        [Category("Appearance")]
        public float ZoomInOutPercent { get { return m_ZoomInOutPercent; } set { m_ZoomInOutPercent = value; } }
        /// <summary>
        /// Gets/sets whether the control will display the axes. 
        /// </summary>
        [DefaultValue(true)]
        [Description("Returns/sets whether the control will display the axes.")]
        [Category("Appearance")]
        public bool ShowAxes { get { return m_ShowAxes; } set { m_ShowAxes = value; } }
        /// <summary>
        /// Gets/sets whether the control will display the base point.
        /// </summary>
        [DefaultValue(false)]
        [Description("Returns/sets whether the control will display the base point.")]
        [Category("Appearance")]
        public bool ShowBasePoint { get { return m_ShowBasePoint; } set { m_ShowBasePoint = value; } }
        #endregion ViewPort
        #endregion Properties
    }
}
