namespace BackgroundControl.SatTrack.Algorithm.OrbitModel.Core
{
	using System;

	/// <summary>
	/// Earth-centred inertial position (km) at a moment
	/// </summary>
	public class Eci
	{
		public double X { get; private set; }
		public double Y { get; private set; }
		public double Z { get; private set; }

		/// <summary>
		/// Moment of the position (UTC)
		/// </summary>
		public DateTime Date { get; private set; }

		public Eci(double x, double y, double z, DateTime date)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
			this.Date = date;
		}

		/// <summary>
		/// Geodetic position on the WGS-72 ellipsoid
		/// </summary>
		public Geo ToGeo()
		{
			double r = Math.Sqrt(X * X + Y * Y);
			double e2 = Globals.F * (2.0 - Globals.F);
			double lat = Math.Atan2(Z, r);
			double c = 1.0;
			for (int i = 0; i < 10; i++)
			{
				double sinLat = Math.Sin(lat);
				c = 1.0 / Math.Sqrt(1.0 - e2 * sinLat * sinLat);
				lat = Math.Atan2(Z + Globals.Xkmper * c * e2 * sinLat, r);
			}
			double lon = Globals.Fmod2p(Math.Atan2(Y, X) - Globals.Gmst(Date));
			double alt = r / Math.Cos(lat) - Globals.Xkmper * c;
			return new Geo(lat, lon, alt);
		}
	}

	/// <summary>
	/// Geodetic latitude and east longitude (radians), altitude above the ellipsoid (km)
	/// </summary>
	public class Geo
	{
		public double Latitude { get; private set; }
		public double Longitude { get; private set; }
		public double Altitude { get; private set; }

		public Geo(double latitude, double longitude, double altitude)
		{
			this.Latitude = latitude;
			this.Longitude = longitude;
			this.Altitude = altitude;
		}
	}
}
