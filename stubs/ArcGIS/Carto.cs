// Stand-in for ArcGIS Engine's map, layers, map controls and graphic tracker (ESRI.ArcGIS.Carto,
// ESRI.ArcGIS.Controls, ESRI.ArcGIS.EngineCore). A plain stand-in: the controls draw nothing; the map
// keeps its layers in order (index 0 on top) and the tracker keeps each graphic, so that a caller's
// result can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GISClient;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; set; }
    }

    public interface IRasterLayer
    {
        void CreateFromFilePath(string path);
    }

    /// <summary>
    /// A raster layer; loading a file that does not exist throws, as the engine does.
    /// </summary>
    public class RasterLayer : IRasterLayer, ILayer
    {
        public string Name { get; set; }
        public string FilePath { get; private set; }

        public void CreateFromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new COMException("The raster file does not exist: " + path);
            FilePath = path;
            Name = Path.GetFileName(path.Replace('\\', '/'));
        }
    }

    public class RasterLayerClass : RasterLayer
    {
    }

    public class FeatureLayerClass : ILayer
    {
        public string Name { get; set; }
    }

    public interface IMapServer
    {
        string DefaultMapName { get; }
    }

    public interface IMapServerLayer
    {
        void ServerConnect(IAGSServerObjectName serverObjectName, string mapName);
    }

    public class MapServerLayer : IMapServerLayer, ILayer
    {
        public string Name { get; set; }
        public string MapName { get; private set; }

        public void ServerConnect(IAGSServerObjectName serverObjectName, string mapName)
        {
            Name = serverObjectName.Name;
            MapName = mapName;
        }
    }

    public class MapServerLayerClass : MapServerLayer
    {
    }

    public interface IMap
    {
        int LayerCount { get; }
        ILayer get_Layer(int index);
    }

    public interface IBasicMap
    {
    }

    public interface IActiveView
    {
    }

    public interface IGraphicsContainer
    {
    }

    public interface IElement
    {
        IGeometry Geometry { get; set; }
    }

    public interface ILineElement
    {
    }

    public class LineElementClass : ILineElement, IElement
    {
        public IGeometry Geometry { get; set; }
    }

    public class MapClass : IMap, IBasicMap, IActiveView
    {
        internal readonly List<ILayer> Layers = new List<ILayer>();

        public int LayerCount { get { return Layers.Count; } }

        public ILayer get_Layer(int index) { return Layers[index]; }
    }
}

namespace ESRI.ArcGIS.Controls
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.GlobeCore;

    public interface IMapControl3
    {
    }

    public class AxMapControl : System.Windows.Forms.Control
    {
        private readonly MapClass map = new MapClass();

        public IMap Map { get { return map; } }
        public int LayerCount { get { return map.LayerCount; } }

        public ILayer get_Layer(int index) { return map.get_Layer(index); }

        public void AddLayer(ILayer layer, int toIndex = 0) { map.Layers.Insert(toIndex, layer); }

        public void AddShapeFile(string path, string fileName)
        {
            if (!File.Exists(Path.Combine(path, fileName)))
                throw new COMException("The shape file does not exist: " + fileName);
            map.Layers.Insert(0, new FeatureLayerClass { Name = Path.GetFileNameWithoutExtension(fileName) });
        }

        public void DeleteLayer(int index) { map.Layers.RemoveAt(index); }

        public void ClearLayers() { map.Layers.Clear(); }
    }

    public class AxGlobeControl : System.Windows.Forms.Control
    {
        private readonly GlobeDisplayClass globeDisplay = new GlobeDisplayClass();

        public IGlobeDisplay GlobeDisplay { get { return globeDisplay; } }
    }
}

namespace ESRI.ArcGIS.EngineCore
{
    public enum esriGTScale
    {
        esriGTScaleAuto = 0,
        esriGTScaleFixed = 1,
    }

    public interface IGraphicTrackerSymbol
    {
    }

    public interface IGraphicTracker
    {
        bool SuspendUpdate { get; set; }
        int Count { get; }
        void Initialize(object mapOrGlobe);
        IGraphicTrackerSymbol CreateSymbol(ISymbol symbol2D, ISymbol symbol3D);
        int Add(IGeometry geometry, IGraphicTrackerSymbol symbol);
        void MoveTo(int id, double x, double y, double z);
        void SetScaleMode(int id, esriGTScale scaleMode);
        void SetVisible(int id, bool visible);
        void Highlight(int id, bool highlight);
        void SetSymbol(int id, IGraphicTrackerSymbol symbol);
        void ReplaceGeometry(int id, IGeometry geometry);
        void Remove(int id);
        void RemoveAll();
        IGeometry GetGeometry(int id);
        IGraphicTrackerSymbol GetSymbol(int id);
        bool GetVisible(int id);
        bool GetHighlight(int id);
    }

    public class GraphicTrackerSymbol : IGraphicTrackerSymbol
    {
        public ISymbol Symbol2D { get; set; }
        public ISymbol Symbol3D { get; set; }
    }

    /// <summary>
    /// Keeps each graphic's geometry, symbol, visibility and highlight under the id that Add returns.
    /// </summary>
    public class GraphicTrackerClass : IGraphicTracker
    {
        private class Graphic
        {
            public IGeometry Geometry;
            public IGraphicTrackerSymbol Symbol;
            public bool Visible = true;
            public bool Highlight;
        }

        private readonly Dictionary<int, Graphic> graphics = new Dictionary<int, Graphic>();
        private int nextId;

        public object Map { get; private set; }
        public bool SuspendUpdate { get; set; }
        public int Count { get { return graphics.Count; } }

        public void Initialize(object mapOrGlobe) { Map = mapOrGlobe; }

        public IGraphicTrackerSymbol CreateSymbol(ISymbol symbol2D, ISymbol symbol3D)
        {
            return new GraphicTrackerSymbol { Symbol2D = symbol2D, Symbol3D = symbol3D };
        }

        public int Add(IGeometry geometry, IGraphicTrackerSymbol symbol)
        {
            graphics.Add(nextId, new Graphic { Geometry = geometry, Symbol = symbol });
            return nextId++;
        }

        public void MoveTo(int id, double x, double y, double z)
        {
            graphics[id].Geometry = new PointClass { X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Does nothing in this stub, so a graphic keeps no scale mode; the engine's tracker
        /// applies the mode to how the graphic is sized as the view zooms.
        /// </summary>
        public void SetScaleMode(int id, esriGTScale scaleMode) { }

        public void SetVisible(int id, bool visible) { graphics[id].Visible = visible; }

        public void Highlight(int id, bool highlight) { graphics[id].Highlight = highlight; }

        public void SetSymbol(int id, IGraphicTrackerSymbol symbol) { graphics[id].Symbol = symbol; }

        public void ReplaceGeometry(int id, IGeometry geometry) { graphics[id].Geometry = geometry; }

        public void Remove(int id) { graphics.Remove(id); }

        public void RemoveAll() { graphics.Clear(); }

        public IGeometry GetGeometry(int id) { return graphics[id].Geometry; }

        public IGraphicTrackerSymbol GetSymbol(int id) { return graphics[id].Symbol; }

        public bool GetVisible(int id) { return graphics[id].Visible; }

        public bool GetHighlight(int id) { return graphics[id].Highlight; }

        public bool Contains(int id) { return graphics.ContainsKey(id); }
    }
}
