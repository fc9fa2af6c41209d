// Stand-in for Microsoft SQL Server (not available here): DDL (tables, temp tables, table variables, views,
// procedures, functions), and the bulk-load path that SqlBulkCopy uses (INSERT BULK + BULK LOAD message).
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public sealed partial class Session
{
    /// <summary>Reads column definitions; returns the SQLite column list in ddl.</summary>
    List<ColDef> ColumnsOf(TableDefinition def, out string ddl, string tableName)
    {
        var cols = new List<ColDef>();
        var pk = new List<string>(); var uniques = new List<List<string>>();
        foreach (var cd in def.ColumnDefinitions)
        {
            var c = new ColDef { Name = cd.ColumnIdentifier.Value };
            if (cd.DataType == null)
            {
                // computed column: kept as a plain column of unknown type
                c.Type = SqlType.Unknown;
            }
            else c.Type = SqlType.From(cd.DataType);
            if (cd.IdentityOptions != null)
            {
                c.Identity = true; c.Nullable = false;
                // Only the seed is read, and only when it is a plain literal; the identity
                // increment is ignored, unlike SQL Server, which steps each new value by the
                // declared increment.
                if (cd.IdentityOptions.IdentitySeed is Literal sl && long.TryParse(sl.Value, out var seed)) c.Seed = seed;
            }
            if (cd.DefaultConstraint != null) c.Default = Tx.Text(cd.DefaultConstraint.Expression);
            foreach (var con in cd.Constraints)
            {
                if (con is NullableConstraintDefinition n) c.Nullable = n.Nullable;
                else if (con is UniqueConstraintDefinition u) { if (u.IsPrimaryKey) { pk.Add(c.Name); c.Nullable = false; } else uniques.Add(new() { c.Name }); }
                else if (con is DefaultConstraintDefinition dc) c.Default = Tx.Text(dc.Expression);
            }
            cols.Add(c);
        }
        foreach (var con in def.TableConstraints)
        {
            if (con is UniqueConstraintDefinition u)
            {
                var names = u.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers[^1].Value).ToList();
                if (u.IsPrimaryKey) { pk.AddRange(names); foreach (var n in names) { var cc = cols.FirstOrDefault(x => x.Name.Equals(n, StringComparison.OrdinalIgnoreCase)); if (cc != null) cc.Nullable = false; } }
                else uniques.Add(names);
            }
            else if (con is DefaultConstraintDefinition dc && dc.Column != null)
            {
                var cc = cols.FirstOrDefault(x => x.Name.Equals(dc.Column.Value, StringComparison.OrdinalIgnoreCase));
                if (cc != null) cc.Default = Tx.Text(dc.Expression);
            }
        }
        var parts = new List<string>();
        var ident = cols.FirstOrDefault(c => c.Identity);
        foreach (var c in cols)
        {
            if (c == ident) { parts.Add(Tx.Q(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
            parts.Add(Tx.Q(c.Name) + " " + c.Type.SqliteDecl + (c.Nullable ? "" : " NOT NULL"));
        }
        if (pk.Count > 0 && !(ident != null && pk.Count == 1 && pk[0].Equals(ident.Name, StringComparison.OrdinalIgnoreCase)))
            parts.Add((ident != null ? "UNIQUE (" : "PRIMARY KEY (") + string.Join(", ", pk.Select(Tx.Q)) + ")");
        foreach (var u in uniques) parts.Add("UNIQUE (" + string.Join(", ", u.Select(Tx.Q)) + ")");
        ddl = string.Join(", ", parts);
        return cols;
    }

    void CreateTable(CreateTableStatement ct, Frame f)
    {
        if (ct.SelectStatement != null) throw new SqlError(50000, 16, "CREATE TABLE AS SELECT is not supported by the stand-in.");
        var so = ct.SchemaObjectName; string n = so.BaseIdentifier.Value;
        var cols = ColumnsOf(ct.Definition, out var ddl, n);
        TableDef t;
        if (n.StartsWith('#'))
        {
            t = AddTemp(n, cols);
            Exec($"DROP TABLE IF EXISTS {t.SqlName}; CREATE TABLE {t.SqlName} ({ddl})");
            if (f.Depth > 0) f.TempTablesCreated.Add(n);
        }
        else
        {
            var db = !string.IsNullOrEmpty(so.DatabaseIdentifier?.Value) ? E.GetDb(so.DatabaseIdentifier.Value) ?? throw new SqlError(2702, 16, $"Database '{so.DatabaseIdentifier.Value}' does not exist.") : f.Db;
            var cat = Catalog(db);
            if (cat.Table(n) != null || cat.Module(n) != null) throw new SqlError(2714, 16, $"There is already an object named '{n}' in the database.");
            t = new TableDef { Name = n, Db = db, Cols = cols, SqlName = $"\"{db.Alias}\".{Tx.Q(n)}" };
            try { Exec($"CREATE TABLE {t.SqlName} ({ddl})"); }
            catch (Microsoft.Data.Sqlite.SqliteException ex) { throw MapError(ex); }
            cat.TablesByName[n] = t;
            SaveTable(t);
        }
        var id = t.IdentityCol;
        if (id != null && id.Seed != 1)
        {
            var schema = t.Temp ? "temp" : $"\"{t.Db.Alias}\"";
            var raw = t.SqlName[(t.SqlName.IndexOf('.') + 1)..].Trim('"');
            Exec($"INSERT INTO {schema}.sqlite_sequence(name, seq) VALUES ($n, $s)", new() { ["$n"] = raw, ["$s"] = id.Seed - 1 });
        }
    }

    TableDef AlterTarget(SchemaObjectName so, Frame f)
    {
        var n = so.BaseIdentifier.Value;
        if (n.StartsWith('#')) return GetTemp(n) ?? throw new SqlError(4902, 16, $"Cannot find the object \"{n}\" because it does not exist or you do not have permissions.");
        var db = !string.IsNullOrEmpty(so.DatabaseIdentifier?.Value) ? E.GetDb(so.DatabaseIdentifier.Value) : f.Db;
        return Catalog(db).Table(n) ?? throw new SqlError(4902, 16, $"Cannot find the object \"{n}\" because it does not exist or you do not have permissions.");
    }

    void AlterAdd(AlterTableAddTableElementStatement st, Frame f)
    {
        var t = AlterTarget(st.SchemaObjectName, f);
        foreach (var cd in st.Definition.ColumnDefinitions)
        {
            if (t.Col(cd.ColumnIdentifier.Value) != null) throw new SqlError(2705, 16, $"Column names in each table must be unique. Column name '{cd.ColumnIdentifier.Value}' in table '{t.Name}' is specified more than once.");
            var c = new ColDef { Name = cd.ColumnIdentifier.Value, Type = SqlType.From(cd.DataType) };
            if (cd.DefaultConstraint != null) c.Default = Tx.Text(cd.DefaultConstraint.Expression);
            foreach (var con in cd.Constraints) if (con is NullableConstraintDefinition nn) c.Nullable = nn.Nullable; else if (con is DefaultConstraintDefinition dc) c.Default = Tx.Text(dc.Expression);
            // Adding an IDENTITY column always fails here, unlike SQL Server, which allows it and
            // numbers the existing rows.
            if (cd.IdentityOptions != null) throw new SqlError(50000, 16, "Adding an IDENTITY column is not supported by the stand-in.");
            Exec($"ALTER TABLE {t.SqlName} ADD COLUMN {Tx.Q(c.Name)} {c.Type.SqliteDecl}");
            t.Cols.Add(c);
            if (c.Default != null && (!c.Nullable || cd.DefaultConstraint?.WithValues == true))
            {
                var tx = new Tx(this, f);
                var e = tx.ConvTo(tx.E(ParseExpr(c.Default), new Scope(null), out var dt), dt, c.Type);
                Exec($"UPDATE {t.SqlName} SET {Tx.Q(c.Name)} = {e}", tx.Params);
            }
        }
        foreach (var con in st.Definition.TableConstraints)
            if (con is DefaultConstraintDefinition dc && dc.Column != null && t.Col(dc.Column.Value) is ColDef cc) cc.Default = Tx.Text(dc.Expression);
        SaveTable(t);
    }

    void AlterColumn(AlterTableAlterColumnStatement st, Frame f)
    {
        var t = AlterTarget(st.SchemaObjectName, f);
        var c = t.Col(st.ColumnIdentifier.Value) ?? throw new SqlError(4924, 16, $"ALTER TABLE ALTER COLUMN failed because column '{st.ColumnIdentifier.Value}' does not exist in table '{t.Name}'.");
        if (st.DataType != null)
        {
            var old = c.Type; c.Type = SqlType.From(st.DataType);
            Exec($"UPDATE {t.SqlName} SET {Tx.Q(c.Name)} = tsql_conv({Tx.Q(c.Name)}, {Tx.Lit(c.Type.ToString())}, {Tx.Lit(old.ToString())}, 0)");
        }
        // Only the catalog flag changes, and existing NULL values are not checked, unlike SQL
        // Server, which rejects ALTER COLUMN ... NOT NULL while any row holds NULL in that column.
        if (st.AlterTableAlterColumnOption == AlterTableAlterColumnOption.NotNull) c.Nullable = false;
        if (st.AlterTableAlterColumnOption == AlterTableAlterColumnOption.Null) c.Nullable = true;
        SaveTable(t);
    }

    void AlterDrop(AlterTableDropTableElementStatement st, Frame f)
    {
        var t = AlterTarget(st.SchemaObjectName, f);
        foreach (var el in st.AlterTableDropTableElements)
        {
            // Only column drops are carried out here; other dropped elements, such as constraints,
            // are skipped without error, unlike SQL Server, which drops them or raises an error
            // when they do not exist.
            if (el.TableElementType != TableElementType.Column) continue;
            var c = t.Col(el.Name.Value);
            if (c == null) { if (el.IsIfExists) continue; throw new SqlError(4924, 16, $"ALTER TABLE DROP COLUMN failed because column '{el.Name.Value}' does not exist in table '{t.Name}'."); }
            Exec($"ALTER TABLE {t.SqlName} DROP COLUMN {Tx.Q(c.Name)}");
            t.Cols.Remove(c);
        }
        SaveTable(t);
    }

    void DropTables(DropTableStatement st, Frame f)
    {
        foreach (var so in st.Objects)
        {
            var n = so.BaseIdentifier.Value;
            if (n.StartsWith('#'))
            {
                if (GetTemp(n) == null) { if (st.IsIfExists) continue; throw new SqlError(3701, 11, $"Cannot drop the table '{n}', because it does not exist or you do not have permission."); }
                DropTemp(n); continue;
            }
            var db = !string.IsNullOrEmpty(so.DatabaseIdentifier?.Value) ? E.GetDb(so.DatabaseIdentifier.Value) : f.Db;
            var cat = db == null ? null : Catalog(db);
            var t = cat?.Table(n);
            if (t == null) { if (st.IsIfExists) continue; throw new SqlError(3701, 11, $"Cannot drop the table '{n}', because it does not exist or you do not have permission."); }
            Exec($"DROP TABLE {t.SqlName}");
            DeleteObject(db, t.Name);
            cat.TablesByName.Remove(t.Name);
        }
    }

    void Truncate(TruncateTableStatement st, Frame f)
    {
        var t = AlterTarget(st.TableName, f);
        Exec($"DELETE FROM {t.SqlName}");
        if (t.IdentityCol != null)
        {
            var schema = t.Temp ? "temp" : $"\"{t.Db.Alias}\"";
            var raw = t.SqlName[(t.SqlName.IndexOf('.') + 1)..].Trim('"');
            Exec($"UPDATE {schema}.sqlite_sequence SET seq = $s WHERE name = $n", new() { ["$n"] = raw, ["$s"] = t.IdentityCol.Seed - 1 });
        }
    }

    void SaveModule(TSqlStatement st, SchemaObjectName name, char kind, Frame f)
    {
        var n = name.BaseIdentifier.Value;
        // A database name that matches no known database falls back to the current database here,
        // unlike SQL Server, which does not run the statement.
        var db = !string.IsNullOrEmpty(name.DatabaseIdentifier?.Value) ? E.GetDb(name.DatabaseIdentifier.Value) ?? f.Db : f.Db;
        var cat = Catalog(db);
        bool orAlter = st is CreateOrAlterProcedureStatement or CreateOrAlterViewStatement or CreateOrAlterFunctionStatement;
        bool alter = st is AlterProcedureStatement or AlterViewStatement or AlterFunctionStatement;
        var existing = cat.Module(n);
        if (cat.Table(n) != null || (existing != null && !orAlter && !alter))
            throw new SqlError(2714, 16, $"There is already an object named '{n}' in the database.");
        if (alter && existing == null) throw new SqlError(208, 16, $"Invalid object name '{n}'.");
        var text = Tx.Text(st);
        var m = new ModuleDef { Name = existing?.Name ?? n, Kind = kind, Text = text, Parsed = null };
        // check that it parses again on its own
        ParseModule(m);
        SaveObject(db, m.Name, kind, text);
        cat.Modules[m.Name] = m;
    }

    void DropModules(DropObjectsStatement st, char kind, Frame f)
    {
        foreach (var so in st.Objects)
        {
            var n = so.BaseIdentifier.Value;
            var db = !string.IsNullOrEmpty(so.DatabaseIdentifier?.Value) ? E.GetDb(so.DatabaseIdentifier.Value) : f.Db;
            var cat = db == null ? null : Catalog(db);
            var m = cat?.Module(n);
            if (m == null || m.Kind != kind)
            {
                if (st.IsIfExists) continue;
                throw new SqlError(3701, 11, $"Cannot drop the {(kind == 'P' ? "procedure" : kind == 'V' ? "view" : "function")} '{n}', because it does not exist or you do not have permission.");
            }
            DeleteObject(db, m.Name);
            cat.Modules.Remove(m.Name);
        }
    }

    // ------------------------------------------------------------------ SqlBulkCopy
    TableDef _bulkTable;
    List<string> _bulkCols;

    void PrepareBulk(InsertBulkStatement st, Frame f)
    {
        _bulkTable = AlterTarget(st.To, f);
        _bulkCols = st.ColumnDefinitions.Select(c => c.Column.ColumnIdentifier.Value).ToList();
    }

    /// <summary>sp_tablecollations_100: one row per column with its collation, as SqlBulkCopy reads it.</summary>
    void TableCollations(string objName, Frame f)
    {
        var parts = SplitName(objName);
        var n = parts[^1];
        TableDef t = n.StartsWith('#') ? GetTemp(n) : Catalog(parts.Length >= 3 && parts[0].Length > 0 ? E.GetDb(parts[0]) ?? f.Db : f.Db).Table(n);
        var cols = new List<OutCol> { new("colid", SqlType.Int), new("name", SqlType.NVarChar(128)), new("tds_collation_100", new SqlType(K.Binary, 5)), new("collation_100", SqlType.NVarChar(128)) };
        var rows = new List<object[]>();
        if (t != null)
            for (int i = 0; i < t.Cols.Count; i++)
            {
                var c = t.Cols[i];
                bool s = c.Type.IsString;
                // Every string column reports the same fixed collation here, unlike SQL Server,
                // which returns each column's declared collation.
                rows.Add(new object[] { (long)(i + 1), c.Name, s ? TdsCodec.Collation : null, s ? "SQL_Latin1_General_CP1_CI_AS" : null });
            }
        SendResult(cols, rows, f);
    }

    public void BulkLoad(TdsReader r)
    {
        int count = 0;
        try
        {
            EnterGate();
            try
            {
                var t = _bulkTable ?? throw new SqlError(4861, 16, "Bulk load without INSERT BULK.");
                List<(string name, WireType w)> meta = null;
                var sqlCols = new List<string>(); var ps = new List<string>();
                while (r.Remaining > 0)
                {
                    byte tok = r.U8();
                    if (tok == 0x81)
                    {
                        int n = r.U16(); meta = new();
                        for (int i = 0; i < n; i++)
                        {
                            r.U32(); r.U16();
                            var w = TdsCodec.ReadTypeInfo(r, true);
                            var name = r.BVarChar();
                            meta.Add((name, w));
                        }
                    }
                    else if (tok == 0xD1)
                    {
                        var vals = new Dictionary<string, object>();
                        var names = new List<string>();
                        for (int i = 0; i < meta.Count; i++)
                        {
                            var v = TdsCodec.ReadValue(r, meta[i].w);
                            var cname = meta[i].name.Length > 0 ? meta[i].name : (_bulkCols != null && i < _bulkCols.Count ? _bulkCols[i] : t.Cols[i].Name);
                            var col = t.Col(cname);
                            // Supplied identity values are always discarded here. SQL Server does
                            // this too by default, but it keeps them when KEEP_IDENTITY is
                            // requested, which this stub does not check.
                            if (col == null || col.Identity) continue;
                            names.Add(col.Name);
                            vals["@b" + vals.Count] = Conv.Convert2(v, meta[i].w.Type, col.Type);
                        }
                        foreach (var c in t.Cols.Where(c => !names.Contains(c.Name) && c.Default != null && !c.Identity))
                        {
                            var tx = new Tx(this, new Frame(this, t.Db, 0));
                            var e = tx.E(ParseExpr(c.Default), new Scope(null), out var dt);
                            var dv = Scalar("SELECT " + tx.ConvTo(e, dt, c.Type), tx.Params);
                            names.Add(c.Name); vals["@b" + vals.Count] = dv;
                        }
                        Exec($"INSERT INTO {t.SqlName} ({string.Join(", ", names.Select(Tx.Q))}) VALUES ({string.Join(", ", vals.Keys)})", vals);
                        count++;
                    }
                    else if (tok == 0xFD || tok == 0xFE || tok == 0xFF) { r.Skip(12); }
                    else break;
                }
            }
            finally { LeaveGate(); _bulkTable = null; _bulkCols = null; }
            Out.Done(0xFD, TokenWriter.DONE_COUNT | TokenWriter.DONE_MORE, TokenWriter.CMD_INSERT, count);
        }
        catch (SqlError e) { SendError(e, null); }
        catch (Microsoft.Data.Sqlite.SqliteException ex) { var e = MapError(ex) as SqlError; SendError(e ?? new SqlError(50000, 16, ex.Message), null); }
    }
}
