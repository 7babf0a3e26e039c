/*
 * Checks a satellite ground-track object against the orbit model it wraps, using one fixed element
 * set and a moment 1000 minutes past its epoch. Positions from the three GetPosition overloads,
 * and the track line, are compared with values rebuilt from Orbit or with each other. Projected
 * results are compared against geographic ones using the Workspace coordinate systems.
 */
using System;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit;
using BackgroundControl.SatTrack.Entities;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace BackgroundControl.Tests
{
    public class TrackTests
    {
        static readonly Tle Set = new Tle(null,
            "1 88888U          80275.98708465  .00073094  13844-3  66816-4 0    8",
            "2 88888  72.8435 115.9689 0086731  52.6988 110.5714 16.05824518  105");
        static readonly DateTime Moment = Set.Epoch.AddMinutes(1000);

        /// <summary>
        /// Each test builds a new track, so one result never depends on calls made earlier on
        /// another object.
        /// </summary>
        static satTrack NewTrack()
        {
            return new satTrack("88888", new Orbit(Set));
        }

        [Fact]
        public void PositionFormsAgreeWithTheOrbitModel()
        {
            Orbit orbit = new Orbit(Set);
            var geo = orbit.GetPosition(Moment).ToGeo();
            double seconds = (Moment - Set.Epoch).TotalSeconds;
            // Elapsed seconds modulo one orbital period: with 60000 s and a 5400 s period, floor
            // gives 11, so tt = 60000 − 59400 = 600.
            double tt = seconds - Math.Floor(seconds / orbit.Period.TotalSeconds) * orbit.Period.TotalSeconds;
            double x = Globals.Rad2Deg(geo.Longitude) + Globals.Rad2Deg(7.292e-05) * tt;
            // Wraps longitude into [−180, 180): 190 gives floor(370/360) = 1, so x becomes −170.
            x -= 360 * Math.Floor((x + 180) / 360);

            IPoint point = NewTrack().GetPosition(Moment);
            Assert.Equal(x, point.X, 6);
            Assert.Equal(Globals.Rad2Deg(geo.Latitude), point.Y, 6);
            // The third expected value is the orbit altitude times 1000, held in M.
            Assert.Equal(geo.Altitude * 1000, point.M, 3);

            IPoint span = NewTrack().GetPosition(Moment - Set.Epoch);
            Assert.Equal(point.X, span.X, 6);
            Assert.Equal(point.Y, span.Y, 6);

            IPoint projected = NewTrack().GetPosition(Moment, Workspace.Geographic, Workspace.Mercator);
            // The projected X must equal the geographic X in degrees, turned to radians and scaled
            // by 6378137.
            Assert.Equal(6378137.0 * point.X * Math.PI / 180, projected.X, 3);
            // Mercator Y grows faster than linearly with latitude, so its size must exceed that
            // linear scale.
            Assert.True(Math.Abs(projected.Y) > Math.Abs(6378137.0 * point.Y * Math.PI / 180));
        }

        [Fact]
        public void TrackLineCoversOneRevolutionAndSplitsAtTheAntimeridian()
        {
            IGeometryCollection line = NewTrack().GetTrackLine(Moment);
            int seconds = (int)new Orbit(Set).Period.TotalSeconds;
            // Expects ceil(seconds/10) points plus one: a 5401 s period gives 5410/10 + 1 = 542
            // points.
            Assert.Equal((seconds + 9) / 10 + 1, ((IPointCollection)line).PointCount);
            Assert.True(line.GeometryCount >= 2);
            for (int g = 0; g < line.GeometryCount; g++)
            {
                IPointCollection path = (IPointCollection)line.get_Geometry(g);
                // Neighbouring points within one part never jump by 180° or more, so the split
                // falls at the wrap.
                for (int i = 1; i < path.PointCount; i++)
                    Assert.True(Math.Abs(path.get_Point(i).X - path.get_Point(i - 1).X) < 180);
            }

            IGeometryCollection projected = NewTrack().GetTrackLine(Moment, Workspace.Geographic, Workspace.Mercator);
            double first = ((IPointCollection)line).get_Point(0).X;
            Assert.Equal(6378137.0 * first * Math.PI / 180, ((IPointCollection)projected).get_Point(0).X, 3);
        }

        [Fact]
        public void LongitudeStaysInRangeAfterMoreThanADay()
        {
            // Each overload runs on its own track over 41 hourly samples, reaching 40 hours past
            // Moment.
            satTrack track = NewTrack(), spanTrack = NewTrack(), projectedTrack = NewTrack();
            for (int hour = 0; hour <= 40; hour++)
            {
                DateTime time = Moment.AddHours(hour);
                // The upper bound 179.999999 rejects +180, so the wrap must be half-open.
                Assert.InRange(track.GetPosition(time).X, -180, 179.999999);
                Assert.InRange(spanTrack.GetPosition(time - Set.Epoch).X, -180, 179.999999);
                Assert.InRange(projectedTrack.GetPosition(time, Workspace.Geographic, Workspace.Mercator).X, -20037508.35, 20037508.34);
            }
        }
    }
}
