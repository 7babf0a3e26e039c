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
    /// 时间流动方向
    /// </summary>
    public enum TimeFlowDirection
    {
        /// <summary>
        /// 正向流动
        /// </summary>
        Forward = 1,
        /// <summary>
        /// 逆向流动
        /// </summary>
        Backward = -1,
    }

    /// <summary>
    /// 时间流动倍率
    /// </summary>
    public enum TimeFlowSpeed
    {
        /// <summary>
        /// 正常速度
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 进度条拖动
        /// </summary>
        TenSeconds = 10,
        /// <summary>
        /// 前进后退，近距离
        /// </summary>
        OneMinutes = 60,
        /// <summary>
        /// 前进后退，中距离
        /// </summary>
        FifteenMinutes = 900,
        /// <summary>
        /// 前进后退，远距离
        /// </summary>
        ThirtyMinutes = 1800,
        /// <summary>
        /// 前进后退，极距离
        /// </summary>
        OneHour = 3600,
    }

    /// <summary>
    /// 时间管理模式
    /// </summary>
    public enum TimeMode
    {
        /// <summary>
        /// 真实时间
        /// </summary>
        RealTime = 0,
        /// <summary>
        /// 模拟时间
        /// </summary>
        Simulation = 1,
    }
}
