// Stand-in for the CSLA .NET framework: SmartDate and the SafeDataReader, which reads a database NULL
// as the type's empty value.
using System;
using System.Data;

namespace CSLA
{
	/// <summary>
	/// A date that may be empty; an empty date reads as DateTime.MinValue.
	/// </summary>
	[Serializable]
	public struct SmartDate
	{
		private DateTime mDate;

		public SmartDate(DateTime date)
		{
			mDate = date;
		}

		public DateTime Date
		{
			get { return mDate; }
		}
	}
}

namespace CSLA.Data
{
	/// <summary>
	/// Wraps a data reader; a NULL gives 0, "", Guid.Empty or an empty SmartDate.
	/// </summary>
	public class SafeDataReader : IDisposable
	{
		private IDataReader mReader;

		public SafeDataReader(IDataReader reader)
		{
			mReader = reader;
		}

		public bool Read()
		{
			return mReader.Read();
		}

		public int GetInt32(int i)
		{
			return mReader.IsDBNull(i) ? 0 : mReader.GetInt32(i);
		}

		public short GetInt16(int i)
		{
			return mReader.IsDBNull(i) ? (short)0 : mReader.GetInt16(i);
		}

		public string GetString(int i)
		{
			return mReader.IsDBNull(i) ? string.Empty : mReader.GetString(i);
		}

		public Guid GetGuid(int i)
		{
			return mReader.IsDBNull(i) ? Guid.Empty : mReader.GetGuid(i);
		}

		public SmartDate GetSmartDate(int i)
		{
			return mReader.IsDBNull(i) ? new SmartDate() : new SmartDate(mReader.GetDateTime(i));
		}

		public void Dispose()
		{
			mReader.Dispose();
		}
	}
}
