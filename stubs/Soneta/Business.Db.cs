// Stand-in for enova365 (Soneta), which cannot be had here: the storage behind the in-memory database.
using System.Collections.Generic;

namespace Soneta.Business.Db
{
    public class MemoryStorage
    {
        readonly Dictionary<string, List<Row>> tables = new Dictionary<string, List<Row>>();
        int lastId;
        public List<Row> this[string tableName]
        {
            get
            {
                if (!tables.TryGetValue(tableName, out var rows)) tables[tableName] = rows = new List<Row>();
                return rows;
            }
        }
        public int NextId() => ++lastId;
    }
}
