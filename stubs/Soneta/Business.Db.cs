// Stand-in for enova365 (Soneta), which cannot be had here: the storage behind the in-memory database.
using System;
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

        // steps that undo the changes made while a transaction is open; transactions nest
        readonly List<Action> undo = new List<Action>();
        int open;
        public int BeginTransaction() { open++; return undo.Count; }
        public void Record(Action step) { if (open > 0) undo.Add(step); }
        public void EndTransaction(int start, bool committed)
        {
            if (!committed)
            {
                for (int i = undo.Count - 1; i >= start; i--) undo[i]();
                undo.RemoveRange(start, undo.Count - start);
            }
            if (--open == 0) undo.Clear();
        }
    }
}
