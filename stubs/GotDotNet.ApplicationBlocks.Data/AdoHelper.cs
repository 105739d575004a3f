// Stand-in for the GotDotNet ADO.NET data access application block: its one helper, for the MySql
// provider alias, runs a command on a connection the caller has opened.
using System;
using System.Data;

namespace GotDotNet.ApplicationBlocks.Data
{
	public class AdoHelper
	{
		private AdoHelper()
		{
		}

		/// <summary>
		/// The helper of the provider alias; this stand-in serves the MySql alias alone.
		/// </summary>
		public static AdoHelper CreateHelper(string providerAlias)
		{
			if (providerAlias != "MySql")
			{
				throw new ArgumentException("No helper is configured for the provider alias: " + providerAlias);
			}
			return new AdoHelper();
		}

		/// <summary>
		/// Runs the command, with the parameters of the connection's provider, on the connection.
		/// </summary>
		public IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText,
			params IDataParameter[] commandParameters)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;
			foreach (IDataParameter parameter in commandParameters)
			{
				command.Parameters.Add(parameter);
			}
			return command.ExecuteReader();
		}
	}
}
