/*
 * Turns one element set into positions. The constructor recovers mean motion and semimajor axis,
 * chooses the model by period and precomputes gravity and drag coefficients into readonly fields;
 * GetPosition applies them for a given number of minutes after epoch. From a 225-minute period up,
 * a Deep instance supplies the secular and periodic lunar-solar terms; below it, the higher-order
 * drag terms are skipped when perigee is under 220 km. GetPosition then solves Kepler's equation,
 * adds short-period terms and returns a position in km, or throws DecayException.
 */
namespace BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit
{
	using System;
	using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;

	/// <summary>
	/// Orbit of one element set, propagated by the NORAD SGP4 model for periods under 225 minutes
	/// and by SDP4 from 225 minutes up (Spacetrack Report #3)
	/// </summary>
	public class Orbit
	{
		public Tle Tle { get; private set; }

		/// <summary>
		/// Time of one revolution
		/// </summary>
		public TimeSpan Period { get; private set; }

		// Elements at epoch
		private readonly double xmo, xnodeo, omegao, eo, xincl, bstar;
		// Recovered original mean motion (rad/min) and semimajor axis (earth radii)
		private readonly double xnodp, aodp;
		/// <summary>
		/// True when perigee lies below 220 km; d2–d4 and t3cof–t5cof then stay zero, and
		/// GetPosition skips the higher-order drag terms.
		/// </summary>
		private readonly bool isimp;
		private readonly double cosio, sinio, x3thm1, x1mth2, x7thm1, eta, c1, c4, c5, d2, d3, d4;
		private readonly double xmdot, omgdot, xnodot, omgcof, xmcof, xnodcf, t2cof, t3cof, t4cof, t5cof;
		private readonly double xlcof, aycof, delmo, sinmo;
		private readonly Deep deep;

