/*
 * Coordinates adding and removing satellites across the database manager, the shared data cache
 * and the map display manager, all reached through PublicWorkSpace. Adding builds a display model
 * from the satellite, sets it to real time starting now, stores it in the cache under the
 * satellite ID and only then has the map draw it, which fills in the model's map satellite and
 * track-line IDs. Removing clears the map before the cache, and the database methods only forward
 * to DatabaseManager.
 */
using System;
using System.Collections.Generic;
using BackgroundControl.SatTrack;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.SatTrack.Algorithm;
using BackgroundControl.SatTrack.Algorithm.OrbitModel;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;
using BackgroundControl.DataCache;

namespace BackgroundControl.Workflow
{
    /// <summary>
    /// 卫星管理类
    /// </summary>
    public class SatelliteManager
    {
        private DataCache.DataCache dataCache;//数据缓存
        private DatabaseManager databaseManager;//数据库管理类

        public SatelliteManager()
        {
            // The cache and database manager are captured once here, so PublicWorkSpace must have
            // them set before construction; the map display manager is read from PublicWorkSpace
            // on every call instead.
            dataCache = PublicWorkSpace.dataCache;
            databaseManager = PublicWorkSpace.DatabaseManager;
        }

        /// <summary>
        /// 从数据库添加一颗卫星并显示
        /// </summary>
        /// <param name="satId">航天器ID</param>
        public void AddSatFromDB(string satId)
        {
            satellite sat = databaseManager.GetSatellite(satId);//从数据库读取航天器
            satDisplayModel dsm = new satDisplayModel(sat);//创建显示方案
            dsm.TimeMode = TimeMode.RealTime;//显示模式
            dsm.StartTime = DateTime.Now;//显示时间
            // Keyed by the ID that was asked for, while AddSatFromUI keys by sat.Info.SatID.
            dataCache.SatDisplayModelCollection.Add(satId, dsm);//添加显示方案到缓存中
            //显示航天器
            PublicWorkSpace.mapDisplayManager.AddSat(dsm, out dsm.mapSatId, out dsm.mapTrackLineId);
        }

        /// <summary>
        /// 从数据库添加一组卫星并显示
        /// </summary>
        /// <param name="satID">航天器ID列表</param>
        public void AddSatFromDB(List<string> satID)
        {
            // Adds one at a time; if one ID fails, the earlier ones stay added and the rest are
            // not tried.
            foreach (string id in satID)
            {
                AddSatFromDB(id);
            }
        }

        /// <summary>
        /// 从前台建立起的卫星显示
        /// </summary>
        /// <param name="sat">卫星显示对象</param>
        public void AddSatFromUI(satellite sat)
        {
            //生成显示方案
            satDisplayModel dsm = new satDisplayModel(sat);
            dsm.TimeMode = TimeMode.RealTime;
            dsm.StartTime = DateTime.Now;
            //将显示方案添加到缓存中
            dataCache.SatDisplayModelCollection.Add(sat.Info.SatID, dsm);
            //调用显示方法
            PublicWorkSpace.mapDisplayManager.AddSat(dsm, out dsm.mapSatId, out dsm.mapTrackLineId);
        }

        /// <summary>
        /// 卫星加入数据库
        /// </summary>
        public void AddSatIntoDB(satellite sat)
        {
            // DatabaseManager throws DataException if the ID is already stored; the map and cache
            // are not touched here.
            databaseManager.ImportSatellite(sat);
        }

        /// <summary>
        /// 删除数据库中的某颗卫星
        /// </summary>
        /// <param name="satId">航天器ID</param>
        public void DeleteSatFromDB(string satId)
        {
            databaseManager.DeleteSat(satId);
        }

        /// <summary>
        /// 前台删除一颗卫星，不删除数据库中数据
        /// </summary>
        /// <param name="satId">航天器ID</param>
        public void DeleteSat(string satId)
        {
            // The map entry is removed before the cached model, the reverse of the order used when
            // adding.
            PublicWorkSpace.mapDisplayManager.DeleteSat(satId);
            dataCache.SatDisplayModelCollection.Remove(satId);
        }

        /// <summary>
        /// 删除所有卫星
        /// </summary>
        public void DeleteAllSat()
        {
            PublicWorkSpace.mapDisplayManager.DeleteAllSat();
            dataCache.SatDisplayModelCollection.RemoveAll();
        }

        public void MoveSatellite(string satID)
        {
            PublicWorkSpace.mapDisplayManager.MoveSat(satID);
        }

        /// <summary>
        /// 改变卫星的显示模式（实时，仿真）
        /// 改为实时
        /// </summary>
        /// <param name="satId">航天器ID</param>
        public void ConvertToRealMode(string satId)
        {
            // Looks up the cached model by ID, so the satellite must have been added through one
            // of the Add methods first.
            satDisplayModel dsm = dataCache.SatDisplayModelCollection[satId];
            dsm.ChangeTimeMode(TimeMode.RealTime);
        }
        /// <summary>
        /// 改为仿真
        /// </summary>
        /// <param name="satId">航天器ID</param>
        /// <param name="startTime">仿真时间起点</param>
        public void ConvertToSimuMode(string satId, DateTime startTime)
        {
            satDisplayModel dsm = dataCache.SatDisplayModelCollection[satId];
            dsm.ChangeTimeMode(startTime, TimeMode.Simulation);
        }

    }
}
