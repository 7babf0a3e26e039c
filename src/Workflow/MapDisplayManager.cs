/*
 * Drives the 2D map view: basemap and data layers on the shared map control, plus one moving
 * symbol and one track line per satellite. Satellite graphics live in a single graphic tracker
 * bound to the map, and the tracker IDs returned by AddSat are stored on each satellite's display
 * model in the shared data cache. Every later call looks the model up by satellite ID and acts
 * through those stored IDs, so AddSat must run before a satellite is moved, redrawn, shown,
 * highlighted, re-symbolised or deleted. Positions and track lines come from the model's track at
 * StartTime plus the time manager's elapsed span, and they are projected to Web Mercator when the
 * map uses that system.
 */
using BackgroundControl.Common;
using BackgroundControl.SatTrack.Entities;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.Geometry;
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Analyst3D;
namespace BackgroundControl.Workflow
{
    /// <summary>
    /// 二维控制器
    /// </summary>
    public class MapDisplayManager//二维地图展示类，包括底图、卫星位置等渲染
    {
        private ESRI.ArcGIS.Controls.AxMapControl mapControl;
        private DataCache.DataCache dataCache;
        /// <summary>
        /// Holds every satellite symbol and track line as separate tracker graphics, each addressed
        /// by its own integer ID.
        /// </summary>
        private IGraphicTracker mapSatTracker;
        private IGraphicsContainer mapTracklineContrainer = null;
        private ESRI.ArcGIS.Controls.IMapControl3 mapControl3;
        private IMap pMap;

        private IActiveView mapActiveView;

        /// <summary>
        /// Parallel to the map's layer order: index 0 is the top layer, matching the index 0 used
        /// when a layer is added.
        /// </summary>
        private List<string> layersName;

        /// <summary>
        /// Chooses whether positions and track lines are requested through the
        /// geographic-to-Web-Mercator overloads or the plain ones.
        /// </summary>
        private MapProjCoorSysmMode mapProjCoorSysm;

        private ISpatialReference geographicReference;
        private ISpatialReference webMercatorReference;

        /// <summary>
        /// 二维控制器构造函数，使用PublicWorkSpace中的地图控件和数据缓存
        /// </summary>
        public MapDisplayManager()
        {
            // Both objects are shared through PublicWorkSpace, so other parts of the program see
            // the same map control and cache.
            mapControl = PublicWorkSpace.mapControl;
            dataCache = PublicWorkSpace.dataCache;
            layersName = new List<string>();
            mapSatTracker = new GraphicTrackerClass();
            // Binds the tracker to the map now held by the control.
            mapSatTracker.Initialize(mapControl.Map);
            // The pair that the Web Mercator branch projects between.
            ISpatialReferenceFactory spatialReferenceFactory = new SpatialReferenceEnvironmentClass();
            geographicReference = spatialReferenceFactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_WGS1984);
            webMercatorReference = spatialReferenceFactory.CreateProjectedCoordinateSystem((int)esriSRProjCS3Type.esriSRProjCS_WGS1984WebMercatorMajorAuxSphere);
        }

        /// 向二维地图中添加图层
        ///
        /// <param name="path">图层文件的路径</param>
        /// <param name="isRaster">图层文件的类型，栅格图形文件或矢量图形文件</param>
        public void AddLayer(string path, bool isRaster)
        {
            try
            {
                // Raster files become a raster layer inserted at the top; anything else is loaded
                // as a shapefile from its folder and file name.
                if (isRaster)
                {
                    IRasterLayer ipRaslayer = new RasterLayerClass();
                    ipRaslayer.CreateFromFilePath(path);
                    ILayer ipLayer = ipRaslayer as ILayer;
                    mapControl.AddLayer(ipLayer, 0);
                    // The list stores only the file name without its extension, and DeleteLayer
                    // later looks layers up by that name.
                    layersName.Insert(0, System.IO.Path.GetFileNameWithoutExtension(path));
                }
                else
                {
                    mapControl.AddShapeFile(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileName(path));
                    layersName.Insert(0, System.IO.Path.GetFileNameWithoutExtension(path));
                }
               
            }
            catch
            {
                // A layer that fails to load leaves both the map and layersName unchanged, and no
                // error reaches the caller.
                return;
            }
        }

