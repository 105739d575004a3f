/*
 * Checks the viewer's reference lists (modules, event types and watch types) along with resource
 * strings, login checks and saved viewer settings. In each Get...List call, false gives a shorter
 * list than true. The constructor signs in as user 1 on the "Audit" connection before every test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OblaVo.Bacchus.BusinessObjects.AuditLogViewer;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.Traceability;
using OblaVo.CSLAUtils.Session;
using Xunit;

namespace OblaVo.Tests
{
	public class ReferenceListTests
	{
		public ReferenceListTests()
		{
			SignIn.As(1, "Audit");
		}

		/// <summary>
		/// Formats each item as its ID and name, so module 6 gives "6 Administration".
		/// </summary>
		private static string[] Names(IEnumerable items)
		{
			List<string> names = new List<string>();
			foreach (ReferenceItem item in items)
			{
				names.Add(item.ID + " " + item.Name);
			}
			return names.ToArray();
		}

		[Fact]
		public void ResourceStringsAreReadForTheUsersCulture()
		{
			Assert.Equal("The audit log entry could not be written", Strings.GetResourceString("SAuditLogError"));
			// A key with no resource gives null, not the key itself.
			Assert.Null(Strings.GetResourceString("NoSuchKey"));
		}

		[Fact]
		public void ModuleListLeavesOutUnlicensedModulesAndSortsOnName()
		{
			// Without the flag, only modules 15 and 6 are listed, and "Global Session" comes
			// before "Administration".
			Assert.Equal(new string[] { "15 Global Session", "6 Administration" },
				Names(ROModuleTypeList.GetModuleTypeList(false)));

			ROModuleTypeList all = ROModuleTypeList.GetModuleTypeList(true);
			// After ApplySortOnName, the full list is in name order, not ID order.
			all.ApplySortOnName();
			Assert.Equal(new string[] { "6 Administration", "2 ERO", "15 Global Session", "1 Incidents", "3 Order", "11 Registry" },
				Names(all));
			Assert.Equal("Order", all.GetObjectByID(3).Name);
			// An ID not in the list gives null.
			Assert.Null(all.GetObjectByID(99));
		}

		[Fact]
		public void EventListFindsEventsByIDByActionAndBySignature()
		{
			Assert.Equal(new string[] { "1 Create password", "2 Create Operator", "4 Approve", "5 Reject" },
				Names(ROEventTypeList.GetROEventTypeList(false)));

			ROEventTypeList events = ROEventTypeList.GetROEventTypeList(true);
			Assert.Equal("Create incident", events.GetEventType(3).Name);
			Assert.Null(events.GetEventType(99));

			int create = (int)ActionType.Create;
			int signature = (int)ActionType.Signature;
			// In the four-argument lookup, a last argument of 4 gives event 1 for Create and event
			// 5 for Signature. A last argument of 0 gives event 2 for Create and nothing for
			// Signature, and module 7 matches nothing.
			Assert.Equal(1, events.GetEventType(6, create, 3, 4).ID);
			Assert.Equal(2, events.GetEventType(6, create, 3, 0).ID);
			Assert.Equal(5, events.GetEventType(6, signature, 3, 4).ID);
			Assert.Null(events.GetEventType(6, signature, 3, 0));
			Assert.Null(events.GetEventType(7, create, 3, 0));

			// Module 6 with 6 finds signature event 4; with 1 it finds none.
			Assert.Equal(4, events.GetSignatureEventType(6, 6).ID);
			Assert.Null(events.GetSignatureEventType(6, 1));
		}

		[Fact]
		public void WatchListNumbersWhatItKeepsAndMatchesSubTypesInOrder()
		{
			ROWatchTypeList unlicensed = ROWatchTypeList.GetROWatchTypeList(false);
			Assert.Equal(new string[] { "1 Operator rights", "2 Password" }, Names(unlicensed));
			// The sub types are boxed ints, so they are compared with boxed 1, 2 and 4.
			Assert.Equal(new object[] { 1, 2, 4 }, unlicensed[0].ActionSubTypes.ToArray());

			ROWatchTypeList all = ROWatchTypeList.GetROWatchTypeList(true);
			// The IDs follow position in the kept list, so "Password" is 2 in the short list and 4
			// in the full one.
			Assert.Equal(new string[] { "1 Operator rights", "2 Incident status", "3 Session opening", "4 Password" }, Names(all));
			Assert.Equal(1, all.GetWatchType(6, new ArrayList(new int[] { 1, 2, 4 })).ID);
			// Sub types must match in order: {1, 2, 4} finds watch type 1, while {2, 1, 4} finds
			// none.
			Assert.Null(all.GetWatchType(6, new ArrayList(new int[] { 2, 1, 4 })));
			// {8} finds "Password" for module 6 but nothing for module 1.
			Assert.Equal(4, all.GetWatchType(6, new ArrayList(new int[] { 8 })).ID);
			Assert.Null(all.GetWatchType(1, new ArrayList(new int[] { 8 })));
		}

		[Fact]
		public void LogEntriesCanBeViewedOnlyWithTheLogInstalledAndThePermission()
		{
			Assert.True(LoginChecks.GetLoginChecks().CanViewLogEntries);
			// User 2 is expected to lack the ViewAuditLog permission.
			SignIn.As(2, "Audit");
			Assert.False(LoginChecks.GetLoginChecks().CanViewLogEntries);
			// The "NotConfigured" connection is expected to have no audit log connection string,
			// so the log counts as not installed.
			SignIn.As(1, "NotConfigured");
			Assert.False(LoginChecks.GetLoginChecks().CanViewLogEntries);
		}

		[Fact]
		public void ViewerSettingsSavedThroughTheSessionComeBack()
		{
			// A random ID of 1000 or more keeps the ID and ID - 1 positive and varies them between
			// runs.
			int id = new Random().Next(1000, int.MaxValue);
			AuditLogViewerSettings settings = AuditLogViewerSettings.NewAuditLogViewerSettings(id);
			settings.ModuleID = 6;
			settings.EventTypeID = 2;
			settings.MonitoredFieldID = 9;
			settings.PerformedByName = "Ann";
			settings.Identifier = "REC-1";
			settings.EventDateXml = "<range from=\"2026-01-01\" />";
			// The settings are saved through the session, not through a method on the object.
			Session2.Instance().SaveObject(settings);

			AuditLogViewerSettings read = AuditLogViewerSettings.GetAuditLogViewerSettings(id);
			Assert.NotSame(settings, read);
			Assert.Equal(new object[] { id, 6, 2, 9, "Ann", "REC-1", "<range from=\"2026-01-01\" />" },
				new object[] { read.ID, read.ModuleID, read.EventTypeID, read.MonitoredFieldID, read.PerformedByName,
					read.Identifier, read.EventDateXml });

			// An ID never saved still gives settings, carrying that ID and default values rather
			// than null.
			AuditLogViewerSettings unsaved = AuditLogViewerSettings.GetAuditLogViewerSettings(id - 1);
			Assert.Equal(new object[] { id - 1, 0, 0, null },
				new object[] { unsaved.ID, unsaved.ModuleID, unsaved.EventTypeID, unsaved.PerformedByName });
		}
	}
}
