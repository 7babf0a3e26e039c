/*
 * Holds a satellite's basic record: an identifier, a name, a weight, a nation, two timestamps and
 * a category from Workflow.satEnum. Each value sits in a private field behind a plain get/set
 * property with no checks, so any value, including null strings, is stored as given. The class has
 * no parameterless constructor, so every instance is built through the seven-argument constructor,
 * which fills all fields at once.
 */
using System;

namespace BackgroundControl.SatTrack.Entities

{
    /// <summary>
    /// 卫星基本信息
    /// </summary>

            public class satInfo
            {
                /// <summary>
                /// Set only through the constructor or the SatID setter, and nothing here enforces
                /// uniqueness.
                /// </summary>
                private string satID;

                public string SatID
                {
                    get { return satID; }
                    set { satID = value; }
                }
                private string name;

                public string Name
                {
                    get { return name; }
                    set { name = value; }
                }
                private double weight;

                public double Weight
                {
                    get { return weight; }
                    set { weight = value; }
                }
                private string nation;

                public string Nation
                {
                    get { return nation; }
                    set { nation = value; }
                }
                private DateTime lanuchTime;

                public DateTime LanuchTime
                {
                    get { return lanuchTime; }
                    set { lanuchTime = value; }
                }
                /// <summary>
                /// Stored independently of lanuchTime, and the class does not check their order.
                /// </summary>
                private DateTime initilizeTime;

                public DateTime InitilizeTime
                {
                    get { return initilizeTime; }
                    set { initilizeTime = value; }
                }
                /// <summary>
                /// The value is not range-checked, so an int cast to satEnum outside 0 to 8 is
                /// still stored.
                /// </summary>
                private Workflow.satEnum type;

                public Workflow.satEnum Type
                {
                    get { return type; }
                    set { type = value; }
                }
                /// <summary>
                /// 卫星基本信息构造函数
                /// </summary>
                /// <param name="SatID">卫星编号</param>
                /// <param name="name">卫星名称</param>
                /// <param name="weight">卫星重量</param>
                /// <param name="nation">卫星所属国家</param>
                /// <param name="lanuchTime">卫星发射时间</param>
                /// <param name="initilizeTime">卫星在轨时间</param>
                /// <param name="satType">卫星类型</param>
                public satInfo(string SatID, string name, double weight, string nation,
                    DateTime lanuchTime, DateTime initilizeTime, Workflow.satEnum satType)
                {
                    // SatID is assigned through its property while the other fields are written
                    // directly, and because the setters do nothing extra, both routes store the
                    // same value.
                    this.SatID = SatID;
                    this.name = name;
                    this.weight = weight;
                    this.nation = nation;
                    this.lanuchTime = lanuchTime;
                    this.initilizeTime = initilizeTime;
                    this.type = satType;
                }
            }

}