        public void DeleteLayer(string layerName) 
        {
            // The list position is used directly as the map layer index, so this relies on
            // layersName staying in step with the map control's layer order.
            int index = layersName.IndexOf(layerName);
            mapControl.DeleteLayer(index);
            layersName.RemoveAt(index);
        }

        public void ClearLayers()
        {
            mapControl.ClearLayers();
            layersName.Clear();
        }

        /// <summary>
        /// 添加卫星到二维视图中
        /// </summary>
        /// <param name="satDisplayModel"></param>
        /// <param name="mapSatID"></param>
        /// <param name="mapTrackLineID"></param>
        public void AddSat(satDisplayModel satDisplayModel , out int mapSatID, out int mapTrackLineID)
        {
            // The line element only carries the track geometry until it is handed to the tracker;
            // it is never added to a graphics container.
            ILineElement ipLineEle = new LineElementClass();
            IElement ipElement = ipLineEle as IElement;

            //添加卫星到跟踪器中
            IGraphicTrackerSymbol trackerSymbol;
            trackerSymbol = mapSatTracker.CreateSymbol(satDisplayModel.mapSatMarSymbol1 as
                ESRI.ArcGIS.Display.ISymbol, null);



            // The symbol starts at the StartTime position. The returned ID is saved on the model
            // because every later call looks the satellite up by it.
            // Web Mercator maps take the projected position, as MoveSat does.
            IPoint ipPoint = mapProjCoorSysm == MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere
                ? satDisplayModel.Track.GetPosition(satDisplayModel.StartTime, geographicReference, webMercatorReference, mapProjCoorSysm)
                : satDisplayModel.Track.GetPosition(satDisplayModel.StartTime, mapProjCoorSysm);
            mapSatID = mapSatTracker.Add(ipPoint, trackerSymbol);
            satDisplayModel.mapSatId = mapSatID;
            mapSatTracker.SetScaleMode(mapSatID, esriGTScale.esriGTScaleAuto); //设置卫星模型随着地图进行缩放 

            IGeometryCollection ipGeoCol = null;
            if (mapProjCoorSysm == MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere)
            {
                // The track line is built from StartTime, just like the initial position, so the
                // symbol and its line start together.
                ipGeoCol = satDisplayModel.Track.GetTrackLine(satDisplayModel.StartTime, geographicReference, webMercatorReference, this.mapProjCoorSysm);
            }
            else
            {
                ipGeoCol = satDisplayModel.Track.GetTrackLine(satDisplayModel.StartTime, this.mapProjCoorSysm);
            }
            ipElement.Geometry = ipGeoCol as IGeometry;

            //设置轨迹线的样式
            IGraphicTrackerSymbol gtSymbol = mapSatTracker.CreateSymbol(satDisplayModel.MapTrackLineSymbol as 
                ESRI.ArcGIS.Display.ISymbol, null);
            // The track line gets its own tracker ID, separate from the satellite symbol, so each
            // can be hidden or highlighted on its own.
            mapTrackLineID = mapSatTracker.Add(ipElement.Geometry, gtSymbol);
            satDisplayModel.mapTrackLineId = mapTrackLineID;


        }

        public void MoveSat(string satID)
        {
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            // Hidden satellites are skipped, so their symbol stays where it was until
            // SetSatVisible moves it again.
            if (satDisplayModel.isMapSatVisible)
            {
                // For example, a StartTime of 00:00 plus an elapsed span of 90 minutes places the
                // satellite at its 01:30 position.
                DateTime time = satDisplayModel.StartTime +
                    PublicWorkSpace.timeManager.TimeSpan;
                IPoint ipPoint;
                if (mapProjCoorSysm == MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere)
                {
                    ipPoint = satDisplayModel.Track.GetPosition(time, 
                        geographicReference, webMercatorReference, mapProjCoorSysm);
                }
                else
                {
                    ipPoint = satDisplayModel.Track.GetPosition(time, mapProjCoorSysm);
                }
                // The point's M value is passed as the third coordinate.
                mapSatTracker.MoveTo(satDisplayModel.mapSatId, ipPoint.X, ipPoint.Y, ipPoint.M);
            }
        }

        public void MoveSat(List<string> satIDList)
        {
            // Suspending updates while all the moves are applied lets the tracker redraw once when
            // updates resume, not once per satellite.
            mapSatTracker.SuspendUpdate = true;
            foreach (string satID in satIDList)
            {
                MoveSat(satID);
            }
            mapSatTracker.SuspendUpdate = false;
        }


