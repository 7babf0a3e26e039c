// Stand-in for ArcGIS Engine's symbols (ESRI.ArcGIS.Display, ESRI.ArcGIS.Analyst3D). A plain stand-in:
// colours and symbols keep what is set on them and draw nothing.
namespace ESRI.ArcGIS.Display
{
    public interface IColor
    {
    }

    public class RgbColorClass : IColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    public interface ISymbol
    {
    }

    public interface ICharacterMarkerSymbol
    {
        stdole.IFontDisp Font { get; set; }
        IColor Color { get; set; }
        double Size { get; set; }
        int CharacterIndex { get; set; }
    }

    public class CharacterMarkerSymbolClass : ICharacterMarkerSymbol, ISymbol
    {
        public stdole.IFontDisp Font { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public int CharacterIndex { get; set; }
    }

    public enum esriSimpleMarkerStyle
    {
        esriSMSCircle = 0,
    }

    public interface ISimpleMarkerSymbol
    {
        esriSimpleMarkerStyle Style { get; set; }
        IColor Color { get; set; }
        double Size { get; set; }
    }

    public class SimpleMarkerSymbolClass : ISimpleMarkerSymbol, ISymbol
    {
        public esriSimpleMarkerStyle Style { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
    }

    public interface ILineSymbol
    {
        double Width { get; set; }
        IColor Color { get; set; }
    }

    public class SimpleLineSymbolClass : ILineSymbol, ISymbol
    {
        public double Width { get; set; }
        public IColor Color { get; set; }
    }
}

namespace ESRI.ArcGIS.Analyst3D
{
    public interface ICharacterMarker3DSymbol
    {
    }
}
