using System;

namespace LorveLia
{
    public partial class LorveLiaControl
    {
        /// <summary>
        /// Adds a new Angular dimension to a ditionary angle defined by the given arc.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAngularDimension(LorveLia.Entities.Arc ReferenceArc, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            double distance = Vector2.Distance(ReferenceArc.Center.ToVector2(), Position.ToVector2());
            return AddAngularDimension(ReferenceArc, distance, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }

        /// <summary>
        /// Adds a new Angular dimension to a ditionary angle defined by the given arc.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Offset">Distance from the dimension line to the arc center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAngularDimension(LorveLia.Entities.Arc ReferenceArc, double Offset, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            LorveLia.Entities.EntityObject workEntity = null;
            if (ReferenceArc.Lenght == 0) { return workEntity; }

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {

                LorveLia.Entities.Angular3PointDimension dim = new LorveLia.Entities.Angular3PointDimension(ReferenceArc, Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = ReferenceArc.StartPoint.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;

                myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                    m_DXFdoc.AddEntity(dim);
                    OnDrawingChanged();
                }
                else
                {
                    //Add the entity to a Virtual Block.
                    int maxDSuffix = 0;
                    int dSuffix = 0;
                    foreach (LorveLia.Blocks.Block xBlock in m_DXFdoc.Blocks.Items)
                    {
                        if (xBlock.Name.ToLower().StartsWith("*d"))
                        {
                            dSuffix = Convert.ToInt32(xBlock.Name.ToLower().Replace("*d", ""));
                            if (dSuffix > maxDSuffix) { maxDSuffix = dSuffix; }
                        }
                    }
                    maxDSuffix += 1;
                    //Virtual Block and add the entity to it.
                    myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                    LorveLia.Blocks.Block work_block;

                    if (dim.Block != null) work_block = dim.Block;
                    else work_block = dim.BuildBlock("D_TMP");

                    dim.Block = m_DXFdoc.Blocks.Add(work_block);
                    m_DXFdoc.Blocks.References[work_block.Name].Add(dim);
                }

                workEntity = dim;
            }
            return workEntity;
        }

