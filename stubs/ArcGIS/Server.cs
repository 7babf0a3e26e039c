// Stand-in for ArcGIS Engine's server connection (ESRI.ArcGIS.GISClient). The online map server is
// not reached: a connection lists the services named in AGSServices.txt beside this assembly (a name
// and a type a line), and opening one gives a map server with a default map name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.GISClient
{
    public interface IAGSServerObjectName : IName
    {
        string Name { get; }
        string Type { get; }
    }

    public interface IAGSServerObject
    {
    }

    public interface IAGSEnumServerObjectName
    {
        void Reset();
        IAGSServerObjectName Next();
    }

    public interface IAGSServerConnection
    {
        IAGSEnumServerObjectName ServerObjectNames { get; }
    }

    public interface IAGSServerConnectionFactory
    {
        IAGSServerConnection Open(IPropertySet connectionProperties, int hWnd);
    }

    internal class AGSServerObjectName : IAGSServerObjectName
    {
        public string Name { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Gives a map server whatever the service's Type is, whereas the engine opens an object of
        /// that type.
        /// </summary>
        public object Open() { return new AGSMapServer(); }
    }

    internal class AGSMapServer : IAGSServerObject, IMapServer
    {
        public string DefaultMapName { get { return "Layers"; } }
    }

    internal class AGSServerConnection : IAGSServerConnection, IAGSEnumServerObjectName
    {
        private readonly List<AGSServerObjectName> names;
        private int position;

        public AGSServerConnection(IEnumerable<AGSServerObjectName> names) { this.names = names.ToList(); }

        public IAGSEnumServerObjectName ServerObjectNames { get { return this; } }

        public void Reset() { position = 0; }

        public IAGSServerObjectName Next() { return position < names.Count ? names[position++] : null; }
    }

    public class AGSServerConnectionFactory : IAGSServerConnectionFactory
    {
        /// <summary>
        /// Ignores the connection properties and the window handle; any line that does not split on
        /// single spaces into exactly two fields is skipped.
        /// </summary>
        public IAGSServerConnection Open(IPropertySet connectionProperties, int hWnd)
        {
            string catalogue = Path.Combine(Path.GetDirectoryName(typeof(AGSServerConnectionFactory).Assembly.Location), "AGSServices.txt");
            return new AGSServerConnection(File.ReadAllLines(catalogue)
                .Select(line => line.Split(' '))
                .Where(field => field.Length == 2)
                .Select(field => new AGSServerObjectName { Name = field[0], Type = field[1] }));
        }
    }

    public class AGSServerConnectionFactoryClass : AGSServerConnectionFactory
    {
    }
}
