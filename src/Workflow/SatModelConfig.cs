using BackgroundControl.SatTrack.Entities;
namespace BackgroundControl.Workflow
{
    /// <summary>
    /// 轨道计算频率
    /// </summary>
    public enum satOrbitScale
    {
        /// <summary>
        /// 一秒钟一次
        /// </summary>
        OneSecond = 1,
        /// <summary>
        /// 五秒钟一次
        /// </summary>
        FiveSecond = 5,
        /// <summary>
        /// 十秒钟一次
        /// </summary>
        TenSecond = 10,

        /// <summary>
        /// 三十秒钟一次
        /// </summary>
        ThirtySecond = 30,
        /// <summary>
        /// 一分钟一次
        /// </summary>
        OneMinute = 60,
        /// <summary>
        /// 两分钟一次
        /// </summary>
        TwoMinute = 120,

    }

    /// <summary>
    /// 卫星类型
    /// </summary>
    public enum satEnum
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        Unclassified = 0,
        /// <summary>
        /// 空间站
        /// </summary>
        SpaceStation = 1,
        /// <summary>
        /// 碎片
        /// </summary>
        Debris = 2,
        /// <summary>
        /// 气象
        /// </summary>
        Weather = 3,
        /// <summary>
        /// 资源
        /// </summary>
        EarthResources = 4,
        /// <summary>
        /// 通信类
        /// </summary>
        Communications = 5,
        /// <summary>
        /// 导航
        /// </summary>
        Navigation = 6,
        /// <summary>
        /// 科研
        /// </summary>
        Science = 7,
        /// <summary>
        /// 其他类别
        /// </summary>
        Others = 8,
    }

    /// <summary>
    /// 卫星模型计算类型
    /// </summary>
    public enum satModelType
    {
        /// <summary>
        /// 代表二维计算模型
        /// </summary>
        twoDimeision = 1,
        /// <summary>
        /// 代表三维计算模型
        /// </summary>
        threeDimesion = 2
    }
}
