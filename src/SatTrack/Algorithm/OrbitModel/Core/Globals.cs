namespace BackgroundControl.SatTrack.Algorithm.OrbitModel.Core
{
	using System;

	/// <summary>
	/// Constants of the WGS-72 earth model used by SGP4/SDP4, and angle conversions
	/// </summary>
	public static class Globals
	{
		public const double TwoPi = 2.0 * Math.PI;
		public const double MinPerDay = 1440.0;

		/// <summary>
		/// Equatorial radius (km) and flattening
		/// </summary>
		public const double Xkmper = 6378.135;
		public const double F = 1.0 / 298.26;

		/// <summary>
		/// sqrt(GM) in earth radii^1.5 per minute, and the zonal harmonics J2/2, -3/8 J4 and J3
		/// </summary>
		public const double Xke = 0.0743669161;
		public const double Ck2 = 5.413080e-4;
		public const double Ck4 = 0.62098875e-6;
		public const double Xj3 = -0.253881e-5;

		/// <summary>
		/// Density function parameters of the atmosphere
		/// </summary>
		public const double Qoms2t = 1.88027916e-9;
		public const double S = 1.01222928;

		public static double Rad2Deg(double radians)
		{
			return radians * 180.0 / Math.PI;
		}

		public static double Deg2Rad(double degrees)
		{
			return degrees * Math.PI / 180.0;
		}

		/// <summary>
		/// Angle reduced to [0, 2pi)
		/// </summary>
		public static double Fmod2p(double angle)
		{
			angle %= TwoPi;
			return angle < 0.0 ? angle + TwoPi : angle;
		}

		/// <summary>
		/// Days since 1950 Jan 0.0 UTC
		/// </summary>
		public static double Ds50(DateTime utc)
		{
			return (utc - new DateTime(1949, 12, 31, 0, 0, 0, DateTimeKind.Utc)).TotalDays;
		}

		/// <summary>
		/// Greenwich sidereal time, in radians
		/// </summary>
		public static double Gmst(DateTime utc)
		{
			return Fmod2p(1.72944494 + 6.3003880987 * Ds50(utc));
		}
	}
}
