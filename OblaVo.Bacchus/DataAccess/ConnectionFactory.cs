using System;
using System.Data;
using MySqlConnector;

namespace OblaVo.Bacchus.DataAccess
{
	/// <summary>
	/// Makes the connections and parameters of the audit log database's type.
	/// </summary>
	public sealed class ConnectionFactory
	{
		private const string MySql = "MySql";

		private ConnectionFactory()
		{
		}

		/// <summary>
		/// An unopened connection of the database type.
		/// </summary>
		public static IDbConnection GetConnection(string connectionString, string dbType)
		{
			if (dbType == MySql)
			{
				return new MySqlConnection(connectionString);
			}
			throw new NotSupportedException("Database type not supported: " + dbType);
		}

		/// <summary>
		/// A parameter of the database type holding value, or defaultValue when value is null.
		/// </summary>
		public static IDataParameter GetParameter(string name, object value, object defaultValue, string dbType)
		{
			if (dbType == MySql)
			{
				return new MySqlParameter(name, value ?? defaultValue);
			}
			throw new NotSupportedException("Database type not supported: " + dbType);
		}
	}
}