        /// <summary>
        /// Adds a new Angular dimension defined with three points.
        /// </summary>
        /// <param name="CenterPoint">Center point.</param>
        /// <param name="StartPoint">First end point.</param>
        /// <param name="EndPoint">Second end point.</param>
        /// <param name="Offset">Distance from the dimension line to the arc center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAngularDimension(Vector3 CenterPoint, Vector3 StartPoint, Vector3 EndPoint, double Offset, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            LorveLia.Entities.EntityObject workEntity = null;
            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {

                LorveLia.Entities.Angular3PointDimension dim = new LorveLia.Entities.Angular3PointDimension(CenterPoint.ToVector2(), StartPoint.ToVector2(), EndPoint.ToVector2(), Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = CenterPoint.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;

                myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                    m_DXFdoc.AddEntity(dim);
                    OnDrawingChanged();
                }
                else
                {
                    //Add the entity to a Virtual Block.
                    int maxDSuffix = 0;
                    int dSuffix = 0;
                    foreach (LorveLia.Blocks.Block xBlock in m_DXFdoc.Blocks.Items)
                    {
                        if (xBlock.Name.ToLower().StartsWith("*d"))
                        {
                            dSuffix = Convert.ToInt32(xBlock.Name.ToLower().Replace("*d", ""));
                            if (dSuffix > maxDSuffix) { maxDSuffix = dSuffix; }
                        }
                    }
                    maxDSuffix += 1;
                    //Virtual Block and add the entity to it.
                    myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                    LorveLia.Blocks.Block work_block;

                    if (dim.Block != null) work_block = dim.Block;
                    else work_block = dim.BuildBlock("D_TMP");

                    dim.Block = m_DXFdoc.Blocks.Add(work_block);
                    m_DXFdoc.Blocks.References[work_block.Name].Add(dim);
                }

                workEntity = dim;
            }
            return workEntity;
        }

        /// <summary>
        /// Adds a new Angular dimension defined with three points.
        /// </summary>
        /// <param name="CenterPoint">Center point.</param>
        /// <param name="StartPoint">First end point.</param>
        /// <param name="EndPoint">Second end point.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAngularDimension(Vector3 CenterPoint, Vector3 StartPoint, Vector3 EndPoint, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            double distance = Vector2.Distance(CenterPoint.ToVector2(), Position.ToVector2());
            return AddAngularDimension(CenterPoint, StartPoint, EndPoint, distance, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }

        /// <summary>
        /// Adds a new Arc Length dimension to a ditionary arc lenght defined by the given arc.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddArcLengthDimension(LorveLia.Entities.Arc ReferenceArc, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            double distance = Vector2.Distance(ReferenceArc.Center.ToVector2(), Position.ToVector2());
            return AddArcLengthDimension(ReferenceArc, distance, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }

        /// <summary>
        /// Adds a new Arc Length dimension to a ditionary arc lenght defined by the given arc.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Offset">Distance from the dimension line to the arc center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddArcLengthDimension(LorveLia.Entities.Arc ReferenceArc, double Offset, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            LorveLia.Entities.EntityObject workEntity = null;
            if (ReferenceArc.Lenght == 0) { return workEntity; }

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {

                LorveLia.Entities.ArcLengthDimension dim = new LorveLia.Entities.ArcLengthDimension(ReferenceArc, Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = ReferenceArc.StartPoint.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;

                myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                    m_DXFdoc.AddEntity(dim);
                    OnDrawingChanged();
                }
                else
                {
                    //Add the entity to a Virtual Block.
                    int maxDSuffix = 0;
                    int dSuffix = 0;
                    foreach (LorveLia.Blocks.Block xBlock in m_DXFdoc.Blocks.Items)
                    {
                        if (xBlock.Name.ToLower().StartsWith("*d"))
                        {
                            dSuffix = Convert.ToInt32(xBlock.Name.ToLower().Replace("*d", ""));
                            if (dSuffix > maxDSuffix) { maxDSuffix = dSuffix; }
                        }
                    }
                    maxDSuffix += 1;
                    //Virtual Block and add the entity to it.
                    myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                    LorveLia.Blocks.Block work_block;

                    if (dim.Block != null) work_block = dim.Block;
                    else work_block = dim.BuildBlock("D_TMP");

                    dim.Block = m_DXFdoc.Blocks.Add(work_block);
                    m_DXFdoc.Blocks.References[work_block.Name].Add(dim);
                }

                workEntity = dim;
            }
            return workEntity;
        }

        /// <summary>
        /// Adds a new Radial dimension to a ditionary radius defined by the given circle.
        /// </summary>
        /// <param name="ReferenceCircle">Referenced Circle.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="Offset">Distance from the dimension line to the circle center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddRadialDimension(LorveLia.Entities.Circle ReferenceCircle, double Offset, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            LorveLia.Entities.EntityObject workEntity = null;

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {

                LorveLia.Entities.RadialDimension dim = new LorveLia.Entities.RadialDimension(ReferenceCircle, Rotation, Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = ReferenceCircle.Center.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;
                if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                m_DXFdoc.AddEntity(dim);
                OnDrawingChanged();
            }

            return workEntity;
        }

        /// <summary>
        /// Adds a new Radial dimension to a ditionary radius defined by the given circle.
        /// </summary>
        /// <param name="ReferenceCircle">Referenced Circle.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddRadialDimension(LorveLia.Entities.Circle ReferenceCircle, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            double offset = 0;
            offset = Vector2.Distance(ReferenceCircle.Center.ToVector2(), Position.ToVector2());
            double rotation = 0;
            rotation = Vector2.Angle(ReferenceCircle.Center.ToVector2(), Position.ToVector2()) * (180 / Math.PI);

            return AddRadialDimension(ReferenceCircle, offset, rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName);
        }
        /// <summary>
        /// Adds a new Radial dimension to a ditionary radius defined by the given <c>Arc</c>.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="Offset">Distance from the dimension line to the arc center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddRadialDimension(LorveLia.Entities.Arc ReferenceArc, double Offset, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            LorveLia.Entities.EntityObject workEntity = null;

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {

                LorveLia.Entities.RadialDimension dim = new LorveLia.Entities.RadialDimension(ReferenceArc, Rotation, Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = ReferenceArc.Center.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;
                if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                m_DXFdoc.AddEntity(dim);
                OnDrawingChanged();


            }

            return workEntity;
        }
        /// <summary>
        /// Adds a new Radial dimension to a ditionary radius defined by the given <c>Arc</c>.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddRadialDimension(LorveLia.Entities.Arc ReferenceArc, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            double offset = 0;
            offset = Vector2.Distance(ReferenceArc.Center.ToVector2(), Position.ToVector2());
            double rotation = 0;
            rotation = Vector2.Angle(ReferenceArc.Center.ToVector2(), Position.ToVector2()) * (180 / Math.PI);

            return AddRadialDimension(ReferenceArc, offset, rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName);
        }

        /// <summary>
        /// Adds a new Diametric dimension to a ditionary diameter defined by the given circle.
        /// </summary>
        /// <param name="ReferenceCircle">Referenced Circle.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddDiametricDimension(LorveLia.Entities.Circle ReferenceCircle, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            double offset = 0;
            offset = Vector2.Distance(ReferenceCircle.Center.ToVector2(), Position.ToVector2());
            double rotation = 0;
            rotation = Vector2.Angle(ReferenceCircle.Center.ToVector2(), Position.ToVector2()) * (180 / Math.PI);

            return AddDiametricDimension(ReferenceCircle, offset, rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName);
        }
        /// <summary>
        /// Adds a new Diametric dimension to a ditionary diameter defined by the given circle.
        /// </summary>
        /// <param name="ReferenceCircle">Referenced Circle.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="Offset">Distance from the dimension line to the circle center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddDiametricDimension(LorveLia.Entities.Circle ReferenceCircle, double Offset, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            LorveLia.Entities.EntityObject workEntity = null;

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {
                LorveLia.Entities.DiametricDimension dim = new LorveLia.Entities.DiametricDimension(ReferenceCircle, Rotation, Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = ReferenceCircle.Center.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;
                if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                m_DXFdoc.AddEntity(dim);
                OnDrawingChanged();
            }

            return workEntity;
        }

        /// <summary>
        /// Adds a new Diametric dimension to a ditionary diameter defined by the given <c>Arc</c>.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddDiametricDimension(LorveLia.Entities.Arc ReferenceArc, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            double offset = 0;
            offset = Vector2.Distance(ReferenceArc.Center.ToVector2(), Position.ToVector2());
            double rotation = 0;
            rotation = Vector2.Angle(ReferenceArc.Center.ToVector2(), Position.ToVector2()) * (180 / Math.PI);

            return AddDiametricDimension(ReferenceArc, offset, rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName);
        }
        /// <summary>
        /// Adds a new Diametric dimension to a ditionary diameter defined by the given <c>Arc</c>.
        /// </summary>
        /// <param name="ReferenceArc">Referenced arc.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="Offset">Distance from the dimension line to the arc center.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        public LorveLia.Entities.EntityObject AddDiametricDimension(LorveLia.Entities.Arc ReferenceArc, double Offset, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            LorveLia.Entities.EntityObject workEntity = null;

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {
                LorveLia.Entities.DiametricDimension dim = new LorveLia.Entities.DiametricDimension(ReferenceArc, Rotation, Offset);
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                dim.Elevation = ReferenceArc.Center.Z;
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                workEntity = dim;
                if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                m_DXFdoc.AddEntity(dim);
                OnDrawingChanged();
            }

            return workEntity;
        }


        #region "Aligned dimension"
        /// <summary>
        /// Adds a new aligned dimension to a vector defined by the given <c>Line</c>.
        /// </summary>
        /// <param name="ReferenceLine">Line that defines the alignment vector of the dimension.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAlignedDimension(LorveLia.Entities.Line ReferenceLine, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            return AddAlignedDimension(ReferenceLine.StartPoint, ReferenceLine.EndPoint, Position, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }
        /// <summary>
        /// Adds a new aligned dimension to a vector defined by the given <c>Line</c>.
        /// </summary>
        /// <param name="ReferenceLine">Line that defines the alignment vector of the dimension.</param>
        /// <param name="Offset">Distance between the dimension line and the reference vector.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAlignedDimension(LorveLia.Entities.Line ReferenceLine, double Offset, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            return AddAlignedDimension(ReferenceLine.StartPoint, ReferenceLine.EndPoint, Offset, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }
        /// <summary>
        /// Adds a new aligned dimension to a vector defined by the given points.
        /// </summary>
        /// <param name="StartPoint">Lenght vector start point.</param>
        /// <param name="EndPoint">Lenght vector end point.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAlignedDimension(Vector3 StartPoint, Vector3 EndPoint, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            return AddAlignedDimension(StartPoint, EndPoint, Vector2.PointDistance(Position.ToVector2(), StartPoint.ToVector2(), EndPoint.ToVector2()), DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }
        /// <summary>
        /// Adds a new aligned dimension to a vector defined by the given points.
        /// </summary>
        /// <param name="StartPoint">Lenght vector start point.</param>
        /// <param name="EndPoint">Lenght vector end point.</param>
        /// <param name="Offset">Distance between the dimension line and the reference vector.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .QAD (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddAlignedDimension(Vector3 StartPoint, Vector3 EndPoint, double Offset, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            LorveLia.Entities.EntityObject workEntity = null;
            if ((Vector3.Distance(StartPoint, EndPoint) == 0)) { return workEntity; }

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {

                LorveLia.Entities.AlignedDimension dim = new LorveLia.Entities.AlignedDimension();
                dim.Offset = Offset;
                dim.Linetype = new LorveLia.Tables.Linetype(LineTypeName);
                dim.FirstReferencePoint = StartPoint.ToVector2();
                dim.SecondReferencePoint = EndPoint.ToVector2();
                dim.Elevation = StartPoint.Z;

                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                    myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                    m_DXFdoc.AddEntity(dim);
                    OnDrawingChanged();
                }
                else
                {
                    //Add the entity to a Virtual Block.
                    int maxDSuffix = 0;
                    int dSuffix = 0;
                    foreach (LorveLia.Blocks.Block xBlock in m_DXFdoc.Blocks.Items)
                    {
                        if (xBlock.Name.ToLower().StartsWith("*d"))
                        {
                            dSuffix = Convert.ToInt32(xBlock.Name.ToLower().Replace("*d", ""));
                            if (dSuffix > maxDSuffix) { maxDSuffix = dSuffix; }
                        }
                    }
                    maxDSuffix += 1;
                    //Virtual Block and add the entity to it.
                    myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                    LorveLia.Blocks.Block work_block;

                    if (dim.Block != null) work_block = dim.Block;
                    else work_block = dim.BuildBlock("D_TMP");

                    dim.Block = m_DXFdoc.Blocks.Add(work_block);
                    m_DXFdoc.Blocks.References[work_block.Name].Add(dim);
                }

                workEntity = dim;
            }
            return workEntity;
        }
        #endregion

        #region "Linear dimension"


        /// <summary>
        /// Adds a new <c>Linear</c> dimension to a vector defined by the given points.
        /// </summary>
        /// <param name="StartPoint">Vector's first point.</param>
        /// <param name="EndPoint">Vector's second point.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .TMP (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddLinearDimension(Vector3 StartPoint, Vector3 EndPoint, Vector3 Position, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            double offset;

            Vector2 mid = Vector2.MidPoint(StartPoint.ToVector2(), EndPoint.ToVector2());
            offset = (Position.Y - mid.Y) * Math.Cos(Rotation * (Math.PI / 180)) - (Position.X - mid.X) * Math.Sin(Rotation * (Math.PI / 180));

            return AddLinearDimension(StartPoint, EndPoint, offset, Rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);

        }
        /// <summary>
        /// Adds a new <c>Linear</c> dimension to a vector defined by the given points.
        /// </summary>
        /// <param name="ReferenceLine">Line that defines the alignment vector of the dimension.</param>
        /// <param name="Position">3D position for location of the dimension line.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .TMP (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddLinearDimension(LorveLia.Entities.Line ReferenceLine, Vector3 Position, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            return AddLinearDimension(ReferenceLine.StartPoint, ReferenceLine.EndPoint, Position, Rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }
        /// <summary>
        /// Adds a new <c>Linear</c> dimension to a vector defined by the given points.
        /// </summary>
        /// <param name="StartPoint">Vector's first point.</param>
        /// <param name="EndPoint">Vector's second point.</param>
        /// <param name="Offset">Distance between the dimension line and the reference Point.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .TMP (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddLinearDimension(Vector3 StartPoint, Vector3 EndPoint, double Offset, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            LorveLia.Entities.EntityObject workEntity = null;

            if (m_DXFdoc == null) { return workEntity; }
            if (LayerName == "" || LayerName == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (LineTypeName == "" || LineTypeName == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }
            if (m_DXFdoc.Layers[LayerName] == null) { LayerName = m_DXFdoc.CurrentLayer; }
            if (m_DXFdoc.Linetypes[LineTypeName] == null) { LineTypeName = m_DXFdoc.CurrentLineTypeName; }

            if (m_DXFdoc != null)
            {
                LorveLia.Entities.LinearDimension dim = new LorveLia.Entities.LinearDimension();
                dim.Linetype = m_DXFdoc.Linetypes[LineTypeName];
                dim.Offset = Offset;
                dim.FirstReferencePoint = StartPoint.ToVector2();
                dim.SecondReferencePoint = EndPoint.ToVector2();
                dim.Elevation = StartPoint.Z;
                dim.Rotation = Rotation;
                dim.Color = AciColor.FromCadIndex(ACIColor);
                dim.Layer = m_DXFdoc.Layers[LayerName];
                dim.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                if (DimensionStyleName == "" || DimensionStyleName == null) { DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle; }
                dim.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];

                myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent) { myDXF.OnBeforeDrawingChanged(); }
                    m_DXFdoc.AddEntity(dim);
                    OnDrawingChanged();
                }
                else
                {
                    //Add the entity to a Virtual Block.
                    int maxDSuffix = 0;
                    int dSuffix = 0;
                    foreach (LorveLia.Blocks.Block xBlock in m_DXFdoc.Blocks.Items)
                    {
                        if (xBlock.Name.ToLower().StartsWith("*d"))
                        {
                            dSuffix = Convert.ToInt32(xBlock.Name.ToLower().Replace("*d", ""));
                            if (dSuffix > maxDSuffix) { maxDSuffix = dSuffix; }
                        }
                    }
                    maxDSuffix += 1;
                    //Virtual Block and add the entity to it.
                    myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
                    LorveLia.Blocks.Block work_block;

                    if (dim.Block != null) work_block = dim.Block;
                    else work_block = dim.BuildBlock("D_TMP");

                    dim.Block = m_DXFdoc.Blocks.Add(work_block);
                    m_DXFdoc.Blocks.References[work_block.Name].Add(dim);
                }

                workEntity = dim;
            }
            return workEntity;
        }
        /// <summary>
        /// Adds a new <c>Linear</c> dimension to a vector defined by the given <c>Line</c>.
        /// </summary>
        /// <param name="ReferenceLine">Line that defines the alignment vector of the dimension.</param>
        /// <param name="Offset">Distance between the dimension line and the reference Point.</param>
        /// <param name="Rotation">Dimension line rotation.</param>
        /// <param name="DimensionStyleName">Name of a dimension style layer (leave empty for the defaut style). If the style does not exist it will be created from the current DimensionStyle on your drawing.</param>
        /// <param name="ACIColor">Color of DIM entity in ACI format (leave empty for ByLayer).</param>
        /// <param name="LayerName">Name of a defined layer (leave empty for the current layer). You can set Layer = "dxfdoc.Layers.Add(name)" to create a new layer.</param>
        /// <param name="LineTypeName">Name of a defined linetype (leave empty for the current linetype). You can set LineType = "dxfdoc.Linetypes.Add(name)" to create a new linetype.</param>
        /// <param name="AddToDrawing">Indicates if the dimension must be added to the drawing or to the block virtual .TMP (used internally to avoid interference).</param>
        public LorveLia.Entities.EntityObject AddLinearDimension(LorveLia.Entities.Line ReferenceLine, double Offset, double Rotation = 0, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            return AddLinearDimension(ReferenceLine.StartPoint, ReferenceLine.EndPoint, Offset, Rotation, DimensionStyleName, ACIColor, LayerName, LineTypeName, AddToDrawing);
        }
        #endregion


    }

}
