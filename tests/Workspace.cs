/*
 * Builds the shared test environment. When the type is first used, it copies the built
 * Satellite.db to a temporary file. Start restores the database from that copy, then initializes
 * PublicWorkSpace with new map and globe controls and keeps them. Tracker reads a private field by
 * reflection. WithFile edits a build file for the length of one action. Parallel test runs are
 * turned off, because these statics and files are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BackgroundControl.Workflow;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.Geometry;
using FC.GEPluginCtrls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackgroundControl.Tests
{
    /// <summary>
    /// Starts the library as a caller form does, from the build's folder, on a fresh copy of the
    /// shipped database.
    /// </summary>
    static class Workspace
    {
        public static readonly string Folder = Environment.CurrentDirectory;
        /// <summary>
        /// Folder must stay declared above this line, since static initializers run in textual
        /// order. The copy is taken before any test runs Start, so later tests can restore the
        /// database from it.
        /// </summary>
        static readonly string shipped = CopyOf(Path.Combine(Folder, "Satellite.db"));

        public static readonly ISpatialReference Geographic = new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_WGS1984);
        public static readonly ISpatialReference Mercator = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem((int)esriSRProjCS3Type.esriSRProjCS_WGS1984WebMercatorMajorAuxSphere);

        public static AxMapControl Map;
        public static GEWebBrowser Globe;

        static string CopyOf(string file)
        {
            string copy = Path.GetTempFileName();
            File.Copy(file, copy, true);
            return copy;
        }

        public static void FreshDatabase()
        {
            string database = Path.Combine(Folder, "Satellite.db");
            // File.Copy without overwrite throws if the target exists, so the old database is
            // deleted first.
            File.Delete(database);
            File.Copy(shipped, database);
        }

        public static void Start()
        {
            FreshDatabase();
            AxMapControl map = new AxMapControl();
            GEWebBrowser globe = new GEWebBrowser();
            // The controls go in by ref, so the values held after the call are what get stored.
            PublicWorkSpace.Initlize(ref map, ref globe);
            Map = map;
            Globe = globe;
        }

        public static GraphicTrackerClass Tracker
        {
            get
            {
                // Reads a non-public instance field. If the field is renamed, GetField returns
                // null and GetValue then throws.
                FieldInfo field = typeof(MapDisplayManager).GetField("mapSatTracker", BindingFlags.NonPublic | BindingFlags.Instance);
                return (GraphicTrackerClass)field.GetValue(PublicWorkSpace.mapDisplayManager);
            }
        }

        /// <summary>
        /// Runs action with a file of the build's folder changed, then puts the file back.
        /// </summary>
        public static void WithFile(string name, Func<string, string> change, Action action)
        {
            string path = Path.Combine(Folder, name);
            // Keeps the original text, which change also receives, so the finally block can write
            // it back.
            string text = File.ReadAllText(path);
            File.WriteAllText(path, change(text));
            try
            {
                action();
            }
            finally
            {
                // Runs even if action throws, so the next test sees the file unchanged.
                File.WriteAllText(path, text);
            }
        }
    }

    public class StartTests
    {
        [Fact]
        public void InitlizeCreatesEveryManagerAndLoadsThePlugin()
        {
            // Must run first, because every assertion reads statics that Start fills in.
            Workspace.Start();
            Assert.True(PublicWorkSpace.DatabaseManager.GetLinkState());
            Assert.NotNull(PublicWorkSpace.dataCache);
            Assert.NotNull(PublicWorkSpace.satelliteManager);
            Assert.NotNull(PublicWorkSpace.layerManager);
            Assert.NotNull(PublicWorkSpace.timeManager);
            Assert.NotNull(PublicWorkSpace.mapDisplayManager);
            // The tracker must be bound to the very map object the control shows, not an equal
            // one.
            Assert.Same(Workspace.Map.Map, Workspace.Tracker.Map);
            Assert.NotNull(PublicWorkSpace.globeDisplayManager.satellites);
            Assert.NotNull(PublicWorkSpace.globeDisplayManager.tracks);
            Assert.True(Workspace.Globe.Plugin.getLayerRoot().EnabledLayers["LAYER_BORDERS"]);
        }
    }
}
