// Stand-in for enova365 (Soneta), which cannot be had here: sessions, contexts, rows, tables and views of Soneta.Business.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soneta.Business.App;

namespace Soneta.Business
{
    public class Session : IDisposable
    {
        readonly Dictionary<Type, object> modules = new Dictionary<Type, object>();
        public Session(Login login) { Login = login; }
        public Login Login { get; }
        public Guid DatabaseGuid => Login.Database.Guid;
        public ITransaction Logout(bool editMode) => new SessionTransaction(Login.Database.Storage);
        /// <summary>
        /// Save does nothing in this stub, because rows and features are written to memory storage
        /// as soon as they are set; in enova365, Save writes the session's changes to the database.
        /// </summary>
        public void Save() { }
        public void Dispose() { }
        public T GetModule<T>(Func<Session, T> create) where T : Module
        {
            if (!modules.TryGetValue(typeof(T), out object m)) modules[typeof(T)] = m = create(this);
            return (T)m;
        }
    }

    public interface ITransaction : IDisposable
    {
        void Commit();
        void CommitUI();
    }

    // a transaction ended without Commit undoes the rows added and the features set in it
    public class SessionTransaction : ITransaction
    {
        readonly Db.MemoryStorage storage;
        readonly int start;
        bool committed;
        public SessionTransaction(Db.MemoryStorage storage) { this.storage = storage; start = storage.BeginTransaction(); }
        public void Commit() => committed = true;
        public void CommitUI() => committed = true;
        public void Dispose() => storage.EndTransaction(start, committed);
    }

    public class Context
    {
        public Context(Session session) { Session = session; }
        public Session Session { get; }
    }

    public abstract class Module
    {
        protected Module(Session session) { if (session == null) throw new ArgumentNullException(nameof(session)); }
    }

    public class Row
    {
        Features features;
        public Guid Guid { get; set; }
        public int ID { get; internal set; }
        public Table Table { get; internal set; }
        public Session Session { get; set; }
        public Features Features => features ?? (features = new Features(this));

        public void Delete()
        {
            var table = Table;
            table.Database.Storage[table.Name].Remove(this);
            table.Database.Storage.Record(() => { table.Database.Storage[table.Name].Add(this); Table = table; });
            Table = null;
        }

        // check run by Table.AddRow before the row is stored (may throw DuplicatedRowException)
        protected internal virtual void OnAdding() { }
        protected internal virtual void OnAdded() { }

        // rows of another table of the same database
        protected IEnumerable<T> RowsOf<T>(string tableName) where T : Row =>
            Table == null ? Enumerable.Empty<T>() : Table.Database.Storage[tableName].OfType<T>().ToList();
        protected SubTable Related(string tableName, Func<Row, bool> filter) =>
            Table == null ? null : new SubTable(new Table(Table.Session, tableName), filter);
        public override string ToString() => GetType().Name + " " + Guid;
    }

    public class Table : IEnumerable<Row>
    {
        public Table(Session session, string name)
        {
            Session = session ?? throw new ArgumentNullException(nameof(session));
            Name = name;
        }
        public string Name { get; }
        public Session Session { get; }
        public Database Database => Session.Login.Database;
        public virtual Table Root => this;
        protected virtual IEnumerable<Row> BaseRows => Database.Storage[Name];
        public IEnumerable<Row> Rows => BaseRows.ToList();
        public int Count => BaseRows.Count();
        public FeatureDefinitions FeatureDefinitions => new FeatureDefinitions(Root);
        public View CreateView() => new View(this);

        public virtual void AddRow(Row row)
        {
            if (row == null) throw new ArgumentNullException(nameof(row));
            if (row.Table != null) throw new InvalidOperationException($"Wiersz {row} jest już dodany do tabeli {row.Table.Name}");
            row.Table = this;
            if (row.Session == null) row.Session = Session;
            try { row.OnAdding(); }
            catch { row.Table = null; throw; }
            if (row.Guid == Guid.Empty) row.Guid = Guid.NewGuid();
            row.ID = Database.Storage.NextId();
            Database.Storage[Name].Add(row);
            Database.Storage.Record(() => { Database.Storage[Name].Remove(row); row.Table = null; });
            row.OnAdded();
        }

        public IEnumerator<Row> GetEnumerator() => Rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // a part of a table (rows of one key, of one parent row ...); adding goes to the whole table
    public class SubTable : Table
    {
        readonly Table parent;
        readonly Func<Row, bool> filter;
        public SubTable(Table parent, Func<Row, bool> filter) : base(parent.Session, parent.Name) { this.parent = parent; this.filter = filter; }
        public override Table Root => parent.Root;
        protected override IEnumerable<Row> BaseRows => parent.Rows.Where(filter);
        public override void AddRow(Row row) => parent.AddRow(row);
    }

