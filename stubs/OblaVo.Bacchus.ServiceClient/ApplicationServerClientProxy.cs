// Stand-in for the application server and its security service, which the client proxies reach over
// the network. It answers from the application's configuration file: the audit log connection from
// connectionStrings, labels from appSettings "Label.<key>", permissions from "Permissions.<userID>".
using System;
using System.Configuration;

namespace OblaVo.Bacchus.Security.Common
{
	/// <summary>
	/// The commands a user may be permitted to run.
	/// </summary>
	public enum SecurableCommandID
	{
		ViewAuditLog
	}
}

namespace OblaVo.Bacchus.ServiceClient
{
	using OblaVo.Bacchus.Security.Common;

	/// <summary>
	/// Gives the labels that a customer has set for the product's terms.
	/// </summary>
	public interface ICustomizationServer
	{
		string GetLabelNoSession(string connectionID, string key, string culture, bool forceReload);
	}

	public class ApplicationServerClientProxy
	{
		private static readonly ApplicationServerClientProxy mDefaultInstance = new ApplicationServerClientProxy();

		private ApplicationServerClientProxy()
		{
		}

		public static ApplicationServerClientProxy DefaultInstance()
		{
			return mDefaultInstance;
		}

		/// <summary>
		/// The audit log database of a connection: installed when a connection string of that name is
		/// configured, the database type being its providerName.
		/// </summary>
		public void GetAuditLogSettings(string connectionID, out bool installed, out string connectionString, out string dbType)
		{
			ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionID];
			installed = settings != null;
			connectionString = installed ? settings.ConnectionString : null;
			dbType = installed ? settings.ProviderName : null;
		}

		public ICustomizationServer GetCustomizationServer()
		{
			return new CustomizationServer();
		}

		private class CustomizationServer : ICustomizationServer
		{
			/// <summary>
			/// The label configured for the key, or the key itself.
			/// </summary>
			public string GetLabelNoSession(string connectionID, string key, string culture, bool forceReload)
			{
				return ConfigurationManager.AppSettings["Label." + key] ?? key;
			}
		}
	}

	public class SecurityClient
	{
		private static readonly SecurityClient mInstance = new SecurityClient();

		private SecurityClient()
		{
		}

		public static SecurityClient GetInstance()
		{
			return mInstance;
		}

		/// <summary>
		/// The commands listed, comma separated, for the user; none when the user has no entry.
		/// </summary>
		public SecurableCommandID[] GetNonInstanceSpecificPermissions(Guid sessionID, int userID)
		{
			string names = ConfigurationManager.AppSettings["Permissions." + userID];
			if (string.IsNullOrEmpty(names))
			{
				return new SecurableCommandID[0];
			}
			string[] parts = names.Split(',');
			SecurableCommandID[] permissions = new SecurableCommandID[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				permissions[i] = (SecurableCommandID)Enum.Parse(typeof(SecurableCommandID), parts[i].Trim());
			}
			return permissions;
		}
	}
}
