/*
 * Keeps a project's measurement readings and its object tree in one SQLite file. The data methods
 * each read the project file name from ParameterBus, store it in DBFileName and open a new
 * connection for the call. The object methods and moveData use whichever file name was last set,
 * whether by those methods, by createProjectDB or through the property. One lock object serialises
 * every method. Times are stored as whole Unix seconds, and a unique index allows one row per
 * source per second. Most SQLite command errors are caught and dropped; addData is the only public
 * method whose result reports them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using telrara.Executors;

using System.IO;
using System.Data.SQLite;

namespace telrara.Data
{
	public class CSQLiteDataStorage : IDataStorage
	{
		// -----------------------------------------------------------------------
		/// <summary>
		/// файл данных
		/// </summary>
		/// -----------------------------------------------------------------------
		public string DBFileName { get { return _dbFileName; } set { _dbFileName = value; } }

		/// <summary>
		/// Read only by getConnectionString. Data methods refresh it from ParameterBus;
		/// createProjectDB and the DBFileName setter set it directly.
		/// </summary>
		private string _dbFileName = string.Empty;

		/// <summary>
		/// The same lock guards every method. Monitor locks are reentrant, so helpers such as
		/// writeDataRecord and loadProperties can take it again on the thread that already holds it
		/// without blocking.
		/// </summary>
		private object _lockObject = new object();

		// -----------------------------------------------------------------------
		/// <summary>
		/// записать данные в файл
		/// </summary>
		/// <param name="records">данные</param>
		/// <returns>true - данные записаны успешно</returns>
		/// -----------------------------------------------------------------------
		public bool addData(string sectionId, List<IDataRecord> records, bool isCheckUnique = false)
		{
			// Returns false before touching any file, so false can also mean there was nothing to
			// write.
			if (records == null || records.Count == 0) return false;

			// A record that could not be inserted or committed makes the call return false, so the
			// caller keeps the records.
			bool isWritten = true;
			lock (_lockObject)
			{
				string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
				// A blank or missing project file returns false with nothing written. The name is
				// saved so getConnectionString opens this file.
				if (string.IsNullOrWhiteSpace(fileName) || !System.IO.File.Exists(fileName)) return false;
				DBFileName = fileName;

				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();

					List<IDataRecord> parsedRecords = records;

					beginTransaction(conn);
					for (int i = 0; i < parsedRecords.Count; i++)
					{
						// A failed insert does not stop the loop: later records are still written
						// and committed, and only the final result shows the failure.
						if (!writeDataRecord(conn, parsedRecords[i], false)) isWritten = false;

						// Integer truncation applies, so record 3 of 7 gives (int)(3/7*100) = 42.
						int progress = (int)((float)(i + 1) / (float)parsedRecords.Count * 100.0f);

						string message = "Сохранение данных: " + progress.ToString() + "% (" + (i + 1).ToString() + "/" + parsedRecords.Count.ToString() + ")";

						// One status message is sent per record, not per batch.
						MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);

						// если записали > 1000 записей, то коммитим транзакцию
						if (i % 1000 == 0 && i > 0 && i != parsedRecords.Count - 1)
						{
							// The first commit happens at i = 1000 and covers 1001 records. With
							// 2500 records, commits happen at i = 1000 and i = 2000, and the last
							// 499 are committed after the loop. With exactly 1001 records, i =
							// 1000 is the last index, so no intermediate commit happens and the
							// final commit covers all of them.
							if (!endTransaction(conn)) isWritten = false;
							beginTransaction(conn);
						}
					}

					// Commits whatever the last batch holds. A failed COMMIT turns the result
					// false.
					if (!endTransaction(conn)) isWritten = false;

					conn.Close();
				}
			}

			return isWritten;
		}

		// -----------------------------------------------------------------------
		private void beginTransaction(SQLiteConnection conn)
		{
			// открываем транзакцию на запись
			SQLiteCommand cmd = conn.CreateCommand();

			string queryText = "BEGIN TRANSACTION;";

			cmd.CommandText = queryText;

			try
			{
				// A failed BEGIN is swallowed and not reported; only COMMIT failures reach
				// addData.
				cmd.ExecuteNonQuery();
			}
			catch (SQLiteException)
			{
			}
		}

		// -----------------------------------------------------------------------
		private bool endTransaction(SQLiteConnection conn)
		{
			// закрываем транзакцию на запись
			SQLiteCommand cmd = conn.CreateCommand();

			string queryText = "COMMIT;";

			cmd.CommandText = queryText;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (SQLiteException)
			{
				// COMMIT failures are reported so addData can return false.
				return false;
			}
			return true;
		}

		// -----------------------------------------------------------------------
		private bool checkIsRecordExists(SQLiteConnection conn, IDataRecord record)
		{
			bool isExist = false;
			SQLiteCommand cmd = conn.CreateCommand();

			// The time goes into the text as a long from ToUnixTimeUtc, so no culture formatting
			// applies. The source id is bound as a parameter. EXISTS yields 0 or 1.
			string queryText = "SELECT EXISTS(SELECT (source_id) FROM data WHERE source_id=@sourceId AND measure_time=" + ToUnixTimeUtc(record.MeasureTime) + " LIMIT 1);";

			cmd.CommandText = queryText;
			cmd.Parameters.AddWithValue("@sourceId", record.SourceID ?? string.Empty);

			try
			{
				// SQLite integers come back as Int64, so this cast matches the EXISTS result.
				Int64 exists = (Int64)cmd.ExecuteScalar();
				isExist = exists != 0;
			}
			catch (SQLiteException)
			{
			}

			// If the query fails, the record is reported as not existing, so the caller goes on to
			// insert it.
			return isExist;
		}

		// -----------------------------------------------------------------------
		private bool writeDataRecord(SQLiteConnection conn, IDataRecord record, bool isCheckUnique)
		{
			lock (_lockObject)
			{
				// When checking is on, an existing row counts as a successful write and nothing is
				// inserted.
				if (isCheckUnique && checkIsRecordExists(conn, record)) return true;

				// In a culture with a decimal comma, 1.5 prints as "1,5" and is sent as "1.5". The
				// REAL column affinity then stores it as the number 1.5 rather than as text.
				string strValue = record.Value.ToString().Replace(',', '.');

				SQLiteCommand cmd = conn.CreateCommand();

				// Because data_idx is unique on (source_id, measure_time), OR REPLACE overwrites
				// an earlier row. Readings at 12:00:00.2 and 12:00:00.8 from one source both
				// truncate to the same second, so the second reading replaces the first.
				string queryText = "INSERT OR REPLACE INTO data(source_id, parameter_name, measure_time, measure_value) VALUES (@sourceId, @parameterName, @measureTime, @measureValue);";

				cmd.CommandText = queryText;
				cmd.Parameters.AddWithValue("@sourceId", record.SourceID ?? string.Empty);
				cmd.Parameters.AddWithValue("@parameterName", record.ParameterName ?? string.Empty);
				cmd.Parameters.AddWithValue("@measureTime", ToUnixTimeUtc(record.MeasureTime));
				cmd.Parameters.AddWithValue("@measureValue", strValue);

				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SQLiteException)
				{
					return false;
				}
				return true;
			}
		}

		// -----------------------------------------------------------------------
		public static Int64 ToUnixTimeUtc(DateTime dateTime)
		{
			// Fractions are truncated toward zero. 1970-01-02 00:00:00.7 gives 86400, and earlier
			// dates give negative values. The subtraction ignores DateTime.Kind, so the clock
			// value is taken as it stands.
			return (Int64)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
		}

		// -----------------------------------------------------------------------
		public static DateTime FromFileTimeUtc(long fileTimeUtc)
		{
			// Converts a Windows file time (100-nanosecond ticks since 1601-01-01 UTC) to a UTC
			// DateTime.
			return DateTime.FromFileTimeUtc(fileTimeUtc);
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// получить список значений из протокола
		/// </summary>
		/// <param name="records">выходной список записей</param>
		/// <param name="filter">параметры поиска</param>
		/// -----------------------------------------------------------------------
		public void getData(List<IDataRecord> records, IFindFilter filter)
		{
			if (records == null) return;
			if (filter == null) return;
			// Any of these null leaves records unchanged.
			if (filter.SourceID == null) return;

			lock (_lockObject)
			{
				string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
				// A missing project file also leaves records unchanged.
				if (string.IsNullOrWhiteSpace(fileName) || !System.IO.File.Exists(fileName)) return;
				DBFileName = fileName;

				StringBuilder sourceIdsSb = new StringBuilder();
				// For three ids this builds "@sourceId0,@sourceId1,@sourceId2". Each placeholder
				// is bound at the parameter loop below, so id text never becomes part of the SQL.
				for (int i = 0; i < filter.SourceID.Count; i++)
				{
					if (i == 0) sourceIdsSb.Append("@sourceId" + i);
					else sourceIdsSb.Append(",@sourceId" + i);
				}

				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();
					long startDate = ToUnixTimeUtc(filter.StartDate);
					long endDate = ToUnixTimeUtc(filter.EndDate);

					SQLiteCommand cmd = conn.CreateCommand();

					// datetime(..., 'unixepoch') turns the stored seconds back into UTC text
					// "yyyy-MM-dd HH:mm:ss", which is exactly the format parsed below.
					string queryText = "SELECT source_id, parameter_name, datetime(measure_time, 'unixepoch') AS measure_time, measure_value FROM data WHERE (source_id IN (" + sourceIdsSb.ToString() + ")) ";

					// DateTime.MinValue and DateTime.MaxValue mean an open bound. When set, both
					// bounds are inclusive, so a reading at exactly EndDate's second is returned.
					if (filter.StartDate > DateTime.MinValue) queryText += "AND measure_time >= " + startDate + " ";
					if (filter.EndDate < DateTime.MaxValue) queryText += "AND measure_time <= " + endDate + "; ";

					cmd.CommandText = queryText;
					for (int i = 0; i < filter.SourceID.Count; i++) cmd.Parameters.AddWithValue("@sourceId" + i, filter.SourceID[i] ?? string.Empty);

					try
					{
						// There is no ORDER BY, so rows come in whatever order SQLite returns
						// them. If reading fails part-way, the records already added stay in the
						// list.
						SQLiteDataReader reader = cmd.ExecuteReader();

						while (reader.Read())
						{
							IDataRecord record = new CDataRecord();
							record.SourceID = reader["source_id"].ToString();
							DateTime dt;
							// If parsing fails, dt stays default(DateTime), which is
							// DateTime.MinValue. The result has Kind Unspecified even though the
							// text is UTC.
							DateTime.TryParseExact(reader["measure_time"].ToString(), "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out dt);
							record.MeasureTime = dt;
							record.ParameterName = reader["parameter_name"].ToString();
							double val = 0;
							// The REAL value is formatted and parsed in the current culture, so
							// the round trip matches. Text that fails to parse yields 0.
							double.TryParse(reader["measure_value"].ToString(), out val);
							record.Value = val;

							// Appends to the caller's list; existing entries are kept.
							records.Add(record);
						}

						reader.Close();
					}
					catch (SQLiteException) { }

					conn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// получить последние значения из протокола
		/// </summary>
		/// <param name="records">выходной список записей</param>
		/// <param name="filter">параметры поиска</param>
		/// -----------------------------------------------------------------------
		public void getLastData(List<IDataRecord> records, IFindFilter filter)
		{
			if (records == null) return;
			if (filter == null) return;
			if (filter.SourceID == null) return;

			lock (_lockObject)
			{
				string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
				if (string.IsNullOrWhiteSpace(fileName) || !System.IO.File.Exists(fileName)) return;
				DBFileName = fileName;

				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();
					long startDate = ToUnixTimeUtc(filter.StartDate);
					long endDate = ToUnixTimeUtc(filter.EndDate);

					// Runs one query per id. Each source adds at most one record, in
					// filter.SourceID order. A source with no rows adds nothing, and a repeated id
					// adds its record twice.
					foreach (string sourceId in filter.SourceID)
					{
						SQLiteCommand cmd = conn.CreateCommand();

						string queryText = "SELECT source_id, parameter_name, datetime(measure_time, 'unixepoch') AS measure_time, measure_value FROM data WHERE source_id = @sourceId ";
						if (filter.StartDate > DateTime.MinValue) queryText += "AND measure_time >= " + startDate + " ";
						if (filter.EndDate < DateTime.MaxValue) queryText += "AND measure_time <= " + endDate + " ";

						// Descending time with LIMIT 1 picks the newest reading within the bounds.
						queryText += " ORDER BY measure_time DESC LIMIT 1;";

						cmd.CommandText = queryText;
						cmd.Parameters.AddWithValue("@sourceId", sourceId ?? string.Empty);

						try
						{
							SQLiteDataReader reader = cmd.ExecuteReader();

							while (reader.Read())
							{
								IDataRecord record = new CDataRecord();
								record.SourceID = reader["source_id"].ToString();
								DateTime dt;
								DateTime.TryParseExact(reader["measure_time"].ToString(), "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out dt);
								record.MeasureTime = dt;
								record.ParameterName = reader["parameter_name"].ToString();
								double val = 0;
								double.TryParse(reader["measure_value"].ToString(), out val);
								record.Value = val;
								records.Add(record);
							}

							reader.Close();
						}
						catch (SQLiteException) { }
					}

					conn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// переместить данные из файла
		/// </summary>
		/// <param name="sourceFileName">имя файла-источника</param>
		/// -----------------------------------------------------------------------
		public void moveData(string sourceFileName)
		{
			if (string.IsNullOrWhiteSpace(sourceFileName)) return;
			if (!File.Exists(sourceFileName)) return;

			lock (_lockObject)
			{
				// The source file is opened directly by name, independent of the project
				// parameter.
				using (SQLiteConnection sourceconn = new SQLiteConnection("Data Source=" + sourceFileName + "; Version=3;"))
				{
					sourceconn.Open();

					// The target is the file last stored in _dbFileName; ParameterBus is not read
					// here.
					using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
					{
						conn.Open();

						SQLiteCommand cmd = sourceconn.CreateCommand();

						// Raw columns are read, so measure_time arrives as integer seconds rather
						// than formatted text.
						string queryText = "SELECT source_id, parameter_name, measure_time, measure_value FROM data";

						cmd.CommandText = queryText;

						try
						{
							SQLiteDataReader reader = cmd.ExecuteReader();

							while (reader.Read())
							{
								string source_id = reader["source_id"].ToString();
								// The seconds travel as digit text, which the target's INTEGER
								// column affinity stores as an integer again.
								string measure_time = reader["measure_time"].ToString();
								string parameterName = reader["parameter_name"].ToString();
								// The stored value is copied as it is: its text in the current culture
								// could hold a decimal comma, which SQLite would keep as text.
								object measureValue = reader["measure_value"];

								SQLiteCommand cmd2 = conn.CreateCommand();
								// This is a plain INSERT without a transaction, so each row is
								// committed on its own. A row whose source and second already
								// exist in the target violates data_idx. The exception is caught
								// and the row skipped, so the target keeps its own value.
								queryText = "INSERT INTO data(source_id, parameter_name, measure_time, measure_value) VALUES (@sourceId, @parameterName, @measureTime, @measureValue);";

								cmd2.CommandText = queryText;
								cmd2.Parameters.AddWithValue("@sourceId", source_id);
								cmd2.Parameters.AddWithValue("@parameterName", parameterName);
								cmd2.Parameters.AddWithValue("@measureTime", measure_time);
								cmd2.Parameters.AddWithValue("@measureValue", measureValue);

								try
								{
									cmd2.ExecuteNonQuery();
								}
								catch (SQLiteException) { }
							}

							reader.Close();
						}
						catch (SQLiteException) { }

						conn.Close();
					}

					sourceconn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// удалить на некорректные значения
		/// </summary>
		/// <param name="filter">параметры поиска</param>
		/// -----------------------------------------------------------------------
		public void removePeaks(IFindFilter filter)
		{
			if (filter == null) return;
			if (filter.SourceID == null) return;

			// Ids are collected during the read and deleted only after the reader is closed.
			List<long> idsToRemove = new List<long>();

				lock (_lockObject)
				{
					string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
					if (string.IsNullOrWhiteSpace(fileName) || !System.IO.File.Exists(fileName)) return;
					DBFileName = fileName;

					StringBuilder sourceIdsSb = new StringBuilder();
					for (int i = 0; i < filter.SourceID.Count; i++)
					{
						if (i == 0) sourceIdsSb.Append("@sourceId" + i);
						else sourceIdsSb.Append(",@sourceId" + i);
					}

					using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
					{
						conn.Open();
						long startDate = ToUnixTimeUtc(filter.StartDate);
						long endDate = ToUnixTimeUtc(filter.EndDate);

						SQLiteCommand cmd = conn.CreateCommand();

						// The raw measure_time (seconds) is selected so it can be parsed as a long
						// below; the row id identifies what to delete.
						string queryText = "SELECT id, source_id, parameter_name, measure_time, measure_value FROM data WHERE (source_id IN (" + sourceIdsSb.ToString() + ")) ";
						if (filter.StartDate > DateTime.MinValue) queryText += "AND measure_time >= " + startDate + " ";
						if (filter.EndDate < DateTime.MaxValue) queryText += "AND measure_time <= " + endDate;

						// Ordering by source and time is required, because each reading is compared
						// only with the one of its source kept before it.
						queryText += " ORDER BY source_id, measure_time;";

						cmd.CommandText = queryText;
						for (int i = 0; i < filter.SourceID.Count; i++) cmd.Parameters.AddWithValue("@sourceId" + i, filter.SourceID[i] ?? string.Empty);

						// NaN means no reading of the current source has been kept yet.
						double prevValue = double.NaN;
						// This is not reset per source. It is only read once prevValue is set, and
						// the same row that sets prevValue also sets prevTime.
						long prevTime = 0;
						string prevSourceId = null;

						try
						{
							SQLiteDataReader reader = cmd.ExecuteReader();

							// Each source's readings form their own sequence: a new source starts
							// with no reading kept.
							while (reader.Read())
							{
								string sourceId = reader["source_id"].ToString();
								if (sourceId != prevSourceId) prevValue = double.NaN;
								prevSourceId = sourceId;

								long mt;
								// A value that fails to parse becomes 0.
								long.TryParse(reader["measure_time"].ToString(), out mt);

								double measureValue = 0;
								double.TryParse(reader["measure_value"].ToString(), out measureValue);

								// MaxPeakWidth is compared with a difference in seconds. Example:
								// with height 20 and width 5, readings 10, 50, 11 at t = 0, 1, 2
								// give |50-10| = 40 > 20 and a gap of 1 < 5, so 50 is removed.
								// Then |11-10| = 1, so 11 is kept.
								if (!double.IsNaN(prevValue) && Math.Abs(measureValue - prevValue) > filter.MaxPeakHeight && (mt - prevTime) < filter.MaxPeakWidth)
								{
									// A spike does not replace the kept reading, so a run of
									// spikes is each compared with the last good value.
									idsToRemove.Add(Convert.ToInt64(reader["id"]));
								}
								else
								{
									// A big jump is also kept when the gap is at least
									// MaxPeakWidth. That reading becomes the new reference level,
									// so a lasting step change is not removed.
									prevValue = measureValue;
									prevTime = mt;
								}
							}

							reader.Close();
						}
						catch (SQLiteException) { }

						if (idsToRemove.Count > 0)
						{
							// For example "12,15". The ids are longs, so the text holds only
							// digits and commas.
							string toRemove = string.Join(",", idsToRemove);

							cmd = conn.CreateCommand();

							// Removes the spike rows themselves, so another source's row at the same
							// second stays.
							queryText = "DELETE FROM data WHERE (source_id IN (" + sourceIdsSb.ToString() + ")) AND id IN (" + toRemove + ")";
							queryText += "; ";
							cmd.CommandText = queryText;
							for (int i = 0; i < filter.SourceID.Count; i++) cmd.Parameters.AddWithValue("@sourceId" + i, filter.SourceID[i] ?? string.Empty);

							try
							{
								cmd.ExecuteNonQuery();
							}
							catch (SQLiteException) { }
						}

						conn.Close();
					}
				}
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// удалить данные
		/// </summary>
		/// <param name="filter">параметры удаления</param>
		/// -----------------------------------------------------------------------
		public void removeData(IFindFilter filter)
		{
			if (filter == null) return;
			if (filter.SourceID == null) return;

			string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
			// The file is checked before taking the lock, unlike the other data methods.
			if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName)) return;

			lock (_lockObject)
			{
				DBFileName = fileName;

				StringBuilder sourceIdsSb = new StringBuilder();
				for (int i = 0; i < filter.SourceID.Count; i++)
				{
					if (i == 0) sourceIdsSb.Append("@sourceId" + i);
					else sourceIdsSb.Append(",@sourceId" + i);
				}

				// Here the bounds are always applied. DateTime.MinValue gives -62135596800 and
				// DateTime.MaxValue gives 253402300799, which together span every stored time.
				long startDate = ToUnixTimeUtc(filter.StartDate);
				long endDate = ToUnixTimeUtc(filter.EndDate);

				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();

					SQLiteCommand cmd = conn.CreateCommand();

					// If neither value mode below is set, every row of these sources inside the
					// time range is deleted.
					string queryText = "DELETE FROM data WHERE (source_id IN (" + sourceIdsSb.ToString() + ")) AND measure_time >= " + startDate + " AND measure_time <= " + endDate;

					// режим фильтра "меньше минимального и больше максимального значений"
					if (!double.IsNaN(filter.MinCorrectValue) && !double.IsNaN(filter.MaxCorrectValue))
					{
						// This mode deletes values outside the correct range. Min 0 and Max 100
						// add "AND (measure_value<0 OR measure_value>100)". The parentheses keep
						// the OR from binding with the earlier ANDs. InvariantCulture keeps a '.'
						// decimal point in the SQL.
						queryText += " AND (measure_value<" + filter.MinCorrectValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
						queryText += " OR measure_value>" + filter.MaxCorrectValue.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
					}

					// режим пределов
					if (!double.IsNaN(filter.MinRangeBorder) && !double.IsNaN(filter.MaxRangeBorder))
					{
						// This mode deletes values strictly between the borders. If both modes are
						// set, their conditions are ANDed, so a row must meet both to be deleted.
						queryText += " AND measure_value<" + filter.MaxRangeBorder.ToString(System.Globalization.CultureInfo.InvariantCulture);
						queryText += " AND measure_value>" + filter.MinRangeBorder.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}

					queryText += "; ";

					cmd.CommandText = queryText;
					for (int i = 0; i < filter.SourceID.Count; i++) cmd.Parameters.AddWithValue("@sourceId" + i, filter.SourceID[i] ?? string.Empty);

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException) { }
					conn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// загружает базу данных проекта в глобальный список объектов
		/// </summary>
		/// -----------------------------------------------------------------------
		public void loadObjects()
		{
			lock (_lockObject)
			{
				List<IObject> objectsTemp = new List<IObject>();

				// Uses the file last stored in _dbFileName; ParameterBus is not read here.
				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();

					SQLiteCommand cmd = conn.CreateCommand();

					string queryText = "SELECT object_name, object_type, object_id, parent_id FROM objects;";

					cmd.CommandText = queryText;

					try
					{
						SQLiteDataReader reader = cmd.ExecuteReader();

						while (reader.Read())
						{
							// считываем параметры объекта
							string objectType = reader["object_type"] as string;
							// Using `as string` yields null for NULL or non-text column values.
							string objectId = reader["object_id"] as string;
							string parentId = reader["parent_id"] as string;
							string objectName = reader["object_name"] as string;

							// создаем объект
							IObject obj = createObjectByClassName(objectType);
							// A type name for which no object comes back drops the row. Property
							// rows for its id are then ignored.
							if (obj != null)
							{
								// The flag is false only while name, id and parent are set, then
								// turned back on.
								obj.IsChangeNotificationEnabled = false;
								obj.setName(objectName);
								obj.setId(objectId);
								obj.setParentId(parentId);
								obj.IsChangeNotificationEnabled = true;

								objectsTemp.Add(obj);
							}
						}

						reader.Close();
					}
					catch (SQLiteException) { }

					// Properties load after every object exists, so a property row can match an
					// object regardless of row order.
					loadProperties(conn, objectsTemp);

					conn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		private void loadProperties(SQLiteConnection conn, List<IObject> objects)
		{
			if (conn == null) return;
			if (objects == null) return;

			lock (_lockObject)
			{
				SQLiteCommand cmd = conn.CreateCommand();

				string queryText = "SELECT object_id, property_name, property_type, property_value FROM object_properties;";

				cmd.CommandText = queryText;

				try
				{
					// Caches the last matched object. Consecutive rows with the same object_id
					// skip the linear search over the list.
					IObject obj = null;

					SQLiteDataReader reader = cmd.ExecuteReader();

					while (reader.Read())
					{
						// считываем параметры объекта
						string object_id = reader["object_id"] as string;
						string property_name = reader["property_name"] as string;
						string property_value = reader["property_value"] as string;

						// добываем объект по идентификатору
						if (obj == null || obj.getId() != object_id) obj = objects.FirstOrDefault(x => x.getId() == object_id);

						// Rows whose object_id matches no loaded object are skipped.
						if (obj != null)
						{
							obj.IsChangeNotificationEnabled = false;
							// The value arrives as the string written by writeProperty, or null if
							// the column is not text.
							obj.setPropertyValue(property_name, property_value);
							obj.IsChangeNotificationEnabled = true;
						}
					}

					reader.Close();
				}
				catch (SQLiteException) { }
			}
		}

		// -----------------------------------------------------------------------
		/// <summary>
		/// сохраняет глобальный список объектов в базу данных проекта
		/// </summary>
		/// -----------------------------------------------------------------------
		public void saveObjects(List<IObject> objects)
		{
			if (objects == null) return;

			lock (_lockObject)
			{
				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();

					SQLiteCommand cmd = conn.CreateCommand();

					// очищаем таблицы
					string queryText = "DELETE FROM objects; DELETE FROM object_properties;";

					cmd.CommandText = queryText;

					try
					{
						// If the delete fails, the inserts still run.
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException) { }

					// пишем объект
					for (int i = 0; i < objects.Count; i++)
					{
						// Rows are inserted in list order, so their autoincrement ids follow that
						// order.
						writeObject(conn, objects[i]);
					}
					conn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		private void writeObject(SQLiteConnection conn, IObject obj)
		{
			if (obj == null) return;

			SQLiteCommand cmd = conn.CreateCommand();

			// пишем объект
			string queryText = "INSERT INTO objects(object_name, object_type, object_id, parent_id) VALUES (@objectName, @objectType, @objectId, @parentId);";

			cmd.CommandText = queryText;
			cmd.Parameters.AddWithValue("@objectName", obj.getName() ?? string.Empty);
			// The runtime class name is stored. loadObjects later passes it as ClassName to
			// createObjectByClassName to rebuild the object.
			cmd.Parameters.AddWithValue("@objectType", obj.GetType().Name);
			cmd.Parameters.AddWithValue("@objectId", obj.getId() ?? string.Empty);
			// A null parent is stored as an empty string and comes back as "" rather than null.
			cmd.Parameters.AddWithValue("@parentId", obj.getParentId() ?? string.Empty);

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (SQLiteException) { }

			// Each object's properties are written right after its own row.
			foreach (IProperty property in obj.getProperties())
			{
				writeProperty(conn, obj, property);
			}
		}

		// -----------------------------------------------------------------------
		private void writeProperty(SQLiteConnection conn, IObject obj, IProperty property)
		{
			if (obj == null) return;
			if (property == null) return;

			SQLiteCommand cmd = conn.CreateCommand();

			// пишем свойство объекта
			string queryText = "INSERT INTO object_properties(object_id, property_name, property_type, property_value) VALUES (@objectId, @propertyName, @propertyType, @propertyValue);";

			cmd.CommandText = queryText;
			cmd.Parameters.AddWithValue("@objectId", obj.getId() ?? string.Empty);
			cmd.Parameters.AddWithValue("@propertyName", property.Name ?? string.Empty);
			// The property's runtime type name is stored; loadProperties does not read it.
			cmd.Parameters.AddWithValue("@propertyType", property.GetType().Name);
			// The property's ToString text is the stored value and is handed back to
			// setPropertyValue on load.
			cmd.Parameters.AddWithValue("@propertyValue", property.ToString() ?? string.Empty);

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (SQLiteException) { }
		}

		// -----------------------------------------------------------------------
		public void createProjectDB(string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName)) return;
			// An existing file is left untouched, and _dbFileName is not changed.
			if (File.Exists(fileName)) return;

			lock (_lockObject)
			{
				// A file that cannot be created is reported to the caller, so no tables are
				// dropped and created in the previously set file.
				SQLiteConnection.CreateFile(fileName);
				// Set directly so the connection below, and later calls that do not read
				// ParameterBus, use the new file.
				_dbFileName = fileName;

				using (SQLiteConnection conn = new SQLiteConnection(getConnectionString()))
				{
					conn.Open();

					// создаем таблицу объектов
					SQLiteCommand cmd = conn.CreateCommand();

					// On a freshly created file the DROP has nothing to remove.
					string queryText = "DROP TABLE IF EXISTS objects;CREATE TABLE objects(id INTEGER PRIMARY KEY AUTOINCREMENT, object_name TEXT, object_type TEXT, object_id TEXT, parent_id TEXT);";

					cmd.CommandText = queryText;

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException) { }

					// создаем таблицу свойств объектов
					cmd = conn.CreateCommand();

					queryText = "DROP TABLE IF EXISTS object_properties;CREATE TABLE object_properties(id INTEGER PRIMARY KEY AUTOINCREMENT, object_id TEXT, property_name TEXT, property_type TEXT, property_value TEXT);";

					cmd.CommandText = queryText;

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException) { }

					// создаем таблицу данных
					cmd = conn.CreateCommand();

					// measure_time holds Unix seconds as INTEGER and measure_value holds REAL,
					// matching ToUnixTimeUtc and the text conversion in writeDataRecord.
					queryText = "DROP TABLE IF EXISTS data;CREATE TABLE data(id INTEGER PRIMARY KEY AUTOINCREMENT, source_id TEXT, parameter_name TEXT, measure_time INTEGER, measure_value REAL);";

					cmd.CommandText = queryText;

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException) { }

					cmd = conn.CreateCommand();

					// This unique index makes INSERT OR REPLACE in writeDataRecord overwrite
					// duplicates, and makes the plain INSERT in moveData fail on them.
					queryText = "CREATE UNIQUE INDEX data_idx ON data(source_id, measure_time);";

					cmd.CommandText = queryText;

					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SQLiteException) { }

					conn.Close();
				}
			}
		}

		// -----------------------------------------------------------------------
		private string getConnectionString()
		{
			// Every connection except moveData's source file is built from _dbFileName.
			return "Data Source=" + _dbFileName + "; Version=3;";
		}

		// -----------------------------------------------------------------------
		private IObject createObjectByClassName(string className)
		{
			CQuery query = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT);
			query.setParameter("ClassName", className);
			MessageBus.sendQuery(query);
			// After sendQuery returns, the created object is read from the same query's "Object"
			// parameter. If none was set, null is returned.
			return query.getParameter<IObject>("Object", null);
		}
	}
}