    // keyed lookup of a table: WgKodu[...], WgEuVAT[...] ...
    public class TableIndex<TKey, TResult>
    {
        readonly Func<TKey, TResult> lookup;
        public TableIndex(Func<TKey, TResult> lookup) { this.lookup = lookup; }
        public TResult this[TKey key] => lookup(key);
    }

    public class View : IEnumerable<Row>
    {
        Condition condition = Condition.Empty;
        public View(Table table) { Table = table; }
        public Table Table { get; }
        public Condition Condition { get => condition; set => condition = value ?? Condition.Empty; }
        List<Row> Select() => Table.Rows.Where(r => condition.Match(r)).ToList();
        public int Count => Select().Count;
        public Row this[int index] => Select()[index];
        public Row GetFirst() => Select().FirstOrDefault();
        public IEnumerator<Row> GetEnumerator() => Select().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Condition
    {
        public static Condition Empty { get; } = new AllCondition();
        public abstract bool Match(Row row);
        public static Condition operator &(Condition a, Condition b) =>
            a == null || a is AllCondition ? b ?? Empty : b == null || b is AllCondition ? a : new AndCondition(a, b);
        public static Condition operator !(Condition a) => new NotCondition(a ?? Empty);

        class AllCondition : Condition { public override bool Match(Row row) => true; }
        class AndCondition : Condition
        {
            readonly Condition a, b;
            public AndCondition(Condition a, Condition b) { this.a = a; this.b = b; }
            public override bool Match(Row row) => a.Match(row) && b.Match(row);
        }
        class NotCondition : Condition
        {
            readonly Condition a;
            public NotCondition(Condition a) { this.a = a; }
            public override bool Match(Row row) => !a.Match(row);
        }
    }

    // conditions on a field of the row, read by property name ("A.B" reads a property of a property)
    public abstract class FieldCondition : Condition
    {
        protected FieldCondition(string field) { Field = field; }
        public string Field { get; }

        protected object Read(Row row)
        {
            object value = row;
            foreach (string name in Field.Split('.'))
            {
                if (value == null) return null;
                var p = value.GetType().GetProperty(name);
                if (p == null) throw new ArgumentException($"Brak pola '{name}' w wierszu {value.GetType().Name}");
                value = p.GetValue(value, null);
            }
            return value;
        }
        protected int Compare(Row row, object value) => Comparer.Default.Compare(Read(row), value);

        public class Equal : FieldCondition
        {
            public Equal(string field, object value) : base(field) { Value = value; }
            public object Value { get; }
            public override bool Match(Row row) => object.Equals(Read(row), Value);
        }
        public class FieldBool : FieldCondition
        {
            public FieldBool(string field) : base(field) { }
            public override bool Match(Row row) => Read(row) is bool b && b;
        }
        public class GreaterEqual : FieldCondition
        {
            public GreaterEqual(string field, object value) : base(field) { Value = value; }
            public object Value { get; }
            public override bool Match(Row row) => Compare(row, Value) >= 0;
        }
        public class LessEqual : FieldCondition
        {
            public LessEqual(string field, object value) : base(field) { Value = value; }
            public object Value { get; }
            public override bool Match(Row row) => Compare(row, Value) <= 0;
        }
    }

    public class DuplicatedRowException : Exception
    {
        public DuplicatedRowException(string message, Row row1) : base(message) { Row1 = row1; }
        // Row1: the row already in the table
        public Row Row1 { get; }
    }

    public class Params
    {
        public Params(params object[] values) { }
    }

    public class LookupInfo
    {
        public LookupInfo(params Item[] items) { Items = items.ToList(); }
        public List<Item> Items { get; }
        public class Item
        {
            public Item(object dataSource) { DataSource = dataSource; }
            public object DataSource { get; }
        }
    }

    public class BusinessModule : Module
    {
        public BusinessModule(Session session) : base(session)
        {
            FeatureDefs = new Table(session, "FeatureDefs");
            Attachments = new Table(session, "Attachments");
        }
        public static BusinessModule GetInstance(Session session) => session.GetModule(s => new BusinessModule(s));
        public Table FeatureDefs { get; }
        public Table Attachments { get; }
    }

    // an attachment of a row; a link attachment holds an address instead of a file
    public class Attachment : Row
    {
        public Attachment(Row parent) { Parent = parent; }
        public Row Parent { get; }
        public string Name { get; set; } = "";
        public string Link { get; set; } = "";
    }
}
