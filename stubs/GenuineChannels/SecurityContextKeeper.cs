// Stand-in for Genuine Channels, the remoting transport: the security session parameters that a
// remote call made inside a SecurityContextKeeper block runs under. A plain stand-in: the data portal
// runs in this process, so nothing is sent and the keeper has nothing to do.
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

		/// <summary>
		/// Only the name is kept: with no remote call, the attributes and timeout have nothing to act on.
		/// </summary>
		public SecuritySessionParameters(string name, SecuritySessionAttributes attributes, TimeSpan timeout)
		{
			mName = name;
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

	/// <summary>
	/// Marks the block whose remote calls run under the parameters; here there are none to mark.
	/// </summary>
	public class SecurityContextKeeper : IDisposable
	{
		public SecurityContextKeeper(SecuritySessionParameters parameters)
		{
		}

		public void Dispose()
		{
		}
	}
}
