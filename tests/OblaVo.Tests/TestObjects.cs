/*
 * Defines the business, criteria, list and identity classes that the session tests pass to the
 * data portal, plus the sign-in helpers the test classes use. The portal runs each class's
 * DataPortal_ methods; their results, such as "fetched 7", "new" and "saved", are the values the
 * tests assert. Item also serves ObjectRegistry as an ICachable, counting refreshes and taking
 * values through ApplyValues. SignIn sets the thread principal the audit log reads run under, and
 * it runs code in a separate application domain configured as a client.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using CSLA;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.CSLAUtils.Session;

namespace OblaVo.Tests
{
	/// <summary>
	/// The business classes a caller of the session layer hands in, and the sign-in a caller does.
	/// </summary>
	[Serializable]
	public class Item : BusinessBase, ICachable
	{
		/// <summary>
		/// Refreshes counts Refresh calls from ObjectRegistry, and FetchedBy keeps the principal
		/// seen by DataPortal_Fetch.
		/// </summary>
		public string Name;
		public int Refreshes;
		public IPrincipal FetchedBy;

		/// <summary>
		/// Gives the portal an instance to fill before it calls DataPortal_Fetch or
		/// DataPortal_Create.
		/// </summary>
		private Item()
		{
		}

		public Item(int id, string name)
		{
			mOID = id;
			Name = name;
		}

		protected void DataPortal_Fetch(object criteria)
		{
			ItemCriteria c = (ItemCriteria)criteria;
			// A failure placed in the criteria is thrown from inside the portal call, which lets
			// PreviewException be tested.
			if (c.Fail != null)
			{
				throw c.Fail;
			}
			mOID = c.ID;
			Name = "fetched " + c.ID;
			// Records the principal the portal call ran under, so a client session's MyPrincipal
			// can be checked.
			FetchedBy = Thread.CurrentPrincipal;
		}

		protected void DataPortal_Create(object criteria)
		{
			// NewID is -2 or less, so created items never share an ID with fetched ones.
			mOID = Session2.NewID;
			Name = "new";
		}

		protected void DataPortal_Update()
		{
			// The name "conflict" forces a ConcurrencyException carrying a server copy named
			// "server".
			if (Name == "conflict")
			{
				throw new ConcurrencyException("changed by another user", new Item(mOID, "server"));
			}
			Name = "saved";
		}

		public void Refresh()
		{
			Refreshes++;
		}

		public void ApplyValues(BusinessBase obj)
		{
			// Only Name is copied; the registry uses this when an item with an already-held ID is
			// added.
			Name = ((Item)obj).Name;
		}
	}

	[Serializable]
	public class ItemCriteria : PageableCriteriaBase
	{
		public int ID;
		public Exception Fail;

		public ItemCriteria(Type type, int id)
			: base(type)
		{
			ID = id;
		}
	}

	/// <summary>
	/// ID items; paged, it hands them to the paging callback object a page at a time.
	/// </summary>
	public class ItemList : ArrayList
	{
		/// <summary>
		/// Builds items 1 to ID. With no paging callback object it only fills the list, and an ID
		/// of 0 gives an empty list with no pages.
		/// </summary>
		private void DataPortal_Fetch(object criteria)
		{
			ItemCriteria c = (ItemCriteria)criteria;
			bool cancelled = false;
			ArrayList page = new ArrayList();
			for (int i = 1; i <= c.ID && !cancelled; i++)
			{
				Add(new Item(i, "item " + i));
				page.Add(this[i - 1]);
				// Hands out a page when it is full or at the last item. For example, a page size
				// of 2 and an ID of 5 send pages at i = 2, 4 and 5.
				if (c.PagingCallbackObject != null && (page.Count == c.PagingCallbackObject.PageSize || i == c.ID))
				{
					c.PagingCallbackObject.NextPage(page, i, ref cancelled);
					// Each page gets a new list, so a page already handed out is not changed
					// afterwards.
					page = new ArrayList();
				}
			}
		}
	}

	public class TestIdentity : IIdentity
	{
		private TestIdentity()
		{
		}

		/// <summary>
		/// There is nothing to load: every instance reports itself as an authenticated user named
		/// "tester".
		/// </summary>
		private void DataPortal_Fetch(object criteria)
		{
		}

		public string Name
		{
			get { return "tester"; }
		}

		public string AuthenticationType
		{
			get { return "test"; }
		}

		public bool IsAuthenticated
		{
			get { return true; }
		}
	}

	public static class SignIn
	{
		/// <summary>
		/// Sets the principal the program sets after sign-in on this thread.
		/// </summary>
		public static void As(int userID, string connectionID)
		{
			// Uses the name "user" plus the ID, a new Guid, the given connection ID and the
			// "en-GB" culture.
			Thread.CurrentPrincipal = new GenericPrincipal(
				new BacchusIdentity("user" + userID, userID, Guid.NewGuid(), connectionID, "en-GB"), new string[0]);
		}

		/// <summary>
		/// Runs the body in a new application domain configured as a client (Location=Client).
		/// </summary>
		public static void InClientDomain(CrossAppDomainDelegate body)
		{
			XmlDocument config = new XmlDocument();
			config.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
			// Copies the running configuration and adds Location=Client under appSettings. This
			// throws if the file has no appSettings element.
			XmlElement location = config.CreateElement("add");
			location.SetAttribute("key", "Location");
			location.SetAttribute("value", "Client");
			config.SelectSingleNode("/configuration/appSettings").AppendChild(location);
			string file = Path.GetTempFileName();
			config.Save(file);

			AppDomainSetup setup = new AppDomainSetup();
			// The same base directory lets the new domain load the test assemblies.
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = file;
			AppDomain domain = AppDomain.CreateDomain("client", null, setup);
			try
			{
				domain.DoCallBack(body);
			}
			finally
			{
				// Unloads the domain and deletes the temporary configuration file even when the
				// body fails.
				AppDomain.Unload(domain);
				File.Delete(file);
			}
		}
	}
}
