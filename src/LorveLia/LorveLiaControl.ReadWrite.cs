namespace LorveLia
{
    using Collections;
    using Entities;
    using Header;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Drawing.Drawing2D;
    using System.Linq;

    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Converts a list of Entities to a list of light weight polylines.<br />
        /// This method is useful if you intrested in the shape of the entities but not in the entities themselves.<br />
        /// Useful for contour shapes and poor data representation depending on the input entities.
        /// </summary>
        /// <param name="Entities">List of Entities to be converted.</param>
        /// <param name="Precision">Circle discretization precision.</param>
        /// <remarks>This method use modifies the precision of MathHelper.</remarks>
        /// <returns>List of LwPolylines of closed contour areas.</returns>
        public List<LwPolyline> EntitiesToLwPolylines(IEnumerable<EntityObject> Entities, int Precision = 36)
        {
            bool fmod = m_DXFdoc.Modified;

            MathHelper.Epsilon = Math.Pow(10, -DXF.DrawingVariables.LUprec);

            List<LwPolyline> res = new List<LwPolyline>();

            List<List<EntityObject>> contours = new List<List<EntityObject>>();
            contours.Clear();
            foreach (var entity in Entities)
            {
                // Skip entities already belonging to a contour
                if (contours.Any(c => c.Contains(entity))) continue;
                List<EntityObject> contour = MathHelper.Contour(Entities, entity);
                if (contour != null && contour.Count > 0 && !contours.Contains(contour))
                    contours.Add(contour);
            }
            // Entity contours
            foreach (List<EntityObject> contour in contours)
            {
                List<EntityObject> objs = new List<EntityObject>();
                foreach (EntityObject o in contour)
                {
                    switch (o.Type)
                    {
                        case EntityType.Arc:
                            if (!MathHelper.IsZero(((Arc)o).Lenght))
                                objs.Add(o);
                            break;

                        case EntityType.Line:
                            if (!MathHelper.IsZero(((Line)o).Lenght))
                                objs.Add(o);
                            break;

                        case EntityType.LightWeightPolyline:
                            if (((LwPolyline)o).IsClosed)    // whole contour
                            {
                                LwPolyline lwp = new LwPolyline(new List<EntityObject> { o }, false, Precision);
                                res.Add(lwp);
                            }
                            else    // if a segment of a contour, explode
                            {
                                objs.AddRange(((LwPolyline)o).Explode());
                            }
                            break;

                        case EntityType.Polyline:
                        case EntityType.Spline:
                            Polyline polyline = new Polyline();
                            if (o.Type == EntityType.Polyline)
                            {
                                polyline = (Polyline)o;
                            }
                            else
                            {
                                int n = ((Spline)o).ControlPoints.Count * 2;   // to get points
                                if (n < Precision) n = 40;
                                polyline = ((Spline)o).ToPolyline(n);
                            }
                            if (polyline.IsClosed)    // whole polyline
                            {
                                LwPolyline lwp = new LwPolyline(new List<EntityObject> { polyline }, false, Precision);
                                res.Add(lwp);
                            }
                            else    // if a segment a polyline, explode
                            {
                                objs.AddRange(polyline.Explode());
                            }
                            break;

                        case EntityType.Circle:
                            res.Add(((Circle)o).ToPolyline(Precision));     // closed circle
                            break;

                        case EntityType.Ellipse:
                            if (((Ellipse)o).IsFullEllipse)
                                res.Add(((Ellipse)o).ToPolyline(Precision));
                            else
                                objs.AddRange(((Ellipse)o).ToPolyline(Precision).Explode());
                            break;

                        case EntityType.MLine:
                            res.AddRange(((MLine)o).ToLwPolylines());     // returns closed polylines - may be more than one
                            break;

                            // other entities are not forms but directions and points perhaps
                    }
                }
                if (objs.Count == 1)
                {     // contour has only one entity, no need to evaluate for isolated segments
                    LwPolyline lw = new LwPolyline(objs, false, Precision);
                    if (MathHelper.ClosedLoop(new List<EntityObject> { lw }))
                        lw.IsClosed = true;
                    if (lw.Vertexes.Count > 1)
                        res.Add(lw);
                }
                if (objs.Count > 1)
                {
                    LwPolyline lw = new LwPolyline(objs, true, Precision);
                    if (MathHelper.ClosedLoop(new List<EntityObject> { lw }))
                        lw.IsClosed = true;
                    switch (lw.Vertexes.Count)
                    {
                        case 0:
                        case 1:
                            break;// Loop cannot be.
                        case 2:
                            if (objs[0].Type == EntityType.Line && objs[1].Type == EntityType.Line)
                                lw.IsClosed = false;
                            res.Add(new LwPolyline(new List<EntityObject> { lw }, false, Precision));
                            break;
                        default:
                            res.Add(new LwPolyline(new List<EntityObject> { lw }, false, Precision));
                            break;
                    }
                }
            }
            MathHelper.Epsilon = 1e-6;
            m_DXFdoc.Modified = fmod;
            return res;
        }

        /// <summary>
        /// Get Entity from coordinates.
        /// </summary>
        /// <param name="Entities">Enteties collection of returning items</param>
        /// <param name="Position">Coordinates of Entity</param>
        /// <returns>List of Entiteis</returns>
        public EntityObject GetEntity(List<EntityObject> Entities, Vector2 Position)
        {
            EntityObject result = null;

            if (m_DXFdoc != null)
            {
                result = _FindEntity(Entities, Position, Vector3.Zero, Vector3.Zero, 0.0D, false, false);
            }

            return result;
        }

        /// <summary>
        /// Get Entity from coordinates.
        /// </summary>
        /// <param name="Position">Coordinates of Entity</param>
        /// <returns>List of Entiteis</returns>
        public EntityObject GetEntity(Vector2 Position)
        {
            EntityObject e = null;
            EntityObject e2 = null;
            EntityObject etmp = null;

            if (m_DXFdoc != null)
            {
                e = _FindEntity(m_DXFdoc.Entities, Position, Vector3.Zero, Vector3.Zero, 0.0D, false, false);
                e2 = _FindEntity(m_DXFdoc.Entities, Position, Vector3.Zero, Vector3.Zero, 0.0D, false, true);
                if (e == null)
                    etmp = e2;
                else
                    etmp = e;
            }

            return etmp;
        }

        /// <summary>
        /// Register control.
        /// </summary>
        public void RegisterComponent()
        {
            if (!IsRegistered)
            {
                RegistrationForm a = new RegistrationForm();
                a.ShowDialog();
                IsRegistered = Global.IsRegistered();
            }
        }

        /// <summary>
        /// Deletes the registration of the control.
        /// </summary>
        public void UnRegisterComponent()
        {
            string sn = KeyDecoder.GetWindowsProductKeyFromRegistry().Trim().Replace("-", string.Empty);
            RegistrationForm rf = new RegistrationForm();
            string sRootRegistry = rf.Decrypt("");
            if (sRootRegistry != "")
            {
                Microsoft.Win32.Registry.SetValue(sRootRegistry, "sc", "");
                Microsoft.Win32.Registry.SetValue(sRootRegistry, "ac", "");
            }
            IsRegistered = false;
        }

        /// <summary>
        /// Clear controll's scren with the just assigned background colour
        /// </summary>
        public void Clear()
        {
            if (!this.IsDisposed)
            {
                Graphics g = this.CreateGraphics();
                g.Clear(BackColor);
                g.Dispose();
            }
        }

        /// <summary>
        /// Reads hatch pattern patterns contained in PAT-file.
        /// </summary>
        /// <param name="PATFileName">Name of PAT-file from which read patterns.</param>
        /// <returns>List of Hatch Patterns.</returns>
        public List<HatchPattern> ReadHatchPatternsFromFile(string PATFileName)
        {
            return LorveLia.Entities.HatchPattern.FromFile(PATFileName);
        }

        /// <summary>
        /// Reads a DXF file from disk and stores the drawing in m_DXFdoc.
        /// </summary>
        /// <param name="DXFFileName">Name of DXF file to read.</param>
        /// <param name="DisplayAfterRead">Force immediate file visualization</param>
        /// <returns>True - reading succeeded, False - reading error occured
        ///</returns>
        public bool ReadDXF(string DXFFileName = "", bool DisplayAfterRead = true)
        {
            if (DXFFileName != "")              // if param is present...
            {
                m_FileName = DXFFileName;
            }
            if (m_FileName == null)
            {
                return false;
            }
            if (m_FileName != "")
            {
                bool b1 = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(m_FileName)));
                FileInfo fi = new FileInfo(m_FileName);
                if (!b1)
                {
                    myDXF.OnError(new ErrorEventArgs((int)ErrorType.OpenError, string.Format("File {0} not found.", fi.FullName)));
                    return false;
                }
                if (!fi.Exists)
                {
                    myDXF.OnError(new ErrorEventArgs((int)ErrorType.OpenError, string.Format("File {0} not found.", fi.FullName)));
                    return false;
                }
                try
                {
                    if (!Global.IsBinary(m_FileName))
                    {
                        try
                        {
                            string sTMp = File.ReadLines(m_FileName).First().Trim();
                            if ((sTMp != "0") && (sTMp != "999"))          // if first chars are not 0 or 999 then not a right file
                            {
                                myDXF.OnError(new ErrorEventArgs((int)ErrorType.WrongFormat, "File not valid"));
                                return false;
                            }
                        }
                        catch { }
                    }
                }
                catch { }


                string saveFileName = m_FileName;   // save before...
                NewDrawing(DxfVersion.AutoCad2018);
                m_FileName = saveFileName;          // and restore...


                OnStartRead(new StartReadEventArgs(new FileInfo(m_FileName).Length));
                m_DXFdoc = new DxfDocument();

                m_DXFdoc = m_DXFdoc.Load(m_FileName);

                if (m_DXFdoc == null)
                {
                    m_DXFdoc = new DxfDocument();
                    OnEndRead(new EndReadEventArgs());
                    OnError(new ErrorEventArgs((int)ErrorType.ReadError, string.Format("File read error.")));
                    return false;
                }
                m_Base = m_DXFdoc.DrawingVariables.InsBase.ToVector2();
                MinPoint = myDXF.DXF.DrawingVariables.ExtMin;
                MaxPoint = myDXF.DXF.DrawingVariables.ExtMax;

                dontDisplayAfterRead = !DisplayAfterRead;
                if (DisplayAfterRead)
                {
                    OnMemVista = true;
                    Clear();
                    SaveUnderlayPDFpics();
                    ClearDrawnElements(DrawElementsType.All);
                    ZoomFactor = 1;
                    xz = 0;
                    yz = 0;
                    OnMemVista = true;
                    this.Invalidate();
                }
                if (m_DXFdoc.Groups == null)
                    m_DXFdoc.Groups = new LorveLia.Collections.Groups(m_DXFdoc, null);

                OnError(new ErrorEventArgs(0, "Ok"));   // no error - reading succeeded
                OnEndRead(new EndReadEventArgs());
                m_DXFdoc.Modified = false;
                OnDrawingChanged();
                return true;
            }
            else
            {
                return false;   // reading error - file not found
            }
        }

        /// <summary>
        /// Writes a DXF file from disk.
        /// </summary>
        /// <param name="DXFFileName">Name of the DXF file to write, with full path. If you have already read a DXF file and wish to use its file name, put here the word ReadFileName.</param>
        /// <param name="DXFVersion">Choose a DXF version for output file</param>
        /// <param name="Binary">Binary True : Binary output .dxf file, False : ASCII format output .dxf file</param>
        /// <param name="BlockName">Block name in output file</param>
        /// <returns>True -if write operation succeeded, False - if stream write exception occured</returns>
        public bool WriteDXF(string DXFFileName = "", DxfVersion DXFVersion = DxfVersion.AutoCad2018, bool Binary = false, string BlockName = "")
        {
            if ((m_FileName != "") && (m_DXFdoc != null))
            {
                if (DXFFileName == "ReadFileName") DXFFileName = m_FileName;
                if (BlockName == "")            // Save all
                {
                    m_DXFdoc.DrawingVariables.AcadVer = DXFVersion;
                    bool b = m_DXFdoc.Save(DXFFileName, Binary);
                    if (b)
                    {
                        m_FileName = DXFFileName;
                        m_DXFdoc.Modified = false;
                    }
                    return b;
                }
                else
                {
                    if (DXFFileName == null)
                    {
                        return false;
                    }
                    DxfDocument newdoc = new DxfDocument(DXFVersion);
                    if (m_DXFdoc.Blocks[BlockName].Entities != null)
                    {
                        foreach (EntityObject e in m_DXFdoc.Blocks[BlockName].Entities) newdoc.AddEntity((EntityObject)e.Clone());
                        return newdoc.Save(DXFFileName, Binary);
                    }
                    return false;
                }
            }
            else
            {
                return false;   // writing error code
            }
        }

        /// <summary>
        /// Reads an OBJ file from disk. The result is to be displayed and (if desired) to be saved in DXF file format.
        /// </summary>
        /// <param name="OBJFileName">Name of OBJ file to read, with full path. If file name it is not in current folder or there are spaces in it, use double comas at file's start and end.</param>
        /// <returns>True when read successfully</returns>
        public bool ReadOBJ(string OBJFileName)
        {
            try
            {
                using var sr = new StreamReader(OBJFileName);
                List<Vector3> Pts = new List<Vector3>();

                bool nf = false;
                string OBJLine;
                do
                {
                    OBJLine = sr.ReadLine();
                    if (OBJLine != null && OBJLine.Length > 1)
                    {
                        switch (OBJLine.Substring(0, 2).ToLower())
                        {
                            case "v ":

                                if (nf)
                                {
                                    nf = false;
                                }
                                string[] sv = OBJLine.Trim().Replace("   ", " ").Replace("  ", " ").Split(' ');
                                Pts.Add(new Vector3(double.Parse(sv[1], CultureInfo.InvariantCulture), double.Parse(sv[2], CultureInfo.InvariantCulture), double.Parse(sv[3], CultureInfo.InvariantCulture)));

                                break;

                            case "f ":
                                string[] sf = OBJLine.Trim().Replace("  ", " ").Split(' ');
                                Vector3 p1 = Vector3.NaN;
                                Vector3 p2 = Vector3.NaN;
                                Vector3 p3 = Vector3.NaN;
                                Vector3 p4 = Vector3.NaN;
                                nf = true;
                                if (sf.Length == 4)
                                {
                                    int i1 = Convert.ToInt32(sf[1].Split('/')[0]) - 1;
                                    int i2 = Convert.ToInt32(sf[2].Split('/')[0]) - 1;
                                    int i3 = Convert.ToInt32(sf[3].Split('/')[0]) - 1;
                                    if (i1 < 0)
                                    {
                                        i1 = Pts.Count + i1 + 1;
                                    }
                                    if (i2 < 0)
                                    {
                                        i2 = Pts.Count + i2 + 1;
                                    }
                                    if (i3 < 0)
                                    {
                                        i3 = Pts.Count + i3 + 1;
                                    }
                                    p1 = Pts[i1];
                                    p2 = Pts[i2];
                                    p3 = Pts[i3];
                                    p4 = p3;
                                }
                                if (sf.Length == 5)
                                {
                                    int i1 = Convert.ToInt32(sf[1].Split('/')[0]) - 1;
                                    int i2 = Convert.ToInt32(sf[2].Split('/')[0]) - 1;
                                    int i3 = Convert.ToInt32(sf[3].Split('/')[0]) - 1;
                                    int i4 = Convert.ToInt32(sf[4].Split('/')[0]) - 1;
                                    if (i1 < 0)
                                    {
                                        i1 = Pts.Count + i1 + 1;
                                    }
                                    if (i2 < 0)
                                    {
                                        i2 = Pts.Count + i2 + 1;
                                    }
                                    if (i3 < 0)
                                    {
                                        i3 = Pts.Count + i3 + 1;
                                    }
                                    if (i4 < 0)
                                    {
                                        i4 = Pts.Count + i4 + 1;
                                    }
                                    p1 = Pts[i1];
                                    p2 = Pts[i2];
                                    p3 = Pts[i3];
                                    p4 = Pts[i4];
                                }
                                if (!double.IsNaN(p1.X))
                                    AddFace3D(p1, p2, p3, p4, 256, "", "");

                                break;
                        }
                    }
                } while (OBJLine != null);
                OnError(new ErrorEventArgs(0, "Ok"));   // no error - reading succeeded
                return true;
            }
            catch (Exception e)
            {
                OnError(new ErrorEventArgs((int)ErrorType.WrongFormat, string.Format("Error in reading obj file: '" + OBJFileName + "' - " + e.Message)));
                return false;
            }
        }

        /// <summary>
        /// Read block from NC1 file
        /// </summary>
        private _nc1Block ReadNC1Block2(string key, string[] lines, int n_line)
        {
            _nc1Block _cnc1block = new _nc1Block();
            int _start = -1;
            int _end = -1;
            for (int i = n_line; i < lines.Length; ++i)
            {
                if (lines[i].Trim().ToUpper() == key)
                {
                    _start = i + 1;
                    break;
                }
            }
            if (_start == -1) return _cnc1block;

            for (int i = _start + 1; i < lines.Length; ++i)
            {
                if (nc1keys.Contains(lines[i].Trim().ToUpper()))
                {
                    _end = i - 1;
                    break;
                }
            }
            for (int i = _start; i <= _end; ++i)
            {
                _cnc1block.blockLines.Add(lines[i].Trim());
            }
            _cnc1block.type = key;
            _cnc1block.colorIndex = 0;
            return _cnc1block;
        }
    }
}
