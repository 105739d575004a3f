/*
 * Checks the audit log against the MySql database named by the "Audit" connection string. Entries
 * are reserved with BeginEntry, filled, committed, and then read back through the read-only entry,
 * list, paged-list and details classes, using conditions on entry ID or module. Every test writes
 * fresh rows and checks only the IDs it got back, so rows left by earlier runs do not change the
 * outcome. The constructor signs in as user 1 on the "Audit" connection, so each read runs under
 * that identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using CSLA;
using MySqlConnector;
using OblaVo.Bacchus.BusinessObjects.AuditLogViewer;
using OblaVo.Bacchus.BusinessObjects.CommonTypes;
using OblaVo.Bacchus.Traceability;
using OblaVo.CSLAUtils.Session;
using OblaVo.Filters.Conditions;
using Xunit;

namespace OblaVo.Tests
{
	public class AuditLogTests
	{
		/// <summary>
		/// A single session ID is shared by every entry this class writes; the first test compares
		/// it with what is read back.
		/// </summary>
		private static readonly Guid Session = Guid.NewGuid();

		public AuditLogTests()
		{
			// xUnit builds a new instance for each test, so every test starts with this principal
			// on the running thread.
			SignIn.As(1, "Audit");
		}

		private static DBAuditLog Log(string connection)
		{
			// A name missing from connectionStrings gives null here, and reading ConnectionString
			// from null throws NullReferenceException.
			return new DBAuditLog(ConfigurationManager.ConnectionStrings[connection].ConnectionString, "MySql");
		}

		/// <summary>
		/// Reserves an entry, sets every field and commits it, returning the committed ID.
		/// ActionSubTypes 6 and RecordClassType 3 come back in the first test as ActionSubTypes and
		/// ClassType.
		/// </summary>
		private static int Write(int moduleID, ActionType action, int recordID)
		{
			DBAuditLog log = Log("Audit");
			AuditLogEntry entry = log.BeginEntry();
			entry.ModuleID = moduleID;
			entry.RecordFriendlyName = "Record " + recordID;
			entry.RecordID = recordID;
			entry.SessionID = Session;
			entry.UserID = 1;
			entry.UserName = "ann";
			entry.NameOfUser = "Ann Smith";
			entry.ActionType = (int)action;
			entry.ActionSubTypes = 6;
			entry.Details = "details of " + recordID;
			entry.RecordClassType = 3;
			entry.IPAddress = "10.0.0.7";
			return log.CommitEntry(entry).ID;
		}

		/// <summary>
		/// The matches are joined with OR, so IDs(5, 7) selects rows whose ID is 5 or 7.
		/// </summary>
		private static Condition IDs(params int[] ids)
		{
			Conjunction condition = new Conjunction();
			condition.Junction = Junction.OR;
			foreach (int id in ids)
			{
				condition.Add(new SimpleCondition("ROAuditLogEntry.ID", Operator.Equal, new object[] { id }));
			}
			return condition;
		}

		/// <summary>
		/// Every element must be an ROAuditLogEntry; the foreach cast throws InvalidCastException
		/// on anything else.
		/// </summary>
		private static int[] EntryIDs(IEnumerable entries)
		{
			List<int> ids = new List<int>();
			foreach (ROAuditLogEntry entry in entries)
			{
				ids.Add(entry.ID);
			}
			return ids.ToArray();
		}

		[Fact]
		public void CommittedEntriesAreStoredAndRolledBackOnesRemoved()
		{
			int id = Write(6, ActionType.Signature, 41);
			ROAuditLogEntry entry = ROAuditLogEntry.GetAuditLogEntry(
				new SimpleCondition("ROAuditLogEntry.ID", Operator.Equal, new object[] { id }));
			// Whole rows are compared as object arrays through Equals on boxed values, so
			// ClassType must be expected as (short)3: a boxed int 3 would not equal it.
			Assert.Equal(new object[] { id, 6, "Record 41", 41, Session, 1, "ann", "Ann Smith", 1, (short)3, 6, "10.0.0.7" },
				new object[] { entry.ID, entry.ModuleID, entry.Identifier, entry.RecordID, entry.SessionID, entry.UserID,
					entry.UserName, entry.NameOfUser, entry.ActionType, entry.ClassType, entry.ActionSubTypes, entry.IPAddress });
			// The date is set by the log, not by Write, so only a loose window around now is
			// checked.
			Assert.True(Math.Abs((DateTime.Now - entry.Date).TotalHours) < 24);
			Assert.Equal("Signature", entry.EventName);
			Assert.True(entry.IsSignature);
			Assert.Equal("details of 41", entry.Details);

			DBAuditLog log = Log("Audit");
			AuditLogEntry reserved = log.BeginEntry();
			// A newly reserved ID is expected to be above every ID committed before it.
			Assert.True(reserved.ID > id);
			log.RollbackEntry(reserved);
			// After the rollback, a commit of the same entry is expected to leave no row. Reading
			// a missing ID gives an entry whose ID is 0, not null.
			log.CommitEntry(reserved);
			Assert.Equal(0, ROAuditLogEntry.GetAuditLogEntry(IDs(reserved.ID)).ID);
		}

		[Fact]
		public void DatabaseErrorsReachTheCallerAsAuditLogExceptions()
		{
			// "Down" must name a database that cannot be reached. Each of the three calls is
			// expected to wrap the MySqlException in an AuditLogException with this combined
			// message.
			DBAuditLog down = Log("Down");
			AuditLogEntry entry = new AuditLogEntry(1);
			string expected = "The audit log entry could not be written - The audit log database cannot be reached";
			foreach (Action call in new Action[] { delegate { down.BeginEntry(); }, delegate { down.CommitEntry(entry); },
				delegate { down.RollbackEntry(entry); } })
			{
				AuditLogException error = Assert.Throws<AuditLogException>(call);
				Assert.Equal(expected, error.Message);
				Assert.IsType<MySqlException>(error.InnerException);
			}

			// With a database type other than MySql, no MySqlException is involved and the message
			// ends in "Unknown database error".
			AuditLogException unknown = Assert.Throws<AuditLogException>(delegate { new DBAuditLog("", "Other").BeginEntry(); });
			Assert.Equal("The audit log entry could not be written - Unknown database error", unknown.Message);
		}

		[Fact]
		public void EntriesListReadsAllOrTheMatchingEntries()
		{
			int first = Write(6, ActionType.Create, 51);
			int second = Write(0, ActionType.Signature, 52);
			// A random module number lets the module filter below match only the entry written in
			// this run.
			int module = new Random().Next(100, 100000);
			int third = Write(module, ActionType.Create, 53);

			ROAuditLogEntriesList all = ROAuditLogEntriesList.GetAuditLogEntriesList();
			// Assert.Subset takes the superset first: the three new IDs must all be among every ID
			// read.
			Assert.Subset(new HashSet<int>(EntryIDs(all)), new HashSet<int>(new int[] { first, second, third }));

			ROAuditLogEntriesList matching = ROAuditLogEntriesList.GetAuditLogEntriesList(
				new SimpleCondition("ROAuditLogEntry.ModuleID", Operator.Equal, new object[] { module }));
			Assert.Equal(new int[] { third }, EntryIDs(matching));
			Assert.Equal("Create", matching[0].EventName);
			Assert.False(matching[0].IsSignature);
			Assert.Equal("Record 53", matching[0].Identifier);

			// The string is expected to be dropped, leaving 2 entries. ApplyList then appends the
			// entries of matching after them, which gives the order all[0], third, third.
			ROAuditLogEntriesList kept = ROAuditLogEntriesList.NewAuditLogEntriesList(
				new ArrayList(new object[] { all[0], "not an entry", matching[0] }));
			Assert.Equal(2, kept.Count);
			kept.ApplyList(matching);
			Assert.Equal(new int[] { all[0].ID, third, third }, EntryIDs(kept));
		}

		[Fact]
		public void PagedEntriesCarryModuleNamesAndStopWhenCancelled()
		{
			// Modules 6, 0 and 6 are written. With a page size of 2 this gives two pages, of two
			// entries and then one.
			int[] ids = new int[] { Write(6, ActionType.Create, 61), Write(0, ActionType.Create, 62), Write(6, ActionType.Create, 63) };
			ROModuleTypeList modules = ROModuleTypeList.GetModuleTypeList(false);
			// Session2.Instance is one object for the whole run, so the finally block puts the
			// page size back to 10 for the other tests.
			Session2.Instance().PageSize = 2;
			try
			{
				List<string> pages = new List<string>();
				ROAuditLogEntriesList.PageAuditLogEntriesList(IDs(ids), modules, delegate(object s, ListPagedCallbackArgs e)
				{
					List<string> names = new List<string>();
					foreach (ROAuditLogEntry entry in e.List)
					{
						names.Add(entry.ModuleName);
					}
					pages.Add(string.Join(",", names.ToArray()));
				}, null);
				// The module list names module 6 "Administration" and module 0 "General".
				Assert.Equal(new string[] { "Administration,General", "Administration" }, pages.ToArray());

				int received = 0;
				ROAuditLogEntriesList.PageAuditLogEntriesList(IDs(ids), modules, delegate(object s, ListPagedCallbackArgs e)
				{
					received += e.List.Count;
					// Cancelling in the first callback stops paging, so only the first page of 2
					// arrives.
					e.Cancel = true;
				}, null);
				Assert.Equal(2, received);
			}
			finally
			{
				Session2.Instance().PageSize = 10;
			}
		}

		[Fact]
		public void EntriesWithDetailsAreReadByID()
		{
			int first = Write(6, ActionType.Create, 71);
			int second = Write(0, ActionType.Create, 72);
			Write(6, ActionType.Create, 73);

			ROAuditLogEntriesListWithDetails entries = ROAuditLogEntriesListWithDetails.GetLogEntriesWithDetails(new int[] { first, second });
			// Entries come back in the order of the ID array, and the third entry written is not
			// asked for.
			Assert.Equal(new int[] { first, second }, EntryIDs(entries));
			Assert.Equal("details of 72", entries[1].Details);

			// With a module list passed in, ModuleName is filled as well as Details.
			entries = ROAuditLogEntriesListWithDetails.GetLogEntriesWithDetails(new int[] { first }, ROModuleTypeList.GetModuleTypeList(false));
			Assert.Equal("Administration", entries[0].ModuleName);
			Assert.Equal("details of 71", entries[0].Details);
		}

		/// <summary>
		/// Mono does not carry the caller's principal to the thread of a delegate's BeginInvoke; a
		/// client's session sets its principal on that thread before the portal call.
		/// </summary>
		private static void ReadDetailsAsynchronouslyAsAClient()
		{
			// The new application domain has its own thread principal, so sign-in runs again.
			// LogOn puts the client session online, which it needs before any portal call.
			SignIn.As(1, "Audit");
			Session2.Instance().LogOn(new CriteriaBase(typeof(TestIdentity)));
			Session2.Instance().MyPrincipal = Thread.CurrentPrincipal;
			ROAuditLogEntry entry = ROAuditLogEntry.GetAuditLogEntry(IDs(Write(6, ActionType.Create, 81)));
			// The callback does nothing. EndGetDetailsField waits for the call and returns its
			// result.
			IAsyncResult ar = entry.BeginGetDetailsField(delegate { }, null);
			Assert.Equal("details of 81", entry.EndGetDetailsField(ar));
		}

		[Fact]
		public void EntryDetailsAreReadAsynchronouslyOrEmptyWithoutARow()
		{
			// Location=Client makes Session2.Instance a ClientSession inside that domain.
			SignIn.InClientDomain(ReadDetailsAsynchronouslyAsAClient);
			// No row has ID int.MaxValue, so Details is expected to be an empty string rather than
			// null.
			Assert.Equal(string.Empty, ROAuditLogEntryDetails.GetLogEntryDetailsField(int.MaxValue).Details);
		}
	}
}
