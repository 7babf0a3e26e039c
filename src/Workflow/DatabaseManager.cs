/*
 * Keeps one OLE DB connection through the ACE provider to a satellite database and converts rows
 * of TB_SatInfo into satellite, info and orbit objects and back. Every query runs through
 * GetDataTable, which builds a new adapter and stores it in the shared adapter field; each write
 * method then wraps that same adapter in an OleDbCommandBuilder and calls Update, so the query
 * must come directly before the update with no other query between. Columns are used by position:
 * 0 the ID, 1 type, 2 name, 3 nation, 4 launch time, 5 and 6 the two TLE lines. Connection
 * failures are shown in message boxes and kept in the connection flag instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;
using System.IO;

using System.Net;
using System.Text.RegularExpressions;
using BackgroundControl.SatTrack.Entities;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit;
using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;
namespace BackgroundControl.Workflow
{
    public class DatabaseManager
    {
        //成员变量
        //数据库连接器
        private OleDbConnection dbConnection;
        //数据库适配器
        private OleDbDataAdapter adapter;
        //数据库连接状态
        private bool IsConnection;

        /// <summary>
        /// 执行查询并返回结果表
        /// </summary>
        /// <param name="selectCommand">查询语句</param>
        /// <returns>结果表</returns>
        private DataTable GetDataTable(string selectCommand)
        {
            // Replaces the shared adapter on every call; the write methods depend on it being the
            // adapter that produced the returned table.
            adapter = new OleDbDataAdapter(selectCommand, dbConnection);
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            // Fill puts the result into the first table of a fresh DataSet; a query with no rows
            // still yields a table with the columns, which ImportSatellite relies on for NewRow.
            return ds.Tables[0];
        }

        /// <summary>
        /// 按航天器ID参数执行查询并返回结果表
        /// </summary>
        /// <param name="selectCommand">带一个参数的查询语句</param>
        /// <param name="satId">航天器ID</param>
        /// <returns>结果表</returns>
        private DataTable GetDataTable(string selectCommand, string satId)
        {
            adapter = new OleDbDataAdapter(selectCommand, dbConnection);
            // OLE DB binds parameters by position to the ? in the query, so the name given here is
            // not matched against it; a null ID is sent as DBNull.
            adapter.SelectCommand.Parameters.AddWithValue("@SatID", (object)satId ?? DBNull.Value);
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// 自动读取web中的tle文件
        /// </summary>
        /// <param name="url">tle文件目录的web地址</param>
        /// <returns>网页内容</returns>
        private string GetWebContent(string url)
        {
            string sLine;
            WebRequest webRequest = WebRequest.Create(url);

            // Disposing the response closes its stream, whether the read succeeds or throws.
            using (WebResponse webResponse = webRequest.GetResponse())
            {
                Stream stream
                           = webResponse.GetResponseStream();

                StreamReader reader
                             = new StreamReader(stream, System.Text.Encoding.Default);
                StringBuilder content = new StringBuilder();
                // ReadLine strips line breaks and none are appended, so the page comes back as one
                // string with the text ending one line joined directly to the text starting the
                // next.
                while ((sLine = reader.ReadLine()) != null)
                {
                    content.Append(sLine);
                }
                return content.ToString();
            }
        }
        /// <summary>
        /// 连接本地数据库构造函数
        /// </summary>
        public DatabaseManager()
        {
            dbConnection = null;
            adapter = null;
            IsConnection = false;

            // An empty setting means no path is configured: the user is told and the object stays
            // unconnected with a null connection, so queries have no connection until
            // LinkDataSource succeeds.
            string DataPath = constPool.GetSettingValue("Database", "Path");
            if(DataPath != "")
            {
                // The setting is appended to the working directory with no separator added, so it
                // must start with one; a setting of \data\sat.accdb under C:\app gives
                // C:\app\data\sat.accdb.
                DataPath = System.Environment.CurrentDirectory + DataPath;
                string conStr = "Provider = Microsoft.ACE.OLEDB.12.0; Data Source =" + DataPath + "; Persist Security Info = false;";
                dbConnection = new OleDbConnection(conStr);

                // Only these two exception types are caught; any other exception from Open leaves
                // the constructor.
                try
                {
                    //打开数据库
                    dbConnection.Open();
                    IsConnection = true;
                }
                catch (System.InvalidOperationException e)
                {
                    IsConnection = false;
                    System.Windows.Forms.MessageBox.Show("连接失败！可能是服务器不存在或者链接已经打开。\n"
                        + e.Message + "\n请手动连接。");
                }
                catch (OleDbException e)
                {
                    IsConnection = false;
                    System.Windows.Forms.MessageBox.Show("连接失败！出现数据库错误。\n" + e.Message + "\n\n请手动连接!\r\n");
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("连接失败！可能是服务器不存在或者链接已经打开。\n请手动连接！\n");
            }
         }


        public DatabaseManager(string dbPath)
        {
            IsConnection = false;
            // Unlike the parameterless constructor, the path is used exactly as given and a
            // successful connection is also announced.
            string conStr = "Provider = Microsoft.ACE.OLEDB.12.0; Data Source =" + dbPath + "; Persist Security Info = false;";
            dbConnection = new OleDbConnection(conStr);

            try
            {
                //打开数据库
                dbConnection.Open();
                IsConnection = true;
               System.Windows.Forms.MessageBox.Show("连接成功！\n已连接到数据库：" + dbPath);
            }
            catch (System.InvalidOperationException e)
            {
                IsConnection = false;
                System.Windows.Forms.MessageBox.Show("连接失败！可能是服务器不存在或者链接已经打开。\n"
                    + e.Message + "\n\n请重新连接。");
            }
            catch (OleDbException e)
            {
                IsConnection = false;
                System.Windows.Forms.MessageBox.Show("连接失败！出现数据库错误。\n" + e.Message + "\n\n请重新连接!\r\n");
            }
        }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns>数据库连接</returns>
        public OleDbConnection GetConnection()
        {
            return dbConnection;
        }
        /// <summary>
        /// 查询方法
        /// </summary>
        /// <param name="QuaryCommand">查询语句</param>
        /// <returns>查询结果</returns>
        public DataTable Quary(string QuaryCommand)
        {
            try
            {
                 // The command text runs as given with no parameters; exceptions from the query
                 // reach the caller.
                 return GetDataTable(QuaryCommand);
            }
            catch (System.Data.DataException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 数据库连接函数
        /// </summary>
        /// <param name="dbPath">数据库路径</param>
        public void LinkDataSource(string dbPath)
        {
            // Does nothing while the flag says a connection is open, so another database cannot be
            // linked then; after a failure the flag stays false and a later call can retry.
            if (!IsConnection)
            {
                string conStr = "Provider = Microsoft.ACE.OLEDB.12.0; Data Source =" + dbPath + "; Persist Security Info = false;";
                // Replaces the connection object; the shared adapter is rebuilt on the next query,
                // so it picks up this connection.
                dbConnection = new OleDbConnection(conStr);

                try
                {
                    //打开数据库
                    dbConnection.Open();
                    IsConnection = true;
                    System.Windows.Forms.MessageBox.Show("连接成功！\n已连接到数据库：" + dbPath);
                }
                catch (System.InvalidOperationException e)
                {
                    System.Windows.Forms.MessageBox.Show("连接失败！可能是服务器不存在或者链接已经打开。\n"
                        + e.Message + "\n\n请重新连接。");
                }
                catch (OleDbException e)
                {
                    System.Windows.Forms.MessageBox.Show("连接失败！出现数据库错误。\n" + e.Message + "\n\n请重新连接!\r\n");
                }
            }
        }

        /// <summary>
        /// 查询数据库连接状态
        /// </summary>
        /// <returns>是否已连接</returns>
        public bool GetLinkState()
        {
            return IsConnection;
        }
        /// <summary>
        /// 添加卫星函数
        /// </summary>
        /// <param name="sat">卫星</param>
        public void ImportSatellite(satellite sat)
        {
            // The lookup doubles as the row template: an empty result still carries the table's
            // columns for NewRow, and any row means the ID is already taken.
            DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", sat.Info.SatID);

            if (dt.Rows.Count > 0)
            {
                throw new DataException("数据库中已经存在ID为：" + sat.Info.SatID + "的卫星。");
            }

            try
            {
                DataRow dr = dt.NewRow();
                dr[0] = sat.Info.SatID;

                dr[1] = sat.Info.Type;
                dr[2] = sat.Info.Name;
                dr[3] = sat.Info.Nation;
                dr[4] = sat.Info.LanuchTime;

                dr[5] = sat.Track.Orbit.Tle.Line1;
                dr[6] = sat.Track.Orbit.Tle.Line2;
                dr[7] = "Unknown";
                dt.Rows.Add(dr);
                // The builder attaches to the adapter that ran the lookup above and derives the
                // INSERT from its SELECT; Update then writes the newly added row.
                OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
                adapter.Update(dt);
            }
            catch (DataException e)
            {
                throw e;
            }

        }
        /// <summary>
        /// 删除卫星函数
        /// </summary>
        /// <param name="SatID">航天器ID</param>
        public void DeleteSat(string SatID)
        {
            bool ret = false;
            DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", SatID);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The query has already filtered by ID; this re-checks each returned row's ID text
                // exactly and marks every match for deletion.
                if (dt.Rows[i][0].ToString() == SatID)
                {
                    dt.Rows[i].Delete();
                    ret = true;
                }
            }

            // No match means nothing was marked, which is reported by throwing rather than
            // ignored.
            if (ret)
            {
                 OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
                 adapter.Update(dt);
            }
            else
            {
                throw new Exception("数据库中不存在编号为：" + SatID + "的卫星");
            }
        }
        /// <summary>
        /// 修改卫星基本信息
        /// </summary>
        /// <param name="satInfo">卫星基本信息</param>
        public void UpdateInfo(satInfo satInfo)
        {
            DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", satInfo.SatID);
            // Only the first matching row is changed, and only columns 1 to 4; the ID and the TLE
            // columns keep their stored values.
            if (dt.Rows.Count != 0)
            {
                dt.Rows[0][1] = satInfo.Type;
                dt.Rows[0][2] = satInfo.Name;
                dt.Rows[0][3] = satInfo.Nation;
                dt.Rows[0][4] = satInfo.LanuchTime;
                OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
                adapter.Update(dt);
            }
            else
            {
                throw new Exception("数据库中不存在该卫星。");
            }
        }

        /// <summary>
        /// 暂时无用
        /// </summary>
        private bool UpdateOrbit(string SatID, Orbit orbit)
        {
            //此函数暂时无用
            return true;
        }
        /// <summary>
        /// 暂时无用
        /// </summary>
        private bool UpdateTrack(string SatID, satTrack track)
        {
            //此函数暂时无用
            return true;
        }

        /// <summary>
        /// 从数据库中提取卫星
        /// </summary>
        /// <param name="SatID">航天器ID</param>
        /// <returns>卫星</returns>
        public satellite GetSatellite(string SatID)
        {
            DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", SatID);
            // Only the first row is used. The info takes the ID from column 0, name from 2, nation
            // from 3, launch time from 4, and the type from column 1 converted to int and cast to
            // satEnum; the 0 and DateTime.Now arguments are fixed here, not read from the table.
            // Convert.ToDateTime throws InvalidCastException if the launch time is DBNull.
            if (dt.Rows.Count != 0)
            {
                 //生成卫星
                 satInfo info = new satInfo(dt.Rows[0][0].ToString(), dt.Rows[0][2].ToString(),
                   0, dt.Rows[0][3].ToString(), Convert.ToDateTime(dt.Rows[0][4]),
                   DateTime.Now, (satEnum)Convert.ToInt32(dt.Rows[0][1]));


                 // The TLE is built from the stored lines in columns 5 and 6 with a null first
                 // argument, then wrapped in an orbit and a track keyed by the requested ID.
                 Tle tle = new Tle(null, dt.Rows[0][5].ToString(), dt.Rows[0][6].ToString());
                 Orbit orbit = new Orbit(tle);
                 satTrack track = new satTrack(SatID, orbit);
                 return new satellite(info, track);
            }
            else
                throw new Exception("数据库中不存在ID编号为" + SatID + "的卫星资料");
        }
        /// <summary>
        /// 获取卫星基本信息
        /// </summary>
        /// <param name="SatID">航天器ID</param>
        /// <returns>卫星基本信息</returns>
        public satInfo GetInfo(string SatID)
        {
            DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", SatID);
            if (dt.Rows.Count != 0)
            {
                // The type is read through its text with Int32.Parse, so a value that is not
                // integer text throws FormatException, where GetSatellite converts the raw value
                // instead.
                satInfo info = new satInfo(dt.Rows[0][0].ToString(), dt.Rows[0][2].ToString(),
                    0, dt.Rows[0][3].ToString(), Convert.ToDateTime(dt.Rows[0][4]),
                    DateTime.Now, (satEnum)System.Int32.Parse(dt.Rows[0][1].ToString()));

                return info;
            }
            else
            {
                throw new DataException("数据库中不存在ID编号为" + SatID + "的卫星信息");
            }
        }

        /// <summary>
        /// 获取卫星轨道
        /// </summary>
        /// <param name="SatID">航天器ID</param>
        /// <returns>卫星轨道</returns>
        public Orbit GetOrbit(string SatID)
        {
            DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", SatID);
            if (dt.Rows.Count != 0)
            {
                Tle tle = new Tle(null, dt.Rows[0][5].ToString(), //line1
                    dt.Rows[0][6].ToString());//line2

                return new Orbit(tle);
            }
            else
            {
                throw new Exception("数据库中不存在ID编号为" + SatID + "的卫星轨道信息");

            }
        }

        /// <summary>
        /// 获取卫星列表
        /// </summary>
        /// <returns>卫星名称到航天器ID的对照表</returns>
        public Dictionary<string, string> GetSatelliteList()
        {
            // Maps name to ID, the reverse of the query's column order; Dictionary.Add throws
            // ArgumentException if two satellites share a name.
            DataTable dt = GetDataTable("Select SatID,SatName From TB_SatInfo");
            Dictionary<string, string> satNameID = new Dictionary<string, string>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                satNameID.Add(dt.Rows[i][1].ToString(), dt.Rows[i][0].ToString());
            }
            return satNameID;
        }
       
        /// <summary>
        /// 更新轨道六根数，读取网上实时的TLE
        /// </summary>
        public void UpdateTleOnline()
        {

            string catalogueIndex;
            string[] catalogueUrls;
            // The setting names the directory page; each file name found there is appended to it
            // unchanged, so it must end with a separator such as a slash.
            string tleUrl = constPool.GetSettingValue("Database", "TleUrl");
            //获取目录列表
            try
            {
                catalogueIndex = this.GetWebContent(tleUrl);
                // The dot is escaped, so only names that end in ".txt" match.
                MatchCollection fileNames = Regex.Matches(catalogueIndex, @"[\w-]+\.txt");
                catalogueUrls = new string[fileNames.Count];
                for (int i = 0; i < catalogueUrls.Length; i++)
                {
                    catalogueUrls[i] = tleUrl + fileNames[i].ToString();
                }
            }

            catch
            {
                // Any failure while fetching or parsing the index is replaced by this exception,
                // without the original kept as its inner exception.
                throw new Exception("连接卫星TLE数据库错误");
            }

            foreach (string catalogueUrl in catalogueUrls)
            {
                // Each file is downloaded outside the try, so a failing download throws straight
                // to the caller and later files are not processed; text is split on CRLF or LF
                // with blank lines removed.
                string[] lines = new WebClient().DownloadString(catalogueUrl).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length / 3; i++)
                {
                    // The trimmed first line of each trio is looked up as the SatID; satellites
                    // not already in the table are skipped, not inserted.
                    DataTable dt = GetDataTable("Select * From TB_SatInfo Where TB_SatInfo.SatID=?", lines[i * 3].Trim());
                    if (dt.Rows.Count != 0)//如果存在
                    {
                        dt.Rows[0][5] = lines[i * 3 + 1];
                        dt.Rows[0][6] = lines[i * 3 + 2];
                        // One query and one Update per satellite, so rows already written stay
                        // updated if a later one fails.
                        OleDbCommandBuilder cb = new OleDbCommandBuilder(adapter);
                        adapter.Update(dt);
                    }
                }
            }
        }


    }
}
