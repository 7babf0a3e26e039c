/*
 * Drives satellite animation from a Windows Forms timer. Each tick advances an accumulated offset,
 * collects the ids of satellites due for an update, and asks the map and globe display managers
 * held in PublicWorkSpace to move them. The timer is created disabled, so nothing moves until
 * Start is called, and those managers must exist by then.
 */
using System;
using System.Collections.Generic;
using BackgroundControl.DataCache;
using BackgroundControl.SatTrack.Entities;

namespace BackgroundControl.Workflow
{
    public class TimeManager
    {
        private System.Windows.Forms.Timer timer;
        public System.Windows.Forms.Timer Timer { get { return timer; } }

        private TimeSpan timeSpan;
        public TimeSpan TimeSpan { get { return timeSpan; } set { timeSpan = value; } }

        private TimeFlowSpeed speed;
        public TimeFlowSpeed Speed { get { return speed; } set { speed = value; } }
        private TimeFlowDirection direction;
        public TimeFlowDirection Direction { get { return direction; } set { direction = value; } }

        private DataCache.DataCache dataCache;

        public TimeManager(TimeMode timeMode, DateTime startTime)
        {
            // The shared cache is read once at construction, so PublicWorkSpace.dataCache must
            // already be set, and a later replacement of it is not seen here.
            dataCache = PublicWorkSpace.dataCache;
            timer = new System.Windows.Forms.Timer();
            timeSpan = new TimeSpan(0, 0, 0);
            timer.Enabled = false;
            timer.Interval = constPool.timerInterval;
            timer.Tick += new EventHandler(timer_Tick);
            //有一些应用方向需要传入speed的
            // Real time runs at the clock's own pace; a simulation starts ten times faster.
            speed = timeMode == TimeMode.RealTime ? TimeFlowSpeed.Normal : TimeFlowSpeed.TenSeconds;
            direction = TimeFlowDirection.Forward;
        }
        public void Start()
        {
            timer.Enabled = true;
        }
       
        public void Stop()
        {
            timer.Enabled = false;
        }
        
        private void timer_Tick(object sender, EventArgs e)
        {
            // The step is the interval in milliseconds times the integer values of speed and
            // direction, so the sign of direction decides whether the offset grows or shrinks.
            timeSpan += TimeSpan.FromMilliseconds(timer.Interval * ((int)speed) * ((int)direction));
            List<string> mapSatIDList;
            List<string> globeSatIDList;
            GetSatIDList(out mapSatIDList, out globeSatIDList);
            PublicWorkSpace.mapDisplayManager.MoveSat(mapSatIDList);
            PublicWorkSpace.globeDisplayManager.MoveSat(globeSatIDList);
        }
       

        public void GetSatIDList(out List<string> mapSatIDList, out List<string> globeSatIDList)
        {
            mapSatIDList = new List<string>();
            globeSatIDList = new List<string>();
            int iterTime = (int)timeSpan.TotalSeconds;//不要在小尺度下更新
           
            if (dataCache.SatDisplayModelCollection == null)
            {
                return;
            }
            foreach (satDisplayModel sdm in dataCache.SatDisplayModelCollection)
            {
                // A satellite is due when the whole seconds elapsed are a multiple of its track's
                // current scale. For example, with a scale value of 60 and 10 s steps it is listed
                // only at 60, 120 and 180 s, every sixth tick. Visibility is checked per view, so
                // one id can land in either list, both or neither.
                if (iterTime % ((int)sdm.Track.CurScale) == 0)
                {
                    if(sdm.isGlobeSatVisible)
                    globeSatIDList.Add(sdm.Info.SatID);
                    if(sdm.isMapSatVisible)
                    mapSatIDList.Add(sdm.Info.SatID);
                }
            }
        }
    }
}
