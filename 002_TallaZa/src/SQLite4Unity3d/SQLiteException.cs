/*
 * Carries an SQLite result code, optionally with the SQL text and its bound parameters, alongside
 * the message. The constructors are protected, so instances come from the static New overloads,
 * which put the SQL and a colon in front of the message whenever an SQL argument is passed.
 */
using System;

namespace SQLite4Unity3d
{
	public class SQLiteException : Exception
	{
		public SQLite3.Result Result { get; private set; }

        public string Sql { get; private set; }

        public object[] Parameters { get; private set; }

        protected SQLiteException (SQLite3.Result r,string message) : base(message)
		{
			Result = r;
		}

        protected SQLiteException(SQLite3.Result r, string sql, string message) : base(message)
        {
            Result = r;
            Sql = sql;
        }

        protected SQLiteException(SQLite3.Result r, string sql, object[] parameters, string message) : base(message)
        {
            Result = r;
            Sql = sql;
            Parameters = parameters;
        }

        static public SQLiteException New(SQLite3.Result r, string message)
        {
            // sql is null here, so Sql stays null and the message has no prefix.
            return new SQLiteException(r, null, message);
        }

        static public SQLiteException New(SQLite3.Result r, string sql, string message)
        {
            // For example, sql "SELECT 1" and message "error" give "SELECT 1:error", while a null
            // sql gives ":error".
            return new SQLiteException(r, sql, sql + ":" + message);
        }

        static public SQLiteException New(SQLite3.Result r, string sql, object[] parameters, string message)
        {
            return new SQLiteException(r, sql, parameters, sql + ":" + message);
        }
    }
}
