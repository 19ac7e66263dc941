// Stand-in for enova365 (Soneta), which cannot be had here: features (cechy) of rows and their definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using Soneta.Types;

namespace Soneta.Business
{
    public enum FeatureTypeNumber { String, Double, Decimal, Date, DoubleCy }
    public enum FeatureReadOnlyMode { Standard, ReadOnly }
    public enum FeatureAlgorithm { None, Filter }

    // the features of one row: reading a defined feature that was never set gives the default of its type
    // (string "", numbers 0, Date.Empty, a reference feature null); reading an undefined one gives null;
    // setting an undefined one throws
    public class Features
    {
        readonly Row row;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Features(Row row) { this.row = row; }
        public FeatureDefinitions Definitions => row.Table == null ? FeatureDefinitions.None : row.Table.FeatureDefinitions;

        public object this[string name]
        {
            get
            {
                if (values.TryGetValue(name, out object v)) return v;
                return Definitions[name]?.DefaultValue;
            }
            set
            {
                if (!Definitions.Contains(name))
                    throw new ArgumentException($"Brak definicji cechy '{name}' w tabeli {row.Table?.Name ?? "(wiersz nie dodany do tabeli)"}");
                bool had = values.TryGetValue(name, out object old);
                row.Table.Database.Storage.Record(() => { if (had) values[name] = old; else values.Remove(name); });
                values[name] = value;
            }
        }
        public object this[FeatureDefinition definition] { get => this[definition.Name]; set => this[definition.Name] = value; }
    }

    public class FeatureDefinitions
    {
        readonly Table table;
        public FeatureDefinitions(Table table) { this.table = table; }
        public static FeatureDefinitions None { get; } = new FeatureDefinitions(null);
        public Table BaseTable => table == null ? null : BusinessModule.GetInstance(table.Session).FeatureDefs;
        IEnumerable<FeatureDefinition> All => table == null ? Enumerable.Empty<FeatureDefinition>()
            : table.Database.Storage["FeatureDefs"].OfType<FeatureDefinition>().Where(d => d.TableName == table.Name).ToList();
        public bool Contains(string name) => this[name] != null;
        public FeatureDefinition this[string name] => All.FirstOrDefault(d => d.Name == name);
    }

    public class FeatureDefinition : Row
    {
        public FeatureDefinition(string tableName) { TableName = tableName; }
        public string TableName { get; }
        public string Name { get; set; }
        public FeatureTypeNumber TypeNumber { get; set; }
        public bool History { get; set; }
        public FeatureReadOnlyMode ReadOnlyMode { get; set; }
        public bool IsDictionary { get; set; }
        public FeatureAlgorithm Algorithm { get; set; }
        // name of the table a reference (dictionary) feature points to, e.g. "ElemSlownikow"
        public string ReferenceTableItem { get; set; }
        public Table ReferenceTable => string.IsNullOrEmpty(ReferenceTableItem) || Table == null ? null : new Table(Table.Session, ReferenceTableItem);

        public Type FeatureType
        {
            get
            {
                if (!string.IsNullOrEmpty(ReferenceTableItem)) return typeof(Row);
                switch (TypeNumber)
                {
                    case FeatureTypeNumber.Double: return typeof(double);
                    case FeatureTypeNumber.Decimal: return typeof(decimal);
                    case FeatureTypeNumber.Date: return typeof(Date);
                    case FeatureTypeNumber.DoubleCy: return typeof(DoubleCy);
                    default: return typeof(string);
                }
            }
        }

        public object DefaultValue
        {
            get
            {
                Type t = FeatureType;
                if (t == typeof(string)) return "";
                if (t == typeof(Row)) return null;
                return Activator.CreateInstance(t);
            }
        }

        // the list a reference feature offers: the rows of its table
        public object InvokeGetListStatic(Session session)
        {
            if (string.IsNullOrEmpty(ReferenceTableItem)) return null;
            return new LookupInfo(new LookupInfo.Item(new Table(session, ReferenceTableItem).CreateView()));
        }
    }
}