        public void DrawTrackline(string satID)
        {
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            // Drawn from the current simulated time, in place of the line drawn before.
            DateTime time = satDisplayModel.StartTime + PublicWorkSpace.timeManager.TimeSpan;
            IGeometryCollection ipGeoCol;
            if (mapProjCoorSysm == MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere)
            {
                ipGeoCol = satDisplayModel.Track.GetTrackLine(time, geographicReference, webMercatorReference, mapProjCoorSysm);
            }
            else
            {
                ipGeoCol = satDisplayModel.Track.GetTrackLine(time, mapProjCoorSysm);
            }
            // ReplaceGeometry keeps the same tracker ID, so visibility and highlight settings on
            // the line stay attached to it.
            mapSatTracker.ReplaceGeometry(satDisplayModel.mapTrackLineId, ipGeoCol as IGeometry);
        }

        public void DrawTrackline(List<string> satIDList)
        {
            // Each satellite is redrawn with its own call, and tracker updates are not suspended
            // here as they are in the list form of MoveSat.
            foreach (string satID in satIDList)
            {
                DrawTrackline(satID);
            }
        }

        public void SetSatVisible(string satID, bool isVisible)
        {
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            satDisplayModel.isMapSatVisible = isVisible;
            mapSatTracker.SetVisible(satDisplayModel.mapSatId, isVisible);
            IPoint ipPoint;
            DateTime time;
            // MoveSat skipped the satellite while its isMapSatVisible flag was not set, so the
            // symbol is placed at the current simulated time here.
            time = satDisplayModel.StartTime + PublicWorkSpace.timeManager.TimeSpan;
            if (mapProjCoorSysm == MapProjCoorSysmMode.WGS1984_web_Mercator_Auxiliary_Sphere)
            {
                ipPoint = satDisplayModel.Track.GetPosition(time, geographicReference, webMercatorReference, mapProjCoorSysm);
            }
            else
            {
                ipPoint = satDisplayModel.Track.GetPosition(time, mapProjCoorSysm);
            }
            

            mapSatTracker.MoveTo(satDisplayModel.mapSatId, ipPoint.X, ipPoint.Y, ipPoint.M);
        }
        public void SetTrackLineVisible(string satID, bool isVisible)    
        {
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            // The flag is only stored here; DrawTrackline does not check it and redraws hidden
            // lines too.
            satDisplayModel.isMapTrackLineVisible = isVisible;
            mapSatTracker.SetVisible(satDisplayModel.mapTrackLineId, isVisible);
        }


        public void HighlightSat(string satID, bool isHighlight)
        { 
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            mapSatTracker.Highlight(satDisplayModel.mapSatId, isHighlight);
        
        }

        public void HighlightTrackLine(string satID, bool isHighlight)    
        {
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            mapSatTracker.Highlight(satDisplayModel.mapTrackLineId, isHighlight);
        }
        public void DeleteSat(string satID)
        { 
            // Both tracker graphics are removed, but the model stays in the data cache with its
            // old IDs.
            mapSatTracker.Remove(dataCache.SatDisplayModelCollection[satID].mapSatId);
            mapSatTracker.Remove(dataCache.SatDisplayModelCollection[satID].mapTrackLineId);           
        }
        /// <summary>
        /// 删除所有的卫星及信关站
        /// </summary>
        public void DeleteAllSat()
        {
            // Clears every graphic in the tracker, including all track lines, while the display
            // models keep their now stale IDs.
            mapSatTracker.RemoveAll();
        }

        public void SetSatSymbol(string satID, ICharacterMarkerSymbol mapSatMarSymbol)
        {
            satDisplayModel satDisplayModel = dataCache.SatDisplayModelCollection[satID];
            // The symbol is stored on the model first and the tracker symbol is then built from
            // that stored value.
            satDisplayModel.MapSatMarSymbol = mapSatMarSymbol;
            IGraphicTrackerSymbol mapSatGTSymbol = mapSatTracker.CreateSymbol(satDisplayModel.MapSatMarSymbol as 
                ESRI.ArcGIS.Display.ISymbol, null);
            mapSatTracker.SetSymbol(satDisplayModel.mapSatId, mapSatGTSymbol);   
        }
    }
}
