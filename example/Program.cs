/*
 * Builds a 1000×500 window with a map control on the left and a globe browser filling the rest,
 * and initialises the shared PublicWorkSpace with both. It adds a local map layer, then loads each
 * satellite id the database lists, sets its globe model file and size, and shows it with its track
 * line. It starts the clock and runs the form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.Workflow;
using ESRI.ArcGIS.Controls;
using FC.GEPluginCtrls;

namespace BackgroundControl.Example
{
    /// <summary>
    /// An example caller: a form with a map control and a globe browser control, on which the
    /// library shows every satellite of the database on a running clock.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form { Text = "BackgroundControl", Width = 1000, Height = 500 };
            AxMapControl map = new AxMapControl { Dock = DockStyle.Left, Width = 500 };
            GEWebBrowser globe = new GEWebBrowser { Dock = DockStyle.Fill };
            // The Fill control is added before the Left one, so docking gives the map its
            // 500-pixel strip and the globe the remainder.
            form.Controls.Add(globe);
            form.Controls.Add(map);

            // Runs before any PublicWorkSpace manager below is used.
            PublicWorkSpace.Initlize(ref map, ref globe);
            map.AddLayer(PublicWorkSpace.layerManager.AddLocalMap(), 0);
            foreach (string satId in PublicWorkSpace.DatabaseManager.GetSatelliteList().Values)
            {
                PublicWorkSpace.satelliteManager.AddSatFromDB(satId);
                satDisplayModel model = PublicWorkSpace.dataCache.SatDisplayModelCollection[satId];
                // The model is read after AddSatFromDB for the same id, and its model file and
                // size are set before AddSat hands it to the globe.
                model.UrlPath = Path.Combine(Environment.CurrentDirectory, "SatModel.kml");
                model.globeModelSize = 50000;
                PublicWorkSpace.globeDisplayManager.AddSat(model);
                PublicWorkSpace.globeDisplayManager.DrawTrackline(satId);
                Console.WriteLine("Showing " + satId);
            }
            // The clock starts before Application.Run, which blocks until the form closes.
            PublicWorkSpace.timeManager.Start();
            Application.Run(form);
        }
    }
}
