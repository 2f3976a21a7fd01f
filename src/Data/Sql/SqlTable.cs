/*
 * Maps one SQL Server table onto a DataList by reading its column definitions when constructed,
 * loading filtered and ordered rows, and writing changes back as generated T-SQL. The constructor
 * first parses the table name, then reads the metadata, and from it derives the key, identity and
 * writable columns and a default ordering. GetData loads rows and registers the instance as the
 * list's change handler, so SaveChange can later route edits to Save. The save methods build
 * statement text and run it through ExecuteSql, which copies returned identity values back into
 * the saved rows. The Filters list narrows the SELECT and also overrides column values in INSERT,
 * UPDATE and WHERE text.
 */
using Melriria.WPF.Data.List;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.VisualBasic;
using static Microsoft.VisualBasic.CompilerServices.Conversions;
using static Microsoft.VisualBasic.CompilerServices.Operators;

namespace Melriria.WPF.Data.Sql
{
	/// <summary>
	/// Column metadata is held as untyped rows and read by late binding on field names. The
	/// definition query must therefore supply columnName, typeName, length, precision, scale,
	/// isRequired, isReadOnly, primaryKeyOrder, identitySeed and identityIncrement.
	/// </summary>
	public class SqlTable : IHandleChange, IGetData
	{
		/// <summary>
		/// Key columns used to build every WHERE clause; when this set is empty, SaveSql, UpdateSql
		/// and DeleteSql return an empty string instead of SQL.
		/// </summary>
		private HashSet<string> _primaryKeyColumns;

		/// <summary>
		/// Empty when the table has no identity column; each save path compares against empty to
		/// decide whether statements return identity values.
		/// </summary>
		private string _identityColumn;

		/// <summary>
		/// Columns written by INSERT and UPDATE, in this set's enumeration order.
		/// </summary>
		private HashSet<string> _columnsToSave;

		private string _tableName;

		/// <summary>
		/// The unbracketed table and schema parsed by the TableName setter; GetData and
		/// GetColumnData use them.
		/// </summary>
		private string _table;

		private string _schema;

		/// <summary>
		/// The bracketed "[schema].[table]" form placed into generated INSERT, UPDATE, DELETE and
		/// EXISTS text.
		/// </summary>
		private string _fullName;

		/// <summary>
		/// One row per table column, filled once by GetColumnData; the indexer and the get_ methods
		/// read from it by position.
		/// </summary>
		private DataList _columnDef;

		private string _ConnectionString;

		private string _OrderBy;

		private List<DataFilter> _Filters;

		public string TableName
		{
			get
			{
				return _tableName;
			}
			set
			{
				_tableName = value;
				// The raw value is kept in _tableName, while brackets are stripped only for
				// parsing. "Orders" becomes schema dbo and table Orders, giving "[dbo].[Orders]";
				// "[sales].[Orders]" gives "[sales].[Orders]". With two or more dot-separated
				// parts, only the first two are used.
				value = Strings.Replace(Strings.Replace(value, "[", string.Empty, 1, -1, CompareMethod.Binary), "]", string.Empty, 1, -1, CompareMethod.Binary);
				string[] array = Strings.Split(value, ".", -1, CompareMethod.Binary);
				if (array.Length == 1)
				{
					_table = array[0];
					_schema = "dbo";
				}
				else
				{
					_schema = array[0];
					_table = array[1];
				}
				_fullName = $"[{_schema}].[{_table}]";
			}
		}

		public string ConnectionString
		{
			get
			{
				return _ConnectionString;
			}
			set
			{
				_ConnectionString = value;
			}
		}

		public string OrderBy
		{
			get
			{
				return _OrderBy;
			}
			set
			{
				_OrderBy = value;
			}
		}

		/// <summary>
		/// Equals the number of definition rows, so positions 0 to ColumnCount - 1 are valid for
		/// the indexer and the get_ methods.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return _columnDef.Rows.Count;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("ColumnName")]
        public string this[int index]
        {
		    get
		    {
		        // Reads the definition row's columnName field; an index outside the definition
		        // rows fails in the Rows lookup.
		        return Conversions.ToString(NewLateBinding.LateGet(_columnDef.Rows[index], null, "columnName", new object[0], null, null, null));
		    }
        }

		public string get_ColumnType(int index)
        {
            return Conversions.ToString(NewLateBinding.LateGet(_columnDef.Rows[index], null, "typeName", new object[0], null, null, null));
		}

