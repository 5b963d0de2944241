// Stand-in for the GIS engine's mapping library, which cannot be had here: the graphic elements and
// the map that holds them, which is also its own active view, graphics container and selection.
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase
    {
        esriViewGeography = 2,
        esriViewGraphics = 8,
        esriViewGraphicSelection = 16,
        esriViewForeground = 64
    }

    public interface IElement
    {
        IGeometry Geometry { get; set; }
    }

    public interface IMarkerElement
    {
        IMarkerSymbol Symbol { get; set; }
    }

    public interface ILineElement
    {
        ILineSymbol Symbol { get; set; }
    }

    public interface IFillShapeElement
    {
        IFillSymbol Symbol { get; set; }
    }

    public interface ITextElement
    {
        string Text { get; set; }
        ITextSymbol Symbol { get; set; }
    }

    public interface IRectangleElement { }

    public interface IGroupElement
    {
        void AddElement(IElement element);
        IEnumElement Elements { get; }
    }

    public interface IEnumElement
    {
        void Reset();
        IElement Next();
    }

    /// <summary>An element with a symbol of type T; the symbol is copied on the way in and out.</summary>
    public abstract class Element<T> : IElement where T : class
    {
        private T m_Symbol;

        protected Element(T symbol) { m_Symbol = symbol; }

        public virtual IGeometry Geometry { get; set; }

        public T Symbol { get { return Display.Symbol.CopyOf(m_Symbol); } set { m_Symbol = Display.Symbol.CopyOf(value); } }
    }

    public class MarkerElementClass : Element<IMarkerSymbol>, IMarkerElement
    {
        public MarkerElementClass() : base(new SimpleMarkerSymbolClass()) { }
    }

    public class LineElementClass : Element<ILineSymbol>, ILineElement
    {
        public LineElementClass() : base(new SimpleLineSymbolClass()) { }
    }

    public class PolygonElement : Element<IFillSymbol>, IFillShapeElement
    {
        public PolygonElement() : base(new SimpleFillSymbolClass()) { }
    }

    public class PolygonElementClass : PolygonElement { }

    /// <summary>Keeps an envelope given to it as a clockwise polygon.</summary>
    public class RectangleElementClass : Element<IFillSymbol>, IFillShapeElement, IRectangleElement
    {
        public RectangleElementClass() : base(new SimpleFillSymbolClass()) { }

        public override IGeometry Geometry
        {
            get { return base.Geometry; }
            set { base.Geometry = value is IEnvelope e ? Box(e) : value; }
        }

        internal static IPolygon Box(IEnvelope e)
        {
            var box = new PolygonClass();
            object missing = System.Type.Missing;
            foreach (IPoint p in new[] { e.LowerLeft, e.UpperLeft, e.UpperRight, e.LowerRight })
                box.AddPoint(p, ref missing, ref missing);
            return box;
        }
    }

    public class TextElementClass : Element<ITextSymbol>, ITextElement
    {
        public TextElementClass() : base(new TextSymbolClass()) { }

        public string Text { get; set; }
    }

    /// <summary>A group of elements; its geometry is the box round its members.</summary>
    public class GroupElement : IElement, IGroupElement
    {
        private readonly List<IElement> m_Elements = new List<IElement>();

        public void AddElement(IElement element) { m_Elements.Add(element); }

        public IEnumElement Elements { get { return new SimpleElementSelectionClass(m_Elements); } }

        public IGeometry Geometry
        {
            get
            {
                List<IEnvelope> boxes = m_Elements.Select(e => e.Geometry.Envelope).ToList();
                if (boxes.Count == 0) return new PolygonClass();
                return RectangleElementClass.Box(new EnvelopeClass(boxes.Min(b => b.XMin), boxes.Min(b => b.YMin),
                    boxes.Max(b => b.XMin + b.Width), boxes.Max(b => b.YMin + b.Height)));
            }
            set { }
        }
    }

    public class SimpleElementSelectionClass : IEnumElement
    {
        internal readonly List<IElement> Items;
        private int m_Next;

        public SimpleElementSelectionClass() : this(new IElement[0]) { }

        internal SimpleElementSelectionClass(IEnumerable<IElement> items) { Items = items.ToList(); }

        public void Reset() { m_Next = 0; }

        public IElement Next() { return m_Next < Items.Count ? Items[m_Next++] : null; }
    }

    public interface IMap { }

    public interface IGraphicsContainer
    {
        void AddElement(IElement element, int zorder);
        void DeleteElement(IElement element);
        void UpdateElement(IElement element);
        IEnumElement LocateElements(IPoint point, double tolerance);
        IEnumElement LocateElementsByEnvelope(IEnvelope envelope);
        void BringToFront(IEnumElement elements);
        void BringForward(IEnumElement elements);
        void SendBackward(IEnumElement elements);
        void SendToBack(IEnumElement elements);
    }

    public interface IGraphicsContainerSelect
    {
        IEnumElement SelectedElements { get; }
        void SelectElement(IElement element);
        void UnselectElement(IElement element);
        void UnselectAllElements();
    }

    public interface IActiveView
    {
        IScreenDisplay ScreenDisplay { get; }
        IMap FocusMap { get; }
        IGraphicsContainer GraphicsContainer { get; }
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; }
        void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
        void Refresh();
    }

    /// <summary>
    /// The map: its elements in drawing order (the last drawn on top), the selected ones, and the
    /// view's extent, which its screen display maps onto the map control.
    /// </summary>
    public class MapClass : IMap, IActiveView, IGraphicsContainer, IGraphicsContainerSelect
    {
        internal readonly List<IElement> Elements = new List<IElement>();
        internal readonly List<IElement> Selected = new List<IElement>();
        internal readonly ScreenDisplayClass Display = new ScreenDisplayClass();
        private EnvelopeClass m_Extent = new EnvelopeClass(0, 0, 1, 1), m_FullExtent;

        public MapClass() { Display.Bounds = () => m_Extent; }

        /// <summary>One map unit per pixel from (0,0), until the extent is set.</summary>
        internal void SetDeviceSize(int width, int height)
        {
            if (m_FullExtent != null) return;
            m_Extent = new EnvelopeClass(0, 0, width, height);
        }

        public IScreenDisplay ScreenDisplay { get { return Display; } }
        public IMap FocusMap { get { return this; } }
        public IGraphicsContainer GraphicsContainer { get { return this; } }

        public IEnvelope Extent
        {
            get { return m_Extent.Envelope; }
            set
            {
                // The full extent here is just the extent before the first set, kept from then on;
                // the engine computes the full extent from the map's contents instead.
                if (m_FullExtent == null) m_FullExtent = (EnvelopeClass)m_Extent.Envelope;
                m_Extent = (EnvelopeClass)value.Envelope;
                Refresh();
            }
        }

        /// <summary>The extent the map started with.</summary>
        public IEnvelope FullExtent { get { return (m_FullExtent ?? m_Extent).Envelope; } }

        /// <summary>
        /// Phase, data and envelope are ignored: the whole control is invalidated, whereas the
        /// engine redraws only the given phase within the given area.
        /// </summary>
        public void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { Refresh(); }

        public void Refresh()
        {
            if (Display.Control != null) Display.Control.Invalidate();
        }

        /// <summary>Adds on top; the z-order argument is ignored and an element already held is not added twice.</summary>
        public void AddElement(IElement element, int zorder)
        {
            if (!Elements.Contains(element)) Elements.Add(element);
        }

        public void DeleteElement(IElement element)
        {
            Elements.Remove(element);
            Selected.Remove(element);
        }

        /// <summary>
        /// Only a redraw; no state of the element is read or stored.
        /// </summary>
        public void UpdateElement(IElement element) { Refresh(); }

        /// <summary>Elements within the tolerance of the point, topmost first; null when none is.</summary>
        public IEnumElement LocateElements(IPoint point, double tolerance)
        {
            NetTopologySuite.Geometries.Geometry p = NtsBridge.ToNts(point);
            return Found(g => g.Distance(p) <= tolerance);
        }

        /// <summary>Elements lying in the box, topmost first; null when none does.</summary>
        public IEnumElement LocateElementsByEnvelope(IEnvelope envelope)
        {
            NetTopologySuite.Geometries.Geometry box = NtsBridge.ToNts(envelope);
            return Found(g => box.Covers(g));
        }

        private IEnumElement Found(System.Func<NetTopologySuite.Geometries.Geometry, bool> test)
        {
            var found = Enumerable.Reverse(Elements).Where(e => Drawable(e.Geometry) && test(NtsBridge.ToNts(e.Geometry))).ToList();
            return found.Count == 0 ? null : new SimpleElementSelectionClass(found);
        }

        /// <summary>True for a geometry with points, all of them finite.</summary>
        internal static bool Drawable(IGeometry g)
        {
            if (g == null || g.IsEmpty) return false;
            IEnvelope e = g.Envelope;
            return !double.IsNaN(e.Width + e.Height) && !double.IsInfinity(e.Width + e.Height + e.XMin + e.YMin);
        }

        private static List<IElement> Listed(IEnumElement elements)
        {
            // Only enumerations made by this stub work here; any other IEnumElement implementation
            // fails the cast, which the engine does not require.
            return ((SimpleElementSelectionClass)elements).Items;
        }

        /// <summary>Takes the enumerated elements out and puts them back, in their order, at a place computed from their old places.</summary>
        private void Reorder(IEnumElement elements, System.Func<int, int> place)
        {
            if (elements == null) return;
            var moved = Elements.Where(e => Listed(elements).Contains(e)).ToList();
            List<int> places = moved.Select(e => place(Elements.IndexOf(e))).ToList();
            for (int i = 0; i < moved.Count; i++)
            {
                Elements.Remove(moved[i]);
                Elements.Insert(System.Math.Max(0, System.Math.Min(Elements.Count, places[i])), moved[i]);
            }
            Refresh();
        }

        public void BringToFront(IEnumElement elements) { Reorder(elements, i => Elements.Count); }

        public void BringForward(IEnumElement elements) { Reorder(elements, i => i + 1); }

        public void SendBackward(IEnumElement elements) { Reorder(elements, i => i - 1); }

        public void SendToBack(IEnumElement elements)
        {
            int n = 0;
            Reorder(elements, i => n++);
        }

        /// <summary>A snapshot, so that the caller may delete while it walks it.</summary>
        public IEnumElement SelectedElements { get { return new SimpleElementSelectionClass(Selected); } }

        public void SelectElement(IElement element)
        {
            if (!Selected.Contains(element)) Selected.Add(element);
            Refresh();
        }

        public void UnselectElement(IElement element) { Selected.Remove(element); Refresh(); }

        public void UnselectAllElements() { Selected.Clear(); Refresh(); }
    }
}
