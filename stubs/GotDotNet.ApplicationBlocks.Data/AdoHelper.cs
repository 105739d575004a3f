// Stand-in for the GotDotNet ADO.NET data access application block: runs a command on a connection
// the caller has opened, whatever its provider.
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
		/// The helper works through the connection it is given, so every provider alias gets the same
		/// helper.
		/// </summary>
		public static AdoHelper CreateHelper(string providerAlias)
		{
			return new AdoHelper();
		}

		/// <summary>
		/// Runs the command on the connection. Each parameter is copied, by name and value, into one
		/// made by the connection's own command, so a parameter of another provider can be passed.
		/// </summary>
		public IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText,
			params IDataParameter[] commandParameters)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;
			foreach (IDataParameter source in commandParameters)
			{
				IDbDataParameter parameter = command.CreateParameter();
				parameter.ParameterName = source.ParameterName;
				parameter.Value = source.Value;
				command.Parameters.Add(parameter);
			}
			return command.ExecuteReader();
		}
	}
}
