namespace BackgroundControl.SatTrack.Algorithm.OrbitModel.Core
{
	using System;
	using System.Globalization;

	/// <summary>
	/// NORAD two-line element set, parsed from its fixed columns
	/// </summary>
	public class Tle
	{
		/// <summary>
		/// Name line, may be null
		/// </summary>
		public string Name { get; private set; }

		public string Line1 { get; private set; }

		public string Line2 { get; private set; }

		/// <summary>
		/// Epoch of the element set (UTC)
		/// </summary>
		public DateTime Epoch { get; private set; }

		/// <summary>
		/// Drag term, in inverse earth radii
		/// </summary>
		public double BStar { get; private set; }

		/// <summary>
		/// Inclination, right ascension of ascending node, argument of perigee and mean anomaly, in radians
		/// </summary>
		public double Inclination { get; private set; }
		public double RightAscension { get; private set; }
		public double ArgPerigee { get; private set; }
		public double MeanAnomaly { get; private set; }

		public double Eccentricity { get; private set; }

		/// <summary>
		/// Mean motion, in radians per minute
		/// </summary>
		public double MeanMotion { get; private set; }

		/// <summary>
		/// Construct element set from its name line and its two element lines
		/// </summary>
		/// <param name="name">name line</param>
		/// <param name="line1">line 1</param>
		/// <param name="line2">line 2</param>
		public Tle(string name, string line1, string line2)
		{
			this.Name = name;
			this.Line1 = line1;
			this.Line2 = line2;

			// Two-digit years from 57 on belong to the 1900s, as NORAD defines them.
			int year = (int)Field(line1, 18, 2);
			year += (year < 57) ? 2000 : 1900;
			this.Epoch = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(Field(line1, 20, 12) - 1.0);
			this.BStar = Exponent(line1.Substring(53, 8));

			this.Inclination = Globals.Deg2Rad(Field(line2, 8, 8));
			this.RightAscension = Globals.Deg2Rad(Field(line2, 17, 8));
			this.Eccentricity = Field("." + line2.Substring(26, 7), 0, 8);
			this.ArgPerigee = Globals.Deg2Rad(Field(line2, 34, 8));
			this.MeanAnomaly = Globals.Deg2Rad(Field(line2, 43, 8));
			this.MeanMotion = Field(line2, 52, 11) * Globals.TwoPi / Globals.MinPerDay;
		}

		private static double Field(string line, int start, int length)
		{
			string text = line.Substring(start, length).Trim();
			return text == "" ? 0.0 : double.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Field with an implied leading decimal point and a signed power of ten, e.g. " 66816-4" is 0.66816e-4
		/// </summary>
		private static double Exponent(string field)
		{
			string text = field.Trim();
			if (text == "")
			{
				return 0.0;
			}
			double sign = 1.0;
			if (text[0] == '-' || text[0] == '+')
			{
				sign = (text[0] == '-') ? -1.0 : 1.0;
				text = text.Substring(1);
			}
			double mantissa = double.Parse("0." + text.Substring(0, text.Length - 2), CultureInfo.InvariantCulture);
			return sign * mantissa * Math.Pow(10.0, int.Parse(text.Substring(text.Length - 2), CultureInfo.InvariantCulture));
		}
	}
}
