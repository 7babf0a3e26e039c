/*
 * Drives SatelliteManager, MapDisplayManager, TimeManager and LayerManager, then checks
 * Workspace's GraphicTrackerClass and map. Each satellite put on the map gets a display model in
 * PublicWorkSpace.dataCache and two tracker graphics, a marker (mapSatId) and a track line
 * (mapTrackLineId). Expected positions come from the model's own track at StartTime plus the
 * clock's TimeSpan, so a test moves satellites by setting TimeSpan and then calling a move method.
 * Each test runs Workspace.Start in its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.Workflow;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.Geometry;
using FC.GEPluginCtrls;
using Xunit;

namespace BackgroundControl.Tests
{
    public class MapTests
    {
        const string Noaa = "NOAA 19", Goes = "GOES 16";

        readonly SatelliteManager satellites;
        readonly MapDisplayManager map;
        readonly GraphicTrackerClass tracker;

        public MapTests()
        {
            Workspace.Start();
            satellites = PublicWorkSpace.satelliteManager;
            map = PublicWorkSpace.mapDisplayManager;
            tracker = Workspace.Tracker;
        }

        static satDisplayModel Model(string id)
        {
            return PublicWorkSpace.dataCache.SatDisplayModelCollection[id];
        }

        static int CachedCount
        {
            get { return PublicWorkSpace.dataCache.SatDisplayModelCollection.Count(); }
        }

        /// <summary>
        /// The map's position of a satellite at its StartTime plus the clock's TimeSpan (the map projects to Web Mercator).
        /// </summary>
        static IPoint Now(satDisplayModel model)
        {
            return model.Track.GetPosition(model.StartTime + PublicWorkSpace.timeManager.TimeSpan, Workspace.Geographic, Workspace.Mercator);
        }

        void AssertAt(IPoint expected, int graphic)
        {
            IPoint point = (IPoint)tracker.GetGeometry(graphic);
            // Coordinates are compared to 6 decimal places.
            Assert.Equal(expected.X, point.X, 6);
            Assert.Equal(expected.Y, point.Y, 6);
        }

        [Fact]
        public void AddSatFromDbShowsOneOrAList()
        {
            satellites.AddSatFromDB(Noaa);
            satellites.AddSatFromDB(new List<string> { Goes, "GPS BIIF-1  (PRN 25)" });
            Assert.Equal(3, CachedCount);
            // Three satellites give 6 graphics, a marker and a track line each.
            Assert.Equal(6, tracker.Count);
            // A list containing an unknown id throws, and the cache and tracker keep their 3
            // models and 6 graphics.
            Assert.ThrowsAny<Exception>(() => satellites.AddSatFromDB(new List<string> { "NONE" }));
            Assert.Equal(3, CachedCount);
            Assert.Equal(6, tracker.Count);
        }

        [Fact]
        public void AddSatFromUiShowsTheCallersSatellite()
        {
            satellite sat = PublicWorkSpace.DatabaseManager.GetSatellite(Goes);
            satellites.AddSatFromUI(sat);
            // The model must hold the caller's own Track object, not one read again from the
            // database.
            Assert.Same(sat.Track, Model(Goes).Track);
            Assert.True(tracker.Contains(Model(Goes).mapSatId));
            Assert.True(tracker.Contains(Model(Goes).mapTrackLineId));
        }

        [Fact]
        public void MovesInSimulationAndRealTime()
        {
            satellites.AddSatFromDB(Noaa);
            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromMinutes(30);
            DateTime start = new DateTime(2026, 12, 2, 0, 0, 0, DateTimeKind.Utc);
            // Simulation mode starts from a fixed UTC moment, so after MoveSatellite the marker
            // sits at that moment plus the 30-minute TimeSpan.
            satellites.ConvertToSimuMode(Noaa, start);
            satellites.MoveSatellite(Noaa);
            Assert.Equal(TimeMode.Simulation, Model(Noaa).TimeMode);
            AssertAt(Model(Noaa).Track.GetPosition(start.AddMinutes(30), Workspace.Geographic, Workspace.Mercator), Model(Noaa).mapSatId);

            // Real-time mode resets StartTime to the current time (within 5 seconds), and the
            // marker then sits at StartTime plus TimeSpan.
            satellites.ConvertToRealMode(Noaa);
            satellites.MoveSatellite(Noaa);
            Assert.Equal(TimeMode.RealTime, Model(Noaa).TimeMode);
            Assert.InRange((DateTime.Now - Model(Noaa).StartTime).TotalSeconds, 0, 5);
            AssertAt(Now(Model(Noaa)), Model(Noaa).mapSatId);
        }

        [Fact]
        public void DeleteSatTakesSatellitesOffMapAndCache()
        {
            satellites.AddSatFromDB(new List<string> { Noaa, Goes });
            // The model is taken before deletion so its graphic ids can still be checked after it
            // leaves the cache.
            satDisplayModel noaa = Model(Noaa);
            satellites.DeleteSat(Noaa);
            Assert.False(tracker.Contains(noaa.mapSatId));
            Assert.False(tracker.Contains(noaa.mapTrackLineId));
            Assert.Equal(1, CachedCount);
            satellites.DeleteAllSat();
            Assert.Equal(0, tracker.Count);
            Assert.Equal(0, CachedCount);
        }

        [Fact]
        public void LayersKeepTheirNamesInStep()
        {
            string roads = Path.Combine(Path.GetTempPath(), "roads.shp"), rivers = Path.Combine(Path.GetTempPath(), "rivers.shp");
            // Empty roads.shp and rivers.shp files are written to the temp folder so AddLayer
            // finds them.
            File.WriteAllText(roads, "");
            File.WriteAllText(rivers, "");
            map.AddLayer(Path.Combine(Workspace.Folder, "WorldMap.tif"), true);
            map.AddLayer(roads, false);
            map.AddLayer(rivers, false);
            // A missing file adds no layer and throws nothing, so four calls give 3 layers.
            map.AddLayer(Path.Combine(Workspace.Folder, "Missing.tif"), true);
            Assert.Equal(3, Workspace.Map.LayerCount);
            // Layers are deleted by name without the extension; after roads and WorldMap go,
            // rivers is left at index 0.
            map.DeleteLayer("roads");
            map.DeleteLayer("WorldMap");
            Assert.Equal(1, Workspace.Map.LayerCount);
            Assert.Equal("rivers", Workspace.Map.get_Layer(0).Name);

            map.ClearLayers();
            Assert.Equal(0, Workspace.Map.LayerCount);
            map.AddLayer(roads, false);
            // Deleting a name that is not on the map throws and leaves the existing layer in
            // place.
            Assert.ThrowsAny<Exception>(() => map.DeleteLayer("rivers"));
            Assert.Equal("roads", Workspace.Map.get_Layer(0).Name);
        }

        [Fact]
        public void AddSatDrawsPositionAndOneRevolution()
        {
            satellites.AddSatFromDB(Noaa);
            satDisplayModel model = Model(Noaa);
            AssertAt(Now(model), model.mapSatId);
            IPointCollection line = (IPointCollection)tracker.GetGeometry(model.mapTrackLineId);
            int seconds = (int)model.Track.Orbit.Period.TotalSeconds;
            // Integer division makes (seconds + 9) / 10 round seconds/10 up, and one point is
            // added. For example, a 6125-second period gives 613 plus 1, which is 614 points.
            Assert.Equal((seconds + 9) / 10 + 1, line.PointCount);
            // The track line's 2D symbol must be the model's own MapTrackLineSymbol instance.
            Assert.Same(model.MapTrackLineSymbol, ((GraphicTrackerSymbol)tracker.GetSymbol(model.mapTrackLineId)).Symbol2D);
        }

        [Fact]
        public void MapDisplayCallsReachTheTracker()
        {
            satellites.AddSatFromDB(new List<string> { Noaa, Goes });
            satDisplayModel noaa = Model(Noaa), goes = Model(Goes);
            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromMinutes(10);
            map.MoveSat(new List<string> { Noaa, Goes });
            AssertAt(Now(noaa), noaa.mapSatId);
            AssertAt(Now(goes), goes.mapSatId);

            map.DrawTrackline(new List<string> { Noaa });
            IPointCollection line = (IPointCollection)tracker.GetGeometry(noaa.mapTrackLineId);
            // A redrawn track starts at the satellite's current position, 10 minutes in.
            Assert.Equal(Now(noaa).X, line.get_Point(0).X, 6);

            goes.isMapSatVisible = false;
            // SetSatVisible shows the marker again, so MoveSat at 20 minutes moves it even though
            // isMapSatVisible had been cleared.
            map.SetSatVisible(Goes, true);
            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromMinutes(20);
            map.MoveSat(Goes);
            AssertAt(Now(goes), goes.mapSatId);
            map.SetSatVisible(Goes, false);
            Assert.False(tracker.GetVisible(goes.mapSatId));
            // SetTrackLineVisible updates both the model's flag and the tracker's graphic.
            map.SetTrackLineVisible(Goes, false);
            Assert.False(goes.isMapTrackLineVisible);
            Assert.False(tracker.GetVisible(goes.mapTrackLineId));
            map.HighlightSat(Noaa, true);
            map.HighlightTrackLine(Noaa, true);
            Assert.True(tracker.GetHighlight(noaa.mapSatId) && tracker.GetHighlight(noaa.mapTrackLineId));
            ICharacterMarkerSymbol symbol = new CharacterMarkerSymbolClass();
            map.SetSatSymbol(Noaa, symbol);
            Assert.Same(symbol, ((GraphicTrackerSymbol)tracker.GetSymbol(noaa.mapSatId)).Symbol2D);

            map.DeleteSat(Noaa);
            // Removing NOAA leaves only GOES's marker and track line.
            Assert.Equal(2, tracker.Count);
            map.DeleteAllSat();
            Assert.Equal(0, tracker.Count);
        }

        [Fact]
        public void ClockTicksMoveSatellitesOnMapAndGlobe()
        {
            satellites.AddSatFromDB(Noaa);
            satDisplayModel model = Model(Noaa);
            model.UrlPath = Path.Combine(Workspace.Folder, "SatModel.kml");
            PublicWorkSpace.globeDisplayManager.AddSat(model);
            TimeManager clock = PublicWorkSpace.timeManager;
            clock.Start();
            // After starting the clock, calls Application.DoEvents every 20 ms so pending window
            // messages are processed, until TimeSpan reaches 1 second or 5 seconds pass.
            for (DateTime until = DateTime.Now.AddSeconds(5); clock.TimeSpan.TotalSeconds < 1 && DateTime.Now < until; Thread.Sleep(20))
                Application.DoEvents();
            clock.Stop();
            // The clock must stop at exactly 1 second, and both the map marker and the globe model
            // must follow StartTime plus that TimeSpan.
            Assert.Equal(1, clock.TimeSpan.TotalSeconds);
            AssertAt(Now(model), model.mapSatId);
            KmlModel globeModel = PublicWorkSpace.globeDisplayManager.satellites[Noaa].getGeometry();
            IPoint position = model.Track.GetPosition(model.StartTime + clock.TimeSpan, MapProjCoorSysmMode.GCS_WGS1984);
            Assert.Equal(position.Y, globeModel.getLocation().getLatitude(), 6);

            // After Stop, another 1.5 seconds of message processing must not advance the clock.
            for (DateTime until = DateTime.Now.AddSeconds(1.5); DateTime.Now < until; Thread.Sleep(20))
                Application.DoEvents();
            Assert.Equal(1, clock.TimeSpan.TotalSeconds);
        }

        [Fact]
        public void SatelliteListFollowsScaleAndVisibility()
        {
            satellites.AddSatFromDB(new List<string> { Noaa, Goes });
            // GOES's track runs on a one-minute scale, and NOAA is hidden on the globe.
            Model(Goes).Track.CurScale = satOrbitScale.OneMinute;
            Model(Noaa).isGlobeSatVisible = false;
            List<string> mapList, globeList;
            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromSeconds(90);
            PublicWorkSpace.timeManager.GetSatIDList(out mapList, out globeList);
            // At 90 seconds, only NOAA is listed for the map and nothing for the globe. At 120.5
            // seconds, GOES joins the map list and is the only one listed for the globe, because
            // NOAA is hidden there.
            Assert.Equal(new[] { Noaa }, mapList);
            Assert.Empty(globeList);
            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromSeconds(120.5);
            PublicWorkSpace.timeManager.GetSatIDList(out mapList, out globeList);
            Assert.Equal(new[] { Noaa, Goes }, mapList);
            Assert.Equal(new[] { Goes }, globeList);
        }

        [Fact]
        public void BaseMapsComeFromSettingsAndServer()
        {
            // The shared LayerManager and a fresh one both load the local map named in the
            // settings and the World_Topo_Map service.
            Assert.Equal("WorldMap.tif", PublicWorkSpace.layerManager.AddLocalMap().Name);
            Assert.Equal("WorldMap.tif", new LayerMangement.LayerManager().AddLocalMap().Name);
            Assert.Equal("World_Topo_Map", PublicWorkSpace.layerManager.AddAGServerMap().Name);
            Assert.Equal("World_Topo_Map", new LayerMangement.LayerManager().AddAGServerMap().Name);
            // With the service name changed in AGSServices.txt, a fresh manager's AddAGServerMap
            // returns null.
            Workspace.WithFile("AGSServices.txt", text => text.Replace("World_Topo_Map", "World_Street_Map"),
                () => Assert.Null(new LayerMangement.LayerManager().AddAGServerMap()));
        }
    }
}