		/// <summary>
		/// Construct orbit from element set
		/// </summary>
		/// <param name="tle">two-line element set</param>
		public Orbit(Tle tle)
		{
			this.Tle = tle;
			xmo = tle.MeanAnomaly;
			xnodeo = tle.RightAscension;
			omegao = tle.ArgPerigee;
			eo = tle.Eccentricity;
			xincl = tle.Inclination;
			bstar = tle.BStar;

			// First estimate of the semimajor axis in earth radii from the mean motion in rad/min;
			// for example, 15 rev/day is 15·2π/1440 ≈ 0.06545 rad/min.
			double a1 = Math.Pow(Globals.Xke / tle.MeanMotion, 2.0 / 3.0);
			cosio = Math.Cos(xincl);
			double theta2 = cosio * cosio;
			x3thm1 = 3.0 * theta2 - 1.0;
			double eosq = eo * eo;
			double betao2 = 1.0 - eosq;
			double betao = Math.Sqrt(betao2);
			double del1 = 1.5 * Globals.Ck2 * x3thm1 / (a1 * a1 * betao * betao2);
			double ao = a1 * (1.0 - del1 * (0.5 * 2.0 / 3.0 + del1 * (1.0 + 134.0 / 81.0 * del1)));
			double delo = 1.5 * Globals.Ck2 * x3thm1 / (ao * ao * betao * betao2);
			// Period follows from the corrected xnodp, so the example above gives about 96 minutes
			// and the near-earth model.
			xnodp = tle.MeanMotion / (1.0 + delo);
			aodp = ao / (1.0 - delo);
			Period = TimeSpan.FromMinutes(Globals.TwoPi / xnodp);

			// aodp·(1−eo) is the perigee distance in earth radii, compared here with the earth
			// radius plus 220 km.
			isimp = aodp * (1.0 - eo) < 220.0 / Globals.Xkmper + 1.0;

			// Density parameters for perigees under 156 km
			double s4 = Globals.S;
			double qoms24 = Globals.Qoms2t;
			double perige = (aodp * (1.0 - eo) - 1.0) * Globals.Xkmper;
			// Below a 156 km perigee, s4 follows perigee height with a floor of 20 km. For
			// example, a 120 km perigee gives s4 = 42, qoms24 = ((120−42)/6378.135)^4 and then s4
			// = 1 + 42/6378.135.
			if (perige < 156.0)
			{
				s4 = perige <= 98.0 ? 20.0 : perige - 78.0;
				qoms24 = Math.Pow((120.0 - s4) / Globals.Xkmper, 4);
				s4 = s4 / Globals.Xkmper + 1.0;
			}

			double pinvsq = 1.0 / (aodp * aodp * betao2 * betao2);
			double tsi = 1.0 / (aodp - s4);
			eta = aodp * eo * tsi;
			double etasq = eta * eta;
			double eeta = eo * eta;
			double psisq = Math.Abs(1.0 - etasq);
			double coef = qoms24 * Math.Pow(tsi, 4);
			double coef1 = coef / Math.Pow(psisq, 3.5);
			double c2 = coef1 * xnodp * (aodp * (1.0 + 1.5 * etasq + eeta * (4.0 + etasq))
				+ 0.75 * Globals.Ck2 * tsi / psisq * x3thm1 * (8.0 + 3.0 * etasq * (8.0 + etasq)));
			// A zero BStar makes c1, and with it xnodcf and t2cof, zero.
			c1 = bstar * c2;
			sinio = Math.Sin(xincl);
			double a3ovk2 = -Globals.Xj3 / Globals.Ck2;
			x1mth2 = 1.0 - theta2;
			c4 = 2.0 * xnodp * coef1 * aodp * betao2 * (eta * (2.0 + 0.5 * etasq) + eo * (0.5 + 2.0 * etasq)
				- 2.0 * Globals.Ck2 * tsi / (aodp * psisq) * (-3.0 * x3thm1 * (1.0 - 2.0 * eeta + etasq * (1.5 - 0.5 * eeta))
				+ 0.75 * x1mth2 * (2.0 * etasq - eeta * (1.0 + etasq)) * Math.Cos(2.0 * omegao)));
			double theta4 = theta2 * theta2;
			double temp1 = 3.0 * Globals.Ck2 * pinvsq * xnodp;
			double temp2 = temp1 * Globals.Ck2 * pinvsq;
			double temp3 = 1.25 * Globals.Ck4 * pinvsq * pinvsq * xnodp;
			// Secular rates per minute of mean anomaly, perigee and node, from the J2 and J4
			// terms.
			xmdot = xnodp + 0.5 * temp1 * betao * x3thm1 + 0.0625 * temp2 * betao * (13.0 - 78.0 * theta2 + 137.0 * theta4);
			double x1m5th = 1.0 - 5.0 * theta2;
			omgdot = -0.5 * temp1 * x1m5th + 0.0625 * temp2 * (7.0 - 114.0 * theta2 + 395.0 * theta4)
				+ temp3 * (3.0 - 36.0 * theta2 + 49.0 * theta4);
			double xhdot1 = -temp1 * cosio;
			xnodot = xhdot1 + (0.5 * temp2 * (4.0 - 19.0 * theta2) + 2.0 * temp3 * (3.0 - 7.0 * theta2)) * cosio;
			xnodcf = 3.5 * betao2 * xhdot1 * c1;
			t2cof = 1.5 * c1;
			xlcof = 0.125 * a3ovk2 * sinio * (3.0 + 5.0 * cosio) / (1.0 + cosio);
			aycof = 0.25 * a3ovk2 * sinio;
			x7thm1 = 7.0 * theta2 - 1.0;

			// Deep-space path: once Deep is built the constructor returns, so c3, c5, omgcof,
			// xmcof, delmo, sinmo and the d and t3–t5 coefficients stay zero, and GetPosition's
			// deep branch does not read them.
			if (Period.TotalMinutes >= 225.0)
			{
				deep = new Deep(tle, xnodp, aodp, eosq, sinio, cosio, betao, theta2, betao2, xmdot, omgdot, xnodot);
				return;
			}

			double c3 = coef * tsi * a3ovk2 * xnodp * sinio / eo;
			c5 = 2.0 * coef1 * aodp * betao2 * (1.0 + 2.75 * (etasq + eeta) + eeta * etasq);
			omgcof = bstar * c3 * Math.Cos(omegao);
			xmcof = -2.0 / 3.0 * coef * bstar / eeta;
			delmo = Math.Pow(1.0 + eta * Math.Cos(xmo), 3);
			sinmo = Math.Sin(xmo);
			// The extra drag coefficients are computed only when perigee is at or above 220 km.
			if (!isimp)
			{
				double c1sq = c1 * c1;
				d2 = 4.0 * aodp * tsi * c1sq;
				double temp = d2 * tsi * c1 / 3.0;
				d3 = (17.0 * aodp + s4) * temp;
				d4 = 0.5 * temp * aodp * tsi * (221.0 * aodp + 31.0 * s4) * c1;
				t3cof = d2 + 2.0 * c1sq;
				t4cof = 0.25 * (3.0 * d3 + c1 * (12.0 * d2 + 10.0 * c1sq));
				t5cof = 0.2 * (3.0 * d4 + 12.0 * c1 * d3 + 6.0 * d2 * d2 + 15.0 * c1sq * (2.0 * d2 + c1sq));
			}
		}

