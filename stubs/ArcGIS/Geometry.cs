// Stand-in for ArcGIS Engine's geometry library (ESRI.ArcGIS.Geometry), with stdole's font and the
// esriSystem and SystemUI types the library names. A plain stand-in: points, paths and polylines keep
// their coordinates, and a point projects between WGS84 geographic and Web Mercator.
using System;
using System.Collections.Generic;
using System.Linq;

namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }
    }

    public class StdFontClass : IFontDisp
    {
        public string Name { get; set; }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public interface IName
    {
        object Open();
    }

    public interface IPropertySet
    {
        void SetProperty(string name, object value);
        object GetProperty(string name);
    }

    public class PropertySetClass : IPropertySet
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetProperty(string name, object value) { properties[name] = value; }

        public object GetProperty(string name) { return properties[name]; }
    }
}

namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
    }
}

namespace ESRI.ArcGIS.Geometry
{
    public enum esriSRGeoCSType
    {
        esriSRGeoCS_WGS1984 = 4326,
    }

    public enum esriSRProjCS3Type
    {
        esriSRProjCS_WGS1984WebMercatorMajorAuxSphere = 102100,
    }

    public interface ISpatialReference
    {
        int FactoryCode { get; }
    }

    public interface ISpatialReferenceFactory
    {
        ISpatialReference CreateGeographicCoordinateSystem(int gcsType);
        ISpatialReference CreateProjectedCoordinateSystem(int pcsType);
    }

    internal class SpatialReference : ISpatialReference
    {
        public int FactoryCode { get; set; }
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        public ISpatialReference CreateGeographicCoordinateSystem(int gcsType)
        {
            return new SpatialReference { FactoryCode = gcsType };
        }

        public ISpatialReference CreateProjectedCoordinateSystem(int pcsType)
        {
            return new SpatialReference { FactoryCode = pcsType };
        }
    }

    public interface IGeometry
    {
        /// <summary>
        /// Read-only here, so a geometry starts with no spatial reference and only Project gives it
        /// one; the engine's IGeometry also lets a caller set the reference directly.
        /// </summary>
        ISpatialReference SpatialReference { get; }
        void Project(ISpatialReference newReferenceSystem);
    }

    public interface IMAware
    {
        bool MAware { get; set; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double M { get; set; }
    }

    public class PointClass : IPoint, IMAware
    {
        private const double Radius = 6378137.0;

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double M { get; set; }
        public bool MAware { get; set; }
        public ISpatialReference SpatialReference { get; private set; }

        public void Project(ISpatialReference newReferenceSystem)
        {
            int from = SpatialReference == null ? 0 : SpatialReference.FactoryCode;
            int to = newReferenceSystem == null ? 0 : newReferenceSystem.FactoryCode;
            int geographic = (int)esriSRGeoCSType.esriSRGeoCS_WGS1984;
            int mercator = (int)esriSRProjCS3Type.esriSRProjCS_WGS1984WebMercatorMajorAuxSphere;
            // Only WGS84 geographic to Web Mercator and back change the coordinates; for any other
            // pair, X and Y stay as they are and only the reference is replaced, whereas the
            // engine transforms between any pair of known systems.
            if (from == geographic && to == mercator)
            {
                X = Radius * X * Math.PI / 180.0;
                Y = Radius * Math.Log(Math.Tan(Math.PI / 4.0 + Y * Math.PI / 360.0));
            }
            else if (from == mercator && to == geographic)
            {
                X = X / Radius * 180.0 / Math.PI;
                Y = (2.0 * Math.Atan(Math.Exp(Y / Radius)) - Math.PI / 2.0) * 180.0 / Math.PI;
            }
            SpatialReference = newReferenceSystem;
        }
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int index);
        void AddPoint(IPoint point, object before, object after);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry geometry, object before, object after);
    }

    public interface IPolyline : IGeometry
    {
    }

    public class PathClass : IPointCollection, IGeometry
    {
        private readonly List<IPoint> points = new List<IPoint>();

        public ISpatialReference SpatialReference { get; private set; }
        public int PointCount { get { return points.Count; } }

        public IPoint get_Point(int index) { return points[index]; }

        /// <summary>
        /// Always appends and ignores before and after, whereas the engine inserts at the place
        /// they name; PolylineClass.AddGeometry does the same with paths.
        /// </summary>
        public void AddPoint(IPoint point, object before, object after) { points.Add(point); }

        public void Project(ISpatialReference newReferenceSystem)
        {
            points.ForEach(p => p.Project(newReferenceSystem));
            SpatialReference = newReferenceSystem;
        }
    }

    /// <summary>
    /// A collection of paths; as a point collection it runs over all their points.
    /// </summary>
    public class PolylineClass : IPolyline, IGeometryCollection, IPointCollection
    {
        private readonly List<PathClass> paths = new List<PathClass>();

        public ISpatialReference SpatialReference { get; private set; }
        public int GeometryCount { get { return paths.Count; } }
        public int PointCount { get { return paths.Sum(p => p.PointCount); } }

        public IGeometry get_Geometry(int index) { return paths[index]; }

        public void AddGeometry(IGeometry geometry, object before, object after) { paths.Add((PathClass)geometry); }

        public IPoint get_Point(int index)
        {
            foreach (PathClass path in paths)
            {
                if (index < path.PointCount)
                    return path.get_Point(index);
                index -= path.PointCount;
            }
            throw new ArgumentOutOfRangeException("index");
        }

        public void AddPoint(IPoint point, object before, object after)
        {
            if (paths.Count == 0)
                paths.Add(new PathClass());
            paths[paths.Count - 1].AddPoint(point, before, after);
        }

        public void Project(ISpatialReference newReferenceSystem)
        {
            paths.ForEach(p => p.Project(newReferenceSystem));
            SpatialReference = newReferenceSystem;
        }
    }
}
