/*
 * Holds the two shared collections the program works from: display models for tracked satellites
 * and map layers. Both are created empty in the constructor and exposed through getters only, so
 * callers can fill them but cannot replace them.
 */
using BackgroundControl.Common;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.Workflow;
using ESRI.ArcGIS.Carto;
namespace BackgroundControl.DataCache
{
    public class DataCache
    {
        private DataCollection<satDisplayModel> satDisplayModelCollection;
        private DataCollection<ILayer> layerCollection;
        public DataCollection<satDisplayModel> SatDisplayModelCollection { get { return satDisplayModelCollection; } }
        public DataCollection<ILayer> LayerCollection { get { return layerCollection; } }

        public DataCache()
        {
            satDisplayModelCollection = new DataCollection<satDisplayModel>();
            layerCollection = new DataCollection<ILayer>();
        }
    }
}
