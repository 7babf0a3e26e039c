/*
 * Keeps the program's shared managers, cache and controls in static fields, all of them set up by
 * Initlize, which must run before anything reads them.
 */
using System;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.DataCache;
using ESRI.ArcGIS.Controls;
using FC.GEPluginCtrls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.GISClient;

using System.Windows.Forms;

namespace BackgroundControl.Workflow
{
    public static class PublicWorkSpace
    {
        static public SatelliteManager satelliteManager;
        static public LayerManager layerManager;
        static public TimeManager timeManager;
        static public MapDisplayManager mapDisplayManager;
        static public GlobeDisplayManager globeDisplayManager;

        //ArcGIS控件实例
        static public AxMapControl mapControl;
        static public DataCache.DataCache dataCache;
        //Globe控件实例
        static private GEWebBrowser globeControl;
        static private DatabaseManager dbManager;
        static public DatabaseManager DatabaseManager { get { return dbManager; } }

        static public void Initlize(ref AxMapControl inMapControl, ref GEWebBrowser inGlobeControl)
        {
            mapControl = inMapControl;
            globeControl = inGlobeControl;

            dbManager = new DatabaseManager();

            // The cache is created before the managers because the TimeManager constructor copies
            // PublicWorkSpace.dataCache.
            dataCache = new DataCache.DataCache();
            satelliteManager = new SatelliteManager();
            layerManager = new LayerManager();
            // The timer starts disabled, so creating it here moves nothing yet.
            timeManager = new TimeManager(TimeMode.RealTime, DateTime.Now);
            mapDisplayManager = new MapDisplayManager();
            globeDisplayManager = new GlobeDisplayManager(globeControl);
            // The globe display manager is registered as the globe control's scripting object
            // before the embedded plugin is loaded.
            globeControl.ObjectForScripting = globeDisplayManager;
            globeControl.LoadEmbeddedPlugin();
        }
    }
}
