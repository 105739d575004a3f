/*
 * Serializable mail-style message holding address fields and subject as strings, a MessageBody,
 * integer format and priority, and a list of attachments. The copy constructor takes the six main
 * values, then copies ReplyTo, Format and Priority and clones each attachment. After sending,
 * SendComplete lets each attachment release its resources.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;
  using System.Collections;

  [Serializable()]
  public class Message
  {
    #region Constructors
    public Message()
    {
    }

    /// <summary>
    /// The copy holds its own attachment clones but shares the source's MessageBody object, so
    /// edits to one body show in the other.
    /// </summary>
    public Message(Message source) :
      this(source.From,
           source.To,
           source.CC,
           source.BCC,
           source.Subject,
           source.Body)
    {
      this.ReplyTo = source.ReplyTo;
      this.Format = source.Format;
      this.Priority = source.Priority;

      // Each list item is cast to MessageAttachment, so any other type in the list throws
      // InvalidCastException here.
      foreach (MessageAttachment attachment in source.Attachments)
      {
        mAttachments.Add(attachment.Clone());
      }
    }

    /// <summary>
    /// Field initializers have already set empty strings, Format 1 and Priority 0 before these
    /// assignments run.
    /// </summary>
    public Message(string from,
                   string to,
                   string cc,
                   string bcc,
                   string subject,
                   MessageBody body) : this()
    {
      mFrom = from;
      mTo = to;
      mCC = cc;
      mBCC = bcc;
      mSubject = subject;
      mBody = body;
    }
    #endregion

    #region Public Properties
    private string mFrom = string.Empty;
    private string mTo = string.Empty;
    private string mCC = string.Empty;
    private string mBCC = string.Empty;
    private string mSubject = string.Empty;
    private string mReplyTo = string.Empty;
    private int mFormat = 1;
    private int mPriority = 0;
    private MessageBody mBody = new MessageBody();
    private ArrayList mAttachments = new ArrayList();

    /// <summary>
    /// There is no setter, so callers add attachments through the returned list itself.
    /// </summary>
    public ArrayList Attachments
    {
      get { return mAttachments; }
    }

    public int Format
    {
      get { return mFormat; }
      set { mFormat = value; }
    }

    public string From
    {
      get { return mFrom; }
      set { mFrom = value; }
    }
    public string To
    {
      get { return mTo; }
      set { mTo = value; }
    }
    public string CC
    {
      get { return mCC; }
      set { mCC = value; }
    }
    public string BCC
    {
      get { return mBCC; }
      set { mBCC = value; }
    }
    public string Subject
    {
      get { return mSubject; }
      set { mSubject = value; }
    }
    public string ReplyTo
    {
      get { return mReplyTo; }
      set { mReplyTo = value; }
    }
    public MessageBody Body
    {
      get { return mBody; }
      set { mBody = value; }
    }

    public int Priority
    {
      get { return mPriority; }
      set { mPriority = value; }
    }

    /// <summary>
    /// Calls CleanUp on every attachment in list order; the attachments stay in the list
    /// afterwards.
    /// </summary>
    public void SendComplete()
    {
      foreach (MessageAttachment attachment in this.Attachments)
      {
        attachment.CleanUp();
      }
    }
    #endregion
  }
}
