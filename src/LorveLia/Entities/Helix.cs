using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// Helix (DXF HELIX): axis base point (10), start point (11), axis vector (12), radius (40),
    /// turns (41), turn height (42), handedness (290, true = right handed) and constraint (280).
    /// The start point lies on the base circle; the helix climbs along the axis vector.
    /// </summary>
    public partial class Helix : EntityObject
    {
        private Vector3 axisVector = Vector3.UnitZ;

        public Helix() : this(Vector3.Zero, new Vector3(1, 0, 0), 1.0, 1.0, 1.0) { }

        public Helix(Vector3 axisBasePoint, Vector3 startPoint, double radius, double turns, double turnHeight)
            : base(EntityType.Helix, "HELIX")
        {
            AxixBasePoint = axisBasePoint;
            StartPoint = startPoint;
            Radius = radius;
            Turns = turns;
            TurnHeight = turnHeight;
            HandedNess = true;
            Constraint = 0;
            MajorReleaseNumber = 29;
            MaintenanceReleaseNumber = 63;
        }

        public Vector3 AxixBasePoint { get; set; }

        /// <summary>Direction of the axis (kept normalized; a zero vector is ignored).</summary>
        public Vector3 AxixVector
        {
            get { return axisVector; }
            set { if (value.Modulus() > 1e-12) { value.Normalize(); axisVector = value; } }
        }

        public Vector3 StartPoint { get; set; }

        /// <summary>Top radius (DXF code 40); the base radius is the distance of StartPoint from the axis.</summary>
        public double Radius { get; set; }

        public double Turns { get; set; }

        public double TurnHeight { get; set; }

        /// <summary>True for a right handed (counterclockwise about the axis) helix.</summary>
        public bool HandedNess { get; set; }

        /// <summary>0 constrains the turn height, 1 the turns, 2 the height (DXF code 280).</summary>
        public short Constraint { get; set; }

        public int MajorReleaseNumber { get; set; }
        public int MaintenanceReleaseNumber { get; set; }

        /// <summary>Distance of the start point from the axis.</summary>
        public double BaseRadius
        {
            get
            {
                Vector3 d = StartPoint - AxixBasePoint;
                Vector3 along = axisVector * Vector3.DotProduct(d, axisVector);
                return (d - along).Modulus();
            }
        }

        public double Height { get { return Turns * TurnHeight; } }

        /// <summary>Points along the helix, precision points per turn (the radius changes linearly from the base to the top radius).</summary>
        public List<Vector3> PolygonalVertexes(int precision)
        {
            List<Vector3> pts = new List<Vector3>();
            if (precision < 3) precision = 3;
            Vector3 d = StartPoint - AxixBasePoint;
            Vector3 xAxis = d - axisVector * Vector3.DotProduct(d, axisVector);
            double r0 = xAxis.Modulus();
            if (r0 < 1e-12)
            {
                xAxis = MathHelper.ArbitraryAxis(axisVector) * Vector3.UnitX;
                r0 = 0.0;
            }
            xAxis.Normalize();
            Vector3 yAxis = Vector3.CrossProduct(axisVector, xAxis);
            if (!HandedNess) yAxis = -yAxis;
            int count = Math.Max(1, (int)Math.Ceiling(Math.Abs(Turns) * precision));
            for (int i = 0; i <= count; i++)
            {
                double f = (double)i / count;
                double angle = f * Turns * MathHelper.TwoPI;
                double r = r0 + (Radius - r0) * f;
                pts.Add(AxixBasePoint + axisVector * (f * Height) + xAxis * (r * Math.Cos(angle)) + yAxis * (r * Math.Sin(angle)));
            }
            return pts;
        }

        /// <summary>Length of the helix curve.</summary>
        public double Lenght
        {
            get
            {
                double r0 = BaseRadius;
                if (MathHelper.IsEqual(r0, Radius))
                {
                    double c = MathHelper.TwoPI * Radius;
                    return Math.Abs(Turns) * Math.Sqrt(c * c + TurnHeight * TurnHeight);
                }
                // conical helix: sum of a fine polygon
                List<Vector3> pts = PolygonalVertexes(360);
                double len = 0.0;
                for (int i = 1; i < pts.Count; i++) len += Vector3.Distance(pts[i - 1], pts[i]);
                return len;
            }
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            Vector3 radial = StartPoint - AxixBasePoint - axisVector * Vector3.DotProduct(StartPoint - AxixBasePoint, axisVector);
            double radialScale = radial.Modulus() > 1e-12 ? GeobHelpers.ScaleAlong(transformation, radial)
                : GeobHelpers.ScaleAlong(transformation, MathHelper.ArbitraryAxis(axisVector) * Vector3.UnitX);
            double axialScale = GeobHelpers.ScaleAlong(transformation, axisVector);
            bool mirrored = transformation.Determinant() < 0;
            AxixBasePoint = transformation * AxixBasePoint + translation;
            StartPoint = transformation * StartPoint + translation;
            AxixVector = transformation * axisVector;
            Radius *= radialScale;
            TurnHeight *= axialScale;
            if (mirrored) HandedNess = !HandedNess;
            Normal = GeobHelpers.TransformDirection(transformation, Normal);
        }

        public override object Clone()
        {
            Helix entity = new Helix(AxixBasePoint, StartPoint, Radius, Turns, TurnHeight)
            {
                axisVector = axisVector,
                HandedNess = HandedNess,
                Constraint = Constraint,
                MajorReleaseNumber = MajorReleaseNumber,
                MaintenanceReleaseNumber = MaintenanceReleaseNumber
            };
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
