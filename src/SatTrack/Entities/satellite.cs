namespace BackgroundControl.SatTrack.Entities
{
    /// <summary>
    /// 卫星，由基本信息和轨道状态组成
    /// </summary>
    public class satellite
    {
        private satInfo info;
        private satTrack track;

        /// <summary>
        /// 卫星基本信息
        /// </summary>
        public satInfo Info
        {
            get { return info; }
        }

        /// <summary>
        /// 卫星轨道状态
        /// </summary>
        public satTrack Track
        {
            get { return track; }
        }

        /// <summary>
        /// 卫星构造函数
        /// </summary>
        /// <param name="info">卫星基本信息</param>
        /// <param name="track">卫星轨道状态</param>
        public satellite(satInfo info, satTrack track)
        {
            this.info = info;
            this.track = track;
        }

        /// <summary>
        /// 复制构造函数，与原卫星共用基本信息和轨道状态
        /// </summary>
        /// <param name="sat">卫星</param>
        public satellite(satellite sat)
        {
            this.info = sat.info;
            this.track = sat.track;
        }
    }
}
