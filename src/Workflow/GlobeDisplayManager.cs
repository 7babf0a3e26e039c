/*
 * Shows satellites and their orbit lines on a Google Earth plugin globe and steers its camera.
 * Nothing works until the plugin raises PluginReady, which hands over the API object ge and
 * creates the satellites, tracks and loadingSats collections; calls made before that hit null.
 * AddSat queues a satellite with its start position and starts a KML fetch. globeControl_KmlLoaded
 * later dequeues it, places the model and records it in satellites, where MoveSat,
 * SetSatVisibility and DeleteSat find it. DrawTrackline builds line placemarks kept in tracks, and
 * points from the track model use Y as latitude, X as longitude and M as altitude throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;
using BackgroundControl.DataCache;
using BackgroundControl.SatTrack.Entities;

namespace BackgroundControl.Workflow
{
    /// <summary>
    /// Marked COM-visible. PluginReady, which the constructor subscribes to, comes from the
    /// External base class, so all setup waits on that event.
    /// </summary>
    [ComVisible(true)]
    public class GlobeDisplayManager : FC.GEPluginCtrls.External
    {

        #region // 私有变量

        /// <summary>
        /// Browser control that fetches and parses KML; the constructor sets it once.
        /// </summary>
        private FC.GEPluginCtrls.GEWebBrowser globeControl = null;

        /// <summary>
        /// Plugin API object, late-bound through dynamic. It is null until PluginReady, so any
        /// property setter or drawing method used earlier throws a runtime binding error.
        /// </summary>
        private dynamic ge = null;

        /// <summary>
        /// Loaded satellite placemarks by satellite ID; an entry exists only after its KML has
        /// loaded.
        /// </summary>
        public Dictionary<string, dynamic> satellites;
        /// <summary>
        /// Track-line placemarks by satellite ID, filled by DrawTrackline independently of
        /// satellites.
        /// </summary>
        public Dictionary<string, dynamic> tracks;

        // Satellites whose model KML AddSat has fetched and that have not loaded yet, in fetch
        // order, each with the position AddSat worked out for it.
        private Queue<KeyValuePair<satDisplayModel, IPoint>> loadingSats;

        /// <summary>
        /// Source of the satDisplayModel objects that MoveSat and DrawTrackline look up by ID.
        /// </summary>
        private DataCache.DataCache dataCache;

        #endregion

        #region // 共有属性

        /// <summary>
        /// Each visibility property caches its flag and pushes it to the plugin; the getter returns
        /// the cached flag, not the plugin's own state.
        /// </summary>
        private bool isBorderVisible;
        /// <summary>
        /// 国家政区边界可见性
        /// </summary>
        public Boolean IsBorderVisible
        {
            get { return isBorderVisible; }
            set
            {
                isBorderVisible = value;
                ge.getLayerRoot().enableLayerById(ge.LAYER_BORDERS, value);
            }
        }

        private bool isSunVisible;
        /// <summary>
        /// 地球光影可见性
        /// </summary>
        public bool IsSunVisible
        {
            get { return isSunVisible; }
            set 
            {
                isSunVisible = value;
                ge.getSun().setVisibility(value); 
            }
        }

        private bool isAtmosphereVisible;
        /// <summary>
        /// 地球大气层可见性
        /// </summary>
        public Boolean IsAtmosphereVisible
        {
            get { return isAtmosphereVisible; }
            set
            {
                isAtmosphereVisible = value;
                ge.getOptions().setAtmosphereVisibility(value);
            }
        }

        private bool isNavControlVisible;
        /// <summary>
        /// 导航控制面板可见性
        /// </summary>
        public Boolean IsNavControlVisible
        {
            get { return isNavControlVisible; }
            set
            {
                isNavControlVisible = value;
                // The navigation control takes a visibility constant rather than a bool, so the
                // flag is mapped to SHOW or HIDE.
                if (value)
                    ge.getNavigationControl().setVisibility(ge.VISIBILITY_SHOW);
                else
                    ge.getNavigationControl().setVisibility(ge.VISIBILITY_HIDE);
            }
        }

        private bool isGridVisible;
        /// <summary>
        /// 经纬线网格可见性
        /// </summary>
        public Boolean IsGridVisible
        {
            get { return isGridVisible; }
            set
            {
                isGridVisible = value;
                ge.getOptions().setGridVisibility(value);
            }
        }

        #endregion

        #region // Method

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="browser">Google Earth浏览器控件</param>
        public GlobeDisplayManager(FC.GEPluginCtrls.GEWebBrowser browser)
        {
            if (browser == null)
                throw new ArgumentNullException("载入Google Earth浏览器为null");           
            globeControl = browser;
            dataCache = PublicWorkSpace.dataCache;

            // The collections are created here rather than in the constructor, so they stay null
            // until the plugin is ready.
            PluginReady += new EventHandler<FC.GEPluginCtrls.GEEventArgs>((o, e) =>
            {
                // 将Ge挂钩
                ge = e.ApiObject;
                satellites = new Dictionary<string, dynamic>();
                tracks = new Dictionary<string, dynamic>();
                loadingSats = new Queue<KeyValuePair<satDisplayModel, IPoint>>();
                // 修改界面显示
                this.IsBorderVisible = true;
                this.IsAtmosphereVisible = true;
                this.IsGridVisible = true;
                this.IsSunVisible = false;
                // This later assignment wins, so the grid starts hidden even though it was
                // switched on just above.
                this.IsGridVisible = false;
                this.IsNavControlVisible = true;
            });

            // Every fetched KML comes back through this handler, which pairs it with the queue
            // that AddSat fills.
            globeControl.KmlLoaded += new EventHandler<FC.GEPluginCtrls.GEEventArgs>(globeControl_KmlLoaded);
           
        }

        /// <summary>
        /// The fetch started by AddSat completes here later, in the order of the fetches, so the
        /// oldest satellite still loading is the one this KML belongs to.
        /// </summary>
        void globeControl_KmlLoaded(object sender, FC.GEPluginCtrls.GEEventArgs e)
        {
            // Dequeue throws InvalidOperationException if a KML arrives while nothing is queued.
            KeyValuePair<satDisplayModel, IPoint> loaded = loadingSats.Dequeue();
            string curName = loaded.Key.Info.SatID;
            dynamic kmlObject = e.ApiObject;
            // The satellite model is taken as the child at index 1 of the document's features, so
            // the model KML files must keep that layout.
            dynamic placemark = kmlObject.getFeatures().getChildNodes().item(1);
            placemark.setName(curName);
            // Add throws on a repeated ID. AddSat's check against both satellites and the queue
            // keeps that from happening.
            satellites.Add(curName, placemark);
            dynamic geometry = placemark.getGeometry();
            geometry.setAltitudeMode(ge.ALTITUDE_RELATIVE_TO_GROUND);
            // Placed at the position and model size that AddSat worked out for this satellite.
            geometry.getLocation().setLatLngAlt(loaded.Value.Y, loaded.Value.X, loaded.Value.M);
            double curSize = loaded.Key.globeModelSize;
            geometry.getScale().set(curSize, curSize, curSize);
            // The placemark is handed to the control with ParseKmlObject only after it has been
            // named, recorded, placed and scaled.
            globeControl.ParseKmlObject(kmlObject);
        }

        /// <summary>
        /// 设置全球地图相机位置及倾角，方向角
        /// </summary>
        /// <param name="latitude">纬度</param>
        /// <param name="longitude">经度</param>
        /// <param name="altitude">高度</param>
        /// <param name="tilt">相机倾角</param>
        /// <param name="roll">相机方位角</param>
        public void SetCameraPosition(double latitude, double longitude, double altitude, double tilt = 0.0, double roll = 0.0)
        {
            // Copying the current view keeps its other settings, including its tilt unless that is
            // overwritten below; only the given fields change.
            dynamic lookAt = ge.getView().copyAsCamera(ge.ALTITUDE_ABSOLUTE);
            lookAt.setLatitude(latitude);
            lookAt.setLongitude(longitude);
            lookAt.setAltitude(altitude);
            // Tilt is applied only when strictly inside 0 to 360, so the default of 0 keeps the
            // current tilt: 45 is set, while 0 or 360 is ignored. Roll is always set, so the
            // default resets it to 0.
            if (tilt > 0 && tilt < 360)
                lookAt.setTilt(tilt);
            lookAt.setRoll(roll);
            ge.getView().setAbstractView(lookAt); 
        }

        /// <summary>
        /// 设置全球地图相机位置及倾角，方向角
        /// </summary>
        /// <param name="position">轨道要素点对象(IPpoint)</param>
        /// <param name="tilt">相机倾角</param>
        /// <param name="roll">相机方位角</param>
        public void SetCameraPosition(IPoint position, double tilt = 0.0, double roll = 0.0)
        {
            // The point's M value serves as the camera altitude below. If position is not an
            // IMAware, mAware is null and this line throws NullReferenceException.
            IMAware mAware = position as IMAware;
            mAware.MAware = true;

            dynamic lookAt = ge.getView().copyAsCamera(ge.ALTITUDE_ABSOLUTE);
            lookAt.setLatitude(position.Y);
            lookAt.setLongitude(position.X);
            lookAt.setAltitude(position.M);
            if (tilt > 0 && tilt < 360)
                lookAt.setTilt(tilt);
            lookAt.setRoll(roll);
            ge.getView().setAbstractView(lookAt); 
        }

        /// <summary>
        /// 设置全球地图视角倾角
        /// </summary>
        /// <param name="tilt">相机倾角</param>
        public void SetCameraTilt(double tilt)
        {
            // An out-of-range tilt leaves the view untouched. SetCameraPosition is different,
            // because it still moves the camera.
            if (tilt > 0 && tilt < 360)
            {
                dynamic lookAt = ge.getView().copyAsCamera(ge.ALTITUDE_ABSOLUTE);
                lookAt.setTilt(tilt);
                ge.getView().setAbstractView(lookAt); 
            }
        }

        /// <summary>
        /// 设置全球地图视角方位角
        /// </summary>
        /// <param name="roll">相机方位角</param>
        public void SetCameraRoll(double roll)
        {
            // Roll is not range-checked here.
            dynamic lookAt = ge.getView().copyAsCamera(ge.ALTITUDE_ABSOLUTE);
            lookAt.setRoll(roll);
            ge.getView().setAbstractView(lookAt);
        }

        /// <summary>
        /// 将卫星点图层写入全球地图视图
        /// </summary>
        /// <param name="satDisplayModel">卫星显示数据模型</param>
        /// <returns>返回是否成功</returns>
        public bool AddSat(satDisplayModel satDisplayModel)
        {

            // A satellite is refused whether its KML has loaded or is still loading.
            if (satellites.ContainsKey(satDisplayModel.Info.SatID) || loadingSats.Any(s => s.Key.Info.SatID == satDisplayModel.Info.SatID))
            {
                return false;
            }

            try
            {
                // The position at StartTime is worked out before queueing, so the load handler can
                // place the model without recomputing it.
                IPoint position = satDisplayModel.Track.GetPosition(satDisplayModel.StartTime, MapProjCoorSysmMode.GCS_WGS1984);
                // The entry is queued before FetchKml so it is already there when the load event
                // arrives. A true result only means the fetch started.
                loadingSats.Enqueue(new KeyValuePair<satDisplayModel, IPoint>(satDisplayModel, position));
                globeControl.FetchKml(satDisplayModel.UrlPath);
                return true;
            }
            catch
            {
                // A fetch that fails at once never loads, so the satellite leaves the queue.
                loadingSats = new Queue<KeyValuePair<satDisplayModel, IPoint>>(loadingSats.Where(s => s.Key != satDisplayModel));
                // False covers both a refused duplicate and a fetch that failed to start.
                return false;
            }
        }

        /// <summary>
        /// 将卫星点重新定位
        /// </summary>
        /// <param name="satID">卫星ID</param>
        public void MoveSat(string satID)
        {
            // The model is looked up in the data cache, not in satellites. A model with
            // isGlobeSatVisible false is skipped, and so is one whose KML has not loaded.
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            if (satDisplayModel.isGlobeSatVisible)
            {
                if (!satellites.ContainsKey(satDisplayModel.Info.SatID))
                    return;
                // The displayed time is StartTime plus the time manager's offset. For example, a
                // start of 12:00 with an offset of 10 minutes puts the satellite where its track
                // is at 12:10.
                DateTime time = satDisplayModel.StartTime + PublicWorkSpace.timeManager.TimeSpan;
                IPoint position = satDisplayModel.Track.GetPosition(time, MapProjCoorSysmMode.GCS_WGS1984);
                // Only the location changes; the altitude mode and scale set when the KML loaded
                // stay as they are.
                dynamic geometry = satellites[satDisplayModel.Info.SatID].getGeometry();
                geometry.getLocation().setLatitude(position.Y);
                geometry.getLocation().setLongitude(position.X);
                geometry.getLocation().setAltitude(position.M);
            }
        }

        /// <summary>
        /// 将卫星点重新定位
        /// </summary>
        /// <param name="satIDList">卫星ID列表</param>
        public void MoveSat(List<string> satIDList)
        {
            // Each ID goes through the single-ID overload, so its checks apply to each satellite
            // separately.
            foreach (string satID in satIDList)
                MoveSat(satID);
        }

        /// <summary>
        /// 绘制卫星轨道线
        /// </summary>
        /// <param name="satID">卫星ID</param>
        public void DrawTrackline(string satID)
        {
            // An ID that is already drawn is skipped, so repeated calls add nothing.
            if (tracks.ContainsKey(satID))
                return;
            // 创建容器
            dynamic folder = ge.createPlacemark("");
            folder.setName(satID);
            // 加入地图显示层
            tracks.Add(satID, folder);
            // 创建卫星轨道线
            dynamic placemark = ge.createLineString("");
            // 初始化轨道线数据
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            // The line is built once from the track at StartTime and is not redrawn when MoveSat
            // advances the time.
            IGeometryCollection geometries = satDisplayModel.Track.GetTrackLine(satDisplayModel.StartTime, MapProjCoorSysmMode.GCS_WGS1984);
            IPointCollection points = geometries as IPointCollection;
            for (int i = 0; i < points.PointCount; i++)
            {
                IPoint point = points.get_Point(i);
                // Each vertex is pushed with Y as latitude, X as longitude and M as altitude,
                // matching the satellite placement.
                placemark.getCoordinates().pushLatLngAlt(point.Y, point.X, point.M);
            }
            // 修改轨道线的格式和类型
            placemark.setAltitudeMode(ge.ALTITUDE_RELATIVE_TO_GROUND);
            folder.setGeometry(placemark);
            // A fresh style is attached first, so that its line style can then be read and set.
            folder.setStyleSelector(ge.createStyle(""));
            var lineStyle = folder.getStyleSelector().getLineStyle();
            lineStyle.setWidth(10);
            lineStyle.getColor().set("9900ffff");
            // 添加到地图
            ge.getFeatures().appendChild(folder);
        }

        /// <summary>
        /// 绘制卫星轨道线
        /// </summary>
        /// <param name="satIDList">卫星ID列表</param>
        public void DrawTrackline(List<string> satIDList)
        {
            foreach (string satID in satIDList)
                DrawTrackline(satID);
        }

        /// <summary>
        /// 将卫星点设置为可见或隐藏
        /// </summary>
        /// <param name="satID">卫星ID</param>
        /// <param name="isVisible">是否可见</param>
        public void SetSatVisibility(string satID, bool isVisible)
        {
            // IDs that are unknown or still loading are ignored, and the plugin takes 1 or 0 here.
            // Hiding a placemark does not change isGlobeSatVisible, so MoveSat keeps moving it.
            if (satellites.ContainsKey(satID))
            {
                if (isVisible)
                {
                    satellites[satID].setVisibility(1);
                }
                else
                {
                    satellites[satID].setVisibility(0);
                }
            }
        }

        /// <summary>
        /// 将卫星轨迹线设置为可见或隐藏
        /// </summary>
        /// <param name="satID">卫星ID</param>
        /// <param name="isVisible">是否可见</param>
        public void SetTrackVisibility(string satID, bool isVisible)
        {
            // Works the same way as SetSatVisibility, but over tracks.
            if (tracks.ContainsKey(satID))
            {
                if (isVisible)
                {
                    tracks[satID].setVisibility(1);
                }
                else
                {
                    tracks[satID].setVisibility(0);
                }
            }
        }

        /// <summary>
        /// 根据卫星ID，删除卫星
        /// </summary>
        /// <param name="satID">卫星ID</param>
        public void DeleteSat(string satID)
        {
            // A satellite whose KML is still loading is neither in satellites nor removed from the
            // queue, so it still appears once its load finishes.
            if (satellites.ContainsKey(satID))
            {
                var placemark = satellites[satID];
                // The ID is forgotten too, so AddSat and DrawTrackline can add it again.
                ge.getFeatures().removeChild(placemark);
                satellites.Remove(satID);
            }
            // The track is removed whether or not the satellite model was loaded.
            if (tracks.ContainsKey(satID))
            {
                var track = tracks[satID];
                ge.getFeatures().removeChild(track);
                tracks.Remove(satID);
            }
        }

        /// <summary>
        /// 删除全部卫星
        /// </summary>
        public void DeleteAllSat()
        {
            // Both dictionaries are emptied, so every ID can be added again.
            foreach (var placemark in satellites.Values)
            {
                // Placemarks are removed from the globe while the dictionaries still hold them.
                // Clearing first would leave them on the globe with no reference left.
                ge.getFeatures().removeChild(placemark);
            }

            foreach (var track in tracks.Values)
                ge.getFeatures().removeChild(track); 
            // Satellites still waiting in loadingSats are not cleared, so they are still placed
            // when their KML loads.
            satellites.Clear();
            tracks.Clear();
        }

        #endregion

    }
}
