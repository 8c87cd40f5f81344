using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text.RegularExpressions;

namespace Se.AlteTec.Data
{
	/// <summary>
	/// Summary description for SqlUtil.
	/// </summary>
	public class SqlUtil
	{
		/// <summary>
		/// Exactly one of _reader or _dataSet/_dataTable is set, depending on the constructor;
		/// every getter tests _reader first and falls back to the cached table.
		/// </summary>
		IDataReader _reader = null;
		/// <summary>
		/// Set only when ConnectReader opened the connection itself, so Close() shuts only
		/// connections this instance opened and leaves a caller's open connection alone.
		/// </summary>
		IDbConnection _con = null;
		DataSet _dataSet = null;
		DataTable _dataTable = null;
        /// <summary>
        /// Index of the current table in _dataSet; NextResult() advances it, and only the cached
        /// mode uses it.
        /// </summary>
        int _dataTablePosition = 0;
		/// <summary>
		/// _position starts at -1 so the first Read() moves it to row 0, matching how a data reader
		/// must be advanced before its first row can be read.
		/// </summary>
		int _position = -1;


        /// <summary>
        /// Returns the number of rows in the cached datatable
        /// </summary>
        /// <exception cref="System.ArgumentException">Throws ArgumentException when sqlUtil isnt of cached type</exception>
        public int Count
        {
            get
            {
                // A null table means the instance is in reader mode or has been closed, and a
                // reader cannot report its row count in advance.
                if(_dataTable == null)
                    throw new System.ArgumentException("Can't calculate Count on non cached SqlUtils");

                return _dataTable.Rows.Count;
            }
        }

		/// <summary>
		/// Creates an SqlUtil from a data reader
		/// </summary>
		/// <param name="reader"></param>
		public SqlUtil(IDataReader reader)
		{
			_reader = reader;
		}

		/// <summary>
		///  Creates an SqlUtil from an IdbCommand, uses a reader
		/// </summary>
		/// <param name="cmd"></param>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		public SqlUtil(IDbCommand cmd)
		{
			// Always runs in reader mode; this overload has no cached option.
			ConnectReader(cmd);			
		}

		/// <summary>
		///  Creates an SqlUtil from an SqlCommand. 
		/// </summary>
		/// <param name="cmd">SqlCommand to execute.</param>
		/// <param name="cached">Indicates whether the results from the query are to be cached. If not cached, a datareader will be used./</param>
		/// <exception cref="System.Data.SqlClient.SqlException">Throws SqlException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		public SqlUtil(SqlCommand cmd, bool cached)
		{
			// Cached mode fills the whole result into memory through an adapter, so the data stays
			// readable after the connection closes, which ExecuteQuery relies on.
			if(cached)
				FillCachedDataTable(new SqlDataAdapter(cmd));
			else
				ConnectReader(cmd);
		}

		/// <summary>
		///  Creates an SqlUtil from an OleDbCommand.
		/// </summary>
		/// <param name="cmd">OleDbCommand to execute.</param>
		/// <param name="cached">Indicates whether the results from the query are to be cached. If not cached, a datareader will be used./</param>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>

		public SqlUtil(OleDbCommand cmd, bool cached)
		{
			if(cached)
				FillCachedDataTable(new OleDbDataAdapter(cmd));
			else
				ConnectReader(cmd);
			
		}

		/// <summary>
		/// Creates a SqlUtil from an SQL-query and a sql connection
		/// </summary>
		/// <param name="query">The query to execute</param>
		/// <param name="con"></param>
		/// <param name="cached">True to create cached reader, false for uncached</param>
		public SqlUtil(string query, SqlConnection con, bool cached) : this(new SqlCommand(query, con), cached)
		{
		}

		/// <summary>
		/// Creates a SqlUtil from an SQL-query and a ole-db-connection
		/// </summary>
		/// <param name="query">The query to execute</param>
		/// <param name="con"></param>
		/// <param name="cached">True to create cached reader, false for uncached</param>
		public SqlUtil(string query, OleDbConnection con, bool cached) : this(new OleDbCommand(query, con), cached)
		{
		}

