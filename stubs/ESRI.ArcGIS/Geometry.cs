// Stand-in for the GIS engine's geometry library, which cannot be had here: only the members that
// the annotation tools call. Topology and distances are handed on to NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryDimension { esriGeometry0Dimension = 1, esriGeometry1Dimension = 2, esriGeometry2Dimension = 4 }
    public enum esriGeometryHitPartType { esriGeometryPartVertex = 1 }
    public enum esriSegmentExtension { esriNoExtension = 0 }

    public interface IGeometry
    {
        bool IsEmpty { get; }
        IEnvelope Envelope { get; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; }
        double YMin { get; }
        double Width { get; set; }
        double Height { get; set; }
        IPoint LowerLeft { get; }
        IPoint LowerRight { get; }
        IPoint UpperLeft { get; }
        IPoint UpperRight { get; }
        void Expand(double dx, double dy, bool asRatio);
        void CenterAt(IPoint p);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        /// <summary>
        /// The before and after arguments are ignored in this stub, which always appends to the
        /// last part; in ArcObjects they give the position where the point is inserted.
        /// </summary>
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        void RemovePoints(int index, int count);
        void UpdatePoint(int i, IPoint p);
    }

    public interface ICurve : IGeometry
    {
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
    }

    public interface IPolycurve : ICurve
    {
        /// <summary>
        /// This stub ignores createPart and always inserts a vertex into the existing part; in
        /// ArcObjects, createPart set to true starts a new part at the split.
        /// </summary>
        void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened,
            out int newPartIndex, out int newSegmentIndex);
    }

    public interface IPolyline : IPolycurve
    {
        double Length { get; }
    }

    public interface IPolygon : IPolycurve
    {
        void ReverseOrientation();
    }

    public interface ISegment { }

    public interface IEllipticArc : ISegment
    {
        void PutCoordsByAngle(bool isCCW, IPoint center, double fromAngle, double centralAngle, double rotationAngle,
            double semiMajor, double minorMajorRatio);
    }

    public interface ISegmentCollection
    {
        void AddSegment(ISegment inSegment, ref object before, ref object after);
    }

    public interface IArea
    {
        double Area { get; }
    }

    public interface ITopologicalOperator
    {
        IGeometry Boundary { get; }
        /// <summary>
        /// This stub ignores resultDimension and returns only the polygonal parts of the result; in
        /// ArcObjects the result has the requested dimension, such as a polyline for the
        /// one-dimensional case.
        /// </summary>
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        void ConstructUnion(IEnumGeometry geometries);
    }

    public interface IProximityOperator
    {
        double ReturnDistance(IGeometry other);
    }

    public interface IHitTest
    {
        bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
    }

    public interface IEnumGeometry
    {
        void Reset();
        IGeometry Next();
    }

    /// <summary>A point; empty while a coordinate is unset.</summary>
    public class PointClass : IPoint
    {
        public PointClass() { X = double.NaN; Y = double.NaN; }

        internal PointClass(double x, double y) { X = x; Y = y; }

        public double X { get; set; }
        public double Y { get; set; }

        public bool IsEmpty { get { return double.IsNaN(X) || double.IsNaN(Y); } }

        public IEnvelope Envelope { get { return new EnvelopeClass(X, Y, X, Y); } }
    }

    public class EnvelopeClass : IEnvelope, IHitTest
    {
        public EnvelopeClass() : this(double.NaN, double.NaN, double.NaN, double.NaN) { }

        internal EnvelopeClass(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = Math.Min(xMin, xMax); XMax = Math.Max(xMin, xMax);
            YMin = Math.Min(yMin, yMax); YMax = Math.Max(yMin, yMax);
            if (double.IsNaN(xMin) || double.IsNaN(xMax)) XMin = XMax = double.NaN;
            if (double.IsNaN(yMin) || double.IsNaN(yMax)) YMin = YMax = double.NaN;
        }

        public double XMin { get; private set; }
        public double YMin { get; private set; }
        internal double XMax { get; private set; }
        internal double YMax { get; private set; }

        public double Width { get { return XMax - XMin; } set { XMax = XMin + value; } }
        public double Height { get { return YMax - YMin; } set { YMax = YMin + value; } }

        public IPoint LowerLeft { get { return new PointClass(XMin, YMin); } }
        public IPoint LowerRight { get { return new PointClass(XMax, YMin); } }
        public IPoint UpperLeft { get { return new PointClass(XMin, YMax); } }
        public IPoint UpperRight { get { return new PointClass(XMax, YMax); } }

        public bool IsEmpty { get { return double.IsNaN(XMin) || double.IsNaN(YMin); } }

        public IEnvelope Envelope { get { return new EnvelopeClass(XMin, YMin, XMax, YMax); } }

        public void Expand(double dx, double dy, bool asRatio)
        {
            if (asRatio) { dx = Width * (dx - 1) / 2; dy = Height * (dy - 1) / 2; }
            XMin -= dx; XMax += dx; YMin -= dy; YMax += dy;
        }

        public void CenterAt(IPoint p)
        {
            double w = Width, h = Height;
            XMin = p.X - w / 2; XMax = XMin + w;
            YMin = p.Y - h / 2; YMax = YMin + h;
        }

        /// <summary>Hits the nearest corner within the radius; its index comes back as the segment index.</summary>
        public bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide)
        {
            return Polycurve.HitVertex(new[] { LowerLeft, UpperLeft, UpperRight, LowerRight }, queryPoint, searchRadius,
                hitPoint, ref hitDistance, ref hitPartIndex, ref hitSegmentIndex);
        }

        internal void Move(double dx, double dy) { XMin += dx; XMax += dx; YMin += dy; YMax += dy; }
    }

    /// <summary>Parts of points shared by polylines and polygons; a polygon's rings close implicitly.</summary>
    public abstract class Polycurve : IPointCollection, IPolycurve, IHitTest, IProximityOperator
    {
        internal readonly List<List<IPoint>> Parts = new List<List<IPoint>>();

        internal abstract bool Closed { get; }

        internal abstract Polycurve Copy();

        internal T CopyParts<T>(T target) where T : Polycurve
        {
            foreach (List<IPoint> part in Parts)
                target.Parts.Add(part.Select(p => (IPoint)new PointClass(p.X, p.Y)).ToList());
            return target;
        }

        public int PointCount { get { return Parts.Sum(p => p.Count); } }

        public bool IsEmpty { get { return PointCount == 0; } }

        public IEnvelope Envelope
        {
            get
            {
                List<IPoint> all = Parts.SelectMany(p => p).ToList();
                if (all.Count == 0) return new EnvelopeClass();
                return new EnvelopeClass(all.Min(p => p.X), all.Min(p => p.Y), all.Max(p => p.X), all.Max(p => p.Y));
            }
        }

        private void Locate(int i, out List<IPoint> part, out int index)
        {
            foreach (List<IPoint> p in Parts)
            {
                if (i < p.Count) { part = p; index = i; return; }
                i -= p.Count;
            }
            throw new ArgumentOutOfRangeException("i");
        }

        public IPoint get_Point(int i)
        {
            Locate(i, out List<IPoint> part, out int index);
            return new PointClass(part[index].X, part[index].Y);
        }

        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            if (Parts.Count == 0) Parts.Add(new List<IPoint>());
            Parts[Parts.Count - 1].Add(new PointClass(inPoint.X, inPoint.Y));
        }

        public void RemovePoints(int index, int count)
        {
            for (int k = 0; k < count; k++)
            {
                Locate(index, out List<IPoint> part, out int i);
                part.RemoveAt(i);
            }
            Parts.RemoveAll(p => p.Count == 0);
        }

        public void UpdatePoint(int i, IPoint p)
        {
            Locate(i, out List<IPoint> part, out int index);
            part[index] = new PointClass(p.X, p.Y);
        }

        internal void Move(double dx, double dy)
        {
            foreach (IPoint p in Parts.SelectMany(p => p)) { p.X += dx; p.Y += dy; }
        }

        /// <summary>Segments as (part, index of the start vertex in the part, start, end).</summary>
        private IEnumerable<Tuple<int, int, Nts.LineSegment>> Segments()
        {
            for (int part = 0; part < Parts.Count; part++)
            {
                List<IPoint> pts = Parts[part];
                int n = Closed && pts.Count > 2 ? pts.Count : pts.Count - 1;
                for (int i = 0; i < n; i++)
                {
                    IPoint a = pts[i], b = pts[(i + 1) % pts.Count];
                    yield return Tuple.Create(part, i, new Nts.LineSegment(a.X, a.Y, b.X, b.Y));
                }
            }
        }

        private Tuple<int, int, Nts.LineSegment> Nearest(IPoint p, out Nts.Coordinate onCurve)
        {
            var c = new Nts.Coordinate(p.X, p.Y);
            Tuple<int, int, Nts.LineSegment> best = Segments().OrderBy(s => s.Item3.Distance(c)).FirstOrDefault();
            onCurve = best == null ? null : best.Item3.ClosestPoint(c);
            return best;
        }

        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            Tuple<int, int, Nts.LineSegment> best = Nearest(inPoint, out Nts.Coordinate on);
            if (best == null) return;
            outPoint.X = on.X;
            outPoint.Y = on.Y;
            distanceFromCurve = on.Distance(new Nts.Coordinate(inPoint.X, inPoint.Y));
            double along = 0, total = 0;
            foreach (Tuple<int, int, Nts.LineSegment> s in Segments())
            {
                if (s.Item1 == best.Item1 && s.Item2 == best.Item2) along = total + s.Item3.P0.Distance(on);
                total += s.Item3.Length;
            }
            distanceAlongCurve = asRatio && total > 0 ? along / total : along;
            bRightSide = best.Item3.OrientationIndex(new Nts.Coordinate(inPoint.X, inPoint.Y)) < 0;
        }

        /// <summary>Inserts the point, projected onto the nearest segment, as a vertex of that segment.</summary>
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened,
            out int newPartIndex, out int newSegmentIndex)
        {
            Tuple<int, int, Nts.LineSegment> best = Nearest(splitPoint, out Nts.Coordinate on);
            splitHappened = false;
            newPartIndex = newSegmentIndex = -1;
            if (best == null) return;
            Nts.Coordinate c = projectOnto ? on : new Nts.Coordinate(splitPoint.X, splitPoint.Y);
            if (c.Equals2D(best.Item3.P0) || c.Equals2D(best.Item3.P1)) return;
            Parts[best.Item1].Insert(best.Item2 + 1, new PointClass(c.X, c.Y));
            splitHappened = true;
            newPartIndex = best.Item1;
            newSegmentIndex = best.Item2 + 1;
        }

        /// <summary>Hits the nearest vertex within the radius; its index in the whole collection comes back as the segment index.</summary>
        public bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide)
        {
            // In this stub the part index is always 0 and the segment index counts vertices across
            // all parts; ArcObjects reports the part that was hit and the vertex index within that
            // part.
            return HitVertex(Parts.SelectMany(p => p).ToList(), queryPoint, searchRadius, hitPoint,
                ref hitDistance, ref hitPartIndex, ref hitSegmentIndex);
        }

        internal static bool HitVertex(IList<IPoint> vertices, IPoint query, double radius, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex)
        {
            int best = -1;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < vertices.Count; i++)
            {
                double d = Math.Sqrt(Math.Pow(vertices[i].X - query.X, 2) + Math.Pow(vertices[i].Y - query.Y, 2));
                if (d <= radius && d < bestDistance) { best = i; bestDistance = d; }
            }
            if (best < 0) return false;
            hitPoint.X = vertices[best].X;
            hitPoint.Y = vertices[best].Y;
            hitDistance = bestDistance;
            hitPartIndex = 0;
            hitSegmentIndex = best;
            return true;
        }

        public double ReturnDistance(IGeometry other)
        {
            return NtsBridge.ToNts(this).Distance(NtsBridge.ToNts(other));
        }
    }

    public class PolylineClass : Polycurve, IPolyline
    {
        internal override bool Closed { get { return false; } }

        internal override Polycurve Copy() { return CopyParts(new PolylineClass()); }

        public double Length { get { return NtsBridge.ToNts(this).Length; } }
    }

    /// <summary>A polygon of rings; clockwise rings are outer rings, counter-clockwise ones holes.</summary>
    public class Polygon : Polycurve, IPolygon, ISegmentCollection, IArea, ITopologicalOperator
    {
        internal override bool Closed { get { return true; } }

        internal override Polycurve Copy() { return CopyParts(new PolygonClass()); }

        /// <summary>
        /// Only an EllipticArcClass can be added here, and it is stored as 72 straight steps;
        /// ArcObjects accepts any segment and keeps an arc as a true curve.
        /// </summary>
        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            if (Parts.Count == 0) Parts.Add(new List<IPoint>());
            Parts[Parts.Count - 1].AddRange(((EllipticArcClass)inSegment).Vertices());
        }

        /// <summary>Signed: clockwise rings count positive, counter-clockwise ones negative.</summary>
        public double Area
        {
            get { return Parts.Sum(r => -RingArea(r)); }
        }

        /// <summary>Shoelace area, positive for a counter-clockwise ring.</summary>
        internal static double RingArea(List<IPoint> ring)
        {
            double sum = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                IPoint a = ring[i], b = ring[(i + 1) % ring.Count];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return sum / 2;
        }

        public void ReverseOrientation()
        {
            foreach (List<IPoint> ring in Parts) ring.Reverse();
        }

        public IGeometry Boundary
        {
            get
            {
                var line = new PolylineClass();
                foreach (List<IPoint> ring in Parts)
                    line.Parts.Add(ring.Concat(ring.Take(1)).Select(p => (IPoint)new PointClass(p.X, p.Y)).ToList());
                return line;
            }
        }

        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            return NtsBridge.FromNts(NtsBridge.ToNts(this).Intersection(NtsBridge.ToNts(other)));
        }

        public void ConstructUnion(IEnumGeometry geometries)
        {
            var all = new List<Nts.Geometry>();
            geometries.Reset();
            for (IGeometry g = geometries.Next(); g != null; g = geometries.Next()) all.Add(NtsBridge.ToNts(g));
            Parts.Clear();
            Parts.AddRange(NtsBridge.FromNts(NtsBridge.Factory.BuildGeometry(all).Union()).Parts);
        }
    }

    public class PolygonClass : Polygon { }

    public class EllipticArcClass : IEllipticArc
    {
        private IPoint m_Center;
        private double m_From, m_Central, m_Rotation, m_SemiMajor, m_Ratio;
        private bool m_IsCCW;

        public void PutCoordsByAngle(bool isCCW, IPoint center, double fromAngle, double centralAngle, double rotationAngle,
            double semiMajor, double minorMajorRatio)
        {
            m_IsCCW = isCCW; m_Center = center; m_From = fromAngle; m_Central = centralAngle;
            m_Rotation = rotationAngle; m_SemiMajor = semiMajor; m_Ratio = minorMajorRatio;
        }

        /// <summary>The arc as vertices, in its direction; a full ellipse gives no repeated end point.</summary>
        internal IEnumerable<IPoint> Vertices()
        {
            const int n = 72;
            int count = Math.Abs(m_Central) >= 2 * Math.PI ? n : n + 1;
            for (int k = 0; k < count; k++)
            {
                double t = m_From + (m_IsCCW ? 1 : -1) * m_Central * k / n;
                double x = m_SemiMajor * Math.Cos(t), y = m_SemiMajor * m_Ratio * Math.Sin(t);
                yield return new PointClass(
                    m_Center.X + x * Math.Cos(m_Rotation) - y * Math.Sin(m_Rotation),
                    m_Center.Y + x * Math.Sin(m_Rotation) + y * Math.Cos(m_Rotation));
            }
        }
    }

    public class GeometryBagClass : IGeometryCollection, IEnumGeometry
    {
        private readonly List<IGeometry> m_Geometries = new List<IGeometry>();
        private int m_Next;

        public int GeometryCount { get { return m_Geometries.Count; } }

        /// <summary>
        /// The before and after arguments are ignored here and the geometry is always appended;
        /// ArcObjects uses them to place it in the bag.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { m_Geometries.Add(inGeometry); }

        public void Reset() { m_Next = 0; }

        public IGeometry Next() { return m_Next < m_Geometries.Count ? m_Geometries[m_Next++] : null; }
    }

    /// <summary>Converts geometries to and from NetTopologySuite, which does the topology and distances.</summary>
    internal static class NtsBridge
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        private static Nts.Coordinate[] Coords(IEnumerable<IPoint> points)
        {
            return points.Select(p => new Nts.Coordinate(p.X, p.Y)).ToArray();
        }

        internal static Nts.Geometry ToNts(IGeometry g)
        {
            if (g is IPoint p)
                return p.IsEmpty ? (Nts.Geometry)Factory.CreatePoint() : Factory.CreatePoint(new Nts.Coordinate(p.X, p.Y));
            if (g is EnvelopeClass e)
                return e.IsEmpty ? (Nts.Geometry)Factory.CreatePolygon() : Factory.ToGeometry(new Nts.Envelope(e.XMin, e.XMax, e.YMin, e.YMax));
            if (g is PolylineClass line)
                return Factory.BuildGeometry(line.Parts.Select(part => part.Count == 1
                    ? (Nts.Geometry)Factory.CreatePoint(Coords(part)[0]) : Factory.CreateLineString(Coords(part))));
            var polygon = (Polygon)g;
            var rings = polygon.Parts.Where(r => r.Count > 2)
                .Select(r => Factory.CreateLinearRing(Coords(r.Concat(r.Take(1))))).ToList();
            var shells = rings.Where(r => !r.IsCCW).Select(r => new List<Nts.LinearRing> { r }).ToList();
            foreach (Nts.LinearRing hole in rings.Where(r => r.IsCCW))
            {
                List<Nts.LinearRing> shell = shells.FirstOrDefault(s => Factory.CreatePolygon(s[0]).Contains(hole));
                if (shell != null) shell.Add(hole); else shells.Add(new List<Nts.LinearRing> { hole });
            }
            return Factory.BuildGeometry(shells.Select(s => Factory.CreatePolygon(s[0], s.Skip(1).ToArray())));
        }

        /// <summary>The polygonal parts of a result, outer rings clockwise and holes counter-clockwise.</summary>
        internal static Polygon FromNts(Nts.Geometry g)
        {
            var result = new PolygonClass();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                if (!(g.GetGeometryN(i) is Nts.Polygon p) || p.IsEmpty) continue;
                AddRing(result, p.Shell, false);
                foreach (Nts.LinearRing hole in p.Holes) AddRing(result, hole, true);
            }
            return result;
        }

        private static void AddRing(Polygon target, Nts.LinearRing ring, bool ccw)
        {
            List<IPoint> points = ring.Coordinates.Take(ring.NumPoints - 1).Select(c => (IPoint)new PointClass(c.X, c.Y)).ToList();
            if (ring.IsCCW != ccw) points.Reverse();
            target.Parts.Add(points);
        }
    }
}
