using System;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>Axis an ordinate dimension measures along (DXF 70 bit 64 set for X).</summary>
    public enum OrdinateDimensionAxis
    {
        X = 0,
        Y = 1
    }

    /// <summary>X or Y distance of a feature from an origin, shown at the end of a leader.
    /// DXF: 10 origin, 13 feature point, 14 leader end point.</summary>
    public partial class OrdinateDimension : Dimension
    {
        /// <summary>
        /// Puts the leader end one unit above the origin, so the default X ordinate gets a vertical
        /// leader.
        /// </summary>
        public OrdinateDimension() : this(Vector2.Zero, Vector2.Zero, new Vector2(0.0, 1.0), OrdinateDimensionAxis.X, DimensionStyle.Default) { }

        public OrdinateDimension(Vector2 origin, Vector2 featurePoint, Vector2 leaderEndPoint, OrdinateDimensionAxis axis)
            : this(origin, featurePoint, leaderEndPoint, axis, DimensionStyle.Default) { }

        public OrdinateDimension(Vector2 origin, Vector2 featurePoint, Vector2 leaderEndPoint, OrdinateDimensionAxis axis, DimensionStyle style)
            : base(DimensionType.Ordinate)
        {
            Origin = origin;
            FeaturePoint = featurePoint;
            LeaderEndPoint = leaderEndPoint;
            Axis = axis;
            Style = style;
        }

        public Vector2 Origin { get; set; }
        public Vector2 FeaturePoint { get; set; }
        public Vector2 LeaderEndPoint { get; set; }
        public OrdinateDimensionAxis Axis { get; set; }

        public override double Measurement
        {
            // Distance along the chosen axis only, and never negative. For example, origin (2,5)
            // and feature (7,1) on the X axis give |7-2| = 5.
            get { return Math.Abs(Axis == OrdinateDimensionAxis.X ? FeaturePoint.X - Origin.X : FeaturePoint.Y - Origin.Y); }
        }

        /// <summary>DXF 10: the origin.</summary>
        public override Vector3 DefinitionPoint
        {
            get { return new Vector3(Origin.X, Origin.Y, Elevation); }
            // Only X and Y are kept; Elevation is left unchanged.
            set { Origin = value.ToVector2(); }
        }

        protected override void Build(List<EntityObject> entities)
        {
            bool x = Axis == OrdinateDimensionAxis.X;
            // Work in a frame where the leader runs along +v (v = Y for X ordinates, X for Y ordinates).
            Vector2 v = x ? Vector2.UnitY : Vector2.UnitX;
            Vector2 w = x ? Vector2.UnitX : Vector2.UnitY;
            // Signed distance of the leader end from the feature along v. It is positive when the
            // leader goes up (X axis) or right (Y axis).
            double along = Vector2.DotProduct(LeaderEndPoint - FeaturePoint, v);
            double s = along < 0 ? -1.0 : 1.0;
            // Flips v so the leader always runs along +v. Everything after this can then use
            // |along| and treat the text side as +v.
            v = v * s;
            // For example, ExtLineOffset 0.5, DimScale 1 and ArrowSize 0.25 give exo 0.5 and jog
            // 0.5.
            double exo = Style.ExtLineOffset * DimScale, jog = 2 * ArrowSize;
            Vector2 start = FeaturePoint + v * exo;
            double side = Vector2.DotProduct(LeaderEndPoint - FeaturePoint, w);
            // With no sideways offset, or a leader too short to jog, a single straight line is
            // drawn. With the numbers above, that means |along| <= 0.5 + 2*0.5 = 1.5.
            if (Math.Abs(side) < 1e-9 || Math.Abs(along) <= exo + 2 * jog)
                entities.Add(DimLine(start, LeaderEndPoint));
            else
            {
                // k1 sits 2*jog short of the leader end along v. The k1-k2 segment takes up the
                // whole sideways shift, and the last segment runs one jog straight along v.
                Vector2 k1 = FeaturePoint + v * (Math.Abs(along) - 2 * jog);
                Vector2 k2 = LeaderEndPoint - v * jog;
                entities.Add(DimLine(start, k1));
                entities.Add(DimLine(k1, k2));
                entities.Add(DimLine(k2, LeaderEndPoint));
            }
            string text = LengthText(Measurement, string.Empty);
            double tw, th;
            TextSize(text, out tw, out th);
            // Set before the empty-text return, so the reference point is updated even when no
            // text is drawn. Adding tw/2 puts it at the text's middle.
            TextReferencePoint = LeaderEndPoint + v * (TextGap + tw / 2);
            if (text.Length == 0) return;
            // The text grows away from the leader end along v. It is rotated 90 degrees for X
            // ordinates so it reads along the vertical leader.
            MTextAttachmentPoint ap = s > 0 ? MTextAttachmentPoint.MiddleLeft : MTextAttachmentPoint.MiddleRight;
            entities.Add(DimText(text, LeaderEndPoint + v * TextGap, x ? Math.PI / 2 : 0.0, ap));
        }

        protected override void TransformPoints(Func<Vector2, Vector2> point, Func<Vector2, Vector2> vector)
        {
            // All three are positions, so each goes through the point mapping and none through the
            // vector one.
            Origin = point(Origin);
            FeaturePoint = point(FeaturePoint);
            LeaderEndPoint = point(LeaderEndPoint);
        }

        public override object Clone()
        {
            return CopyBase(new OrdinateDimension(Origin, FeaturePoint, LeaderEndPoint, Axis, Style));
        }
    }
}
