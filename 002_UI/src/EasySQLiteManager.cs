using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using System.Linq;

public class EasySQLiteManager : MonoBehaviour {

    public bool isDebug;

    [Serializable]
    public enum EnumAndroidPathSetting
    {
        PersistentExternalIfpossible,
        PersistentInternal,
        TemporaryCacheExternalIfpossible,
        TemporaryCacheInternal
    }

    [Serializable]
    public enum EnumiOSPathSetting
    {
        StreamingAssets,
        PersistentDataPath,
        TemporaryCachePath
    }

    [Serializable]
    public enum EnumRefreshSetting
    {
        OnlyNotExist,//データベースファイルが存在していない時だけコピー.マスター更新対応は自分で行う.
        Always,//常にコピー.マスターのあるプラットフォームではこれで開発時はこちらを使う.
        OnlyTimeStampIsDifferent//StaticTimeStamp.txtからデータベースに書かれているタイムスタンプを読み取り、
        // 初回起動時にはかならずコピー。２度目以降の起動ではタイムスタンプが異なる場合だけコピーを行う。
    }

    public EnumAndroidPathSetting androidPathSetting;
    public EnumiOSPathSetting iosPathSetting;
    public EnumiOSPathSetting editorPathSetting;
    public EnumRefreshSetting refreshSetting;

    public string dataBaseFileName;

    private const int SQLITE_OK = 0;
    private const int SQLITE_ROW = 100;
    private const int SQLITE_DONE = 101;
    // Column types
    private const int SQLITE_INTEGER = 1;
    private const int SQLITE_FLOAT = 2;
    private const int SQLITE_TEXT = 3;
    private const int SQLITE_BLOB = 4;
    private const int SQLITE_NULL = 5;


    [DllImport("sqlite3", EntryPoint = "sqlite3_open")]
    static extern int sqlite3_open([MarshalAs(UnmanagedType.LPStr)]string filename, out IntPtr db);

    [DllImport("sqlite3", EntryPoint = "sqlite3_close")]
    static extern int sqlite3_close(IntPtr db);

    [DllImport("sqlite3", EntryPoint = "sqlite3_prepare_v2")]
    static extern int sqlite3_prepare_v2(IntPtr db, [MarshalAs(UnmanagedType.LPStr)]string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail);

