/*
 * Checks GlobeDisplayManager against the GEPlugin it drives, covering visibility options, camera
 * placement, and satellite placemarks and track lines as they are added, moved, hidden and
 * removed. It also checks GlobeDisplayEffect's sun position and lighting properties on a fresh
 * AxGlobeControl. The constructor runs Workspace.Start before taking the shared manager and
 * Workspace.Globe's plugin, and results are read back from the plugin rather than from the
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BackgroundControl.LayerMangement;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.Workflow;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using FC.GEPluginCtrls;
using Xunit;

namespace BackgroundControl.Tests
{
    public class GlobeTests
    {
        const string Noaa = "NOAA 19", Goes = "GOES 16";
        readonly GlobeDisplayManager globe;
        readonly GEPlugin plugin;

        public GlobeTests()
        {
            Workspace.Start();
            globe = PublicWorkSpace.globeDisplayManager;
            plugin = Workspace.Globe.Plugin;
        }

        [Fact]
        public void OptionsReachThePlugin()
        {
            globe.IsBorderVisible = false;
            globe.IsSunVisible = true;
            globe.IsAtmosphereVisible = false;
            globe.IsNavControlVisible = false;
            globe.IsGridVisible = true;
            // Borders are checked through the layer root's enabled-layer table, and the navigation
            // control through the plugin's visibility constant.
            Assert.False(plugin.getLayerRoot().EnabledLayers[plugin.LAYER_BORDERS]);
            Assert.True(plugin.getSun().getVisibility());
            Assert.False(plugin.getOptions().getAtmosphereVisibility());
            Assert.Equal(plugin.VISIBILITY_HIDE, plugin.getNavigationControl().getVisibility());
            Assert.True(plugin.getOptions().getGridVisibility());
        }

        [Fact]
        public void CameraTakesPositionTiltAndRoll()
        {
            // The five-argument form takes latitude, longitude, altitude, tilt and roll in that
            // order; the 10.0 makes both arrays double so they compare element by element.
            globe.SetCameraPosition(30, 120, 5000000, 45, 10);
            KmlCamera camera = plugin.getView().copyAsCamera(plugin.ALTITUDE_ABSOLUTE);
            Assert.Equal(new[] { 30, 120, 5000000, 45, 10.0 }, new[] { camera.getLatitude(), camera.getLongitude(), camera.getAltitude(), camera.getTilt(), camera.getRoll() });

            // The point form reads Y as latitude, X as longitude and M as altitude; tilt keeps the
            // 45 set before, while roll returns to 0.
            globe.SetCameraPosition(new PointClass { X = 100, Y = 20, M = 1000 });
            camera = plugin.getView().copyAsCamera(plugin.ALTITUDE_ABSOLUTE);
            Assert.Equal(new[] { 20, 100, 1000, 45, 0.0 }, new[] { camera.getLatitude(), camera.getLongitude(), camera.getAltitude(), camera.getTilt(), camera.getRoll() });

            // Tilt and roll can each be set alone.
            globe.SetCameraTilt(60);
            globe.SetCameraRoll(5);
            camera = plugin.getView().copyAsCamera(plugin.ALTITUDE_ABSOLUTE);
            Assert.Equal(60, camera.getTilt());
            Assert.Equal(5, camera.getRoll());
        }

        [Fact]
        public void SatellitesAndTracksOnTheGlobe()
        {
            PublicWorkSpace.satelliteManager.AddSatFromDB(new List<string> { Noaa, Goes });
            satDisplayModel model = PublicWorkSpace.dataCache.SatDisplayModelCollection[Noaa];
            model.UrlPath = Path.Combine(Workspace.Folder, "SatModel.kml");
            model.globeModelSize = 20000;
            Assert.True(globe.AddSat(model));
            // A second AddSat of the same model is refused and returns false.
            Assert.False(globe.AddSat(model));
            KmlPlacemark placemark = globe.satellites[Noaa];
            KmlModel satModel = placemark.getGeometry();
            IPoint start = model.Track.GetPosition(model.StartTime, MapProjCoorSysmMode.GCS_WGS1984);
            Assert.Equal(Noaa, placemark.getName());
            // Latitude, longitude and altitude come from the track's WGS 84 position at the
            // model's StartTime, as Y, X and M.
            Assert.Equal(new[] { start.Y, start.X, start.M }, new[] { satModel.getLocation().getLatitude(), satModel.getLocation().getLongitude(), satModel.getLocation().getAltitude() });
            Assert.Equal(20000, satModel.getScale().getX());

            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromMinutes(5);
            // With the clock 5 minutes in, MoveSat puts the model at StartTime plus 5 minutes.
            globe.MoveSat(Noaa);
            IPoint moved = model.Track.GetPosition(model.StartTime.AddMinutes(5), MapProjCoorSysmMode.GCS_WGS1984);
            Assert.Equal(moved.X, satModel.getLocation().getLongitude());
            // With globe visibility off, the list form of MoveSat at 10 minutes must leave the
            // longitude at its 5-minute value.
            model.isGlobeSatVisible = false;
            PublicWorkSpace.timeManager.TimeSpan = TimeSpan.FromMinutes(10);
            globe.MoveSat(new List<string> { Noaa });
            Assert.Equal(moved.X, satModel.getLocation().getLongitude());

            // NOAA is listed twice but gets one track; the line has as many coordinates as the
            // track's point collection, and each coordinate starts with latitude.
            globe.DrawTrackline(new List<string> { Noaa, Noaa, Goes });
            KmlCoordArray coordinates = ((KmlLineString)globe.tracks[Noaa].getGeometry()).getCoordinates();
            IPointCollection line = (IPointCollection)model.Track.GetTrackLine(model.StartTime, MapProjCoorSysmMode.GCS_WGS1984);
            Assert.Equal(line.PointCount, coordinates.getLength());
            Assert.Equal(line.get_Point(0).Y, coordinates.get(0)[0]);
            // Four features: NOAA's placemark, the extra placemark its AddSat brings in from the
            // model KML, and the NOAA and GOES tracks.
            Assert.Equal(4, plugin.getFeatures().getChildNodes().getLength());

            globe.SetSatVisibility(Noaa, false);
            globe.SetTrackVisibility(Noaa, false);
            Assert.False(placemark.getVisibility());
            Assert.False(globe.tracks[Noaa].getVisibility());

            globe.DeleteSat(Noaa);
            globe.DeleteSat(Goes);
            // The model KML's first placemark stays on the globe.
            Assert.Equal(1, plugin.getFeatures().getChildNodes().getLength());
            Assert.True(globe.AddSat(model));
            globe.DrawTrackline(Noaa);
            // Re-adding the model brings back its placemark plus another KML placemark, so with
            // the one left over and the new track the count is again 4. DeleteAllSat then leaves
            // only the two KML placemarks.
            Assert.Equal(4, plugin.getFeatures().getChildNodes().getLength());
            globe.DeleteAllSat();
            Assert.Equal(2, plugin.getFeatures().getChildNodes().getLength());
            Assert.Empty(globe.satellites);
            Assert.Empty(globe.tracks);
        }

        [Fact]
        public void SunDeclinationFollowsTheSeason()
        {
            GlobeDisplayEffect effect = new GlobeDisplayEffect(new AxGlobeControl());
            // EnableSun with a date sets X to follow the sun's declination: above 20 at the June
            // solstice, below -20 in December, and within 1 of zero at the March equinox.
            effect.EnableSun(new DateTime(2026, 6, 21, 12, 0, 0));
            Assert.True(effect.IsSunEnable);
            Assert.True(effect.GetSunPosition().X > 20);
            effect.EnableSun(new DateTime(2026, 12, 21, 12, 0, 0));
            Assert.True(effect.GetSunPosition().X < -20);
            effect.EnableSun(new DateTime(2026, 3, 20, 12, 0, 0));
            Assert.InRange(effect.GetSunPosition().X, -1, 1);
        }

        [Fact]
        public void LightingKeepsWhatIsSet()
        {
            GlobeDisplayEffect effect = new GlobeDisplayEffect(new AxGlobeControl());
            effect.EnableSun(10, 20);
            Assert.Equal(new[] { 10, 20.0 }, new[] { effect.GetSunPosition().X, effect.GetSunPosition().Y });
            // While the sun is disabled, both SetSunPosition forms are ignored: IsSunEnable stays
            // false and X stays 10.
            effect.DisableSun();
            effect.SetSunPosition(30, 40);
            effect.SetSunPosition(new DateTime(2026, 6, 21));
            Assert.False(effect.IsSunEnable);
            Assert.Equal(10, effect.GetSunPosition().X);
            effect.EnableSun(0, 0);
            effect.SetSunPosition(30, 40);
            Assert.Equal(new[] { 30, 40.0 }, new[] { effect.GetSunPosition().X, effect.GetSunPosition().Y });

            Color color = Color.FromArgb(255, 128, 64);
            effect.SunColor = color;
            effect.LowBackgroundColor = color;
            effect.BackgroundColor = color;
            // Colors are compared through ToArgb, since Color equality also compares the name and
            // how the color was created.
            Assert.Equal(color.ToArgb(), effect.SunColor.ToArgb());
            Assert.Equal(color.ToArgb(), effect.LowBackgroundColor.ToArgb());
            Assert.Equal(color.ToArgb(), effect.BackgroundColor.ToArgb());
            effect.SunAmbientLight = 0.5;
            effect.SunContrast = 30;
            Assert.Equal(0.5, effect.SunAmbientLight);
            Assert.Equal(30, effect.SunContrast);

            effect.LowBackgroundTransitionAltitude = 100;
            effect.HighBackgroundTransitionAltitude = 2000;
            // Setting the low altitude again after the high one must leave the high one at 2000.
            effect.LowBackgroundTransitionAltitude = 150;
            Assert.Equal(150, effect.LowBackgroundTransitionAltitude);
            Assert.Equal(2000, effect.HighBackgroundTransitionAltitude);
        }
    }
}
