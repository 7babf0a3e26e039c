/*
 * Precomputes the lunar and solar rates and periodic coefficients from one element set and the
 * near-earth quantities Orbit derives, and for resonant orbits the resonance coefficients. For
 * each time, Orbit calls Secular and then Periodics. Secular adds linear drift to the mean
 * elements and, for resonant orbits, integrates mean motion and longitude from epoch. Periodics
 * adds the sun and moon periodic terms to what Secular returned. Every field is readonly and set
 * in the constructor, and both methods work on locals and parameters, so one instance serves any
 * number of calls.
 */
namespace BackgroundControl.SatTrack.Algorithm.OrbitModel.Orbit
{
	using System;
	using BackgroundControl.SatTrack.Algorithm.OrbitModel.Core;

	/// <summary>
	/// Deep-space terms of SDP4: lunar and solar secular and periodic perturbations, and the
	/// geopotential resonance of 12-hour and synchronous orbits (Spacetrack Report #3, DEEP)
	/// </summary>
	internal class Deep
	{
		/// <summary>
		/// Solar constants, with the lunar ones on the next line; C1ss and C1l seed cc, which
		/// scales every s-term in the constructor's sun and moon passes.
		/// </summary>
		private const double Zns = 1.19459e-5, C1ss = 2.9864797e-6, Zes = 0.01675;
		private const double Znl = 1.5835218e-4, C1l = 4.7968065e-7, Zel = 0.05490;
		/// <summary>
		/// Fixed orientation of the sun's apparent orbit, used in the first pass; the moon's
		/// counterparts are computed from the epoch below.
		/// </summary>
		private const double Zcosis = 0.91744867, Zsinis = 0.39785416, Zsings = -0.98088458, Zcosgs = 0.1945905;
		/// <summary>
		/// Q and Root constants scale del1–del3 and d2201–d5433, G and Fasx values are phase
		/// offsets inside the resonance sines and cosines, and Thdt is the rate per minute at which
		/// Secular advances thgr.
		/// </summary>
		private const double Q22 = 1.7891679e-6, Q31 = 2.1460748e-6, Q33 = 2.2123015e-7;
		private const double G22 = 5.7686396, G32 = 0.95240898, G44 = 1.8014998, G52 = 1.0508330, G54 = 4.4108898;
		private const double Root22 = 1.7891679e-6, Root32 = 3.7393792e-7, Root44 = 7.3636953e-9;
		private const double Root52 = 1.1428639e-7, Root54 = 2.1765803e-9, Thdt = 4.3752691e-3;
		private const double Fasx2 = 0.13130908, Fasx4 = 2.8843198, Fasx6 = 0.37448087;
		/// <summary>
		/// Integration step of Secular, in minutes.
		/// </summary>
		private const double Stepp = 720.0;

		// Mean motion and eccentricity of the sun's, then the moon's, apparent orbit
		private static readonly double[] Zn = { Zns, Znl }, Ze = { Zes, Zel };

		/// <summary>
		/// Epoch values are copied so Secular and Periodics need no Tle; thgr is the sidereal angle
		/// at epoch.
		/// </summary>
		private readonly double eo, xincl, omegao, sinio, cosio, omgdot, xnq, thgr;
		/// <summary>
		/// Secular rates of eccentricity, inclination, xll, argument of perigee and node, summed
		/// over the sun and moon passes of the constructor loop from a starting value of zero.
		/// </summary>
		private readonly double sse, ssi, ssl, ssg, ssh;
		// Mean anomaly at epoch and periodic coefficients (e2, e3, i2, i3, l2, l3, l4, gh2, gh3, gh4,
		// h2, h3) of the sun, then the moon
		private readonly double[] zmo = new double[2];
		private readonly double[][] periodic = new double[2][];
		/// <summary>
		/// resonant is set for both resonance branches and synchronous only for the first; when the
		/// constructor returns early both stay false, and xfact and every resonance coefficient
		/// stay zero.
		/// </summary>
		private readonly bool resonant, synchronous;
		private readonly double del1, del2, del3, xlamo, xfact;
		private readonly double d2201, d2211, d3210, d3222, d4410, d4422, d5220, d5232, d5421, d5433;

