namespace BackgroundControl.SatTrack.Algorithm.OrbitModel.Core
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Base exception throws when a orbital position propagation error occurs
	/// </summary>
	[Serializable]
	public class PropagationException : Exception
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public PropagationException()
		{

		}

		/// <summary>
		/// Construct exception with message
		/// </summary>
		/// <param name="message">message string</param>
		public PropagationException(string message) : base(message)
		{

		}

		/// <summary>
		/// Construct exception with message and inner exception
		/// </summary>
		/// <param name="message">message string</param>
		/// <param name="inner">inner exception object</param>
		public PropagationException(string message, Exception inner) : base(message, inner)
		{

		}

		/// <summary>
		/// Protected so that derived serializable exceptions such as DecayException can chain to it
		/// and restore the base Exception state.
		/// </summary>
		protected PropagationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}
	}

	/// <summary>
	/// Throws when a satellite falls back to the earth and decayed
	/// </summary>
	[Serializable]
	public sealed class DecayException : PropagationException
	{
		/// <summary>
		/// Time of decay
		/// </summary>
		public DateTime DecayTime { get; private set; }

		/// <summary>
		/// Name of satellite which decayed
		/// </summary>
		public string SatelliteName { get; private set; }

		/// <summary>
		/// Default constructor
		/// </summary>
		public DecayException()
		{

		}

		/// <summary>
		/// Construct exception with message
		/// </summary>
		/// <param name="message">message string</param>
		public DecayException(string message) : base(message)
		{

		}

		/// <summary>
		/// Construct exception with message and inner exception
		/// </summary>
		/// <param name="message">message string</param>
		/// <param name="inner">inner exception object</param>
		public DecayException(string message, Exception inner) : base(message, inner)
		{

		}

		/// <summary>
		/// Construct exception with satellite decay year and satellite name
		/// </summary>
		/// <param name="decayTime">Satellite decay time</param>
		/// <param name="satelliteName">Name of satellite</param>
		public DecayException(DateTime decayTime, string satelliteName)
		{
			// This overload passes no message to the base, so Message holds the framework's
			// default text. Callers should read DecayTime and SatelliteName for details.
			this.DecayTime = decayTime;
			this.SatelliteName = satelliteName;
		}

		/// <summary>
		/// Private because the class is sealed. The runtime still reaches it through reflection
		/// when deserializing.
		/// </summary>
		private DecayException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.DecayTime = info.GetDateTime("DecayTime");
			this.SatelliteName = info.GetString("SatelliteName");
		}

		/// <summary>
		/// Stores the decay time and satellite name beside the base Exception state
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("DecayTime", this.DecayTime);
			info.AddValue("SatelliteName", this.SatelliteName);
		}
	}
}
