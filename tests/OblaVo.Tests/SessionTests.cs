/*
 * Checks the session layer: which session Session2.Instance gives, ServerSession calls in both
 * synchronous and Begin/End forms with their events, paging with cancellation, ClientSession logon
 * and principal, PreviewException, and ObjectRegistry's one-instance-per-ID table with its
 * refreshes. The data portal creates and runs the Item, ItemList and TestIdentity classes using
 * ItemCriteria, so the expected names such as "fetched 7" and "saved" come from their DataPortal_
 * methods. ConcurrencyException serialization, Payload results and NewID uniqueness are checked as
 * well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using CSLA;
using OblaVo.CSLAUtils.Session;
using OblaVo.CSLAUtils.SessionExceptions;
using Xunit;

namespace OblaVo.Tests
{
	public class SessionTests
	{
		/// <summary>
		/// A static method, so the cross-domain delegate has no test instance to carry into the
		/// other application domain.
		/// </summary>
		private static void CheckClientSession()
		{
			Assert.IsType<ClientSession>(Session2.Instance());
		}

		[Fact]
		public void InstanceIsAServerSessionUnlessLocationIsClient()
		{
			// The test configuration has no Location=Client, so the instance is a ServerSession,
			// and the same one on each call.
			Assert.IsType<ServerSession>(Session2.Instance());
			Assert.Same(Session2.Instance(), Session2.Instance());
			SignIn.InClientDomain(CheckClientSession);
		}

		[Fact]
		public void OperationsReturnWhatThePortalProducedAndRaiseTheirEvents()
		{
			ServerSession session = new ServerSession();
			List<string> events = new List<string>();
			session.ListFetched += delegate(object s, ListFetchedEventArgs e) { events.Add("list " + e.List.Count); };
			session.ObjectFetched += delegate(object s, ObjectFetchedEventArgs e) { events.Add("fetched " + ((Item)e.Fetched).Name); };
			session.ObjectCreated += delegate(object s, ObjectCreatedEventArgs e) { events.Add("created " + ((Item)e.Created).Name); };
			session.ObjectSaved += delegate(object s, ObjectSavedEventArgs e) { events.Add("saved " + ((Item)e.Saved).Name); };

			// ItemList builds as many items as the criteria ID, here 3.
			Assert.Equal(3, session.GetList(new ItemCriteria(typeof(ItemList), 3)).Count);
			Assert.Equal("fetched 7", ((Item)session.GetObject(new ItemCriteria(typeof(Item), 7))).Name);
			// TryGetObject also raises ObjectFetched, which is why "fetched fetched 8" appears in
			// the event list.
			Assert.Equal(8, ((Item)session.TryGetObject(new ItemCriteria(typeof(Item), 8))).mOID);
			Item created = (Item)session.NewObject(new ItemCriteria(typeof(Item), 0));
			// NewID values are -2 or less, so a created item's ID is below -1.
			Assert.True(created.mOID < -1);
			Assert.Equal("saved", ((Item)session.SaveObject(created)).Name);

			// Each End call waits for its Begin call and returns what the portal produced.
			Assert.Equal(2, session.EndGetList(session.BeginGetList(new ItemCriteria(typeof(ItemList), 2), null, null)).Count);
			Assert.Equal("fetched 9", ((Item)session.EndGetObject(session.BeginGetObject(new ItemCriteria(typeof(Item), 9), null, null))).Name);
			Item asyncCreated = (Item)session.EndNewObject(session.BeginNewObject(new ItemCriteria(typeof(Item), 0), null, null));
			Assert.Equal("saved", ((Item)session.EndSaveObject(session.BeginSaveObject(asyncCreated, null, null))).Name);

			// An asynchronous call raises its event once, where it runs.
			Assert.Equal(new string[] { "list 3", "fetched fetched 7", "fetched fetched 8", "created new", "saved saved",
				"list 2", "fetched fetched 9", "created new", "saved saved" }, events.ToArray());
		}

		[Fact]
		public void PagesOfPageSizeReachListPagedAndTheCallbackUntilCancelled()
		{
			ServerSession session = new ServerSession();
			// With 5 items and a page size of 2, ItemList hands out pages of 2, 2 and 1: one each
			// time a page fills, plus one at the last item.
			session.PageSize = 2;
			List<int> paged = new List<int>();
			List<int> called = new List<int>();
			session.ListPaged += delegate(object s, ListPagedEventArgs e) { paged.Add(e.List.Count); };
			session.PageList(new ItemCriteria(typeof(ItemList), 5),
				delegate(object s, ListPagedCallbackArgs e) { called.Add(e.List.Count); Assert.Equal("state", e.State); }, "state");
			Assert.Equal(new int[] { 2, 2, 1 }, paged.ToArray());
			Assert.Equal(new int[] { 2, 2, 1 }, called.ToArray());

			paged.Clear();
			called.Clear();
			IAsyncResult ar = session.BeginPageList(new ItemCriteria(typeof(ItemList), 5),
				delegate(object s, ListPagedCallbackArgs e) { called.Add(e.List.Count); e.Cancel = called.Count == 2; }, null, null);
			session.EndPageList(ar);
			Assert.Equal(new int[] { 2, 2 }, called.ToArray());

			// A ListPaged handler that cancels stops paging before the caller's callback sees the page.
			ServerSession cancelling = new ServerSession();
			cancelling.PageSize = 2;
			called.Clear();
			cancelling.ListPaged += delegate(object s, ListPagedEventArgs e) { e.Cancel = true; };
			cancelling.PageList(new ItemCriteria(typeof(ItemList), 5),
				delegate(object s, ListPagedCallbackArgs e) { called.Add(e.List.Count); }, null);
			Assert.Empty(called);
		}

		[Fact]
		public void LogOnWithAnAuthenticatedIdentitySetsOnlineAndRaisesLoggedOnOnce()
		{
			ClientSession session = new ClientSession();
			int loggedOn = 0;
			// Both logons below succeed, yet LoggedOn is expected only once, on the move from
			// offline to online.
			session.LoggedOn += delegate { loggedOn++; };
			Assert.False(session.Online);

			Assert.True(session.LogOn(new CriteriaBase(typeof(TestIdentity))).IsAuthenticated);
			Assert.True(session.EndLogOn(session.BeginLogOn(new CriteriaBase(typeof(TestIdentity)), null, null)).IsAuthenticated);
			Assert.True(session.Online);
			Assert.Equal(1, loggedOn);
			// Null criteria are refused with ArgumentNullException.
			Assert.Throws<ArgumentNullException>(delegate { session.LogOn(null); });
		}

		[Fact]
		public void ClientSessionRefusesWhileOfflineAndRunsWithItsPrincipal()
		{
			ClientSession session = new ClientSession();
			// Before LogOn the session is offline, and a portal call throws
			// SessionInvalidException.
			Assert.Throws<SessionInvalidException>(delegate { session.GetObject(new ItemCriteria(typeof(Item), 1)); });

			session.LogOn(new CriteriaBase(typeof(TestIdentity)));
			IPrincipal principal = new GenericPrincipal(new GenericIdentity("client"), new string[0]);
			session.MyPrincipal = principal;
			Item item = null;
			// The portal call is made from another thread. DataPortal_Fetch records
			// Thread.CurrentPrincipal, which must be the principal given to the session.
			Thread thread = new Thread(delegate() { item = (Item)session.GetObject(new ItemCriteria(typeof(Item), 1)); });
			thread.Start();
			thread.Join();
			Assert.Same(principal, item.FetchedBy);

			// With a page size of 3, the 4 items page as 3 and then 1.
			session.PageSize = 3;
			List<int> pages = new List<int>();
			session.PageList(new ItemCriteria(typeof(ItemList), 4),
				delegate(object s, ListPagedCallbackArgs e) { pages.Add(e.List.Count); }, null);
			Assert.Equal(new int[] { 3, 1 }, pages.ToArray());
		}

		[Fact]
		public void PreviewExceptionDecidesWhatIsThrown()
		{
			ServerSession session = new ServerSession();
			ItemCriteria failing = new ItemCriteria(typeof(Item), 1);
			failing.Fail = new InvalidOperationException("broken");

			// Without a handler, the exception from DataPortal_Fetch reaches the caller wrapped in
			// a DataPortalException.
			DataPortalException original = Assert.Throws<DataPortalException>(delegate { session.GetObject(failing); });
			Assert.IsType<InvalidOperationException>(original.InnerException);

			// The handler replaces the error with its inner exception and marks it handled; the
			// test expects that unwrapped exception to be thrown.
			session.PreviewException += delegate(object s, PreviewExceptionEventArgs e)
			{
				e.Error = e.Error.InnerException;
				e.IsHandled = true;
			};
			Assert.Throws<InvalidOperationException>(delegate { session.GetObject(failing); });

			// A handled ConcurrencyException returns the object the save was made on.
			Item conflicting = new Item(4, "conflict");
			// The name "conflict" makes DataPortal_Update throw ConcurrencyException.
			Assert.Same(conflicting, session.SaveObject(conflicting));
			int saved = 0;
			session.ObjectSaved += delegate { saved++; };
			Assert.Same(conflicting, session.EndSaveObject(session.BeginSaveObject(conflicting, null, null)));
			// A save that ends in a handled conflict raises no ObjectSaved.
			Assert.Equal(0, saved);
		}

		[Fact]
		public void ObjectRegistryKeepsOneInstancePerIDAndRefreshesWhatASaveChanged()
		{
			ObjectRegistry registry = new ObjectRegistry();
			Item first = new Item(1, "first");
			Item other = new Item(2, "other");
			// Add returns the instance already held for the ID. Here it copies the newcomer's
			// values into the held item through ApplyValues, so first's name becomes "second".
			Assert.Same(first, registry.Add(first));
			Assert.Same(first, registry.Add(new Item(1, "second")));
			Assert.Equal("second", first.Name);
			registry.Add(other);
			Assert.Same(first, registry.GetData(typeof(Item), 1));
			Assert.Null(registry.GetData(typeof(Item), 99));

			Item saved = new Item(3, "saved");
			// An updated object can name its type either by Type or by full type name; both forms
			// must find the held item.
			saved.UpdatedList.Add(new UpdatedObject(typeof(Item), null, 1));
			saved.UpdatedList.Add(new UpdatedObject(null, typeof(Item).FullName, 2));
			registry.Merge(saved);
			Assert.Equal(1, first.Refreshes);
			Assert.Equal(1, other.Refreshes);
			// Merge refreshes each listed item once and then empties the saved object's list.
			Assert.Empty(saved.UpdatedList);

			registry.RefreshItem(typeof(Item).FullName, 2);
			Assert.Equal(2, other.Refreshes);

			registry.Clear();
			Assert.Null(registry.GetData(typeof(Item), 1));
		}

		[Fact]
		public void ObjectRegistryGetDataReleasesTheTableForOtherThreads()
		{
			ObjectRegistry registry = new ObjectRegistry();
			Item item = new Item(1, "item");
			registry.Add(item);
			ManualResetEvent read = new ManualResetEvent(false);
			ManualResetEvent done = new ManualResetEvent(false);
			// The reader calls GetData and then stays alive, so any lock left held by that thread
			// would stay held.
			Thread reader = new Thread(delegate() { registry.GetData(typeof(Item), 1); read.Set(); done.WaitOne(); });
			reader.Start();
			read.WaitOne();

			Thread adder = new Thread(delegate() { registry.Add(new Item(1, "changed")); });
			// A background thread, so an Add that blocks cannot keep the test process alive; Join
			// gives it 5 seconds.
			adder.IsBackground = true;
			adder.Start();
			bool added = adder.Join(5000);
			// Releases the reader after the check, whatever the outcome.
			done.Set();
			Assert.True(added, "Add blocked after GetData on another thread");
			Assert.Equal("changed", item.Name);
		}

		[Fact]
		public void ConcurrencyExceptionKeepsTheServerStateThroughSerialization()
		{
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			// Item is serializable, so the server state can go through BinaryFormatter with the
			// exception.
			formatter.Serialize(stream, new ConcurrencyException("conflict", new Item(5, "server")));
			stream.Position = 0;
			ConcurrencyException copy = (ConcurrencyException)formatter.Deserialize(stream);
			Assert.Equal("conflict", copy.Message);
			Assert.Equal("server", ((Item)copy.ServerState).Name);
		}

		[Fact]
		public void PayloadRecordsAFailureAndClearsItsResults()
		{
			Payload payload = new Payload("Run", Guid.NewGuid(), "Done", 1);
			payload.Results = "result";
			// A recorded failure sets Success to false and keeps the exception.
			payload.RecordFailure(new InvalidOperationException());
			Assert.False(payload.Success);
			Assert.IsType<InvalidOperationException>(payload.FailureReason);

			// ClearResults resets success, failure and results, but keeps the method name.
			payload.ClearResults();
			Assert.True(payload.Success);
			Assert.Null(payload.FailureReason);
			Assert.Null(payload.Results);
			Assert.Equal("Run", payload.MethodToExecute);
		}

		[Fact]
		public void NewIDNeverRepeatsAcrossThreads()
		{
			int[] ids = new int[4000];
			// 4000 parallel calls must give 4000 distinct IDs, each -2 or below.
			Parallel.For(0, ids.Length, delegate(int i) { ids[i] = Session2.NewID; });
			Assert.Equal(ids.Length, new HashSet<int>(ids).Count);
			Assert.All(ids, delegate(int id) { Assert.True(id <= -2); });
		}
	}
}
