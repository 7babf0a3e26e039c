using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.GISClient;

namespace BackgroundControl.Workflow
{
    /// <summary>
    /// 三维地图投影坐标系统模式
    /// </summary>
    public enum MapProjCoorSysmMode
    {
        /// <summary>
        /// WGS84 Web墨卡托辅助球面坐标系统
        /// </summary>
        WGS1984_web_Mercator_Auxiliary_Sphere = 0,
        /// <summary>
        /// WGS84地理坐标系统
        /// </summary>
        GCS_WGS1984 = 1,
    }
}