		/// <summary>
		/// Executes a data reader in a command, connecting it to this SqlUtil instance
		/// </summary>
		/// <param name="cmd"></param>
		private void ConnectReader(IDbCommand cmd)
		{
			
			// The connection is recorded for closing only when it was opened here. If the caller
			// passed an open connection, the caller still owns it and must close it.
			if(cmd.Connection.State != ConnectionState.Open)
			{
				cmd.Connection.Open();
				_con = cmd.Connection;
			}
			// The reader holds the connection busy until Close(), so the connection cannot run
			// another command meanwhile. A connection opened here is closed when the query fails.
			try
			{
				_reader = cmd.ExecuteReader();
			}
			catch
			{
				if(_con != null)
					_con.Close();
				throw;
			}

		}

		/// <summary>
		/// Executes a DataAdapter and fills a caches the results in a DataTable
		/// </summary>
		/// <param name="adapter"></param>
		private void FillCachedDataTable(IDataAdapter adapter)
		{
			_dataSet = new DataSet();
			adapter.Fill(_dataSet);

			// A query that returns no result set leaves the DataSet with no tables. An empty table
			// is added so _dataTable is never null in cached mode, and Count then gives 0 instead
			// of throwing.
			if(_dataSet.Tables.Count == 0)
			{
				_dataTable = new DataTable();
				_dataSet.Tables.Add(_dataTable);
			}
			// Both branches end here, so Tables[0] always exists at this point.
			_dataTable = _dataSet.Tables[0];

		}

		#region Movement
		/// <summary>
		/// Moves to next row
		/// </summary>
		/// <returns></returns>		
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		public bool Read()
		{
			// Reader mode delegates to the reader. Cached mode tests _dataSet, and an instance
			// after Close() ends in the final false.
			if(_reader != null)
				return _reader.Read();
			else if(_dataSet != null)
			{
				// Moves one row forward. Reading past the end returns false, and later calls keep
				// returning false because the position only grows.
				_position++;
				// Example: with 3 rows, positions 0, 1 and 2 return true and position 3 returns
				// false.
				return (_position >= 0 && _position < _dataTable.Rows.Count);
			}
			
			return false;
		}

		/// <summary>
		/// Closes the SqlUtil-object
		/// </summary>
		public void Close()
		{
			// The reader is closed before the connection because an open reader is still using
			// that connection.
			if(_reader != null)
				_reader.Close();
			if(_con != null && _con.State == ConnectionState.Open)
				_con.Close();

			// Clearing these fields makes later cached getters throw the "uninitialized"
			// ArgumentException instead of returning old rows.
			_dataTable = null;
			_dataSet = null;
			// _dataTablePosition is not reset here, so the table index is kept across Close().
			_position = -1;
		}

