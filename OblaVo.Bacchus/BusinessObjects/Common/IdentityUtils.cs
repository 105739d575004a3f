using System;
using System.Security.Principal;
using System.Threading;

namespace OblaVo.Bacchus.BusinessObjects.Common
{
	/// <summary>
	/// The identity of a signed-in user, made by the caller after sign-in and set on the thread's
	/// principal.
	/// </summary>
	[Serializable]
	public class BacchusIdentity : IIdentity
	{
		private string mName;
		private int mUserID;
		private Guid mSessionID;
		private string mConnectionID;
		private string mCulture;

		public BacchusIdentity(string name, int userID, Guid sessionID, string connectionID, string culture)
		{
			mName = name;
			mUserID = userID;
			mSessionID = sessionID;
			mConnectionID = connectionID;
			mCulture = culture;
		}

		public string Name
		{
			get { return mName; }
		}

		public string AuthenticationType
		{
			get { return "Bacchus"; }
		}

		public bool IsAuthenticated
		{
			get { return true; }
		}

		public int UserID
		{
			get { return mUserID; }
		}

		public Guid SessionID
		{
			get { return mSessionID; }
		}

		public string ConnectionID
		{
			get { return mConnectionID; }
		}

		public string Culture
		{
			get { return mCulture; }
		}
	}

	/// <summary>
	/// Reads the current user's values from the BacchusIdentity of the thread's principal.
	/// </summary>
	public sealed class IdentityUtils
	{
		private IdentityUtils()
		{
		}

		private static BacchusIdentity CurrentIdentity
		{
			get { return (BacchusIdentity)Thread.CurrentPrincipal.Identity; }
		}

		public static string GetCurrentUserConnectionID()
		{
			return CurrentIdentity.ConnectionID;
		}

		public static string GetCurrentuserCulture()
		{
			return CurrentIdentity.Culture;
		}

		public static Guid GetCurrentUserSessionID()
		{
			return CurrentIdentity.SessionID;
		}

		public static int GetCurrentUserID()
		{
			return CurrentIdentity.UserID;
		}
	}
}
