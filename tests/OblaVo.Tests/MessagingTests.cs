/*
 * Checks that copying a message keeps its body and clones its attachments, so that SendComplete
 * cleans up only the copy's attachments. Also checks that ConnectionInfo clones compare and hash
 * alike. The attachment subclass records CleanUp calls so the test can see which attachments were
 * cleaned up.
 */
using System;
using System.IO;
using System.Text;
using OblaVo.Bacchus.Messaging.ServerInterface;
using Xunit;

namespace OblaVo.Tests
{
	public class MessagingTests
	{
		[Serializable]
		private class TextAttachment : MessageAttachment
		{
			public string Text;
			public bool CleanedUp;

			public TextAttachment(string text)
			{
				Text = text;
			}

			/// <summary>
			/// A clone starts with CleanedUp false, which lets the test tell the copy's attachments
			/// from the source's.
			/// </summary>
			public override MessageAttachment Clone()
			{
				return new TextAttachment(Text);
			}

			public override Stream GetFileData()
			{
				return new MemoryStream(Encoding.UTF8.GetBytes(Text));
			}

			public override string AttachmentName
			{
				get { return "note.txt"; }
			}

			public override void CleanUp()
			{
				CleanedUp = true;
			}
		}

		[Fact]
		public void CopyClonesEachAttachmentAndSendCompleteCleansThemUp()
		{
			MessageBody body = new MessageBody();
			body.PlainTextBody = "hello";
			Message source = new Message("a@x", "b@x", "c@x", "d@x", "subject", body);
			source.ReplyTo = "r@x";
			source.Format = 2;
			source.Priority = 3;
			source.Attachments.Add(new TextAttachment("one"));
			source.Attachments.Add(new TextAttachment("two"));

			// The copy constructor is expected to share the body object but to clone each
			// attachment.
			Message copy = new Message(source);
			Assert.Equal(new object[] { "a@x", "b@x", "c@x", "d@x", "subject", "r@x", 2, 3 },
				new object[] { copy.From, copy.To, copy.CC, copy.BCC, copy.Subject, copy.ReplyTo, copy.Format, copy.Priority });
			Assert.Same(body, copy.Body);
			Assert.Equal(2, copy.Attachments.Count);
			Assert.NotSame(source.Attachments[0], copy.Attachments[0]);
			Assert.Equal("two", ((TextAttachment)copy.Attachments[1]).Text);

			// Only the copy's clones are cleaned up; the source's attachments stay untouched.
			copy.SendComplete();
			Assert.True(((TextAttachment)copy.Attachments[0]).CleanedUp && ((TextAttachment)copy.Attachments[1]).CleanedUp);
			Assert.False(((TextAttachment)source.Attachments[0]).CleanedUp);
		}

		[Fact]
		public void ConnectionInfoCloneEqualsItsSourceAndHashesAlike()
		{
			ConnectionInfo info = new ConnectionInfo("main", "Server=db", "MySqlConnector", "MySql", "en-GB");
			ConnectionInfo clone = (ConnectionInfo)info.Clone();
			Assert.Equal("main", clone.ConnectionID);
			// The order differs from the constructor's: ("main", "Server=db", "MySqlConnector",
			// "MySql", "en-GB") prints as connection string, "MySql", "MySqlConnector", culture,
			// separated by backslashes.
			Assert.Equal("Server=db\\MySql\\MySqlConnector\\en-GB", clone.ToString());
			Assert.True(info.Equals(clone));
			Assert.Equal(info.GetHashCode(), clone.GetHashCode());

			// Culture takes part in equality, so changing it alone makes the clone unequal.
			clone.Culture = "fr-FR";
			Assert.False(info.Equals(clone));
			// Its own text hashes alike but is no connection info.
			Assert.False(info.Equals(info.ToString()));
		}
	}
}