    [DllImport("sqlite3", EntryPoint = "sqlite3_step")]
    static extern int sqlite3_step(IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_finalize")]
    static extern int sqlite3_finalize(IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_errmsg")]
    static extern IntPtr sqlite3_errmsg(IntPtr db);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_count")]
    static extern int sqlite3_column_count(IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_name")]
    static extern IntPtr sqlite3_column_name(IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_type")]
    static extern int sqlite3_column_type(IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_int")]
    static extern int sqlite3_column_int(IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_text")]
    static extern IntPtr sqlite3_column_text(IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_double")]
    static extern double sqlite3_column_double(IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_blob")]
    static extern IntPtr sqlite3_column_blob(IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_bytes")]
    static extern int sqlite3_column_bytes(IntPtr stmHandle, int iCol);


    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKey : Attribute
    {

    }

    public class PrimaryKey2 : Attribute
    {

    }
    public class PrimaryKey3 : Attribute
    {

    }

    IntPtr connection;
    string dataBasePath;
    string masterPath;
    bool isOpen;

    void Awake()
    {
        dataBasePath = GetDataBasePath();
        masterPath = Path.Combine(Application.streamingAssetsPath, dataBaseFileName);

        Init();
        Open();
    }

    public bool ExecuteNonQuery(string query)
    {
        if (isDebug)
        {
            Debug.Log("sql:" + query);
        }


        Open();
        if (!isOpen)
        {
            return false;
        }
        IntPtr stmHandle = IntPtr.Zero;

        try
        {
            stmHandle = Prepare(query);
            if (sqlite3_step(stmHandle) != SQLITE_DONE)
            {
                Debug.LogError("Could not execute SQL statement._" + Marshal.PtrToStringAnsi(sqlite3_errmsg(connection)) + ":" + query);
                Finalize(stmHandle);
                stmHandle = IntPtr.Zero;
                Close();
                return false;
            }
        }
        finally
        {
            Finalize(stmHandle);
            Close();
        }
        return true;
    }

    public List<T> Select<T>(string sql) where T : new()
    {
        return ExecuteQuery<T>(sql);
    }

    public void Insert<T>(T model)
    {
        // Fields are read through reflection and the table name is the model's type name, so the
        // class and its auto-properties must match the table and column names exactly. Every
        // instance field becomes a column, including private backing fields.
        var fields = model.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        StringBuilder columns = new StringBuilder();
        StringBuilder values = new StringBuilder();
        for (int i = 0; i < fields.Length; i++)
        {
            // Column names come from compiler-generated auto-property backing fields, named like
            // "<Id>k__BackingField", so the text between '<' and '>' is the property name. A model
            // whose fields are plain fields without '<' and '>' breaks here, because IndexOf
            // returns -1 and Substring gets a negative length.
            columns.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1));
            columns.Append(",");
            switch (Type.GetTypeCode(fields[i].FieldType))
            {
                case TypeCode.String:
                    values.Append("'");
                    // A null string is written as two quotes, which inserts an empty string, not
                    // SQL NULL.
                    string v = (string)fields[i].GetValue(model);
                    if (v != null)
                    {
                        values.Append(v.Replace("'", "''"));
                    }
                    else
                    {
                        values.Append(v);
                    }

                    values.Append("',");
                    break;
                case TypeCode.Boolean:
                    // Booleans are stored as 1 or 0, which is the form ExecuteQuery reads back,
                    // where only 1 counts as true.
                    if ((bool)fields[i].GetValue(model))
                    {
                        values.Append("1");
                    }
                    else
                    {
                        values.Append("0");
                    }
                    values.Append(",");
                    break;
                default:
                    // Other types are written unquoted in the invariant culture's format, so 1.5f
                    // stays "1.5" under a culture with a comma decimal separator.
                    values.Append(Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture));
                    values.Append(",");
                    break;
            }
        }
        // This drops the trailing comma left by the loop. A model with no instance fields reaches
        // this line with an empty builder, and Remove throws on length -1.
        columns = columns.Remove(columns.Length - 1, 1);
        values = values.Remove(values.Length - 1, 1);
        string q = "INSERT INTO " + model.GetType().Name + "(" + columns + ") values (" + values + ");";
        ExecuteNonQuery(q);
    }

    /// <summary>
    /// Builds one multi-row INSERT text without running it. The column list is taken from the first
    /// model only, and later rows add just their value tuples, so every model in the list must have
    /// the same field layout. For an empty list it returns ";".
    /// </summary>
    public string CreateSqlInsert<T>(List<T> models)
    {
        StringBuilder allq = new StringBuilder();
        for (int j = 0; j < models.Count; j++)
        {
            T model = models[j];
            var fields = model.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            for (int i = 0; i < fields.Length; i++)
            {
                columns.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1));
                columns.Append(",");
                switch (Type.GetTypeCode(fields[i].FieldType))
                {
                    case TypeCode.String:
                        values.Append("'");
                        string v = (string)fields[i].GetValue(model);
                        if (v != null)
                        {
                            values.Append(v.Replace("'", "''"));
                        }
                        else
                        {
                            values.Append(v);
                        }

                        values.Append("',");
                        break;
                    case TypeCode.Boolean:
                        if ((bool)fields[i].GetValue(model))
                        {
                            values.Append("1");
                        }
                        else
                        {
                            values.Append("0");
                        }
                        values.Append(",");
                        break;
                    default:
                        values.Append(Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture));
                        values.Append(",");
                        break;
                }
            }
            columns = columns.Remove(columns.Length - 1, 1);
            values = values.Remove(values.Length - 1, 1);
            if (j == 0)
            {
                allq.Append("INSERT INTO " + model.GetType().Name + "(" + columns + ") values (" + values + ")");
            }
            else
            {
                // Each later row is appended as " , (v1,v2)", giving "INSERT INTO T(a,b) values
                // (1,2) , (3,4);".
                allq.Append(" , (" + values + ")");
            }

        }
        allq.Append(";");
        return allq.ToString();
    }

    /// <summary>
    /// The SET list contains every field, key fields included, and the WHERE clause is built from
    /// fields whose properties carry PrimaryKey, PrimaryKey2 or PrimaryKey3. Fields are visited in
    /// declaration order, so the PrimaryKey property must come before PrimaryKey2 and PrimaryKey3.
    /// Otherwise the text would start with " and" before " where". If no key attribute is present,
    /// the statement has no WHERE clause and updates every row.
    /// </summary>
    public void UpdateRecord<T>(T model)
    {

        var fields = model.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        var sets = string.Empty;
        StringBuilder setall = new StringBuilder();
        for (int i = 0; i < fields.Length; i++)
        {
            var type = Type.GetTypeCode(fields[i].FieldType);
            // GetProperty looks the property up by the name taken from the backing field, so this
            // relies on every field being an auto-property backing field.
            var primary = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey));
            var primary2 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey2));
            var primary3 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey3));
            switch (type)
            {
                case TypeCode.String:
                    // A null string field is written as an empty string, as Insert does.
                    var strValue = Convert.ToString(fields[i].GetValue(model)).Replace("'", "''");
                    setall.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + strValue + "',");
                    if (primary != null)
                    {
                        sets += " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + strValue + "'";
                    }
                    if (primary2 != null)
                    {
                        sets += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + strValue + "'";
                    }
                    if (primary3 != null)
                    {
                        sets += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + strValue + "'";
                    }

                    break;
                // Boolean fields are never added to the WHERE clause, even when they carry a key
                // attribute.
                case TypeCode.Boolean:
                    if ((bool)fields[i].GetValue(model))
                    {
                        setall.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = 1,");
                    }
                    else
                    {
                        setall.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = 0,");
                    }
                    break;
                default:
                    setall.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture) + ",");
                    if (primary != null)
                    {
                        sets += " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model);
                    }
                    if (primary2 != null)
                    {
                        sets += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model);
                    }
                    if (primary3 != null)
                    {
                        sets += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model);
                    }
                    break;
            }

        }
        setall = setall.Remove(setall.Length - 1, 1);
        string q = "update " + model.GetType().Name + " set " + setall + sets + ";";
        ExecuteNonQuery(q);
    }

    /// <summary>
    /// String key values are quoted and escaped; other key values are written unquoted. If no
    /// property has a key attribute, the statement is "DELETE FROM T" and removes every row.
    /// </summary>
    public void Delete<T>(T model)
    {
        var fields = model.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        string wheres = string.Empty;
        for (int i = 0; i < fields.Length; i++)
        {
            var primary = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey)) as PrimaryKey;
            var primary2 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey2)) as PrimaryKey2;
            var primary3 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey3)) as PrimaryKey3;
            var value = Type.GetTypeCode(fields[i].FieldType) == TypeCode.String ? "'" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "'" : Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture);
            if (primary != null)
            {
                wheres += " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + value;
            }
            if (primary2 != null)
            {
                wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + value;
            }
            if (primary3 != null)
            {
                wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + value;
            }

        }
        string q = "DELETE FROM " + model.GetType().Name + wheres;
        ExecuteNonQuery(q);
    }

    /// <summary>
    /// Same WHERE construction as Delete, but the statement is returned with a trailing ';' instead
    /// of being run.
    /// </summary>
    public string CreateSqlDelete<T>(T model)
    {
        var fields = model.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        string wheres = string.Empty;
        for (int i = 0; i < fields.Length; i++)
        {
            var primary = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey)) as PrimaryKey;
            var primary2 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey2)) as PrimaryKey2;
            var primary3 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey3)) as PrimaryKey3;
            var value = Type.GetTypeCode(fields[i].FieldType) == TypeCode.String ? "'" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "'" : Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture);
            if (primary != null)
            {
                wheres += " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + value;
            }
            if (primary2 != null)
            {
                wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + value;
            }
            if (primary3 != null)
            {
                wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + value;
            }

        }
        return "DELETE FROM " + model.GetType().Name + wheres + ";";
    }

    /// <summary>
    /// The query aliases its result as mycount so ExecuteQuery can map it onto this auto-property
    /// by name.
    /// </summary>
    class MyCount
    {
        public int mycount { get; set; }
    }

    public bool ExistTable<T>() where T : new()
    {
        var q = "Select count(*) AS mycount From sqlite_master WHERE type='table' AND name='" + typeof(T).Name + "'";
        var counts = Select<MyCount>(q);
        // If the query fails to open the database, Select returns null and this line throws.
        var ret = counts[0].mycount == 1;
        return ret;
    }

    /// <summary>
    /// Returns column 0 of the last row produced, or -1 when there are no rows or the database
    /// cannot be opened. So -1 is not distinguishable from a stored -1.
    /// </summary>
    public int ExecuteSelectIntSingle(string query)
    {
        if (isDebug)
        {
            Debug.Log("sql:" + query);
        }
        Open();
        if (!isOpen)
        {
            return -1;
        }
        IntPtr stmHandle = IntPtr.Zero;
        int ret = -1;
        try
        {
            stmHandle = Prepare(query);
            while (sqlite3_step(stmHandle) == SQLITE_ROW)
            {
                ret = sqlite3_column_int(stmHandle, 0);
            }
        }
        finally
        {
            Finalize(stmHandle);
            Close();
        }
        return ret;
    }

    /// <summary>
    /// Returns null, not an empty list, when the database cannot be opened.
    /// </summary>
    public List<int> ExecuteSelectInt(string query)
    {
        if (isDebug)
        {
            Debug.Log("sql:" + query);
        }
        Open();
        if (!isOpen)
        {
            return null;
        }
        IntPtr stmHandle = IntPtr.Zero;

        try
        {
            stmHandle = Prepare(query);
            List<int> ret = new List<int>();
            while (sqlite3_step(stmHandle) == SQLITE_ROW)
            {
                int obj = sqlite3_column_int(stmHandle, 0);
                ret.Add(obj);
            }
            return ret;
        }
        finally
        {
            Finalize(stmHandle);
            Close();
        }


    }

    public List<string> ExecuteSelectString(string query)
    {
        if (isDebug)
        {
            Debug.Log("sql:" + query);
        }
        Open();
        if (!isOpen)
        {
            return null;
        }
        IntPtr stmHandle = IntPtr.Zero;

        try
        {
            stmHandle = Prepare(query);
            List<string> ret = new List<string>();
            while (sqlite3_step(stmHandle) == SQLITE_ROW)
            {
                string obj = Marshal.PtrToStringAnsi(sqlite3_column_text(stmHandle, 0));
                ret.Add(obj);
            }
            return ret;
        }
        finally
        {
            Finalize(stmHandle);
            Close();
        }


    }

    class Info
    {
        public string name { get; set; }
        public string type { get; set; }
        public string cid { get; set; }
        public string notnull { get; set; }
        public string dflt_value { get; set; }
        public string pk { get; set; }
    }

    public bool HasColumn<T>(string columnName) where T : new()
    {
        var query = "PRAGMA table_info(" + typeof(T).Name + ")";
        var infos = Select<Info>(query);
        foreach (var info in infos)
        {
            if (info.name == columnName)
            {
                return true;
            }


        }
        return false;
    }

    /// <summary>
    /// whereStr is appended verbatim after the table name, so it must start with "where" or be
    /// empty.
    /// </summary>
    public int Count<T>(string whereStr = "")
    {
        var q = "Select count(*) AS mycount From " + typeof(T).Name + " " + whereStr;
        var counts = Select<MyCount>(q);
        if (counts.Count == 0)
        {
            return 0;
        }
        return counts[0].mycount;
    }

    /// <summary>
    /// All rows run inside one BEGIN/COMMIT on a connection left open by ExecuteWithoutClose, which
    /// saves reopening the file per row. The column list comes from the first element, so every
    /// element must share its layout.
    /// </summary>
    public void InsertAll<T>(List<T> list)
    {

        if (list.Count == 0)
        {
            return;
        }
        var fields = list[0].GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        StringBuilder columns = new StringBuilder();
        foreach (var field in fields)
        {
            columns.Append(field.Name.Substring(1, field.Name.IndexOf(">") - 1));
            columns.Append(",");
        }
        columns = columns.Remove(columns.Length - 1, 1);

        // The connection opened here must stay open until COMMIT. Calling any method that closes
        // the connection before then would end the transaction.
        ExecuteWithoutClose("BEGIN;");

        StringBuilder allValues = new StringBuilder();
        foreach (var model in list)
        {
            StringBuilder values = new StringBuilder();

            foreach (var field in fields)
            {
                switch (Type.GetTypeCode(field.FieldType))
                {
                    case TypeCode.String:
                        values.Append("'");
                        string v = (string)field.GetValue(model);
                        if (v != null)
                        {
                            values.Append(v.Replace("'", "''"));
                        }
                        else
                        {
                            values.Append(v);
                        }


                        values.Append("',");
                        break;
                    case TypeCode.Boolean:
                        if ((bool)field.GetValue(model))
                        {
                            values.Append("1");
                        }
                        else
                        {
                            values.Append("0");
                        }
                        values.Append(",");
                        break;
                    default:
                        values.Append(Convert.ToString(field.GetValue(model), CultureInfo.InvariantCulture));
                        values.Append(",");
                        break;
                }
            }
            values = values.Remove(values.Length - 1, 1);
            allValues.Append("(");
            allValues.Append(values);
            allValues.Append("),");
            // This strips the last character of "(...),", leaving a single tuple. So each model is
            // sent as its own INSERT, and allValues is reset after each statement.
            allValues = allValues.Remove(allValues.Length - 1, 1);
            string q = "INSERT INTO " + list[0].GetType().Name + "(" + columns + ") values " + allValues + ";";

            ExecuteWithoutClose(q);
            allValues = new StringBuilder();
        }


        // ExecuteNonQuery commits and then closes the connection that BEGIN opened. If a row
        // insert failed, ExecuteWithoutClose has already closed the connection, and this COMMIT
        // runs on a fresh connection with no open transaction.
        ExecuteNonQuery("COMMIT;");
    }

    public void DeleteAll<T>()
    {
        string q = "DELETE FROM " + typeof(T).Name;

        ExecuteNonQuery(q);
    }

    /// <summary>
    /// The sum is read into an int field via sqlite3_column_int, so fractional or out-of-range sums
    /// are truncated by SQLite's conversion. A sum over no rows is NULL, which reads as 0.
    /// </summary>
    public int SumField<T>(string fieldName, string whereStr = "") where T : class
    {
        var q = "Select sum(" + fieldName + ") AS mycount From " + typeof(T).Name + " " + whereStr;
        var counts = Select<MyCount>(q);
        if (counts.Count == 0)
        {
            return 0;
        }
        return counts[0].mycount;
    }

    /// <summary>
    /// Upserts by key: it checks for a row matching the key attributes, then updates the row or
    /// inserts one. The table name is the runtime type's name, because the methods use
    /// model.GetType(), not T.
    /// </summary>
    public void Put(object model)
    {
        if (HasRecord(model))
        {
            UpdateRecord<object>(model);
        }
        else
        {
            Insert<object>(model);
        }
    }

    public void ShowColumn<T>() where T : new()
    {
        var query = "PRAGMA table_info(" + typeof(T).Name + ")";
        var infos = Select<Info>(query);
        foreach (var info in infos)
        {
            Debug.Log("info.name" + info.name + "type:" + info.type + ",notnull" + info.notnull + ",dflt_value" + info.dflt_value + ",pk" + info.pk);
        }


    }

    /// <summary>
    /// As in Delete, string keys are quoted and escaped here. The continue after a string
    /// PrimaryKey skips the PrimaryKey2 and PrimaryKey3 checks on that same property, which only
    /// matters if one property carries several key attributes.
    /// </summary>
    public bool HasRecord(object model)
    {
        Open();
        var fields = model.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        string wheres = "Select * From " + model.GetType().Name;
        for (int i = 0; i < fields.Length; i++)
        {
            var primary = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey));
            var primary2 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey2));
            var primary3 = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(PrimaryKey3));
            if (primary != null)
            {
                TypeCode type = Type.GetTypeCode(fields[i].FieldType);
                if (type == TypeCode.String)
                {
                    wheres += " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "' ";
                    continue;

                }
                wheres += " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model) + " ";


            }
            if (primary2 != null)
            {
                TypeCode type = Type.GetTypeCode(fields[i].FieldType);
                if (type == TypeCode.String)
                {
                    wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "'";
                    continue;

                }
                wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model) + "";


            }
            if (primary3 != null)
            {
                TypeCode type = Type.GetTypeCode(fields[i].FieldType);
                if (type == TypeCode.String)
                {
                    wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "'";
                    continue;

                }
                wheres += " and " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model) + "";


            }
        }
        wheres += ";";
        IntPtr stmHandle = Prepare(wheres);

        // True as soon as one matching row exists; the remaining rows are never stepped.
        bool ret = sqlite3_step(stmHandle) == SQLITE_ROW;
        Finalize(stmHandle);
        Close();
        return ret;

    }


    /// <summary>
    /// Leaves the connection open on success so several statements can share it, for example inside
    /// a transaction. On failure it closes the connection.
    /// </summary>
    public bool ExecuteWithoutClose(string query)
    {
        if (isDebug)
        {
            Debug.Log("sql:" + query);
        }

        Open();
        if (!isOpen)
        {
            return false;
        }

        IntPtr stmHandle = IntPtr.Zero;
        try
        {
            stmHandle = Prepare(query);
            if (sqlite3_step(stmHandle) != SQLITE_DONE)
            {
                Debug.Log("queryerror:" + query);
                Debug.LogError("Could not execute SQL statement._" + Marshal.PtrToStringAnsi(sqlite3_errmsg(connection)));
                Finalize(stmHandle);
                stmHandle = IntPtr.Zero;
                Close();
                return false;
            }
        }
        finally
        {
            Finalize(stmHandle);

        }
        return true;
    }

    List<T> ExecuteQuery<T>(string query) where T : new()
    {
        if (isDebug)
        {
            Debug.Log("sql:" + query);
        }

        Open();
        if (!isOpen)
        {
            return null;
        }

        IntPtr stmHandle = IntPtr.Zero;
        var objects = (List<T>)null;
        try
        {
            stmHandle = Prepare(query);
            int iCols = sqlite3_column_count(stmHandle);
            objects = new List<T>();
            var fields = typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            Dictionary<string, FieldInfo> dic = new Dictionary<string, FieldInfo>();
            for (int j = 0; j < fields.Length; j++)
            {
                // The map goes from property name to backing field. Result columns with no
                // matching property are skipped below, so a SELECT may return extra columns.
                dic.Add(fields[j].Name.Substring(1, fields[j].Name.IndexOf(">") - 1), fields[j]);
            }

            string[] selectColumns = new string[iCols];
            for (int i = 0; i < iCols; i++)
            {
                string columnName = Marshal.PtrToStringAnsi(sqlite3_column_name(stmHandle, i));
                selectColumns[i] = columnName;

            }

            while (sqlite3_step(stmHandle) == SQLITE_ROW)
            {

                T obj = new T();
                for (int i = 0; i < iCols; i++)
                {
                    if (!dic.ContainsKey(selectColumns[i]))
                    {
                        continue;
                    }
                    FieldInfo info = dic[selectColumns[i]];
                    TypeCode type = Type.GetTypeCode(info.FieldType);
                    switch (type)
                    {
                        case TypeCode.Boolean:
                            // Only the integer 1 maps to true; any other value, including 2 or
                            // NULL, maps to false.
                            if (sqlite3_column_int(stmHandle, i) == 1)
                            {
                                dic[selectColumns[i]].SetValue(obj, true);
                            }
                            else
                            {
                                dic[selectColumns[i]].SetValue(obj, false);
                            }
                            break;
                        case TypeCode.String:
                            string str = Marshal.PtrToStringAnsi(sqlite3_column_text(stmHandle, i));
                            dic[selectColumns[i]].SetValue(obj, str);
                            break;
                        case TypeCode.Int64:
                            // Int64 values are parsed from text so the full 64-bit range survives,
                            // because sqlite3_column_int returns only 32 bits. A NULL column gives
                            // a null string, which reads as 0, as it does for int columns.
                            long longValue = Int64.Parse(Marshal.PtrToStringAnsi(sqlite3_column_text(stmHandle, i)) ?? "0");
                            dic[selectColumns[i]].SetValue(obj, longValue);
                            break;
                        case TypeCode.Int16:
                        case TypeCode.Int32:
                            // The int is converted to the field's own type, so Int16 fields take it
                            // too.
                            int intValue = sqlite3_column_int(stmHandle, i);
                            dic[selectColumns[i]].SetValue(obj, Convert.ChangeType(intValue, info.FieldType));
                            break;
                        case TypeCode.Single:
                            float floatValue = (float)sqlite3_column_double(stmHandle, i);
                            dic[selectColumns[i]].SetValue(obj, floatValue);
                            break;
                        case TypeCode.Double:
                            double doubleValue = sqlite3_column_double(stmHandle, i);
                            dic[selectColumns[i]].SetValue(obj, doubleValue);
                            break;
                        default:
                            Debug.LogError("this type code not supported:" + type.ToString());
                            break;
                    }

                }
                objects.Add(obj);
            }
        }
        finally
        {
            Finalize(stmHandle);
            Close();
        }
        return objects;
    }

    /// <summary>
    /// A failed prepare is only logged, and the returned handle is then passed on to step and
    /// finalize by every caller.
    /// </summary>
    IntPtr Prepare(string query)
    {
        IntPtr stmHandle;
        // prepare sql statement 
        if (sqlite3_prepare_v2(connection, query, -1, out stmHandle, IntPtr.Zero) != SQLITE_OK)
        {
            IntPtr message = sqlite3_errmsg(connection);
            Debug.LogError(Marshal.PtrToStringAnsi(message) + ":" + query);
        }

        return stmHandle;
    }

    void Finalize(IntPtr stmHandle)
    {
        if (sqlite3_finalize(stmHandle) != SQLITE_OK)
        {
            Debug.LogError("Could not finalize SQL statement.");
        }
    }

    /// <summary>
    /// The editor uses editorPathSetting and iOS iosPathSetting; elsewhere androidPathSetting is
    /// consulted, and those path helpers call into the Android activity.
    /// </summary>
    public string GetDataBasePath()
    {
#if UNITY_EDITOR
        return GetDataBasePath(editorPathSetting);
#elif UNITY_IOS
        return GetDataBasePath(iosPathSetting);
#else
        switch (androidPathSetting)
        {
            case EnumAndroidPathSetting.PersistentExternalIfpossible:
                if (CanUseSdcard())
                {
                    return Path.Combine(GetPersistentExternal(), dataBaseFileName);
                }
                else
                {
                    return Path.Combine(GetPersistentInternal(), dataBaseFileName);
                }
            case EnumAndroidPathSetting.PersistentInternal:
                return Path.Combine(GetPersistentInternal(), dataBaseFileName);
            case EnumAndroidPathSetting.TemporaryCacheExternalIfpossible:
                if (CanUseSdcard())
                {
                    return Path.Combine(GetCacheExternal(), dataBaseFileName);
                }
                else
                {
                    return Path.Combine(GetCacheInternal(), dataBaseFileName);
                }
            case EnumAndroidPathSetting.TemporaryCacheInternal:
                return Path.Combine(GetCacheInternal(), dataBaseFileName);

            default:
                Debug.LogError("pathError");
                return null;
        }
#endif
    }

    string GetDataBasePath(EnumiOSPathSetting pathSetting)
    {
        switch (pathSetting)
        {
            case EnumiOSPathSetting.StreamingAssets:
                return Path.Combine(Application.streamingAssetsPath, dataBaseFileName);
            case EnumiOSPathSetting.PersistentDataPath:
                return Path.Combine(Application.persistentDataPath, dataBaseFileName);
            case EnumiOSPathSetting.TemporaryCachePath:
                return Path.Combine(Application.temporaryCachePath, dataBaseFileName);

            default:
                Debug.LogError("pathError");
                return null;
        }
    }


    /// <summary>
    /// A missing file is always copied, whatever refreshSetting says. For OnlyTimeStampIsDifferent,
    /// a missing file goes on to the stamp check, so the first copy saves the stamp too. The stamp
    /// is saved only after a copy, and an empty stamp is never saved, so an empty stamp file forces
    /// a copy on every start.
    /// </summary>
    void Init()
    {
        if (!HasDatabaseFile())
        {
            CopyDatabase();
            if (refreshSetting != EnumRefreshSetting.OnlyTimeStampIsDifferent)
            {
                return;
            }
        }
        switch (refreshSetting)
        {
            case EnumRefreshSetting.Always:
                CopyDatabase();
                break;
            case EnumRefreshSetting.OnlyNotExist:
                //Nothing
                break;
            case EnumRefreshSetting.OnlyTimeStampIsDifferent:
                var stampText = string.Empty;
                // The resource name is fixed, not derived from dataBaseFileName. A missing
                // resource makes the cast give null, and .text then throws.
                stampText = (Resources.Load("EnglishRPGStaticTimpStamp", typeof(TextAsset)) as TextAsset ).text;
                var key = "EasySQLiteManager_" + dataBaseFileName + "TimeStamp";
                var oldStamp = PlayerPrefs.GetString(key, string.Empty);
                if (string.IsNullOrEmpty(oldStamp) || oldStamp != stampText)
                {
                    CopyDatabase();
                    if (!string.IsNullOrEmpty(stampText))
                    {
                        PlayerPrefs.SetString(key, stampText);
                    }

                }
                break;
            default:
                Debug.LogError("error refreshSetting");
                break;
        }
    }

    /// <summary>
    /// Opens lazily and is idempotent. If the file was deleted since Awake, it runs Init again so
    /// there is a copy to open.
    /// </summary>
    void Open()
    {
        if (isOpen)
        {
            return;
        }
        if (!HasDatabaseFile())
        {
            Init();
        }

        // sqlite3_open creates an empty database when the path has no file. So if the copy failed,
        // later queries can still fail, because the tables are missing.
        if (sqlite3_open(dataBasePath, out connection) != SQLITE_OK)
        {
            Debug.LogError("Could not open database file:" + dataBasePath);
            return;
        }
        isOpen = true;
    }

    void Close()
    {
        if (isOpen)
        {
            sqlite3_close(connection);
        }
        isOpen = false;
    }

    bool CopyDatabase()
    {
        // When storage and the master are the same path there is nothing to copy, and the file is
        // used in place.
        if (masterPath == dataBasePath)
        {
            return true;
        }

        // WWW is used because streamingAssetsPath on Android is inside the APK and cannot be read
        // with File APIs. The empty loop blocks the main thread until the download completes.
        var www = new WWW(masterPath);
        while (!www.isDone)
        {

        }
        if (string.IsNullOrEmpty(www.error))
        {
            File.WriteAllBytes(dataBasePath, www.bytes);
            return true;
        }
        return false;



    }

    /// <summary>
    /// Overwrites the working database with the master copy unconditionally, without closing any
    /// open connection first.
    /// </summary>
    public bool ReleaseLock()
    {
        var www = new WWW(masterPath);
        while (!www.isDone)
        {
        }
        if (string.IsNullOrEmpty(www.error))
        {
            File.WriteAllBytes(dataBasePath, www.bytes);
            return true;
        }
        return false;
    }

    bool HasDatabaseFile()
    {
        return File.Exists(dataBasePath);
    }

    bool isConnectionOpen
    {
        set;
        get;
    }

    public bool IsOpened()
    {
        return isOpen;
    }

    public static bool CanUseSdcard()
    {
        // External storage counts as usable only when Unity's persistentDataPath already resolves
        // to the external files directory.
        if (Application.persistentDataPath == GetPersistentExternal())
        {
            return true;
        }
        return false;
    }

    public static string GetPersistentExternal()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // getExternalFilesDir takes a type argument, and null selects the root of the
                // app's external files directory. It returns null when external storage is
                // unavailable, and the next call then fails.
                using (var mContext = activity.Call<AndroidJavaObject>("getExternalFilesDir", null))
                {
                    return mContext.Call<string>("getCanonicalPath");
                }
            }
        }

    }

    public static string GetPersistentInternal()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (var mContext = activity.Call<AndroidJavaObject>("getFilesDir"))
                {
                    return mContext.Call<string>("getCanonicalPath");
                }
            }
        }

    }

    public static string GetCacheInternal()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (var mContext = activity.Call<AndroidJavaObject>("getCacheDir"))
                {
                    return mContext.Call<string>("getCanonicalPath");
                }
            }
        }
    }

    public static string GetCacheExternal()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (var mContext = activity.Call<AndroidJavaObject>("getExternalCacheDir"))
                {
                    return mContext.Call<string>("getCanonicalPath");
                }
            }
        }
    }
}
