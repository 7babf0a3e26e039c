// Stand-in for FC.GEPluginCtrls (the Google Earth browser control) and for the Google Earth plugin
// object that it hosts. A plain stand-in: it renders nothing; the plugin object keeps the features,
// view and options set on it, under the names that callers use through `dynamic`, so that they can be
// read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace FC.GEPluginCtrls
{
    public class GEEventArgs : EventArgs
    {
        public GEEventArgs(object apiObject) { ApiObject = apiObject; }

        public dynamic ApiObject { get; private set; }
    }

    /// <summary>
    /// The object that the browser's page script calls back into
    /// </summary>
    [ComVisible(true)]
    public class External
    {
        public event EventHandler<GEEventArgs> PluginReady;

        internal void InvokePluginReady(GEPlugin plugin)
        {
            if (PluginReady != null)
                PluginReady(this, new GEEventArgs(plugin));
        }
    }

    public class GEWebBrowser : System.Windows.Forms.Control
    {
        public event EventHandler<GEEventArgs> KmlLoaded;

        public object ObjectForScripting { get; set; }
        public GEPlugin Plugin { get; private set; }

        /// <summary>
        /// Makes the plugin object and raises PluginReady on the External set as ObjectForScripting
        /// </summary>
        public void LoadEmbeddedPlugin()
        {
            // Raises PluginReady at once, inside this call, whereas the real control loads the
            // plugin in its page and raises the event later from script.
            Plugin = new GEPlugin();
            External external = ObjectForScripting as External;
            if (external != null)
                external.InvokePluginReady(Plugin);
        }

        /// <summary>
        /// Reads the KML file at url (a path or a file: URI) and raises KmlLoaded with its placemarks
        /// </summary>
        public void FetchKml(string url)
        {
            // Only local files are read, whereas the real control fetches the URL through the
            // plugin; KmlLoaded is also raised before this call returns.
            string path = url.StartsWith("file:") ? new Uri(url).LocalPath : url;
            KmlDocument document = new KmlDocument();
            // Keeps only each placemark's name and whether it holds a Model, and appends
            // placemarks nested in folders at the document's top level, unlike the plugin's full
            // KML object tree; a placemark without a name gets a null name.
            foreach (XElement element in XDocument.Parse(File.ReadAllText(path)).Descendants().Where(e => e.Name.LocalName == "Placemark"))
            {
                KmlPlacemark placemark = new KmlPlacemark();
                placemark.setName((string)element.Elements().FirstOrDefault(e => e.Name.LocalName == "name"));
                if (element.Descendants().Any(e => e.Name.LocalName == "Model"))
                    placemark.setGeometry(new KmlModel());
                document.getFeatures().appendChild(placemark);
            }
            if (KmlLoaded != null)
                KmlLoaded(this, new GEEventArgs(document));
        }

        /// <summary>
        /// Adds the features of a KML object to the plugin's features
        /// </summary>
        public void ParseKmlObject(object kmlObject)
        {
            foreach (object feature in ((KmlDocument)kmlObject).getFeatures().Children.ToList())
                Plugin.getFeatures().appendChild(feature);
        }
    }

    public class GEPlugin
    {
        public readonly string LAYER_BORDERS = "LAYER_BORDERS";
        public readonly int VISIBILITY_HIDE = 0;
        public readonly int VISIBILITY_SHOW = 1;
        public readonly int ALTITUDE_RELATIVE_TO_GROUND = 1;
        public readonly int ALTITUDE_ABSOLUTE = 2;

        private readonly GELayerRoot layerRoot = new GELayerRoot();
        private readonly GESun sun = new GESun();
        private readonly GEOptions options = new GEOptions();
        private readonly GENavigationControl navigationControl = new GENavigationControl();
        private readonly GEView view = new GEView();
        private readonly KmlFeatureContainer features = new KmlFeatureContainer();

        public GELayerRoot getLayerRoot() { return layerRoot; }
        public GESun getSun() { return sun; }
        public GEOptions getOptions() { return options; }
        public GENavigationControl getNavigationControl() { return navigationControl; }
        public GEView getView() { return view; }
        public KmlFeatureContainer getFeatures() { return features; }
        /// <summary>
        /// These three create methods ignore the id, whereas the plugin gives the new object that
        /// id.
        /// </summary>
        public KmlPlacemark createPlacemark(string id) { return new KmlPlacemark(); }
        public KmlLineString createLineString(string id) { return new KmlLineString(); }
        public KmlStyle createStyle(string id) { return new KmlStyle(); }
    }

    public class GELayerRoot
    {
        public readonly Dictionary<string, bool> EnabledLayers = new Dictionary<string, bool>();

        public void enableLayerById(string id, bool enable) { EnabledLayers[id] = enable; }
    }

    public class GESun
    {
        private bool visibility;

        public void setVisibility(bool visibility) { this.visibility = visibility; }
        public bool getVisibility() { return visibility; }
    }

    public class GEOptions
    {
        private bool atmosphere, grid;

        public void setAtmosphereVisibility(bool visibility) { atmosphere = visibility; }
        public bool getAtmosphereVisibility() { return atmosphere; }
        public void setGridVisibility(bool visibility) { grid = visibility; }
        public bool getGridVisibility() { return grid; }
    }

    public class GENavigationControl
    {
        private int visibility;

        public void setVisibility(int visibility) { this.visibility = visibility; }
        public int getVisibility() { return visibility; }
    }

    public class GEView
    {
        private KmlCamera camera = new KmlCamera();

        public KmlCamera copyAsCamera(int altitudeMode) { return camera.Copy(altitudeMode); }
        public void setAbstractView(KmlCamera view) { camera = view.Copy(view.getAltitudeMode()); }
    }

    /// <summary>
    /// A camera: a location seen from, with tilt and roll
    /// </summary>
    public class KmlCamera : KmlLocation
    {
        private double tilt, roll;
        private int altitudeMode;

        internal KmlCamera Copy(int mode)
        {
            KmlCamera copy = (KmlCamera)MemberwiseClone();
            copy.altitudeMode = mode;
            return copy;
        }

        public void setTilt(double value) { tilt = value; }
        public double getTilt() { return tilt; }
        public void setRoll(double value) { roll = value; }
        public double getRoll() { return roll; }
        public int getAltitudeMode() { return altitudeMode; }
    }

    public class KmlFeatureContainer
    {
        internal readonly List<object> Children = new List<object>();

        public void appendChild(object feature) { Children.Add(feature); }
        public void removeChild(object feature) { Children.Remove(feature); }
        public KmlObjectList getChildNodes() { return new KmlObjectList(Children); }
    }

    public class KmlObjectList
    {
        private readonly List<object> items;

        internal KmlObjectList(List<object> items) { this.items = items; }

        public int getLength() { return items.Count; }
        public object item(int index) { return items[index]; }
    }

    public class KmlDocument
    {
        private readonly KmlFeatureContainer features = new KmlFeatureContainer();

        public KmlFeatureContainer getFeatures() { return features; }
    }

    public class KmlPlacemark
    {
        private string name;
        private bool visibility = true;
        private object geometry;
        private KmlStyle styleSelector;

        public void setName(string value) { name = value; }
        public string getName() { return name; }
        public void setVisibility(object value) { visibility = Convert.ToBoolean(value); }
        public bool getVisibility() { return visibility; }
        public void setGeometry(object value) { geometry = value; }
        public dynamic getGeometry() { return geometry; }
        public void setStyleSelector(KmlStyle value) { styleSelector = value; }
        public KmlStyle getStyleSelector() { return styleSelector; }
    }

    public class KmlStyle
    {
        private readonly KmlLineStyle lineStyle = new KmlLineStyle();

        public KmlLineStyle getLineStyle() { return lineStyle; }
    }

    public class KmlLineStyle
    {
        private double width;
        private readonly KmlColor color = new KmlColor();

        public void setWidth(double value) { width = value; }
        public double getWidth() { return width; }
        public KmlColor getColor() { return color; }
    }

    public class KmlColor
    {
        private string value;

        public void set(string aabbggrr) { value = aabbggrr; }
        public string get() { return value; }
    }

    public class KmlLineString
    {
        private readonly KmlCoordArray coordinates = new KmlCoordArray();
        private int altitudeMode;

        public KmlCoordArray getCoordinates() { return coordinates; }
        public void setAltitudeMode(int value) { altitudeMode = value; }
        public int getAltitudeMode() { return altitudeMode; }
    }

    public class KmlCoordArray
    {
        /// <summary>
        /// Each coordinate is kept as a latitude, longitude and altitude array, and get returns
        /// that array, whereas the plugin's KmlCoordArray.get gives a KmlCoord object.
        /// </summary>
        private readonly List<double[]> coordinates = new List<double[]>();

        public void pushLatLngAlt(double latitude, double longitude, double altitude)
        {
            coordinates.Add(new[] { latitude, longitude, altitude });
        }

        public int getLength() { return coordinates.Count; }

        /// <summary>
        /// Latitude, longitude and altitude of the coordinate at index
        /// </summary>
        public double[] get(int index) { return coordinates[index]; }
    }

    public class KmlModel
    {
        private readonly KmlLocation location = new KmlLocation();
        private readonly KmlScale scale = new KmlScale();
        private int altitudeMode;

        public KmlLocation getLocation() { return location; }
        public KmlScale getScale() { return scale; }
        public void setAltitudeMode(int value) { altitudeMode = value; }
        public int getAltitudeMode() { return altitudeMode; }
    }

    public class KmlLocation
    {
        private double latitude, longitude, altitude;

        public void setLatLngAlt(double lat, double lng, double alt)
        {
            latitude = lat;
            longitude = lng;
            altitude = alt;
        }

        public void setLatitude(double value) { latitude = value; }
        public double getLatitude() { return latitude; }
        public void setLongitude(double value) { longitude = value; }
        public double getLongitude() { return longitude; }
        public void setAltitude(double value) { altitude = value; }
        public double getAltitude() { return altitude; }
    }

    public class KmlScale
    {
        private double x, y, z;

        public void set(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double getX() { return x; }
        public double getY() { return y; }
        public double getZ() { return z; }
    }
}