		public Deep(Tle tle, double xnodp, double aodp, double eqsq, double siniq, double cosiq, double rteqsq,
			double cosq2, double bsq, double xlldot, double omgdt, double xnodot)
		{
			eo = tle.Eccentricity;
			xincl = tle.Inclination;
			omegao = tle.ArgPerigee;
			sinio = siniq;
			cosio = cosiq;
			omgdot = omgdt;
			xnq = xnodp;
			double xnodeo = tle.RightAscension;
			double xmao = tle.MeanAnomaly;
			double aqnv = 1.0 / aodp;
			double sinq = Math.Sin(xnodeo), cosq = Math.Cos(xnodeo);
			double sinomo = Math.Sin(omegao), cosomo = Math.Cos(omegao);
			thgr = Globals.Gmst(tle.Epoch);

			// Lunar and solar terms at epoch
			double day = Globals.Ds50(tle.Epoch) + 18261.5;
			double xnodce = 4.5236020 - 9.2422029e-4 * day;
			double stem = Math.Sin(xnodce), ctem = Math.Cos(xnodce);
			double zcosil = 0.91375164 - 0.03568096 * ctem;
			double zsinil = Math.Sqrt(1.0 - zcosil * zcosil);
			double zsinhl = 0.089683511 * stem / zsinil;
			double zcoshl = Math.Sqrt(1.0 - zsinhl * zsinhl);
			double c = 4.7199672 + 0.22997150 * day;
			double gam = 5.8351514 + 0.0019443680 * day;
			// Moon's mean anomaly at epoch; zmo[0], the sun's, follows below.
			zmo[1] = Globals.Fmod2p(c - gam);
			double zx = 0.39785416 * stem / zsinil;
			double zy = zcoshl * ctem + 0.91744867 * zsinhl * stem;
			// zx becomes the moon's angle, whose cosine and sine replace zcosg and zsing for the
			// second pass.
			zx = gam + Math.Atan2(zx, zy) - xnodce;
			zmo[0] = Globals.Fmod2p(6.2565837 + 0.017201977 * day);

			// The same terms are worked out twice: first for the sun, then for the moon.
			double zcosg = Zcosgs, zsing = Zsings, zcosi = Zcosis, zsini = Zsinis, zcosh = cosq, zsinh = sinq;
			// xnoi is the inverse mean motion; with cc it gives s3, the scale of each term in a
			// pass.
			double cc = C1ss, xnoi = 1.0 / xnq;
			// Pass 0 uses the sun's fixed orientation and C1ss; the end of the pass resets the
			// variables for the moon, so pass 1 applies the same formulas to the moon. The ss sums
			// add both passes, while periodic keeps one row per body.
			for (int body = 0; body < 2; body++)
			{
				double a1 = zcosg * zcosh + zsing * zcosi * zsinh;
				double a3 = -zsing * zcosh + zcosg * zcosi * zsinh;
				double a7 = -zcosg * zsinh + zsing * zcosi * zcosh;
				double a8 = zsing * zsini;
				double a9 = zsing * zsinh + zcosg * zcosi * zcosh;
				double a10 = zcosg * zsini;
				double a2 = cosiq * a7 + siniq * a8;
				double a4 = cosiq * a9 + siniq * a10;
				double a5 = -siniq * a7 + cosiq * a8;
				double a6 = -siniq * a9 + cosiq * a10;
				double x1 = a1 * cosomo + a2 * sinomo;
				double x2 = a3 * cosomo + a4 * sinomo;
				double x3 = -a1 * sinomo + a2 * cosomo;
				double x4 = -a3 * sinomo + a4 * cosomo;
				double x5 = a5 * sinomo;
				double x6 = a6 * sinomo;
				double x7 = a5 * cosomo;
				double x8 = a6 * cosomo;
				double z31 = 12.0 * x1 * x1 - 3.0 * x3 * x3;
				double z32 = 24.0 * x1 * x2 - 6.0 * x3 * x4;
				double z33 = 12.0 * x2 * x2 - 3.0 * x4 * x4;
				double z1 = 3.0 * (a1 * a1 + a2 * a2) + z31 * eqsq;
				double z2 = 6.0 * (a1 * a3 + a2 * a4) + z32 * eqsq;
				double z3 = 3.0 * (a3 * a3 + a4 * a4) + z33 * eqsq;
				double z11 = -6.0 * a1 * a5 + eqsq * (-24.0 * x1 * x7 - 6.0 * x3 * x5);
				double z12 = -6.0 * (a1 * a6 + a3 * a5) + eqsq * (-24.0 * (x2 * x7 + x1 * x8) - 6.0 * (x3 * x6 + x4 * x5));
				double z13 = -6.0 * a3 * a6 + eqsq * (-24.0 * x2 * x8 - 6.0 * x4 * x6);
				double z21 = 6.0 * a2 * a5 + eqsq * (24.0 * x1 * x5 - 6.0 * x3 * x7);
				double z22 = 6.0 * (a4 * a5 + a2 * a6) + eqsq * (24.0 * (x2 * x5 + x1 * x6) - 6.0 * (x4 * x7 + x3 * x8));
				double z23 = 6.0 * a4 * a6 + eqsq * (24.0 * x2 * x6 - 6.0 * x4 * x8);
				z1 = z1 + z1 + bsq * z31;
				z2 = z2 + z2 + bsq * z32;
				z3 = z3 + z3 + bsq * z33;
				double s3 = cc * xnoi;
				double s2 = -0.5 * s3 / rteqsq;
				double s4 = s3 * rteqsq;
				double s1 = -15.0 * eo * s4;
				double s5 = x1 * x3 + x2 * x4;
				double s6 = x2 * x3 + x1 * x4;
				double s7 = x2 * x4 - x1 * x3;
				double zn = Zn[body];
				// At small epoch inclinations sh is zeroed, so no sh term enters the perigee or
				// node rate.
				double sh = (xincl < 5.2359877e-2) ? 0.0 : -zn * s2 * (z21 + z23);
				sse += s1 * zn * s5;
				ssi += s2 * zn * (z11 + z13);
				ssl += -zn * s3 * (z1 + z3 - 14.0 - 6.0 * eqsq);
				ssg += s4 * zn * (z31 + z33 - 6.0) - cosiq / siniq * sh;
				ssh += sh / siniq;
				// Twelve coefficients in the order Periodics reads them: c[0..1] eccentricity,
				// c[2..3] inclination, c[4..6] xll, c[7..9] perigee, c[10..11] node.
				periodic[body] = new[] { 2.0 * s1 * s6, 2.0 * s1 * s7, 2.0 * s2 * z12, 2.0 * s2 * (z13 - z11),
					-2.0 * s3 * z2, -2.0 * s3 * (z3 - z1), -2.0 * s3 * (-21.0 - 9.0 * eqsq) * Ze[body],
					2.0 * s4 * z32, 2.0 * s4 * (z33 - z31), -18.0 * s4 * Ze[body], -2.0 * s2 * z22, -2.0 * s2 * (z23 - z21) };

				// Then the moon
				zcosg = Math.Cos(zx);
				zsing = Math.Sin(zx);
				zcosi = zcosil;
				zsini = zsinil;
				zcosh = zcoshl * cosq + zsinhl * sinq;
				zsinh = sinq * zcoshl - cosq * zsinhl;
				cc = C1l;
			}

			// Geopotential resonance: synchronous orbits, and 12-hour orbits of eccentricity 0.5 and up
			double bfact;
			double eq = eo;
			// A mean motion in rad/min strictly between these bounds counts as synchronous; for
			// example, one revolution per 1440 minutes gives 2π/1440 ≈ 0.0043633, inside the
			// range.
			if (xnq < 0.0052359877 && xnq > 0.0034906585)
			{
				resonant = synchronous = true;
				double g200 = 1.0 + eqsq * (-2.5 + 0.8125 * eqsq);
				double g310 = 1.0 + 2.0 * eqsq;
				double g300 = 1.0 + eqsq * (-6.0 + 6.60937 * eqsq);
				double f220 = 0.75 * (1.0 + cosiq) * (1.0 + cosiq);
				double f311 = 0.9375 * siniq * siniq * (1.0 + 3.0 * cosiq) - 0.75 * (1.0 + cosiq);
				double f330 = 1.0 + cosiq;
				f330 = 1.875 * f330 * f330 * f330;
				// del1 first holds 3n²/a², and del2 and del3 are built from it before del1 is
				// overwritten with its own value, so this order has to stay.
				del1 = 3.0 * xnq * xnq * aqnv * aqnv;
				del2 = 2.0 * del1 * f220 * g200 * Q22;
				del3 = 3.0 * del1 * f330 * g300 * Q33 * aqnv;
				del1 = del1 * f311 * g310 * Q31 * aqnv;
				// Resonance angle at epoch: mean anomaly plus node plus perigee, less the sidereal
				// angle.
				xlamo = xmao + xnodeo + omegao - thgr;
				// bfact is the rate of that angle; xfact below subtracts xnq, so Secular's xldot =
				// xni + xfact starts at bfact, because xni equals xnq at epoch.
				bfact = xlldot + (omgdt + xnodot) - Thdt + ssl + ssg + ssh;
			}
			else if (xnq >= 8.26e-3 && xnq <= 9.24e-3 && eq >= 0.5)
			{
				resonant = true;
				double eoc = eq * eqsq;
				double g201 = -0.306 - (eq - 0.64) * 0.440;
				double g211, g310, g322, g410, g422, g520, g533, g521, g532;
				// The g coefficients are cubic fits in eccentricity, with separate fits at or
				// below and above 0.65 (g520 split again at 0.715), and for g533, g521 and g532
				// split at 0.7.
				if (eq <= 0.65)
				{
					g211 = 3.616 - 13.247 * eq + 16.290 * eqsq;
					g310 = -19.302 + 117.390 * eq - 228.419 * eqsq + 156.591 * eoc;
					g322 = -18.9068 + 109.7927 * eq - 214.6334 * eqsq + 146.5816 * eoc;
					g410 = -41.122 + 242.694 * eq - 471.094 * eqsq + 313.953 * eoc;
					g422 = -146.407 + 841.880 * eq - 1629.014 * eqsq + 1083.435 * eoc;
					g520 = -532.114 + 3017.977 * eq - 5740.0 * eqsq + 3708.276 * eoc;
				}
				else
				{
					g211 = -72.099 + 331.819 * eq - 508.738 * eqsq + 266.724 * eoc;
					g310 = -346.844 + 1582.851 * eq - 2415.925 * eqsq + 1246.113 * eoc;
					g322 = -342.585 + 1554.908 * eq - 2366.899 * eqsq + 1215.972 * eoc;
					g410 = -1052.797 + 4758.686 * eq - 7193.992 * eqsq + 3651.957 * eoc;
					g422 = -3581.69 + 16178.11 * eq - 24462.77 * eqsq + 12422.52 * eoc;
					g520 = (eq <= 0.715) ? 1464.74 - 4664.75 * eq + 3763.64 * eqsq
						: -5149.66 + 29936.92 * eq - 54087.36 * eqsq + 31324.56 * eoc;
				}
				if (eq < 0.7)
				{
					g533 = -919.2277 + 4988.61 * eq - 9064.77 * eqsq + 5542.21 * eoc;
					g521 = -822.71072 + 4568.6173 * eq - 8491.4146 * eqsq + 5337.524 * eoc;
					g532 = -853.666 + 4690.25 * eq - 8624.77 * eqsq + 5341.4 * eoc;
				}
				else
				{
					g533 = -37995.78 + 161616.52 * eq - 229838.2 * eqsq + 109377.94 * eoc;
					g521 = -51752.104 + 218913.95 * eq - 309468.16 * eqsq + 146349.42 * eoc;
					g532 = -40023.88 + 170470.89 * eq - 242699.48 * eqsq + 115605.82 * eoc;
				}
				double sini2 = siniq * siniq;
				double f220 = 0.75 * (1.0 + 2.0 * cosiq + cosq2);
				double f221 = 1.5 * sini2;
				double f321 = 1.875 * siniq * (1.0 - 2.0 * cosiq - 3.0 * cosq2);
				double f322 = -1.875 * siniq * (1.0 + 2.0 * cosiq - 3.0 * cosq2);
				double f441 = 35.0 * sini2 * f220;
				double f442 = 39.3750 * sini2 * sini2;
				double f522 = 9.84375 * siniq * (sini2 * (1.0 - 2.0 * cosiq - 5.0 * cosq2)
					+ 0.33333333 * (-2.0 + 4.0 * cosiq + 6.0 * cosq2));
				double f523 = siniq * (4.92187512 * sini2 * (-2.0 - 4.0 * cosiq + 10.0 * cosq2)
					+ 6.56250012 * (1.0 + 2.0 * cosiq - 3.0 * cosq2));
				double f542 = 29.53125 * siniq * (2.0 - 8.0 * cosiq + cosq2 * (-12.0 + 8.0 * cosiq + 10.0 * cosq2));
				double f543 = 29.53125 * siniq * (-2.0 - 8.0 * cosiq + cosq2 * (12.0 + 8.0 * cosiq - 10.0 * cosq2));
				// temp1 gains one factor of aqnv per degree, so the degree-2 terms scale with
				// 1/a², degree 3 with 1/a³, degree 4 with 1/a⁴ and degree 5 with 1/a⁵.
				double temp1 = 3.0 * xnq * xnq * aqnv * aqnv;
				double temp = temp1 * Root22;
				d2201 = temp * f220 * g201;
				d2211 = temp * f221 * g211;
				temp1 *= aqnv;
				temp = temp1 * Root32;
				d3210 = temp * f321 * g310;
				d3222 = temp * f322 * g322;
				temp1 *= aqnv;
				temp = 2.0 * temp1 * Root44;
				d4410 = temp * f441 * g410;
				d4422 = temp * f442 * g422;
				temp1 *= aqnv;
				temp = temp1 * Root52;
				d5220 = temp * f522 * g520;
				d5232 = temp * f523 * g532;
				temp = 2.0 * temp1 * Root54;
				d5421 = temp * f542 * g521;
				d5433 = temp * f543 * g533;
				// This angle uses twice the node and twice the sidereal angle, matching Secular's
				// final xl + temp + temp.
				xlamo = xmao + xnodeo + xnodeo - thgr - thgr;
				bfact = xlldot + xnodot + xnodot - Thdt - Thdt + ssl + ssh + ssh;
			}
			else
			{
				// Non-resonant orbits skip the resonance setup and leave xfact at zero.
				return;
			}
			xfact = bfact - xnq;
		}

