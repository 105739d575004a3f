/*
 * Serializable, cloneable description of a database connection: ID, connection string, provider,
 * database type and culture. Each field starts as an empty string, so the parameterless
 * constructor gives an object whose text form is just three backslashes. Hashing and equality both
 * come from that text form.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;

  [Serializable()]
  public class ConnectionInfo : ICloneable
  {
    #region Constructors
    public ConnectionInfo(string connectionID, string connectionString, string providerName, string dbType, string culture)
    {
      mConnectionID = connectionID;
      mProvider = providerName;
      mConnectionString = connectionString;
      mDbType = dbType;
      mCulture = culture;
    }

    public ConnectionInfo()
    {
    }
    #endregion

    #region Public Members

    // Props

    private string mConnectionID = string.Empty;
    private string mCulture = string.Empty;
    private string mProvider = string.Empty;
    private string mConnectionString = string.Empty;
    private string mDbType = string.Empty;

    public string Culture
    {
      get { return mCulture; }
      set { mCulture = value; }
    }

    public string ConnectionID
    {
      get { return mConnectionID; }
      set { mConnectionID = value; }
    }

    public string Provider
    {
      get { return mProvider; }
      set { mProvider = value; }
    }

    public string ConnectionString
    {
      get { return mConnectionString; }
      set { mConnectionString = value; }
    }

    public string DbType
    {
      get { return mDbType; }
      set { mDbType = value; }
    }

    // Overrides
    public override string ToString()
    {
      // Joins four fields with single backslashes and leaves out ConnectionID; for example "cs",
      // "sql", "prov", "en" gives cs\sql\prov\en.
      return string.Format("{0}\\{1}\\{2}\\{3}", ConnectionString, DbType, Provider, Culture);
    }

    /// <summary>
    /// Hashes the same text that Equals compares, so any two equal objects always get the same
    /// hash.
    /// </summary>
    public override int GetHashCode()
    {
      return ToString().GetHashCode();
    }

    /// <summary>
    /// Equality compares the ToString text of two connection infos, so ConnectionID plays no part in
    /// it.
    /// </summary>
    public override bool Equals(object obj)
    {
      ConnectionInfo other = obj as ConnectionInfo;
      return other != null && ToString() == other.ToString();
    }
    #endregion

    #region ICloneable Members
    /// <summary>
    /// Builds a new instance from the five property values; because strings are immutable, the copy
    /// shares nothing that can change.
    /// </summary>
    public object Clone()
    {
      return new ConnectionInfo(this.ConnectionID, this.ConnectionString,
                                this.Provider, this.DbType, this.Culture);
    }

    #endregion
  }
}
