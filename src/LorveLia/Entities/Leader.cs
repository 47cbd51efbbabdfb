using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Leader path type (DXF code 72).</summary>
    public enum LeaderPathType
    {
        StraightLineSegments = 0,
        Spline = 1
    }

    /// <summary>LEADER: a polyline with an arrowhead at its first vertex and an optional annotation
    /// (an MText beside the hook line at the last vertex). Vertexes are in the OCS at Elevation.</summary>
    public partial class Leader : EntityObject
    {
        private DimensionStyle style;
        private List<Vector2> vertexes;
        private Vector3? minExtension;
        private Vector3? maxExtension;
        private EntityObject annotation;
        private string pendingText;

        public Leader(IEnumerable<Vector2> vertexes) : this(null, vertexes, DimensionStyle.Default) { }

        public Leader(IEnumerable<Vector2> vertexes, DimensionStyle style) : this(null, vertexes, style) { }

        public Leader(string text, IEnumerable<Vector2> vertexes) : this(text, vertexes, DimensionStyle.Default) { }

        /// <summary>A leader through the vertexes (at least two); a non-empty text makes an MText annotation with a hook line.</summary>
        public Leader(string text, IEnumerable<Vector2> vertexes, DimensionStyle style) : base(EntityType.Leader, "LEADER")
        {
            if (vertexes == null) throw new ArgumentNullException(nameof(vertexes));
            this.vertexes = new List<Vector2>(vertexes);
            this.style = style ?? DimensionStyle.Default;
            ShowArrowhead = true;
            PathType = LeaderPathType.StraightLineSegments;
            LineColor = AciColor.ByLayer;
            if (!string.IsNullOrEmpty(text) && this.vertexes.Count > 0)
            {
                HasHookline = true;
                pendingText = text;
            }
        }

        public List<Vector2> Vertexes { get { return vertexes; } }

        public DimensionStyle Style { get { return style; } set { style = value ?? DimensionStyle.Default; } }

        /// <summary>DXF 71.</summary>
        public bool ShowArrowhead { get; set; }

        public LeaderPathType PathType { get; set; }

        /// <summary>DXF 75: a horizontal hook line runs from the last vertex toward the annotation.</summary>
        public bool HasHookline { get; set; }

        /// <summary>The last vertex, where the hook line starts.</summary>
        public Vector2 Hook
        {
            get { return vertexes.Count == 0 ? Vector2.Zero : vertexes[vertexes.Count - 1]; }
            set { if (vertexes.Count == 0) vertexes.Add(value); else vertexes[vertexes.Count - 1] = value; }
        }

        /// <summary>The annotation entity (an MText, a Tolerance or an Insert), or null. It is a drawing entity of its own;
        /// a text given to the constructor becomes an MText on first access, with the leader's layer, colour and elevation then.</summary>
        public EntityObject Annotation
        {
            get
            {
                if (pendingText != null) { annotation = BuildAnnotation(pendingText); pendingText = null; }
                return annotation;
            }
            set { annotation = value; pendingText = null; }
        }

        /// <summary>Offset of the annotation from the last vertex (DXF 213).</summary>
        public Vector2 Offset { get; set; }

        /// <summary>Colour of the leader lines when the style's is ByBlock (DXF 77).</summary>
        public AciColor LineColor { get; set; }

        public double Elevation { get; set; }

        public Vector3 MinExtension
        {
            get { if (minExtension.HasValue) return minExtension.Value; Vector2 min, max; AnnotationMath.Bounds(vertexes, out min, out max); return new Vector3(min.X, min.Y, Elevation); }
            set { minExtension = value; }
        }

        public Vector3 MaxExtension
        {
            get { if (maxExtension.HasValue) return maxExtension.Value; Vector2 min, max; AnnotationMath.Bounds(vertexes, out min, out max); return new Vector3(max.X, max.Y, Elevation); }
            set { maxExtension = value; }
        }

        /// <summary>Length of the hook line, as the control draws it.</summary>
        internal double HookLength { get { return (style.ArrowSize + style.ExtLineExtend) * style.TextHeight; } }

        /// <summary>+1 when the hook runs toward +X (the last segment points right), -1 otherwise.</summary>
        internal int HookDirection
        {
            get
            {
                if (vertexes.Count < 2) return 1;
                Vector2 d = vertexes[vertexes.Count - 1] - vertexes[vertexes.Count - 2];
                return d.X < 0 ? -1 : 1;
            }
        }

        private MText BuildAnnotation(string text)
        {
            double scale = style.DimScaleOverall > 0 ? style.DimScaleOverall : 1.0;
            int dir = HookDirection;
            double along = HookLength + style.TextOffset * scale;
            Vector2 p = Hook + new Vector2(dir * along, 0.0);
            Offset = p - Hook;
            return new MText(text, new Vector3(p.X, p.Y, Elevation), style.TextHeight * scale, 0.0, style.TextStyle)
            {
                AttachmentPoint = dir > 0 ? MTextAttachmentPoint.MiddleLeft : MTextAttachmentPoint.MiddleRight,
                Color = style.TextColor.IsByBlock ? (AciColor)this.Color.Clone() : (AciColor)style.TextColor.Clone(),
                Layer = this.Layer,
                Normal = this.Normal
            };
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, Normal);
            double z = Elevation;
            for (int i = 0; i < vertexes.Count; i++)
                vertexes[i] = AnnotationMath.MapPoint(vertexes[i], Elevation, Normal, transformation, translation, newNormal, out z);
            Offset = AnnotationMath.MapVector(Offset, Normal, transformation, newNormal);
            Elevation = z;
            Normal = newNormal;
            if (pendingText == null && annotation != null && annotation.Owner == null) annotation.TransformBy(transformation, translation);
            minExtension = maxExtension = null;
        }

        public override object Clone()
        {
            Leader entity = new Leader(null, vertexes, style)
            {
                ShowArrowhead = this.ShowArrowhead,
                PathType = this.PathType,
                HasHookline = this.HasHookline,
                Offset = this.Offset,
                LineColor = (AciColor)this.LineColor.Clone(),
                Elevation = this.Elevation,
            };
            if (pendingText != null) { entity.pendingText = pendingText; entity.HasHookline = HasHookline; }
            else if (annotation != null) entity.annotation = (EntityObject)annotation.Clone();
            EntityGeometry.CopyCommon(this, entity, true);
            return entity;
        }
    }
}
