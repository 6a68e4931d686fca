/*
 * Caches one TableMapping per type and builds it on first request. createFlags take effect only on
 * that first call; later calls with other flags get the cached mapping.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data.SQLite;


namespace TallaZa.Data
{
	public static class TableMappingProvider
	{
		static Dictionary<Type, TableMapping> mappings = new Dictionary<Type, TableMapping>();

		public static TableMapping Get(Type type, SQLite4Unity3d.CreateFlags createFlags = SQLite4Unity3d.CreateFlags.None)
		{
			TableMapping mapping;
			if(mappings.TryGetValue(type, out mapping)) return mapping;

			mapping = new TableMapping(type, createFlags);
			mappings[type] = mapping;
			return mapping;
		}
	}
}