		public Type get_ColumnDotNetType(int index)
        {
            object objectValue = RuntimeHelpers.GetObjectValue(_columnDef.Rows[index]);
		    bool columnIsRequired = get_CollumnIsRequired(index);
		    // Passes both the SQL type name and the required flag to SqlSupport.SqlToDotNet, so
		    // the same type name can map differently for required and optional columns.
		    return SqlSupport.SqlToDotNet(Conversions.ToString(NewLateBinding.LateGet(objectValue, null, "typeName", new object[0], null, null, null)), columnIsRequired);
		}

		public int get_ColumnWidth(int index)
        {
            object objectValue = RuntimeHelpers.GetObjectValue(_columnDef.Rows[index]);
		    int result;
            // The width comes from length when present. Otherwise it is precision plus 2 when a
            // scale is present, or precision plus 1 when it is not. With none of these the width
            // is 5. A row with no length, precision 10 and scale 2 gives 12.
            if (NewLateBinding.LateGet(objectValue, null, "length", new object[0], null, null, null) != null)
            {
                result = ToInteger(NewLateBinding.LateGet(objectValue, null, "length", new object[0], null, null, null));
            }
            else if (NewLateBinding.LateGet(objectValue, null, "precision", new object[0], null, null, null) != null)
            {
                result = ((NewLateBinding.LateGet(objectValue, null, "scale", new object[0], null, null, null) == null) ? ToInteger(AddObject(NewLateBinding.LateGet(objectValue, null, "precision", new object[0], null, null, null), 1)) : ToInteger(AddObject(NewLateBinding.LateGet(objectValue, null, "precision", new object[0], null, null, null), 2)));
            }
            else
            {
                result = 5;
            }
		    return result;
		}

		public int get_Decimals(int index)
        {
            object objectValue = RuntimeHelpers.GetObjectValue(_columnDef.Rows[index]);
		    int result;
            // The scale when present, otherwise 0 decimals.
            if (NewLateBinding.LateGet(objectValue, null, "scale", new object[0], null, null, null) != null)
            {
                result = ToInteger(NewLateBinding.LateGet(objectValue, null, "scale", new object[0], null, null, null));
            }
            else
            {
                result = 0;
            }
		    return result;
		}

		public bool get_CollumnIsRequired(int index)
        {
            return ToBoolean(NewLateBinding.LateGet(_columnDef.Rows[index], null, "isRequired", new object[0], null, null, null));
		}

		public bool get_ColumnIsReadonly(int index)
        {
            return ToBoolean(NewLateBinding.LateGet(_columnDef.Rows[index], null, "isReadOnly", new object[0], null, null, null));
		}

		public bool get_ColumnIsPrimayKey(int index)
        {
            // A column counts as a key column whenever primaryKeyOrder is non-null, whatever its
            // value.
            return NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(_columnDef.Rows[index]), null, "primaryKeyOrder", new object[0], null, null, null) != null;
		}

		public int get_ColumnIdentitySeed(int index)
        {
            object objectValue = RuntimeHelpers.GetObjectValue(_columnDef.Rows[index]);
		    int result;
            // Seed and increment fall back to 0 when the definition has no identity data.
            if (NewLateBinding.LateGet(objectValue, null, "identitySeed", new object[0], null, null, null) != null)
            {
                result = ToInteger(NewLateBinding.LateGet(objectValue, null, "identitySeed", new object[0], null, null, null));
            }
            else
            {
                result = 0;
            }
		    return result;
		}

		public int get_ColumnIdentityIncrement(int index)
        {
            object objectValue = RuntimeHelpers.GetObjectValue(_columnDef.Rows[index]);
		    int result;
            if (NewLateBinding.LateGet(objectValue, null, "identityIncrement", new object[0], null, null, null) != null)
            {
                result = ToInteger(NewLateBinding.LateGet(objectValue, null, "identityIncrement", new object[0], null, null, null));
            }
            else
            {
                result = 0;
            }
		    return result;
		}

		public string PrimaryKeyColumns
		{
			get
			{
				// Reads back as a comma-joined list with no spaces; the setter parses through
				// MakeList, so a blank string clears the set.
				return ToCSV(_primaryKeyColumns);
			}
			set
			{
				_primaryKeyColumns = MakeList(value);
			}
		}