        /// <summary>
        /// Gets the next result if available
        /// </summary>
        /// <returns>true if next result exists</returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        public bool NextResult()
        {
            // Reader mode moves the reader to its next result set. Cached mode switches _dataTable
            // to the next table in the DataSet.
            if (_reader != null)
                return _reader.NextResult();
            if (_dataSet != null)
            {
                // The row position is not reset when the table changes, so call Reset() before
                // reading the new table from its first row.
                _dataTablePosition++;
                if (_dataTablePosition < _dataSet.Tables.Count)
                {
                    _dataTable = _dataSet.Tables[_dataTablePosition];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resets the current/datatable postion
        /// </summary>
        public void Reset()
        {
			// Has no effect in reader mode, since a forward-only reader cannot rewind.
			if(_dataSet != null)
				_position = -1;
        }
		#endregion
	
		/// <summary>
		/// Gets the ordinal for a specified column name
		/// </summary>
		/// <param name="columnName">Name of column</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public int GetOrdinal(string columnName)
		{
			// In cached mode an unknown column name returns -1 instead of throwing. The indexers
			// that use that ordinal then fail on -1.
			if(_reader != null)
				return _reader.GetOrdinal(columnName);
			else if(_dataTable != null)
				return _dataTable.Columns.IndexOf(columnName);

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

        /// <summary>
        /// Checks whether column position is null
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public bool IsDBNull(int i)
        {
			if(_reader != null)
				return _reader.IsDBNull(i);
			else if(_dataTable != null)
				return _dataTable.Rows[_position].IsNull(i);

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
        }

        /// <summary>
        /// Checks whether column position is null
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public bool IsDBNull(string columnName)
        {
			return IsDBNull(GetOrdinal(columnName));
        }

		public string GetString(int i)
		{
			if(_reader != null)
				return _reader.GetString(i);
			else if(_dataTable != null)
				return _dataTable.Rows[_position][i].ToString();
			
			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

		public string GetString(int i, string valueIfNull)
		{
			if(IsDBNull(i))
				return valueIfNull;
			else 
				return GetString(i);
		}

		public string GetString(string columnName)
		{
			// Unlike GetString(int), this overload returns null for a DB null instead of throwing
			// or returning the text of DBNull.
			int i = GetOrdinal(columnName);
			if(IsDBNull(i))
			{
				return null;
			}
			return GetString(i);
		}


		public byte GetByte(int i)
		{
			if(_reader != null)
				return _reader.GetByte(i);
			else if(_dataTable != null)
                return byte.Parse(_dataTable.Rows[_position][i].ToString());

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

		public byte GetByte(int i, byte valueIfNull)
		{
			if(IsDBNull(i))
				return valueIfNull;
			else 
				return GetByte(i);
		}

		/// <summary>
		/// No null check here; a DB null throws. Use the overload that takes valueIfNull when the
		/// column may be null.
		/// </summary>
		public byte GetByte(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetByte(i);
		}

		public byte GetByte(string columnName, byte valueIfNull)
		{
			int i = GetOrdinal(columnName);			
			return GetByte(i, valueIfNull);
		}


		/// <summary>
		/// Gets a tiny int from the specified column
		/// </summary>
		/// <remarks>Tiny ints are 8 bit and are the same as bytes.</remarks>
		/// <param name="i">The ordinal position of the tiny int to get</param>
		/// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public byte GetTinyInt(int i)
		{
			return GetByte(i);
		}

		/// <summary>
		/// Gets a tiny int from the specified column
		/// </summary>
		/// <remarks>Tiny ints are 8 bit and are the same as bytes.</remarks>
		/// <param name="i">The ordinal position of the tiny int to get</param>
		/// <param name="valueIfNull">The value to return if the tiny int is null in the specified column</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public byte GetTinyInt(int i, byte valueIfNull)
		{
			return GetByte(i, valueIfNull);
		}

		/// <summary>
		/// Gets a tiny int from the specified column
		/// </summary>
		/// <remarks>Tiny ints are 8 bit and are the same as bytes.</remarks>
		/// <param name="columnName">The name of the column in the data where the tiny int is to be found</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public byte GetTinyInt(string columnName)
		{
			return GetByte(columnName);
		}

        /// <summary>
        /// Gets a tiny int from the specified column
        /// </summary>
        /// <remarks>Tiny ints are 8 bit and are the same as bytes.</remarks>
        /// <param name="columnName">The name of the column in the data where the tiny int is to be found</param>
        /// <param name="valueIfNull">The value to return if the tiny int is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public byte GetTinyInt(string columnName, byte valueIfNull)
		{
			return GetByte(columnName, valueIfNull);
		}

		/// <summary>
		/// Gets a 16 bit integer from the specified column
		/// </summary>
		/// <param name="i">The ordinal position of the 16 bit integer to get</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public short GetInt16(int i)
		{
			if(_reader != null)
				return _reader.GetInt16(i);
			else if(_dataTable != null)
                return short.Parse(_dataTable.Rows[_position][i].ToString());

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

        /// <summary>
        /// Gets a 16 bit integer from the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the 16 bit integer to get</param>
        /// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public short GetInt16(int i, short valueIfNull)
		{
			if(IsDBNull(i))
				return valueIfNull;
			else 
				return GetInt16(i);
		}

		/// <summary>
		/// Gets a 16 bit integer from the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the 16 bit integer is to be found</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public short GetInt16(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetInt16(i);
		}

        /// <summary>
        /// Gets a 16 bit integer from the specified column
        /// </summary>
        /// <param name="columnName">The name of the column in the data where the 16 bit integer is to be found</param>
        /// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public short GetInt16(string columnName, short valueIfNull)
        {
            int i = GetOrdinal(columnName);
            return GetInt16(i, valueIfNull);
        }

        /// <summary>
        /// Gets a 32 bit integer from the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the 32 bit integer to get</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt(int i)
        {
            return GetInt32(i);
        }

        /// <summary>
        /// Gets a 32 bit integer from the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the 32 bit integer to get</param>
        /// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt(int i, int valueIfNull)
        {
            return GetInt32(i, valueIfNull);
        }

        /// <summary>
        /// Gets a 32 bit integer from the specified column
        /// </summary>
        /// <param name="columnName">The name of the column in the data where the 32 bit integer is to be found</param>
        /// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt(string columnName, int valueIfNull)
        {
            return GetInt32(columnName, valueIfNull);
        }

        /// <summary>
        /// Gets a 32 bit integer from the specified column
        /// </summary>
        /// <param name="columnName">The name of the column in the data where the 32 bit integer is to be found</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt(string columnName)
        {
            return GetInt32(columnName);
        }

        /// <summary>
        /// Gets a 16 bit integer from the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the 16 bit integer to get</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public short GetShort(int i)
		{
			return GetInt16(i);
		}

		/// <summary>
		/// Gets a 16 bit integer from the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the  16 bit integer is to be found</param>
		/// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public short GetShort(string columnName, short valueIfNull)
		{
			return GetInt16(columnName, valueIfNull);
		}

        /// <summary>
        /// Gets a 16 bit integer from the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the 16 bit integer to get</param>
        /// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public short GetShort(int i, short valueIfNull)
		{
			return GetInt16(i, valueIfNull);
		}

		/// <summary>
		/// Gets a 16 bit integer from the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the  16 bit integer is to be found</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public short GetShort(string columnName)
		{
			return GetInt16(columnName);
		}

		/// <summary>
		/// Gets a 32 bit integer from the specified column
		/// </summary>
		/// <param name="i">The ordinal position of the 32 bit integer to get</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt32(int i)
		{
			if(_reader != null)
				return _reader.GetInt32(i);
			else if(_dataTable != null)
                return int.Parse(_dataTable.Rows[_position][i].ToString());

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

		/// <summary>
		/// Gets a 32 bit integer from the specified column
		/// </summary>
		/// <param name="i">The ordinal position of the 32 bit integer to get</param>
		/// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
		/// <returns></returns>
		public int GetInt32(int i, int valueIfNull)
		{
			if(IsDBNull(i))
				return valueIfNull;
			else 
				return GetInt32(i);
		}

        /// <summary>
        /// Gets a 32 bit integer from the specified column
        /// </summary>
        /// <param name="columnName">The name of the column in the data where the 32 bit integer is to be found</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt32(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetInt32(i);
		}

        /// <summary>
        /// Gets a 32 bit integer from the specified column
        /// </summary>
        /// <param name="columnName">The name of the column in the data where the 32 bit integer is to be found</param>
        /// <param name="valueIfNull">The value to return if the integer is null in the specified column</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public int GetInt32(string columnName, int valueIfNull)
        {
            int i = GetOrdinal(columnName);
            return GetInt32(i, valueIfNull);
        }

		/// <summary>
		/// Gets a 64 bit integer from the specified column
		/// </summary>
		/// <param name="i">The ordinal position of the 64 bit integer to get</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public long GetInt64(int i)
		{
			if(_reader != null)
				return _reader.GetInt64(i);
			else if(_dataTable != null)
                return long.Parse(_dataTable.Rows[_position][i].ToString());

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

		/// <summary>
		/// Gets a 64 bit integer from the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the 64 bit integer is to be found</param>
		/// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public long GetInt64(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetInt64(i);
		}

		/// <summary>
		/// Gets a long int from the specified column
		/// </summary>
		/// <remarks>Long ints are 64 bit.</remarks>
		/// <param name="i">The ordinal position of the long int to get</param>
		/// <param name="valueIfNull">The value to return if the long int is null in the specified column</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public long GetLong(int i, long valueIfNull)
		{
			if(IsDBNull(i))
				return valueIfNull;
			else 
				return GetInt64(i);
		}

        /// <summary>
        /// Gets a long int from the specified column
        /// </summary>
        /// <remarks>Long ints are 64 bit.</remarks>
        /// <param name="i">The ordinal position of the long int to get</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public long GetLong(int i)
		{
			return GetInt64(i);
		}

		/// <summary>
		/// Gets a long int from the specified column
		/// </summary>
		/// <remarks>Long ints are 64 bit.</remarks>
		/// <param name="columnName">The name of the column in the data where the long int is to be found</param>
		/// <param name="valueIfNull">The value to return if the long int is null in the specified column</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public long GetLong(string columnName, long valueIfNull)
		{
			int i = GetOrdinal(columnName);
			return GetLong(i, valueIfNull);
		}

		/// <summary>
		/// Gets a long integer from the specified column
		/// </summary>
		/// <remarks>Long ints are 64 bit.</remarks>
		/// <param name="columnName">The name of the column in the data where the long int is to be found</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
		public long GetLong(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetLong(i);
		}



		/// <summary>
		/// Returns a bool value in the specified column
		/// </summary>
		/// <param name="i">The ordinal position of the bool value to get</param>
		/// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public bool GetBit(int i)
		{
			if(_reader != null)
				return _reader.GetBoolean(i);
			else if(_dataTable != null)
                return bool.Parse(_dataTable.Rows[_position][i].ToString());

			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}


		/// <summary>
		/// Returns a bool value in the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the bool value is to be found</param>
		/// <returns></returns>
		/// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
		/// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
		/// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public bool GetBit(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetBit(i);
		}

        /// <summary>
        /// Returns a DateTime value in the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the datetime value to get</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public DateTime GetDateTime(int i)
		{			
			if(_reader != null)
				return _reader.GetDateTime(i);
			else if(_dataTable != null)
				return Convert.ToDateTime(_dataTable.Rows[_position][i]);
			
			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

		/// <summary>
		/// Returns a DateTime value in the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the datetime value is to be found</param>
		/// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public DateTime GetDateTime(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetDateTime(i);
		}

        /// <summary>
        /// Returns a Decimal value in the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the value to get</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public decimal GetDecimal(int i)
		{			
			if(_reader != null)
				return _reader.GetDecimal(i);
			else if(_dataTable != null)
				return decimal.Parse(_dataTable.Rows[_position][i].ToString());
			
			throw new System.ArgumentException("Can't perform action on an uninitialized SqlUtil!");
		}

		/// <summary>
		/// Returns a decimal value in the specified column
		/// </summary>
		/// <param name="columnName">The name of the column in the data where the decimal value is to be found</param>
		/// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public decimal GetDecimal(string columnName)
		{
			int i = GetOrdinal(columnName);
			return GetDecimal(i);
		}

        /// <summary>
        /// Returns a NullableDateTime value in the specified column
        /// </summary>
        /// <param name="i">The ordinal position of the datetime value to get</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public NullableDateTime GetNullableDateTime(int i)
        {
            // IsDBNull is checked first so a null column gives an empty NullableDateTime instead
            // of a parse or cast exception.
            if (IsDBNull(i))
                return new NullableDateTime();
            else
                return new NullableDateTime(GetDateTime(i));
        }

        /// <summary>
        /// Returns a NullableDateTime value in the specified column
        /// </summary>
        /// <param name="columnName">The name of the column in the data where the datetime value is to be found</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">Throws OleDbException on error.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException on error.</exception>
        /// <exception cref="System.ArgumentException">Throws ArgumentException on errors.</exception>
        public NullableDateTime GetNullableDateTime(string columnName)
        {
            int i = GetOrdinal(columnName);
            return GetNullableDateTime(i);
        }


        #region Static methods (Utility)

        /// <summary>
        /// These marker lines split a script file into pre, main and post parts. They must appear
        /// exactly like this, as comment lines, inside the .sql files.
        /// </summary>
        const string SQLSCRIPT_PRE_BEGIN = "--BEGIN PreInstallation";
        const string SQLSCRIPT_PRE_END = "--END PreInstallation";
        const string SQLSCRIPT_POST_BEGIN = "--BEGIN PostInstallation";
        const string SQLSCRIPT_POST_END = "--END PostInstallation";

        /// <summary>
        /// Encodes a string for use in SQL-queries. The encoding is basically for escaping characters.
        /// </summary>
        /// <param name="text">Plaintext</param>
        /// <returns>SQL-Escaped version of plaintext</returns>
        public static string SqlEncode(string text)
        {
            if (text == null)
                return null;
            // Doubling each single quote is the T-SQL escape inside a quoted literal; example:
            // O'Neil becomes O''Neil. The result is only valid between single quotes.
            Regex reg = new Regex("'", RegexOptions.IgnoreCase);
            return reg.Replace(text, "''");
        }

        /// <summary>
        /// Encodes a datetime or a date to be used in an Sql-insert (yyyyMMdd)
        /// </summary>
        /// <param name="date"></param>
        /// <param name="includeTime"></param>
        /// <returns></returns>
        public static string SqlEncodeDateTime(DateTime date, bool includeTime)
        {
            string encodedString = "";

            if (includeTime)
            {
                // Style 121 is the ODBC canonical form, yyyy-mm-dd hh:mi:ss.mmm, which SQL Server
                // reads the same regardless of language or date settings.
                encodedString = "CONVERT(datetime,'" + date.ToString("yyyy-MM-dd HH:mm:ss.fff") + "',121)";
            }
            else
            {
                // Style 112 is the ISO form yyyymmdd, which also parses the same under any date
                // setting; the time part is dropped.
                encodedString = "CONVERT(datetime,'" + date.ToString("yyyyMMdd") + "',112)";
            }

            return encodedString;
        }

        /// <summary>
        /// Runs a SQL script
        /// </summary>
        /// <param name="con"></param>
        /// <param name="batch"></param>
        /// <exception cref="System.Data.SqlClient.SqlException"></exception>
        public static bool RunBatchScript(SqlConnection con, string batch, string sectionDescription)
        {
            // Failures never return false here; they throw. So OK is true on every normal return.
            bool OK = false;
            //Removes comments
            batch = System.Text.RegularExpressions.Regex.Replace(batch, @"\/\*.*?\*\/", "", RegexOptions.Singleline);

            //Removes duplicate GO statements
            batch = System.Text.RegularExpressions.Regex.Replace(batch, @"[\012\015\s]+GO[\012\015\s]+(:?GO[\012\015\s]+)+", Environment.NewLine + "GO" + Environment.NewLine, RegexOptions.Singleline);

            //Splits the script by GO
            string[] queries = System.Text.RegularExpressions.Regex.Split(batch, @"[\012\015\s]+GO[\012\015\s]+");

            // The first passes collect failures instead of throwing, because statements may depend
            // on objects a later statement creates. Each pass reruns only the statements that
            // failed.
            bool errorMode = true; //Tries first to install wihout errors, if theres errors it will rety with errors til theres no more errors

            try
            {				
				// Opens the connection itself, so the caller must pass a closed connection; an
				// already open one makes Open() throw.
				con.Open();
                do
                {
                    ArrayList failedQueries = new ArrayList();
                    for (int i = 0; i < queries.Length; i++)
                    {
                        // The trimmed text decides whether the part is empty, but the untrimmed
                        // part is what gets executed.
                        string query = queries[i].Trim();
                        if (query.Length > 0)
                        {
                            //Executes that query, could probably put several queries in the same batch, but no reason to						
                            try
                            {
                                SqlCommand cmd = new SqlCommand(queries[i], con);
                                cmd.ExecuteNonQuery(); //Runs query, ignores the result
                            }
                            catch (SqlException sqlEx)
                            {
                                if (errorMode)
                                {
                                    // Only SqlException is deferred. Other exceptions propagate at
                                    // once through the outer catch.
                                    failedQueries.Add(queries[i]);
                                }
                                else
                                {
                                    throw new System.ApplicationException("Section: " + sectionDescription + Environment.NewLine + "Query:" + Environment.NewLine + query + Environment.NewLine, sqlEx);
                                }
                            }
                        }
                    }

                    // All statements in this pass succeeded.
                    if (failedQueries.Count == 0)
                        break; //All queries completed

                    // No progress was made in this pass, since every statement failed. The loop
                    // then reruns the same set in strict mode, which throws on the first failure
                    // with the section and query text. This keeps the loop from running forever.
                    if (failedQueries.Count == queries.Length)
                        errorMode = false; //All queries failed => Rerun without errors
                    else
                        queries = (string[])failedQueries.ToArray(typeof(string)); //Some queries done => Rerun queries

                } while (queries.Length > 0);

                OK = true;

            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex resets the stack trace to this line.
                throw ex;
            }
            finally
            {
                // The connection is closed on both success and failure, so every call starts with
                // a closed connection.
                if (con.State == ConnectionState.Open)
                    con.Close();
            }

            return OK;
        }


        /// <summary>
        /// Runs all installation sql handling all folders and files in the specified folder for one db
        /// </summary>
        /// <param name="con"></param>
        /// <param name="baseFolder"></param>
        /// <returns></returns>
        public static bool RunInstallationScript(SqlConnection con, DirectoryInfo baseFolder)
        {
            bool retVal = false;

            // A missing folder means this database has no scripts and counts as success, not an
            // error.
            if (!(baseFolder.Exists))
                return true; //No sql files exists for this db => OK

            //Generate the batch scripts
            string batchScriptPre = "";
            string batchScript = "";
            string batchScriptPost = "";


            //Files
            foreach (FileInfo f in baseFolder.GetFiles("*.sql"))
            {
                StreamReader reader = f.OpenText();
                string fileContent = reader.ReadToEnd();
                reader.Close();

                string preScript;
                string script;
                string postScript;
                SplitSqlScriptIntoParts(fileContent, out preScript, out script, out postScript);

                // A GO is appended after each part so statements from different files never share
                // one batch.
                if (preScript.Length > 0)
                    batchScriptPre += preScript + Environment.NewLine + "GO" + Environment.NewLine;

                if (script.Length > 0)
                    batchScript += script + Environment.NewLine + "GO" + Environment.NewLine;

                if (postScript.Length > 0)
                    batchScriptPost += postScript + Environment.NewLine + "GO" + Environment.NewLine;
            }

            //Procedures
            DirectoryInfo proceduresFolder = new DirectoryInfo(baseFolder + "/procedures");

            if (proceduresFolder.Exists)
            {
                foreach (FileInfo f in proceduresFolder.GetFiles("*.sql"))
                {
                    StreamReader reader = f.OpenText();
                    string fileContent = reader.ReadToEnd();
                    reader.Close();

                    string preScript;
                    string script;
                    string postScript;
                    SplitSqlScriptIntoParts(fileContent, out preScript, out script, out postScript);

                    if (preScript.Length > 0)
                        batchScriptPre += preScript + Environment.NewLine + "GO" + Environment.NewLine;

                    if (script.Length > 0)
                        batchScript += script + Environment.NewLine + "GO" + Environment.NewLine;

                    if (postScript.Length > 0)
                        batchScriptPost += postScript + Environment.NewLine + "GO" + Environment.NewLine;
                }
            }

            //Tables (main scripts are placed first)
            DirectoryInfo tablesFolder = new DirectoryInfo(baseFolder + "/tables");
            if (tablesFolder.Exists)
            {
                foreach (FileInfo f in tablesFolder.GetFiles("*.sql"))
                {
                    StreamReader reader = f.OpenText();
                    string fileContent = reader.ReadToEnd();
                    reader.Close();

                    string preScript;
                    string script;
                    string postScript;
                    SplitSqlScriptIntoParts(fileContent, out preScript, out script, out postScript);

                    if (preScript.Length > 0)
                        batchScriptPre += preScript + Environment.NewLine + "GO" + Environment.NewLine;

                    if (script.Length > 0)
                        batchScript = script + Environment.NewLine + "GO" + Environment.NewLine + batchScript;

                    if (postScript.Length > 0)
                        batchScriptPost += postScript + Environment.NewLine + "GO" + Environment.NewLine;
                }
            }

            // Each stage runs only if the earlier one succeeded. RunBatchScript throws on failure,
            // so in practice an error leaves this method as an exception.
            if (RunBatchScript(con, batchScriptPre, "Pre installation"))
                if (RunBatchScript(con, batchScript, "Main installation"))
                    if (RunBatchScript(con, batchScriptPost, "Post installation"))
                    {
                        retVal = true;
                    }

            return retVal;
        }

        /// <summary>
        /// Splits a script into different parts useful for executing separately.
        /// </summary>
        /// <remarks>
        /// The script is parsed for SQLSCRIPT.. constants giving the positions of the separate batches. These batches are removed from the main script and returned as separate variables, otherwise the main script is unmodified.
        /// </remarks>
        /// <param name="script">The original script</param>
        /// <param name="preScript">Script to be executed before the others</param>
        /// <param name="mainScript">The main script</param>
        /// <param name="postScript">Script to be executed after the others</param>
        static void SplitSqlScriptIntoParts(string script, out string preScript, out string mainScript, out string postScript)
        {
            preScript = "";
            mainScript = "";
            postScript = "";
            //Splits up the file into three parts if it has <PRE> - <POST> values
            script = StringUtil.FindText(script, SQLSCRIPT_PRE_BEGIN, SQLSCRIPT_PRE_END, true, out preScript);
            script = StringUtil.FindText(script, SQLSCRIPT_POST_BEGIN, SQLSCRIPT_POST_END, true, out postScript);
            mainScript = script;

        }

        /// <summary>
        /// Returns data from a query, (only really used to retreive the version of a specified step</summary>
        /// <param name="sql">The query to execute</param>
        /// <param name="con"></param>
        /// <returns></returns>
        public static int GetScalarIntValue(string sql, SqlConnection con)
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            return GetScalarIntValue(cmd);
        }

        /// <summary>
        /// Returns data from a query, (only really used to retreive the version of a specified step</summary>
        /// <param name="cmd">The command to execute</param>
        /// <returns></returns>
        public static int GetScalarIntValue(SqlCommand cmd)
        {
            try
            {
                // Opens and closes the connection itself, so the command's connection must be
                // closed on entry and is always closed on exit.
                cmd.Connection.Open();
                object res = cmd.ExecuteScalar();
                // A null result (no rows) throws NullReferenceException, and non-integer text
                // throws FormatException.
                return int.Parse(res.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Executes a SQL-command against the connection and returns the number of rows affected.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        /// <exception cref="System.Data.SqlClient.SqlException">Throws SqlException on exception.</exception>
        /// <exception cref="System.InvalidOperationException">Throws InvalidOperationException if connection is closed.</exception>
        /// <exception cref="System.Exception">Throws Exception on any other exception.</exception>
        public static int ExecuteNonQuery(SqlCommand cmd)
        {
            try
            {
                // Same ownership as GetScalarIntValue: the connection must arrive closed and is
                // closed again afterwards.
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Executes an SQL query against a database and returns the results as a SqlUtil object (cached since the connection is closed)
        /// </summary>
        /// <param name="query"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static SqlUtil ExecuteQuery(string query, string connectionString)
        {


            IDbConnection cn;
            // A connection string containing the SQLOLEDB provider is routed to OleDb; any other
            // string is treated as a SqlClient string.
            if (connectionString.ToLower().IndexOf("sqloledb") > -1)
            {
                cn = new OleDbConnection(connectionString);
            }
            else
            {
                cn = new SqlConnection(connectionString);
            }

            try
            {
                cn.Open();

                // Cached mode is required because the finally block closes the connection before
                // the caller reads any rows.
                if (cn is OleDbConnection)
                    return new SqlUtil(query, (OleDbConnection)cn, true);
                else
                    return new SqlUtil(query, (SqlConnection)cn, true);
            }
            finally
            {
                cn.Close();
            }
        }

        #endregion
	}
}
