/*
 * Builds base map layers for the map control. AddAGServerMap connects to the public ArcGIS Online
 * services endpoint by URL and uses GetMapServer to find the world topographic map service. It
 * then wraps that service's default map in a MapServerLayer. AddLocalMap instead loads a raster
 * file whose relative path it reads from the settings file.
 */
using System;

using ESRI.ArcGIS.GISClient;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;

namespace BackgroundControl.Workflow
{
    public class LayerManager
    {
        public ILayer AddAGServerMap()
        {
            string hostOrUrl = "http://services.arcgisonline.com/ArcGIS/services";
            String serviceName = "World_Topo_Map";
            IAGSServerObjectName pAGSSerObjMapServerName = GetMapServer(hostOrUrl, serviceName, false);
            IName pAGSSerObjNam = pAGSSerObjMapServerName as IName;
            IAGSServerObject pAGSSerObj = pAGSSerObjNam.Open() as IAGSServerObject;
            IMapServer pMapServer = pAGSSerObj as IMapServer;

            IMapServerLayer mapServerLayer = new MapServerLayer();
            mapServerLayer.ServerConnect(pAGSSerObjMapServerName, pMapServer.DefaultMapName);
            return mapServerLayer as ILayer;
        }


        public ILayer AddLocalMap()
        {
            RasterLayer rasterLayer = new RasterLayer();
            ((IRasterLayer)rasterLayer).CreateFromFilePath(Environment.CurrentDirectory + constPool.GetSettingValue("MapControlInitialization", "InitialMap"));
            return rasterLayer;
        }
        private IAGSServerObjectName GetMapServer(string pHostOrUrl, string pServiceName, bool pIsLAN)
        {
           
            // A LAN connection names the server by machine, an internet connection by URL.
            IPropertySet pProperSet = new PropertySetClass();
            if (pIsLAN)
                pProperSet.SetProperty("machine", pHostOrUrl);
            else
                pProperSet.SetProperty("url", pHostOrUrl);

            IAGSServerConnectionFactory pAGSServerConFactory = new AGSServerConnectionFactory();
            IAGSServerConnection pAGSServerConnection = pAGSServerConFactory.Open(pProperSet, 0);

            //EnumServerObjectName接口的对象包含所有相关的ArcGIS Server对象.
            IAGSEnumServerObjectName pEnumSvrObjName = pAGSServerConnection.ServerObjectNames;
            pEnumSvrObjName.Reset();
            IAGSServerObjectName pAGSServerObjMapSvrName = pEnumSvrObjName.Next();
            // The name match ignores case, while the type must be exactly "MapServer". When no
            // entry matches, Next returns null at the end of the enumeration, and that null is
            // returned.
            while (true) //遍历查找地图服务
            {
                if (pAGSServerObjMapSvrName == null)
                    break;
                if ((pAGSServerObjMapSvrName.Name.ToLower() == pServiceName.ToLower()) && (pAGSServerObjMapSvrName.Type == "MapServer"))
                {
                    break;
                }
                pAGSServerObjMapSvrName = pEnumSvrObjName.Next();
            }
            return pAGSServerObjMapSvrName;
        }
    }
}