		public string ColumnsToSave
		{
			get
			{
				return ToCSV(_columnsToSave);
			}
			set
			{
				_columnsToSave = MakeList(value);
			}
		}

		public SqlTable(string tableName, string connectionString, string orderBy = "", string pkFields = "", string saveFields = "")
		{
			_primaryKeyColumns = new HashSet<string>();
			_identityColumn = string.Empty;
			_columnsToSave = new HashSet<string>();
			_tableName = string.Empty;
			_table = string.Empty;
			_schema = string.Empty;
			_fullName = string.Empty;
			_columnDef = new DataList();
			Filters = new List<DataFilter>();
			// TableName and ConnectionString must be set before GetColumnData, which queries using
			// _schema, _table and the connection string.
			TableName = tableName;
			ConnectionString = connectionString;
			OrderBy = orderBy;
			// Explicit key and save lists are parsed here; the metadata scan below replaces them
			// only when they come out empty.
			PrimaryKeyColumns = pkFields;
			ColumnsToSave = saveFields;
			GetColumnData();
			List<string> keyColumns = new List<string>();
			List<string> writableColumns = new List<string>();
			checked
			{
				using IEnumerator<Row> enumerator = _columnDef.Rows.Rows.GetEnumerator();
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					// If several rows carry an identity seed, the last one scanned becomes the
					// identity column.
					if (NewLateBinding.LateGet(current, null, "identitySeed", new object[0], null, null, null) != null)
					{
						_identityColumn = Conversions.ToString(NewLateBinding.LateGet(current, null, "columnName", new object[0], null, null, null));
					}
					if (NewLateBinding.LateGet(current, null, "primaryKeyOrder", new object[0], null, null, null) != null)
					{
						keyColumns.Add(Conversions.ToString(NewLateBinding.LateGet(current, null, "columnName", new object[0], null, null, null)));
					}
					// A column counts as writable when its late-bound isReadOnly value compares
					// equal to 0.
					if (ConditionalCompareObjectEqual(NewLateBinding.LateGet(current, null, "isReadOnly", new object[0], null, null, null), 0, false))
					{
						writableColumns.Add(Conversions.ToString(NewLateBinding.LateGet(current, null, "columnName", new object[0], null, null, null)));
					}
				}
				// Metadata keys and writable columns are used only when the caller passed no list;
				// a caller list is kept as given, even if it differs from the metadata.
				if (_primaryKeyColumns.Count == 0)
				{
					foreach (string item in keyColumns)
					{
						_primaryKeyColumns.Add(item);
					}
				}
				if (_columnsToSave.Count == 0)
				{
					foreach (string item in writableColumns)
					{
						_columnsToSave.Add(item);
					}
				}
				// CompareString treats null as empty, so a null or empty orderBy defaults the
				// ordering to the key columns joined by ", ", for example "Id, Code". It stays
				// empty when there are no keys.
				if (CompareString(orderBy, string.Empty, false) == 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					HashSet<string>.Enumerator enumerator2 = _primaryKeyColumns.GetEnumerator();
					try
					{
						while (enumerator2.MoveNext())
						{
							string key = enumerator2.Current;
							if (stringBuilder.Length != 0)
							{
								stringBuilder.Append(", ");
							}
							stringBuilder.Append(key);
						}
					}
					finally
					{
						enumerator2.Dispose();
					}
					OrderBy = stringBuilder.ToString();
				}
			}
		}

		/// <summary>
		/// Shows the intended call order: construct, which reads metadata, then GetData, then Save
		/// on the returned list.
		/// </summary>
		public void TypicalUsage()
		{
			SqlTable sqlTable = new SqlTable("MyTable", "myConnectionString", "LastName ASC, FirstName ASC");
			DataList data = sqlTable.GetData();
			sqlTable.Save(data);
		}

		public DataList GetData()
		{
			checked
			{
				using SqlConnection sqlConnection = new SqlConnection(ConnectionString);
				sqlConnection.Open();
				// Every column is selected; the DataList columns below come from the metadata, not
				// from the reader's schema.
				string text = $"SELECT * FROM [{_schema}].[{_table}]";
				// With filters Status=1 and Kind=2, this builds "... WHERE Status=<SqlValue of 1>
				// AND Kind=<SqlValue of 2>". Column names are not bracketed, and values are
				// formatted by SqlSupport.SqlValue.
				if (Filters.Count > 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					using (List<DataFilter>.Enumerator enumerator = Filters.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							DataFilter current = enumerator.Current;
							if (stringBuilder.Length != 0)
							{
								stringBuilder.Append(" AND ");
							}
							stringBuilder.Append(current.columnName);
							stringBuilder.Append("=");
							stringBuilder.Append(SqlSupport.SqlValue(RuntimeHelpers.GetObjectValue(current.value)));
						}
					}
					text = $"{text} WHERE {stringBuilder.ToString()}";
				}
				if (CompareString(OrderBy, string.Empty, false) != 0)
				{
					text += string.Format(string.Concat(" ORDER BY ", OrderBy));
				}
				using SqlCommand sqlCommand = new SqlCommand(text, sqlConnection);
				using SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				DataList dataList = new DataList();
				// Columns are added in definition order with the metadata's .NET type, width and
				// required flag.
				int loopTo = ColumnCount - 1;
				for (int i = 0; i <= loopTo; i++)
				{
					dataList.Columns.Add(this[i], "", get_ColumnDotNetType(i), get_ColumnWidth(i), get_CollumnIsRequired(i));
				}
				while (sqlDataReader.Read())
				{
					dataList.Rows.NewRow((IDataReader)sqlDataReader, true, false);
				}
				// Registering this instance lets the list call back into SaveChange.
				dataList.Rows.ChangeHandler = this;
				return dataList;
			}
		}

		public void Save(DataList list, bool specificSql = false, bool includeDeletes = true, int batchSize = 100)
		{
			checked
			{
				StringBuilder stringBuilder = new StringBuilder();
				int statements = 0;
				List<Row> batch = new List<Row>();
				// A batch size below 1 is raised to 1. Only batches larger than 1 are wrapped in
				// BEGIN and COMMIT TRANSACTION text.
				if (batchSize < 1)
				{
					batchSize = 1;
				}
				if (batchSize > 1)
				{
					stringBuilder.AppendLine("BEGIN TRANSACTION");
				}
				// Rows go out in three passes, added then changed then deleted. Before each
				// statement the running text is executed once batchSize statements have built up.
				// With batchSize 2 and three added rows, the first two run together, and the third
				// runs in the final flush.
				foreach (Row added in list.Rows.Added())
				{
					if (statements >= batchSize)
					{
						if (batchSize > 1)
						{
							stringBuilder.AppendLine("COMMIT TRANSACTION");
						}
						ExecuteSql(stringBuilder.ToString(), batch);
						batch.Clear();
						stringBuilder.Length = 0;
						if (batchSize > 1)
						{
							stringBuilder.AppendLine("BEGIN TRANSACTION");
						}
						statements = 0;
					}
					// With specificSql, an added row produces an INSERT only when IsNew; otherwise
					// SaveSql emits an upsert.
					if (specificSql)
					{
						if (added.IsNew)
						{
							stringBuilder.AppendLine(InsertSql(added));
						}
					}
					else
					{
						stringBuilder.AppendLine(SaveSql(added));
					}
					// Added rows join the batch only when an identity column exists, since only
					// then do their statements return a value for ExecuteSql to write back.
					if (CompareString(_identityColumn, string.Empty, false) != 0)
					{
						batch.Add(added);
					}
					statements++;
				}
				// Iterating a copy keeps the loop on a fixed set of rows while flushes inside it
				// write values back into rows.
				using (IEnumerator<Row> enumerator = new List<Row>(list.Rows.Changed()).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Row current = enumerator.Current;
						// Rows already sent in the added pass are skipped, so each row produces at
						// most one statement.
						if (!list.Rows.Added().Contains(current))
						{
							if (statements >= batchSize)
							{
								if (batchSize > 1)
								{
									stringBuilder.AppendLine("COMMIT TRANSACTION");
								}
								ExecuteSql(stringBuilder.ToString(), batch);
								batch.Clear();
								stringBuilder.Length = 0;
								if (batchSize > 1)
								{
									stringBuilder.AppendLine("BEGIN TRANSACTION");
								}
								statements = 0;
							}
							if (specificSql)
							{
								if (current.IsNew)
								{
									stringBuilder.AppendLine(InsertSql(current));
								}
								else
								{
									stringBuilder.AppendLine(UpdateSql(current));
								}
							}
							else
							{
								stringBuilder.AppendLine(SaveSql(current));
							}
							// The batch lists rows in the order their statements run, which is the
							// order ExecuteSql pairs them with returned result sets.
							batch.Add(current);
							statements++;
						}
					}
				}
				// Deleted rows never join the batch, because DELETE text returns no result set.
				if (includeDeletes)
				{
					using IEnumerator<Row> enumerator2 = list.Rows.Deleted().GetEnumerator();
					while (enumerator2.MoveNext())
					{
						Row deleted = enumerator2.Current;
						if (statements >= batchSize)
						{
							if (batchSize > 1)
							{
								stringBuilder.AppendLine("COMMIT TRANSACTION");
							}
							ExecuteSql(stringBuilder.ToString(), batch);
							batch.Clear();
							stringBuilder.Length = 0;
							if (batchSize > 1)
							{
								stringBuilder.AppendLine("BEGIN TRANSACTION");
							}
							statements = 0;
						}
						stringBuilder.AppendLine(DeleteSql(deleted));
						statements++;
					}
				}
				if (batchSize > 1)
				{
					stringBuilder.AppendLine("COMMIT TRANSACTION");
				}
				// The final flush always runs, even when no statements were added.
				ExecuteSql(stringBuilder.ToString(), batch);
				batch.Clear();
			}
		}

		public void SaveRow(Row row)
		{
			List<Row> list = new List<Row>();
			// The row is passed for write-back only when an identity column exists; otherwise the
			// SQL runs with ExecuteNonQuery.
			if (CompareString(_identityColumn, string.Empty, false) != 0)
			{
				list.Add(row);
			}
			ExecuteSql(SaveSql(row), list);
		}

		public void InsertRow(Row row)
		{
			List<Row> list = new List<Row>();
			if (CompareString(_identityColumn, string.Empty, false) != 0)
			{
				list.Add(row);
			}
			ExecuteSql(InsertSql(row), list);
		}

		public void UpdateRow(Row row)
		{
			List<Row> list = new List<Row>();
			if (CompareString(_identityColumn, string.Empty, false) != 0)
			{
				list.Add(row);
			}
			ExecuteSql(UpdateSql(row), list);
		}

		public void DeleteRow(Row row)
		{
			// An empty batch makes ExecuteSql run the DELETE without reading results.
			ExecuteSql(DeleteSql(row), new List<Row>());
		}

		public string SaveSql(Row row)
		{
            string result;
            if (_primaryKeyColumns.Count == 0)
            {
                result = string.Empty;
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                // A row that is neither dirty nor new has no update, so it is only inserted when
                // it is missing.
                string update = UpdateSql(row, addSemicolon: false);
                // For key Id and a dirty row with Id 5, this yields "IF EXISTS(SELECT 1 FROM
                // [dbo].[T] WHERE [Id]=...) BEGIN UPDATE ... END ELSE BEGIN INSERT ... END;".
                stringBuilder.Append(update.Length == 0 ? "IF NOT EXISTS(SELECT 1 FROM " : "IF EXISTS(SELECT 1 FROM ");
                stringBuilder.Append(_fullName);
                stringBuilder.Append(WhereSql(row));
                stringBuilder.Append(") ");
                if (update.Length != 0)
                {
                    // The update is built without its trailing semicolon so that ELSE can follow
                    // its END directly.
                    stringBuilder.Append(update);
                    stringBuilder.Append(" ELSE ");
                }
                stringBuilder.Append(InsertSql(row));
                result = stringBuilder.ToString();
            }
		    return result;
		}

		public string InsertSql(Row row, bool addSemicolon = true)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, DataFilter> dictionary = FilterDictionary();
			stringBuilder.Append("BEGIN INSERT INTO ");
			stringBuilder.Append(_fullName);
			stringBuilder.Append(" (");
            checked
			{
			    bool first = true;
			    // Names are written unbracketed, in _columnsToSave order; the VALUES loop below
			    // walks the same set, so names and values line up.
			    foreach (string item in _columnsToSave)
			    {
			        if (!first)
			        {
			            stringBuilder.Append(", ");
			        }
			        else
			        {
			            first = false;
			        }
			        stringBuilder.Append(item);
			    }
			    stringBuilder.Append(") VALUES(");
			    first = true;
			    foreach (string column in _columnsToSave)
			    {
			        if (!first)
			        {
			            stringBuilder.Append(", ");
			        }
			        else
			        {
			            first = false;
			        }
			        object objectValue = RuntimeHelpers.GetObjectValue(row.get_CurrentValue(column));
			        // A filter on a column overrides the row's value, so rows saved under a filter
			        // carry the filter value in that column.
			        if (dictionary.ContainsKey(column))
			        {
			            objectValue = RuntimeHelpers.GetObjectValue(dictionary[column].value);
			        }
			        if (objectValue == null)
			        {
			            stringBuilder.Append("NULL");
			        }
			        else
			        {
			            stringBuilder.Append(SqlSupport.SqlValue(RuntimeHelpers.GetObjectValue(objectValue)));
			        }
			    }
			    stringBuilder.Append(");");
			    // With an identity column, SCOPE_IDENTITY is selected as a one-row result set that
			    // ExecuteSql copies into the row.
			    if (CompareString(_identityColumn, string.Empty, false) != 0)
			    {
			        stringBuilder.Append(" SELECT SCOPE_IDENTITY() id;");
			    }
			    // Wrapping the statements in BEGIN and END lets SaveSql place them inside an IF
			    // ... ELSE.
			    stringBuilder.Append(" END");
			    if (addSemicolon)
			    {
			        stringBuilder.Append(";");
			    }
			    return stringBuilder.ToString();
			}
		}

		public string UpdateSql(Row row, bool addSemicolon = true)
		{
            string result;
            if (_primaryKeyColumns.Count == 0)
            {
                result = string.Empty;
            }
            else if (!row.IsDirty && !row.IsNew)
            {
                result = string.Empty;
            }
            else
            {
                checked
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    Dictionary<string, DataFilter> dictionary = FilterDictionary();
                    stringBuilder.Append("BEGIN UPDATE ");
                    stringBuilder.Append(_fullName);
                    stringBuilder.Append(" SET ");
                    bool first = true;
                    foreach (string item in _columnsToSave)
                    {
                        if (!first)
                        {
                            stringBuilder.Append(", ");
                        }
                        else
                        {
                            first = false;
                        }
                        stringBuilder.Append(item);
                        stringBuilder.Append("=");
                        object objectValue = RuntimeHelpers.GetObjectValue(row.get_CurrentValue(item));
                        // As in InsertSql, a filter value replaces the row's value for its column.
                        if (dictionary.ContainsKey(item))
                        {
                            objectValue = RuntimeHelpers.GetObjectValue(dictionary[item].value);
                        }
                        if (objectValue == null)
                        {
                            stringBuilder.Append("NULL");
                        }
                        else
                        {
                            stringBuilder.Append(SqlSupport.SqlValue(RuntimeHelpers.GetObjectValue(objectValue)));
                        }
                    }
                    stringBuilder.Append(WhereSql(row));
                    stringBuilder.Append(";");
                    // Selecting the row's own identity value gives each update the same one-result
                    // shape as an insert, so ExecuteSql's pairing of rows to result sets stays
                    // aligned.
                    if (CompareString(_identityColumn, string.Empty, false) != 0)
                    {
                        stringBuilder.Append(" SELECT ");
                        stringBuilder.Append(SqlSupport.SqlValue(RuntimeHelpers.GetObjectValue(row.get_CurrentValue(_identityColumn))));
                        stringBuilder.Append(";");
                    }
                    stringBuilder.Append(" END");
                    if (addSemicolon)
                    {
                        stringBuilder.Append(";");
                    }
                    result = stringBuilder.ToString();
                }
            }
		    return result;
		}

		public string DeleteSql(Row row)
		{
            string result;
            // Without key columns no row can be targeted, so no statement is produced.
            if (_primaryKeyColumns.Count == 0)
            {
                result = string.Empty;
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("DELETE FROM ");
                stringBuilder.Append(_fullName);
                stringBuilder.Append(WhereSql(row));
                stringBuilder.Append(";");
                result = stringBuilder.ToString();
            }
		    return result;
		}

		private string WhereSql(Row row)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, DataFilter> dictionary = FilterDictionary();
			// The leading space lets the clause be appended straight after the table name. Callers
			// check for keys first, so the loop always adds at least one condition.
			stringBuilder.Append(" WHERE");
            checked
			{
			    bool first = true;
			    foreach (string primaryKeyColumn in _primaryKeyColumns)
			    {
			        if (!first)
			        {
			            stringBuilder.Append(" AND ");
			        }
			        else
			        {
			            first = false;
			        }
			        stringBuilder.Append(" [");
			        stringBuilder.Append(primaryKeyColumn);
			        stringBuilder.Append("]");
			        // Key values come from the row indexer rather than get_CurrentValue, unless a
			        // filter on that column supplies the value.
			        object objectValue = RuntimeHelpers.GetObjectValue(row[primaryKeyColumn]);
			        if (dictionary.ContainsKey(primaryKeyColumn))
			        {
			            objectValue = RuntimeHelpers.GetObjectValue(dictionary[primaryKeyColumn].value);
			        }
			        // A null key value is written as "IS NULL", because "= NULL" would match
			        // nothing in SQL.
			        if (objectValue == null)
			        {
			            stringBuilder.Append(" IS NULL");
			        }
			        else
			        {
			            stringBuilder.Append("=");
			            stringBuilder.Append(SqlSupport.SqlValue(RuntimeHelpers.GetObjectValue(objectValue)));
			        }
			    }
			    return stringBuilder.ToString();
			}
		}

		private HashSet<string> MakeList(string value)
		{
            HashSet<string> result;
            string[] parts = Strings.Split(value, ",");
			HashSet<string> hashSet = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
			// A null or empty value yields an empty set. Otherwise " Id, id ,Code" becomes {Id,
			// Code}, since names are trimmed and compared case-insensitively under the current
			// culture.
			if (CompareString(value, string.Empty, false) == 0)
			{
				result = hashSet;
			}
			else
			{
                checked
				{
				    foreach (string part in parts)
				    {
				        string name = Strings.Trim(part);
				        if (!hashSet.Contains(name))
				        {
				            hashSet.Add(name);
				        }
				    }
				    result = hashSet;
				}
			}
		    return result;
		}

		private void ExecuteSql(string sql, List<Row> batch)
		{
			checked
			{
				using SqlConnection sqlConnection = new SqlConnection(ConnectionString);
				sqlConnection.Open();
				using SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection);
				// Each call opens its own connection. With rows to update, each result set's first
				// row supplies column 0 as the identity for the next row in the batch.
				if (batch.Count > 0)
				{
					int index = 0;
					using SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
					while (sqlDataReader.Read())
					{
						batch[index].set_CurrentValue(_identityColumn, RuntimeHelpers.GetObjectValue(sqlDataReader[0]));
						index++;
						// Moving to the next result set after one row advances to the next
						// statement's SELECT. The loop stops at the first empty result set or when
						// none remain.
						if (!sqlDataReader.NextResult())
						{
							break;
						}
					}
				}
				else
				{
					// With no rows awaiting identities, the text runs without reading any results.
					sqlCommand.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Joins names with a bare comma, for example {Id, Code} gives "Id,Code"; an empty set
		/// gives an empty string.
		/// </summary>
		private string ToCSV(HashSet<string> s)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string item in s)
			{
				if (stringBuilder.Length != 0)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append(item);
			}
			return stringBuilder.ToString();
		}

		private void GetColumnData()
		{
			using SqlConnection sqlConnection = new SqlConnection(ConnectionString);
			sqlConnection.Open();
			// The resource query takes the schema as placeholder 0 and the table as placeholder 1.
			string cmdText = string.Format(My.Resources.Resources.tableColumnSql, _schema, _table);
			using SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection);
			using SqlDataReader reader = sqlCommand.ExecuteReader();
			_columnDef.Rows.Fill(reader);
		}

		private Dictionary<string, DataFilter> FilterDictionary()
		{
			Dictionary<string, DataFilter> dictionary = new Dictionary<string, DataFilter>();
			using (List<DataFilter>.Enumerator enumerator = Filters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DataFilter current = enumerator.Current;
					// Dictionary.Add throws on a repeated column name, so two filters on the same
					// column make every save and WHERE build fail. Lookup is case-sensitive.
					dictionary.Add(current.columnName, current);
				}
			}
			return dictionary;
		}

		public void SaveChange(DataList list)
		{
			// Change callbacks use the upsert path, include deletes and use the default batch size
			// of 100.
			Save(list, false);
		}

		/// <summary>
		/// The constructor sets this to an empty list. Entries narrow GetData and override values
		/// in generated INSERT, UPDATE and WHERE text.
		/// </summary>
		public List<DataFilter> Filters
		{
			get
			{
				return _Filters;
			}
			set
			{
				_Filters = value;
			}
		}
	}
}
