// Stand-in for Genuine Channels, the remoting transport: the security session parameters that a
// remote call made inside a SecurityContextKeeper block runs under. A plain stand-in: the data portal
// runs in this process, so nothing is sent and the keeper only holds its parameters until disposed.
using System;

namespace Belikov.GenuineChannels.Security
{
	public enum SecuritySessionAttributes
	{
		None
	}

	public class SecuritySessionParameters
	{
		private string mName;
		private SecuritySessionAttributes mAttributes;
		private TimeSpan mTimeout;

		public SecuritySessionParameters(string name, SecuritySessionAttributes attributes, TimeSpan timeout)
		{
			mName = name;
			mAttributes = attributes;
			mTimeout = timeout;
		}

		public string Name
		{
			get { return mName; }
		}
	}

	public sealed class SecuritySessionServices
	{
		private SecuritySessionServices()
		{
		}

		public static readonly SecuritySessionParameters DefaultContext =
			new SecuritySessionParameters("Default", SecuritySessionAttributes.None, TimeSpan.FromMinutes(2));
	}

	public class SecurityContextKeeper : IDisposable
	{
		private SecuritySessionParameters mParameters;

		public SecurityContextKeeper(SecuritySessionParameters parameters)
		{
			mParameters = parameters;
		}

		public void Dispose()
		{
			mParameters = null;
		}
	}
}
