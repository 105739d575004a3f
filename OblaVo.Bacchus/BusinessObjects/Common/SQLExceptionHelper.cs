using System;
using MySqlConnector;
using OblaVo.Bacchus.Traceability;

namespace OblaVo.Bacchus.BusinessObjects.Common
{
	/// <summary>
	/// The database errors that the audit log tells its user about.
	/// </summary>
	public enum SQLExceptionType
	{
		Unknown,
		CannotConnect,
		MissingProcedure
	}

	public sealed class SQLExceptionHelper
	{
		private SQLExceptionHelper()
		{
		}

		public static SQLExceptionType GetSQLExceptionType(Exception ex)
		{
			MySqlException sqlException = ex as MySqlException;
			if (sqlException != null)
			{
				switch (sqlException.ErrorCode)
				{
					case MySqlErrorCode.UnableToConnectToHost:
						return SQLExceptionType.CannotConnect;
					case MySqlErrorCode.StoredProcedureDoesNotExist:
						return SQLExceptionType.MissingProcedure;
				}
			}
			return SQLExceptionType.Unknown;
		}

		/// <summary>
		/// The friendly text of the error type, from the resources; null for Unknown.
		/// </summary>
		public static string GetFriendlySQLError(SQLExceptionType exType)
		{
			switch (exType)
			{
				case SQLExceptionType.CannotConnect:
					return Strings.GetResourceString("SSQLErrorCannotConnect");
				case SQLExceptionType.MissingProcedure:
					return Strings.GetResourceString("SSQLErrorMissingProcedure");
				default:
					return null;
			}
		}
	}
}
