/*
 * Checks Orbit, Eci and Globals against reference positions and simple geometric cases. It covers
 * propagation from a TLE in minutes since epoch or as a DateTime, the orbital period, conversion
 * of ECI coordinates to geodetic latitude, longitude and altitude, and DecayException for a
 * decaying orbit.
 */
using System;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit;
using Xunit;

namespace BackgroundControl.Tests
{
    /// <summary>
    /// The orbit model against the test cases of Spacetrack Report #3.
    /// </summary>
    public class OrbitModelTests
    {
        static readonly Tle NearEarth = new Tle("88888",
            "1 88888U          80275.98708465  .00073094  13844-3  66816-4 0    8",
            "2 88888  72.8435 115.9689 0086731  52.6988 110.5714 16.05824518  105");
        /// <summary>
        /// About 630 minutes per revolution (1440 / 2.28537848), well past the 225-minute line at
        /// which SGP4 practice switches to the deep-space model.
        /// </summary>
        static readonly Tle DeepSpace = new Tle("11801",
            "1 11801U          80230.29629788  .01431103  00000-0  14311-1       8",
            "2 11801  46.7916 230.4354 7318036  47.4722  10.4117  2.28537848     6");

        static void AssertNear(Eci eci, double x, double y, double z)
        {
            // Passes when the straight-line distance to the expected point is under 3 km.
            double d = Math.Sqrt(Math.Pow(eci.X - x, 2) + Math.Pow(eci.Y - y, 2) + Math.Pow(eci.Z - z, 2));
            Assert.True(d < 3.0, "off by " + d + " km: " + eci.X + " " + eci.Y + " " + eci.Z);
        }

        [Fact]
        public void Sgp4MatchesReport()
        {
            Orbit orbit = new Orbit(NearEarth);
            AssertNear(orbit.GetPosition(0.0), 2328.97048951, -5995.22076416, 1719.97067261);
            AssertNear(orbit.GetPosition(1440.0), 2742.55133057, -6079.67144775, -326.38095856);
            // 1440 minutes a day divided by 16.05824518 revolutions a day is about 89.67 minutes;
            // precision 0 rounds both values to whole minutes, so both must round to 90.
            Assert.Equal(1440.0 / 16.05824518, orbit.Period.TotalMinutes, 0);
        }

        [Fact]
        public void Sdp4MatchesReport()
        {
            Orbit orbit = new Orbit(DeepSpace);
            AssertNear(orbit.GetPosition(0.0), 7473.37066650, 428.95261765, 5828.74786377);
            AssertNear(orbit.GetPosition(360.0), -3305.22537232, 32410.86328125, -24697.17675781);
            AssertNear(orbit.GetPosition(1440.0), 9787.86975097, 33753.34667969, -15030.81176758);
        }

        [Fact]
        public void DateTimeFormMeasuresFromEpoch()
        {
            Orbit orbit = new Orbit(NearEarth);
            DateTime moment = NearEarth.Epoch.AddMinutes(1440.0);
            // TPlusEpoch counts from the TLE's epoch, so epoch plus 1440 minutes gives 1440, and
            // the DateTime form must reach the same point as GetPosition(1440.0).
            Assert.Equal(1440.0, orbit.TPlusEpoch(moment).TotalMinutes, 6);
            AssertNear(orbit.GetPosition(moment), 2742.55133057, -6079.67144775, -326.38095856);
        }

        [Fact]
        public void ToGeoGivesGeodeticPositionUnderTheSatellite()
        {
            DateTime moment = new DateTime(2020, 3, 20, 0, 0, 0, DateTimeKind.Utc);
            double gmst = Globals.Gmst(moment);
            double r = 6378.135 + 500.0;
            // The point lies in the equatorial plane, 500 km above the 6378.135 km radius, at GMST
            // plus 0.5 rad, so ToGeo must put it on the equator at 0.5 rad east.
            var geo = new Eci(r * Math.Cos(gmst + 0.5), r * Math.Sin(gmst + 0.5), 0, moment).ToGeo();
            Assert.Equal(0.0, geo.Latitude, 9);
            Assert.Equal(0.5, geo.Longitude, 9);
            Assert.Equal(500.0, geo.Altitude, 6);

            var west = new Eci(r * Math.Cos(gmst - 0.5), r * Math.Sin(gmst - 0.5), 0, moment).ToGeo();
            // Longitude is given in radians from 0 to 2π, so 0.5 rad west reads as 2π - 0.5.
            Assert.Equal(2 * Math.PI - 0.5, west.Longitude, 9);

            var pole = new Eci(0, 1.0, 6356.75 + 100.0, moment).ToGeo();
            Assert.True(Globals.Rad2Deg(pole.Latitude) > 89.9);
        }

        [Fact]
        public void DecayedSatelliteThrows()
        {
            Tle decaying = new Tle(null,
                "1 88888U          80275.98708465  .00073094  13844-3  66816-1 0    8",
                "2 88888  72.8435 115.9689 0086731  52.6988 110.5714 16.05824518  105");
            Orbit orbit = new Orbit(decaying);
            Assert.Throws<DecayException>(() => orbit.GetPosition(60.0 * 24 * 60));
        }
    }
}
