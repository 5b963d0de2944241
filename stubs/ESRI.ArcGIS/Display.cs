// Stand-in for the GIS engine's display library, which cannot be had here: colours, symbols, the
// screen display of a map control, the feedbacks that the tools draw with and the rubber bands.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public interface IColor
    {
        /// <summary>The colour packed as a Win32 COLORREF: red in the low byte, then green, then blue.</summary>
        int RGB { get; set; }
    }

    public class RgbColorClass : IColor
    {
        public int RGB { get; set; }
    }

    public interface ISymbol { }

    public interface IMarkerSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
    }

    public interface ILineSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }

    public interface IFillSymbol : ISymbol
    {
        IColor Color { get; set; }
        ILineSymbol Outline { get; set; }
    }

    public interface ITextSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
    }

    public interface ISimpleTextSymbol : ITextSymbol
    {
        ITextPath TextPath { get; set; }
    }

    public interface ITextPath
    {
        IGeometry Geometry { get; set; }
    }

    public class SimpleTextPathClass : ITextPath
    {
        public IGeometry Geometry { get; set; }
    }

    /// <summary>What every symbol has: a colour and a size; copies are deep.</summary>
    public abstract class Symbol : ISymbol
    {
        public IColor Color { get; set; }

        internal double m_Size;

        protected Symbol(int rgb, double size)
        {
            Color = new RgbColorClass { RGB = rgb };
            m_Size = size;
        }

        internal virtual Symbol Copy()
        {
            var copy = (Symbol)MemberwiseClone();
            copy.Color = new RgbColorClass { RGB = Color.RGB };
            return copy;
        }

        internal static T CopyOf<T>(T symbol) where T : class
        {
            return symbol == null ? null : (T)(object)((Symbol)(object)symbol).Copy();
        }
    }

    public class SimpleMarkerSymbolClass : Symbol, IMarkerSymbol
    {
        public SimpleMarkerSymbolClass() : base(0, 8) { }

        public double Size { get { return m_Size; } set { m_Size = value; } }
    }

    public class SimpleLineSymbolClass : Symbol, ILineSymbol
    {
        public SimpleLineSymbolClass() : base(0, 1) { }

        public double Width { get { return m_Size; } set { m_Size = value; } }
    }

    public class SimpleFillSymbolClass : Symbol, IFillSymbol
    {
        private ILineSymbol m_Outline = new SimpleLineSymbolClass();

        public SimpleFillSymbolClass() : base(0xC0C0C0, 0) { }

        /// <summary>A copy: an edited outline reaches the symbol only when it is set back.</summary>
        public ILineSymbol Outline { get { return CopyOf(m_Outline); } set { m_Outline = CopyOf(value); } }

        internal override Symbol Copy()
        {
            var copy = (SimpleFillSymbolClass)base.Copy();
            copy.m_Outline = CopyOf(m_Outline);
            return copy;
        }
    }

    public class TextSymbolClass : Symbol, ISimpleTextSymbol
    {
        public TextSymbolClass() : base(0, 10) { }

        public double Size { get { return m_Size; } set { m_Size = value; } }

        public ITextPath TextPath { get; set; }
    }

    public interface IDisplayTransformation
    {
        IPoint ToMapPoint(int x, int y);
    }

    public interface IScreenDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
    }

    /// <summary>
    /// The display of one map control: maps its client pixels onto the view's extent, y upward, and
    /// keeps where the control last saw a button go down, for the rubber bands.
    /// </summary>
    public class ScreenDisplayClass : IScreenDisplay, IDisplayTransformation
    {
        internal Control Control;
        internal Func<EnvelopeClass> Bounds;
        internal System.Drawing.Point PressPoint;
        internal bool Tracking;

        public IDisplayTransformation DisplayTransformation { get { return this; } }

        public IPoint ToMapPoint(int x, int y)
        {
            EnvelopeClass e = Bounds();
            System.Drawing.Size size = Control.ClientSize;
            return new PointClass
            {
                X = e.XMin + x * e.Width / Math.Max(size.Width, 1),
                Y = e.YMax - y * e.Height / Math.Max(size.Height, 1)
            };
        }

        internal System.Drawing.PointF FromMapPoint(IPoint p)
        {
            EnvelopeClass e = Bounds();
            System.Drawing.Size size = Control.ClientSize;
            return new System.Drawing.PointF((float)((p.X - e.XMin) * size.Width / e.Width),
                (float)((e.YMax - p.Y) * size.Height / e.Height));
        }
    }

    public interface IDisplayFeedback
    {
        IScreenDisplay Display { get; set; }
        void MoveTo(IPoint point);
    }

    public interface INewLineFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        void AddPoint(IPoint point);
        IPolyline Stop();
    }

    public interface INewBezierCurveFeedback : INewLineFeedback { }

    public interface INewEnvelopeFeedback : IDisplayFeedback
    {
        void Start(IPoint point);
        IEnvelope Stop();
    }

    public interface IMovePointFeedback : IDisplayFeedback
    {
        void Start(IPoint point, IPoint startPoint);
        IPoint Stop();
    }

    public interface IMoveLineFeedback : IDisplayFeedback
    {
        void Start(IPolyline polyline, IPoint startPoint);
        IPolyline Stop();
    }

    public interface IMoveEnvelopeFeedback : IDisplayFeedback
    {
        void Start(IEnvelope envelope, IPoint startPoint);
        IEnvelope Stop();
    }

    public interface IMovePolygonFeedback : IDisplayFeedback
    {
        void Start(IPolygon polygon, IPoint startPoint);
        IPolygon Stop();
    }

    public interface ILineMovePointFeedback : IDisplayFeedback
    {
        void Start(IPolyline polyline, int pointIndex, IPoint startPoint);
        IPolyline Stop();
    }

    public interface IPolygonMovePointFeedback : IDisplayFeedback
    {
        void Start(IPolygon polygon, int pointIndex, IPoint startPoint);
        IPolygon Stop();
    }

    public interface IResizeEnvelopeFeedback : IDisplayFeedback
    {
        void Start(IEnvelope envelope, IPoint startPoint);
        IEnvelope Stop();
    }

    /// <summary>What every feedback keeps: its display, the start point and the last MoveTo.</summary>
    public abstract class Feedback : IDisplayFeedback
    {
        protected IPoint m_Start, m_Last;

        public IScreenDisplay Display { get; set; }

        public void MoveTo(IPoint point) { m_Last = point; }

        protected void Begin(IPoint startPoint) { m_Start = startPoint; m_Last = null; }

        protected double Dx { get { return m_Last == null ? 0 : m_Last.X - m_Start.X; } }
        protected double Dy { get { return m_Last == null ? 0 : m_Last.Y - m_Start.Y; } }

        /// <summary>A copy of a point, envelope, polyline or polygon moved by the drag.</summary>
        protected IGeometry Moved(IGeometry geometry)
        {
            if (geometry is IPoint p) return new PointClass { X = p.X + Dx, Y = p.Y + Dy };
            if (geometry is EnvelopeClass e)
            {
                var box = (EnvelopeClass)e.Envelope;
                box.Move(Dx, Dy);
                return box;
            }
            Polycurve copy = ((Polycurve)geometry).Copy();
            copy.Move(Dx, Dy);
            return copy;
        }
    }

    /// <summary>A new line through the start and the added points; the Bézier feedback gives the same.</summary>
    public class NewLineFeedbackClass : Feedback, INewLineFeedback
    {
        private readonly List<IPoint> m_Points = new List<IPoint>();

        public void Start(IPoint point) { m_Points.Clear(); m_Points.Add(point); }

        public void AddPoint(IPoint point) { m_Points.Add(point); }

        public IPolyline Stop()
        {
            var line = new PolylineClass();
            object missing = Type.Missing;
            if (m_Points.Count >= 2)
                foreach (IPoint p in m_Points) line.AddPoint(p, ref missing, ref missing);
            return line;
        }
    }

    public class NewBezierCurveFeedbackClass : NewLineFeedbackClass, INewBezierCurveFeedback { }

    public class NewEnvelopeFeedbackClass : Feedback, INewEnvelopeFeedback
    {
        public void Start(IPoint point) { Begin(point); }

        public IEnvelope Stop()
        {
            return m_Last == null ? new EnvelopeClass() : new EnvelopeClass(m_Start.X, m_Start.Y, m_Last.X, m_Last.Y);
        }
    }

    /// <summary>Moves a whole geometry: Stop gives a copy moved by the last MoveTo less the start.</summary>
    public abstract class MoveFeedback<T> : Feedback where T : class, IGeometry
    {
        private T m_Geometry;

        public void Start(T geometry, IPoint startPoint) { m_Geometry = geometry; Begin(startPoint); }

        public T Stop() { return (T)Moved(m_Geometry); }
    }

    public class MovePointFeedbackClass : MoveFeedback<IPoint>, IMovePointFeedback { }

    public class MoveLineFeedbackClass : MoveFeedback<IPolyline>, IMoveLineFeedback { }

    public class MoveEnvelopeFeedbackClass : MoveFeedback<IEnvelope>, IMoveEnvelopeFeedback { }

    public class MovePolygonFeedbackClass : MoveFeedback<IPolygon>, IMovePolygonFeedback { }

    /// <summary>Moves one vertex: Stop gives a copy with that vertex at the last MoveTo.</summary>
    public abstract class MovePointOfFeedback<T> : Feedback where T : class, IGeometry
    {
        private T m_Geometry;
        private int m_Index;

        public void Start(T geometry, int pointIndex, IPoint startPoint)
        {
            m_Geometry = geometry; m_Index = pointIndex; Begin(startPoint);
        }

        public T Stop()
        {
            Polycurve copy = ((Polycurve)(IGeometry)m_Geometry).Copy();
            if (m_Last != null) copy.UpdatePoint(m_Index, m_Last);
            return (T)(IGeometry)copy;
        }
    }

    public class LineMovePointFeedbackClass : MovePointOfFeedback<IPolyline>, ILineMovePointFeedback { }

    public class PolygonMovePointFeedbackClass : MovePointOfFeedback<IPolygon>, IPolygonMovePointFeedback { }

    /// <summary>Moves the corner nearest the start point to the last MoveTo.</summary>
    public class ResizeEnvelopeFeedbackClass : Feedback, IResizeEnvelopeFeedback
    {
        private IEnvelope m_Envelope;

        public void Start(IEnvelope envelope, IPoint startPoint) { m_Envelope = envelope; Begin(startPoint); }

        public IEnvelope Stop()
        {
            IEnvelope e = m_Envelope;
            if (m_Last == null) return e.Envelope;
            double x0 = e.XMin, y0 = e.YMin, x1 = e.XMin + e.Width, y1 = e.YMin + e.Height;
            // The nearest of eight handles, the corners and the middles of the edges (i, j: 0 min, 1 middle, 2 max).
            double[] xs = { x0, (x0 + x1) / 2, x1 }, ys = { y0, (y0 + y1) / 2, y1 };
            int hx = 0, hy = 0;
            double best = double.MaxValue;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    double d = Math.Pow(m_Start.X - xs[i], 2) + Math.Pow(m_Start.Y - ys[j], 2);
                    if ((i != 1 || j != 1) && d < best) { best = d; hx = i; hy = j; }
                }
            if (hx != 1) xs[hx] = m_Last.X;
            if (hy != 1) ys[hy] = m_Last.Y;
            return new EnvelopeClass(xs[0], ys[0], xs[2], ys[2]);
        }
    }

    public interface IRubberBand
    {
        IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol);
        bool TrackExisting(IScreenDisplay screenDisplay, ISymbol symbol, IGeometry geometry);
    }

    /// <summary>
    /// Tracks a drag from where the map control saw the left button go down: pumps window messages
    /// while the button stays down (the control passes no mouse event to the tool meanwhile) and
    /// ends at the pointer's position.
    /// </summary>
    public abstract class RubberBand : IRubberBand
    {
        public IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol)
        {
            var display = (ScreenDisplayClass)screenDisplay;
            display.Tracking = true;
            try
            {
                while ((Control.MouseButtons & MouseButtons.Left) != 0)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                display.Tracking = false;
            }
            System.Drawing.Point start = display.PressPoint;
            System.Drawing.Point end = display.Control.PointToClient(Control.MousePosition);
            bool click = Math.Abs(end.X - start.X) <= 2 && Math.Abs(end.Y - start.Y) <= 2;
            return Result(display.ToMapPoint(start.X, start.Y), display.ToMapPoint(end.X, end.Y), click);
        }

        protected abstract IGeometry Result(IPoint start, IPoint end, bool click);

        /// <summary>Draws nothing and returns at once.</summary>
        public bool TrackExisting(IScreenDisplay screenDisplay, ISymbol symbol, IGeometry geometry) { return false; }
    }

    /// <summary>The dragged box; a click without a drag gives an empty envelope.</summary>
    public class RubberEnvelopeClass : RubberBand
    {
        protected override IGeometry Result(IPoint start, IPoint end, bool click)
        {
            return click ? new EnvelopeClass() : new EnvelopeClass(start.X, start.Y, end.X, end.Y);
        }
    }

    /// <summary>The dragged line, from start to end.</summary>
    public class RubberLineClass : RubberBand
    {
        protected override IGeometry Result(IPoint start, IPoint end, bool click)
        {
            var line = new PolylineClass();
            object missing = Type.Missing;
            line.AddPoint(start, ref missing, ref missing);
            line.AddPoint(end, ref missing, ref missing);
            return line;
        }
    }
}
