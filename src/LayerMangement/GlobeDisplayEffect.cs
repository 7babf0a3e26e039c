/*
 * Wraps a globe control's display so callers can turn sun lighting on and off, place the sun, and
 * read or write lighting values, background colours and background transition distances. Every
 * member goes through the rendering interface taken from the control's display in the constructor,
 * except BackgroundColor, which uses the display itself. A sun position is either given as two
 * coordinates or derived from a DateTime by interpolating the three parallel day-of-year tables.
 * The methods that enable or move the sun refresh the control afterwards; the property setters and
 * DisableSun do not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.Geometry;

using ESRI.ArcGIS.Controls;

namespace BackgroundControl.LayerMangement
{
    public class GlobeDisplayEffect
    {
        private AxGlobeControl currentGlobeControl;
        /// <summary>
        /// Taken once in the constructor and held for the lifetime of this object; it is not
        /// re-read from the control.
        /// </summary>
        private IGlobeDisplayRendering pGlobeDisRend;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="globeControl">三维球控件</param>
        public GlobeDisplayEffect(AxGlobeControl globeControl)
        {
            currentGlobeControl = globeControl;
            // The explicit cast throws InvalidCastException at construction if the display does
            // not expose the rendering interface, so every later member can use the field without
            // a check.
            pGlobeDisRend = (IGlobeDisplayRendering)currentGlobeControl.GlobeDisplay;
        }

        #region Sun Setting

        #region Sun Setting Properties

        /// <summary>
        /// 查询是否已经使用太阳光
        /// </summary>
        public bool IsSunEnable
        {
            get
            {
                return pGlobeDisRend.IsSunEnabled;
            }
        }

        /// <summary>
        /// 获取或设置, 太阳光线的颜色
        /// </summary>
        public Color SunColor
        {
            // The display returns each channel as a float; each is truncated to int and passed to
            // Color.FromArgb, which gives an opaque colour and needs every channel in 0 to 255.
            // The setter below writes channels in that range, so a round trip keeps the colour
            // apart from its alpha.
            get
            {
                //小数进制的RGB颜色
                float fR, fG, fB;
                //获取
                pGlobeDisRend.GetSunColor(out fR, out fG, out fB);
                //获取Color型颜色
                return Color.FromArgb((int)fR, (int)fG, (int)fB);
            }
            set
            {
                //设置
                int iColor;
                iColor = value.ToArgb();
                // ToArgb packs the colour as 0xAARRGGBB; the masks and shifts pick red, green and
                // blue as 0 to 255 and drop alpha. Example: Color.Orange, 0xFFFFA500, is sent as
                // 255, 165, 0.
                pGlobeDisRend.SetSunColor((float)((iColor & 0x00FF0000) >> 16), (float)((iColor & 0x0000FF00) >> 8), (float)(iColor & 0x000000FF));
            }
        }

        /// <summary>
        /// 获取或设置, 环绕光照的强度
        /// </summary>
        public double SunAmbientLight
        {
            get
            {
                return pGlobeDisRend.AmbientLight;
                
            }
            set
            {
                // Narrowed from double to float, so precision beyond a float is lost; the getter
                // widens the stored value back.
                pGlobeDisRend.AmbientLight = (float)value;
            }
        }

        /// <summary>
        /// 获取或设置, 图层的深度对比值
        /// </summary>
        public int SunContrast
        {
            get
            {
                return pGlobeDisRend.SunContrast;
            }
            set
            {
                // Passed straight through with no range check here.
                pGlobeDisRend.SunContrast = value;
            }
        }

        /// <summary>
        /// 获取或设置, 低分辨率图层渲染的背景颜色
        /// </summary>
        public Color LowBackgroundColor
        {
            get
            {
                //小数进制的RGB颜色
                float fR, fG, fB;
                //获取
                pGlobeDisRend.GetLowBackgroundColor(out fR, out fG, out fB);
                //获取Color型颜色
                return Color.FromArgb((int)fR, (int)fG, (int)fB);
            }
            set
            {
                //设置
                int iColor;
                iColor = value.ToArgb();
                // Same channel split as SunColor: red from bits 16 to 23, green from 8 to 15, blue
                // from 0 to 7.
                pGlobeDisRend.SetLowBackgroundColor((float)((iColor & 0x00FF0000) >> 16), (float)((iColor & 0x0000FF00) >> 8), (float)(iColor & 0x000000FF));
            }
        }

        /// <summary>
        /// 获取或设置, 背景图层的颜色
        /// </summary>
        public Color BackgroundColor
        {
            // Unlike the other colour members, this reads and writes the display itself rather
            // than the rendering interface.
            get
            {
                //小数进制的RGB颜色
                float fR, fG, fB;
                //获取
                currentGlobeControl.GlobeDisplay.GetBackgroundColor(out fR, out fG, out fB);
                //获取Color型颜色
                return Color.FromArgb((int)fR, (int)fG, (int)fB);
            }
            set
            {
                //设置
                int iColor;
                iColor = value.ToArgb();
                currentGlobeControl.GlobeDisplay.SetBackgroundColor((float)((iColor & 0x00FF0000) >> 16), (float)((iColor & 0x0000FF00) >> 8), (float)(iColor & 0x000000FF));
            }
        }

        /// <summary>
        /// 获取或设置, 混杂的太阳光线的阈值
        /// </summary>
        public double LowBackgroundTransitionAltitude
        {
            get
            {
                float fNear, fFar;
                pGlobeDisRend.GetBackgroundTransitionDistances(out fNear, out fFar);
                // Only the near distance is returned; the far one is read because the call always
                // yields both.
                return fNear;
            }
            set
            {
                float fNear, fFar;
                // Both distances are read first so the far one can be written back unchanged; only
                // the near distance is replaced.
                pGlobeDisRend.GetBackgroundTransitionDistances(out fNear, out fFar);
                pGlobeDisRend.SetBackgroundTransitionDistances((float)value, fFar);
            }
        }

        /// <summary>
        /// 获取或设置, 单一的太阳光线的阈值
        /// </summary>
        public double HighBackgroundTransitionAltitude
        {
            get
            {
                float fNear, fFar;
                pGlobeDisRend.GetBackgroundTransitionDistances(out fNear, out fFar);
                return fFar;
            }
            set
            {
                float fNear, fFar;
                // Mirror of the setter above: the near distance is read and written back
                // unchanged, and only the far one is replaced.
                pGlobeDisRend.GetBackgroundTransitionDistances(out fNear, out fFar);
                pGlobeDisRend.SetBackgroundTransitionDistances(fNear, (float)value);
            }
        }

        #endregion

        #region Pre Calculated List

        // 月份序数
        double[] nday = new double[74]{ 1, 6.0, 11.0, 16.0, 21.0, 26.0, 31.0, 36.0, 41.0, 46.0,
                                     51.0, 56.0, 61.0, 66.0, 71.0, 76.0, 81.0, 86.0, 91.0, 96.0,
                                    101.0, 106.0, 111.0, 116.0, 121.0, 126.0, 131.0,136.0, 141.0, 146.0,
                                    151.0, 156.0, 161.0, 166.0, 171.0, 176.0, 181.0, 186.0, 191.0, 196.0,
                                    201.0, 206.0, 211.0, 216.0, 221.0, 226.0, 231.0, 236.0, 241.0, 246.0,
                                    251.0, 256.0, 261.0, 266.0, 271.0, 276.0, 281.0 ,286.0, 291.0, 296.0,
                                    301.0, 306.0, 311.0, 316.0, 321.0, 326.0, 331.0, 336.0, 341.0, 346.0,
                                    351.0, 356.0, 361.0,366.0
                                };
        // 平均日出西差列表
        double[] eqt = new double[74]{ -3.23, -5.49, -7.6, -9.48, -11.09, -12.39, -13.34, -13.95, -14.23, -14.19,
                                     -13.85, -13.22, -12.35, -11.26, -10.01, -8.64, -7.18, -5.67, -4.16, -2.69,
                                     -1.29, -0.02, 1.10, 2.05, 2.8, 3.33, 3.63, 3.68, 3.49, 3.09,
	                                 2.48, 1.71, 0.79, -0.24, -1.33, -2.41, -3.45, -4.39, -5.2, -5.84,
	                                 -6.28, -6.49, -6.44, -6.15, -5.6, -4.82, -3.81, -2.6, -1.19, 0.36,
	                                 2.03, 3.76, 5.54, 7.31, 9.04, 10.69, 12.20, 13.53, 14.65, 15.52,
	                                 16.12, 16.41, 16.36, 15.95, 15.19, 14.09, 12.67, 10.93, 8.93, 6.70,
	                                 4.32, 1.86, -0.62, -3.23
                                 };
        // 平均太阳赤纬列表
        double[] dec = new double[74]{ -23.06, -22.57, -21.91, -21.06, -20.05, -18.88, -17.57, -16.13, -14.57, -12.91,
    	                             -11.16, -9.34, -7.46, -5.54, -3.59, -1.62, 0.36, 2.33, 4.28, 6.19,
    	                             8.06, 9.88, 11.62, 13.29, 14.87, 16.34, 17.70, 18.94, 20.04, 21.0,
    	                             21.81, 22.47, 22.95, 23.28, 23.43, 23.40, 23.21, 22.85, 22.32, 21.63,
    	                             20.79, 19.80, 18.67, 17.42, 16.05, 14.57, 13.0, 11.33, 9.60, 7.80,
    	                             5.95, 4.06, 2.13, 0.19, -1.75, -3.69, -5.62, -7.51, -9.36, -11.16,
    	                             -12.88, -14.53, -16.07, -17.50, -18.81, -19.98, -20.99, -21.85, -22.52, -23.02,
    	                             -23.33, -23.44, -23.35, -23.06
                                 };
        #endregion

        #region method

        /// <summary>
        /// 使用太阳追踪当前时间
        /// </summary>
        public void EnableSun(DateTime time)
        {
            // The position is derived from the time before the sun is switched on, then placed and
            // shown at once by the refresh.
            IPoint sunPos = CalSunPosition(time);
            pGlobeDisRend.IsSunEnabled = true;
            // X holds the interpolated declination and Y the hour-based angle, passed in the same
            // order the other overload uses for latitude then longitude.
            pGlobeDisRend.SetSunPosition(sunPos.X, sunPos.Y);
            currentGlobeControl.Refresh();
        }

        /// <summary>
        /// 使用指定的太阳位置, 并显示之.
        /// </summary>
        /// <param name="latitude">纬度</param>
        /// <param name="longitude">经度</param>
        public void EnableSun(double latitude, double longitude)
        {
            pGlobeDisRend.IsSunEnabled = true;
            pGlobeDisRend.SetSunPosition(latitude, longitude);
            currentGlobeControl.Refresh();
        }

        /// <summary>
        /// 禁用使用太阳
        /// </summary>
        public void DisableSun()
        {
            // Unlike the enable and position methods, this does not call Refresh on the control.
            pGlobeDisRend.IsSunEnabled = false;
        }

        /// <summary>
        /// 设置太阳位置
        /// </summary>
        /// <param name="time">时间</param>
        public void SetSunPosition(DateTime time)
        {
            // While the sun is off the call does nothing, so a position given here is not kept for
            // a later EnableSun; EnableSun must be given its own time or coordinates.
            if (pGlobeDisRend.IsSunEnabled)
            {
                IPoint sunPos = CalSunPosition(time);
                pGlobeDisRend.SetSunPosition(sunPos.X, sunPos.Y);
                currentGlobeControl.Refresh();
            }
        }
        /// <summary>
        /// 设置太阳位置
        /// </summary>
        /// <param name="latitude">纬度</param>
        /// <param name="longitude">经度</param>
        public void SetSunPosition(double latitude, double longitude)
        {
            // Same guard as the time-based overload: ignored while the sun is disabled.
            if (pGlobeDisRend.IsSunEnabled)
            {
                pGlobeDisRend.SetSunPosition(latitude, longitude);
                currentGlobeControl.Refresh();
            }
        }

        /// <summary>
        /// 获取当面太阳位置
        /// </summary>
        /// <returns>IPoint类型, 太阳位置</returns>
        public IPoint GetSunPosition()
        {
            IPoint pos = new PointClass();
            double lon, lat;
            //获取太阳位置
            pGlobeDisRend.GetSunPosition(out lon, out lat);
            try
            {
                // The display returns two values through out parameters; the first goes into X and
                // the second into Y.
                pos.X = lon;
                pos.Y = lat;
                return pos;
            }
            catch
            {
                // Any exception while setting the coordinates yields null instead of a point, so
                // callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// 计算太阳位置
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns>太阳位置</returns>
        private IPoint CalSunPosition(DateTime time)
        {
            IPoint pos = new PointClass();

            double sjdif = 0.0;     //平太阳和真太阳的时差
            double totdec = 0.0;    //当日的赤纬

            // Day of the year from 1, as the table counts it; the table ends where it starts, so a
            // leap year's 366th day is read as day 1. The hour adds a fraction of a day.
            double rday = (time.DayOfYear - 1) % 365 + 1 + time.Hour / 24.0;
            // Starts at 1 so ni = i - 1 is never negative. rday runs from 1 up to 365 + 23/24,
            // below the last entry 366, so a bracketing pair is always found.
            for (int i = 1; i < 74; i++)
            {
                // The first entry past the day closes the pair, so nday[ni] <= rday < nday[ni + 1];
                // if none matches, both the time difference and the declination stay 0.
                if (rday < nday[i])
                {
                    // Example: 1 March of a common year at 12:00 gives rday = 59 % 365 + 1 + 0.5 =
                    // 60.5; the first entry above it is nday[12] = 61, so ni = 11, nday[11] = 56
                    // and the step fraction is (60.5 - 56) / 5 = 0.9.
                    int ni = i - 1;
                    //计算平太阳和真太阳的时差
                    sjdif = eqt[ni] + (eqt[ni + 1] - eqt[ni]) * (rday - nday[ni]) / (nday[ni + 1] - nday[ni]);
                    //将时差换算成小时制的时间进位
                    sjdif = sjdif / 60;
                    //计算当日的赤纬
                    totdec = dec[ni] + (dec[ni + 1] - dec[ni]) * (rday - nday[ni]) / (nday[ni + 1] - nday[ni]);
                    break;
                }
            }
            //计算太阳时角, 即太阳位置
            pos.X = totdec;
            // Continuing the example: eqt gives -13.22 + 0.87 * 0.9 ≈ -12.44 minutes, about -0.207
            // h after the division by 60, and dec gives -9.34 + 1.88 * 0.9 ≈ -7.65. Y = -15 * (12
            // - 12 - 0.207) ≈ 3.11, at 15 degrees per hour from noon. Only the whole hour of time
            // is used, minutes are dropped, and no time-zone conversion is applied.
            pos.Y = -15 * (time.Hour - 12 + sjdif);
            return pos;
        }
        #endregion

        #endregion
    }
}
