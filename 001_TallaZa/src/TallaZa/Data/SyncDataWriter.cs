/*
 * Replaces local save-database tables with synchronized data. Each Entry names a table, its entity
 * type, a column list and row values. Write opens the save data file and, in one transaction,
 * clears each table and bulk-inserts its rows through ResponseMappedValueConverter. WriteAsync
 * runs Write on a thread-pool thread and hands the promise through WaitMainThread. WaitFinish
 * resolves once no write is in progress.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using EVVEVEX.Promise;
using System.Threading;
using TallaZa.Data.Json;
using TallaZa.Data.SQLite;

namespace TallaZa.Data
{
	public static class SyncDataWriter
	{
		public class Entry
		{
			public Entry( string tableName , Type entityType , List<string> fields , List<IList<object>> entities )
			{
				if( tableName==null )
				{
					throw new ArgumentNullException( "tableName" );
				}
				
				if( entityType==null )
				{
					throw new ArgumentNullException( "entityType" );
				}
				
				if( fields==null )
				{
					throw new ArgumentNullException( "fields" );
				}
				
				if( entities==null )
				{
					throw new ArgumentNullException( "entities" );
				}
				
				TableName = tableName;
				EntityType = entityType;
				Fields = fields;
				Entities = entities;
			}
			 
			public string TableName { get; private set; }
			public Type EntityType { get; private set; }
			public List<string> Fields { get; private set; }
			public List<IList<object>> Entities { get; private set; }
		}

		/// <summary>
		/// Shared across threads: it is set for the duration of Write and polled by WaitFinish.
		/// </summary>
		static volatile bool isWriting;
		
		public static void Write( IList<Entry> syncEntries )
		{
			if( syncEntries==null )
			{
				throw new ArgumentNullException( "syncEntries" );
			}
			
			// A second Write during a running one throws instead of waiting, so callers can chain
			// on WaitFinish first.
			if( isWriting )
			{
				throw new InvalidOperationException( "There are another writing thread?" );
			}
			
			isWriting = true;
			
			SQLiteConnection dbConnection = null;
			try
			{
				dbConnection = new SQLiteConnection( SaveDataConnectionProvider.SAVE_DATA_PATH , DateTimeStoreMode.JapanTimeZoneTimeStamp );
				dbConnection.RunInTransaction( () => {
					
					foreach( var syncEntry in syncEntries )
					{
						// Each table is emptied even when its entry has no rows, so an empty entry
						// clears the table.
						dbConnection.DeleteAll( syncEntry.TableName );
						
						if( syncEntry.Entities.Count==0 )
						{
							continue;
						}
						
						dbConnection.InsertAllFromList( 
							syncEntry.Fields ,
							syncEntry.Entities , 
							syncEntry.EntityType , 
							new ResponseMappedValueConverter() , 
							false
						);
					}
					
					// The uranai history refresh runs inside the same transaction, after all
					// inserts, only when some entry targets GachaItem.
					if( syncEntries.Any( x => x.EntityType == typeof(GachaItem) ) )
					{
						PlayerUranaiHistorySet.OnGachaItemUpdated( dbConnection );
					}
				} );
				
			}finally
			{
				if( dbConnection!=null )
				{
					dbConnection.Dispose();
				}
				// The flag is reset in finally, so a failed write does not block every later
				// write.
				isWriting = false;
			}
		
		}
		
		public static IPromise WriteAsync( IList<Entry> syncEntries )
		{
			return Promise.Create( (onResolved,onRejected) => {
				ThreadPool.QueueUserWorkItem( new WaitCallback( _ => {
					try
					{
						Write( syncEntries );
					}catch( Exception e )
					{
						// Any exception from Write, including the concurrent-write check, rejects
						// the promise. onResolved runs only after success.
						onRejected( e );
						return;
					}
					onResolved();
				} ) );
			} ).WaitMainThread();
		}
		
		public static IPromise WaitFinish()
		{
			return Promise.WaitUntil( () => !isWriting );
		}
	}
}
