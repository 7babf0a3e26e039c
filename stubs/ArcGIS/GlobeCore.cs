// Stand-in for ArcGIS Engine's globe display (ESRI.ArcGIS.GlobeCore). A plain stand-in: it renders
// nothing and keeps the lighting and background settings made on it.
namespace ESRI.ArcGIS.GlobeCore
{
    public interface IGlobeDisplay
    {
        void GetBackgroundColor(out float red, out float green, out float blue);
        void SetBackgroundColor(float red, float green, float blue);
    }

    public interface IGlobeDisplayRendering
    {
        bool IsSunEnabled { get; set; }
        float AmbientLight { get; set; }
        int SunContrast { get; set; }
        void GetSunColor(out float red, out float green, out float blue);
        void SetSunColor(float red, float green, float blue);
        void GetLowBackgroundColor(out float red, out float green, out float blue);
        void SetLowBackgroundColor(float red, float green, float blue);
        void GetBackgroundTransitionDistances(out float nearDistance, out float farDistance);
        void SetBackgroundTransitionDistances(float nearDistance, float farDistance);
        void GetSunPosition(out double first, out double second);
        void SetSunPosition(double first, double second);
    }

    public class GlobeDisplayClass : IGlobeDisplay, IGlobeDisplayRendering
    {
        private float[] background = new float[3], sun = new float[3], lowBackground = new float[3];
        private float nearDistance, farDistance;
        private double sunFirst, sunSecond;

        public bool IsSunEnabled { get; set; }
        public float AmbientLight { get; set; }
        public int SunContrast { get; set; }

        public void GetBackgroundColor(out float red, out float green, out float blue) { Get(background, out red, out green, out blue); }
        public void SetBackgroundColor(float red, float green, float blue) { background = new[] { red, green, blue }; }
        public void GetSunColor(out float red, out float green, out float blue) { Get(sun, out red, out green, out blue); }
        public void SetSunColor(float red, float green, float blue) { sun = new[] { red, green, blue }; }
        public void GetLowBackgroundColor(out float red, out float green, out float blue) { Get(lowBackground, out red, out green, out blue); }
        public void SetLowBackgroundColor(float red, float green, float blue) { lowBackground = new[] { red, green, blue }; }

        public void GetBackgroundTransitionDistances(out float nearDistance, out float farDistance)
        {
            nearDistance = this.nearDistance;
            farDistance = this.farDistance;
        }

        public void SetBackgroundTransitionDistances(float nearDistance, float farDistance)
        {
            this.nearDistance = nearDistance;
            this.farDistance = farDistance;
        }

        public void GetSunPosition(out double first, out double second)
        {
            first = sunFirst;
            second = sunSecond;
        }

        public void SetSunPosition(double first, double second)
        {
            sunFirst = first;
            sunSecond = second;
        }

        private static void Get(float[] color, out float red, out float green, out float blue)
        {
            red = color[0];
            green = color[1];
            blue = color[2];
        }
    }
}
