/*
 * Checks DatabaseManager and the settings helpers against the files Workspace.Start prepares. It
 * covers reading the shipped satellites, inserting, deleting and updating rows, refreshing element
 * sets from an HTTP catalogue, and reading Setting.ini values, translations and shared map
 * symbols. xUnit builds a new DatabaseTests for every test, so each test runs Workspace.Start
 * before taking PublicWorkSpace.DatabaseManager. The row counts, 4 shipped and 3 after one delete,
 * assume no test sees rows that another test added or removed.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.Workflow;
using Xunit;

namespace BackgroundControl.Tests
{
    public class DatabaseTests
    {
        const string Iss = "ISS (ZARYA)";
        readonly DatabaseManager database;

        public DatabaseTests()
        {
            Workspace.Start();
            database = PublicWorkSpace.DatabaseManager;
        }

        /// <summary>
        /// Builds a satellite with the given id from a fixed element set and fixed info (type
        /// Science, nation China), so the save test can check fields after reading them back and
        /// can build a second satellite with the same id.
        /// </summary>
        static satellite NewSatellite(string id)
        {
            Tle tle = new Tle(null,
                "1 88888U          80275.98708465  .00073094  13844-3  66816-4 0    8",
                "2 88888  72.8435 115.9689 0086731  52.6988 110.5714 16.05824518  105");
            satInfo info = new satInfo(id, "Test", 0, "China", new DateTime(2015, 3, 30), DateTime.Now, satEnum.Science);
            return new satellite(info, new satTrack(id, new Orbit(tle)));
        }

        [Fact]
        public void ConnectsFromSettingsAndKeepsAnOpenConnection()
        {
            // A fresh manager must already be linked with an open connection, and relinking it to
            // another file must keep that same connection object and stay linked.
            DatabaseManager manager = new DatabaseManager();
            Assert.True(manager.GetLinkState());
            var connection = manager.GetConnection();
            Assert.Equal(ConnectionState.Open, connection.State);
            manager.LinkDataSource("elsewhere.db");
            Assert.Same(connection, manager.GetConnection());
            Assert.True(manager.GetLinkState());
        }

        [Fact]
        public void ReadsShippedSatellites()
        {
            satellite sat = database.GetSatellite(Iss);
            Assert.Equal("ISS", sat.Info.Name);
            Assert.Equal(satEnum.SpaceStation, sat.Info.Type);
            Assert.StartsWith("1 25544U", sat.Track.Orbit.Tle.Line1);
            Assert.Equal(new DateTime(1998, 11, 20, 6, 40, 0), database.GetInfo(Iss).LanuchTime);
            Assert.True(database.GetOrbit("GOES 16").Period.TotalMinutes > 1400);
            // The list is keyed by the short name; the value is the full id, with two spaces
            // before the bracket.
            Assert.Equal("GPS BIIF-1  (PRN 25)", database.GetSatelliteList()["GPS BIIF-1"]);
            Assert.Equal(4, database.Quary("Select * From TB_SatInfo").Rows.Count);

            // Only GetInfo is held to DataException for an unknown id; the other lookups may fail
            // with any exception.
            Assert.ThrowsAny<Exception>(() => database.GetSatellite("NONE"));
            Assert.Throws<DataException>(() => database.GetInfo("NONE"));
            Assert.ThrowsAny<Exception>(() => database.GetOrbit("NONE"));
        }

        [Fact]
        public void SavesSatelliteAndRefusesDuplicate()
        {
            PublicWorkSpace.satelliteManager.AddSatIntoDB(NewSatellite("TEST 1"));
            satellite read = database.GetSatellite("TEST 1");
            Assert.Equal(satEnum.Science, read.Info.Type);
            Assert.Equal("China", read.Info.Nation);
            Assert.EndsWith("16.05824518  105", read.Track.Orbit.Tle.Line2);
            // Importing a second satellite under an id already stored must fail with
            // DataException.
            Assert.Throws<DataException>(() => database.ImportSatellite(NewSatellite("TEST 1")));
        }

        [Fact]
        public void DeletesSatelliteAndRejectsUnknownId()
        {
            PublicWorkSpace.satelliteManager.DeleteSatFromDB("NOAA 19");
            Assert.ThrowsAny<Exception>(() => database.GetSatellite("NOAA 19"));
            // Four shipped rows minus NOAA 19 leaves 3, and deleting the now unknown id must
            // throw.
            Assert.Equal(3, database.Quary("Select * From TB_SatInfo").Rows.Count);
            Assert.ThrowsAny<Exception>(() => database.DeleteSat("NOAA 19"));
        }

        [Fact]
        public void UpdateInfoKeepsTheElementSet()
        {
            string line1 = database.GetOrbit(Iss).Tle.Line1;
            database.UpdateInfo(new satInfo(Iss, "Zarya", 0, "Russia", new DateTime(1998, 11, 21), DateTime.Now, satEnum.Science));
            satellite sat = database.GetSatellite(Iss);
            Assert.Equal("Zarya", sat.Info.Name);
            Assert.Equal("Russia", sat.Info.Nation);
            Assert.Equal(satEnum.Science, sat.Info.Type);
            Assert.Equal(new DateTime(1998, 11, 21), sat.Info.LanuchTime);
            Assert.Equal(line1, sat.Track.Orbit.Tle.Line1);
            Assert.ThrowsAny<Exception>(() => database.UpdateInfo(new satInfo("NONE", "", 0, "", DateTime.Now, DateTime.Now, satEnum.Others)));
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped again so
            // the caller can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void WithTleUrl(string url, Action action)
        {
            // Runs the action while Setting.ini has the catalogue's base URL replaced by the given
            // one, through Workspace.WithFile.
            Workspace.WithFile("Setting.ini", text => text.Replace("http://www.celestrak.com/NORAD/elements/", url), action);
        }

        [Fact]
        public void UpdatesElementSetsFromTheCatalogue()
        {
            int port = FreePort();
            string folder = Path.GetFullPath(Path.Combine(Workspace.Folder, "../../../../stubs/tle"));
            // Serves the catalogue folder with Python's http.server module on the chosen port;
            // output is redirected so it stays out of the test run.
            Process server = Process.Start(new ProcessStartInfo("python3",
                "-m http.server " + port + " --bind 127.0.0.1 --directory " + folder) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            try
            {
                // Waits for the server by trying to connect up to 100 times, 100 ms apart (about
                // 10 seconds), stopping at the first success.
                for (int i = 0; i < 100; i++)
                {
                    try { new TcpClient("127.0.0.1", port).Close(); break; }
                    catch (SocketException) { Thread.Sleep(100); }
                }
                string noaa = database.GetOrbit("NOAA 19").Tle.Line2;
                WithTleUrl("http://127.0.0.1:" + port + "/", database.UpdateTleOnline);
                string[] catalogue = File.ReadAllLines(Path.Combine(folder, "stations.txt"));
                Assert.Equal(catalogue[1], database.GetOrbit(Iss).Tle.Line1);
                Assert.Equal(catalogue[2], database.GetOrbit(Iss).Tle.Line2);
                Assert.Equal(noaa, database.GetOrbit("NOAA 19").Tle.Line2);
            }
            finally
            {
                // Runs in finally so the server does not outlive a failed assertion.
                server.Kill();
            }
        }

        [Fact]
        public void UpdateWithoutServerThrowsItsOwnException()
        {
            // Nothing listens on a fresh free port, so the download fails and UpdateTleOnline must
            // report it with its own exception carrying exactly this message.
            Exception e = Assert.ThrowsAny<Exception>(() =>
                WithTleUrl("http://127.0.0.1:" + FreePort() + "/", database.UpdateTleOnline));
            Assert.Equal("连接卫星TLE数据库错误", e.Message);
        }

        [Fact]
        public void ReadsSettingsTranslationsAndSharedSymbols()
        {
            Assert.Equal("\\Satellite.db", constPool.GetSettingValue("Database", "Path"));
            // A missing section or key, or an empty section or key name, reads as an empty string
            // rather than null.
            Assert.Equal("", constPool.GetSettingValue("Database", "Missing"));
            Assert.Equal("", constPool.GetSettingValue("MapControlInitialization", "Path"));
            Assert.Equal("", constPool.GetSettingValue("Database", "Tle"));
            Assert.Equal("", constPool.GetSettingValue("", "Path"));
            Assert.Equal("", constPool.GetSettingValue("Database", ""));
            Assert.Equal("气象", constPool.GetTranslation("satEnum")["Weather"]);
            Assert.Equal(9, constPool.GetTranslation("satEnum").Count);
            // An unknown translation name gives null, unlike GetSettingValue's empty string.
            Assert.Null(constPool.GetTranslation("Missing"));
            Assert.Same(constPool.MapSatMarSymbol, constPool.MapSatMarSymbol);
            Assert.Equal("ESRI Default Marker", constPool.MapSatMarSymbol.Font.Name);
            Assert.Equal(1, constPool.MapTrackLineSymbol.Width);
        }
    }
}
