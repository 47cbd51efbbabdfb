/*
 * Opens the control's modal dialogs and moves drawing data between the control's document and each
 * form. Most methods set the form's captions from the control's text properties, load its fields
 * from m_DXFdoc, and show it modally. On OK they write results back, repaint, or flag the document
 * as modified. The dimension style editor works on a second control's document: it loads styles,
 * blocks and layers into it, copies styles back on OK, and rebuilds them from clones on Cancel.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LorveLia.Entities;
using LorveLia.Tables;

namespace LorveLia;

public partial class LorveLiaControl : UserControl
{
    #region public methods

    public void ShowDrawingUnits()
    {
        // The dialog receives m_DXFdoc itself. On OK the control repaints and marks the document
        // modified; on any other result this method changes nothing further.
        DXFDrawingUnits dlg = new DXFDrawingUnits();
        dlg.thisDXF = m_DXFdoc;
        dlg.Text = DrawingUnitsDialogText;
        dlg.ButtonOk.Text = DrawingUnitsDialogButtoOkText;
        dlg.ButtonCancel.Text = DrawingUnitsDialogButtonCancelText;
        dlg.groupBoxLength.Text = DrawingUnitsDialogLengthText;
        dlg.labelLengthType.Text = DrawingUnitsDialogTypeText + ":";
        dlg.labelLengthPrecision.Text = DrawingUnitsDialogPrecisionText + ":";
        dlg.groupBoxAngle.Text = DrawingUnitsDialogAngleText;
        dlg.labelAngleType.Text = DrawingUnitsDialogTypeText + ":";
        dlg.labelAnglePrecision.Text = DrawingUnitsDialogPrecisionText + ":";
        dlg.comboBoxLengthType.Items.Clear();
        // Entries that are empty or whitespace are skipped, so combo indexes can differ from array
        // indexes. For example, with types {"A", " ", "B"} the combo holds A at 0 and B at 1.
        for (int i = 0; i < DrawingUnitsDialogLengthTypes.Length; i++)
        {
            if (DrawingUnitsDialogLengthTypes[i].Trim() != "")
                dlg.comboBoxLengthType.Items.Add(DrawingUnitsDialogLengthTypes[i]);
        }
        dlg.comboBoxAngleType.Items.Clear();
        for (int i = 0; i < DrawingUnitsDialogAngleTypes.Length; i++)
        {
            if (DrawingUnitsDialogAngleTypes[i].Trim() != "")
                dlg.comboBoxAngleType.Items.Add(DrawingUnitsDialogAngleTypes[i]);
        }
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            Refresh();
            m_DXFdoc.Modified = true;
        }
    }


    /// <summary>
    /// Show Drawing info dialog
    /// </summary>
    public void ShowDrawingInfo()
    {
        var dlg = new DXFInfoForm()
        {
            Text = DrawingInfoDialogText,
            LorveLiaControl = this
        };
        dlg.ShowDialog();
        myDXF = this;
    }

    /// <summary>
    /// Show Drawing info dialog
    /// </summary>
    public void ShowDrawingInfo(List<EntityObject> Entities)
    {
        DXFInfoForm dlg = new DXFInfoForm(Entities)
        {
            Text = DrawingInfoDialogText,

            LorveLiaControl = this
        };
        // dlg.LorveLiaControl was just set to this, so this assigns m_DistributionCode to this
        // control's own DistributionCode.
        dlg.LorveLiaControl.DistributionCode = m_DistributionCode;
        dlg.ShowDialog();
    }

    /// <summary>
    /// Show dim styles form
    /// </summary>
    public void ShowDimStyles()
    {
        DimStyleSelector dlg = new DimStyleSelector();
        dlg.ComboBox1.Items.Clear();
        // Clones are taken before the dialog can edit the shared style objects, so Cancel can
        // restore the styles as they were when the dialog opened.
        List<DimensionStyle> cloneDims = new List<DimensionStyle>();

        dlg.lorveLiaControl1.DistributionCode = m_DistributionCode;
        // The embedded control's style list is emptied so that it holds only the styles added
        // below.
        dlg.lorveLiaControl1.DXF.DimensionStyles.Clear();
        foreach (var dim in m_DXFdoc.DimensionStyles)
        {
            cloneDims.Add((DimensionStyle)dim.Clone());
            // Non-reserved styles are added as they are. Reserved styles are not added; their
            // settings are copied onto the entry with the same name in the target list.
            if (dim.IsReserved == false)
                dlg.lorveLiaControl1.DXF.DimensionStyles.Add(dim);
            else
                CopyDimStyle(dim, dlg.lorveLiaControl1.DXF.DimensionStyles[dim.Name]);
            dlg.ComboBox1.Items.Add(dim.Name.ToString());
        }
        dlg.blocks = new List<string>();
        foreach (var block in m_DXFdoc.Blocks.Items)
        {
            // Blocks whose names begin with "*" or "_" are kept out of both the embedded document
            // and the blocks name list.
            if (!block.Name.StartsWith("*") && !block.Name.StartsWith("_"))
            {
                dlg.lorveLiaControl1.DXF.Blocks.Add(block);
                dlg.blocks.Add(block.Name.ToString());
            }
        }
        foreach (var layer in m_DXFdoc.Layers)
        {
            dlg.lorveLiaControl1.DXF.Layers.Add(layer);
        }
        // The current layer and current dimension style name are passed in so the dialog can start
        // from them.
        dlg.lorveLiaControl1.DXF.CurrentLayer = m_DXFdoc.CurrentLayer;
        dlg.currentDimStyle = m_DXFdoc.DrawingVariables.DimStyle;
        var dresult = dlg.ShowDialog();
        switch (dresult)
        {
            // On OK the dialog's styles replace the document's, using the same reserved and
            // non-reserved split as when loading, and the chosen current style is stored.
            case System.Windows.Forms.DialogResult.OK:
                m_DXFdoc.DimensionStyles.Clear();
                foreach (var dim in dlg.lorveLiaControl1.DXF.DimensionStyles)
                {
                    if (dim.IsReserved == false)
                        m_DXFdoc.DimensionStyles.Add(dim);
                    else
                        CopyDimStyle(dim, m_DXFdoc.DimensionStyles[dim.Name]);
                }
                m_DXFdoc.DrawingVariables.DimStyle = dlg.currentDimStyle;
                DXF.Modified = true;
                break;
            // On Cancel the clones are restored. Any other dialog result leaves the document's
            // styles as the dialog left them.
            case System.Windows.Forms.DialogResult.Cancel:
                m_DXFdoc.DimensionStyles.Clear();
                foreach (var dim in cloneDims)
                {
                    if (dim.IsReserved == false)
                        m_DXFdoc.DimensionStyles.Add(dim);
                    else
                        CopyDimStyle(dim, m_DXFdoc.DimensionStyles[dim.Name]);
                }
                break;
        }
        myDXF = this;
    }

    /// <summary>
    /// Copies size, offset, unit and arrow settings field by field. Any other property of dimTo,
    /// including its name, keeps its value, so the target entry stays where it is in its
    /// collection.
    /// </summary>
    void CopyDimStyle(DimensionStyle dimFrom, DimensionStyle dimTo)
    {
        dimTo.TextHeight = dimFrom.TextHeight;
        dimTo.TextOffset = dimFrom.TextOffset;
        dimTo.ArrowSize = dimFrom.ArrowSize;
        dimTo.CenterMarkSize = dimFrom.CenterMarkSize;
        dimTo.ExtLineExtend = dimFrom.ExtLineExtend;
        dimTo.ExtLineOffset = dimFrom.ExtLineOffset;
        dimTo.DimLengthUnits = dimFrom.DimLengthUnits;
        dimTo.DimAngularUnits = dimFrom.DimAngularUnits;
        dimTo.DimArrow1 = dimFrom.DimArrow1;
        dimTo.DimArrow2 = dimFrom.DimArrow2;
        dimTo.LeaderArrow = dimFrom.LeaderArrow;
        dimTo.DimLengthUnits = dimFrom.DimLengthUnits;
        dimTo.DimAngularUnits = dimFrom.DimAngularUnits;
    }
    /// <summary>
    /// Show layers form
    /// </summary>
    public void ShowLayers()
    {
        LayersForm dlg = new LayersForm();
        dlg.Text = LayersDialogText;
        dlg.ButtonOk.Text = LayersDialogButtoOkText;
        dlg.ButtonCancel.Text = LayersDialogButtonCancelText;
        dlg.HeaderTexts = LayersDialogButtonHeaderTexts;
        dlg.buttonAddLayer.Text = LayersDialogButtonNewText + "...";
        // The layers collection and current layer are handed to the form, and on OK whatever the
        // form holds is assigned back to the document.
        dlg.thisDXF = m_DXFdoc;
        dlg.layers = m_DXFdoc.Layers;
        dlg.currentLayer = m_DXFdoc.CurrentLayer;
        dlg.lineTypes = new List<string>();
        foreach (var item in m_DXFdoc.Linetypes.Items)
        {
            dlg.lineTypes.Add(item.Name);
        }
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            m_DXFdoc.Layers = dlg.layers;
            DXF.CurrentLayer = dlg.currentLayer;
            // Modified is only ever set to true here, never cleared, so an unchanged buffer keeps
            // the document's earlier state.
            if (dlg.bufferModified == true)
                DXF.Modified = dlg.bufferModified;
            Refresh();
        }

    }

    /// <summary>
    /// Show drwing properties dialog
    /// </summary>
    /// <param name="Handle">Handle of the object</param>
    public void ShowProperties(string Handle)
    {
        // The two overloads differ in which field identifies the target: this one fills
        // ObjectHandle and leaves myobject null, the other fills myobject and leaves ObjectHandle
        // empty.
        PropertiesForm dlg = new PropertiesForm
        {
            Text = PropertiesDialogText,
            myobject = null,
            ObjectHandle = Handle
        };
        dlg.ShowDialog();

    }

    /// <summary>
    /// Show drwing properties dialog
    /// </summary>
    /// <param name="Object">DxfObject</param>
    public void ShowProperties(object Object)
    {

        var dlg = new PropertiesForm
        {
            Text = PropertiesDialogText,
            ObjectHandle = "",
            myobject = Object
        };
        dlg.ShowDialog();
    }

    public void ShowProperties2(object Object)
    {
        VelbeRa.PropertiesForm2 dlg = new VelbeRa.PropertiesForm2 { myobject = Object };
        dlg.ShowDialog();
    }

    /// <summary>
    /// The dialog result is not checked. The return value is whatever selectedColor holds when the
    /// form closes, and it starts out as Color.
    /// </summary>
    public AciColor ShowPalette(AciColor Color, bool SelectLayerColor = false)
    {

        PaletteForm dlg = new PaletteForm();
        dlg.Text = ColorPaletteDialogText;
        dlg.ButtonOk.Text = ColorPaletteDialogButtoOkText;
        dlg.ButtonCancel.Text = ColorPaletteDialogButtonCancelText;
        dlg.labelIndColor.Text = ColorPaletteDialogLabelIndexColor;
        dlg.labelRGB.Text = ColorPaletteDialogLabelRGB;
        dlg.labelColor.Text = ColorPaletteDialogLabelColor;

        dlg.selectedColor = Color;
        dlg.ControlForeColor = base.ForeColor;
        // When choosing a layer's own colour, the ByLayer and ByBlock buttons are disabled.
        if (SelectLayerColor)
        {
            dlg.buttonByLayer.Enabled = false;
            dlg.buttonByBlock.Enabled = false;
        }
        dlg.ShowDialog();
        return dlg.selectedColor;
    }
    public bool ShowPlotSettings()
    {
        // The form works on myDXF, and the method returns true only for an OK result.
        DXFPlotSettings dlg = new DXFPlotSettings { thisDXF = myDXF };
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            return true;
        else
            return false;
    }

    #endregion

}