		/// <summary>
		/// Time elapsed since the epoch of the element set
		/// </summary>
		/// <param name="time">moment</param>
		public TimeSpan TPlusEpoch(DateTime time)
		{
			// The moment is converted to UTC first, since Epoch is UTC.
			return time.ToUniversalTime() - Tle.Epoch;
		}

		/// <summary>
		/// Position at a moment
		/// </summary>
		/// <param name="time">moment</param>
		public Eci GetPosition(DateTime time)
		{
			return GetPosition(TPlusEpoch(time).TotalMinutes);
		}

		/// <summary>
		/// Position at a time after epoch
		/// </summary>
		/// <param name="tsince">minutes since epoch</param>
		public Eci GetPosition(double tsince)
		{
			// Secular gravity and atmospheric drag
			double xmdf = xmo + xmdot * tsince;
			double omega = omegao + omgdot * tsince;
			double tsq = tsince * tsince;
			double xnode = xnodeo + xnodot * tsince + xnodcf * tsq;
			double tempa = 1.0 - c1 * tsince;
			double tempe = bstar * c4 * tsince;
			double templ = t2cof * tsq;
			double a, e, xmp, xinc = xincl;
			// Deep path: Secular updates the mean elements and the mean motion xn, a is rebuilt
			// from that xn, and Periodics adds the lunar-solar terms. templ is zeroed once it has
			// been folded into xmp, so xl does not add it again.
			if (deep != null)
			{
				double xn = xnodp;
				double em;
				deep.Secular(ref xmdf, ref omega, ref xnode, out em, out xinc, ref xn, tsince);
				a = Math.Pow(Globals.Xke / xn, 2.0 / 3.0) * tempa * tempa;
				e = em - tempe;
				xmp = xmdf + xnodp * templ;
				deep.Periodics(ref e, ref xinc, ref omega, ref xnode, ref xmp, tsince);
				templ = 0.0;
			}
			else
			{
				xmp = xmdf;
				if (!isimp)
				{
					// Higher-order drag for perigees at or above 220 km: corrections to perigee
					// and mean anomaly, plus cubic and quartic terms in tsince.
					double delomg = omgcof * tsince;
					double delm = xmcof * (Math.Pow(1.0 + eta * Math.Cos(xmdf), 3) - delmo);
					xmp = xmdf + delomg + delm;
					omega -= delomg + delm;
					double tcube = tsq * tsince;
					double tfour = tsince * tcube;
					tempa -= d2 * tsq + d3 * tcube + d4 * tfour;
					tempe += bstar * c5 * (Math.Sin(xmp) - sinmo);
					templ += t3cof * tcube + tfour * (t4cof + tsince * t5cof);
				}
				a = aodp * tempa * tempa;
				e = eo - tempe;
			}
			// The drag factor must stay positive and the eccentricity within (−0.001, 1);
			// otherwise the exception carries the moment and the name line.
			if (tempa <= 0.0 || e <= -0.001 || e >= 1.0)
			{
				throw new DecayException(Tle.Epoch.AddMinutes(tsince), Tle.Name);
			}
			double xl = xmp + omega + xnode + xnodp * templ;
			double beta = Math.Sqrt(1.0 - e * e);

			// Long period periodics
			double axn = e * Math.Cos(omega);
			double temp = 1.0 / (a * beta * beta);
			double xll = temp * xlcof * axn;
			double aynl = temp * aycof;
			double xlt = xl + xll;
			double ayn = e * Math.Sin(omega) + aynl;

			// Kepler's equation
			double capu = Globals.Fmod2p(xlt - xnode);
			// Newton iteration for the eccentric anomaly plus perigee, starting at capu; at most
			// ten steps, stopping when a step changes the angle by 1e-6 rad or less.
			double epw = capu, sinepw = 0, cosepw = 0, temp3 = 0, temp4 = 0, temp5 = 0, temp6 = 0;
			for (int i = 0; i < 10; i++)
			{
				sinepw = Math.Sin(epw);
				cosepw = Math.Cos(epw);
				temp3 = axn * sinepw;
				temp4 = ayn * cosepw;
				temp5 = axn * cosepw;
				temp6 = ayn * sinepw;
				double next = (capu - temp4 + temp3 - epw) / (1.0 - temp5 - temp6) + epw;
				bool done = Math.Abs(next - epw) <= 1.0e-6;
				epw = next;
				if (done)
				{
					break;
				}
			}

			// Short period preliminary quantities
			double ecose = temp5 + temp6;
			// sinepw, cosepw and temp3–temp6 come from the angle evaluated in the last step,
			// before its final update, and feed the terms below.
			double esine = temp3 - temp4;
			double elsq = axn * axn + ayn * ayn;
			temp = 1.0 - elsq;
			double pl = a * temp;
			double r = a * (1.0 - ecose);
			double temp2 = a / r;
			double betal = Math.Sqrt(temp);
			temp3 = 1.0 / (1.0 + betal);
			double cosu = temp2 * (cosepw - axn + ayn * esine * temp3);
			double sinu = temp2 * (sinepw - ayn - axn * esine * temp3);
			// u is the argument of latitude.
			double u = Math.Atan2(sinu, cosu);
			double sin2u = 2.0 * sinu * cosu;
			double cos2u = 2.0 * cosu * cosu - 1.0;
			temp = 1.0 / pl;
			double temp1 = Globals.Ck2 * temp;
			temp2 = temp1 * temp;

			// Short periodics
			double rk = r * (1.0 - 1.5 * temp2 * betal * x3thm1) + 0.5 * temp1 * x1mth2 * cos2u;
			double uk = u - 0.25 * temp2 * x7thm1 * sin2u;
			double xnodek = xnode + 1.5 * temp2 * cosio * sin2u;
			double xinck = xinc + 1.5 * temp2 * cosio * sinio * cos2u;
			// A corrected radius under one earth radius throws the same exception.
			if (rk < 1.0)
			{
				throw new DecayException(Tle.Epoch.AddMinutes(tsince), Tle.Name);
			}

			// Orientation vector
			double sinuk = Math.Sin(uk), cosuk = Math.Cos(uk);
			double sinik = Math.Sin(xinck), cosik = Math.Cos(xinck);
			double sinnok = Math.Sin(xnodek), cosnok = Math.Cos(xnodek);
			// Unit vector from the node, inclination and argument of latitude, scaled by rk and
			// Xkmper into km; the Eci date is epoch plus tsince.
			double ux = -sinnok * cosik * sinuk + cosnok * cosuk;
			double uy = cosnok * cosik * sinuk + sinnok * cosuk;
			double uz = sinik * sinuk;
			return new Eci(rk * ux * Globals.Xkmper, rk * uy * Globals.Xkmper, rk * uz * Globals.Xkmper, Tle.Epoch.AddMinutes(tsince));
		}
	}
}
