/*
 * Extends a satellite with the display state the 2D map and 3D globe views need for it: drawing
 * record ids, visibility flags, marker and track line symbols, track scale and time mode. The
 * constructor turns every view on and takes the default symbols and track scale from constPool. It
 * also builds its own red circle marker and starts in real time from the current clock. The two
 * ChangeTimeMode overloads later switch the model between real time and a simulation that runs
 * from a chosen start.
 */
using System;
using BackgroundControl.Workflow;

using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Analyst3D;


namespace BackgroundControl.SatTrack.Entities
{
    /// <summary>
    /// 卫星信息显示Model，把附加数据添加在这里
    /// </summary>
    public class satDisplayModel : satellite
    {
        //mapSat：2d地图上卫星显示记录，自定义卫星有效
        public int mapSatId;
        //mapSatTrackLine：2d地图上卫星运行轨迹显示记录，自定义卫星无效
        public int mapTrackLineId;
        //globeSat：3d地图上卫星显示记录，自定义卫星有效
        public int globeSatId;
        //globeSatTrackLine：3d地图上卫星运行轨迹显示记录，自定义卫星无效
        public int globeTrackLineId;
        //地图上卫星和轨迹显示flag
        public bool isMapSatVisible;
        public bool isMapTrackLineVisible;
        //3d地球上卫星和轨迹显示flag
        public bool isGlobeSatVisible;
        public bool isGlobeTracklineVisible;

        public satOrbitScale tracklineScale;
        private ICharacterMarkerSymbol mapSatMarSymbol;
        public ISimpleMarkerSymbol mapSatMarSymbol1;
        public ICharacterMarkerSymbol MapSatMarSymbol
        {
            get { return mapSatMarSymbol; }
            set { mapSatMarSymbol = value; }
        }
        private ILineSymbol mapTrackLineSymbol;
        public ILineSymbol MapTrackLineSymbol
        {
            get { return mapTrackLineSymbol; }
            set { mapTrackLineSymbol = value; }
        }
        private ICharacterMarker3DSymbol globeCharMarSymbol;
        //forGlobe
        public ICharacterMarker3DSymbol GlobeCharMarSymbol { set { globeCharMarSymbol = value; } }
        //对同一颗卫星追踪过程中的时间管理记录
        private TimeMode timeMode;
        private DateTime startTime;
        public TimeMode TimeMode { get { return timeMode; } set { timeMode = value; } }
        public DateTime StartTime { get { return startTime; } set { startTime = value; } }

        public double globeModelSize;
        private string urlPath;
        public string UrlPath { get { return urlPath; } set { urlPath = value; } }

        public satDisplayModel(satellite sat): base(sat)
        {
            isGlobeSatVisible = true;
            isMapSatVisible = true;
            isMapTrackLineVisible = true;
            isGlobeTracklineVisible = true;
            //convert constPool[publicWorkSpace] to local[satDisplayModel--StaticMemberExitsAll]
            if (mapSatMarSymbol == null) mapSatMarSymbol = constPool.MapSatMarSymbol;
            if (mapTrackLineSymbol == null) mapTrackLineSymbol = constPool.MapTrackLineSymbol;
            if (mapSatMarSymbol1 == null)
            {
                // Unlike the shared symbols above, this circle marker is created per model, in RGB
                // 220,0,0 at size 10.
                mapSatMarSymbol1 = new SimpleMarkerSymbolClass();
                mapSatMarSymbol1.Style = esriSimpleMarkerStyle.esriSMSCircle;
                IColor color = new RgbColorClass() { Red = 220, Green = 0, Blue = 0 };
                mapSatMarSymbol1.Color = color;                
                mapSatMarSymbol1.Size = 10;
            }

            tracklineScale = constPool.trackLineIniScale;

            timeMode = TimeMode.RealTime;
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// Switches to real time and resets the clock reference to the current moment.
        /// </summary>
        public void ChangeTimeMode(TimeMode timeMode = TimeMode.RealTime)
        {
            this.timeMode = TimeMode.RealTime;
            this.startTime = DateTime.Now;
        }
        /// <summary>
        /// Switches to simulation and keeps the given moment as the start time.
        /// </summary>
        public void ChangeTimeMode(DateTime startTime, TimeMode timeMode = TimeMode.Simulation)
        {
            this.timeMode = TimeMode.Simulation;
            this.startTime = startTime;
        }
    }
}
