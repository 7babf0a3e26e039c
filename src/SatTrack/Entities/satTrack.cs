using System;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit;
using BackgroundControl.Workflow;
using ESRI.ArcGIS.Geometry;
using System.Reflection;

namespace BackgroundControl.SatTrack.Entities
{
    /// <summary>
    /// 卫星轨道状态，包括初始轨道，实时位置等
    /// </summary>
    public class satTrack
    {
        string satID;
        satOrbitScale curScale;

        /// <summary>
        /// 获取和设置当前比列尺
        /// </summary>
        public satOrbitScale CurScale
        {
            get { return curScale; }
            set { curScale = value; }
        }

        /// <summary>
        /// 卫星轨道
        /// </summary>
        Orbit orbit;

        /// <summary>
        /// 获取或设置卫星轨道
        /// </summary>
        public Orbit Orbit
        {
            get { return orbit; }
            set { orbit = value; }
        }

        /// <summary>
        /// Sentinel meaning "not yet set"; the first GetPosition call fixes the whole-period count,
        /// and every later call measures tt from that same period boundary, even across overloads.
        /// </summary>
        int periodCount = -9999;

        /// <summary>
        /// 卫星追踪对象构造函数
        /// </summary>
        /// <param name="satID">卫星编号</param>
        /// <param name="orbit">卫星轨道</param>
        public satTrack(string satID, Orbit orbit)
        {
            this.satID = satID;
            this.curScale = constPool.iniScale;
            this.orbit = orbit;
        }

        /// <summary>
        /// 计算卫星当前位置
        /// </summary>
        /// <param name="curTime">当前时间</param>
        /// <returns>卫星当前位置</returns>
        public IPoint GetPosition(DateTime curTime, MapProjCoorSysmMode mapPCS=MapProjCoorSysmMode.GCS_WGS1984)
        {
            TimeSpan timeSpan = orbit.TPlusEpoch(curTime);
            if (periodCount==-9999)
            {
                periodCount=(int)(timeSpan.TotalSeconds/orbit.Period.TotalSeconds);
            }
            // Seconds since the start of the period fixed on the first call. Example: with a 6000
            // s period and 15000 s since epoch on that first call, periodCount is 2 and tt is 3000
            // s; a later call at 21000 s gives tt 9000 s, because periodCount is not recomputed.
            double tt=timeSpan.TotalSeconds-periodCount* orbit.Period.TotalSeconds;
            IPoint point = new PointClass();
            var xyz=orbit.GetPosition(curTime);
            var geo = xyz.ToGeo();
            // Earth rotation rate of 7.292e-05 rad/s, converted to degrees, is added to the
            // longitude. At tt = 3000 s that adds about 12.5 degrees.
            double x = Globals.Rad2Deg(geo.Longitude)+ Globals.Rad2Deg(7.292e-05)*tt;
            double y = Math.Abs(Globals.Rad2Deg(geo.Latitude));
            // The altitude is scaled by 1000 and stored in M rather than Z.
            double z = geo.Altitude*1000;
            // Wrapped into [-180, 180) however large the offset has grown.
            x -= 360 * Math.Floor((x + 180) / 360);
            // The latitude's sign is restored from the unshifted latitude.
            if (geo.Latitude < 0)
                y = -y;

            point.X = x;
            point.Y = y;
            point.M = z;
            return point;
        }

        public IPoint GetPosition(DateTime curTime, 
            ISpatialReference geographicReference,
            ISpatialReference projectedReference,
            MapProjCoorSysmMode mapPCS = MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere)
        {
            TimeSpan timeSpan = orbit.TPlusEpoch(curTime);
            if (periodCount == -9999)
            {
                periodCount = (int)(timeSpan.TotalSeconds / orbit.Period.TotalSeconds);
            }
            double tt = timeSpan.TotalSeconds - periodCount * orbit.Period.TotalSeconds;
            IPoint point = new PointClass();
            var xyz = orbit.GetPosition(curTime);
            var geo = xyz.ToGeo();
            double x = Globals.Rad2Deg(geo.Longitude)+ Globals.Rad2Deg(7.292e-05) * tt;
            double y = Math.Abs(Globals.Rad2Deg(geo.Latitude));
            double z = geo.Altitude*1000;
            x -= 360 * Math.Floor((x + 180) / 360);
            if (geo.Latitude < 0)
                y = -y;

            // The point takes the geographic reference before the coordinates are written, so the
            // projected reference projects from it.
            point.Project(geographicReference);
            point.X = x;
            point.Y = y;
            point.M = z;
            point.Project(projectedReference);
            return point;
        }

