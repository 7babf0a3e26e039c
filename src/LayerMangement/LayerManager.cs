/*
 * Wraps the creation of basemap layers: one from a named map service on a remote ArcGIS server,
 * one from a local raster file. AddAGServerMap calls GetMapServer to connect to the server and
 * find the service by name, then opens it and binds a new map server layer to the service's
 * default map. The caller gets back a layer that has not yet been added to any map.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.GISClient;
using ESRI.ArcGIS.esriSystem;
using System;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using System.Windows.Forms;
using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.Analyst3D;
using stdole;
namespace BackgroundControl.LayerMangement
{
    public class LayerManager
    {
        /// <summary>
        /// 添加网络地图服务
        /// </summary>
        /// <returns></returns>
        public ILayer AddAGServerMap()
        {
            // Any failure, including a service that cannot be found or reached, is swallowed, and
            // the caller receives null instead of an exception.
            try
            {
                

                string pHostOrUrl;
                string pServiceName;
                pHostOrUrl = "http://services.arcgisonline.com/ArcGIS/services";
                pServiceName = "World_Topo_Map";

                // false selects the "url" connection property, which suits a full internet address
                // like the one above, instead of a LAN machine name.
                IAGSServerObjectName pAGSServerObjectName = GetMapServer( pHostOrUrl, pServiceName, false );
                IName pName= (IName)pAGSServerObjectName;
                // When GetMapServer found no match it returned null, so the Open call here throws
                // and the catch below turns that into a null result.
                IAGSServerObject pAGSServerObject = (IAGSServerObject)pName.Open();
                
                IMapServer pMapServer = (IMapServer)pAGSServerObject;
                IMapServerLayer pMapServerLayer = new MapServerLayerClass();

                // Binds the layer to the server connection and to the map the service reports as
                // its default, so the caller needs no map name.
                pMapServerLayer.ServerConnect (pAGSServerObjectName, pMapServer.DefaultMapName);

                return pMapServerLayer as ILayer;
            }
            catch
            {
                return null;
            }
        }

        public ILayer AddLocalMap()
        {
            RasterLayer pRasterLayer = new RasterLayerClass();
            // The raster path comes from the InitialMap setting under MapControlInitialization,
            // which is relative to the working directory; unlike AddAGServerMap, load errors are
            // not caught here.
            string filePath = Environment.CurrentDirectory + BackgroundControl.Workflow.constPool.GetSettingValue("MapControlInitialization","InitialMap");
            ((IRasterLayer)pRasterLayer).CreateFromFilePath(filePath);
            return pRasterLayer;

        }

        /// <summary>
        /// Returns the first server object whose name equals pServiceName (compared
        /// case-insensitively) and whose type is exactly "MapServer", or null once the enumeration
        /// runs out.
        /// </summary>
        private IAGSServerObjectName GetMapServer(string pHostOrUrl, string pServiceName, bool pIsLAN)
        {
            IPropertySet pPropSet = new PropertySetClass();
            // pIsLAN picks which connection property carries pHostOrUrl: "machine" for a host
            // name, "url" for a web address.
            if (pIsLAN)
                pPropSet.SetProperty("machine", pHostOrUrl);
            else
                pPropSet.SetProperty("url", pHostOrUrl);
            IAGSServerConnectionFactory pAGSServerConFact = new AGSServerConnectionFactoryClass();
            IAGSServerConnection pAGSServerCon = pAGSServerConFact.Open(pPropSet, 0);
            IAGSEnumServerObjectName pAGSEnumSvrObjName = pAGSServerCon.ServerObjectNames;
            // Reset puts the enumerator before the first entry so the first Next call returns the
            // first service.
            pAGSEnumSvrObjName.Reset();
            IAGSServerObjectName pAGSServerObjName = pAGSEnumSvrObjName.Next();

            while (pAGSServerObjName != null)
            {
                // Both sides are lowercased, so "world_topo_map" and "World_Topo_Map" both match,
                // while the type check skips other server object types that share the name.
                if (pAGSServerObjName.Name.ToLower() == pServiceName.ToLower() && pAGSServerObjName.Type == "MapServer")
                {
                    break;
                }
                pAGSServerObjName = pAGSEnumSvrObjName.Next();
            }
            return pAGSServerObjName;
        }

    }
}