		/// <summary>
		/// Lunar-solar secular terms and resonance integration (DPSEC)
		/// </summary>
		public void Secular(ref double xll, ref double omgasm, ref double xnodes, out double em, out double xinc,
			ref double xn, double t)
		{
			// Linear drift: xll, omgasm and xnodes are updated in place, while em and xinc are new
			// outputs.
			xll += ssl * t;
			omgasm += ssg * t;
			xnodes += ssh * t;
			em = eo + sse * t;
			xinc = xincl + ssi * t;
			// A negative inclination is folded back by negating it and turning the node by π and
			// the perigee by −π.
			if (xinc < 0.0)
			{
				xinc = -xinc;
				xnodes += Math.PI;
				omgasm -= Math.PI;
			}
			if (!resonant)
			{
				return;
			}

			// Integrated from epoch in 720-minute steps towards t, then the remainder
			double xli = xlamo, xni = xnq, atime = 0.0;
			// The step direction follows the sign of t, so negative times integrate backwards.
			double delt = (t >= 0.0) ? Stepp : -Stepp;
			double xndot, xnddt, xldot;
			// Each call restarts from epoch, so the cost grows with |t|. For example, t = 1500
			// steps from atime 0 and 720, stops at 1440 because |1500−1440| < 720, and the
			// remaining 60 minutes are covered after the loop.
			while (true)
			{
				if (synchronous)
				{
					xndot = del1 * Math.Sin(xli - Fasx2) + del2 * Math.Sin(2.0 * (xli - Fasx4)) + del3 * Math.Sin(3.0 * (xli - Fasx6));
					xnddt = del1 * Math.Cos(xli - Fasx2) + 2.0 * del2 * Math.Cos(2.0 * (xli - Fasx4))
						+ 3.0 * del3 * Math.Cos(3.0 * (xli - Fasx6));
				}
				else
				{
					double xomi = omegao + omgdot * atime;
					double x2omi = xomi + xomi;
					double x2li = xli + xli;
					xndot = d2201 * Math.Sin(x2omi + xli - G22) + d2211 * Math.Sin(xli - G22)
						+ d3210 * Math.Sin(xomi + xli - G32) + d3222 * Math.Sin(-xomi + xli - G32)
						+ d4410 * Math.Sin(x2omi + x2li - G44) + d4422 * Math.Sin(x2li - G44)
						+ d5220 * Math.Sin(xomi + xli - G52) + d5232 * Math.Sin(-xomi + xli - G52)
						+ d5421 * Math.Sin(xomi + x2li - G54) + d5433 * Math.Sin(-xomi + x2li - G54);
					xnddt = d2201 * Math.Cos(x2omi + xli - G22) + d2211 * Math.Cos(xli - G22)
						+ d3210 * Math.Cos(xomi + xli - G32) + d3222 * Math.Cos(-xomi + xli - G32)
						+ d5220 * Math.Cos(xomi + xli - G52) + d5232 * Math.Cos(-xomi + xli - G52)
						+ 2.0 * (d4410 * Math.Cos(x2omi + x2li - G44) + d4422 * Math.Cos(x2li - G44)
						+ d5421 * Math.Cos(xomi + x2li - G54) + d5433 * Math.Cos(-xomi + x2li - G54));
				}
				xldot = xni + xfact;
				xnddt *= xldot;
				// The rates are computed before this check, so after the break they describe the
				// state at atime and serve the remainder.
				if (Math.Abs(t - atime) < Stepp)
				{
					break;
				}
				// Second-order Taylor step; Stepp squared keeps the half-step term positive for
				// backward steps too.
				xli += xldot * delt + xndot * Stepp * Stepp / 2.0;
				xni += xndot * delt + xnddt * Stepp * Stepp / 2.0;
				atime += delt;
			}
			double ft = t - atime;
			xn = xni + xndot * ft + xnddt * ft * ft * 0.5;
			double xl = xli + xldot * ft + xndot * ft * ft * 0.5;
			// Sidereal angle at t, taken relative to the node; in the resonant case xll is
			// replaced by the integrated value, not added to the drift above.
			double temp = -xnodes + thgr + t * Thdt;
			xll = synchronous ? xl - omgasm + temp : xl + temp + temp;
		}