        /// <summary>
        /// 计算卫星当前位置
        /// </summary>
        /// <param name="curTime">当前时间(与卫星TLE起算时刻的时间差)</param>
        /// <returns>卫星当前位置</returns>
        public IPoint GetPosition(TimeSpan curTime)
        {
            // Unlike the DateTime overloads, curTime here is already the offset from the
            // element-set epoch.
            if (periodCount == -9999)
            {
                periodCount = (int)(curTime.TotalSeconds / orbit.Period.TotalSeconds);
            }
            double tt = curTime.TotalSeconds - periodCount * orbit.Period.TotalSeconds;

            IPoint point = new PointClass();
            // This orbit call takes minutes since epoch.
            var xyz = orbit.GetPosition(curTime.TotalSeconds/60);
            var geo = xyz.ToGeo();
            double x = Globals.Rad2Deg(geo.Longitude) + Globals.Rad2Deg(7.292e-05) * tt;
            double y = Math.Abs(Globals.Rad2Deg(geo.Latitude));
            double z = geo.Altitude * 1000;
            x -= 360 * Math.Floor((x + 180) / 360);
            if (geo.Latitude < 0)
                y = -y;

            point.X = x;
            point.Y = y;
            point.M = z;
            return point;
        }

        /// <summary>
        /// 计算从一个起始时间开始，卫星轨道线
        /// </summary>
        /// <param name="startTime">开始时间</param>
        /// <param name="mapPCS">地图投影系统，默认为WGS1984_web_Mercator_Auxiliary_Sphere</param>
        /// <returns>返回轨道Polyline</returns>
        public IGeometryCollection GetTrackLine(DateTime startTime,
            ISpatialReference geographicReference,
            ISpatialReference projectedReference,
            MapProjCoorSysmMode mapPCS =MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere)
        {
            // The track is one polyline whose paths are separate runs of points split at longitude
            // sign changes.
            IPolyline polyline= new PolylineClass();
            IPointCollection ptc = new PathClass();
            IGeometryCollection gc = polyline as IGeometryCollection;


            // The track covers one orbital period, truncated to whole seconds, sampled every 10 s,
            // plus the start point.
            int periodSeconds = (int)orbit.Period.TotalSeconds;
            int generStep = 10;
            DateTime curtime = startTime;

            IPoint p = GetPosition(curtime, geographicReference, projectedReference, mapPCS);
            ptc.AddPoint(p, Missing.Value, Missing.Value);
            double lastX = 0;
            for (int i = 0; i < periodSeconds; i+= generStep)
            {

                curtime += new TimeSpan(0, 0, generStep);
                p = GetPosition(curtime, geographicReference, projectedReference, mapPCS);
                // A negative product means the sign of X flipped between samples; a jump of more
                // than half the map's width (pi times the Web Mercator sphere's radius) means the
                // flip crossed the 180th meridian. That closes the current path and starts a new
                // one, so no segment is drawn across the map. The check starts with lastX at 0, so
                // the first step never splits.
                if (lastX * p.X < 0 && Math.Abs(lastX - p.X) > Math.PI * 6378137)
                {
                    gc.AddGeometry(ptc as IGeometry,Missing.Value,Missing.Value);
                    ptc = new PathClass();
                }
                // A new path begins with the point that crossed.
                ptc.AddPoint(p, Missing.Value, Missing.Value);
                lastX = p.X;
            }
            // The last open path is always added, even if it holds a single point.
            gc.AddGeometry(ptc as IGeometry, Missing.Value, Missing.Value);
            
            return gc;
        }

        /// <summary>
        /// 计算从一个起始时间开始，卫星轨道线
        /// </summary>
        /// <param name="startTime">开始时间</param>
        /// <returns>返回轨道Polyline</returns>
        public IGeometryCollection GetTrackLine(DateTime startTime,
            MapProjCoorSysmMode mapPCS = MapProjCoorSysmMode.GCS_WGS1984
            )
        {
            IPolyline polyline = new PolylineClass();
            IPointCollection ptc = new PathClass();
            IGeometryCollection gc = polyline as IGeometryCollection;


            int periodSeconds = (int)orbit.Period.TotalSeconds;
            int generStep = 10;
            DateTime curtime = startTime;

            IPoint p = GetPosition(curtime,  mapPCS);
            ptc.AddPoint(p, Missing.Value, Missing.Value);
            double lastX = 0;
            for (int i = 0; i < periodSeconds; i += generStep)
            {

                // Each new DateTime sample is passed to GetPosition, which keeps the shared
                // periodCount state.
                curtime += new TimeSpan(0, 0, generStep);
                p = GetPosition(curtime,  mapPCS);
                // Split only where the flip crosses the 180th meridian, not where it crosses 0.
                if (lastX * p.X < 0 && Math.Abs(lastX - p.X) > 180)
                {
                    gc.AddGeometry(ptc as IGeometry, Missing.Value, Missing.Value);
                    ptc = new PathClass();
                }
                ptc.AddPoint(p, Missing.Value, Missing.Value);
                lastX = p.X;
            }
            gc.AddGeometry(ptc as IGeometry, Missing.Value, Missing.Value);

            return gc;
        }
    }
}
