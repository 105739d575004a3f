using System;
using System.Configuration;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading;
using OblaVo.Bacchus.BusinessObjects.AuditLogViewer;
using OblaVo.Bacchus.BusinessObjects.Common;
using OblaVo.Bacchus.Messaging.ServerInterface;
using OblaVo.Bacchus.Traceability;
using OblaVo.CSLAUtils.Session;
using OblaVo.Filters.Conditions;

namespace OblaVo.Example
{
	/// <summary>
	/// Uses the three libraries as the program does: writes audit entries, reads them back with the
	/// reference lists, checks the user's rights, saves viewer settings and copies a message.
	/// </summary>
	class Program
	{
		[Serializable]
		private class TextAttachment : MessageAttachment
		{
			private string mText;

			public TextAttachment(string text)
			{
				mText = text;
			}

			public override MessageAttachment Clone()
			{
				return new TextAttachment(mText);
			}

			public override Stream GetFileData()
			{
				return new MemoryStream(Encoding.UTF8.GetBytes(mText));
			}

			public override string AttachmentName
			{
				get { return "note.txt"; }
			}

			public override void CleanUp()
			{
				Console.WriteLine("  attachment {0} cleaned up", AttachmentName);
			}
		}

		/// <summary>
		/// Fills an entry reserved by BeginEntry from the signed-in user and commits it. The cast
		/// needs Thread.CurrentPrincipal's identity to be a BacchusIdentity, so Main must set the
		/// principal before the first call or this throws InvalidCastException.
		/// </summary>
		static int Write(DBAuditLog log, int moduleID, ActionType action, string record)
		{
			AuditLogEntry entry = log.BeginEntry();
			BacchusIdentity user = (BacchusIdentity)Thread.CurrentPrincipal.Identity;
			entry.ModuleID = moduleID;
			entry.RecordFriendlyName = record;
			entry.SessionID = user.SessionID;
			entry.UserID = user.UserID;
			entry.UserName = user.Name;
			entry.NameOfUser = "Ann Smith";
			entry.ActionType = (int)action;
			entry.Details = record + " details";
			entry.IPAddress = "127.0.0.1";
			log.CommitEntry(entry);
			Console.WriteLine("  committed entry {0}: {1}", entry.ID, record);
			return entry.ID;
		}

		static void Main()
		{
			// The principal the program sets after sign-in.
			Thread.CurrentPrincipal = new GenericPrincipal(
				new BacchusIdentity("ann", 1, Guid.NewGuid(), "Audit", "en-GB"), new string[0]);

			Console.WriteLine("Writing the audit log:");
			DBAuditLog log = new DBAuditLog(ConfigurationManager.ConnectionStrings["Audit"].ConnectionString, "MySql");
			// An OR of one ID equality per written entry selects just the three rows written by
			// this run.
			Conjunction written = new Conjunction();
			written.Junction = Junction.OR;
			int[] ids = new int[] { Write(log, 6, ActionType.Create, "User ann"), Write(log, 0, ActionType.Signature, "Session 1"),
				Write(log, 6, ActionType.Create, "User bob") };
			foreach (int id in ids)
			{
				written.Add(new SimpleCondition("ROAuditLogEntry.ID", Operator.Equal, new object[] { id }));
			}
			// A reserved entry that is rolled back cannot be read back afterwards, even if it is
			// committed later, as AuditLogTests checks.
			AuditLogEntry reserved = log.BeginEntry();
			log.RollbackEntry(reserved);
			Console.WriteLine("  reserved and rolled back entry {0}", reserved.ID);

			// false leaves out unlicensed modules. The same list is passed to paging so that each
			// entry gets its ModuleName.
			ROModuleTypeList modules = ROModuleTypeList.GetModuleTypeList(false);
			Console.WriteLine("Modules (not licensed for incidents): {0}", modules.Count);
			foreach (ROModuleType module in modules)
			{
				Console.WriteLine("  {0} {1}", module.ID, module.Name);
			}
			ROEventTypeList events = ROEventTypeList.GetROEventTypeList(false);
			Console.WriteLine("Events: {0}", events.Count);
			foreach (ROEventType eventType in events)
			{
				Console.WriteLine("  {0} {1}", eventType.ID, eventType.Name);
			}

			Console.WriteLine("Entries written, in pages of 2:");
			// PageSize is set on the shared session instance. With 2 and three entries, the
			// callback sees a page of 2 and then a page of 1.
			Session2.Instance().PageSize = 2;
			ROAuditLogEntriesList.PageAuditLogEntriesList(written, modules, delegate(object sender, ListPagedCallbackArgs e)
			{
				Console.WriteLine("  page of {0}", e.List.Count);
				foreach (ROAuditLogEntry entry in e.List)
				{
					Console.WriteLine("    {0} {1} | module {2} | {3}", entry.ID, entry.Identifier, entry.ModuleName, entry.EventName);
				}
			}, null);

			// When no row matches, this returns an entry with ID 0, not null.
			ROAuditLogEntry first = ROAuditLogEntry.GetAuditLogEntry(
				new SimpleCondition("ROAuditLogEntry.ID", Operator.Equal, new object[] { ids[0] }));
			Console.WriteLine("Details of entry {0}: {1}", first.ID, first.Details);

			Console.WriteLine("Can view log entries: {0}", LoginChecks.GetLoginChecks().CanViewLogEntries);

			AuditLogViewerSettings settings = AuditLogViewerSettings.NewAuditLogViewerSettings(1);
			settings.ModuleID = 6;
			settings.PerformedByName = "ann";
			Session2.Instance().SaveObject(settings);
			AuditLogViewerSettings saved = AuditLogViewerSettings.GetAuditLogViewerSettings(1);
			Console.WriteLine("Viewer settings read back: module {0}, performed by {1}", saved.ModuleID, saved.PerformedByName);

			Message message = new Message("ann@example.org", "bob@example.org", "", "", "Audit", new MessageBody());
			message.Attachments.Add(new TextAttachment("entries"));
			// The copy clones each attachment, so the printed "same attachment" is False. The body
			// is shared, not cloned.
			Message copy = new Message(message);
			Console.WriteLine("Message copied: {0} attachment(s), same attachment: {1}",
				copy.Attachments.Count, ReferenceEquals(copy.Attachments[0], message.Attachments[0]));
			// SendComplete cleans up only the copy's attachments. The source message's clones are
			// left alone.
			copy.SendComplete();
		}
	}
}
