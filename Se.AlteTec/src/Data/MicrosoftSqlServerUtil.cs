using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;

namespace Se.AlteTec.Data
{
	/// <summary>
	/// Finds, lists and creates databases on a Microsoft SQL Server, and runs installation scripts
	/// in them.
	/// </summary>
	public class MicrosoftSqlServerUtil
	{
		private MicrosoftSqlServerUtil()
		{
		}

		/// <summary>
		/// With Windows authentication the user and password are left out.
		/// </summary>
		public static string CreateConnectionString(string server, string database, string user, string password, bool windowsAuthentication)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = server;
			if (!StringUtil.IsNullOrEmpty(database))
				builder.InitialCatalog = database;
			if (windowsAuthentication)
			{
				builder.IntegratedSecurity = true;
			}
			else
			{
				builder.UserID = user;
				builder.Password = password;
			}
			return builder.ConnectionString;
		}

		public static bool DatabaseExists(string server, string database, string user, string password, bool windowsAuthentication)
		{
			using (SqlConnection con = new SqlConnection(CreateConnectionString(server, "master", user, password, windowsAuthentication)))
			{
				// GetScalarIntValue opens and closes the connection itself.
				SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", con);
				cmd.Parameters.AddWithValue("@name", database);
				return SqlUtil.GetScalarIntValue(cmd) > 0;
			}
		}

		/// <summary>
		/// Creates the database as connectUser and, when ownerUser is given, makes that login its
		/// owner.
		/// </summary>
		public static void CreateDatabase(string server, string database, string connectUser, string ownerUser, string password, bool windowsAuthentication)
		{
			using (SqlConnection con = Open(server, connectUser, password, windowsAuthentication))
			{
				SqlCommand cmd = new SqlCommand("DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC (@sql);", con);
				cmd.Parameters.AddWithValue("@name", database);
				cmd.ExecuteNonQuery();
				if (!StringUtil.IsNullOrEmpty(ownerUser))
				{
					cmd = new SqlCommand("DECLARE @sql nvarchar(max) = N'ALTER AUTHORIZATION ON DATABASE::' + QUOTENAME(@name) + N' TO ' + QUOTENAME(@owner); EXEC (@sql);", con);
					cmd.Parameters.AddWithValue("@name", database);
					cmd.Parameters.AddWithValue("@owner", ownerUser);
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// The names of the databases, or null when the server can't be reached.
		/// </summary>
		public static string[] GetDatabases(string server, string user, string password, bool windowsAuthentication)
		{
			return GetNames("SELECT name FROM sys.databases ORDER BY name", server, user, password, windowsAuthentication);
		}

		/// <summary>
		/// The names of the server's SQL and Windows logins, or null when the server can't be
		/// reached.
		/// </summary>
		public static string[] GetUsers(string server, string user, string password, bool windowsAuthentication)
		{
			return GetNames("SELECT name FROM sys.server_principals WHERE type IN ('S', 'U') ORDER BY name", server, user, password, windowsAuthentication);
		}

		/// <summary>
		/// Runs the scripts of folder in the database (see SqlUtil.RunInstallationScript).
		/// </summary>
		public static void RunDBInstallationScript(string server, string database, string user, string password, bool windowsAuthentication, DirectoryInfo folder)
		{
			using (SqlConnection con = new SqlConnection(CreateConnectionString(server, database, user, password, windowsAuthentication)))
			{
				con.Open();
				if (!SqlUtil.RunInstallationScript(con, folder))
					throw new ApplicationException("The installation scripts in " + folder.FullName + " failed on " + database + ".");
			}
		}

		private static SqlConnection Open(string server, string user, string password, bool windowsAuthentication)
		{
			SqlConnection con = new SqlConnection(CreateConnectionString(server, "master", user, password, windowsAuthentication));
			con.Open();
			return con;
		}

		private static string[] GetNames(string query, string server, string user, string password, bool windowsAuthentication)
		{
			try
			{
				using (SqlConnection con = Open(server, user, password, windowsAuthentication))
				{
					ArrayList names = new ArrayList();
					SqlDataReader reader = new SqlCommand(query, con).ExecuteReader();
					while (reader.Read())
						names.Add(reader.GetString(0));
					reader.Close();
					return (string[]) names.ToArray(typeof(string));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