		/// <summary>
		/// Lunar-solar periodics (DPPER)
		/// </summary>
		public void Periodics(ref double em, ref double xinc, ref double omgasm, ref double xnodes, ref double xll, double t)
		{
			// Sine and cosine of the inclination as Secular left it, used only in the
			// low-inclination branch.
			double sinis = Math.Sin(xinc), cosis = Math.Cos(xinc);
			double pe = 0.0, pinc = 0.0, pl = 0.0, pgh = 0.0, ph = 0.0;
			for (int body = 0; body < 2; body++)
			{
				// The body's mean anomaly at t, then an approximate true anomaly from its
				// eccentricity.
				double zm = zmo[body] + Zn[body] * t;
				double zf = zm + 2.0 * Ze[body] * Math.Sin(zm);
				double sinzf = Math.Sin(zf);
				double f2 = 0.5 * sinzf * sinzf - 0.25;
				double f3 = -0.5 * sinzf * Math.Cos(zf);
				double[] c = periodic[body];
				pe += c[0] * f2 + c[1] * f3;
				pinc += c[2] * f2 + c[3] * f3;
				pl += c[4] * f2 + c[5] * f3 + c[6] * sinzf;
				pgh += c[7] * f2 + c[8] * f3 + c[9] * sinzf;
				ph += c[10] * f2 + c[11] * f3;
			}

			xinc += pinc;
			em += pe;
			// The branch uses the epoch inclination xincl, not the perturbed xinc; from 0.2 rad
			// up, the node term is divided by sinio.
			if (xincl >= 0.2)
			{
				ph /= sinio;
				pgh -= cosio * ph;
				omgasm += pgh;
				xnodes += ph;
				xll += pl;
			}
			else
			{
				// Lyddane modification for low inclinations
				double sinok = Math.Sin(xnodes), cosok = Math.Cos(xnodes);
				// Below 0.2 rad the node is recomputed with Atan2 from perturbed direction
				// components, and the perigee is solved so that xll + omgasm + cos(xinc)·xnodes
				// equals the perturbed longitude xls.
				double alfdp = sinis * sinok + ph * cosok + pinc * cosis * sinok;
				double betdp = sinis * cosok - ph * sinok + pinc * cosis * cosok;
				double xls = xll + omgasm + cosis * xnodes + pl + pgh - pinc * xnodes * sinis;
				xnodes = Math.Atan2(alfdp, betdp);
				xll += pl;
				omgasm = xls - xll - Math.Cos(xinc) * xnodes;
			}
		}
	}
}
